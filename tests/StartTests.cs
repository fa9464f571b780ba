// The start: splash to title to lobby, played as the console player does, and the back key in a returning player's lobby.
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashFadesThenLoadsTheTitle()
	{
		TestGame.NewGame();
		EnginePlayer.Reset();
		EnginePlayer.Boot("SplashScene");
		EnginePlayer.Advance(2f);
		Assert.Equal("SplashScene", EnginePlayer.SceneName);
		Assert.NotNull(Object.FindObjectOfType<EAAdvertisements>());
		EnginePlayer.Advance(1f);
		Assert.Equal("TitleScene", EnginePlayer.SceneName);
		Assert.Contains("EATitle.onClickButton", TestGame.Screen);
	}

	[Fact]
	public void TitleLoadsANewProfileAndTheLobbyShowsIt()
	{
		TestGame.ToLobby();
		Assert.Equal(5000, EAUser.Instance.gold);
		Assert.Equal(0, EAUser.Instance.godStone);
		Assert.Single(EAUser.Instance.Animals[1]);
		string screen = TestGame.Screen;
		Assert.Contains("m_goldLabel: \"5,000\"", screen);
		Assert.Contains("m_godStoneLabel: \"0\"", screen);
		Assert.Contains("EANicknamePopup", screen);
		Assert.Empty(EnginePlayer.Errors);

		EAUser.Instance.AddGold(1234);
		TestGame.ToLobby(false);
		Assert.Contains("m_goldLabel: \"6,234\"", TestGame.Screen);
	}

	// Offline the day's attendance grants nothing, so the first session saves no gold or items.
	[Fact]
	public void NewPlayerOfflineGetsTheStarterAnimalOnlyOnce()
	{
		Assert.NotNull(TestGame.Server);
		WebProxy proxy = (WebProxy)HttpClient.DefaultProxy;
		System.Uri server = proxy.Address;
		proxy.Address = new System.Uri("http://127.0.0.1:9"); // nothing listens there
		try
		{
			TestGame.ToLobby();
			TestGame.ToLobby(false);
		}
		finally { proxy.Address = server; }
		Assert.Single(EAUser.Instance.Animals[1]);
	}

	[Fact]
	public void BackKeyAsksToQuitInAReturningPlayersLobbyAndClosesTheTopPopup()
	{
		TestGame.Lobby(true);
		PlayerPrefs.SetString(EAUser.EA_NICKNAME_KEY, "returning");
		PlayerPrefs.SetInt(EAUser.SAVE_SELECTTUTORIAL_KEY, -10);
		TestGame.ToLobby(false);
		Assert.DoesNotContain(PopupUI.popupStack, p => p != null);
		// An entry the stack finds as null (as a destroyed popup is found on the engine's runtime): the back key passes over it.
		PopupUI.popupStack.Add(null);
		Input.PressKey(KeyCode.Escape);
		EnginePlayer.Advance(1f);
		Assert.Empty(PopupUI.popupStack);
		Assert.Empty(EnginePlayer.Errors);
		Input.PressKey(KeyCode.Escape);
		EnginePlayer.Advance(1f);
		Assert.Contains("m_titleLabel: \"" + LangPack.Get("QuitGameTitle") + "\"", TestGame.Screen);
		Input.PressKey(KeyCode.Escape);
		EnginePlayer.Advance(2f);
		Assert.DoesNotContain(PopupUI.popupStack, p => p != null);

		Input.PressKey(KeyCode.Escape);
		EnginePlayer.Advance(1f);
		TestGame.Tap("CommonConfirmPopup.OnClickOK");
		Assert.True(EnginePlayer.Quit);
	}
}
