/// <summary>
/// Carries an advancement id and value, a lack flag, a description and a popup reference, all set
/// once by the constructor into public fields.
/// </summary>
public class EAAnimalAdvancementPopupData : PopupData
{
	public PopupUI Popup;
	public int AdvancementID;
	public int AdvancementValue;
	public bool isLack;
	public string desc;
	public EAAnimalAdvancementPopupData(int AdvancementID, int AdvancementValue, bool isLack, string desc, PopupUI popup)
	{
		this.AdvancementID = AdvancementID;
		this.AdvancementValue = AdvancementValue;
		this.isLack = isLack;
		this.desc = desc;
		Popup = popup;
	}
}
