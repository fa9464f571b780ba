/*
 * Runs the ranked VS screen. It stacks its panels above the popups already open and asks the
 * ranking server for an opponent, built from the player's representative animal and score. Once
 * the opponent arrives, it unlocks the start button if the player can pay the entry fee. Starting
 * charges the fee, plays a ready-go animation and then lets the duel layer play. Whenever the duel
 * layer raises its event-turn callback while playing, a timed rock-paper-scissors round opens and
 * its outcome is passed to both animals. When the duel ends, rewards and rank changes are applied,
 * a reward popup offers another match through Reset or an exit, and the score goes to the
 * leaderboard.
 */
using System.Collections.Generic;
using System.Globalization;
using Spine.Unity;
using SA.Common.Pattern;
using UnityEngine;

public class EAvsPopup : PopupUI
{
    /// <summary>
    /// Length in seconds of each rock-paper-scissors round; the timer is started with it and the
    /// progress bar shows timer values divided by it.
    /// </summary>
    private const float    DEFAULT_WAIT_TIME   = 2f;

    /// <summary>
    /// PlayerPrefs key holding the chosen game speed as a float, read with a default of 1 and cast
    /// to int wherever it is used.
    /// </summary>
    private const string   VS_SPEED_KEY        = "EA_VSSpeedKey";

    /// <summary>
    /// Outcome from the player's side; the lowercased name builds both the result sprite name and
    /// the sound name, e.g. Win gives text_win and game_win. RockPaperScissor never returns None.
    /// </summary>
    public enum RockPaperScissorResult
    {
        Win,
        Lose,
        Draw,
        None
    }

    /// <summary>
    /// Whether the rock-paper-scissors pickers are on screen; None holds only until the first hide.
    /// </summary>
    public enum RockPaperScissorStatus
    {
        Show,
        Hide,
        None
    }

    /// <summary>
    /// Panels get consecutive sorting orders above m_duelLayerDepth; the last one also sets the
    /// ready-go animation's order, so the array must not be empty.
    /// </summary>
    public UIPanel[]                m_panels;
    public UIPanel                  m_touchEnabledPanel;
    public UILabel                  m_floorLabel;
    public UILabel                  m_admissionLabel;
    public UILabel                  m_myNicknameLabel;
    public UILabel                  m_enemyNicknameLabel;
    public UILabel                  m_speedLabel;
    public EADuelLayer              m_duelLayer;
    public GameObject               m_menuObject;
    public EAAnimalInfoUI           m_myStatusUI;
    public EAAnimalInfoUI           m_enemyStatusUI;
    /// <summary>
    /// Entries 1 to 3 are reversed on Reset, entry 0 when the opponent arrives, and all of them in
    /// Ready, so at least four are expected.
    /// </summary>
    public dhTweenPosition[]        m_infoTweenPositions;
    public RockPaperScissors        m_myRockPaperScissors;
    public RockPaperScissors        m_enemyRockPaperScissors;
    public UIProgressBar            m_timerProgressBar;
    public TimerUI                  m_timer;
    public UISprite                 m_rpsResultSprite;

    public TierUI                   m_myTierUI;
    public TierUI                   m_enemyTierUI;

    private EAAnimal                m_myAnimal;
    private EAAnimal                m_enemyAnimal;

    /// <summary>
    /// Base draw depth for this popup, recomputed in SetPopupInfo from the popup stack; the duel
    /// layer uses it directly and the animal info UIs use it plus 7.
    /// </summary>
    private int                     m_duelLayerDepth;

    public SkeletonAnimation        m_readyGoSpine;

    public dhUISpriteButton         m_startButton;

    /// <summary>
    /// Keeps the event-turn callback from opening a round while one is already shown.
    /// </summary>
    private RockPaperScissorStatus  m_rpsStatus = RockPaperScissorStatus.None;

    /// <summary>
    /// Opponent's rank score from the server; shown on the opponent tier UI and turned into a tier
    /// when the player wins.
    /// </summary>
    int                             m_enemyTierScore;

