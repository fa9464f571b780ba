/*
 * Scene-level UI owner built on UI_Singleton. It fits the UI camera viewport and UIRoot height to
 * the design size, can survive scene loads, shows the background, and handles the back key and app
 * pause. The back key follows a fixed order: it is ignored during a tutorial, otherwise closes the
 * top popup, otherwise asks to quit.
 */
using UnityEngine;

public class UIManager : UI_Singleton<UIManager>
{
    public bool isIngame;

    public UIRoot uiRoot;
    public Camera uiCamera;
    public GameObject BackGround;

    public float ManualHeight;
    public float ManualWidth;

    public bool isDontDestory;

    bool isInit;
    bool isAwaked;

    public Transform uiParent
    {
        get
        {
            return uiCamera.transform;
        }
    }

    void Awake()
    {
        isAwaked = true;

        // A second copy destroys itself; the empty OnDestroy override below keeps that from
        // clearing the registered instance.
        if (this != UIManager.Instance)
        {
            DestroyObject(gameObject);
            return;
        }

        Init();
    }

    public void Init()
    {
        // Runs once, and only after Awake has set isAwaked, so an earlier external call does
        // nothing.
        if (!isInit && isAwaked)
        {
            isInit = true;

            float normalizedViewY = 0.0f;
            float normalizedViewX = 0.0f;
            float normalizedViewHeight = 1.0f;
            float normalizedViewWidth = 1.0f;

            if (((float)Screen.width / (float)Screen.height) < (ManualWidth / ManualHeight))
            {
                normalizedViewHeight = Mathf.RoundToInt((((float)Screen.width * (ManualHeight / ManualWidth)) / (float)Screen.height) * 1000f) / 1000f;
                normalizedViewY = (1.0f - normalizedViewHeight) / 2.0f;
            }
            else
            {
                normalizedViewWidth = Mathf.RoundToInt((((float)Screen.height * (ManualWidth / ManualHeight)) / (float)Screen.width) * 1000f) / 1000f;
                normalizedViewX = (1.0f - normalizedViewWidth) / 2.0f;
            }

            Util.SetScissorRect(uiCamera, new Rect(normalizedViewX, normalizedViewY, normalizedViewWidth, normalizedViewHeight));
            // Raises the root's manual height so the design width fits on narrower screens.
            // Example: on 1024x768 with 1136x640, 1024*640/768 = 853.3 and 640*1136/853.3 = 852,
            // floored to 852. On wider screens it stays at 640.
            uiRoot.manualHeight = Mathf.FloorToInt(Mathf.Max(ManualHeight, ManualHeight * (ManualWidth / ((float)Screen.width * (ManualHeight / (float)Screen.height)))));

            if (isDontDestory)
                DontDestroyOnLoad(gameObject);

            ShowBackGround();
        }
    }

    public void ShowBackGround()
    {
        BackGround.gameObject.SetActive(true);
    }


    public void HideBackGround()
    {
        BackGround.gameObject.SetActive(false);
    }

    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Empty override, so unlike the base class it doesn't clear the static instance or unload
    /// assets.
    /// </summary>
    protected override void OnDestroy()
    {
    }

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

            GoBackState();

            return;
        }
    }

    public void GoBackState()
    {
        //TutorialData
        if (EAUser.Instance.selectTutorialData != null)
        {
            return;
        }

        if (PopupUI.popupStack.Count > 0)
        {
            //최상단 팝업 숨기기
            PopupUI.HidePopup();
            return;
        }
        else
        {
            CommonConfirmPopupData data = new CommonConfirmPopupData(LangPack.Get("QuitGameTitle"), LangPack.Get("QuitGameButton"));
            PopupUI.ShowPopup(PopupType.CommonConfirmPopup, data, delegate
            {
                Application.Quit();
            });
            return;
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            //어플 나갈때
            Toast.Analytics.GameAnalytics.traceDeactivation();

            if (PopupUI.popupStack.Count > 0)
            {
                // Only the four battle-type popups can trigger a pause, and only when the top one
                // reports ValidBackState as false. The previous time scale is kept in
                // EAUser.PreTimeScale; the resume branch here does not restore it.
                if (PopupUI.popupStack[PopupUI.popupStack.Count - 1].popupType == PopupType.EAvsPopup
                    || PopupUI.popupStack[PopupUI.popupStack.Count - 1].popupType == PopupType.EADungeonPopup
                    || PopupUI.popupStack[PopupUI.popupStack.Count - 1].popupType == PopupType.EATowerPopup
                    || PopupUI.popupStack[PopupUI.popupStack.Count - 1].popupType == PopupType.EARaidPopup)
                {
                    if (PopupUI.popupStack[PopupUI.popupStack.Count - 1].ValidBackState == false)
                    {
                        EAUser.PreTimeScale = Time.timeScale;
                        Time.timeScale = 0;

                        PopupUI.ShowPopup(PopupType.PausePopup);
                    }
                }
            }
        }
        else
        {
            //어플리케이션 시작하거나 돌아올때
            Toast.Analytics.GameAnalytics.traceActivation();
        }

    }
}
