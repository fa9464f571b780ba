// The jobs that go through the server stand-in (nickname, mail, server time, the server stopped) and through the
// plug-in stand-ins (cloud backup, leaderboard, rewarded ads, an unpaid purchase), played through the game's code.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	// Popups close with a 1 s tween, then run their OK action.
	static void Confirm()
	{
		TestGame.Tap("CommonConfirmPopup.OnClickOK");
		EnginePlayer.Advance(1f);
	}

	static string Alert() { return TestGame.Find<CommonAlertPopup>() ? TestGame.Find<CommonAlertPopup>().m_descLabel.text : null; }

	// The title asks for the mail list on a process's first start only; these tests share one process.
	static void LoadMail()
	{
		EAMessageManager.Instance.LoadDatas();
		EnginePlayer.Advance(1f);
	}

	[Fact]
	public void NicknameIsStoredTakenOneAlertsOneLetterIsNeverSent()
	{
		string taken = TestGame.Unique("Ann");
		TestGame.ToLobby();
		TestGame.ConfirmNickname(taken);
		Assert.Equal(taken, EAUser.Instance.Nickname);
		Assert.Equal(taken, EALobbyUI.Instance.m_nicknameLabel.text);
		Assert.Equal(10, EAUser.Instance.godStone);
		EnginePlayer.Advance(1f);
		Assert.False(TestGame.Find<EANicknamePopup>());

		TestGame.ToLobby();
		TestGame.ConfirmNickname("Z");
		Assert.Null(Alert());
		Assert.Equal("", EAUser.Instance.Nickname);
		TestGame.ConfirmNickname(taken);
		Assert.Equal(LangPack.Get("EqualsNickname"), Alert());
		Assert.Equal("", EAUser.Instance.Nickname);
		Assert.True(TestGame.Find<EANicknamePopup>());
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void MailListsOnTitleBadgesTheLobbyAndEachRewardIsGrantedAndRemoved()
	{
		TestGame.NewGame();
		LoadMail();
		TestGame.Tap("EATitle.onClickButton");
		Assert.Equal(5, EAMessageManager.Instance.messages.Count);
		Assert.True(EALobbyUI.Instance.m_messageBadge.activeSelf);
		TestGame.Tap("EALobbyUI.onClickMessage");
		Assert.Equal(5, TestGame.Find<EAMessagePopup>().GetComponentsInChildren<EAMessageCell>().Length);

		long gold = EAUser.Instance.gold;
		int stones = EAUser.Instance.GetItemCount(8), gems = EAUser.Instance.GetItemCount(1);
		int animals = EAUser.Instance.Animals.Values.Sum(l => l.Count);
		for (int i = 0; i < 5; i++) TestGame.Tap("EAMessageCell.onClickReward");
		Assert.Equal(gold + 1000, EAUser.Instance.gold);
		Assert.Equal(stones + 3, EAUser.Instance.GetItemCount(8));
		Assert.Equal(gems + 2, EAUser.Instance.GetItemCount(1));
		Assert.Equal(animals + 1, EAUser.Instance.Animals.Values.Sum(l => l.Count));
		Assert.Equal(10, EAUser.Instance.godStone);
		Assert.Empty(EAMessageManager.Instance.messages);
		Assert.False(EALobbyUI.Instance.m_messageBadge.activeSelf);
		Assert.DoesNotContain("EAMessageCell.onClickReward", TestGame.Screen);
		Assert.False(TestGame.Find<CommonIndicatorPopup>());
	}

	[Fact]
	public void ServerTimeIsTheStandInsDateHeader()
	{
		TestGame.ShiftServerClock(48);
		try
		{
			TestGame.NewGame();
			DateTime served = EAWWW.instance.GetServerTime().ToUniversalTime();
			Assert.InRange((served - DateTime.UtcNow.AddHours(48)).TotalSeconds, -60, 60);
		}
		finally { TestGame.ShiftServerClock(-48); }
	}

	[Fact]
	public void WithTheServerStoppedTheJobsShowServerError()
	{
		TestGame.ToLobby();
		LoadMail();
		TestGame.Tap("EALobbyUI.onClickMessage");
		long gold = EAUser.Instance.gold;
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		closed.Stop();
		WebProxy proxy = (WebProxy)HttpClient.DefaultProxy;
		Uri server = proxy.Address;
		proxy.Address = new Uri("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
		try
		{
			TestGame.Tap("EAMessageCell.onClickReward");
			Assert.Equal("Server Error", Alert());
			Assert.Equal(5, EAMessageManager.Instance.messages.Count);
			Assert.Equal(gold, EAUser.Instance.gold);
			TestGame.Tap("CommonAlertPopup.OnClickOK");
			Assert.True(TestGame.Find<CommonIndicatorPopup>());

			TestGame.ConfirmNickname(TestGame.Unique("Off"));
			Assert.Equal("Server Error", Alert());
			Assert.Equal("", EAUser.Instance.Nickname);
			TestGame.Tap("CommonAlertPopup.OnClickOK");

			LoadMail();
			Assert.Equal("Server Error", Alert());
			Assert.Equal(5, EAMessageManager.Instance.messages.Count);
		}
		finally { proxy.Address = server; }
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void BackupThenResetThenLoadRestoresTheProfile()
	{
		TestGame.ToLobby();
		CloudManager.Instance.init(); // as the title does on a process's first start
		TestGame.ConfirmNickname(TestGame.Unique("Bak"));
		EAUser.Instance.AddGold(1234);
		TestGame.Tap("EALobbyUI.onClickSettingButton");
		TestGame.Tap("EASettingPopup.onClickBackDataButton");
		Confirm();
		Assert.Equal(LangPack.Get("DataBackup_Success"), TestGame.Find<CommonConfirmPopup>().m_titleLabel.text);
		Confirm();

		TestGame.Tap("EASettingPopup.onClickReset");
		Confirm();
		Assert.Equal("TitleScene", EnginePlayer.SceneName);
		TestGame.Tap("EATitle.onClickLoadDataButton");
		Confirm();
		Assert.Equal(LangPack.Get("DataLoad_Success"), TestGame.Find<CommonConfirmPopup>().m_titleLabel.text);
		Confirm();
		TestGame.Tap("EATitle.onClickButton");
		Assert.Equal(6234, EAUser.Instance.gold);
		Assert.Contains("m_goldLabel: \"6,234\"", TestGame.Screen);
		Assert.Empty(EnginePlayer.Errors);
	}

	// A new player taps load-data on the title and cancels the sign-in.
	static void CancelLoadData()
	{
		TestGame.NewGame();
		CloudManager.Instance.init();
		UM_GameServiceManager.TestSignInFails = true;
		try { TestGame.Tap("EATitle.onClickLoadDataButton"); Confirm(); }
		finally { UM_GameServiceManager.TestSignInFails = false; }
	}

	[Fact]
	public void LoadDataAfterACancelledSignInLoadsOnceAndNotFromTheLobby()
	{
		CancelLoadData();
		TestGame.Tap("EATitle.onClickLoadDataButton");
		Confirm();
		Assert.Single(TestGame.Live<CommonConfirmPopup>());

		CancelLoadData();
		TestGame.Tap("EATitle.onClickButton");
		TestGame.Tap("EALobbyUI.onClickRankingButton");
		Assert.True(UM_GameServiceManager.Instance.IsConnected);
		Assert.Empty(TestGame.Live<CommonConfirmPopup>());
	}

	[Fact]
	public void RankingConnectsThenShowsTheLeaderboardOnceAfterACancelledSignIn()
	{
		TestGame.ToLobby();
		UM_GameServiceManager.TestSignInFails = true;
		try { TestGame.Tap("EALobbyUI.onClickRankingButton"); }
		finally { UM_GameServiceManager.TestSignInFails = false; }
		Assert.False(UM_GameServiceManager.Instance.IsConnected);
		string printed = TestGame.Printed(() => TestGame.Tap("EALobbyUI.onClickRankingButton"));
		Assert.True(UM_GameServiceManager.Instance.IsConnected);
		Assert.Single(printed.Split('\n'), l => l.Contains("[Leaderboard leaderboard_ranking]"));

		// The same from the settings popup.
		TestGame.ToLobby();
		TestGame.Tap("EALobbyUI.onClickSettingButton");
		UM_GameServiceManager.TestSignInFails = true;
		try { TestGame.Tap("EASettingPopup.onClickShowLeaderBoardButton"); }
		finally { UM_GameServiceManager.TestSignInFails = false; }
		printed = TestGame.Printed(() => TestGame.Tap("EASettingPopup.onClickShowLeaderBoardButton"));
		Assert.Single(printed.Split('\n'), l => l.Contains("[Leaderboard Leaderboard_OperatingPeriod]"));
	}

	// Times are saved in one form whatever the device's culture; one saved in the device's culture by older versions still loads.
	[Fact]
	public void SavedTimesLoadAfterTheDeviceCultureChanges()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
			TestGame.Lobby(true);
			TestGame.Tap("EALobbyUI.onClickEnchantStoneAD");
			TestGame.Tap("GiftBoxButton");
			TestGame.Tap("TouchScreen");
			WeekRaidTicketManager.Instance.AddWeekRaidTicket(0);
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			TestGame.ToLobby(false);
			Assert.Null(TestGame.Find<AttendancePopup>());
			Assert.DoesNotContain("GiftBoxButton", TestGame.Screen);
			int stones = EAUser.Instance.GetItemCount(10);
			TestGame.Tap("EALobbyUI.onClickEnchantStoneAD");
			Assert.Equal(stones, EAUser.Instance.GetItemCount(10));

			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			EAFruitItemManager.Instance.AddFruitItem(new FruitItem(EAFruitItemTable.GetData(2), EAFruitItemManager.Instance.UseFruitItemKey(), 1, 0, 0.035f), true);
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			TestGame.ToLobby(false);
			Assert.Equal(0.035f, EAFruitItemManager.Instance.GetFruitItemList()[0].Value);

			CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
			PlayerPrefs.SetString(AttendanceManager.SAVE_ATTENDANCE_DATE_KEY, AttendanceManager.Instance.LastAttendanceDate.ToString());
			TestGame.ToLobby(false);
			Assert.Null(TestGame.Find<AttendancePopup>());
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void StoneAdsGrantOnceThenCountDownOneAndThreeHours()
	{
		TestGame.ToLobby();
		int stones30 = EAUser.Instance.GetItemCount(10), stones40 = EAUser.Instance.GetItemCount(11);
		TestGame.Tap("EALobbyUI.onClickEnchantStoneAD");
		Assert.Equal(stones30 + 1, EAUser.Instance.GetItemCount(10));
		Assert.True(TestGame.Find<EAParceOutRewardPopup>());
		Assert.StartsWith("59 : 5", EALobbyUI.Instance.m_enchantStoneAdTimerUI.m_timerLabel.text);
		TestGame.Tap("EALobbyUI.onClickEnchantStoneAD");
		Assert.Equal(stones30 + 1, EAUser.Instance.GetItemCount(10));

		TestGame.Tap("EALobbyUI.onClickEnchantStone40AD");
		Assert.Equal(stones40 + 1, EAUser.Instance.GetItemCount(11));
		Assert.StartsWith("02:59:5", EALobbyUI.Instance.m_enchantStoneAd40TimerUI.m_timerLabel.text);
	}

	[Fact]
	public void PurchaseForMoneyIsRefusedUnpaidAndByTheReceiptCheck()
	{
		TestGame.ToLobby();
		TestGame.Tap("EALobbyUI.onClickShopButton");
		TestGame.Tap("EAShopCell.onClickBuyButton [GodStone10]");
		Assert.Equal("USD 0.99", TestGame.Find<EAProductConfirmPopup>().m_priceLabel.text);
		long godStones = EAUser.Instance.godStone;
		TestGame.Tap("EAProductConfirmPopup.onClickBuyButton");
		Assert.Equal(godStones, EAUser.Instance.godStone);
		Assert.Null(Alert());

		UM_InAppPurchaseManagerClient.TestPaid = true;
		try { TestGame.Tap("EAProductConfirmPopup.onClickBuyButton"); }
		finally { UM_InAppPurchaseManagerClient.TestPaid = false; }
		Assert.Equal("Server Error", Alert());
		Assert.Equal(godStones, EAUser.Instance.godStone);
	}
}
