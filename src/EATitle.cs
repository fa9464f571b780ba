/*
 * Runs the title scene. On start it loads the game data tables once, sets up store billing and
 * cloud saving, picks the title animation skin from the current language and starts the title
 * music. The start button builds the user, representative animal and ranking data, then opens the
 * lobby scene. The load-data button asks for confirmation, connects to the game service if needed,
 * and reads the cloud save slot into the user data. Handlers on the static game service events
 * remove themselves when they run, and OnDestroy removes any pending connect handler.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Spine.Unity;
using System;
using System.IO;
using Spine;
using SA.Common.Pattern;

public class EATitle : MonoBehaviour
{
    // 타이틀 버젼
    private const float ANDROID_VERSION = 1.42f;
	private const float IOS_VERSION = 1.42f;

	public UILabel	m_loadingLabel;
	public SkeletonAnimation m_titleSpine;

	private int loadingCount;

    bool isVersionCheck = false;

    void Start()
	{
        // 데이터 로딩
        if( 0 >= EAAnimalTable.Datas.Count )
		{
            EAMessageManager.Instance.LoadDatas();
            LangPack.LoadLocalTable("EALangs");

            EAAnimalTable animalTable = new EAAnimalTable();
			animalTable.loadDatas();

            EAEnchantProbabilityTable enchantProbabilityTable = new EAEnchantProbabilityTable();
            enchantProbabilityTable.loadDatas();

            EAItemTable itemTable = new EAItemTable();
            itemTable.loadDatas();

            EATierTable tierTable = new EATierTable();
            tierTable.loadDatas();

            EAShopTable shopTable = new EAShopTable();
            shopTable.loadDatas();

            EAIncompatibleTable incompatibleTable = new EAIncompatibleTable();
            incompatibleTable.loadDatas();

            EADungeonTable dungeonTable = new EADungeonTable();
            dungeonTable.loadDatas();

            EATowerTable towerTable = new EATowerTable();
            towerTable.loadDatas();

            EAParceOutTable parceOutTable = new EAParceOutTable();
            parceOutTable.loadDatas();

            TutorialTable tutorialTable = new TutorialTable();
            tutorialTable.loadDatas();

            EAAchievementTable achievementTable = new EAAchievementTable();
            achievementTable.loadDatas();

            EAGiftBoxTable giftBoxTable = new EAGiftBoxTable();
            giftBoxTable.loadDatas();

            EARaidBossTable raidBossTable = new EARaidBossTable();
            raidBossTable.loadDatas();

            EASkillTable skillTable = new EASkillTable();
            skillTable.loadDatas();

            EAFruitItemTable fruitItemTable = new EAFruitItemTable();
            fruitItemTable.loadDatas();

            AttendanceTable attendanceTable = new AttendanceTable();
			attendanceTable.loadDatas();

            EAAdvancementTable advTable = new EAAdvancementTable();
            advTable.loadDatas();

            // The one store build uses its own purchase manager, and every other store setting
            // uses the general billing manager.
            if ( Config.store == Config.Store.oneStore )	{
				OneStoreIapManger.Instance.Init();
			}else
			{
				BillingManager.init();
			}

            CloudManager.Instance.init();
        }

        if( m_titleSpine )
		{
			// The skin name is the language type in lower case, so each language needs a skin with
			// that name in the title animation.
			string initName = LangPack.langType.ToString().ToLower();

			// 중국어의 경우 파일 명이 cha 임.
			if ( LangPack.langType == LangPack.LangType.CHI ) {
				initName = "cha";
			}
			m_titleSpine.initialSkinName = initName;
			// Initialization is run again so the initial skin name set just above is applied.
			m_titleSpine.Initialize( true );

			m_titleSpine.state.SetAnimation( 0, "animation", true );
            // Every Spine event fired by the looping animation plays the effect sound named by the
            // event's string value.
            m_titleSpine.state.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) {
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, e.String, false);
            };
        }

		if( PlayerPrefsManager.IsOnMusic() )
		{
			SoundManager.instance.PlayBgm( SoundManager.SoundType.bgm, "bgm_title", 1f ); // 배경음
		}

        GLink.sharedInstance().startWidget();
    }

    /// <summary>
    /// Stores 0 under the connect key when the player connects, and the disconnect handler stores
    /// 1. Each handler removes both, so only the first outcome is recorded.
    /// </summary>
    void onFirstConnected()
    {
        UM_GameServiceManager.OnPlayerConnected -= onFirstConnected;
        UM_GameServiceManager.OnPlayerDisconnected -= onFirstDisconnected;

        PlayerPrefs.SetInt(Config.KEY_GOOGLE_CONNECT, 0);
    }

    void onFirstDisconnected()
    {
        UM_GameServiceManager.OnPlayerConnected -= onFirstConnected;
        UM_GameServiceManager.OnPlayerDisconnected -= onFirstDisconnected;

        PlayerPrefs.SetInt(Config.KEY_GOOGLE_CONNECT, 1);
    }

    void _showVersionAlert()
    {
        CommonConfirmPopupData confirmData = new CommonConfirmPopupData(LangPack.Get("VersionCheckFail"), "OK");
        PopupUI.ShowPopup(PopupType.CommonConfirmPopup, confirmData, delegate ()
        {
           if (Application.platform == RuntimePlatform.IPhonePlayer)
           {
               Application.OpenURL("https://itunes.apple.com/app/id1216072898");
           }
           else if(Application.platform == RuntimePlatform.Android)
           {
               Application.OpenURL("https://play.google.com/store/apps/details?id=com.lorneren.games.YourAnimal");
           }
        });
    }

	/// <summary>
	/// User data is built first, then the representative animal and rankings, all before the lobby
	/// scene is loaded.
	/// </summary>
	public void onClickButton()
	{
		EAUser.Instance.loadDatas();        // 유저데이터 구성
        EAUser.Instance.loadRepresentativeAnimal();
        EARankManager.Instance.Load();
        Application.LoadLevel("EALobby");
    }

    public string pathForDocumentsFile(string filename)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Drops the last five characters and then the last path segment. For /a/b/App.app/Data
            // this gives /a/b/App.app, then /a/b, and the result is /a/b/Documents/filename.
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);

            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(Path.Combine(path, "Documents"), filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            string path = Application.persistentDataPath;
            // Uses the parent of the persistent data path, so /x/y/files gives /x/y/filename.
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
        else
        {
            // Other platforms, such as the editor, use the folder above the data path.
            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
    }        

    public void onClickLoadDataButton()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        CommonConfirmPopupData confirmData = new CommonConfirmPopupData(LangPack.Get("DataLoadConfirmTitle"), LangPack.Get("Confirm"));
        PopupUI.ShowPopup(PopupType.CommonConfirmPopup, confirmData, delegate () {
            if (Singleton<UM_GameServiceManager>.Instance.IsConnected) {
                LoadData();
            }
            else {
                Singleton<UM_GameServiceManager>.Instance.Connect();
                // Removing the handler before adding it keeps repeated taps from attaching it more
                // than once, which would load the data several times on one connect.
                UM_GameServiceManager.OnPlayerConnected -= onConnected;
                UM_GameServiceManager.OnPlayerConnected += onConnected;
            }
        });
    }

    void onConnected() {
        // The handler removes itself, so a later reconnect does not trigger another load.
        UM_GameServiceManager.OnPlayerConnected -= onConnected;
        LoadData();
    }

    void OnDestroy() {
        // The event is static, so the handler must be removed or it would still be called after
        // this object is gone.
        UM_GameServiceManager.OnPlayerConnected -= onConnected;
    }

    void LoadData() {
        // The indicator is hidden in the callback on both success and failure.
        CommonIndicatorManager.instance.Show();
        CloudManager.Instance.LoadData(CloudManager.DataType.Slot_1, delegate (bool isSuccess, string str)
        {
            CommonIndicatorManager.instance.Hide();
            if (isSuccess) {
                // The cloud string replaces the locally built user data.
                EAUser.Instance.loadDatas(str);

                CommonConfirmPopupData confirmData = new CommonConfirmPopupData(LangPack.Get("DataLoad_Success"), LangPack.Get("Confirm"));
                PopupUI.ShowPopup(PopupType.CommonConfirmPopup, confirmData);
            }
            else
            {
                CommonConfirmPopupData confirmData = new CommonConfirmPopupData(LangPack.Get("DataLoad_Fail"), LangPack.Get("Confirm"));
                PopupUI.ShowPopup(PopupType.CommonConfirmPopup, confirmData);
            }
        });
    }
}
