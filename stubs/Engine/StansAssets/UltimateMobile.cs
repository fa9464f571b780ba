// Stand-in for Stan's Assets Ultimate Mobile: game services (UM_GameServiceManager: sign-in, leaderboards,
// achievements kept in game_services.json in the data folder) and in-app purchases (UM_InAppPurchaseManager:
// connecting succeeds and reads the products' prices from the game's EAShops table; every purchase comes back
// unpaid unless a test sets UM_InAppPurchaseManagerClient.TestPaid).
using System;
using System.Collections.Generic;
using SA.Common;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
	const string FileName = "game_services.json";

	public static event Action OnPlayerConnected;
	public static event Action OnPlayerDisconnected;
	public static event Action<UM_LeaderboardResult> ActionScoreSubmitted;

	bool m_connecting;

	public bool IsConnected { get; private set; }

	// Callers subscribe to OnPlayerConnected right after Connect(), so sign-in completes on the next frame.
	public void Connect() { m_connecting = true; }

	// Only tests set TestSignInFails: sign-in is then cancelled (OnPlayerDisconnected).
	public static bool TestSignInFails;

	void Update()
	{
		if (!m_connecting) return;
		m_connecting = false;
		if (TestSignInFails) { if (OnPlayerDisconnected != null) OnPlayerDisconnected(); return; }
		IsConnected = true;
		if (OnPlayerConnected != null) OnPlayerConnected();
	}

	public void SubmitScore(string leaderboardId, long score)
	{
		Dictionary<string, object> d = DataFile.Load(FileName);
		Dictionary<string, object> scores = DataFile.Section(d, "scores");
		if (!scores.ContainsKey(leaderboardId) || (long)scores[leaderboardId] < score) scores[leaderboardId] = score;
		DataFile.Save(FileName, d);
		if (ActionScoreSubmitted != null) ActionScoreSubmitted(new UM_LeaderboardResult(new UM_Leaderboard((long)scores[leaderboardId])));
	}

	public void UnlockAchievement(string achievementId)
	{
		Dictionary<string, object> d = DataFile.Load(FileName);
		DataFile.Section(d, "achievements")[achievementId] = true;
		DataFile.Save(FileName, d);
	}

	public void ShowLeaderBoardUI(string leaderboardId)
	{
		object best;
		DataFile.Section(DataFile.Load(FileName), "scores").TryGetValue(leaderboardId, out best);
		EnginePlayer.Log("[Leaderboard " + leaderboardId + "] your best score: " + (best ?? "none"));
	}
}

public enum UM_TimeSpan { ALL_TIME }

public enum UM_CollectionType { GLOBAL }

public class UM_Score
{
	public long LongScore { get; set; }
}

public class UM_Leaderboard
{
	readonly long m_best;

	public UM_Leaderboard(long best) { m_best = best; }

	public UM_Score GetCurrentPlayerScore(UM_TimeSpan span, UM_CollectionType collection) { return new UM_Score { LongScore = m_best }; }
}

public class UM_LeaderboardResult : Result
{
	public UM_LeaderboardResult(UM_Leaderboard leaderboard) { Leaderboard = leaderboard; }

	public UM_Leaderboard Leaderboard { get; private set; }
}

public static class UM_InAppPurchaseManager
{
	static Dictionary<string, float> s_prices = new Dictionary<string, float>();

	public static UM_InAppPurchaseManagerClient Client { get; } = new UM_InAppPurchaseManagerClient();

	// The store's catalogue, read when the client connects: the game's products (InappID) at their Price_usd.
	internal static void LoadCatalog() { s_prices = StoreCatalog.Prices("InappID"); }

	public static UM_InAppProduct GetProductById(string id)
	{
		float price;
		if (id == null || !s_prices.TryGetValue(id, out price)) return new UM_InAppProduct();
		return new UM_InAppProduct { AndroidTemplate = new UM_AndroidProductTemplate { PriceCurrencyCode = "USD", Price = price } };
	}
}

public class UM_InAppPurchaseManagerClient
{
	// Only tests may set it: makes every purchase come back paid.
	public static bool TestPaid;

	public event Action<UM_PurchaseResult> OnPurchaseFinished;
	public event Action<UM_BillingConnectionResult> OnServiceConnected;

	public void Connect()
	{
		UM_InAppPurchaseManager.LoadCatalog();
		if (OnServiceConnected != null) OnServiceConnected(new UM_BillingConnectionResult { isSuccess = true });
	}

	public void Purchase(string productId)
	{
		EnginePlayer.Log("[Store] " + productId + ": " + (TestPaid ? "paid" : "not paid"));
		UM_PurchaseResult r = new UM_PurchaseResult { isSuccess = TestPaid, Google_PurchaseInfo = new UM_GooglePurchaseInfo { Token = TestPaid ? Guid.NewGuid().ToString("N") : null } };
		if (OnPurchaseFinished != null) OnPurchaseFinished(r);
	}
}

public class UM_BillingConnectionResult
{
	public bool isSuccess { get; set; }
}

public class UM_PurchaseResult
{
	public bool isSuccess { get; set; }
	public UM_GooglePurchaseInfo Google_PurchaseInfo { get; set; }
}

public class UM_GooglePurchaseInfo
{
	public string Token { get; set; }
}

public class UM_InAppProduct
{
	public UM_AndroidProductTemplate AndroidTemplate { get; set; }
}

public class UM_AndroidProductTemplate
{
	public string PriceCurrencyCode { get; set; }
	public float Price { get; set; }
}
