/// <summary>
/// Carries the inventory popup's view mode: Team opens straight into boss deck selection, and None
/// is the default.
/// </summary>
public class EAAnimalInventoryPopupData : PopupData
{
    public enum ViewMode
    {
        Team,
        None,
    }

    public ViewMode viewMode = ViewMode.None;

    public EAAnimalInventoryPopupData(ViewMode viewMode)
    {
        this.viewMode = viewMode;
    }
}
