// Dungeon, tower, rock-paper-scissors inside their duels and pausing a battle, played through the game's own code:
// each mode opens from the lobby through SceneTransform (its Spine event) and fights on the duel layer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonTowerTests
{
	static EAAnimal Equip(int animalId)
	{
		TestGame.ToLobby();
		EAAnimal animal = TestGame.NewAnimal(animalId);
		EAUser.Instance.EquipAnimal(animal);
		return animal;
	}

	static T Top<T>() where T : PopupUI { return PopupUI.popupStack.Last() as T; }

	static EADungeonPopup OpenDungeon()
	{
		TestGame.Tap("EALobbyUI.onClickDungeonButton");
		EADungeonPopup popup = Top<EADungeonPopup>();
		Assert.NotNull(popup);
		return popup;
	}

	[Fact]
	public void DungeonWinsFloorsInARowAndQuitGrantsAndShowsTheRewards()
	{
		Equip(59);
		EADungeonPopup popup = OpenDungeon();
		Assert.Contains("m_floorLabel: \"Floor 1\"", TestGame.Screen);
		TestGame.Tap("EADungeonPopup.onClickStart");
		TestGame.Until(() => popup.status == EADungeonPopup.Status.Play, 2);
		EAAnimal enemy = popup.m_duelLayer.m_enemyDuelAnimal.Animal;
		float hp = enemy.CurrentHP;
		Assert.True(EngineConsole.Tap("TouchArea"));
		Assert.True(enemy.CurrentHP < hp);
		// a pooled damage number that showed a miss shows damage without the miss
		EADamageUI ui = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("EA/EADamageUI")).GetComponent<EADamageUI>();
		ui.Show(new AttackData(0, false, 1, enemy.Data.unitType, miss: true), Vector3.zero);
		TestGame.Until(() => ui.status == EADamageUI.Status.Cache, 3);
		ui.Show(new AttackData(-10, false, 1, enemy.Data.unitType), Vector3.zero);
		Assert.False(ui.m_missObject.activeSelf);

		TestGame.Until(() => TestGame.Screen.Contains("Floor 3"), 60);
		EnginePlayer.Advance(0.6f);
		Assert.Contains("RewardGold: \"30\"", TestGame.Screen);
		long gold = EAUser.Instance.gold;
		TestGame.Tap("EADungeonPopup.onClickQuitButton");
		TestGame.Tap("CommonConfirmPopup.OnClickOK");
		Assert.NotNull(Top<EACommonRewardPopup>());
		Assert.Equal(gold + 30, EAUser.Instance.gold);
		TestGame.Tap("EACommonRewardPopup.OnClickCancel");
		Assert.Empty(PopupUI.popupStack.OfType<EADungeonPopup>());
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void DungeonEndsWhenTheAnimalDiesAndAutoRetryStartsAgainAtTheKeptSpeed()
	{
		TestGame.ToLobby();
		EAUser.Instance.EquipAnimal(EAUser.Instance.Animals[1][0]);
		EADungeonPopup popup = OpenDungeon();
		TestGame.Tap("EADungeonPopup.onClickSpeedButton");
		TestGame.Tap("EADungeonPopup.onClickSpeedButton");
		TestGame.Tap("EADungeonPopup.onClickAutoRetryButton");
		Assert.Contains("m_speedLabel: \"x3\"", TestGame.Screen);
		Assert.Equal(3f, PlayerPrefs.GetFloat("EA_DungeonSpeedKey"));
		Assert.Equal(1, PlayerPrefs.GetInt(EAUser.EA_DUNGEON_AUTO_RETRY_KEY));

		TestGame.Tap("EADungeonPopup.onClickStart");
		Assert.Equal(3f, Time.timeScale);
		TestGame.Until(() => Top<EACommonRewardPopup>() != null, 120);
		Assert.Equal(1f, Time.timeScale);
		TestGame.Until(() => popup.status == EADungeonPopup.Status.Play, 5);
		Assert.Equal(3f, Time.timeScale);
		Assert.Contains("Floor 1", TestGame.Screen);
	}

	[Fact]
	public void RockPaperScissorsRoundWithNoPickIsLostAndTheWinnersNextAttackIsCritical()
	{
		TestGame.ToLobby();
		EAAnimal me = EAUser.Instance.Animals[1][0];
		EAUser.Instance.EquipAnimal(me);
		EADungeonPopup popup = OpenDungeon();
		TestGame.Tap("EADungeonPopup.onClickStart");
		EAAnimal enemy = popup.m_duelLayer.m_enemyDuelAnimal.Animal;
		var onMe = new List<AttackData>();
		Action<AttackData> showMe = me.ChangeHpCallback;
		me.ChangeHpCallback = a => { onMe.Add(a); showMe(a); };
		// no pick before the round's timer runs out loses the round
		TestGame.Until(() => popup.m_timer.isPlay(), 10);
		for (int i = 0; i < 120 && !popup.m_rpsResultSprite.gameObject.activeSelf; i++) EnginePlayer.Step();
		Assert.Equal("text_lose", popup.m_rpsResultSprite.spriteName);
		Assert.Equal((0, 1), (me.RpsCount, enemy.RpsCount));
		int before = onMe.Count;
		TestGame.Until(() => onMe.Count > before, 2);
		Assert.True(onMe[before].isCritical);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void TowerWinGrantsTheFloorRewardsAndRaisesTheFloorALossKeepsIt()
	{
		Equip(59);
		long gold = EAUser.Instance.gold;
		int gems = EAUser.Instance.GetItemCount(EAItemTable.GetItemID(EAAnimalData.UnitType.Reptile));
		TestGame.Tap("EALobbyUI.onClickTowerButton");
		Assert.Contains("m_floorLabel: \"" + string.Format(LangPack.Get("TowerFloor"), 1) + "\"", TestGame.Screen);
		TestGame.Tap("StartButton");
		TestGame.Until(() => Top<EADungeonRewardPopup>() != null, 60);
		Assert.Equal(gold + 200, EAUser.Instance.gold);
		Assert.Single(EAUser.Instance.Animals[2]);
		Assert.Equal(gems + 2, EAUser.Instance.GetItemCount(EAItemTable.GetItemID(EAAnimalData.UnitType.Reptile)));
		Assert.Equal(2, PlayerPrefs.GetInt("EA_TowerKey"));
		Assert.Contains("NextButton: \"" + LangPack.Get("NextFloor") + "\"", TestGame.Screen);
		TestGame.Tap("EADungeonRewardPopup.OnClickOK");
		Assert.Contains(string.Format(LangPack.Get("TowerFloor"), 2), TestGame.Screen);

		TestGame.Tap("EATowerPopup.onClickBack");
		EAUser.Instance.EquipAnimal(EAUser.Instance.Animals[1][0]);
		EAUser.Instance.tower = 3;
		TestGame.Tap("EALobbyUI.onClickTowerButton");
		TestGame.Tap("StartButton");
		TestGame.Until(() => Top<EADungeonRewardPopup>() != null, 120);
		Assert.Contains("NextButton: \"" + LangPack.Get("Retry") + "\"", TestGame.Screen);
		Assert.Equal(3, EAUser.Instance.tower);
		Assert.Equal(gold + 200, EAUser.Instance.gold);
		Assert.NotNull(PopupUI.ShowPopup(PopupType.EADungeonRewardPopup)); // with no data: no rewards, no rank
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void DuelPopupFightsTheTowerFloorToAResult()
	{
		Equip(59);
		EADuelPopup popup = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("EA/Popup/EADuelPopup")).GetComponent<EADuelPopup>();
		EnginePlayer.Step();
		TestGame.Until(() => popup.m_endPopup.activeSelf, 60);
		Assert.Equal(EADuelLayer.Status.End, popup.m_duelLayer.status);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void TowerRewardInfoListsTheFloorsAndAClearedTowerHidesStart()
	{
		TestGame.ToLobby();
		EAUser.Instance.EquipAnimal(EAUser.Instance.Animals[1][0]);
		TestGame.Tap("EALobbyUI.onClickTowerButton");
		TestGame.Tap("EATowerPopup.onClickRewardInfoButton");
		string screen = TestGame.Screen;
		foreach (EATowerData floor in EATowerTable.Datas) Assert.Contains("m_floorLabel: \"" + floor.id + "F\"", screen);
		Assert.Contains("Current: \"CURRENT\"", screen);
		TestGame.Tap("EAAnimalTowerRewardInfoPopup.OnClickCancel");
		TestGame.Tap("EATowerPopup.onClickBack");

		EAUser.Instance.tower = EATowerTable.Datas.Count + 1;
		TestGame.Tap("EALobbyUI.onClickTowerButton");
		Assert.DoesNotContain("StartButton", TestGame.Screen);
		Assert.DoesNotContain("Reward: \"REWARD\"", TestGame.Screen);
	}

	[Fact]
	public void PausingTheAppInABattleFreezesTimeUntilThePausePopupCloses()
	{
		TestGame.ToLobby();
		EAUser.Instance.EquipAnimal(EAUser.Instance.Animals[1][0]);
		EADungeonPopup popup = OpenDungeon();
		EnginePlayer.Pause(true);
		Assert.Null(Top<PausePopup>());

		TestGame.Tap("EADungeonPopup.onClickSpeedButton");
		TestGame.Tap("EADungeonPopup.onClickStart");
		EAAnimal enemy = popup.m_duelLayer.m_enemyDuelAnimal.Animal;
		EnginePlayer.Pause(true);
		EnginePlayer.Pause(false);
		Assert.NotNull(Top<PausePopup>());
		Assert.Equal(0f, Time.timeScale);
		float hp = enemy.CurrentHP;
		EnginePlayer.Advance(5f);
		Assert.Equal(hp, enemy.CurrentHP);
		TestGame.Tap("PausePopup.onClick");
		Assert.Equal(2f, Time.timeScale);
		EnginePlayer.Advance(2f);
		Assert.True(enemy.CurrentHP < hp);
		Assert.Empty(EnginePlayer.Errors);
	}
}
