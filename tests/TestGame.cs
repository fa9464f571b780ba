// Test helper: plays the game in-process on the engine stand-in, the way the start command does, with the server
// stand-in listening on 127.0.0.1 behind the proxy setting. Each NewGame starts from a fresh data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	static bool s_registered;
	static StandInServer.Endpoints s_server;

	public static StandInServer.Endpoints Server
	{
		get
		{
			if (s_server == null)
			{
				s_server = new StandInServer.Endpoints(FreshDir(), "1.0", 0);
				StandInServer.HttpHost host = new StandInServer.HttpHost(0, s_server.Handle, () => s_server.Now);
				host.Start();
				WebProxy proxy = new WebProxy("http://127.0.0.1:" + host.Port);
				HttpClient.DefaultProxy = proxy;
				WebRequest.DefaultWebProxy = proxy;
			}
			return s_server;
		}
	}

	public static string FreshDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// Boots from the splash screen to the title with a new data folder (a new player).
	public static void NewGame()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", FreshDir());
		Restart();
	}

	// Boots again from the splash screen to the title, keeping the data folder.
	public static void Restart()
	{
		StandInServer.Endpoints server = Server;
		if (!s_registered) Program.RegisterScenes();
		s_registered = true;
		EnginePlayer.Reset();
		ResetGameStatics();
		EnginePlayer.Boot("SplashScene");
		EnginePlayer.Advance(4f);
		Assert.Equal("TitleScene", EnginePlayer.SceneName);
	}

	// A new process: the game's singletons (static fields holding an instance of their own class) are made anew and
	// its static lists and tables (the popup stack, the data tables) start empty.
	static void ResetGameStatics()
	{
		foreach (Type type in typeof(EAUser).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (type.IsGenericTypeDefinition || field.IsLiteral) continue;
				if (field.FieldType == type && !field.IsInitOnly) field.SetValue(null, null);
				else if (field.GetValue(null) is System.Collections.IList list && !list.IsFixedSize) list.Clear();
				else if (field.GetValue(null) is System.Collections.IDictionary dict) dict.Clear();
			}
		// Generic bases made for one class (UI_Singleton<T>: its instance and "quitting" flag) start from their defaults.
		foreach (Type type in typeof(EAUser).Assembly.GetTypes().Select(t => t.BaseType).Where(t => t != null && t.IsConstructedGenericType && t.Assembly == typeof(EAUser).Assembly).Distinct())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
	}

	// A new player in the lobby, as after tapping the title.
	public static void ToLobby(bool newGame = true)
	{
		if (newGame) NewGame(); else Restart();
		Tap("EATitle.onClickButton");
		EnginePlayer.Advance(1f);
		Assert.Equal("EALobby", EnginePlayer.SceneName);
	}

	public static void Tap(string classDotMethod)
	{
		Assert.True(EngineConsole.Tap(classDotMethod), classDotMethod + " is not on the screen:\n" + EngineConsole.Screen());
		EnginePlayer.Advance(1f);
	}

	public static string Screen { get { return EngineConsole.Screen(); } }

	// A new player in the lobby with the day's attendance popup closed (and the nickname popup, if asked).
	public static void Lobby(bool skipNickname = false)
	{
		ToLobby();
		Tap("AttendancePopup.onClickConfrim");
		if (skipNickname) Tap("EANicknamePopup.OnClickCancel");
	}

	public static void ConfirmNickname(string name)
	{
		Find<EANicknamePopup>().m_nameLabel.text = name;
		Tap("EANicknamePopup.onClickConfirmButton");
	}

	public static string Unique(string name) { return name + Guid.NewGuid().ToString("N").Substring(0, 8); }

	public static EAAnimal NewAnimal(int id, int enchant = 0)
	{
		EAAnimal animal = new EAAnimal(EAAnimalTable.GetData(id), EAUser.Instance.UseAnimalKey()) { enchant = enchant };
		EAUser.Instance.AddAnimal(animal, true);
		return animal;
	}

	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public static List<T> Live<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToList(); }

	public static void Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.5f) EnginePlayer.Advance(0.5f);
		Assert.True(done(), Screen);
	}

	// What the game and the stand-ins print (Application.OpenURL, plug-ins; Debug.Log with errors) while the action runs.
	public static string Printed(Action action, bool errors = false)
	{
		TextWriter saved = errors ? Console.Error : Console.Out;
		StringWriter into = new StringWriter();
		if (errors) Console.SetError(into); else Console.SetOut(into);
		try { action(); }
		finally { if (errors) Console.SetError(saved); else Console.SetOut(saved); }
		return into.ToString();
	}

	// Moves the server stand-in's clock (the game's server time).
	public static void ShiftServerClock(double hours)
	{
		Assert.NotNull(Server);
		new HttpClient().GetStringAsync("http://clock.example/__clock?addHours=" + hours.ToString(System.Globalization.CultureInfo.InvariantCulture)).Wait();
	}
}
