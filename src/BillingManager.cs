using UnityEngine;
using System;
using SA.Common.Pattern;

public class BillingManager : Singleton<BillingManager> {
	public struct ProductDetailInfo
	{
		public string SKU;
		public float price ;
		public string title ;
		public string description ;
		public string priceAmountMicros ;
		public string priceCurrencyCode ;
		public string id ;
		public string localizedPrice;
		public string currencySymbol;
	}
	static bool isStoreInited = false;

	static private bool IsInited = false;


	public static void init () {
		if (!IsInited) {
			UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
			UM_InAppPurchaseManager.Client.OnServiceConnected += OnConnectFinished;
			UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
			UM_InAppPurchaseManager.Client.Connect ();
			IsInited = true;
		}
	}

	static Action<UM_PurchaseResult > CallBack;
    public static void Purchase(string productID, System.Action<UM_PurchaseResult> callback )
    {
		CallBack = callback;
        UM_InAppPurchaseManager.Client.Purchase(productID);
    }

	static void OnConnectFinished(UM_BillingConnectionResult result) {
		if (result.isSuccess) {
		}
	}



	static void OnPurchaseFlowFinishedAction (UM_PurchaseResult result) {
		if (CallBack != null) {
			CallBack (result);
		}
		if (result.isSuccess) { 
		}
	}

	static void OnBillingConnectFinishedAction (UM_BillingConnectionResult result) {
		UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
		if (result.isSuccess) {
			Debug.Log ("Connected");
		} else {
			Debug.Log ("Failed to connect");
		}
	}

	public static ProductDetailInfo GetProductDetailInfo (string SKU) {
		ProductDetailInfo info =  new ProductDetailInfo ();

			var product = UM_InAppPurchaseManager.GetProductById(SKU).AndroidTemplate;
			if (product != null)    
			{
				info.priceCurrencyCode = product.PriceCurrencyCode;
				info.price = product.Price;
			} else {
			Debug.LogWarning ("SKU : " + SKU + " NULL");
		}
		return info;
	}
}
