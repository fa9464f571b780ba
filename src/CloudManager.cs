using UnityEngine;
using System;
using SA.Common.Pattern;
using SA.Common.Models;

public class CloudManager : Singleton<CloudManager> {
    public enum DataType {
        Slot_1,
        Coupon,
        None,
    };

    bool inited = false;
    DataType m_dataType = DataType.None;
    public Action<bool,string> mSaveCallBack;
    public Action<bool,string> mLoadCallBack;
	public Action<bool> mLoadSuccessAndroidCallback;

    public void init() {
        if (!inited) {

            switch (Application.platform) {
				case RuntimePlatform.Android:
					GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
					GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
				break;
                case RuntimePlatform.IPhonePlayer:
                    iCloudManager.OnCloudInitAction += OnCloundInitAction;
                    iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
                break;
            }
            inited = true;
            DontDestroyOnLoad(this);
        }
    }

    private void OnCloundDataChangedAction() {
        Debug.Log("iCloudManager_OnCloundDataChangedAction");
        _DataSaved (true, string.Empty);
    }

    public void LoadData(DataType type,Action<bool,string> callBack) {
        if (type == DataType.None) {
            return;
        }
        m_dataType = type;
        switch (Application.platform) {
            case RuntimePlatform.Android:
				mLoadCallBack = callBack;
				GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;
				GooglePlaySavedGamesManager.Instance.LoadAvailableSavedGames();
            break;
            case RuntimePlatform.IPhonePlayer:
                mLoadCallBack = callBack;
                iCloudManager.Instance.requestDataForKey (type.ToString ());
            break;
            default:
                callBack.Invoke (false, string.Empty);
            break;
        }
    }

    public void SaveData(DataType type, string data, Action<bool,string> callBack) {
        if (type == DataType.None) {
            return;
        }
        m_dataType = type;
        switch (Application.platform) {
            case RuntimePlatform.Android:
				mSaveCallBack = callBack;
				GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
				int width = Screen.width;
				int height = Screen.height;
				Texture2D snapshot = new Texture2D(width, height, TextureFormat.RGB24, false);
				GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(type.ToString(), type.ToString() , snapshot, data, 0L);
            break;
            case RuntimePlatform.IPhonePlayer:
                mSaveCallBack = callBack;
                iCloudManager.Instance.setString (type.ToString (), data);
                _DataSaved (true, string.Empty);
            break;
        }
    }

	void ActionAvailableGameSavesLoaded (GooglePlayResult res) {
		Debug.Log ("ActionAvailableGameSavesLoaded");
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= ActionAvailableGameSavesLoaded;
		if (mLoadSuccessAndroidCallback != null) {
			mLoadSuccessAndroidCallback.Invoke (res.IsSucceeded);
		}
		mLoadSuccessAndroidCallback = null;

		if (res.IsSucceeded) {
			if (GooglePlaySavedGamesManager.Instance.AvailableGameSaves.Count > 0)
			{
				GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(m_dataType.ToString());
			} else {
				_DataLoaded (false, LangPack.Get("loadData_NotFound"));
			}
		} else {
			_DataLoaded (false, LangPack.Get("load_fail"));
		}
	}

	private void ActionConflict (GP_SnapshotConflict result) {
		Debug.Log ("Conflict Detected: ");
		GP_Snapshot SdataA = result.Snapshot;
		GP_Snapshot SdataB = result.ConflictingSnapshot;

		GP_Snapshot version = SdataA;
		if (SdataA.meta.LastModifiedTimestamp < SdataB.meta.LastModifiedTimestamp) {
			version = SdataB;
		}
		result.Resolve(version);
	}

	private void ActionGameSaveLoaded (GP_SpanshotLoadResult result) {
		Debug.Log ("ActionGameSaveLoaded");
		_DataLoaded (result.IsSucceeded, result.IsSucceeded ? result.Snapshot.stringData : LangPack.Get("load_fail"));
    }

	private void ActionGameSaveResult (GP_SpanshotLoadResult result) {
		Debug.Log ("ActionGameSaveResult");
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		_DataSaved (result.IsSucceeded, result.Message);
    }

    private void _DataSaved(bool success, string data) {
        if (mSaveCallBack != null) {
            mSaveCallBack.Invoke (success, data);
            mSaveCallBack = null;
        }
    }

    private void _DataLoaded(bool success, string data) {
        if (mLoadCallBack != null) {
            mLoadCallBack.Invoke (success,data);
        }
    }

    private void OnCloundInitAction (Result result) {
        if (result.IsSucceeded) {
            IOSNativePopUpManager.showMessage ("iCloud", "Initialization Success!");
        } else {
            IOSNativePopUpManager.showMessage ("iCloud", "Initialization Failed!");
        }
    }

    private void OnCloudDataReceivedAction (iCloudData data) {
        if (data.IsEmpty) {
            _DataLoaded (false, LangPack.Get("loadData_NotFound"));
        } else {
            _DataLoaded (true, data.stringValue);
        }
    }


}
