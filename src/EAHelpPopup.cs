/*
 * Help popup that resets the top menu to its default depth when opened, and whose button opens a
 * mail link through the platform's URL handler.
 */
using UnityEngine;

public class EAHelpPopup : PopupUI
{
	public EAHelpPopup()
	{
		
	}
	
	public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		EATopMenu.Instance.SetDefaultDepth();
		base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
	}
	
	public void onClickButton()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		Application.OpenURL("mailto:support@studio.example");
	}
}
