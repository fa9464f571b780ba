/*
 * Runs a dungeon climb in which the user's representative animal fights one floor after another.
 * SetPopupInfo sets depths and the duel layer callbacks, then Reset picks the starting floor and
 * clears the collected rewards. The start button calls Ready, which plays a ready-go animation
 * whose end calls StartDuel. During a duel, each turn event shows rock-paper-scissors with a
 * 2-second timer. When the timer runs out, the enemy picks at random and the outcome calls WinRps
 * or ResetRPS on the two animals. Each win adds rewards, moves tower up a floor and brings in the
 * next enemy. A loss or a quit grants everything collected and opens EACommonRewardPopup, whose OK
 * resets the run (and restarts it when auto retry is on) and whose cancel goes back to the lobby.
 */
using UnityEngine;
using System.Collections.Generic;

public class EADungeonPopup : PopupUI {
    /// <summary>
    /// Length in seconds of a rock-paper-scissors round; it also scales the timer progress bar.
    /// </summary>
    const float DEFAULT_WAIT_TIME = 2.0f;

    public enum Status {
        Play,
        None
    }

    public enum RockPaperScissorResult {
        Win,
        Lose,
        Draw,
        None
    }

    public enum RockPaperScissorStatus {
        Show,
        Hide,
        None
    }


    public UIPanel[] m_panels;
    public UILabel m_floorLabel;
    

    public EADuelLayer m_duelLayer;
    public GameObject m_menuObject;
    public EAAnimalInfoUI m_myStatusUI;
    public EAAnimalInfoUI m_enemyStatusUI;
    public dhTweenPosition[] m_infoTweenPositions;
    public RockPaperScissors m_myRockPaperScissors;
    public RockPaperScissors m_enemyRockPaperScissors;
    public UIProgressBar m_timerProgressBar;
    public TimerUI m_timer;
    public UISprite m_rpsResultSprite;
    public Spine.Unity.SkeletonAnimation m_readyGoSpine;

    /// <summary>
    /// PlayerPrefs key for the chosen game speed (1, 2 or 3). It is read back as a float and cast
    /// to int.
    /// </summary>
    private const string DUNGEON_SPEED_KEY = "EA_DungeonSpeedKey";
    public UILabel m_speedLabel;

    public EADungeonRewardUI m_rewardUI;

    public ToggleSwitch m_autoToggleSwitch;
    public GameObject m_autoRetryObject;
    /// <summary>
    /// Loaded from PlayerPrefs in Reset; Quit clears it only in memory.
    /// </summary>
    private bool isAutoRetry;

    /// <summary>
    /// Play from StartDuel until a loss. ResetInstant only restarts the next floor's duel while
    /// this is Play.
    /// </summary>
    public Status status = Status.None;
    /// <summary>
    /// Keeps EventTurnCallback from showing the rock-paper-scissors panel again while it is already
    /// showing.
    /// </summary>
    private RockPaperScissorStatus m_rpsStatus = RockPaperScissorStatus.None;

    /// <summary>
    /// Current dungeon floor. It selects the EADungeonTable entry for both the enemy and the
    /// rewards.
    /// </summary>
    private int tower = 1;

    private EAAnimal m_myAnimal;
    private EAAnimal m_enemyAnimal;
    private int m_duelLayerDepth;
    /// <summary>
    /// Holds the screen sleep setting from before this popup opened, so OnDestroy can put it back.
    /// </summary>
    private int m_preSleepTimeout;

    /// <summary>
    /// Item ID mapped to how many of that item were collected this run. Nothing is granted until
    /// the run ends.
    /// </summary>
    private Dictionary<int, int> m_rewardItemDict = new Dictionary<int, int>();
    
    private int m_rewardGold;
    private int m_rewardGodStone;

    private Vector3 touchedPos;

    private float m_timescale;

