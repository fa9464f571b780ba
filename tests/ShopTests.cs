// Fruit items, gift boxes, achievements and the shop, played through the game's own handlers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static PopupType Top { get { return PopupUI.popupStack.Last().popupType; } }
	static int FruitCount { get { return EAFruitItemManager.Instance.GetFruitItemList().Count; } }

	static FruitItem AddFruit(int row, int grade, int enchant = 0)
	{
		FruitItem f = new FruitItem(EAFruitItemTable.Datas[row], EAFruitItemManager.Instance.UseFruitItemKey(), grade);
		f.enchant = enchant;
		EAFruitItemManager.Instance.AddFruitItem(f, true);
		return f;
	}

	[Fact]
	public void FruitInventorySortsSelectsUnequipsAndBulkSells()
	{
		TestGame.Lobby();
		FruitItem low = AddFruit(0, 1), top = AddFruit(1, 3), mid = AddFruit(0, 2);
		EAUser.Instance.Animals.Values.First()[0].EquipFruitItem(0, top);
		TestGame.Tap("EALobbyUI.onClickFruitItemInventory");
		EAFruitItemInventoryCell[] cells = TestGame.Find<EAFruitItemInventoryRowCell>().m_cells;
		Assert.Equal(new[] { top, mid, low }, cells.Take(3).Select(c => c.fruitItem));
		Assert.Equal(top.Data.name, TestGame.Find<EAFruitItemInfoUI>().m_nameLabel.text);
		TestGame.Tap("EAFruitItemInventoryPopup.onClickUnequip");
		Assert.Null(top.EquipAnimal);

		long gold = EAUser.Instance.gold;
		TestGame.Tap("EAFruitItemInventoryPopup.onClickTotalSell");
		TestGame.Tap("EAFruitItemInventoryCell.onClickButton [Cell2]");
		TestGame.Tap("EAFruitItemInventoryCell.onClickButton [Cell3]");
		Assert.Equal((mid.Price + low.Price).ToString(), TestGame.Find<EAFruitItemInventoryTotalSellUI>().m_valueLabelRolling.m_label.text);
		TestGame.Tap("EAFruitItemInventoryTotalSellUI.onClickSell");
		TestGame.Tap("EAAnimalSellPopup.OnClickOK");
		Assert.Equal(gold + mid.Price + low.Price, EAUser.Instance.gold);
		Assert.Equal(new[] { top }, EAFruitItemManager.Instance.GetFruitItemList());
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void FruitEnchantWithAndWithoutStoneAutoAndSell()
	{
		TestGame.Lobby();
		FruitItem fruit = AddFruit(2, 1);
		EAUser.Instance.AddGold(1000000);
		EAUser.Instance.AddItem(12, 100);
		TestGame.Tap("EALobbyUI.onClickFruitItemInventory");
		TestGame.Tap("EAFruitItemInventoryPopup.onClickDetailInfoButton");
		Assert.Equal(PopupType.EAFruitItemEnchantPopup, Top);
		long gold = EAUser.Instance.gold;
		TestGame.Tap("EAFruitItemEnchantPopup.onClickEnchantButton");
		Assert.Equal(gold - fruit.Data.EnchantPrices[0], EAUser.Instance.gold);
		Assert.Equal(100, EAUser.Instance.GetItemCount(12));
		var ach = EAUser.Instance.achievements;
		Assert.Equal(1, ach[EAAchievementData.AchievementType.EnchantSuccess].value + ach[EAAchievementData.AchievementType.EnchantFail].value);

		TestGame.Tap("StoneCell.onClickButton [Stone5]");
		TestGame.Tap("EAFruitItemEnchantPopup.onClickAutoEnchant");
		EnginePlayer.Advance(300f);
		Assert.True(fruit.isMaxEnchant);
		Assert.True(EAUser.Instance.GetItemCount(12) < 100);

		gold = EAUser.Instance.gold;
		TestGame.Tap("EAFruitItemEnchantPopup.onClickSellButton");
		TestGame.Tap("EAAnimalSellPopup.OnClickOK");
		Assert.Equal(gold + fruit.Price, EAUser.Instance.gold);
		Assert.Equal(0, FruitCount);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void FruitAdvancementAndFusionAtMaxEnchant()
	{
		TestGame.Lobby();
		FruitItem fruit = AddFruit(0, 1, 30);
		EAUser.Instance.AddItem(fruit.AdvancementID, fruit.AdvancementValue);
		int have = EAUser.Instance.GetItemCount(fruit.AdvancementID);
		TestGame.Tap("EALobbyUI.onClickFruitItemInventory");
		TestGame.Tap("EAFruitItemInventoryPopup.onClickDetailInfoButton");
		TestGame.Tap("EAFruitItemEnchantPopup.onClickAdvancementButton");
		TestGame.Tap("EAAnimalAdvancementPopup.OnClickOK");
		FruitItem advanced = EAFruitItemManager.Instance.GetFruitItemList().Single();
		Assert.Equal((2, 0), (advanced.Grade, advanced.enchant));
		Assert.Equal(have - fruit.AdvancementValue, EAUser.Instance.GetItemCount(fruit.AdvancementID));
		TestGame.Tap("EAFruitItemEnchantPopup.OnClickOK");
		TestGame.Tap("EAFruitItemInventoryPopup.OnClickOK");

		FruitItem a = AddFruit(3, 4, 30), b = AddFruit(4, 4, 30);
		AddFruit(5, 3, 30);
		TestGame.Tap("EALobbyUI.onClickFruitItemInventory");
		TestGame.Tap("EAFruitItemInventoryPopup.onClickDetailInfoButton");
		TestGame.Tap("EAFruitItemEnchantPopup.onClickFusionButton");
		EAFruitItemFusionCell[] cells = TestGame.Find<EAFruitItemFusionRowCell>().m_cells;
		Assert.Equal(new[] { b }, cells.Where(c => c.gameObject.activeSelf).Select(c => c.fruitItem));
		TestGame.Tap("EAFruitItemFusionCell.onClickButton");
		TestGame.Tap("EAFruitItemFusionPopup.onClickFusionButton");
		EnginePlayer.Advance(2f);
		Assert.DoesNotContain(a, EAFruitItemManager.Instance.GetFruitItemList());
		Assert.DoesNotContain(b, EAFruitItemManager.Instance.GetFruitItemList());
		Assert.Single(EAFruitItemManager.Instance.GetFruitItemList(), f => f.Grade == 5);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void FruitGachaNeedsTenGodStonesAndKeepsThreeFruits()
	{
		TestGame.Lobby();
		TestGame.Tap("EALobbyUI.onClickFruitGachaBox");
		Assert.Equal(PopupType.CommonConfirmPopup, Top);
		TestGame.Tap("CommonConfirmPopup.OnClickOK");
		Assert.Equal(PopupType.EAShopPopup, Top);
		TestGame.Tap("EAShopPopup.OnClickOK");

		EAUser.Instance.AddGodStone(10);
		TestGame.Tap("EALobbyUI.onClickFruitGachaBox");
		Assert.Equal(0, EAUser.Instance.godStone);
		for (int i = 0; i < 3; i++) TestGame.Tap("TouchScreen");
		EnginePlayer.Advance(3f);
		Assert.Equal(3, FruitCount);
		// each value is rolled within its grade's range, so they are not all at the minimum
		List<FruitItem> fruits = EAFruitItemManager.Instance.GetFruitItemList();
		Assert.All(fruits, f => Assert.InRange(f.Value, f.Data.MinValue[f.Grade - 1], f.Data.MaxValue[f.Grade - 1]));
		Assert.Contains(fruits, f => f.Value > f.Data.MinValue[f.Grade - 1]);
		Assert.All(TestGame.Find<EAGiftBoxPopup>().m_giftCards, c => Assert.Contains(c.m_fruitItemCell.fruitItem, EAFruitItemManager.Instance.GetFruitItemList()));
		Assert.False(TestGame.Find<EAGiftBoxPopup>().m_adButtonObject.activeSelf);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void GiftBoxGivesThreeCardsOnceEveryThreeHoursAndAdDoubles()
	{
		TestGame.Lobby();
		long gold = EAUser.Instance.gold;
		TestGame.Tap("GiftBoxButton");
		for (int i = 0; i < 3; i++) TestGame.Tap("TouchScreen");
		EnginePlayer.Advance(3f);
		long won = EAUser.Instance.gold - gold;
		Assert.True(won >= 100);
		Assert.Equal(3, TestGame.Find<EAGiftBoxPopup>().m_giftCards.Count(c => c.gameObject.activeSelf));
		TestGame.Tap("EAGiftBoxPopup.onClickAd");
		Assert.Equal(gold + 2 * won, EAUser.Instance.gold);
		TestGame.Tap("EAGiftBoxPopup.onClickGetReward");

		UILabel timer = TestGame.Find<EAGiftBoxUI>().m_timer.m_timerLabel;
		Assert.StartsWith("02:59:", timer.text);
		Assert.DoesNotContain("GiftBoxButton", TestGame.Screen);
		TestGame.Tap("EAGiftBoxUI.onClickGiftBox");
		TestGame.Tap("TouchScreen");
		Assert.Equal(gold + 2 * won, EAUser.Instance.gold);
		TestGame.Tap("EAGiftBoxPopup.OnClickOK");

		TestGame.ShiftServerClock(3);
		try
		{
			EnginePlayer.Advance(310f);
			Assert.Equal("FREE", timer.text);
			Assert.Contains("GiftBoxButton", TestGame.Screen);
		}
		finally { TestGame.ShiftServerClock(-3); }
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void AchievementProgressRewardBadgeAndReviewOnce()
	{
		TestGame.Lobby();
		PlayerPrefs.DeleteKey(EAUser.SAVE_SHOW_REVIEW_POPUP_KEY);
		EAAchievement ads = EAUser.Instance.achievements[EAAchievementData.AchievementType.ShowAd];
		TestGame.Tap("EALobbyUI.onClickShopButton");
		TestGame.Tap("EAShopCell.onClickBuyButton [FreeGold]");
		Assert.Equal((1, EAAchievement.Status.Complete), (ads.value, ads.status));
		Assert.Contains(PopupUI.popupStack, p => p.popupType == PopupType.ReviewPopup);
		GameObject badge = EALobbyUI.Instance.m_achievementBadge;
		Assert.True(badge.activeSelf);
		PopupUI.HideAllPopup();

		long stones = EAUser.Instance.godStone;
		TestGame.Tap("EALobbyUI.onClickAchievement");
		List<EAAchievementCell> cells = TestGame.Live<EAAchievementCell>();
		cells.Single(c => c.m_nameLabel.text == ads.Data.name).onClickReward();
		Assert.Equal(stones + 5, EAUser.Instance.godStone);
		Assert.Equal((1, EAAchievement.Status.Progress), (ads.level, ads.status));
		cells.Single(c => c.m_nameLabel.text == "Common Collector").onClickReward();
		Assert.False(badge.activeSelf);

		EAUser.Instance.addAchievementValue(EAAchievementData.AchievementType.ShowAd, 9);
		Assert.Equal(EAAchievement.Status.Complete, ads.status);
		Assert.True(badge.activeSelf);
		Assert.DoesNotContain(PopupUI.popupStack, p => p.popupType == PopupType.ReviewPopup);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void ShopListsRowsInfoAdCellsAndBossTicket()
	{
		TestGame.Lobby();
		TestGame.Tap("EALobbyUI.onClickShopButton");
		EAShopCell[] cells = TestGame.Find<EAShopPopup>().m_cells;
		Assert.Equal(EAShopTable.Datas.Select(d => d.name).Where((n, i) => i != 5), cells.Select(c => c.m_nameLabel.text).Where((n, i) => i != 5));
		Assert.Equal("Free 100 Gold", cells[5].m_nameLabel.text);
		for (int i = 0; i < 5; i++) Assert.Contains(EAShopTable.Datas[i].priceUsd.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), cells[i].m_priceLabel.text);

		TestGame.Tap("EAShopCell.onClickInfoButton [StonePack]");
		Assert.Equal(new[] { "Stone +10% x10", "Stone +20% x5" }, TestGame.Find<EAProductInfoPopup>().m_cells.Where(c => c.gameObject.activeSelf).Select(c => c.Label.text));
		TestGame.Tap("EAProductInfoPopup.OnClickOK");
		TestGame.Tap("EAShopCell.onClickInfoButton [GodStone130]");
		Assert.Equal(PopupType.ShopGodStoneInfoPopup, Top);
		TestGame.Tap("PopupUI.OnClickOK");

		long gold = EAUser.Instance.gold;
		int stones = EAUser.Instance.GetItemCount(8);
		TestGame.Tap("EAShopCell.onClickBuyButton [FreeGold]");
		Assert.Equal(gold + 100, EAUser.Instance.gold);
		Assert.Equal("btn_lock", cells[5].m_button.Sprite.spriteName);
		Assert.False(cells[5].m_button.Button.enabled);
		Assert.StartsWith("00:09:", cells[5].m_timerUI.m_timerLabel.text);
		TestGame.Tap("CommonAlertPopup.OnClickOK");
		TestGame.Tap("EAShopCell.onClickBuyButton [FreeStones]");
		Assert.Equal(stones + 2, EAUser.Instance.GetItemCount(8));
		Assert.Equal(PopupType.EAParceOutRewardPopup, Top);
		PopupUI.HideAllPopup();

		TestGame.Tap("EALobbyUI.onClickShopButton");
		Assert.False(TestGame.Find<EAShopPopup>().m_cells[5].m_button.Button.enabled);
		TestGame.Tap("EAShopCell.onClickBuyButton [BossTicket]");
		Assert.Equal(PopupType.CommonAlertPopup, Top);
		TestGame.Tap("CommonAlertPopup.OnClickOK");
		EAUser.Instance.AddGodStone(5);
		int tickets = WeekRaidTicketManager.Instance.WeekRaidTicket;
		TestGame.Tap("EAShopCell.onClickBuyButton [BossTicket]");
		Assert.Equal(0, EAUser.Instance.godStone);
		Assert.Equal(PopupType.BuyBossTicketPopup, Top);
		TestGame.Tap("PopupUI.OnClickOK");
		Assert.Equal(tickets + 1, WeekRaidTicketManager.Instance.WeekRaidTicket);
		Assert.Empty(EnginePlayer.Errors);
	}
}
