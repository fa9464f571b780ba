/*
 * Controls a gift box button that unlocks 10800 seconds after the user last opened a gift box.
 * Refresh compares the server time with that last time and either marks the box "FREE" or counts
 * down to the unlock time, then sets the button's spine animation and enabled state to match. When
 * the countdown ends, Refresh runs again five seconds later. A click opens the gift box popup.
 */
using UnityEngine;
using System;
using Spine.Unity;
using Spine;

public class EAGiftBoxUI : UI_Singleton<EAGiftBoxUI> {

	public TimerUI m_timer;
	public SkeletonAnimation m_buttonSpine;
	public UIButton m_button;
	public static int DEFAULT_LIMIT_GIFT_BOX_SECOND		= 10800;

	private bool isShowPopup 		= false;

	void Start () {
		if (m_timer) {
			m_timer.setTextType(TimerUI.TextType.HHMMSS);
			m_timer.setFinishedCallback(()=>{
				Invoke("Refresh", 5f);
			});
		}
		Refresh();
	}

	public override void Refresh() {
		if (m_timer && m_timer.isPlay()) {
			m_timer.stopTimer();
		}
		bool isOpenReady = false;
		DateTime serverTime = EAWWW.instance.GetServerTime();
		// If the server time is unknown (MinValue), no label or timer is set and the button stays
		// disabled.
		if (serverTime != DateTime.MinValue) {
			TimeSpan seconds = serverTime - EAUser.Instance.GiftBoxLastTime;
			// With a MinValue last time, the box is free. If the last open was 10000 s ago, an 800
			// s countdown runs.
			if (EAUser.Instance.GiftBoxLastTime == DateTime.MinValue || DEFAULT_LIMIT_GIFT_BOX_SECOND < seconds.TotalSeconds) {
				isOpenReady = true;
				m_timer.m_timerLabel.text = "FREE";
			} else {
				if (m_timer) {
					DateTime endTime = EAUser.Instance.GiftBoxLastTime.AddSeconds(DEFAULT_LIMIT_GIFT_BOX_SECOND);
					m_timer.Reset();
					m_timer.startTimer(endTime, 1f);
				}
			}
		}
		if (m_buttonSpine) {
			m_buttonSpine.Initialize(true);
			m_buttonSpine.state.SetAnimation(0, isOpenReady ? "on" : "off", true);
		}
		if (m_button) {
			m_button.enabled = isOpenReady;
		}
	}

	public void onClickGiftBox() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			CommonAlertPopupData alertPopup = new CommonAlertPopupData("Server Error");
			PopupUI.ShowPopup(PopupType.CommonAlertPopup, alertPopup, null, null);
			return;
		}

		// Blocks repeat taps for one second after the popup opens.
		if (!isShowPopup) {
			isShowPopup = true;
			EAGiftBoxPopupData data = new EAGiftBoxPopupData (EAGiftBoxPopupData.GachaMode.Normal);
			PopupUI.ShowPopup(PopupType.EAGiftBoxPopup, data, null, null);

			Invoke("hideShowPopup", 1f);
		}
	}

	void hideShowPopup() {
		isShowPopup = false;
	}
}