    /// <summary>
    /// Wires the round timer once. When time runs out, the opponent picks at random and reveals.
    /// After its reveal, the result is computed, shown and sent to the animals, and once the reveal
    /// finishes, the result and pickers are hidden. The player's picker reveals with no callbacks.
    /// </summary>
    void Start()
    {
        if (null != m_timer) {
            m_timer.setFinishedCallback(() => {
                if (null != m_enemyRockPaperScissors) {
                    m_enemyRockPaperScissors.RandomSelectObject();
                    m_enemyRockPaperScissors.ShowResultObject(() => {
                        // The opponent's pick is made before this callback runs, so only the
                        // player's side can lack a selection here.
                        RockPaperScissorResult result = RockPaperScissor(this.m_myRockPaperScissors, this.m_enemyRockPaperScissors);
                        if (null != m_rpsResultSprite) {
                            m_rpsResultSprite.spriteName = string.Format("text_{0}", result.ToString().ToLower());
                            m_rpsResultSprite.cachedGameObject.SetActive(true);

                            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, string.Format("game_{0}", result.ToString().ToLower()));
                        }
                        if (null != m_myAnimal && null != m_enemyAnimal) {
                            // The winner gets WinRps and the loser ResetRPS; a draw resets both.
                            // Nothing is applied unless both animals exist.
                            switch (result) {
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
                    }, () => {
                        _hideRPSResult();
                        HideRockPaperScissor();
                    });
                }
                if (null != m_myRockPaperScissors) {
                    m_myRockPaperScissors.ShowResultObject(null, null);
                }
            });
            // Maps the timer value onto the bar as a fraction of the round length, e.g. 1 second
            // gives 0.5.
            m_timer.ChangeTimerCallback = (time) => {
                if (null != m_timerProgressBar) {
                    m_timerProgressBar.Set(time / DEFAULT_WAIT_TIME, true);
                }
            };
        }
    }

    /// <summary>
    /// Sets draw orders and duel-layer callbacks, then calls Reset, which starts an opponent
    /// search, before handing off to the base popup.
    /// </summary>
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        _updateSpeedLabel((int)PlayerPrefs.GetFloat(VS_SPEED_KEY, 1f));
            
        // Each open popup takes a block of ten orders. For example, a draw order of 100 with two
        // popups open gives 121, panels from 123 upward and the touch panel at 129.
        m_duelLayerDepth = defaultDrawOrder + 10 * PopupUI.popupStack.Count + 1;
        for (int i = 0; i < m_panels.Length; ++i) {
            m_panels[i].sortingOrder = m_duelLayerDepth + 2 + i;
            m_panels[i].depth        = m_panels[i].sortingOrder;

        }
        if (null != m_readyGoSpine) {
            MeshRenderer renderer = m_readyGoSpine.GetComponent<MeshRenderer>();
            if (null != renderer) {
                // The ready-go animation draws at the same order as the topmost panel.
                renderer.sortingOrder = m_panels[m_panels.Length - 1].sortingOrder;
            }
        }
        if (null != m_duelLayer) {
            // FinishedCallback hands the win flag to EndDuel, while WillFinishedCallback stops the
            // round timer ahead of the end.
            m_duelLayer.FinishedCallback = (isWin) => {
                EndDuel(isWin);
            };
            m_duelLayer.WillFinishedCallback = () => {
                if (null != m_timer) {
                    m_timer.stopTimer();
                }
            };
            // A round opens only if none is showing and the duel is still Playing.
            m_duelLayer.EventTurnCallback = () => {
                if (m_rpsStatus != RockPaperScissorStatus.Show
                    && m_duelLayer.status == EADuelLayer.Status.Playing) {
                    ShowRockPaperScissor();
                }
            };
        }
        if (null != m_touchEnabledPanel) {
            // Rounds down to the popup's block of ten and takes its last slot. The panel starts
            // hidden and is shown only between pressing start and Ready.
            m_touchEnabledPanel.sortingOrder = m_duelLayerDepth - m_duelLayerDepth % 10 + 9;
            m_touchEnabledPanel.depth        = m_touchEnabledPanel.sortingOrder;
        }

        if (null != m_myNicknameLabel) {
            m_myNicknameLabel.text = EAUser.Instance.Nickname;
        }

        Reset();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
        
    /// <summary>
    /// Restores normal speed, switches back to the main music if music is on, and refreshes the
    /// lobby, whatever state the duel was in.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        Time.timeScale = 1;
        SoundManager.instance.StopBgm();
        if (PlayerPrefsManager.IsOnMusic()) {
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_main");
        }

        EALobbyUI.Instance.Refresh();
    }

