// The start: splash to title to lobby, played as the console player does, the back key, and the engine rules the
// game rests on.
using System.Collections;
using System.Linq;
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

	[Fact]
	public void BackKeyClosesTheTopPopupElseAsksToQuit()
	{
		TestGame.NewGame();
		TestGame.Tap("EATitle.onClickLoadDataButton");
		Assert.Equal("CommonConfirmPopup", string.Join(",", PopupUI.popupStack.Where(p => p != null).Select(p => p.GetType().Name)));
		Input.PressKey(KeyCode.Escape);
		EnginePlayer.Advance(2f);
		Assert.DoesNotContain(PopupUI.popupStack, p => p != null);

		Input.PressKey(KeyCode.Escape);
		EnginePlayer.Advance(1f);
		Assert.Contains("m_titleLabel: \"" + LangPack.Get("QuitGameTitle") + "\"", TestGame.Screen);
		TestGame.Tap("CommonConfirmPopup.OnClickOK");
		Assert.True(EnginePlayer.Quit);
	}

	class Probe : MonoBehaviour
	{
		public string log = "";
		public float waited = -1f;
		void Start() { log += "S"; }
		void Update() { log += "U"; }
		void OnDestroy() { log += "D"; }
		public IEnumerator Wait() { yield return new WaitForSeconds(1f); waited = Time.time; }
	}

	class Keeper : MonoBehaviour
	{
		void Awake() { DontDestroyOnLoad(gameObject); }
	}

	[Fact]
	public void EngineRunsTheLifeCycleTheGameRestsOn()
	{
		EnginePlayer.Reset();
		Probe probe = new GameObject("probe").AddComponent<Probe>();
		EnginePlayer.Step();
		EnginePlayer.Step();
		Assert.Equal("SUU", probe.log);
		Object.DestroyImmediate(probe.gameObject);
		Assert.Equal("SUUD", probe.log);
		Assert.True(probe == null);

		Probe slow = new GameObject("slow").AddComponent<Probe>();
		Time.timeScale = 0.5f;
		slow.StartCoroutine(slow.Wait());
		EnginePlayer.Advance(1.5f);
		Assert.Equal(-1f, slow.waited);
		EnginePlayer.Advance(0.6f);
		Assert.True(slow.waited >= 1f);
		Time.timeScale = 1f;

		EnginePlayer.RegisterScene("ProbeScene", typeof(Keeper));
		EnginePlayer.RegisterScene("OtherScene", typeof(Probe));
		EnginePlayer.Boot("ProbeScene");
		Keeper kept = Object.FindObjectOfType<Keeper>();
		Application.LoadLevel("OtherScene");
		EnginePlayer.Step();
		Assert.True(kept != null);
		Assert.True(slow == null);
		Assert.NotNull(Object.FindObjectOfType<Probe>());
	}
}
