// VS, the weekly raid and the card puzzle, each opened from the lobby and played to its result through the game's own code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class VsRaidPuzzleTests
{
	// A new player in the lobby whose first animal leads the team.
	static void Lead()
	{
		TestGame.Lobby(true);
		foreach (string t in new[] { "EALobbyUI.onClickInventoryButton", "EAAnimalInventoryPopup.onClickRepresentativeAnimalButton", "EAAnimalInventoryPopup.OnClickCancel" })
			TestGame.Tap(t);
		Assert.NotNull(EAUser.Instance.RepresentativeAnimal);
	}

	// The only other VS entry on the server stand-in: the opponent every search gets (with a first fruit of that value, if given).
	static void Foe(int animalId, int enchant, string fruitValue = null)
	{
		var fields = new Dictionary<string, string> { { "deviceId", "vs-foe" }, { "score", "0" }, { "animalid", animalId.ToString() }, { "animalenchant", enchant.ToString() } };
		if (fruitValue != null) foreach (var f in new[] { ("id", "1"), ("enchant", "0"), ("grade", "1"), ("value", fruitValue) }) fields["fruitItem1_" + f.Item1] = f.Item2;
		FormUrlEncodedContent form = new FormUrlEncodedContent(fields);
		using (HttpClient client = new HttpClient()) client.PostAsync("http://rank.example/youranimal_rank.php", form).Result.EnsureSuccessStatusCode();
	}

	// The VS screen from the lobby, once the search has found that opponent.
	static EAvsPopup OpenVs()
	{
		TestGame.Tap("EALobbyUI.onClickVSButton");
		TestGame.Until(() => TestGame.Find<EAvsPopup>() && TestGame.Find<EAvsPopup>().m_enemyNicknameLabel.text == "Player vs-foe", 5);
		return TestGame.Find<EAvsPopup>();
	}

	[Fact]
	public void VsDuelPaysTheFeeAndRanksTheResult()
	{
		Lead();
		TestGame.Tap("EALobbyUI.onClickRankingButton"); // signs in to the game service
		EAUser.Instance.EquipAnimal(TestGame.NewAnimal(146, 10));
		// the opponent's fruit value is read the same on a device whose locale writes a decimal comma
		Foe(1, 0, "0.25");
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		EAvsPopup first;
		try { first = OpenVs(); }
		finally { CultureInfo.CurrentCulture = culture; }
		Assert.Equal(0.25f, first.m_duelLayer.m_enemyDuelAnimal.Animal.GetEquipFruitItem(0).Value);
		long gold = EAUser.Instance.gold;
		TestGame.Tap("EAvsPopup.onClickStart");
		Assert.Equal(gold - 50, EAUser.Instance.gold);
		TestGame.Until(() => TestGame.Find<EADungeonRewardPopup>(), 60);
		// a first win: +20 and the bronze tier, whose reward popup shows once
		Assert.Equal(new[] { 20, 1, 0, 1, 2 }, new[] { EARankManager.Instance.score, EARankManager.Instance.win, EARankManager.Instance.lose, EARankManager.Instance.consecutive, EARankManager.Instance.Tier.id });
		Assert.Equal(gold - 50 + 100 + 500, EAUser.Instance.gold);
		Assert.NotNull(TestGame.Find<EATierRewardPopup>());
		TestGame.Tap("EATierRewardPopup.OnClickOK");
		// a loss with a weak animal: -20, the streak ends, no tier popup again
		EAUser.Instance.EquipAnimal(EAUser.Instance.GetAnimal(1));
		Foe(146, 10);
		TestGame.Tap("EADungeonRewardPopup.OnClickOK");
		TestGame.Until(() => TestGame.Find<EAvsPopup>().m_enemyNicknameLabel.text == "Player vs-foe" && !TestGame.Find<EADungeonRewardPopup>(), 5);
		TestGame.Tap("EAvsPopup.onClickStart");
		TestGame.Until(() => TestGame.Find<EADungeonRewardPopup>(), 60);
		Assert.Equal(new[] { 0, 1, 1, 0 }, new[] { EARankManager.Instance.score, EARankManager.Instance.win, EARankManager.Instance.lose, EARankManager.Instance.consecutive });
		Assert.Null(TestGame.Find<EATierRewardPopup>());
		Assert.Empty(EnginePlayer.Errors);
		// the leaderboard keeps the best submitted score
		TestGame.Tap("EADungeonRewardPopup.OnClickCancel");
		Assert.Contains("[Leaderboard leaderboard_ranking] your best score: 20", TestGame.Printed(() => TestGame.Tap("EALobbyUI.onClickRankingButton")));
		// an even match lasts to a rock-paper-scissors round with its timer; the pick is taken and decides the round
		Foe(1, 0);
		EAvsPopup vs = OpenVs();
		TestGame.Tap("EAvsPopup.onClickStart");
		TestGame.Until(() => vs.m_timer.isPlay(), 20);
		TestGame.Tap("PaperButton");
		Assert.Equal(RockPaperScissorObject.Type.Paper, vs.m_myRockPaperScissors.SelectRPSObject.type);
		for (int i = 0; i < 90 && !vs.m_rpsResultSprite.gameObject.activeSelf; i++) EnginePlayer.Step();
		RockPaperScissorObject.Type other = vs.m_enemyRockPaperScissors.SelectRPSObject.type;
		string result = other == RockPaperScissorObject.Type.Rock ? "win" : other == RockPaperScissorObject.Type.Paper ? "draw" : "lose";
		Assert.Equal("text_" + result, vs.m_rpsResultSprite.spriteName);
	}

	[Fact]
	public void RaidTeamBeatsTodaysBossAndIsRewardedByDamage()
	{
		Lead();
		for (int i = 0; i < 5; i++) TestGame.NewAnimal(146, 30);
		TestGame.Tap("EALobbyUI.onClickWeekDungeon");
		EnginePlayer.Advance(3f);
		EARaidBossData boss = EARaidBossTable.GetData(DateTime.Now.DayOfWeek.ToString());
		Assert.Equal(boss.name, TestGame.Find<EARaidPopup>().m_bossNameLabel.text);
		// no team yet: the start opens the inventory's team mode
		TestGame.Tap("EARaidPopup.onClickStart");
		Assert.True(TestGame.Find<SelectBossDeckUI>().gameObject.activeInHierarchy);
		foreach (EAAnimalInventoryCell cell in TestGame.Live<EAAnimalInventoryCell>().Where(c => c.Animal != null && c.Animal.Data.id == 146).ToList())
			cell.onClickButton();
		Assert.Equal(5, EAUser.Instance.WeekRaidDeck.Count(a => a != null && a.Data.id == 146));
		TestGame.Tap("EAAnimalInventoryPopup.OnClickCancel");
		EnginePlayer.Advance(4f);
		long gold = EAUser.Instance.gold;
		// the boss uses only its claw, whose damage each animal's own defence lowers
		(int[], float[]) skills = (boss.Skills, boss.SkillTriggerRates);
		(boss.Skills, boss.SkillTriggerRates) = (new[] { 2 }, new[] { 1f });
		var hits = new List<(EAAnimal, float)>();
		try
		{
			TestGame.Tap("EARaidPopup.onClickStart");
			foreach (EAAnimal a in EAUser.Instance.WeekRaidDeck.Where(a => a != null))
			{
				Action<AttackData> show = a.ChangeHpCallback;
				a.ChangeHpCallback = d => { hits.Add((a, -d.Damage)); show(d); };
			}
			TestGame.Until(() => TestGame.Find<EARaidRewardPopup>(), 120);
		}
		finally { (boss.Skills, boss.SkillTriggerRates) = skills; }
		Assert.Equal(2, WeekRaidTicketManager.Instance.WeekRaidTicket);
		Assert.NotEmpty(hits);
		Assert.All(hits, h => Assert.InRange(h.Item2, 1f, Mathf.Max(1f, EAUser.CalculationDamage(boss.Attack, h.Item1.defence)) * 1.5f));
		// the boss hit back (its "hit" events) and died; all its HP dealt pays the most gold
		Assert.Contains(EAUser.Instance.WeekRaidDeck, a => a.CurrentHP < a.hp);
		Assert.Equal(boss.RewardMaxGold, EAUser.Instance.gold - gold);
		Assert.Empty(EnginePlayer.Errors);
		TestGame.Tap("EARaidPopup.onClickRewardInfoButton");
		string[] titles = TestGame.Live<RaidBossRewardCell>().Select(c => c.m_titleLabel.text).ToArray();
		Assert.All(EARaidBossTable.Datas, b => Assert.Single(titles, t => t.EndsWith(" : " + b.name)));
	}

	[Fact]
	public void RaidBossRowWithEmptyRewardFieldsReadsTheSameInAnyLocale()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			EARaidBossTable.Datas.Clear();
			new EARaidBossTable().LoadText("ID\tName\tAttack\tUnitType\tSkills\tSkillTriggerRates\tRewardItemIDs\tRewardItemMinRates\tRewardItemMaxRates\tRewardItemCount\tRewardFruitIDs\tRewardFruitMinRates\tRewardFruitMaxRates\tRewardFruitGrades\tRewardFruitGradeRates\tSpeech\tDay\n"
				+ "1\tBear\t125\tMammal\t1\t0.2\t8/9\t0.5/0.1\t0.9/0.5\t3/2\t\t\t\t\t\tGrr\tMonday\n");
			EARaidBossData boss = EARaidBossTable.GetData("Monday");
			Assert.Equal(new[] { 0.2f }, boss.SkillTriggerRates);
			Assert.Equal(new[] { 0.5f, 0.1f }, boss.RewardItemMinRates);
			Assert.Empty(boss.RewardFruitIDs);
			Assert.Empty(boss.RewardFruitGrades);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
			EARaidBossTable.Datas.Clear();
			if (EAAnimalTable.Datas.Count > 0) new EARaidBossTable().loadDatas();
		}
	}

	[Fact]
	public void RaidTicketsRunOutAndABoughtOneAddsOne()
	{
		Lead();
		EAUser.Instance.InsertWeekRaidDeck(0, EAUser.Instance.RepresentativeAnimal);
		TestGame.Tap("EALobbyUI.onClickWeekDungeon");
		EnginePlayer.Advance(3f);
		for (int i = 2; i >= 0; i--)
		{
			TestGame.Tap("EARaidPopup.onClickStart");
			Assert.Equal(i, WeekRaidTicketManager.Instance.WeekRaidTicket);
			TestGame.Until(() => TestGame.Find<EARaidRewardPopup>(), 90);
			TestGame.Tap("EARaidRewardPopup.OnClickOK");
		}
		Assert.DoesNotContain("NotEnoughTickets", TestGame.Screen);
		TestGame.Tap("EARaidPopup.onClickStart");
		Assert.Contains("NotEnoughTickets", TestGame.Screen);
		Assert.Equal(RaidManager.Status.GameOver, TestGame.Find<RaidManager>().status);
		// two freezes of two turns each both end on the second turn
		DuelAnimal duel = TestGame.Find<DuelAnimal>();
		int thawed = 0;
		duel.FinishedDebufferCallback = (d, a) => thawed++;
		duel.Debuffer(EASkillTable.GetData(EASkillData.SkillType.Freeze));
		duel.Debuffer(EASkillTable.GetData(EASkillData.SkillType.Freeze));
		duel.Turn();
		duel.Turn();
		Assert.Equal(2, thawed);
		Assert.False(duel.isDebuffer(EASkillData.SkillType.Freeze));
		// a breath's callback runs once it ends, even when a claw is shown meanwhile, which runs its own once
		int breath = 0, claw = 0;
		RaidEffectManager effects = TestGame.Find<RaidEffectManager>();
		effects.Show(EASkillData.SkillType.Breathe, 0, Vector3.zero, () => breath++);
		effects.Show(EASkillData.SkillType.ClawAttack, 0, Vector3.zero, () => claw++);
		EnginePlayer.Advance(2f);
		Assert.Equal((1, 1), (breath, claw));
		EAUser.Instance.AddGodStone(5);
		TestGame.Tap("EARaidPopup.onClickBuyTicketButton");
		Assert.True(EngineConsole.Tap("EAShopCell.onClickBuyButton [BossTicket]"));
		EnginePlayer.Advance(1f);
		TestGame.Tap("PopupUI.OnClickOK [BuyBossTicketPopup(Clone)]");
		TestGame.Tap("EAShopPopup.OnClickCancel");
		Assert.Contains("[16d656ff]1[-] / 3", TestGame.Screen);
		TestGame.Tap("EARaidPopup.onClickStart");
		Assert.Equal(0, WeekRaidTicketManager.Instance.WeekRaidTicket);
	}

	[Fact]
	public void PuzzleGrantsMatchedPairsAndWaitsTwoHours()
	{
		Lead();
		long gold = EAUser.Instance.gold, godStone = EAUser.Instance.godStone;
		TestGame.Tap("EALobbyUI.onClickPuzzleButton");
		LZCardGame game = TestGame.Find<LZCardGame>();
		TestGame.Until(() => game.gameStatus == LZCardGame.GameStatus.Start, 5);
		// more pairs of a kind than its value range holds are still dealt (the range's values repeat)
		RewardRatio stones = game.rewardRatio.Find(r => r.type == LZCardData.RewardType.enchantStone);
		stones.count = 6;
		try { Assert.True(System.Threading.Tasks.Task.Run(() => game.ShowStartAnimation()).Wait(10000)); }
		finally { stones.count = 3; }
		TestGame.Until(() => game.gameStatus == LZCardGame.GameStatus.Start, 5);
		Assert.Equal(6, game.currentCardDatas.Count(d => d.reward == LZCardData.RewardType.enchantStone));
		List<LZCardData> pairs = game.gameCards.Select(c => c.cardData).Where(d => d.reward != LZCardData.RewardType.fail).Distinct().ToList();
		Assert.Equal(12, pairs.Count);
		Action<int> flip = n => { foreach (LZCard card in game.gameCards.Where(c => c.cardData == pairs[n])) { card.OnClikCard(); EnginePlayer.Advance(0.5f); } EnginePlayer.Advance(1f); };
		for (int n = 0; n < 7; n++) flip(n);
		Assert.True(game.ADPopup.activeSelf);
		TestGame.Tap("LZCardGame.OnClickADShow");
		Assert.Equal(3, game.remainCount);
		for (int n = 7; n < 10; n++) flip(n);
		EnginePlayer.Advance(3f);
		Assert.True(game.ResultPopup.activeSelf);
		Assert.Equal(10, game.successCardsForPopup.Count(c => c.gameObject.activeSelf));
		List<LZCardData> won = pairs.Take(10).ToList();
		Assert.Equal(gold + won.Where(d => d.reward == LZCardData.RewardType.gold).Sum(d => d.value), EAUser.Instance.gold);
		Assert.Equal(godStone + won.Where(d => d.reward == LZCardData.RewardType.godstone).Sum(d => d.value), EAUser.Instance.godStone);
		TestGame.Tap("LZCardGame.OnClickClose");
		EnginePlayer.Advance(1f);
		Assert.False(TestGame.Find<LZCardGame>());
		TestGame.Tap("EALobbyUI.onClickPuzzleButton");
		Assert.False(TestGame.Find<LZCardGame>());
		TestGame.ShiftServerClock(2.1);
		try
		{
			EnginePlayer.Advance(300f);
			TestGame.Tap("EALobbyUI.onClickPuzzleButton");
			Assert.True(TestGame.Find<LZCardGame>());
		}
		finally { TestGame.ShiftServerClock(-2.1); }
	}
}
