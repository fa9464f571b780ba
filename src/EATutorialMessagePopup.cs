/*
 * Shows one tutorial step's message: the popup data carries the tutorial entry, and the popup
 * looks up its message key in the language pack.
 */
using UnityEngine;
using System;

public class EATutorialMessagePopupData : PopupData {
	public TutorialData tutorialData;

	public EATutorialMessagePopupData(TutorialData data) {
		tutorialData = data;
	}
}

public class EATutorialMessagePopup : PopupUI {
	public UILabel m_label;
	public override void SetPopupInfo (PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
	{
		var eaPopupData = popupData as EATutorialMessagePopupData;
		// With other data or no label, the text stays as it was and only the base setup runs.
		if(null != eaPopupData && null != m_label) {
			m_label.text = LangPack.Get(eaPopupData.tutorialData.MessageKey);
		}

		base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
	}
}
