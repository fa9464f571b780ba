/*
 * Keeps one persistent analytics object, lazily built from a prefab, and starts the analytics SDK
 * once through init.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Toast.Analytics;

public class EAAnalytics : MonoBehaviour {

	bool isInit;

	static EAAnalytics s_instance;
	public static EAAnalytics instance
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
			GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "EA/EAAnalytics");
			GameObject go = Instantiate(prefab);
			s_instance = go.GetComponent<EAAnalytics>();
		}
	}

	void Awake()
	{
		DontDestroyOnLoad( gameObject );
	}

	public void init()
	{
		if (!isInit) {
			isInit = true;

			// A return value of 0 means the SDK started.
			int ret = GameAnalytics.initializeSdk ("YOUR_ANALYTICS_APP_KEY", "YOUR_ANALYTICS_COMPANY_ID", "1.42", false);
			if (ret != 0) {
				Debug.Log ("Analytics Init Fail");
			} else {
				Debug.Log ("Analytics Init Success");
			}
			// Runs whatever the initialization result was, but only on the first init call.
			GameAnalytics.traceActivation();
		}
	}

	void printDeviceInfo()
	{
		//Collect device ID and print to log console
		string DeviceId = GameAnalytics.getDeviceInfo("deviceId");

		//Collect campaign user ID and print to log console
		string CampaignUserId = GameAnalytics.getDeviceInfo("campaignUserId");

		Debug.Log(string.Format("deviceID: {0}", DeviceId));
		Debug.Log(string.Format("campaignUserID: {0}", CampaignUserId));
	}
}