    /// <summary>
    /// Returns the screen to its pre-match state. It is also the reward popup's ok action, so every
    /// call starts a new opponent search and relocks the start button until setEnemy runs.
    /// </summary>
    private void Reset()
    {
        Time.timeScale = 1;
        if (null != m_touchEnabledPanel) {
            m_touchEnabledPanel.cachedGameObject.SetActive(false);
        }
        if (null != m_floorLabel) {
            // Shows the user's tower value as the floor.
            m_floorLabel.text = string.Format("지하 {0}층", EAUser.Instance.tower);
        }

        //대표 애니멀
        EAAnimal myAnimal;
        myAnimal = EAUser.Instance.RepresentativeAnimal;
        m_myAnimal = myAnimal;

        if (null != m_myTierUI) {
            m_myTierUI.Show(EARankManager.Instance.Tier, EARankManager.Instance.score, EARankManager.Instance.win, EARankManager.Instance.lose, EARankManager.Instance.consecutive);
        }
        if (null != m_myStatusUI) {
            m_myStatusUI.Show(m_myAnimal, m_duelLayerDepth + 7, null, true);
        }

        if (null != m_readyGoSpine) {
            m_readyGoSpine.gameObject.SetActive(false);
        }
        if (null != m_duelLayer) {
            m_duelLayer.SetDepth(m_duelLayerDepth);
            m_duelLayer.ShowMyAnimal(m_myAnimal, true);
        }
        if (null != m_menuObject) {
            m_menuObject.SetActive(true);
        }
                
        // Tween 0 is left as is until setEnemy reverses it when the opponent is found.
        m_infoTweenPositions[1].Reverse();
        m_infoTweenPositions[2].Reverse();
        m_infoTweenPositions[3].Reverse();

        HideRockPaperScissor();
        _hideRPSResult();

        // The start button stays locked until setEnemy checks whether the fee can be paid.
        if (null != m_startButton && null != m_startButton.Sprite) {
            m_startButton.Button.enabled = false;
            m_startButton.Sprite.spriteName = "btn_lock";
        }

        SearchEnemy();

        if (null != m_admissionLabel) {
            // The entry fee is half the tier's InstantRewardGold, shown with group separators,
            // e.g. 3000 gives 1,500.
            m_admissionLabel.text = string.Format("{0:#,###0}", EARankManager.Instance.Tier.InstantRewardGold * 0.5f);
        }
        // Back is allowed until the next paid start clears it.
        ValidBackState = true;
    }

