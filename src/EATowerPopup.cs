/*
 * Runs the animal tower floor screen: it sets up the player's representative animal against the
 * floor's enemy, plays a ready-go animation, and then runs the duel at a speed the player picks.
 * During the duel, each event turn from the duel layer can open a rock-paper-scissors round with a
 * two-second timer. When the timer finishes, the enemy picks at random and the result changes both
 * animals' state. When the duel ends, the reward popup appears and, on a win, the saved tower
 * floor advances. Reset, Ready and StartDuel must run in that order, with EndDuel looping back to
 * Reset.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using System;

public class EATowerPopup : PopupUI {
	public enum RockPaperScissorStatus : int {
		Show,
		Hide,
		None
	}
	
	public enum RockPaperScissorResult : int {
		Win,
		Lose,
		Draw,
		None
	}

	/// <summary>
	/// Length of a rock-paper-scissors round; the progress bar divides the timer's reported time by
	/// this value.
	/// </summary>
	const float DEFAULT_WAIT_TIME = 2.0f;
	/// <summary>
	/// PlayerPrefs key for the chosen duel speed, stored as a float and read back as a whole time
	/// scale.
	/// </summary>
	const string TOWER_SPEED_KEY = "TOWER_SPEED_KEY";
	const int SHOW_AD_PLAY_COUNT = 5;

	public UIPanel[] m_panels;
	public UILabel m_floorLabel;
	public UILabel m_goldValueLabel;
	public UILabel m_gemValueLabel;
	public UILabel m_speedLabel;
	public EADuelLayer m_duelLayer;
	public GameObject m_menuObject;
	public GameObject m_rewardObject;
	public GameObject m_startButtonObject;
	public EAAnimalInfoUI m_myStatusUI;
	public EAAnimalInfoUI m_enemyStatusUI;
	public dhTweenPosition[] m_infoTweenPositions;
	public RockPaperScissors m_myRockPaperScissors;
	public RockPaperScissors m_enemyRockPaperScissors;
	public UIProgressBar m_timerProgressBar;
	public TimerUI m_timer;
	public UISprite m_rpsResultSprite;
	public UISprite m_rewardGemSprite;
	public SkeletonAnimation m_readyGoSpine;
	public UITexture m_rewardAnimalTexture;

	/// <summary>
	/// Begins as None, so the first event turn is allowed to open a round.
	/// </summary>
	private RockPaperScissorStatus m_rpsStatus = RockPaperScissorStatus.None;
	private EAAnimal m_myAnimal;
	private EAAnimal m_enemyAnimal;
	/// <summary>
	/// Base sort order for this popup's layers, worked out in SetPopupInfo; the panels, status UIs
	/// and duel layer are all offset from it.
	/// </summary>
	private int m_duelLayerDepth;
	private Vector3 touchedPos;

	/// <summary>
	/// Wires the round timer once. When it finishes, the enemy's choice is revealed and judged, and
	/// both pickers are then hidden.
	/// </summary>
	void Start() {
		if(null != m_timer) {
			m_timer.setFinishedCallback(() => {
				if(null != m_enemyRockPaperScissors) {
					// The enemy only chooses when time runs out, so the player can't react to its
					// pick.
					m_enemyRockPaperScissors.RandomSelectObject();

					m_enemyRockPaperScissors.ShowResultObject(() => {
						var playerResult = RockPaperScissor(m_myRockPaperScissors, m_enemyRockPaperScissors);

						if(null != m_rpsResultSprite) {
							// Builds sprite and sound names from the lower-cased result, e.g. Win
							// gives "text_win" and "game_win".
							m_rpsResultSprite.spriteName = string.Format("text_{0}", playerResult.ToString().ToLower());
							m_rpsResultSprite.cachedGameObject.SetActive(true);

							SoundManager.instance.PlaySound(SoundManager.SoundType.effect, string.Format("game_{0}", playerResult.ToString().ToLower()));
						}

						if(null != m_myAnimal && null != m_enemyAnimal) {
							switch(playerResult) {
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
					}, 
					() => {
						// This second callback runs after the enemy's result display and closes
						// the round, which lets the next event turn open a new one.
						_hideRPSResult();
						HideRockPaperScissor();
					});
				}

				if(null != m_myRockPaperScissors) {
					m_myRockPaperScissors.ShowResultObject(null, null);
				}
			});

			m_timer.ChangeTimerCallback = (time) => {
				if(null != m_timerProgressBar) {
					// The bar fills by the fraction of the two-second window; a time of 1.0 gives
					// 0.5.
					m_timerProgressBar.Set(time / DEFAULT_WAIT_TIME);
				}
			};
		}
	}

	public override void SetPopupInfo (PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, System.Object param = null)
	{
		SoundManager.instance.StopBgm();
		if(PlayerPrefsManager.IsOnMusic()) {
			SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_dungeon");
		}


		// Stacks this popup above those already open; for example, a default order of 100 with two
		// popups open gives 121.
		m_duelLayerDepth = defaultDrawOrder + 10 * popupStack.Count + 1;

		for(int i = 0; i < m_panels.Length; i++) {
			// Panels sit 4 or more above the duel layer, one step apart: with a depth of 121 they
			// get 125, 126 and so on.
			m_panels[i].sortingOrder = m_duelLayerDepth + 4 + i;
			m_panels[i].depth = m_panels[i].sortingOrder;
		}

		if(null != m_readyGoSpine) {
			var mr = m_readyGoSpine.GetComponent<MeshRenderer>();
			if(null != mr) {
				// Puts the ready-go animation on the same order as the last, topmost panel so that
				// it draws over the UI.
				mr.sortingOrder = m_panels[m_panels.Length - 1].sortingOrder;
			}
		}

		if(null != m_duelLayer) {
			m_duelLayer.FinishedCallback = (isWin) => {
				EndDuel(isWin);
			};

			m_duelLayer.WillFinishedCallback = () => {
				if(null != m_timer) {
					m_timer.stopTimer();
				}
			};

			m_duelLayer.EventTurnCallback = () => {
				// Skips opening a round while one is showing or when the duel isn't playing.
				if(m_rpsStatus != RockPaperScissorStatus.Show && m_duelLayer.status == EADuelLayer.Status.Playing) {
					ShowRockPaperScissor();
				}
			};
		}

		// Reset runs before the base setup, so the screen is filled in before the popup is shown.
		Reset();
		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		// Swaps the dungeon music set in SetPopupInfo back to the main theme when the popup goes
		// away.
		SoundManager.instance.StopBgm();

		if(PlayerPrefsManager.IsOnMusic()) {
			SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_main");
		}
	}

	/// <summary>
	/// Returns the screen to the pre-duel menu for the current floor and builds a fresh enemy from
	/// that floor's table row.
	/// </summary>
	void Reset() {
		ValidBackState = true;

		// Puts speed back to normal so the menu isn't sped up by an earlier duel's scale.
		Time.timeScale = 1.0f;

		// Update
		var currentMaxFloor = Mathf.Min(EATowerTable.Datas.Count, EAUser.Instance.tower);
		if(null != m_floorLabel) {
			m_floorLabel.text = string.Format(LangPack.Get("TowerFloor"), currentMaxFloor);
		}

		EAAnimal myAnimal = null;
		EAAnimal enemyAnimal = null;

		myAnimal = EAUser.Instance.RepresentativeAnimal;
		m_myAnimal = myAnimal;

		var currentStageData = EATowerTable.GetData(currentMaxFloor);
		// With no table row for the floor, the enemy, rewards, status UIs and duel layer are left
		// as they were.
		if(null != currentStageData) {
			var currentAnimalData = EAAnimalTable.GetData(currentStageData.AnimalID);

			// The enemy's attack, defence and HP come from the floor row rather than from the
			// animal table.
			enemyAnimal = new EAAnimal(currentAnimalData, currentStageData.Attack, currentStageData.Defence, currentStageData.HP, 0 , 0);
			m_enemyAnimal = enemyAnimal;


			if(null != m_rewardAnimalTexture) {
				m_rewardAnimalTexture.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/icon/{0}", currentAnimalData.IconImageFileName));
			}

			if(null != m_goldValueLabel) {
				m_goldValueLabel.text = string.Format("{0}", currentStageData.RewardGold);
			}

			if(null != m_rewardGemSprite) {
				var itemData = EAItemTable.GetData(EAItemTable.GetItemID(currentAnimalData.unitType));
				m_rewardGemSprite.spriteName = itemData.IconFileName;
			}

			if(null != m_gemValueLabel) {
				m_gemValueLabel.text = string.Format("{0}", currentStageData.RewardGemValue);
			}

			if(null != m_myStatusUI) {
				m_myStatusUI.Show(myAnimal, m_duelLayerDepth + 7, enemyAnimal, true);
			}

			if(null != m_enemyStatusUI) {
				m_enemyStatusUI.Show(enemyAnimal, m_duelLayerDepth + 7, myAnimal, true);
			}

			if(null != m_duelLayer) {
				m_duelLayer.SetDepth(m_duelLayerDepth);
				m_duelLayer.Show(myAnimal, enemyAnimal);
			}

		}

		if(null != m_menuObject) {
			m_menuObject.SetActive(true);
		}

		if(null != m_readyGoSpine) {
			m_readyGoSpine.gameObject.SetActive(false);
		}

		for(int i = 0; i < m_infoTweenPositions.Length; i++) {
			// Reverse toggles the info panels' slide; Ready calls it again, so the two calls move
			// the panels back and forth.
			m_infoTweenPositions[i].Reverse();
		}

		HideRockPaperScissor();
		_hideRPSResult();


		// Past the last floor, the reward and start button are hidden, so no duel can begin.
		var isOver = (EATowerTable.Datas.Count < EAUser.Instance.tower);
		if(null != m_rewardObject) {
			m_rewardObject.SetActive(!isOver);
		}

		if(null != m_startButtonObject) {
			m_startButtonObject.SetActive(!isOver);
		}
	}

	/// <summary>
	/// Blocks back navigation and plays the ready-go animation; the duel itself starts only when
	/// that animation ends.
	/// </summary>
	void Ready() {
		ValidBackState = false;
		// Shows the saved speed now, though the time scale is applied only in StartDuel.
		_updateSpeedLabel((int)PlayerPrefs.GetFloat(TOWER_SPEED_KEY, 1.0f));

		if(null != m_menuObject) {
			m_menuObject.SetActive(false);
		}

		for(int i = 0; i < m_infoTweenPositions.Length; i++) {
			m_infoTweenPositions[i].Reverse();
		}

		if(null != m_readyGoSpine) {
			m_readyGoSpine.gameObject.SetActive(true);
			m_readyGoSpine.Initialize(true);
			m_readyGoSpine.state.SetAnimation(0, "animation", false);
			// StartDuel runs when the non-looping ready-go animation ends on its track.
			m_readyGoSpine.state.End += (state, trackIndex) => {
				StartDuel();

			};

			m_readyGoSpine.state.Event += delegate(Spine.AnimationState state, int trackIndex, Spine.Event e) {
				// The animation's events carry sound names in their String field.
				SoundManager.instance.PlaySound(SoundManager.SoundType.effect, e.String);
			};
		}
	}

	void StartDuel() {
		if(null != m_readyGoSpine) {
			m_readyGoSpine.gameObject.SetActive(false);
		}

		if(null != m_duelLayer) {
			m_duelLayer.Reset();
			m_duelLayer.Play();
		}

		// The truncation limits the stored speed to whole multiples such as 1, 2 or 3.
		Time.timeScale = (int)PlayerPrefs.GetFloat(TOWER_SPEED_KEY, 1.0f);
	}

	/// <summary>
	/// Returns speed to normal before showing rewards so the reward popup runs at real time.
	/// </summary>
	void EndDuel(bool isWin) {
		Time.timeScale = 1.0f;

		List<DungeonReward> rewards = new List<DungeonReward> ();

		if(isWin) {
			// Rewards come from the current saved floor before it is advanced below.
			var currentStageData = EATowerTable.GetData(EAUser.Instance.tower);
			var currentAnimalData = EAAnimalTable.GetData(currentStageData.AnimalID);
			var rewardGemId = EAItemTable.GetItemID(currentAnimalData.unitType);

			rewards.Add(new DungeonReward(currentAnimalData));
			rewards.Add(new DungeonReward(currentStageData.RewardGold));
			rewards.Add(new DungeonReward(rewardGemId, currentStageData.RewardGemValue));

			EAUser.Instance.GetTowerReward(currentStageData);

			// Achievements are checked against the floor just cleared, before the increment, e.g.
			// clearing floor 10 unlocks "dungeon10clear".
			if(EAUser.Instance.tower == 5 || EAUser.Instance.tower == 10 || EAUser.Instance.tower == 20 || EAUser.Instance.tower == 30 || EAUser.Instance.tower == 40) {
				UM_GameServiceManager.Instance.UnlockAchievement(string.Format("dungeon{0}clear", EAUser.Instance.tower));
			}

			EAUser.Instance.tower += 1;
			EAUser.Instance.SaveTower();
		}

		var popupData = new EADungeonRewardPopupData(EADungeonRewardPopup.Type.Dungeon, rewards);
		// Confirming the reward popup resets this screen for the next floor; cancelling closes all
		// popups.
		ShowPopup(PopupType.EADungeonRewardPopup, popupData, () => {
			Reset();
		}, () => {
			HideAllPopup();
		});
		
	}

	void _updateSpeedLabel(int speed) {
		if(null != m_speedLabel) {
			m_speedLabel.text = string.Format("x{0}", speed);
		}
	}

	public override void HideUI ()
	{
		onClickBack();
	}

	public void onTouchPress() {
		if(null != m_duelLayer && m_duelLayer.status == EADuelLayer.Status.Playing) {
			// The mouse position is turned into UI-camera world space so the touch effect appears
			// where the player tapped.
			touchedPos = UIManager.Instance.uiCamera.ScreenToWorldPoint (Input.mousePosition);

			TouchEffectManager.Instance.Show(touchedPos);

			if(null != m_duelLayer) {
				m_duelLayer.TouchAttack();
			}
		}
	}


	public void onClickBack() {
		
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

		// With no scene transform, the back action does nothing and the popup stays open.
		if(null != EALobbyUI.Instance.m_sceneTransform) {
			EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.AnimalTower, () => {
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

		ShowPopup(PopupType.AttributePopup, null, null, null);
	}

	public void onClickRewardInfoButton() {

		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

		ShowPopup(PopupType.EAAnimalTowerRewardInfoPopup, null, null, null);
	}

	public void onClickSpeedButton() {

		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

		// Cycles through 1, 2 and 3: 1 gives 2, 2 gives 3, and 3 gives 4 % 4 = 0, which the Max
		// lifts to 1.
		Time.timeScale = Mathf.Max(1.0f, (Time.timeScale + 1.0f) % 4.0f);
		PlayerPrefs.SetFloat(TOWER_SPEED_KEY, Time.timeScale);

		_updateSpeedLabel((int)Time.timeScale);
	}

	public void ShowRockPaperScissor() {
		if(null != m_myRockPaperScissors) {
			m_myRockPaperScissors.Show(() => {
				// Starts the two-second timer only after the player's picker has finished showing,
				// and only while the duel is playing.
				if(null != m_timer && m_duelLayer.status == EADuelLayer.Status.Playing) {
					m_timer.Reset();
					m_timer.startTimer(DEFAULT_WAIT_TIME, 1.0f);
				}
			});
		}

		if(null != m_enemyRockPaperScissors) {
			m_enemyRockPaperScissors.Show(null);
		}

		m_rpsStatus = RockPaperScissorStatus.Show;
	}
	
	/// <summary>
	/// Resets the bar to full and stops the timer, so a closed round can't fire the finish
	/// callback.
	/// </summary>
	public void HideRockPaperScissor() {
		if(null != m_timerProgressBar) {
			m_timerProgressBar.Set(1.0f);
		}

		if(null != m_timer) {
			m_timer.stopTimer();
		}

		// hidden
		if(null != m_myRockPaperScissors) {
			m_myRockPaperScissors.Hide();
		}
		
		if(null != m_enemyRockPaperScissors) {
			m_enemyRockPaperScissors.Hide();
		}

		m_rpsStatus = RockPaperScissorStatus.Hide;
	}

	/// <summary>
	/// Judges the round from the player's side. If the player made no pick, the player loses; other
	/// missing picks count as a draw.
	/// </summary>
	RockPaperScissorResult RockPaperScissor(RockPaperScissors my, RockPaperScissors enemy) {
		if(null != my && null != enemy && null != my.SelectRPSObject && null != enemy.SelectRPSObject) {
			if(my.SelectRPSObject.type == enemy.SelectRPSObject.type) {
				return RockPaperScissorResult.Draw;
			}

			switch(my.SelectRPSObject.type) {
			case RockPaperScissorObject.Type.Rock: // my rock
				if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Scissor) { // enemy scissor
					return RockPaperScissorResult.Win;
				}
				else if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Paper) { // enemy paper
					return RockPaperScissorResult.Lose;
				}

				break;
			case RockPaperScissorObject.Type.Paper: // my paper
				if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Rock) { // enemy rock
					return RockPaperScissorResult.Win;
				}
				else if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Scissor) { // enemy scissor
					return RockPaperScissorResult.Lose;
				}

				break;
			case RockPaperScissorObject.Type.Scissor: // my scissor
				if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Paper) { // enemy paper
					return RockPaperScissorResult.Win;
				}
				else if(enemy.SelectRPSObject.type == RockPaperScissorObject.Type.Rock) { // enemy rock
					return RockPaperScissorResult.Lose;
				}

				break;
			}
		} else if(null != my && null == my.SelectRPSObject) {
			return RockPaperScissorResult.Lose;
		}

		return RockPaperScissorResult.Draw;
	}

	void _hideRPSResult() {
		if(null != m_rpsResultSprite) {
			m_rpsResultSprite.cachedGameObject.SetActive(false);
		}
	}
}
