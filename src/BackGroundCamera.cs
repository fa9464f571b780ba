/*
 * Provides a background camera object that persists across scenes and is created from the
 * UI/BackGroundCamera prefab. Its black overlay is switched off when the background should show.
 */
using UnityEngine;

/// <summary>
/// 캐릭터 배경관련 
/// </summary>
public class BackGroundCamera : MonoBehaviour {

	private static BackGroundCamera s_instance;
	//실사이즈
	public float ManualHeight;
	public float ManualWidth;
	public UIRoot uiRoot;
	public GameObject blackObj;

	public static BackGroundCamera Instance
	{
		get
		{
			if (s_instance == null)
			{
				CreateObject();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Instantiates the prefab once and starts with the black overlay inactive; Instance calls this
	/// on first access.
	/// </summary>
	public static void CreateObject()
	{
		if (s_instance == null)
		{
			GameObject asset = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "UI/BackGroundCamera");
			GameObject newObj = GameObject.Instantiate(asset);
			s_instance = newObj.GetComponent<BackGroundCamera>();

			Instance.blackObj.SetActive (false);
		}
	}


	void Awake()
	{
		float widthRatio = 0;
		float heightRatio = 0;
		float width = 1;
		float height = 1;

		if ((float)Screen.width / (float)Screen.height < ManualWidth / ManualHeight)
		{
			//Height
			height = Mathf.RoundToInt((((Screen.width) * (ManualHeight / ManualWidth)) / Screen.height) * 1000) / 1000f;
			heightRatio = (1 - height) / 2;

		}
		else {
			//Width
			width =Mathf.RoundToInt((((Screen.height) * (ManualWidth / ManualHeight)) / Screen.width) * 1000) / 1000f;
			widthRatio = (1 - width) / 2;

		}
		// Keeps the camera across scene loads.
		DontDestroyOnLoad (gameObject);

	}
	/// <summary>
	/// Showing the background means deactivating blackObj, and hiding it means activating it.
	/// </summary>
	public static void ShowBackGround()
	{
		Instance.blackObj.SetActive (false);
	}
	public static void HideBackGround()
	{
		Instance.blackObj.SetActive (true);
	}

}
