// Stand-in for the NAVER Cafe SDK (GLink): opening the cafe widget prints a line.
using UnityEngine;

public class GLink
{
	static readonly GLink s_instance = new GLink();

	public static GLink sharedInstance() { return s_instance; }

	public void startWidget() { EnginePlayer.Log("[NAVER Cafe] widget opened"); }
}
