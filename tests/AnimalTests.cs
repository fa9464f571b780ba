// Animal jobs played through the lobby's handlers: the shop, the inventory and its representative, selling one or
// many, enchanting (stones, auto), class-up, fusion, release, fruit slots, the evolution chain, items and tiers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AnimalTests
{
	// The cells of a list in the order shown: rows top to bottom, cells left to right.
	static List<C> Rows<R, C>(Func<R, C[]> cells) where R : ListObjectBase where C : Component
	{
		return TestGame.Live<R>().OrderByDescending(r => r.transform.localPosition.y).SelectMany(cells).Where(c => c.gameObject.activeSelf).ToList();
	}

	static List<EAAnimalInventoryCell> Inventory() { return Rows<EAAnimalInventoryRowCell, EAAnimalInventoryCell>(r => r.m_cells); }

	static void Click(Action handler)
	{
		handler();
		EnginePlayer.Advance(1f);
	}

	// Opens the enchant screen of the animal through the lobby's enchant button (the representative's).
	static EAAnimalEnchantPopup Enchant(EAAnimal a)
	{
		EAUser.Instance.EquipAnimal(a);
		TestGame.Tap("EALobbyUI.onClickEnchantButton");
		return TestGame.Find<EAAnimalEnchantPopup>();
	}

	[Fact]
	public void ShopListsEveryAnimalByGradeLocksAboveTheTowerAndSellsForGold()
	{
		TestGame.Lobby(true);
		TestGame.Tap("EALobbyUI.onClickBuyAnimalButton");
		EnginePlayer.Advance(2f);
		EABuyAnimalPopup shop = TestGame.Find<EABuyAnimalPopup>();
		List<EABuyAnimalCell> cells = Rows<EABuyAnimalRowCell, EABuyAnimalCell>(r => r.m_cells);
		Assert.Equal(EAAnimalTable.Datas.OrderBy(d => d.Grade).ThenBy(d => d.id).Select(d => d.id), cells.Select(c => c.animalData.id));
		Assert.All(cells, c => Assert.Equal(c.animalData.Lock > 1 || c.animalData.Lock == -1, c.m_lockFrame.activeSelf));

		Click(cells.First(c => c.animalData.id == 25).onClickButton);
		Assert.True(shop.m_lockObject.activeSelf);
		Assert.False(shop.m_buyButton.cacheGameObject.activeSelf);
		Assert.Equal("Clear tower floor 3 to unlock.", shop.m_lockDescLabel.text);
		Click(cells.First(c => c.animalData.Lock == -1).onClickButton);
		Assert.Equal(LangPack.Get("BuyAnimalHiddenLock"), shop.m_lockDescLabel.text);

		Click(cells.First(c => c.animalData.id == 1).onClickButton);
		Assert.Equal("330", shop.m_priceLabel.text);
		TestGame.Tap("EABuyAnimalPopup.onClickBuyButton");
		Assert.Equal(4670, EAUser.Instance.gold);
		Assert.Equal(2, EAUser.Instance.Animals[1].Count);
		TestGame.Tap("CommonAlertPopup.OnClickOK");

		EAUser.Instance.UseGold((int)EAUser.Instance.gold - 100);
		Click(cells.First(c => c.animalData.id == 2).onClickButton);
		Assert.False(shop.m_buyButton.Button.enabled);
		Assert.Equal("btn_lock", shop.m_buyButton.Sprite.spriteName);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void InventorySortsShowsTheSelectedAnimalAndKeepsTheRepresentative()
	{
		TestGame.Lobby(true);
		EAAnimal deer = TestGame.NewAnimal(25, 3);
		TestGame.NewAnimal(2);
		TestGame.Tap("EALobbyUI.onClickInventoryButton");
		EnginePlayer.Advance(1f);
		List<EAAnimalInventoryCell> cells = Inventory();
		Assert.Equal(new[] { 25, 2, 1 }, cells.Select(c => c.Animal.Data.id));
		EAAnimalInfoUI info = TestGame.Find<EAAnimalInventoryPopup>().m_animalInfoUI;
		Click(cells[2].onClickButton);
		Assert.Equal("Rabbit", info.m_nameLabel.text);
		Assert.Equal("+0.5", info.m_defenceIncreLabel.text);
		Click(cells[0].onClickButton);
		Assert.Equal("Deer", info.m_nameLabel.text);
		Assert.Equal("26.0", info.m_attackLabel.text);
		Assert.Equal("[ffffffff]LV.[-] [fdc910ff]3[-]", info.m_enchantLabel.text);

		TestGame.Tap("EAAnimalInventoryPopup.onClickRepresentativeAnimalButton");
		Assert.Same(deer, EAUser.Instance.RepresentativeAnimal);
		Assert.True(cells[0].m_representative.activeSelf);
		TestGame.Find<EAAnimalInventoryGrid>().UpdateData(null);
		EnginePlayer.Advance(1f);
		Assert.Empty(Inventory());
		TestGame.ToLobby(false);
		Assert.Equal(deer.Key, EAUser.Instance.RepresentativeAnimal.Key);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void SellingOneOrManyPaysTheirPricesAndRemovesExactlyThem()
	{
		TestGame.Lobby(true);
		EAAnimal deer = TestGame.NewAnimal(25, 5), sparrow = TestGame.NewAnimal(3), gecko = TestGame.NewAnimal(2);
		TestGame.Tap("EALobbyUI.onClickInventoryButton");
		EnginePlayer.Advance(1f);
		Click(Inventory()[0].onClickButton);
		long gold = EAUser.Instance.gold;
		TestGame.Tap("EAAnimalInventoryPopup.onClickSellButton");
		TestGame.Tap("EAAnimalSellPopup.OnClickOK");
		Assert.Equal(gold + deer.Price, EAUser.Instance.gold);
		Assert.Null(EAUser.Instance.GetAnimal(deer.Key));

		EnginePlayer.Advance(1f);
		TestGame.Tap("EAAnimalInventoryPopup.onClickTotalSell");
		List<EAAnimalInventoryCell> cells = Inventory();
		Click(cells.First(c => c.Animal == sparrow).onClickButton);
		Click(cells.First(c => c.Animal == gecko).onClickButton);
		Assert.Equal((sparrow.Price + gecko.Price).ToString(), TestGame.Find<EAAnimalInventoryTotalSellUI>().m_valueLabelRolling.m_label.text);
		gold = EAUser.Instance.gold;
		TestGame.Tap("EAAnimalInventoryTotalSellUI.onClickSell");
		TestGame.Tap("EAAnimalSellPopup.OnClickOK");
		Assert.Equal(gold + sparrow.Price + gecko.Price, EAUser.Instance.gold);
		Assert.Equal(new[] { 1 }, EAUser.Instance.Animals.SelectMany(p => p.Value).Select(a => a.Data.id));

		// the total-sell panel filled through SetList adds up its animals' prices
		EnginePlayer.Advance(1f);
		TestGame.Tap("EAAnimalInventoryPopup.onClickTotalSell");
		EAAnimalInventoryTotalSellUI total = TestGame.Find<EAAnimalInventoryTotalSellUI>();
		total.SetList(Inventory());
		EnginePlayer.Advance(1f);
		Assert.Equal(EAUser.Instance.Animals[1][0].Price.ToString(), total.m_valueLabelRolling.m_label.text);

		// the detail popup's sell button sells the animal once
		EAAnimal deer2 = TestGame.NewAnimal(25, 5);
		EAAnimalDetailPopup detail = new GameObject("Detail").AddComponent<EAAnimalDetailPopup>();
		detail.m_alignTools = new AlignTools[0];
		detail.SetPopupInfo(PopupType.EAAnimalSellPopup, new EAAnimalDetailPopupData(deer2));
		gold = EAUser.Instance.gold;
		detail.onClickSellButton();
		detail.onClickSellButton();
		Assert.Equal(gold + deer2.Price, EAUser.Instance.gold);
		Assert.Null(EAUser.Instance.GetAnimal(deer2.Key));
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void EnchantTakesThePriceRaisesOrLowersByChanceAndStonesAddToIt()
	{
		TestGame.Lobby(true);
		EAAnimal rabbit = EAUser.Instance.Animals[1][0];
		EAAnimalEnchantPopup popup = Enchant(rabbit);
		EAAnimalInfoUI info = popup.m_animalInfoUI;
		Assert.Equal("10", popup.m_enchantButton.Label.text);
		Assert.Equal("Success 100.0%", info.m_enchantProbabilityLabel.text);
		TestGame.Tap("EAAnimalEnchantPopup.onClickEnchantButton");
		Assert.Equal(1, rabbit.enchant);
		Assert.Equal(4990, EAUser.Instance.gold);
		Assert.Equal("11.0", info.m_attackLabel.text);

		rabbit.enchant = 20;
		EAUser.Instance.AddItem(12, 1);
		popup.Refresh();
		Assert.Equal("Success 50.0%", info.m_enchantProbabilityLabel.text);
		Click(TestGame.Live<StoneCell>().First(c => c.ItemData.id == 12).onClickButton);
		Assert.Equal("Success [00ff00]100.0%[-]", info.m_enchantProbabilityLabel.text);
		TestGame.Tap("EAAnimalEnchantPopup.onClickEnchantButton");
		Assert.Equal(21, rabbit.enchant);
		Assert.Equal(0, EAUser.Instance.GetItemCount(12));

		EAUser.Instance.AddGold(10000);
		HashSet<int> seen = new HashSet<int>();
		for (int i = 0; i < 30; i++)
		{
			rabbit.enchant = 25;
			TestGame.Tap("EAAnimalEnchantPopup.onClickEnchantButton");
			seen.Add(rabbit.enchant);
		}
		Assert.Equal(new[] { 24, 26 }, seen.OrderBy(x => x));

		rabbit.enchant = 0;
		EAUser.Instance.UseGold((int)EAUser.Instance.gold - 25);
		TestGame.Tap("EAAnimalEnchantPopup.onClickAutoEnchant");
		EnginePlayer.Advance(3f);
		Assert.Equal(1, rabbit.enchant);
		Assert.Equal(15, EAUser.Instance.gold);
		Assert.False(popup.m_stopAutoEnchantObject.activeSelf);

		// a table row updated with new data reads the new chances
		EAEnchantProbabilityTable.GetData(1).Update(new JSONObject("{\"ID\": 1, \"Price\": 1, \"StatusIncrement\": 1, \"Status\": 1, \"EnchantProbability_1\": 0.5}"));
		rabbit.enchant = 0;
		popup.Refresh();
		Assert.Equal("Success 50.0%", info.m_enchantProbabilityLabel.text);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void ClassUpNeedsTheGemsThenReplacesTheAnimalAsRepresentative()
	{
		TestGame.Lobby(true);
		EAAnimal rabbit = TestGame.NewAnimal(1, 30);
		Enchant(rabbit);
		TestGame.Tap("EAAnimalEnchantPopup.onClickAdvancementButton");
		Assert.False(TestGame.Find<EAAnimalAdvancementPopup>().m_advanButton.Button.enabled);
		TestGame.Tap("EAAnimalAdvancementPopup.OnClickOK");
		EnginePlayer.Advance(2f);
		Assert.Same(rabbit, EAUser.Instance.GetAnimal(rabbit.Key));

		EAUser.Instance.AddItem(1, 5);
		TestGame.Tap("EAAnimalEnchantPopup.onClickAdvancementButton");
		TestGame.Tap("EAAnimalAdvancementPopup.OnClickOK");
		EnginePlayer.Advance(2f);
		Assert.Null(EAUser.Instance.GetAnimal(rabbit.Key));
		Assert.Equal(25, EAUser.Instance.RepresentativeAnimal.Data.id);
		Assert.Equal(0, EAUser.Instance.GetItemCount(1));
		Assert.Equal("Deer", TestGame.Find<EAAnimalEnchantPopup>().m_animalInfoUI.m_nameLabel.text);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void FusionMakesOneAnimalOfTheNextGradeFromTwoMaxAnimals()
	{
		TestGame.Lobby(true);
		EAAnimal a = TestGame.NewAnimal(1, 30), b = TestGame.NewAnimal(1, 30);
		Enchant(a);
		TestGame.Tap("EAAnimalEnchantPopup.onClickFusionButton");
		EAAnimalFusionCell cell = Assert.Single(TestGame.Live<EAAnimalFusionCell>());
		Assert.Same(b, cell.Animal);
		Click(cell.onClickButton);
		EAAnimalFusionPopup fusion = TestGame.Find<EAAnimalFusionPopup>();
		fusion.SelectCell(null);
		Assert.Null(fusion.SelectAnimal);
		Click(cell.onClickButton);
		TestGame.Tap("EAAnimalFusionPopup.onClickFusionButton");
		EnginePlayer.Advance(2f);
		Assert.Null(EAUser.Instance.GetAnimal(a.Key));
		Assert.Null(EAUser.Instance.GetAnimal(b.Key));
		Assert.Equal(2, EAUser.Instance.RepresentativeAnimal.Data.Grade);
		Assert.Equal(2, EAUser.Instance.Animals.SelectMany(p => p.Value).Count());
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void TeamModeKeepsADeckAnimalMarkedOnceAndAnUnpickedOneCanBePickedAgain()
	{
		TestGame.Lobby(true);
		EAAnimal rabbit = EAUser.Instance.Animals[1][0];
		EAUser.Instance.InsertWeekRaidDeck(0, rabbit);
		PopupUI.ShowPopup(PopupType.EAAnimalInventoryPopup, new EAAnimalInventoryPopupData(EAAnimalInventoryPopupData.ViewMode.Team));
		EnginePlayer.Advance(1f);
		EAAnimalInventoryPopup popup = TestGame.Find<EAAnimalInventoryPopup>();
		Click(popup.Refresh);
		Click(popup.Refresh);
		Assert.Single((List<EAAnimalInventoryCell>)typeof(EAAnimalInventoryPopup).GetField("m_sellSelectCells", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup));
		Click(popup.m_selectBossDeckUI.m_cells[0].onClick);
		Assert.Null(EAUser.Instance.WeekRaidDeck[0]);
		Click(Inventory()[0].onClickButton);
		Assert.Same(rabbit, EAUser.Instance.WeekRaidDeck[0]);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void ReleaseGrantsOneItemOfTheGradeAndTheAdDoublesIt()
	{
		TestGame.Lobby(true);
		EAAnimal rabbit = TestGame.NewAnimal(1, 30);
		int[] ids = EAParceOutTable.GetDataWithGrade(1).ItemIds;
		int[] before = ids.Select(EAUser.Instance.GetItemCount).ToArray();
		Enchant(rabbit);
		TestGame.Tap("EAAnimalEnchantPopup.onClickParceOutButton");
		TestGame.Tap("EAAnimalParceOutPopup.OnClickOK");
		Assert.Null(EAUser.Instance.GetAnimal(rabbit.Key));
		int[] gained = ids.Select((id, i) => EAUser.Instance.GetItemCount(id) - before[i]).ToArray();
		Assert.Equal(1, gained.Sum());
		EAItemData item = EAItemTable.GetData(ids[Array.IndexOf(gained, 1)]);
		Assert.Equal("You got " + item.name + "!", TestGame.Find<EAParceOutRewardPopup>().m_itemNameLabel.text);
		TestGame.Tap("EAParceOutRewardPopup.onClickShowAD");
		Assert.Equal(before[Array.IndexOf(gained, 1)] + 2, EAUser.Instance.GetItemCount(item.id));
		TestGame.Tap("EAParceOutRewardPopup.OnClickOK");
		EnginePlayer.Advance(1f);
		Assert.Null(TestGame.Find<EAAnimalEnchantPopup>());
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void FruitSlotsEquipReplaceUnequipAndAddToTheStats()
	{
		TestGame.Lobby(true);
		EAAnimal rabbit = EAUser.Instance.Animals[1][0];
		FruitItem power = new FruitItem(EAFruitItemTable.GetData(2), EAFruitItemManager.Instance.UseFruitItemKey(), 1, 0, 0.1f);
		FruitItem health = new FruitItem(EAFruitItemTable.GetData(1), EAFruitItemManager.Instance.UseFruitItemKey(), 1, 0, 0.2f);
		EAFruitItemManager.Instance.AddFruitItem(power, true);
		EAFruitItemManager.Instance.AddFruitItem(health, true);
		Enchant(rabbit);
		TestGame.Tap("EAAnimalEnchantPopup.onClickEquipFruitItem");
		Click(TestGame.Live<EAEquipFruitItemCell>().First(c => c.fruitItem == power).onClickButton);
		Assert.Same(power, rabbit.GetEquipFruitItem(0));
		Assert.Equal(11f, rabbit.attack, 3);
		Click(TestGame.Live<EAEquipFruitItemCell>().First(c => c.fruitItem == health).onClickButton);
		Assert.Same(health, rabbit.GetEquipFruitItem(0));
		Assert.Null(power.EquipAnimal);
		TestGame.Tap("EAEquipFruitItemPopup.OnClickCancel");
		Assert.Equal("120.0", TestGame.Find<EAAnimalEnchantPopup>().m_animalInfoUI.m_hpLabel.text);

		TestGame.ToLobby(false);
		rabbit = EAUser.Instance.RepresentativeAnimal;
		Assert.Equal(health.Key, rabbit.GetEquipFruitItem(0).Key);
		Enchant(rabbit);
		TestGame.Tap("EAAnimalEnchantPopup.onClickEquipFruitItem");
		TestGame.Tap("AnimalEquipFruitItemCell.onClick");
		Assert.Null(rabbit.GetEquipFruitItem(0));
		Assert.Equal(100f, rabbit.hp, 3);

		// healing stops at full HP; a +50% damage fruit against birds multiplies the damage (8..10 before it)
		rabbit.ResetHP();
		rabbit.AddHP(5f);
		Assert.Equal(rabbit.hp, rabbit.CurrentHP);
		FruitItem bane = new FruitItem(EAFruitItemTable.GetData(7), EAFruitItemManager.Instance.UseFruitItemKey(), 1, 0, 0.5f);
		EAFruitItemManager.Instance.AddFruitItem(bane, true);
		rabbit.EquipFruitItem(0, bane);
		for (int i = 0; i < 10; i++)
			rabbit.GetDamage(EAAnimalData.UnitType.Bird, 0f, (critical, damage) => Assert.True(damage >= 11.9f, damage.ToString()));
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void EvolutionChainShowsEachStepWithArrowsAndLocks()
	{
		TestGame.Lobby(true);
		TestGame.Tap("EALobbyUI.onClickInventoryButton");
		EnginePlayer.Advance(1f);
		TestGame.Tap("EAAnimalInfoUI.onClickUpgrade");
		List<AdvancementCell> steps = TestGame.Live<AdvancementCell>();
		Assert.Equal(new[] { "Rabbit", "Deer", "Boar", "Bear", "Mammoth" }, steps.Select(s => s.m_nameLabel.text));
		Assert.Equal("Step 5", steps[4].m_stepLabel.text);
		Assert.Equal(new[] { true, true, true, true, false }, steps.Select(s => s.m_arrowObject.activeSelf));
		Assert.Equal(new[] { false, true, true, true, true }, steps.Select(s => s.m_animalCell.m_lockFrame.activeSelf));
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void ItemsShowCountsAndStoneCombinationUsesTheMaterials()
	{
		TestGame.Lobby(true);
		EAUser.Instance.AddItem(1, 3);
		EAUser.Instance.AddItem(9, 4);
		TestGame.Tap("EALobbyUI.onClickItemInventoryButton");
		EAItemlInventoryPopup popup = TestGame.Find<EAItemlInventoryPopup>();
		Assert.Equal("[e83a21ff]3[-][3d312dff]/999[-]", popup.m_cells[0].m_valueLabel.text);
		TestGame.Tap("EAItemlInventoryPopup.onClickShowStoneCombination");
		Click(popup.m_cells[8].onClickButton);
		Assert.Equal("[1b75bbff]4[-][3d312dff]/3[-]", popup.m_stoneCombinationUI.m_materialValueLabel.text);
		int product = EAUser.Instance.GetItemCount(10);
		TestGame.Tap("EnchantStoneCombinationUI.onClickCombination");
		Assert.Equal(1, EAUser.Instance.GetItemCount(9));
		Assert.Equal(product + 1, EAUser.Instance.GetItemCount(10));
		Assert.NotNull(TestGame.Find<EAParceOutRewardPopup>());
		TestGame.Tap("EAParceOutRewardPopup.onClickEmpty");
		TestGame.Tap("EnchantStoneCombinationUI.onClickCombination");
		Assert.Equal(1, EAUser.Instance.GetItemCount(9));
		Assert.Null(TestGame.Find<EAParceOutRewardPopup>());
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void TiersListRangesAndRewardsAndTheLobbyShowsTheTierScoreAndRecord()
	{
		TestGame.Lobby(true);
		TierUI tier = TestGame.Find<TierUI>();
		Assert.Equal(EATierTable.GetData(1).IconFileName, tier.m_iconSprite.spriteName);
		EARankManager.Instance.Win(EATierTable.GetData(2));
		EALobbyUI.Instance.Refresh();
		Assert.Equal("20", tier.m_scoreLabel.text);
		Assert.Equal("RECORD  W [00ff06]1[-] L [ff0000]0[-]", tier.m_recordLabel.text);
		Assert.Equal(EATierTable.GetDataWithScore(20).IconFileName, tier.m_iconSprite.spriteName);

		TestGame.Tap("EALobbyUI.onClickTierInfoButton");
		List<TierInfoCell> cells = TestGame.Live<TierInfoCell>();
		Assert.Equal(EATierTable.Datas.Skip(1).Select(d => d.name), cells.Select(c => c.m_nameLabel.text));
		Assert.Equal("0 ~ 99", cells[0].m_scoreLabel.text);
		Assert.Equal(EATierTable.Datas.Last().Min + "~", cells.Last().m_scoreLabel.text);
		Assert.Equal(EAItemTable.GetData(EATierTable.Datas[1].RewardItemID).name + " x" + EATierTable.Datas[1].RewardItemValue, cells[0].m_enchantStoneLabel.text);
		Assert.False(cells.Last().m_lineObject.activeSelf);
		Assert.Empty(EnginePlayer.Errors);
	}
}