    void Start() {
        if(EAAdvertisements.instance.banner == null) {
            EAAdvertisements.instance.CreateBanner();
        }

        if(EAAdvertisements.instance.banner != null) {
            EAAdvertisements.instance.banner.Show();
        }

        if(m_timer) {
            // When the rock-paper-scissors timer expires, the enemy picks at random and the result
            // is shown and applied; the second callback given to ShowResultObject hides the result
            // and the panel.
            m_timer.setFinishedCallback(() => {
                // 타이머 다됨
            
                if(m_enemyRockPaperScissors) {
                    m_enemyRockPaperScissors.RandomSelectObject();
                    m_enemyRockPaperScissors.ShowResultObject(()=> {

                        // A player who picked nothing loses (see RockPaperScissor).
                        RockPaperScissorResult result = RockPaperScissor(m_myRockPaperScissors, m_enemyRockPaperScissors);

                        if(m_rpsResultSprite) {
                            // The result's lowercase name picks the assets, so Win uses sprite
                            // text_win and sound game_win.
                            m_rpsResultSprite.spriteName = string.Format("text_{0}", result.ToString().ToLower());
                           
                            m_rpsResultSprite.cachedGameObject.SetActive(true);

                            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, string.Format("game_{0}", result.ToString().ToLower()));
                        }

                        // The winner calls WinRps and the loser calls ResetRPS; on a draw both
                        // call ResetRPS.
                        if(m_myAnimal && m_enemyAnimal) {
                            switch(result) {
                                case RockPaperScissorResult.Win:
                                    m_myAnimal.WinRps();
                                    m_enemyAnimal.ResetRPS();
                                    break;
                                case RockPaperScissorResult.Lose:
                                    m_myAnimal.ResetRPS();
                                    m_enemyAnimal.WinRps();
                                    break;
                                case RockPaperScissorResult.Draw:
                                    m_myAnimal.ResetRPS();
                                    m_enemyAnimal.ResetRPS();
                                    break;
                            }
                        }
                    },() => {
                        _hideRPSResult();
                        HideRockPaperScissor();
                    
                    });
                }
                
                // The player's choice is revealed with no callbacks, so only the enemy's reveal
                // drives the result.
                if(m_myRockPaperScissors) {
                    m_myRockPaperScissors.ShowResultObject(null, null);
                }
            });

            // Fills the bar in proportion to DEFAULT_WAIT_TIME; a value of 1.0 gives half a bar.
            m_timer.ChangeTimerCallback = (float time) => {
                if(m_timerProgressBar) {
                    m_timerProgressBar.Set(time/DEFAULT_WAIT_TIME, true);
                }
            };
        }

