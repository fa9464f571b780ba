/*
 * Opens modal pop-ups from prefabs named after their type, layers each above those already open,
 * and tracks them on a shared static stack whose last entry is the top. Each pop-up either plays a
 * position tween or scales its box in and fades its backdrop in Update. OK and Cancel store the
 * matching action in m_callBack, which runs after the object is destroyed. Queued requests open
 * only onto an empty stack, and OnDestroy both serves the queue and fires a one-shot callback once
 * the stack and the queue are both drained.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupData : Nullable
{
	public PopupData()
	{

	}

}

public class PopupUI : MonoBehaviour
{
	protected PopupType mPopupType = PopupType.OutOfIndex;
	public UIPanel[] popupPanel;
	public Transform boxArea;
	public UITexture backGround;
	/// <summary>
	/// Both durations are set back to 0.3 seconds whenever SetPopupInfo resets the animation state,
	/// so inspector values are overwritten.
	/// </summary>
	public float m_showAnimTime = 0.3f;
	public float m_hideAnimTime = 0.3f;
	public TweenPosition movePosition;
	/// <summary>
	/// Applies only on the scale path: the pop-up starts hiding as soon as it has finished showing,
	/// and then runs the OK action.
	/// </summary>
	public bool autoHide;
	

	
	protected System.Action m_okAction;
	protected System.Action m_cancelAction;
	/// <summary>
	/// Runs once after destruction; OK and Cancel load it from the stored actions, and _hideUI
	/// clears it.
	/// </summary>
	protected System.Action m_callBack;
	
	protected bool m_showAnim = false;
	protected float m_showAnimTimer = 0f;

	protected bool m_hideAnim = false;
	protected float m_hideAnimTimer = 0f;

	protected int defaultDrawOrder = 200;
	
	public System.Action onDestroyCallback;
	public System.Action EndShowAnimate = delegate(){};
	
	public bool ValidBackState = true;
	public bool isPlayClickOkSound = true;


	#region PopupUI Static
	/// <summary>
	/// Open pop-ups in opening order; the last element counts as the top.
	/// </summary>
	protected static List<PopupUI> s_popupStack = new List<PopupUI>();
	public static List<PopupUI> popupStack { get{ return s_popupStack; } }

	public PopupType popupType { get { return mPopupType; } }

	public static System.Action FinishQueuePopup = null;
	private class PopupQueueData : Nullable
		{
		public PopupType popupType;
		public PopupData popupData;
		public System.Action okAction;
		public System.Action cancelAction;
		
		public PopupQueueData (PopupType popupType, PopupData popupData, System.Action okAction, System.Action cancelAction)
		{
			this.popupType = popupType;
			this.popupData = popupData;
			this.okAction = okAction;
			this.cancelAction = cancelAction;
			}
		}
	private static Queue<PopupQueueData> m_popupQueue = new Queue<PopupQueueData>();
	public static PopupUI CreateUI (PopupType popupType, Transform parent, Vector3 localPosition)
		{
		// Destroyed pop-ups compare equal to null in Unity, so stale entries are removed before
		// the count is used for layering.
		if (s_popupStack.Contains((PopupUI)null)) {
			s_popupStack.RemoveAll((PopupUI e) => { return e == null; });
			}
		// The prefab path is built from the enum name, so each PopupType needs a prefab of the
		// same name; a missing prefab returns null.
		GameObject uiPrefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/Popup/"+popupType.ToString());
		
		if(uiPrefab != null)
		{
			GameObject go = GameObject.Instantiate(uiPrefab);
			go.transform.parent = parent;
			go.transform.localPosition = localPosition;
			go.transform.localScale = Vector3.one;

			PopupUI source = go.GetComponent<PopupUI>();
			for(int i = 0; i < source.popupPanel.Length; ++i)
			{
				if(source.popupPanel[i] != null)
				{
					// Depth and sorting order rise by 10 for each open pop-up, plus the panel
					// index: with two open, panel 1 gets 200 + 20 + 1 = 221.
					source.popupPanel[i].depth = source.defaultDrawOrder + 10 * popupStack.Count + i;
					source.popupPanel[i].sortingOrder = source.defaultDrawOrder + 10 * popupStack.Count + i;
				}
			}
			return source;
		}
		return null;
	}
	public static PopupUI ShowPopup(PopupType popupType, PopupData popupData = null, System.Action okAction = null, System.Action cancelAction = null)
	{
		PopupUI source = CreateUI(popupType, UIManager.Instance.uiParent, Vector3.zero);
		if(source != null)
		{
			source.SetPopupInfo(popupType, popupData, okAction, cancelAction);
			if(!s_popupStack.Contains(source))
			{
				s_popupStack.Add(source);
			}
		}
		
		return source;
	}
	#endregion

	protected virtual void OnDestroy()
	{
		if(s_popupStack != null && s_popupStack.Contains(this))
		{
			s_popupStack.Remove(this);
		}
		
		// Runs before the drain check, so a queued pop-up opens first and FinishQueuePopup waits
		// until that one closes as well.
		ShowQueuePopup();
		
		if(0 >= s_popupStack.Count && 0 >= m_popupQueue.Count && FinishQueuePopup != null) {
			FinishQueuePopup();
			FinishQueuePopup = null;
		}
		
		if(onDestroyCallback != null)
		{
			onDestroyCallback();
		}
	}
	
	protected virtual void OnApplicationQuit()
	{
		if(s_popupStack != null && s_popupStack.Contains(this))
		{
			s_popupStack.Remove(this);
		}
	}
	
	public virtual void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		mPopupType = popupType;

		m_okAction = okAction;
		m_cancelAction = cancelAction;

		if(movePosition != null)
		{
			// The tween replaces the built-in animation, so the box is snapped to full size and
			// full backdrop alpha, and the pending callback is cleared.
			_EndShowAnim();
			movePosition.Play(true);
		}
		else
		{
			_StartShowAnim();
		}
	}
	
	private void _EndShowAnim()
	{
		m_showAnim = false;
		m_showAnimTime = 0.3f;
		m_showAnimTimer = 0f;
		
		m_hideAnim = false;
		m_hideAnimTimer = 0f;
		m_hideAnimTime = 0.3f;
		
		if(backGround != null)
		{
			backGround.alpha = 1f;
		}
		if(null != boxArea) {
			boxArea.localScale = Vector3.one;
		}
		m_callBack = null;
	}

	private void _StartShowAnim()
	{
		m_showAnim = true;
		m_showAnimTime = 0.3f;
		m_showAnimTimer = 0f;
		
		m_hideAnim = false;
		m_hideAnimTimer = 0f;
		m_hideAnimTime = 0.3f;

		if(backGround != null)
		{
			backGround.alpha = 0.1f;
		}
		if(null != boxArea) {
			boxArea.localScale = Vector3.zero;
		}
		//커스텀 팝업창에 대한 타이머 설정으로 indicator 사라지는 버그 수정
		m_callBack = autoHide ? m_okAction : null;
	}

	/// <summary>
	/// Show takes priority over hide. Progress t is elapsed time over duration, capped at 1: at
	/// 0.15 s of 0.3, t = 0.5.
	/// </summary>
	protected virtual void Update()
	{
		if(m_showAnim == true)
		{
			m_showAnimTimer += Time.deltaTime;
			float t = m_showAnimTimer / m_showAnimTime;
			t = (t <= 1f) ? t : 1f;
			
			if(null != boxArea) {
				boxArea.localScale = Vector3.one * Easing.EaseInOut(t, EasingType.Cubic);
			}

			if(backGround != null)
			{
				// The backdrop rises linearly toward 0.64 with a floor of 0.1: at t = 0.5 it is
				// max(0.32, 0.1) = 0.32.
				backGround.alpha = Mathf.Max(0.64f * t, 0.1f);
			}
			
			if(m_showAnimTimer >= m_showAnimTime)
			{
				m_showAnim = false;
				EndShowAnimate();
				if(autoHide){
					m_hideAnim = true;
				}
			}
		}
		else if(m_hideAnim == true)
		{
			m_hideAnimTimer += Time.deltaTime;
			
			float t = m_hideAnimTimer / m_hideAnimTime;
			t = (t <= 1f) ? t : 1f;
			
			if(null != boxArea) {
				boxArea.localScale = Vector3.one * Easing.EaseInOut(1f-t, EasingType.Cubic);
			}

			if(backGround != null)
			{
				backGround.alpha = Mathf.Max(0.7f * (1f - t), 0.1f);
			}
			
			// The object is destroyed at 60% of the hide time, for example at 0.18 s of 0.3, so
			// the last part of the shrink is never drawn.
			if(t >= 0.6)
			{
				_hideUI();
			}
		}
	}
	public virtual void Refresh(){
		
	}
	public virtual void SetData(PopupData popupData)
	{	
	}
	public static void RefreshAll() {
		for( int i = 0; i < s_popupStack.Count; ++i) {
			s_popupStack[i].Refresh();
		}
	}
	/// <summary>
	/// Removes this entry and destroys the object at once, which runs OnDestroy and therefore the
	/// queue. It then unloads unused assets, forces a collection and runs the stored callback.
	/// </summary>
	public virtual void _hideUI()
	{
		if(s_popupStack.Contains(this))
		{
			s_popupStack.Remove(this);
		}

		Object.DestroyImmediate(gameObject);
		
		// Unloads all assets that are not referenced anymore.
		Resources.UnloadUnusedAssets();
		
		// Garbage collection.
		System.GC.Collect();
		
		if(m_callBack != null)
		{
			m_callBack();
			m_callBack = null;
		}
	}
	public virtual void ExtraHideUI(){
	}
	
	/// <summary>
	/// With a tween, destruction waits for the reverse play to finish; otherwise the pop-up is
	/// destroyed immediately, without the scale-down animation.
	/// </summary>
	public virtual void HideUI()
	{
		if(movePosition != null)
		{
			EventDelegate.Add(movePosition.onFinished, _hideUI);
			movePosition.Play(false);
		}
		else
		{
			_hideUI();
		}
	}
	
	public void PlaySoundHideUI()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
		HideUI();
	}
	
	/// <summary>
	/// Acts on the top pop-up only. The first four listed types are never closed here. The next
	/// seven close only while ValidBackState is true and otherwise get ExtraHideUI. All other types
	/// close.
	/// </summary>
	public static void HidePopup()
	{
		if(s_popupStack.Contains((PopupUI)null)) {
			s_popupStack.RemoveAll((PopupUI e) => { return e == null; });
			}
		if(s_popupStack.Count > 0)
		{
						if(s_popupStack[s_popupStack.Count-1].mPopupType != PopupType.CommonIndicatorPopup && 
					s_popupStack[s_popupStack.Count-1].mPopupType != PopupType.EANicknamePopup && 
					s_popupStack[s_popupStack.Count-1].mPopupType != PopupType.EAGiftBoxPopup && 
					s_popupStack[s_popupStack.Count-1].mPopupType != PopupType.EAParceOutRewardPopup)
			{
				if(s_popupStack[s_popupStack.Count-1].mPopupType == PopupType.EAvsPopup 
						|| s_popupStack[s_popupStack.Count-1].mPopupType == PopupType.EADungeonPopup 
						|| s_popupStack[s_popupStack.Count-1].mPopupType == PopupType.EADungeonRewardPopup
						|| s_popupStack[s_popupStack.Count-1].mPopupType == PopupType.EACommonRewardPopup
						|| s_popupStack[s_popupStack.Count-1].mPopupType == PopupType.EATowerPopup
						|| s_popupStack[s_popupStack.Count-1].mPopupType == PopupType.EARaidPopup
						|| s_popupStack[s_popupStack.Count-1].mPopupType == PopupType.EARaidRewardPopup){
					if(s_popupStack[s_popupStack.Count-1].ValidBackState) {
						s_popupStack[s_popupStack.Count-1].HideUI();
					}else{
						s_popupStack[s_popupStack.Count-1].ExtraHideUI();
					}
				}else{
					s_popupStack[s_popupStack.Count-1].HideUI();
				}
			   
			}
		}
	}
	/// <summary>
	/// Closes from the bottom. Each _hideUI removes its own entry, which is what ends the loop, and
	/// any queued pop-up that OnDestroy opens is closed as well.
	/// </summary>
	public static void HideAllPopup()
	{
		while(s_popupStack.Count > 0)
		{
			s_popupStack[0]._hideUI();
		}
	}
	
	public virtual void  OnClickOK()
	{
		// Taps during the first 80% of the show animation are ignored, for example before 0.24 s
		// of 0.3.
		if(m_showAnim && m_showAnimTimer < (m_showAnimTime * 0.8f))
		{
			return;
		}
		if (isPlayClickOkSound) {
			SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
		}
		
		m_callBack = m_okAction;
		HideUI();

	}
	public virtual void  OnClickCancel()
	{
		if(m_showAnim && m_showAnimTimer < (m_showAnimTime * 0.8f))
		{
			return;
		}
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
		m_callBack = m_cancelAction;

		HideUI();

	}
	
	/// <summary>
	/// Shows the request now only if no pop-up is open; otherwise the OnDestroy of the last open
	/// pop-up dequeues it.
	/// </summary>
	public static void ShowQueuePopup(PopupType popupType, PopupData popupData = null, System.Action okAction = null, System.Action cancelAction = null)
	{
		PopupQueueData queueData = new PopupQueueData(popupType, popupData, okAction, cancelAction);
		m_popupQueue.Enqueue(queueData);
		ShowQueuePopup();
	}
	public static void ShowQueuePopup()
	{
		if(0 >= s_popupStack.Count && 0 < m_popupQueue.Count)
		{
			PopupQueueData queueData = m_popupQueue.Dequeue();
			ShowPopup(queueData.popupType, queueData.popupData, queueData.okAction, queueData.cancelAction);
		}
	}
}
