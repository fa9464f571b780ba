// Lobby jobs played through the handlers: the tutorial, daily attendance across server days, settings toggles and
// language, reset, coupons, links and help, the SNS share reward and the test buttons.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests
{
	static int Item(int id) { return EAUser.Instance.GetItemCount(id); }

	[Fact]
	public void TutorialRunsStepByStepResumesAtTheSavedStepAndEnds()
	{
		TestGame.Lobby();
		TestGame.ConfirmNickname(TestGame.Unique("lobby"));
		Assert.Equal(LangPack.Get("Tutorial_1"), TestGame.Find<EATutorialMessagePopup>().m_label.text);
		TestGame.Tap("EATutorialMessagePopup.OnClickOK");
		Assert.Equal(2, EAUser.Instance.selectTutorialData.id);
		Assert.NotNull(TestGame.Find<TutorialPositionPopup>());
		TestGame.Tap("EALobbyUI.onClickInventoryButton");
		TestGame.Tap("EAAnimalInventoryPopup.onClickRepresentativeAnimalButton");
		Assert.Equal(4, EAUser.Instance.selectTutorialData.id);
		TestGame.Tap("EAAnimalInventoryPopup.OnClickCancel");
		TestGame.Tap("EATutorialMessagePopup.OnClickOK");
		Assert.False(PlayerPrefs.HasKey(EAUser.SAVE_SELECTTUTORIAL_KEY));
		TestGame.Tap("EATutorialMessagePopup.OnClickOK");
		Assert.Equal(7, PlayerPrefs.GetInt(EAUser.SAVE_SELECTTUTORIAL_KEY));

		TestGame.ToLobby(false);
		Assert.Equal(7, EAUser.Instance.selectTutorialData.id);
		Assert.NotNull(TestGame.Find<TutorialPositionPopup>());
		TestGame.Tap("TutorialPositionPopup.onClick");
		Assert.Equal(8, EAUser.Instance.selectTutorialData.id);
		TestGame.Tap("TutorialPositionPopup.onClick");
		Assert.Equal(LangPack.Get("Tutorial_9"), TestGame.Find<EATutorialMessagePopup>().m_label.text);
		TestGame.Tap("EATutorialMessagePopup.OnClickOK");
		Assert.Null(EAUser.Instance.selectTutorialData);
		Assert.Equal(-10, PlayerPrefs.GetInt(EAUser.SAVE_SELECTTUTORIAL_KEY));

		TestGame.ToLobby(false);
		Assert.Null(EAUser.Instance.selectTutorialData);
		Assert.Null(TestGame.Find<TutorialPositionPopup>());
		Assert.Null(TestGame.Find<EATutorialMessagePopup>());
		Assert.Empty(EnginePlayer.Errors);
	}

	// Day 30 is stored as count 0; the lobby still finds that day's reward, and the popup shows every day done.
	[Fact]
	public void AttendanceGrantsEachServerDayOnceThroughDay30ThenStartsOver()
	{
		long gold = 5000, stones = 0;
		int items = 0, shifted = 0;
		try
		{
			for (int day = 1; day <= 31; day++)
			{
				AttendanceData reward = AttendanceTable.GetData((day - 1) % 30 + 1);
				if (day > 1)
				{
					gold = EAUser.Instance.gold; stones = EAUser.Instance.godStone; items = Item(reward.RewardID);
					TestGame.ShiftServerClock(24);
					shifted += 24;
				}
				TestGame.ToLobby(day == 1);
				Assert.Empty(EnginePlayer.Errors);
				Assert.Equal(gold + (reward.rewardType == RewardType.Gold ? reward.RewardValue : 0), EAUser.Instance.gold);
				Assert.Equal(stones + (reward.rewardType == RewardType.GodStone ? reward.RewardValue : 0), EAUser.Instance.godStone);
				if (reward.rewardType == RewardType.Item) Assert.Equal(items + reward.RewardValue, Item(reward.RewardID));
				AttendancePopup popup = TestGame.Find<AttendancePopup>();
				Assert.Equal(30, popup.m_cells.Length);
				Assert.Equal(day == 31 ? 1 : day, popup.m_cells.Count(c => c.m_spineObject.activeSelf));

				if (day == 2 || day == 30)
				{
					gold = EAUser.Instance.gold; stones = EAUser.Instance.godStone;
					TestGame.ToLobby(false);
					Assert.Null(TestGame.Find<AttendancePopup>());
					Assert.Equal(gold, EAUser.Instance.gold);
					Assert.Equal(stones, EAUser.Instance.godStone);
					TestGame.Tap("EALobbyUI.onClickAttendance");
					Assert.Equal(30, TestGame.Find<AttendancePopup>().m_cells.Length);
					Assert.Equal(day, TestGame.Find<AttendancePopup>().m_cells.Count(c => c.m_spineObject.activeSelf));
				}
			}
		}
		finally { TestGame.ShiftServerClock(-shifted); }
	}

	[Fact]
	public void SettingsTogglesKeepTheirValuesAndLanguageChangesTheTexts()
	{
		TestGame.Lobby();
		TestGame.Tap("EALobbyUI.onClickSettingButton");
		// Two plays of one clip: the first ends, then stopping the clip stops the second.
		AudioClip clip = Resources.Load<AudioClip>("effect/btn_sub");
		clip.length = 1f;
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "btn_sub");
		EnginePlayer.Advance(0.5f);
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "btn_sub");
		EnginePlayer.Advance(0.6f);
		SoundManager.instance.StopSound(SoundManager.SoundType.effect, "btn_sub");
		Assert.DoesNotContain(TestGame.Live<SoundObject>(), s => s.audioSource.clip == clip && s.audioSource.isPlaying);
		dhToggleButtons[] toggles = TestGame.Find<EASettingPopup>().m_toggleButtons;
		foreach (dhToggleButtons t in toggles.Take(3)) t.m_buttons[1].onClick();
		Assert.False(PlayerPrefsManager.IsOnMusic());
		SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_main", 1f);
		Assert.False(SoundManager.instance.bgmSource.isPlaying);
		Assert.False(PlayerPrefsManager.IsOnSFX());
		Assert.Equal(60, Application.targetFrameRate);
		toggles[2].m_buttons[0].onClick();
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal("0 wins in a row", TestGame.Find<TierUI>().m_consecutiveLabel.text);
		toggles[3].m_buttons[0].onClick();
		Assert.Equal(LangPack.LangType.KOR, LangPack.langType);
		Assert.Equal(string.Format(LangPack.Get("ConsecutiveCount"), 0), TestGame.Find<TierUI>().m_consecutiveLabel.text);
		Assert.NotEqual("0 wins in a row", TestGame.Find<TierUI>().m_consecutiveLabel.text);

		TestGame.ToLobby(false);
		Assert.Equal(30, Application.targetFrameRate);
		TestGame.Tap("EALobbyUI.onClickSettingButton");
		string[] selected = TestGame.Find<EASettingPopup>().m_toggleButtons.Select(t => string.Join(",", t.m_buttons.Select(b => b.Sprite.spriteName))).ToArray();
		Assert.Equal(new[] { "btn_gray,btn_yellow_m", "btn_gray,btn_yellow_m", "btn_yellow_m,btn_gray", "btn_yellow_m,btn_gray,btn_gray,btn_gray" }, selected);
		TestGame.Find<EASettingPopup>().m_toggleButtons[3].m_buttons[1].onClick();
		Assert.Equal("0 wins in a row", TestGame.Find<TierUI>().m_consecutiveLabel.text);

		PlayerPrefsManager.RemoveData(); // the settings read into memory, no language saved
		try
		{
			Assert.Equal(LangPack.langType == LangPack.LangType.KOR, PlayerPrefsManager.IsLangDefault());
			LangPack.ChangeLangType(LangPack.LangType.KOR);
			LangPack.ChangeLangType();
			Assert.Equal(LangPack.LangType.ENG, LangPack.langType);
		}
		finally { PlayerPrefsManager.RemovePlayerPrefsData(); }
	}

	[Fact]
	public void ResetWipesProgressAndKeepsTheLanguage()
	{
		TestGame.Lobby();
		TestGame.Tap("EALobbyUI.onClickSettingButton");
		TestGame.Find<EASettingPopup>().m_toggleButtons[3].m_buttons[2].onClick();
		TestGame.Tap("EASettingPopup.onClickAddGold");
		TestGame.Tap("EASettingPopup.onClickReset");
		Assert.Equal(LangPack.Get("ResetDataConfirmTitle"), TestGame.Find<CommonConfirmPopup>().m_titleLabel.text);
		TestGame.Tap("CommonConfirmPopup.OnClickOK");
		EnginePlayer.Advance(1f);
		Assert.Equal("TitleScene", EnginePlayer.SceneName);

		TestGame.Tap("EATitle.onClickButton");
		Assert.Equal("EALobby", EnginePlayer.SceneName);
		Assert.Equal(5000, EAUser.Instance.gold);
		Assert.Equal(0, EAUser.Instance.godStone);
		Assert.Equal("", EAUser.Instance.Nickname);
		Assert.NotNull(TestGame.Find<EANicknamePopup>());
		Assert.Equal(LangPack.LangType.JPN, LangPack.langType);
		Assert.Empty(EnginePlayer.Errors);
		LangPack.ChangeLangType(LangPack.LangType.ENG);
	}

	[Fact]
	public void CouponsGrantOnceAndTheSpecialCodeUsesItsOwnServer()
	{
		TestGame.Lobby();
		TestGame.ConfirmNickname(TestGame.Unique("lobby"));
		TestGame.Tap("EALobbyUI.onClickSettingButton");
		TestGame.Tap("EASettingPopup.onClickCoupon");
		Assert.Contains("-- Popup EACouponPopup (top)", TestGame.Screen);
		Func<string, string> submit = code =>
		{
			if (TestGame.Find<EACouponPopup>() == null) TestGame.Tap("EASettingPopup.onClickCoupon");
			TestGame.Find<EACouponPopup>().m_input.value = code;
			TestGame.Tap("EACouponPopup.onClickOK");
			CommonConfirmPopup answer = TestGame.Find<CommonConfirmPopup>();
			if (answer == null) return null;
			string text = answer.m_titleLabel.text;
			TestGame.Tap("CommonConfirmPopup.OnClickOK");
			return text;
		};
		Assert.Null(submit(""));
		Assert.Equal(LangPack.Get("CouponSuccess"), submit("GODSTONE50"));
		Assert.Null(TestGame.Find<EACouponPopup>());
		Assert.Equal(60, EAUser.Instance.godStone);
		Assert.Equal(LangPack.Get("CouponSuccess"), submit("GEM5"));
		Assert.Equal(5, Item(1));
		Assert.Equal(LangPack.Get("CouponFail"), submit("GEM5"));
		Assert.Equal(LangPack.Get("CouponFail"), submit("NOSUCHCODE"));
		Assert.Equal(5, Item(1));
		Assert.Equal(LangPack.Get("CouponSuccess"), submit("youranimalgameshuttle"));
		Assert.Equal(100, Item(9));
		Assert.Equal(LangPack.Get("CouponFail"), submit("youranimalgameshuttle"));
		Assert.Equal(100, Item(9));
	}

	[Fact]
	public void LinksOpenTheirAddressesAndHelpOpens()
	{
		TestGame.Lobby();
		TestGame.Tap("EALobbyUI.onClickSettingButton");
		string printed = TestGame.Printed(() =>
		{
			foreach (string b in new[] { "FacebookButton", "MailButton", "CafeButton", "ReviewButton", "MoreGames", "HelpButton" })
				TestGame.Tap("EASettingPopup.onClick" + b);
			TestGame.Tap("EAHelpPopup.onClickButton");
		});
		Assert.Equal(new[] { "[open url] https://www.facebook.com/sampledev/?ref=bookmarks", "[open url] mailto:support@sampledev.example",
			"[NAVER Cafe] widget opened", "[open url] https://play.google.com/store/apps/details?id=ANDROID_PACKAGE_ID",
			"[open url] http://www.sampledev.example/games.html", "[open url] mailto:support@studio.example" },
			printed.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()));
		TestGame.Tap("EAHelpPopup.OnClickOK");
		TestGame.Tap("EASettingPopup.OnClickOK");
		Assert.DoesNotContain(PopupUI.popupStack, p => p is EAHelpPopup || p is EASettingPopup);
		TestGame.Tap("EALobbyUI.onClickTipButton");
		Assert.NotNull(TestGame.Find<EAHelpPopup>());
	}

	[Fact]
	public void SnsShareRewardsOnceAndHidesItsButton()
	{
		TestGame.Lobby();
		GameObject button = EALobbyUI.Instance.m_snsObject;
		Assert.True(button.activeSelf);
		Assert.Contains("facebook.com/sharer", TestGame.Printed(() => TestGame.Tap("EALobbyUI.onClickSns")));
		Assert.False(button.activeSelf);
		Assert.Equal(10, Item(10));
		Assert.Equal("", TestGame.Printed(() => TestGame.Tap("EALobbyUI.onClickSns")));
		Assert.Equal(10, Item(10));
		TestGame.ToLobby(false);
		Assert.False(EALobbyUI.Instance.m_snsObject.activeSelf);
	}

	[Fact]
	public void TestButtonsAddWealthAnimalsItemsSetSpeedAndRunTheDuel()
	{
		TestGame.Lobby();
		TestGame.Tap("EALobbyUI.onClickSettingButton");
		EAUser.Instance.tower = 5;
		foreach (string b in new[] { "AddGold", "AppendAnimal1", "AppendAnimal2", "AppendAnimal3", "AppendAnimal4", "AppendAnimal5", "ResetTower", "Item" })
			TestGame.Tap("EASettingPopup.onClick" + b);
		Assert.Equal(15000, EAUser.Instance.gold);
		Assert.Equal(10000, EAUser.Instance.godStone);
		Assert.Equal(1, EAUser.Instance.tower);
		Assert.All(Enumerable.Range(1, 12), id => Assert.Equal(id == 8 ? 101 : 100, Item(id)));
		Assert.All(new[] { 1, 25, 59, 94, 145 }, id => Assert.Contains(EAUser.Instance.Animals[id], a => a.enchant == 30));
		TestGame.Tap("EASettingPopup.OnClickOK");

		TestGame.Tap("EALobbyUI.onClick5xButton");
		Assert.Equal(5f, Time.timeScale);
		TestGame.Tap("EALobbyUI.onClick1xButton");
		Assert.Equal(1f, Time.timeScale);
		TestGame.Tap("EALobbyUI.onClickMyUP");
		TestGame.Tap("EALobbyUI.onClickMyDown");
		TestGame.Tap("EALobbyUI.onClickEnemyUp");
		TestGame.Tap("EALobbyUI.onClickEnemyDown");
		Assert.Equal("103", EALobbyUI.Instance.m_myCountLabel.text);
		Assert.Equal("104", EALobbyUI.Instance.m_enemyCountLabel.text);
		string[] log = TestGame.Printed(() => TestGame.Tap("EALobbyUI.onClickTestButton"), true).Split('\n').Where(l => l.StartsWith("[Lion]")).ToArray();
		Assert.Equal(8, log.Length);
		Assert.All(log, l => Assert.Equal(1000, l.Split(':').Skip(1).Sum(p => int.Parse(new string(p.Trim().TakeWhile(char.IsDigit).ToArray())))));
	}
}
