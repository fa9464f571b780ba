/*
 * Runs the game's lobby screen. Start sets the frame rate and music, fills the widgets from the
 * user and rank singletons, alternates the background skin, grants the day's attendance reward,
 * and starts three cooldown timers. Most button handlers play a click sound and then open a popup,
 * or open a mode through the m_sceneTransform transition callback. The two rewarded-ad cooldowns
 * and the puzzle cooldown share one pattern: a last-use timestamp taken from server time is saved
 * in PlayerPrefs as an invariant-culture string and loaded at Start. Each update method compares
 * that timestamp with a fixed delay, and a timer's finish callback calls the update again so the
 * label flips back. The class also holds a duel test harness that counts wins between two table
 * animals, and global time-scale buttons.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using SA.Common.Pattern;

public class EALobbyUI : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key that holds the background index for the next lobby load; Start keeps it at 1
    /// or 2.
    /// </summary>
    private const string EA_LOBBY_BG_KEY = "EA_LobbyBgKey";
    /// <summary>
    /// God stone cost that onClickFruitGachaBox spends before it opens the fruit gacha popup.
    /// </summary>
    private const int DEFAULT_FRUIT_GACHA_PRICE = 10;
    /// <summary>
    /// Seconds that must pass after the item 10 ad reward before the ad is offered again, measured
    /// against server time.
    /// </summary>
    private const int DELAY_ENCHANT_STONE_SEC = 60 * 60; // 1시간
    /// <summary>
    /// PlayerPrefs key for the server time of the last rewarded item 10 ad.
    /// </summary>
    private const string SAVE_ENCHANT_STONE_AD_TIME = "SAVE_ENCHANT_STONE_AD_TIME";
    /// <summary>
    /// 10800 seconds between item 11 ad rewards.
    /// </summary>
    private const int DELAY_ENCHANT_STONE_40_SEC = 60 * 60 * 3; // 3시간
    /// <summary>
    /// PlayerPrefs key for the server time of the last rewarded item 11 ad.
    /// </summary>
    private const string SAVE_ENCHANT_STONE_AD_40_TIME = "SAVE_ENCHANT_STONE_AD_40_TIME";
    /// <summary>
    /// 7200 seconds between puzzle mini-game plays.
    /// </summary>
    private const int DELAY_PUZZLE_SEC = 60 * 60 * 2; // 2시간

    /// <summary>
    /// Filled on first read by cacheTransform; Unity's object bool test also treats a destroyed
    /// Transform as missing, so it is fetched again then.
    /// </summary>
    private Transform m_cacheTransform;
    public Transform cacheTransform
    {
        get
        {
            if (!m_cacheTransform)
            {
                m_cacheTransform = base.transform;
            }
            return m_cacheTransform;
        }
        protected set
        {
            m_cacheTransform = value;
        }
    }
    private GameObject m_cacheGameObject;
    /// <summary>
    /// Same lazy cache as cacheTransform: it is fetched again whenever the cached reference is null
    /// or destroyed.
    /// </summary>
    public GameObject cacheGameObject
    {
        get
        {
            if (!m_cacheGameObject)
            {
                m_cacheGameObject = base.gameObject;
            }
            return m_cacheGameObject;
        }
        protected set
        {
            m_cacheGameObject = value;
        }
    }

    public SkeletonAnimation m_animalSpine;
    /// <summary>
    /// Shown by Refresh only when the user has no representative animal, with a skin chosen from
    /// the UI language.
    /// </summary>
    public SkeletonAnimation m_emptySpine;
    /// <summary>
    /// Background animation; Start gives it skin bg_1 or bg_2 and loops it.
    /// </summary>
    public SkeletonAnimation m_bgSpine;
    public EAAnimalInfoUI m_animalInfoUI;
    public SceneTransform m_sceneTransform;
    public TierUI m_tierUI;
    public UILabel m_nicknameLabel;
    public GameObject m_snowParticle;
    public GameObject m_achievementBadge;
    public GameObject m_messageBadge;
    public GameObject m_bgObject;
    public AnimationCurve m_fruitItemValueCurve;
    public GameObject m_snsObject;

    #region Singleton
    static EALobbyUI _instance;
    /// <summary>
    /// Looks up the scene object the first time it is read, and again while the object is missing
    /// or destroyed. Returns null if no EALobbyUI is in the scene, so every read searches the scene
    /// until one exists.
    /// </summary>
    public static EALobbyUI Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(EALobbyUI)) as EALobbyUI;
            }
            return _instance;
        }
    }
    #endregion // Singleton

    /// <summary>
    /// Which side attacks next in the test duel. It is never reset, so the side that opens the next
    /// round depends on how the previous round ended.
    /// </summary>
    private bool isMyTurn = true;
    /// <summary>
    /// win counts enemy deaths and lose counts deaths of the player's animal; the death callbacks
    /// in Duel set both, and onClickTestButton clears them per opponent.
    /// </summary>
    private int win = 0;
    private int lose = 0;
    /// <summary>
    /// Number of rounds already run against the current opponent; Duel stops repeating at 1000.
    /// </summary>
    private int round = 0;
    /// <summary>
    /// Set true before each round and cleared by a death callback; this ends the alternating
    /// attacks in duel.
    /// </summary>
    private bool isPlay = false;
    /// <summary>
    /// Table IDs and enchant level used by onClickTestButton; the up/down buttons change the IDs.
    /// </summary>
    private int myAnimalID = 103;
    private int enemyAnimalID = 104;
    private int enchant = 30;
    public UILabel m_myCountLabel;
    public UILabel m_enemyCountLabel;
    private EAAnimal m_vsEnemyAnimal;
    private int m_vsEnemyScore;

    /// <summary>
    /// The order matters: the UI is refreshed before the first-run popups, and each cooldown
    /// timestamp is loaded before its timer label is computed.
    /// </summary>
    void Start()
    {
        // The sleep-mode key defaults to 1, so 60 fps is used unless the key is stored as 0, which
        // gives 30 fps.
        if (PlayerPrefs.GetInt(EAUser.EA_SLEEPMODE_KEY, 1) != 0)
            Application.targetFrameRate = 60;
        else
            Application.targetFrameRate = 30;

        // Any previous track is stopped first; the main track plays only when music is turned on.
        SoundManager.instance.StopBgm();
        if (PlayerPrefsManager.IsOnMusic())
        {
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_main", 1);
        }

        Refresh();
        // A user with an empty nickname gets the nickname popup instead of the tutorial.
        if (EAUser.Instance.Nickname.Length < 1)
        {
            PopupUI.ShowPopup(PopupType.EANicknamePopup);
        }
        else
        {
            EAUser.Instance.ShowTutorial();
        }

        if (m_bgSpine != null)
        {
            m_bgSpine.gameObject.SetActive(true);
            // Uses the stored index now and stores the other one for the next load: (1 % 2) + 1 =
            // 2 and (2 % 2) + 1 = 1, so the backgrounds alternate on each lobby load.
            int infoIndex = PlayerPrefs.GetInt(EA_LOBBY_BG_KEY, 1);
            PlayerPrefs.SetInt(EA_LOBBY_BG_KEY, (infoIndex % 2) + 1);
            m_bgSpine.initialSkinName = string.Format("bg_{0}", infoIndex);
            // Initialized again so the skin name set just above is applied before the loop
            // animation starts.
            m_bgSpine.Initialize(true);
            m_bgSpine.state.SetAnimation(0, "animation", true);

            if (m_snowParticle != null)
                m_snowParticle.SetActive(infoIndex == 2);
        }

        // The reward is granted here, directly, only when today is not yet complete and
        // onRewardToDay reports a reward for today; the popup opened with false only displays it.
        if (!AttendanceManager.Instance.isCompleteDay())
        {
            if (AttendanceManager.Instance.onRewardToDay())
            {
                AttendancePopupData data = new AttendancePopupData(false);
                PopupUI.ShowPopup(PopupType.AttendancePopup, data);

                AttendanceData attendData = AttendanceTable.GetData(AttendanceManager.Instance.AttendanceCount == 0 ? AttendanceManager.DEFAULT_DAY : AttendanceManager.Instance.AttendanceCount); // day 30 is stored as 0
                if (attendData != null)
                    Debug.Log(string.Format("attendData.id {0}", attendData.id));

                // A reward type other than Gold, GodStone or Item grants nothing here.
                switch (attendData.rewardType)
                {
                    case RewardType.Gold:
                        EAUser.Instance.AddGold(attendData.RewardValue);
                        break;
                    case RewardType.GodStone:
                        EAUser.Instance.AddGodStone(attendData.RewardValue);
                        break;
                    case RewardType.Item:
                        EAUser.Instance.AddItem(attendData.RewardID, attendData.RewardValue);
                        break;
                }
            }
        }

        // Each timestamp must be loaded before its update runs; otherwise the field is still
        // DateTime.MinValue and the label would read FREE.
        LoadEnchantStoneAdTime();
        if (m_enchantStoneAdTimerUI != null)
        {
            m_enchantStoneAdTimerUI.setTextType(TimerUI.TextType.MMSS);
            // When the countdown finishes, the update runs again, finds the delay has passed, and
            // sets the label back to FREE.
            m_enchantStoneAdTimerUI.setFinishedCallback(() =>
                {
                    updateEnchantStoneAd();
                });
        }
        // Sets the label right away instead of waiting for a timer event.
        this.updateEnchantStoneAd();


        // Same load, configure and update sequence as the 1-hour ad timer, with an
        // hours-minutes-seconds display.
        LoadEnchantStone40AdTime();
        if (m_enchantStoneAd40TimerUI != null)
        {
            m_enchantStoneAd40TimerUI.setTextType(TimerUI.TextType.HHMMSS);
            m_enchantStoneAd40TimerUI.setFinishedCallback(() =>
                {
                    updateEnchantStone40Ad();
                });
        }
        this.updateEnchantStone40Ad();

        // Puzzle cooldown, set up the same way; its ready label reads PLAY instead of FREE.
        LoadPuzzleTime();
        if (m_puzzleTimerUI != null)
        {
            m_puzzleTimerUI.setTextType(TimerUI.TextType.HHMMSS);
            m_puzzleTimerUI.setFinishedCallback(() =>
                {
                    updatePuzzleTime();
                });
        }
        this.updatePuzzleTime();
        if (m_snsObject)
        {
            // The share button stays visible only until onClickSns sets the event flag to 1.
            m_snsObject.SetActive(PlayerPrefs.GetInt(Config.KEY_SNS_EVENT, 0) == 0);
        }

        if (Config.store == Config.Store.oneStore)
        {
            // Product details are requested only in builds for that store.
            OneStoreIapManger.Instance.getProductDetails();
        }

    }


    /// <summary>
    /// Show and Hide switch only the background object; the dungeon and puzzle entries call Hide so
    /// the lobby background does not stay behind the mode.
    /// </summary>
    public void Show()
    {
        if (m_bgObject != null)
            m_bgObject.SetActive(true);
    }

    public void Hide()
    {
        if (m_bgObject != null)
            m_bgObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the lobby widgets from current user and rank state. The animal reward handlers in
    /// onClickPuzzleButton call it after gold or god stone changes.
    /// </summary>
    public void Refresh()
    {
        EATopMenu.Instance.Refresh();

        if (m_animalInfoUI != null)
        {
            if (EAUser.Instance.RepresentativeAnimal)
            {
                m_animalInfoUI.Show(EAUser.Instance.RepresentativeAnimal, 50);
            }
            // The info panel is visible exactly when a representative animal exists; the
            // empty-slot spine below uses the opposite condition.
            m_animalInfoUI.cacheGameObject.SetActive(EAUser.Instance.RepresentativeAnimal != null ? true : false);
        }

        if (m_emptySpine != null)
        {
            m_emptySpine.gameObject.SetActive(EAUser.Instance.RepresentativeAnimal == null ? true : false);
            if (EAUser.Instance.RepresentativeAnimal == null)
            {
                // The skin name is the lowercase language name, except CHI, which maps to the skin
                // "cha".
                string skinName = LangPack.langType.ToString().ToLower();
                if (LangPack.langType == LangPack.LangType.CHI)
                {
                    skinName = "cha";
                }
                m_emptySpine.initialSkinName = skinName;
                m_emptySpine.Initialize(true);
                m_emptySpine.state.SetAnimation(0, "animation", true);
            }
        }

        if (m_tierUI != null)
        {
            // Tier widget values come straight from the rank manager.
            m_tierUI.Show(EARankManager.Instance.Tier, EARankManager.Instance.score, EARankManager.Instance.win, EARankManager.Instance.lose, EARankManager.Instance.consecutive);
        }

        UpdateNickname();
        UpdateAchievementBadge();
        UpdateMessageBadge();
    }

    public void UpdateNickname()
    {
        if (m_nicknameLabel != null)
        {
            m_nicknameLabel.text = EAUser.Instance.Nickname;
        }
    }

    public void UpdateAchievementBadge()
    {
        if (m_achievementBadge != null)
        {
            // The badge lights if at least one achievement has Complete status; the loop does not
            // stop early and checks every entry.
            bool hasCompleteAchievement = false;

            foreach (KeyValuePair<EAAchievementData.AchievementType, EAAchievement> achi in EAUser.Instance.achievements)
            {
                if (achi.Value.status == EAAchievement.Status.Complete)
                {
                    hasCompleteAchievement = true;
                }
            }

            if (m_achievementBadge != null)
            {
                m_achievementBadge.SetActive(hasCompleteAchievement);
            }
        }
    }

    public void UpdateMessageBadge()
    {
        if (m_messageBadge != null)
        {
            // The badge lights whenever at least one message is waiting.
            m_messageBadge.SetActive(EAMessageManager.Instance.messages.Count > 0);
        }
    }

    /// <summary>
    /// Test harness, not gameplay: it resets both animals, sets each one as the other's target, and
    /// installs death callbacks that count the result and end the round. It then runs one round
    /// with duel, increments round, and calls itself until 1000 rounds are done before logging the
    /// totals. The enemy's "Win" figure in the log is lose, which counts deaths of the player's
    /// animal.
    /// </summary>
    void Duel(EAAnimal my, EAAnimal enemy)
    {
        my.ResetInstant();
        enemy.ResetInstant();

        if (my)
        {
            my.setEnemyAnimal(enemy);
            my.DeathCallback = delegate(DuelAnimal duelAnimal)
            {
                lose++;
                isPlay = false;
            };
        }

        if (enemy)
        {
            enemy.setEnemyAnimal(my);
            enemy.DeathCallback = delegate(DuelAnimal duelAnimal)
            {
                win++;
                isPlay = false;
            };
        }
        
        isPlay = true;
        duel(my, enemy);
        ++round;
        if (round < 1000)
            Duel(my, enemy);
        else
        {
            Debug.Log(string.Format("[{0}] Win:{1}        [{2}] Win: {3}", my.Data.name, win, enemy.Data.name, lose));
        }
    }

    /// <summary>
    /// Alternates single attacks between the two animals and repeats while isPlay stays true. It
    /// depends on an Attack eventually firing a DeathCallback; otherwise it never returns.
    /// </summary>
    void duel(EAAnimal my, EAAnimal enemy)
    {
        if (isMyTurn)
        {
            my.Attack();
        }
        else
        {
            enemy.Attack();
        }

        isMyTurn = !isMyTurn;

        if (isPlay)
        {
            duel(my, enemy);
        }
    }

    /// <summary>
    /// IDs are kept at 1 or more and have no upper bound, so an ID with no table row can be chosen.
    /// </summary>
    public void onClickMyUP()
    {
        myAnimalID = Mathf.Max(1, myAnimalID + 1);
        updateTestLabels();
    }

    public void onClickMyDown()
    {
        myAnimalID = Mathf.Max(1, myAnimalID - 1);
        updateTestLabels();
    }

    public void onClickEnemyUp()
    {
        enemyAnimalID = Mathf.Max(1, enemyAnimalID + 1);
        updateTestLabels();
    }

    public void onClickEnemyDown()
    {
        enemyAnimalID = Mathf.Max(1, enemyAnimalID - 1);
        updateTestLabels();
    }

    void updateTestLabels()
    {
        if (m_myCountLabel != null)
        {
            m_myCountLabel.text = string.Format("{0}", myAnimalID);
        }
        if (m_enemyCountLabel != null)
        {
            m_enemyCountLabel.text = string.Format("{0}", enemyAnimalID);
        }
    }

    /// <summary>
    /// Runs one player animal against 8 consecutive enemy IDs; with the defaults these are 104
    /// through 111. Counters are reset per opponent, but the same player animal is reused, so
    /// Duel's ResetInstant is what restores it between runs.
    /// </summary>
    public void onClickTestButton()
    {
        EAAnimal my = new EAAnimal(EAAnimalTable.GetData(myAnimalID), enchant);
        for (int i = 0; i < 8; ++i)
        {
            EAAnimal enemy = new EAAnimal(EAAnimalTable.GetData(enemyAnimalID + i), enchant);

            win = 0;
            lose = 0;
            round = 0;
            Duel(my, enemy);
        }
    }

    /// <summary>
    /// The current tutorial step is completed before the popup opens and advanced after it. Both
    /// calls run even without a representative animal, in which case no popup opens.
    /// </summary>
    public void onClickEnchantButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        EAUser.Instance.completeTutorial();
        if (EAUser.Instance.RepresentativeAnimal != null)
        {
			EAAnimalEnchantPopupData data = new EAAnimalEnchantPopupData(EAUser.Instance.RepresentativeAnimal);
            PopupUI.ShowPopup(PopupType.EAAnimalEnchantPopup, data);

        }
        EAUser.Instance.nextTutorial();
    }

    public void onClickItemInventoryButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        PopupUI.ShowPopup(PopupType.EAItemlInventoryPopup);
    }

    public void onClickInventoryButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        EAUser.Instance.completeTutorial();
        PopupUI.ShowPopup(PopupType.EAAnimalInventoryPopup);
        EAUser.Instance.nextTutorial();
    }

    public void onClickFruitItemInventory()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        PopupUI.ShowPopup(PopupType.EAFruitItemInventoryPopup);
    }

    public void onClickAchievement()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        PopupUI.ShowPopup(PopupType.EAAchievementPopup);
    }

    public void onClickMessage()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        PopupUI.ShowPopup(PopupType.EAMessagePopup);
    }

    /// <summary>
    /// Needs a representative animal and a transition object, or a SelectAnimal alert is shown. The
    /// callback runs once the transition is shown: it hides the lobby background, opens the dungeon
    /// popup, restores the top menu depth and switches to dungeon music.
    /// </summary>
    public void onClickDungeonButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        if (EAUser.Instance.RepresentativeAnimal != null && m_sceneTransform != null)
        {
            m_sceneTransform.Show(EADungeonRewardPopup.Type.Dungeon, () =>
            {
                Hide();
                PopupUI.ShowPopup(PopupType.EADungeonPopup);

                EATopMenu.Instance.SetDefaultDepth();

                SoundManager.instance.StopBgm();
                if (PlayerPrefsManager.IsOnMusic())
                {
                    SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_dungeon", 1);
                }
            });
        }
        else
        {
            CommonAlertPopupData data = new CommonAlertPopupData(LangPack.Get("SelectAnimal"));
            PopupUI.ShowPopup(PopupType.CommonAlertPopup, data);
        }
    }

    /// <summary>
    /// Same gate as the dungeon entry, but this callback does not call Hide, so the lobby
    /// background stays on.
    /// </summary>
    public void onClickTowerButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        if (EAUser.Instance.RepresentativeAnimal != null && m_sceneTransform != null)
        {
            m_sceneTransform.Show(EADungeonRewardPopup.Type.AnimalTower, () =>
            {
                PopupUI.ShowPopup(PopupType.EATowerPopup);

                EATopMenu.Instance.SetDefaultDepth();

                SoundManager.instance.StopBgm();
                if (PlayerPrefsManager.IsOnMusic())
                {
                    SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_dungeon", 1);
                }
            });
        }
        else
        {
            CommonAlertPopupData data = new CommonAlertPopupData(LangPack.Get("SelectAnimal"));
            PopupUI.ShowPopup(PopupType.CommonAlertPopup, data);
        }
    }

    /// <summary>
    /// Same gate and transition as the tower entry; the callback plays the VS track instead.
    /// </summary>
    public void onClickVSButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        if (EAUser.Instance.RepresentativeAnimal != null && m_sceneTransform != null)
        {

            m_sceneTransform.Show(EADungeonRewardPopup.Type.VS, () =>
            {
                PopupUI.ShowPopup(PopupType.EAvsPopup);

                EATopMenu.Instance.SetDefaultDepth();

                SoundManager.instance.StopBgm();
                if (PlayerPrefsManager.IsOnMusic())
                {
                    SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_vs", 1);
                }
            });

        }
        else
        {
            CommonAlertPopupData data = new CommonAlertPopupData(LangPack.Get("SelectAnimal"));
            PopupUI.ShowPopup(PopupType.CommonAlertPopup, data);
        }

    }

    public void onClickBuyAnimalButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        PopupUI.ShowPopup(PopupType.EABuyAnimalPopup);
    }

    /// <summary>
    /// When the game service is not connected, this starts a connection and shows the leaderboard
    /// from the connect event. The handler is removed before it is added, so repeated clicks leave
    /// only one subscription.
    /// </summary>
    public void onClickRankingButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        if (Singleton<UM_GameServiceManager>.Instance.IsConnected)
        {
            Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI("leaderboard_ranking");
        }
        else
        {
            Singleton<UM_GameServiceManager>.Instance.Connect();
            UM_GameServiceManager.OnPlayerConnected -= onConnectedLeaderBoard;
            UM_GameServiceManager.OnPlayerConnected += onConnectedLeaderBoard;
        }
    }

    /// <summary>
    /// Unsubscribes itself first, so one click shows the leaderboard once even if the service
    /// reconnects later.
    /// </summary>
    void onConnectedLeaderBoard()
    {
        UM_GameServiceManager.OnPlayerConnected -= onConnectedLeaderBoard;
        Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI("leaderboard_ranking");        
    }

    public void onClickSettingButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        EATopMenu.Instance.SetDefaultDepth();
        
        PopupUI.ShowPopup(PopupType.EASettingPopup);
    }

    public void onClickHelpButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        EATopMenu.Instance.SetDefaultDepth();
        PopupUI.ShowPopup(PopupType.EAHelpPopup);
    }

    public void onClickShopButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        EATopMenu.Instance.SetDefaultDepth();
        PopupUI.ShowPopup(PopupType.EAShopPopup);
    }

    public void onClickTierInfoButton()
    {
        EATopMenu.Instance.SetDefaultDepth();
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        PopupUI.ShowPopup(PopupType.EATierInfoPopup);
    }

    /// <summary>
    /// Tapping the displayed animal behaves exactly like the enchant button, tutorial steps
    /// included.
    /// </summary>
    public void onClickRepresentativeAnimal()
    {
        onClickEnchantButton();
    }

    public void onClickTipButton()
    {
        EATopMenu.Instance.SetDefaultDepth();
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        PopupUI.ShowPopup(PopupType.EAHelpPopup);
    }

    /// <summary>
    /// Unlike the other mode entries, this one does not check for a representative animal. It goes
    /// through Instance rather than this and does nothing without a transition object.
    /// </summary>
    public void onClickWeekDungeon()
    {
        EATopMenu.Instance.SetDefaultDepth();
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        if (null != Instance.m_sceneTransform)
        {
            Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Boss, () =>
            {
                PopupUI.ShowPopup(PopupType.EARaidPopup);
            });
        }
    }

    /// <summary>
    /// The price is spent before the gacha popup opens. If UseGodStone returns false, a confirm
    /// popup offers the shop instead, and its callback opens the shop popup.
    /// </summary>
    public void onClickFruitGachaBox()
    {
        EATopMenu.Instance.SetDefaultDepth();
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        if (EAUser.Instance.UseGodStone(DEFAULT_FRUIT_GACHA_PRICE))
        {
            EAGiftBoxPopupData data = new EAGiftBoxPopupData(EAGiftBoxPopupData.GachaMode.FruitItem);
            PopupUI.ShowPopup(PopupType.EAGiftBoxPopup, data);
        }
        else
        {
            CommonConfirmPopupData data = new CommonConfirmPopupData(LangPack.Get("LackGodStone"), LangPack.Get("LackGodStoneMoveShop"));
            PopupUI.ShowPopup(PopupType.CommonConfirmPopup, data, () =>
                {
                    PopupUI.ShowPopup(PopupType.EAShopPopup);
                });
        }
    }
    public void onClickAttendance()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        EATopMenu.Instance.SetDefaultDepth();

        AttendancePopupData data = new AttendancePopupData(true);
        // Passes true, where Start passes false when it grants the day's reward.
        PopupUI.ShowPopup(PopupType.AttendancePopup, data);
    }
    public void onClickSns()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        Debug.Log("onClickSns");
        // One-time event: the flag is set before the share page opens. The button is then hidden
        // and item 10 is granted ten times, only on the first click.
        if (PlayerPrefs.GetInt(Config.KEY_SNS_EVENT, 0) == 0)
        {
            PlayerPrefs.SetInt(Config.KEY_SNS_EVENT, 1);
            Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=https://studio.example/videos/promo");
            if (m_snsObject)
            {
                m_snsObject.SetActive(false);
            }
            EAUser.Instance.AddItem(10, 10);
        }
    }

    #region EnchantStoneAD

    public TimerUI m_enchantStoneAdTimerUI;
    /// <summary>
    /// DateTime.MinValue means no rewarded ad is recorded, so the reward is available.
    /// </summary>
    private DateTime m_enchantStoneAdTime = DateTime.MinValue;

    /// <summary>
    /// Sets the button label from server time. While server time is unknown (MinValue) it blanks
    /// the label and leaves any running timer alone. Otherwise it stops the timer and either shows
    /// FREE or counts down to the last watch plus 3600 seconds. For example, a watch 1200 seconds
    /// ago gives 1200 &lt; 3600, so the timer runs to the watch time + 3600 s, and its finish
    /// callback sets FREE.
    /// </summary>
    void updateEnchantStoneAd()
    {
        if (m_enchantStoneAdTimerUI != null)
        {
            DateTime serverTime = EAWWW.instance.GetServerTime();
            if (serverTime == DateTime.MinValue)
            {
                m_enchantStoneAdTimerUI.m_timerLabel.text = string.Empty;
                return;
            }

            m_enchantStoneAdTimerUI.stopTimer();

            if (m_enchantStoneAdTime == DateTime.MinValue)
            {
                m_enchantStoneAdTimerUI.m_timerLabel.text = "FREE";
            }
            else
            {
                TimeSpan addTime = EAWWW.instance.GetServerTime() - m_enchantStoneAdTime;
                if (DELAY_ENCHANT_STONE_SEC > addTime.TotalSeconds)
                {
                    m_enchantStoneAdTimerUI.Reset();
                    m_enchantStoneAdTimerUI.startTimer(m_enchantStoneAdTime.AddSeconds(DELAY_ENCHANT_STONE_SEC), 1f);
                }
                else
                {
                    m_enchantStoneAdTimerUI.m_timerLabel.text = "FREE";
                }
            }
        }
    }

    /// <summary>
    /// The ad is shown only when none is recorded or more than the delay has passed; otherwise the
    /// click does nothing. If server time is MinValue, the difference is negative, so no ad is
    /// shown.
    /// </summary>
    public void onClickEnchantStoneAD()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        Debug.Log("onClickEnchantStoneAD");
        if (m_enchantStoneAdTime == DateTime.MinValue)
        {
            ShowEnchantStoneAD();
        }
        else
        {
            TimeSpan addTime = EAWWW.instance.GetServerTime() - m_enchantStoneAdTime;
            if (DELAY_ENCHANT_STONE_SEC < addTime.TotalSeconds)
            {
                ShowEnchantStoneAD();
            }
        }
    }

    private void ShowEnchantStoneAD()
    {
        // All of the steps below run only for a completed ad. The timestamp is saved before the
        // timer update, so the cooldown survives a restart. Then one item 10 is granted, the
        // reward popup is shown and the analytics event is logged.
        EAAdvertisements.instance.ShowAd(true, (bool success) =>
        {
            if (!success)
                return;
            m_enchantStoneAdTime = EAWWW.instance.GetServerTime();
            SaveEnchantStoneAdTime();
            updateEnchantStoneAd();

            EAUser.Instance.AddItem(10, 1);            
            EAParceOutRewardPopupData data = new EAParceOutRewardPopupData(EAItemTable.GetData(10), false, 0);
            PopupUI.ShowPopup(PopupType.EAParceOutRewardPopup, data);
            Toast.Analytics.GameAnalytics.traceEvent("Advertisement", "Advertisement_View", "FreeStoneAD30", string.Empty, 1, 0);
        }, "rewardedVideo");
    }

    private void SaveEnchantStoneAdTime()
    {
        // Invariant culture keeps the saved text independent of the device locale; the Load method
        // reads it back through Util.ParseSavedTime.
        PlayerPrefs.SetString(SAVE_ENCHANT_STONE_AD_TIME, m_enchantStoneAdTime.ToString(CultureInfo.InvariantCulture));
    }

    private void LoadEnchantStoneAdTime()
    {
        // Without a saved key the field stays MinValue, which the update and click methods treat
        // as available.
        if (PlayerPrefs.HasKey(SAVE_ENCHANT_STONE_AD_TIME))
        {
            m_enchantStoneAdTime = Util.ParseSavedTime(PlayerPrefs.GetString(SAVE_ENCHANT_STONE_AD_TIME));
        }
    }


    #endregion
    #region EnchantStone40AD

    public TimerUI m_enchantStoneAd40TimerUI;
    /// <summary>
    /// MinValue means no item 11 ad is recorded.
    /// </summary>
    private DateTime m_enchantStone40AdTime = DateTime.MinValue;

    /// <summary>
    /// Same logic as updateEnchantStoneAd with the 3-hour delay; this one reuses the serverTime it
    /// already read for the difference.
    /// </summary>
    void updateEnchantStone40Ad()
    {
        if (m_enchantStoneAd40TimerUI != null)
        {
            DateTime serverTime = EAWWW.instance.GetServerTime();
            if (serverTime == DateTime.MinValue)
            {
                m_enchantStoneAd40TimerUI.m_timerLabel.text = string.Empty;
                return;
            }

            m_enchantStoneAd40TimerUI.stopTimer();

            if (m_enchantStone40AdTime == DateTime.MinValue)
            {
                m_enchantStoneAd40TimerUI.m_timerLabel.text = "FREE";
            }
            else
            {
                TimeSpan addTime = serverTime - m_enchantStone40AdTime;
                if (DELAY_ENCHANT_STONE_40_SEC > addTime.TotalSeconds)
                {
                    m_enchantStoneAd40TimerUI.Reset();
                    m_enchantStoneAd40TimerUI.startTimer(m_enchantStone40AdTime.AddSeconds(DELAY_ENCHANT_STONE_40_SEC), 1f);
                }
                else
                {
                    m_enchantStoneAd40TimerUI.m_timerLabel.text = "FREE";
                }
            }
        }
    }

    /// <summary>
    /// Same gate as onClickEnchantStoneAD, with the 3-hour delay; it logs the same message as the
    /// 1-hour button.
    /// </summary>
    public void onClickEnchantStone40AD()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        Debug.Log("onClickEnchantStoneAD");
        if (m_enchantStone40AdTime == DateTime.MinValue)
        {
            ShowEnchantStone40AD();
        }
        else
        {
            TimeSpan addTime = EAWWW.instance.GetServerTime() - m_enchantStone40AdTime;
            if (DELAY_ENCHANT_STONE_40_SEC < addTime.TotalSeconds)
            {
                ShowEnchantStone40AD();
            }
        }
    }

    private void ShowEnchantStone40AD()
    {
        // Completed ads only: stamp and save the server time, refresh the timer, grant one item
        // 11, then show the popup and log the event under its own name.
        EAAdvertisements.instance.ShowAd(true, (bool success) =>
        {
            if (!success)
                return;
            m_enchantStone40AdTime = EAWWW.instance.GetServerTime();
            SaveEnchantStone40AdTime();
            updateEnchantStone40Ad();

            EAUser.Instance.AddItem(11, 1);
            EAParceOutRewardPopupData data = new EAParceOutRewardPopupData(EAItemTable.GetData(11), false, 0);
            PopupUI.ShowPopup(PopupType.EAParceOutRewardPopup, data);
            Toast.Analytics.GameAnalytics.traceEvent("Advertisement", "Advertisement_View", "FreeStoneAD40", string.Empty, 1, 0);
        }, "rewardedVideo");
    }

    private void SaveEnchantStone40AdTime()
    {
        // Saved in invariant culture, like the 1-hour timestamp.
        PlayerPrefs.SetString(SAVE_ENCHANT_STONE_AD_40_TIME, m_enchantStone40AdTime.ToString(CultureInfo.InvariantCulture));
    }

    private void LoadEnchantStone40AdTime()
    {
        if (PlayerPrefs.HasKey(SAVE_ENCHANT_STONE_AD_40_TIME))
        {
            m_enchantStone40AdTime = Util.ParseSavedTime(PlayerPrefs.GetString(SAVE_ENCHANT_STONE_AD_40_TIME));
        }
    }

    #endregion EnchantStone40AD
    #region Puzzle
    [HeaderAttribute("Puzzle")]
    public TimerUI m_puzzleTimerUI;
    /// <summary>
    /// MinValue means the puzzle has never been played and can start now.
    /// </summary>
    private DateTime m_puzzleTime = DateTime.MinValue;

    private void SavePuzzleTime()
    {
        PlayerPrefs.SetString(Config.SAVE_PUZZLE_TIME, m_puzzleTime.ToString(CultureInfo.InvariantCulture));
    }

    private void LoadPuzzleTime()
    {
        if (PlayerPrefs.HasKey(Config.SAVE_PUZZLE_TIME))
        {
            m_puzzleTime = Util.ParseSavedTime(PlayerPrefs.GetString(Config.SAVE_PUZZLE_TIME));
        }
    }

    /// <summary>
    /// Same timer logic as the ad buttons with the 2-hour delay; the ready label reads PLAY.
    /// </summary>
    private void updatePuzzleTime()
    {
        if (m_puzzleTimerUI != null)
        {
            DateTime serverTime = EAWWW.instance.GetServerTime();
            if (serverTime == DateTime.MinValue)
            {
                m_puzzleTimerUI.m_timerLabel.text = string.Empty;
                return;
            }

            m_puzzleTimerUI.stopTimer();

            if (m_puzzleTime == DateTime.MinValue)
            {
                m_puzzleTimerUI.m_timerLabel.text = "PLAY";
            }
            else
            {
                TimeSpan addTime = serverTime - m_puzzleTime;
                if (DELAY_PUZZLE_SEC > addTime.TotalSeconds)
                {
                    m_puzzleTimerUI.Reset();
                    m_puzzleTimerUI.startTimer(m_puzzleTime.AddSeconds(DELAY_PUZZLE_SEC), 1f);
                }
                else
                {
                    m_puzzleTimerUI.m_timerLabel.text = "PLAY";
                }
            }
        }
    }

    /// <summary>
    /// True if the puzzle has never been played or more than 7200 seconds have passed since the
    /// last start. Exactly 7200 seconds still returns false.
    /// </summary>
    private bool validPuzzle()
    {
        if (DateTime.MinValue == m_puzzleTime)
        {
            return true;
        }

        TimeSpan addTime = EAWWW.instance.GetServerTime() - m_puzzleTime;
        return DELAY_PUZZLE_SEC < addTime.TotalSeconds;
    }

    /// <summary>
    /// The cooldown is stamped inside the transition callback, so it starts when the game opens,
    /// not when it ends. Because the timestamp is saved before the prefab loads, the cooldown
    /// starts even if the prefab is not found.
    /// </summary>
    public void onClickPuzzleButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        if (validPuzzle())
        {
            m_sceneTransform.Show(EADungeonRewardPopup.Type.Puzzle, () =>
            {
                Hide();

                m_puzzleTime = EAWWW.instance.GetServerTime();
                SavePuzzleTime();
                updatePuzzleTime();


                GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/MiniGame");
                if (prefab != null)
                {
                    GameObject instance = Instantiate(prefab);
                    // The game is attached under the UI camera, with position (1,1,1) and unit
                    // scale in that camera's space.
                    instance.transform.parent = UI_Singleton<UIManager>.Instance.uiCamera.transform;
                    instance.transform.localPosition = Vector3.one;
                    instance.transform.localScale = Vector3.one;

                    LZCardGame game = instance.GetComponent<LZCardGame>();
                    SoundManager.instance.StopBgm();
                    game.ShowStartAnimation();
                    // Rewards are granted only through OnSuccess. Gold and god stone refresh the
                    // lobby; enchant stone and gem rewards add the card's item ID without a
                    // refresh, and any other reward type grants nothing.
                    game.OnSuccess += (LZCardData cardData) =>
                    {
                        switch (cardData.reward)
                        {
                            case LZCardData.RewardType.gold:
                                EAUser.Instance.AddGold(cardData.value);
                                Instance.Refresh();
                                break;
                            case LZCardData.RewardType.enchantStone:
                            case LZCardData.RewardType.gem:
                                EAUser.Instance.AddItem(cardData.ID, cardData.value);
                                break;
                            case LZCardData.RewardType.godstone:
                                EAUser.Instance.AddGodStone(cardData.value);
                                Instance.Refresh();
                                break;
                        }
                    };
                }
            });
        }
    }
    #endregion
    /// <summary>
    /// These set Unity's global Time.timeScale; for example, 3 makes scaled time run three times
    /// faster for everything in the game, not only this screen.
    /// </summary>
    public void onClick1xButton()
    {
        Time.timeScale = 1;
    }

    public void onClick3xButton()
    {
        Time.timeScale = 3;
    }

    public void onClick5xButton()
    {
        Time.timeScale = 5;
    }
}