        // Stops the screen from sleeping during the dungeon; OnDestroy restores the saved value.
        m_preSleepTimeout = Screen.sleepTimeout;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null) {
        SoundManager.instance.StopBgm();
        if (PlayerPrefsManager.IsOnMusic()) {
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_dungeon", 1.0f);
        }

        // Base sorting order for this popup's layers, raised by 10 for each popup already on the
        // stack.
        m_duelLayerDepth = defaultDrawOrder + 10*popupStack.Count + 1;

        for(int i = 0; i < m_panels.Length; i++) {
            // Panel i sits at base + 4 + i, above the duel layer at the base; the status UIs use
            // base + 7.
            m_panels[i].sortingOrder = m_duelLayerDepth + 4 + i;
            m_panels[i].depth = m_panels[i].sortingOrder;
        }

        if(m_readyGoSpine) {
            MeshRenderer renderer = m_readyGoSpine.GetComponent<MeshRenderer>();
            if(renderer) {
                // The ready-go animation shares the top panel's order so it draws above the
                // others; at least one panel must exist.
                renderer.sortingOrder = m_panels[m_panels.Length-1].sortingOrder;
            }
        }

        if(m_duelLayer) {
            m_duelLayer.FinishedCallback = (bool isWin) => {
                EndDuel(isWin);
                return;
            };

            // Stops the rock-paper-scissors timer as the duel is about to end, so a late timeout
            // cannot apply a result.
            m_duelLayer.WillFinishedCallback = () => {
                if(m_timer) {
                    m_timer.stopTimer();
                }
            };

            // Shows rock-paper-scissors only when it is not already showing and the duel layer is
            // still Playing.
            m_duelLayer.EventTurnCallback = () => {
                if(m_rpsStatus != RockPaperScissorStatus.Show && m_duelLayer.status == EADuelLayer.Status.Playing) {
                    ShowRockPaperScissor();

                }
            };
            
        }
        
        
        // The callbacks above are set before Reset so the first duel shown already reports back to
        // this popup.
        Reset();
        

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        SoundManager.instance.StopBgm();
        if (PlayerPrefsManager.IsOnMusic()) { 
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_main", 1.0f);
        }

		// Restores the sleep setting saved in Start.
		Screen.sleepTimeout = m_preSleepTimeout;

        if(EAAdvertisements.instance.banner != null) {
            EAAdvertisements.instance.banner.Hide();
        }
    }


    private void _updateAutoRetry() {
        if(m_autoToggleSwitch) {
            m_autoToggleSwitch.setStatus(isAutoRetry);
        }

        if(m_autoRetryObject) {
            m_autoRetryObject.SetActive(isAutoRetry);
        }
    }

    /// <summary>
    /// Returns the popup to its pre-run state: normal time scale, the starting floor for the
    /// animal's grade, zeroed rewards, the first enemy, the menu visible and auto retry reloaded
    /// from PlayerPrefs. Both the first setup and a reward-popup OK call it.
    /// </summary>
    private void Reset() {
        Time.timeScale = 1;

        m_myAnimal = EAUser.Instance.RepresentativeAnimal;

        // Grades up to 3 start on floor 1, and each grade above 3 skips 25 floors, so grade 5
        // starts on floor 51.
        tower = 1 + (Mathf.Max(0, (m_myAnimal.Data.Grade - 3)) * 25);

        m_rewardGold = 0;
        m_rewardGodStone = 0;
        m_rewardItemDict.Clear();

        // Passing false loads the enemy without playing the enemy entrance; Reset shows the duel
        // layer itself just below.
        ResetInstant(false);

        if(m_myStatusUI) {
			m_myStatusUI.Show(m_myAnimal, m_duelLayerDepth + 7, m_enemyAnimal, true);
        }

        if(m_duelLayer) {
            m_duelLayer.SetDepth(m_duelLayerDepth);
            m_duelLayer.Show(m_myAnimal, m_enemyAnimal);
        }

        if(m_menuObject) {
            m_menuObject.SetActive(true);
        }

        if(m_readyGoSpine) {
            m_readyGoSpine.gameObject.SetActive(false);
        }

        // Puts the info panels back in their reversed tween position.
        for(int i = 0; i < m_infoTweenPositions.Length; i++) {
            m_infoTweenPositions[i].Stop();
            m_infoTweenPositions[i].Reverse();
        }

        

        if(m_rewardUI) {
            m_rewardUI.Reset();
        }

        isAutoRetry = PlayerPrefs.GetInt(EAUser.EA_DUNGEON_AUTO_RETRY_KEY, 0) == 0 ? false : true;
        _updateAutoRetry();


        // Back is allowed on the menu screen; Ready clears it again once a run starts.
        ValidBackState = true;
    }

    /// <summary>
    /// Updates the floor label and the enemy for the current tower value and closes any
    /// rock-paper-scissors UI. With isEnemyMoveShow true, the new enemy's entrance plays and then
    /// the duel restarts, but only while status is Play.
    /// </summary>
    private void ResetInstant(bool isEnemyMoveShow) {

        if(m_floorLabel) {
			m_floorLabel.text = string.Format(LangPack.Get("DungeonFloor"), tower);
        }

        SetEnemyAnimal();

        if(isEnemyMoveShow && m_duelLayer) {
            m_duelLayer.SetDepth(m_duelLayerDepth);
            m_duelLayer.Show(m_enemyAnimal, false, true, () => {
                if(status == Status.Play) {
                    m_duelLayer.Play();
                }
            });
        }

        HideRockPaperScissor();

        _hideRPSResult();
    }

    /// <summary>
    /// Builds the enemy from the EADungeonTable row for the current floor, casting its stats to
    /// int.
    /// </summary>
    private void SetEnemyAnimal() {
        EADungeonData data = EADungeonTable.GetData(tower);

		m_enemyAnimal = (new EAAnimal(EAAnimalTable.GetData(data.AnimalID), (int)data.Attack, (int)data.Defence, (int)data.HP, 0, 0));

        if(m_enemyStatusUI) {
            m_enemyStatusUI.Show(m_enemyAnimal, m_duelLayerDepth + 7, m_myAnimal, true);
        }
    }

    /// <summary>
    /// Hides the menu, shows the saved speed, and plays the ready-go animation; StartDuel runs when
    /// that animation ends.
    /// </summary>
    private void Ready() {
        ValidBackState = false;

        _updateSpeedLabel((int)PlayerPrefs.GetFloat(DUNGEON_SPEED_KEY, 1));

        if(m_menuObject) {
            m_menuObject.SetActive(false);
        }

        for(int i = 0; i < m_infoTweenPositions.Length; i++) {
            m_infoTweenPositions[i].Stop();
            m_infoTweenPositions[i].Reverse();
        }

        if(m_readyGoSpine) {
            m_readyGoSpine.gameObject.SetActive(true);
            m_readyGoSpine.Initialize(true);
            m_readyGoSpine.state.SetAnimation(0, "animation", false);

            // The end of the ready-go animation is what starts the duel.
            m_readyGoSpine.state.End += delegate {
                StartDuel();
            };

            // Each event in the spine animation plays the sound named by its string.
            m_readyGoSpine.state.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) {
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, e.String);
            };
        }
    }

    /// <summary>
    /// Marks the run as playing and counts a dungeon achievement. It then restarts the duel layer
    /// and applies the saved speed, so the speed-up starts only once fighting begins.
    /// </summary>
    private void StartDuel() {
        status = Status.Play;

        EAUser.Instance.addAchievementValue(EAAchievementData.AchievementType.Dungeon);

        if(m_readyGoSpine) {
            m_readyGoSpine.gameObject.SetActive(false);
        }

        if(m_duelLayer) {
            m_duelLayer.Reset();
            m_duelLayer.Play();
        }

        Time.timeScale = (int)PlayerPrefs.GetFloat(DUNGEON_SPEED_KEY, 1);
    }

    /// <summary>
    /// A win adds the floor's rewards to the run totals, moves tower up and plays the next enemy's
    /// entrance. A loss stops the run, grants the totals to the user and opens the reward popup.
    /// </summary>
    private void EndDuel(bool isWin) {
        if(isWin) {
            EADungeonData data = EADungeonTable.GetData(tower);
			if(data != null) {
                // Gold is added on every win; the three rolls below each compare a table rate with
                // a random number from 0 to 1.
                m_rewardGold += data.RewardGold;

                /// item
                if(data.RewardGemRate > Random.Range(0f, 1f)) {
                    // An item roll picks item 6 or 7 about 20% of the time, and items 1 to 5
                    // otherwise (integer Random.Range excludes its upper bound).
                    float rate = Random.Range(0f, 1f);
                    int itemID = 1;
                    if(0.2f > rate) {
                        itemID = Random.Range(6, 8);
                    } else {
                        itemID = Random.Range(1, 6);
                    }
                    

                    // Repeat drops of one item ID are counted under a single entry.
                    if(m_rewardItemDict.ContainsKey(itemID)) {
                        m_rewardItemDict[itemID] ++;
                    } else {
                        m_rewardItemDict.Add(itemID, 1);
                    }
                }

                // stone
                if(data.RewardStoneRate > Random.Range(0f, 1f)) {
                    // A stone roll gives item 8 or 9.
                    int itemID = Random.Range(8, 10);

                    if(m_rewardItemDict.ContainsKey(itemID)) {
                        m_rewardItemDict[itemID] ++;
                    } else {
                        m_rewardItemDict.Add(itemID, 1);
                    }
                }

                // godStone
                if(data.RewardGodStoneRate > Random.Range(0f, 1f)) {
        
                    m_rewardGodStone += 1;
                }

			}

            // The floor goes up before ResetInstant so the label and enemy match the next floor.
            tower++;

            ResetInstant(true);

            // Keeps the on-screen totals up to date after each win.
            if(m_rewardUI) {
                m_rewardUI.Show(m_rewardGold, m_rewardItemDict, m_rewardGodStone);
            }

        } else {
            status = Status.None;

            // Normal speed returns so the reward popup runs in real time.
            Time.timeScale = 1;

            List<DungeonReward> rewards = new List<DungeonReward>();


            // Items and god stones are listed and granted only inside this block, so a run with no
            // gold grants and lists none of them.
            if(0 < m_rewardGold) {
                rewards.Add(new DungeonReward(m_rewardGold));
                EAUser.Instance.AddGold(m_rewardGold);


                foreach(KeyValuePair<int, int> pair in m_rewardItemDict) {
                    rewards.Add(new DungeonReward(pair.Key, pair.Value));
                    EAUser.Instance.AddItem(pair.Key, pair.Value);
                }

                if(0 < m_rewardGodStone) {
                    rewards.Add(new DungeonReward(GiftCard.GiftRewardType.GodStone, m_rewardGodStone));
                    EAUser.Instance.AddGodStone(m_rewardGodStone);
                }


            }

            // isAutoRetry is passed along so the reward popup can close itself and start the next
            // run.
            EACommonRewardPopupData popupData = new EACommonRewardPopupData(rewards, isAutoRetry);

            PopupUI.ShowPopup(PopupType.EACommonRewardPopup, popupData, ()=> {
                // Saved before Reset, because Reset reloads isAutoRetry from PlayerPrefs.
                bool retry = isAutoRetry;

                Reset();

                if(retry) {
                    Ready();
                }
            }, () => {
                EALobbyUI.Instance.Show();
                PopupUI.HideAllPopup();
            });
        

        }
    }


    private void _updateSpeedLabel(int speed) {
        if(m_speedLabel) {
            m_speedLabel.text =  string.Format("x{0}", speed);
        }
    }

    /// <summary>
    /// Only a running duel can be quit. The timer and duel layer are stopped, auto retry is turned
    /// off for this result, and the loss path grants what was collected.
    /// </summary>
    private void Quit() {
        if(status == Status.Play) {
            if(m_timer) {
                m_timer.stopTimer();
            }

            if(m_duelLayer) {
                m_duelLayer.EndDuel();
            }

            // Keeps the reward popup from closing itself; Reset loads the saved setting again
            // later.
            isAutoRetry = false;

            EndDuel(false);
        }
    }

    /// <summary>
    /// Closing goes through onClickBack, which plays the scene transition back to the lobby.
    /// </summary>
    public override void HideUI() {
        onClickBack();
    }

    /// <summary>
    /// This path asks the player to confirm before quitting the run.
    /// </summary>
    public override void ExtraHideUI() {
        base.ExtraHideUI();
        onClickQuitButton();
    }




    #region button
    /// <summary>
    /// A touch during a duel makes a touch attack and shows the touch effect where the pointer is.
    /// </summary>
    public void onTouchPress() {
        if(status == Status.Play) {

            // Converts the pointer's screen position into world space through the UI camera so the
            // effect appears under the finger.
            touchedPos = UI_Singleton<UIManager>.Instance.uiCamera.ScreenToWorldPoint(Input.mousePosition);
            UI_Singleton<TouchEffectManager>.Instance.Show(touchedPos);

            if(m_duelLayer) {
                m_duelLayer.TouchAttack();
            }
        }
    }

    public void onClickQuitButton() {

        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        {
            CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("QuitDungeonConfirm"), LangPack.Get("Exit"));
            PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData, () => {
                Quit();
            });
        }
    }

    /// <summary>
    /// Plays the scene transition and, once it finishes, shows the lobby and hides this popup.
    /// Nothing happens without the lobby's scene transform.
    /// </summary>
    public void onClickBack() {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        if(EALobbyUI.Instance.m_sceneTransform) {
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Dungeon, () => {
                EALobbyUI.Instance.Show();
                _hideUI();
            });
        }
    }

    public void onClickStart() {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        Ready();
    }

    public void onClickAttributeButton() {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");
        PopupUI.ShowPopup(PopupType.AttributePopup, null);
    }

    public void onClickSpeedButton() {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        // Cycles the speed 1 → 2 → 3 → 1: after 3, (3+1)%4 is 0 and the Max raises it to 1.
        Time.timeScale = Mathf.Max(1, (Time.timeScale+1)%4);
        PlayerPrefs.SetFloat(DUNGEON_SPEED_KEY, Time.timeScale);

        _updateSpeedLabel((int)Time.timeScale);
    }

    /// <summary>
    /// Flips auto retry and saves it, so Reset keeps it on the next run.
    /// </summary>
    public void onClickAutoRetryButton() {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        isAutoRetry = !isAutoRetry;

        PlayerPrefs.SetInt(EAUser.EA_DUNGEON_AUTO_RETRY_KEY, isAutoRetry ? 1 : 0);
        

        _updateAutoRetry();
    }

    /// <summary>
    /// Shows both hands. The timer starts after the player's show animation, and only if the duel
    /// is still Playing.
    /// </summary>
    public void ShowRockPaperScissor() {
  
        if(m_myRockPaperScissors) {
            m_myRockPaperScissors.Show(() => {
                 // The duel may have ended during the animation, so the timer starts only if it is
                 // still Playing.
                 if(m_timer && m_duelLayer.status == EADuelLayer.Status.Playing) {
                        
                    m_timer.Reset();
                    m_timer.startTimer(DEFAULT_WAIT_TIME, 1.0f);
                }
                
            });
        }
        
        if(m_enemyRockPaperScissors) {
            m_enemyRockPaperScissors.Show();
        }
        m_rpsStatus = RockPaperScissorStatus.Show;
    }

    /// <summary>
    /// Fills the progress bar, stops the timer and hides both hands so the next round starts clean.
    /// </summary>
    public void HideRockPaperScissor() {
        

        if(m_timerProgressBar) {
            m_timerProgressBar.Set(1f, true);
        }
        if(m_timer) {
            m_timer.stopTimer();
        }        

        if(m_myRockPaperScissors) {
            m_myRockPaperScissors.Hide();
        }

        if(m_enemyRockPaperScissors) {
            m_enemyRockPaperScissors.Hide();
        }
        
        m_rpsStatus = RockPaperScissorStatus.Hide;
    }

    /// <summary>
    /// Compares the two choices with the usual rules. When both have a choice, equal types draw and
    /// otherwise rock beats scissor, scissor beats paper and paper beats rock.
    /// </summary>
    private RockPaperScissorResult RockPaperScissor(RockPaperScissors my, RockPaperScissors enemy) {
        if(null != my && null != enemy && null != my.SelectRPSObject && null != enemy.SelectRPSObject) {
            if(my.SelectRPSObject.type == enemy.SelectRPSObject.type) {
                return RockPaperScissorResult.Draw;
            } else {
                switch(my.SelectRPSObject.type) {
                    case RockPaperScissorObject.Type.Rock:
                        if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Scissor) {
                            return RockPaperScissorResult.Win;
                        } else if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Paper) {
                            return RockPaperScissorResult.Lose;
                        }
                        break;
                    case RockPaperScissorObject.Type.Paper:
                        if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Rock) {
                            return RockPaperScissorResult.Win;
                        } else if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Scissor) {
                            return RockPaperScissorResult.Lose;
                        }
                        break;
                    case RockPaperScissorObject.Type.Scissor:
                        if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Paper) {
                            return RockPaperScissorResult.Win;
                        } else if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Rock) {
                            return RockPaperScissorResult.Lose;
                        }
                        break;
                }

                
            }
        } else if(null != my && null == my.SelectRPSObject) {
            // The player made no choice while the enemy did or was missing; this counts as a loss.
            return RockPaperScissorResult.Lose;
        }
        // Reached when the player's side is missing, or when the player chose but the enemy did
        // not; either case is a draw.
        return RockPaperScissorResult.Draw;
    }

    private void _hideRPSResult() {
        if(m_rpsResultSprite) {
            m_rpsResultSprite.cachedGameObject.SetActive(false);
        }
    }
    #endregion
}

