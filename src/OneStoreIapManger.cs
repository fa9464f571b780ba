/*
 * Wraps the store billing calls for in-app purchases in a persistent singleton loaded from a
 * prefab. Setup is a chain: Init connects only when no service exists yet, ServiceConnectionResult
 * then logs in, and LoginResult checks billing support. A purchase runs through BuyProduct,
 * ResultBuyProduct, consume and ResultConsume, and only a consumed product found in the shop table
 * is granted to the user. One pending callback is kept for purchases and one for purchase queries,
 * so a new request replaces an earlier one that has not been answered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OneStore;

public class OneStoreIapManger : MonoBehaviour 
{

    static OneStoreIapManger _instance = null;
    public static OneStoreIapManger Instance
    {
        get
        {
            // Created on first access from the prefab and renamed to the class name; Awake then
            // keeps it alive across scene loads.
            if (_instance == null)
            {
                _instance = Instantiate(ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/OneStoreIapManger")).GetComponent<OneStoreIapManger>();
				_instance.gameObject.name = _instance.GetType().Name;
            }

            return _instance;
        }
    }


	string base64EncodedPublicKey = "ONESTORE_PUBLIC_KEY_PLACEHOLDER";

	/// <summary>
	/// Product type string sent with every detail and purchase request.
	/// </summary>
	string inapp_type = "inapp";
	string auto_type = "auto";
	
	/// <summary>
	/// Keyed by product id; getProductDetails clears it before asking again, and AddProductDetails
	/// replaces an entry that has the same id.
	/// </summary>
	public Dictionary<string, ProductDetail> ProductDetails = new Dictionary<string, ProductDetail>();
	public Dictionary<string, PurchaseData> Products = new Dictionary<string, PurchaseData>();

	System.Action<bool> getPurchasesCallback = null;
    System.Action<bool> m_buyProductCallback = null;

	void Awake() {
		DontDestroyOnLoad(gameObject);

	}    

	public void Init()
	{
		if (Onestore_IapCallManager.isServiceCreated == false) {
			connectService();
		}
	}


    public void connectService() {
        Onestore_IapCallManager.connectService(base64EncodedPublicKey);
    }
    
    public void ServiceConnectionResult() {
        login();
    }

    public void LoginResult() {
        isBillingSupported();
    }

    public void login() {
        Onestore_IapCallManager.login();
    }
    
    public void destroy() {
        Onestore_IapCallManager.destroy();
    }

    public void isBillingSupported() {
        Onestore_IapCallManager.isBillingSupported();
    }

    public void getProductDetails() {

		ProductDetails.Clear ();
		Onestore_IapCallManager.getProductDetails(EAShopTable.GetDataOneStoreInapp().ToArray(), inapp_type);
    }

	public ProductDetail GetProductDetail(string inappID)
	{
		if (ProductDetails.ContainsKey (inappID)) 
		{
			return ProductDetails[inappID];		
		}

		// Unknown ids give null rather than an exception.
		return null;
	}

    public void AddProductDetails(ProductDetail product)
    {
        if (ProductDetails.ContainsKey(product.productId))
        {
            ProductDetails[product.productId] = product;
        }
        else
        {
            ProductDetails.Add(product.productId, product);
        }
    }

    public void getPurchases(System.Action<bool> callback) {
		getPurchasesCallback = callback;

		Onestore_IapCallManager.getPurchases();
	}

	/// <summary>
	/// A returned purchase is consumed before the callback runs, and the callback gets true only
	/// when a purchase came back. When reached through ResultBuyProduct's query the stored callback
	/// is null, so only the consume happens.
	/// </summary>
	public void ResultGetPurchases(PurchaseData purchaseData) {
		if (purchaseData != null) {
			consume (purchaseData);
		}

		if (getPurchasesCallback != null) {
			getPurchasesCallback (null != purchaseData);
		}
	}

    public void BuyProduct(EAShopData data, System.Action<bool> callback) {
        m_buyProductCallback = callback;

        Onestore_IapCallManager.buyProduct(data.oneInappID, inapp_type, string.Empty);
    }

	/// <summary>
	/// On failure the buyer gets false at once and the callback is cleared, so a consume set off by
	/// the following purchase query cannot report to it a second time.
	/// </summary>
	public void ResultBuyProduct(PurchaseData purchaseData) {
		if (purchaseData != null) {
			consume(purchaseData);
		} else {
            if (m_buyProductCallback != null)
            {
                m_buyProductCallback(false);
            }
            m_buyProductCallback = null;

			getPurchases (null);
		}
	}

	/// <summary>
	/// Sends every entry in Products to consume as JSON, then empties the dictionary.
	/// </summary>
	public void Tempconsume() {
		foreach (KeyValuePair<string, PurchaseData> kv in Products) {
			Onestore_IapCallManager.consume(JsonUtility.ToJson(kv.Value));
		}

		Products.Clear ();
	}

	/// <summary>
	/// A product missing from the shop table is not consumed; the pending buy callback gets false
	/// instead and is cleared.
	/// </summary>
	public void consume(PurchaseData purchaseData) {
        if (purchaseData != null)
        {
            EAShopData shopData = EAShopTable.GetData(purchaseData.productId);

            if (shopData)
            {
                Onestore_IapCallManager.consume(JsonUtility.ToJson(purchaseData));
            }
            else
            {
                if (m_buyProductCallback != null)
                {
                    m_buyProductCallback(false);
                }

                m_buyProductCallback = null;
            }
        }
	}

	/// <summary>
	/// The buy callback fires with true whenever a purchase came back, even if no shop entry
	/// matched and nothing was granted, and is then cleared so it fires only once.
	/// </summary>
	public void ResultConsume(PurchaseData purchaseData) {
        if (purchaseData != null)
        {
            EAShopData shopData = EAShopTable.GetData(purchaseData.productId);

            if (shopData)
            {
                give(purchaseData, shopData);
            }
            
        }
        
        if (m_buyProductCallback != null)
        {            
            m_buyProductCallback(null != purchaseData);
        }
        m_buyProductCallback = null;
    }
    
	private void give(PurchaseData purchaseData, EAShopData shopData) 
    {
        EAUser.Instance.PurchaseShop(shopData);
	}
    
}
