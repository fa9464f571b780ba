// Stand-in for Toast Analytics (Toast.Analytics.GameAnalytics): each call prints a line.
using UnityEngine;

namespace Toast.Analytics
{
	public static class GameAnalytics
	{
		public static int initializeSdk(string appKey, string companyId, string appVersion, bool useLoggingUserId)
		{
			EnginePlayer.Log("[Analytics] initialized, app version " + appVersion);
			return 0;
		}

		public static void traceActivation() { EnginePlayer.Log("[Analytics] activation"); }

		public static void traceDeactivation() { EnginePlayer.Log("[Analytics] deactivation"); }

		public static void traceEvent(string eventType, string eventCode, string param1, string param2, double value, int level = 0)
		{
			EnginePlayer.Log("[Analytics] event " + eventType + "/" + eventCode + "/" + param1 + "/" + param2 + " " + value);
		}

		public static void tracePurchase(string itemCode, float payment, float unitCost, string currency)
		{
			EnginePlayer.Log("[Analytics] purchase " + itemCode + " " + payment + " " + currency);
		}

		public static string getDeviceInfo(string key) { return string.Empty; }
	}
}