    /// <summary>
    /// Posts the device ID, score, representative animal and its equipped fruit items to the
    /// ranking server, then builds the opponent from the reply. The loading indicator stays up
    /// until the reply arrives, whether or not the request succeeded.
    /// </summary>
    private void SearchEnemy()
    {
        // 서버에 접속해서 유저의 애니멀리스트를 다운받자.
        CommonIndicatorManager.instance.Show();

        WWWForm 		form = new WWWForm();
        form.AddField("deviceId",  EAWWW.instance.GetDeviceID());
        form.AddField("score",     EARankManager.Instance.score.ToString());

        EAAnimal myAnimal;
        myAnimal = EAUser.Instance.RepresentativeAnimal;
        form.AddField("animalid",          myAnimal.Data.id.ToString());
        form.AddField("animalenchant",     myAnimal.enchant.ToString());
        // Each equip slot is sent as fruitItemN fields with N counting from 1; an empty slot sends
        // zeros for all four fields.
        for (int i = 0; i < myAnimal.EquipFruitItems.Count; ++i) {
            FruitItem fruitItem = myAnimal.GetEquipFruitItem(i);
            if (null != fruitItem ) {
                form.AddField(string.Format("fruitItem{0}_id",      (i + 1)), fruitItem.Data.id.ToString());
                form.AddField(string.Format("fruitItem{0}_enchant", (i + 1)), fruitItem.enchant.ToString());
                form.AddField(string.Format("fruitItem{0}_grade",   (i + 1)), fruitItem.Grade.ToString());
                // Invariant culture keeps the decimal point a period whatever the device locale,
                // matching how the reply's value is parsed.
                form.AddField(string.Format("fruitItem{0}_value",   (i + 1)), fruitItem.Value.ToString(CultureInfo.InvariantCulture));
            } else {
                form.AddField(string.Format("fruitItem{0}_id",      (i + 1)), "0");
                form.AddField(string.Format("fruitItem{0}_enchant", (i + 1)), "0");
                form.AddField(string.Format("fruitItem{0}_grade",   (i + 1)), "0");
                form.AddField(string.Format("fruitItem{0}_value",   (i + 1)), "0");
            }
        }
                
        EAWWW.instance.Send("http://rank.example/youranimal_rank.php", form, (bool success, string data) => {
            CommonIndicatorManager.instance.Hide();
            if (success) {
                // MiniJSON yields whole numbers as long, hence the cast through long before int.
                var dic = MiniJSON.Json.Deserialize(data) as Dictionary<string, System.Object>;

                int  animalid      = (int)((long)dic["animalid"]);
                int  animalenchant = (int)((long)dic["animalenchant"]);
                m_enemyTierScore   = (int)((long)dic["score"]);
                string nickname    = (string)dic["nickname"];
 
                m_enemyAnimal = new EAAnimal(EAAnimalTable.GetData(animalid), animalenchant, EAAnimal.UnitType.VsEnemy);
                // Exactly three slots are read, with keys starting FruitItem; an id of 0 or less
                // leaves that slot empty.
                for (int i = 0 ; i < 3 ; ++i) {
                    int fruitItemid = (int)((long)dic[string.Format("FruitItem{0}_id", (i + 1))]);
                    if (0 < fruitItemid) {
                        int    fruitItemenchant = (int)((long)dic[string.Format("FruitItem{0}_enchant", (i + 1))]);
                        int    fruitItemgrade   = (int)((long)dic[string.Format("FruitItem{0}_grade",   (i + 1))]);
                        float  fruitItemValue   = float.Parse((string)dic[string.Format("FruitItem{0}_value", (i + 1))], CultureInfo.InvariantCulture);
                        FruitItem fruitItem = new FruitItem(EAFruitItemTable.GetData(fruitItemid), 0, fruitItemgrade, fruitItemenchant, fruitItemValue);
                        m_enemyAnimal.EquipFruitItem(i, fruitItem);
                    }
                }
                setEnemy(nickname);
            } else {
                // On failure only an alert is shown and the start button stays locked.
                var okPopupData = new CommonAlertPopupData("Server Error");
                PopupUI.ShowPopup(PopupType.CommonAlertPopup, okPopupData);
            }
        });
    }

    /// <summary>
    /// Shows the opponent on the duel layer and info UIs and links the two animals in the player's
    /// info UI. It unlocks the start button only when gold covers the fee, e.g. InstantRewardGold
    /// 3000 needs at least 1500 gold.
    /// </summary>
    private void setEnemy(string nickname)
    {
        if (null != m_duelLayer) {
            m_duelLayer.ShowEnemyAnimal(m_enemyAnimal, false);
        }
        if (null != m_enemyTierUI) {
            m_enemyTierUI.Show(m_enemyTierScore, 0, 0);
        }
        if (null != m_enemyStatusUI) {
            m_enemyStatusUI.Show(m_enemyAnimal, m_duelLayerDepth + 7, m_myAnimal);
        }
        if (null != m_myStatusUI) {
            m_myStatusUI.SetRelationAnimals(m_myAnimal, m_enemyAnimal);
        }

        if (null != m_enemyNicknameLabel) {
            m_enemyNicknameLabel.text = nickname;
        }

        m_infoTweenPositions[0].Reverse();

        if (null != m_startButton && null != m_startButton.Sprite && EAUser.Instance.gold >= EARankManager.Instance.Tier.InstantRewardGold * 0.5f) {
            m_startButton.Button.enabled = true;
            m_startButton.Sprite.spriteName = "btn_blue_l";
        }
    }

