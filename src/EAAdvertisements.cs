/*
 * Keeps one persistent ad object, lazily built from a prefab, that shows either a Unity Ads
 * placement or a Google interstitial. Call init before ShowAd, because init hooks the
 * interstitial-closed handler and loads the first interstitial.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class EAAdvertisements : MonoBehaviour {

	bool isInit;

	static EAAdvertisements s_instance;
	public static EAAdvertisements instance
	{
		get
		{
			if(s_instance == null)
			{
				CreateInstance();
			}
			return s_instance;
		}
	}

	public static void CreateInstance()
	{
		if(s_instance == null)
		{
			GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "EA/EAAdvertisements");
			GameObject go = Instantiate(prefab);
			s_instance = go.GetComponent<EAAdvertisements>();
		}
	}

	void Awake()
	{
		DontDestroyOnLoad( gameObject );
	}

	public GoogleMobileAdBanner banner;

	public void init()
	{
		if (!isInit) {
			isInit = true;
			Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID", false);
			GoogleMobileAd.OnInterstitialClosed += OnInterstisialsClosed;
			GoogleMobileAd.Init();
			GoogleMobileAd.LoadInterstitialAd();
		}
	}

	public void CreateBanner() {
		banner = GoogleMobileAd.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.BANNER);
	}

	System.Action<bool> m_finishedCallback;

	private void OnInterstisialsClosed () {
		if (null != m_finishedCallback) {
			m_finishedCallback (true);
		}
		GoogleMobileAd.LoadInterstitialAd();
	}

	/// <summary>
	/// The non-short-circuit | evaluates both readiness checks.
	/// </summary>
	public bool isReady(string PLACEMENTID = "rewardedVideo")
	{
		return Advertisement.IsReady (PLACEMENTID) | GoogleMobileAd.IsInterstitialReady;
	}

	/// <summary>
	/// A Unity ad reports true only for a Finished result. An interstitial reports true when it
	/// closes, through the stored callback, and the next one then loads. If neither ad is ready,
	/// nothing shows and the callback is not called.
	/// </summary>
	public void ShowAd( bool isUnityAds, System.Action<bool> FinishCallback, string PLACEMENTID = "rewardedVideo" )
	{
		m_finishedCallback = FinishCallback;
		if( isUnityAds && Advertisement.IsReady(PLACEMENTID) ){
			var options = new ShowOptions {
				resultCallback = result => {
					if( FinishCallback != null ){
						FinishCallback( result == ShowResult.Finished );
					}
				}
			};
			Advertisement.Show(PLACEMENTID, options);
		}else if( GoogleMobileAd.IsInterstitialReady ){
			GoogleMobileAd.ShowInterstitialAd();
		}
	}
}
