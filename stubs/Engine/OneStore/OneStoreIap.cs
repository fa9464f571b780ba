// Stand-in for the ONE store IAP plug-in (namespace OneStore): it answers the way the plug-in's callback bridge
// does, by SendMessage to the game's "OneStoreIapManger" object. Connecting and logging in succeed; product details
// carry the game's EAShops prices (OneInappID, Price_usd); every purchase comes back unpaid (null) unless a test sets
// Onestore_IapCallManager.TestPaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SA.Common;
using UnityEngine;

namespace OneStore
{
	[Serializable]
	public class ProductDetail
	{
		public string productId;
		public string price;
	}

	[Serializable]
	public class PurchaseData
	{
		public string productId;
	}

	public static class Onestore_IapCallManager
	{
		const string Receiver = "OneStoreIapManger";

		// Only tests may set it: makes every purchase come back paid.
		public static bool TestPaid;

		static Dictionary<string, float> s_prices = new Dictionary<string, float>();
		static readonly List<PurchaseData> s_owned = new List<PurchaseData>();

		public static bool isServiceCreated { get; private set; }

		public static void connectService(string publicKey)
		{
			isServiceCreated = true;
			s_prices = StoreCatalog.Prices("OneInappID");
			Send("ServiceConnectionResult", null);
		}

		public static void login() { Send("LoginResult", null); }

		public static void destroy() { isServiceCreated = false; }

		public static void isBillingSupported() { }

		public static void getProductDetails(string[] productIds, string productType)
		{
			foreach (string id in productIds)
				if (s_prices.ContainsKey(id)) Send("AddProductDetails", new ProductDetail { productId = id, price = s_prices[id].ToString(CultureInfo.InvariantCulture) });
		}

		public static void getPurchases() { Send("ResultGetPurchases", s_owned.FirstOrDefault()); }

		public static void buyProduct(string productId, string productType, string payload)
		{
			EnginePlayer.Log("[ONE store] " + productId + ": " + (TestPaid ? "paid" : "not paid"));
			PurchaseData bought = TestPaid ? new PurchaseData { productId = productId } : null;
			if (bought != null) s_owned.Add(bought);
			Send("ResultBuyProduct", bought);
		}

		public static void consume(string purchaseJson)
		{
			Dictionary<string, object> d = MiniJSON.Json.Deserialize(purchaseJson) as Dictionary<string, object>;
			object id = null;
			if (d != null) d.TryGetValue("productId", out id);
			PurchaseData owned = s_owned.FirstOrDefault(p => p.productId == (string)id);
			s_owned.Remove(owned);
			Send("ResultConsume", owned);
		}

		static void Send(string method, object arg)
		{
			GameObject receiver = EnginePlayer.AllObjects().FirstOrDefault(go => go.name == Receiver);
			if (receiver != null) receiver.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