    /// <summary>
    /// Runs 0.5 s after a paid start through Invoke by name, so renaming it breaks the start. Its
    /// animation's end starts the duel, and each animation event plays the sound named by the event
    /// string.
    /// </summary>
    private void Ready()
    {
        if (null != m_touchEnabledPanel) { 
            m_touchEnabledPanel.cachedGameObject.SetActive(false);
        }
        if (null != m_menuObject) {
            m_menuObject.SetActive(false);
        }

        for (int i = 0 ; i < m_infoTweenPositions.Length ; ++i) {
            m_infoTweenPositions[i].Reverse();
        }

        if (null != m_readyGoSpine) {
            m_readyGoSpine.gameObject.SetActive(true);
            m_readyGoSpine.Initialize(true);
            m_readyGoSpine.state.SetAnimation(0, "animation", false);
            m_readyGoSpine.state.End += (state, trackIndex) => {
                StartDuel();
            };
            m_readyGoSpine.state.Event += (state, trackIndex, e) => {
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, e.String);
            };
        }
    }

    /// <summary>
    /// Resets and plays the duel layer, then applies the saved speed as a whole number, e.g. a
    /// stored 2.0 gives 2, and shows it on the label.
    /// </summary>
    private void StartDuel()
    {
        if (null != m_readyGoSpine) {
            m_readyGoSpine.gameObject.SetActive(false);
        }
        if (null != m_duelLayer) { 
            m_duelLayer.Reset();
            m_duelLayer.Play();
            Time.timeScale = (int)PlayerPrefs.GetFloat(VS_SPEED_KEY, 1);
            _updateSpeedLabel((int)Time.timeScale);
        }
    }

    /// <summary>
    /// Grants rewards only on a win, updates the rank, opens the reward popup and submits the new
    /// score to the leaderboard if the game service is connected.
    /// </summary>
    private void EndDuel(bool isWin)
    {
        List<DungeonReward> rewardList = new List<DungeonReward>();

        if (isWin) {
            EATierData tierData = EARankManager.Instance.Tier;

            // The item drops when the tier's rate beats a roll from 0 to 1, e.g. rate 0.3 and roll
            // 0.25 gives the item; the item follows the opponent animal's unit type. Gold is added
            // on every win.
            float rand = UnityEngine.Random.Range(0, 1f);
            if (tierData.InstantRewardItemRate > rand) {
                int itemID = EAItemTable.GetItemID(m_enemyAnimal.Data.unitType);
                rewardList.Add(new DungeonReward(itemID, tierData.InstantRewardItemValue));
                EAUser.Instance.AddItem(itemID, tierData.InstantRewardItemValue);
            }
            rewardList.Add(new DungeonReward(tierData.InstantRewardGold));
            EAUser.Instance.AddGold(tierData.InstantRewardGold);
        }

        if (isWin) {
            // A win is scored against the tier derived from the opponent's score.
            EARankManager.Instance.Win(EATierTable.GetDataWithScore(m_enemyTierScore));
        } else {
            EARankManager.Instance.Lose();
        }

        var popupData = new EADungeonRewardPopupData(EADungeonRewardPopup.Type.VS, rewardList);
        // Ok resets for another match; cancel closes all popups.
        PopupUI.ShowPopup(PopupType.EADungeonRewardPopup, popupData, () => {
            Reset();
        }, () => {
            //VS에서 나가기
            PopupUI.HideAllPopup();
        });

        EARankManager.Instance.ShowNewTierRewardPopup();

        if (Singleton<UM_GameServiceManager>.Instance.IsConnected) {
            // The handler unsubscribes itself on its first result, so each subscription handles
            // one submission.
            UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
            Singleton<UM_GameServiceManager>.Instance.SubmitScore("leaderboard_ranking", EARankManager.Instance.score);
        }
    }

    /// <summary>
    /// Logs the player's all-time global score on success, or the error code and description on
    /// failure.
    /// </summary>
    private void HandleActionScoreSubmitted (UM_LeaderboardResult res) 
    {
        UM_GameServiceManager.ActionScoreSubmitted -= HandleActionScoreSubmitted;
        if (res.IsSucceeded) {
            UM_Score score = res.Leaderboard.GetCurrentPlayerScore (UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
            if (score != null) {
                Debug.Log ("Score submitted, new player high score: " + score.LongScore);
            }
        } else {
            Debug.Log ("Score submission failed: " + res.Error.Code + " / " + res.Error.Description);
        }
    }

    /// <summary>
    /// Closing the popup goes through the same transition as the back button.
    /// </summary>
    public override void HideUI()
    {
        onClickBack();
    }

    /// <summary>
    /// Plays a VS-type scene transition and hides the popup when it finishes; with no scene
    /// transform, nothing is hidden.
    /// </summary>
    public void onClickBack()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        if (null != EALobbyUI.Instance.m_sceneTransform) {
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.VS, () => {
                _hideUI();
            });
        }
    }

    /// <summary>
    /// Charges the fee truncated to int, e.g. reward gold 301 charges 150, and does nothing more if
    /// UseGold returns false. On success back is blocked, the opponent's status is hidden, the
    /// touch panel goes up and Ready follows after 0.5 s.
    /// </summary>
    public void onClickStart()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");        

        if (EAUser.Instance.UseGold((int)(EARankManager.Instance.Tier.InstantRewardGold * 0.5f))) {
            ValidBackState = false;

            if (null != m_enemyStatusUI) {
                m_enemyStatusUI.SetAnimalStatus(false);
            }

            if (null != m_touchEnabledPanel) {
                m_touchEnabledPanel.cachedGameObject.SetActive(true);
            }
            Invoke("Ready", 0.5f);
        }
    }

    public void onClickTierInfoButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");
        PopupUI.ShowPopup(PopupType.EATierInfoPopup);
    }
        
    public void onClickAttributeButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");            
        PopupUI.ShowPopup(PopupType.AttributePopup);
    }

    /// <summary>
    /// Marks the round as shown at once. The timer starts only after the player's picker finishes
    /// showing, and only if the duel is still Playing.
    /// </summary>
    public void ShowRockPaperScissor()
    {

        if (null != m_myRockPaperScissors) {
            m_myRockPaperScissors.Show(() => {
                if (null != m_timer && EADuelLayer.Status.Playing == m_duelLayer.status) {
                    m_timer.Reset();
                    m_timer.startTimer(DEFAULT_WAIT_TIME, 1);
                }
            });
        }
        if (null != m_enemyRockPaperScissors) {
            m_enemyRockPaperScissors.Show(null);
        }
        m_rpsStatus = RockPaperScissorStatus.Show;
    }

    /// <summary>
    /// Refills the bar, stops the timer and hides both pickers; called from Reset and at the end of
    /// each reveal.
    /// </summary>
    public void HideRockPaperScissor()
    {
        if (null != m_timerProgressBar) {
            m_timerProgressBar.Set(1f, true);
        }
        if (null != m_timer) {
            m_timer.stopTimer();
        }

        if (null != m_myRockPaperScissors) {
            m_myRockPaperScissors.Hide();
        }
        if (null != m_enemyRockPaperScissors) {
            m_enemyRockPaperScissors.Hide();
        }

        m_rpsStatus = RockPaperScissorStatus.Hide;
    }

    /// <summary>
    /// Rock beats scissors, paper beats rock, scissors beats paper, and the same type is a Draw. A
    /// player picker that exists with no selection loses; any other missing piece ends in Draw.
    /// </summary>
    private RockPaperScissorResult RockPaperScissor(RockPaperScissors my, RockPaperScissors enemy)
    {
        if (null != my && null != enemy && null != my.SelectRPSObject && null != enemy.SelectRPSObject) {
            if (my.SelectRPSObject.type == enemy.SelectRPSObject.type) {
                return RockPaperScissorResult.Draw;
            } else {
                switch (my.SelectRPSObject.type) {
                    case RockPaperScissorObject.Type.Rock:
                        if      (enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Scissor) {
                            return RockPaperScissorResult.Win;
                        } else if (enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Paper) {
                            return RockPaperScissorResult.Lose;
                        }
                        break;

                    case RockPaperScissorObject.Type.Paper:
                        if      (enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Rock) {
                            return RockPaperScissorResult.Win;
                        } else if (enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Scissor) {
                            return RockPaperScissorResult.Lose;
                        }
                        break;

                    case RockPaperScissorObject.Type.Scissor:
                        if (enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Paper) {
                            return RockPaperScissorResult.Win;
                        } else if (enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Rock) {
                            return RockPaperScissorResult.Lose;
                        }
                        break;
                }
            }
        } else {
            if (null != my && null == my.SelectRPSObject) {
                return RockPaperScissorResult.Lose;
            }
        }
        return RockPaperScissorResult.Draw;
    }

    private void _hideRPSResult()
    {
        if (null != m_rpsResultSprite) {
            m_rpsResultSprite.cachedGameObject.SetActive(false);
        }
    }

    private void _updateSpeedLabel(int speed)
    {
        if (null != m_speedLabel) {
            m_speedLabel.text = string.Format("x{0}", speed);
        }
    }

    public void onClickSpeedButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        // Toggles between 1 and 2: 1 gives (1+1)%3 = 2, and 2 gives 0, raised to 1. The speed
        // applies immediately and is saved for the next duel.
        Time.timeScale = Mathf.Max(1f, (Time.timeScale + 1) % 3);

        PlayerPrefs.SetFloat(VS_SPEED_KEY, Time.timeScale);
        _updateSpeedLabel((int)Time.timeScale);
    }
}