/// <summary>
/// One entry in a reward list. Each constructor sets one kind (typed reward, gold, item or animal),
/// and the other fields stay at their defaults.
/// </summary>
public class DungeonReward : ListDataBase {
    public GiftCard.GiftRewardType rewardType = GiftCard.GiftRewardType.None;
    /// <summary>
    /// -1 marks a field the constructor did not set.
    /// </summary>
    public int Gold = -1;
    public int Value = -1;
    public int ItemID = -1;

    public EAAnimalData AnimalData;


    public DungeonReward(GiftCard.GiftRewardType rewardType, int value) {
        this.rewardType = rewardType;
        this.Value = value;
    }

    public DungeonReward(int gold) {
        this.Gold = gold;
    }

    public DungeonReward(int itemID, int value) {
        this.ItemID = itemID;
        this.Value = value;
        
    }

    public DungeonReward(EAAnimalData animalData) {
        this.AnimalData = animalData;
    }
}


/// <summary>
/// Carries a reward list together with the EADungeonRewardPopup type it is shown for.
/// </summary>
public class EADungeonRewardPopupData : PopupData {
    public List<DungeonReward> rewards;
    public EADungeonRewardPopup.Type type = EADungeonRewardPopup.Type.None;

    public EADungeonRewardPopupData(EADungeonRewardPopup.Type type, List<DungeonReward> list) {
        this.type = type;

        this.rewards = list;
    }
}
