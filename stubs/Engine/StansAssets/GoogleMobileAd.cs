// Stand-in for Stan's Assets Google Mobile Ad (AdMob): an interstitial is ready once loaded and, when shown,
// counts as watched (OnInterstitialClosed fires); banners do nothing.
using System;
using UnityEngine;

public static class GoogleMobileAd
{
	public static event Action OnInterstitialClosed;

	public static bool IsInterstitialReady { get; private set; }

	public static void Init() { }

	public static void LoadInterstitialAd() { IsInterstitialReady = true; }

	public static void ShowInterstitialAd()
	{
		IsInterstitialReady = false;
		EnginePlayer.Log("[Ad] interstitial watched");
		if (OnInterstitialClosed != null) OnInterstitialClosed();
	}

	public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size) { return new GoogleMobileAdBanner(); }
}

public class GoogleMobileAdBanner
{
	public void Show() { }
	public void Hide() { }
}

public enum GADBannerSize { BANNER }
