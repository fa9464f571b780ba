/*
 * The start: registers the game's three scenes with the engine stand-in (stubs/Engine) and runs the
 * player from the splash screen, played from the console (standard input, one command a line).
 */
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		RegisterScenes();
		EnginePlayer.Boot("SplashScene");
		EngineConsole.Run(Console.In, Console.Out);
	}

	public static void RegisterScenes()
	{
		EnginePlayer.RegisterScene("SplashScene", typeof(SplashUI));
		EnginePlayer.RegisterScene("TitleScene", typeof(UIManager), typeof(EATitle));
		EnginePlayer.RegisterScene("EALobby", typeof(UIManager), typeof(EALobbyUI), typeof(EATopMenu), typeof(EAGiftBoxUI));
	}
}
