/*
 * Caches player settings, login flags, a session cookie, two display timestamps and a slot number,
 * all held in Unity PlayerPrefs. GetPlayerPrefsData copies every key into static fields once and
 * sets isGetData. Before that, each getter reads PlayerPrefs directly; afterwards it returns the
 * field. Setters write both the field and PlayerPrefs, so the cache stays consistent whether or
 * not loading has happened. RemovePlayerPrefsData deletes the keys and clears the flag, and
 * RemoveData then reloads the defaults.
 */
using UnityEngine;
using System;
using System.Globalization;

public class PlayerPrefsManager
{
    public PlayerPrefsManager()
    {
    }

    /// <summary>
    /// While false, getters go to PlayerPrefs on every call; once true, the static fields below are
    /// treated as authoritative until RemovePlayerPrefsData resets it.
    /// </summary>
    private static bool isGetData = false;      // 데이터를 읽었는지 체크, 한번만 읽음..

    /// <summary>
    /// 0 means the default language; the load default is 0 when the system language is Korean and 1
    /// otherwise.
    /// </summary>
    private static int langType;
    /// <summary>
    /// Stored as int with 1 meaning on; any other value reads as off.
    /// </summary>
    private static int musicOn;
    private static int sfxOn;
    private static int serverPushOn;    //서버 푸시
    private static string cookie = string.Empty;

    /// <summary>
    /// -1 only until loaded; the playCount getter never returns it, since it reads PlayerPrefs
    /// until isGetData is true.
    /// </summary>
    private static int mPlayCount = -1;         // 게임 플레이 횟수
    /// <summary>
    /// Both timestamps are stored in PlayerPrefs as yyyyMMddHHmmss strings and parsed back with the
    /// invariant culture.
    /// </summary>
    private static DateTime showTimeForAD;          // 광고 보여준 시간
    private static DateTime showTimeForCRM;          // CRM 보여준 시간
    // 유니티 앱 리뷰 팝업
    private static bool isShowReviewPopup;
    private static string gameVersion;
    private static bool isUnzipUnitAsset;       // 유니트 에셋 압축해제 여부
    private static int alreadyLogin;           // 이전에 로그인한 적이 있는지
    private static int isHighbrowLogin;        // 하이브라우로그인했는지
    private static int selectSlotNum;           // 선택한 슬롯 번호

    /// <summary>
    /// Before loading, each call refreshes the field from PlayerPrefs; ShowReviewPopup is the only
    /// member shown that sets it true.
    /// </summary>
    public static bool IsShowReviewPopup
    {
        get
        {
            if (!isGetData)
            {
                isShowReviewPopup = PlayerPrefs.GetInt("isShowReviewPopup", 0) == 1;
            }

            return isShowReviewPopup;
        }
    }

    /// <summary>
    /// Read-only here; SaveGameVersion is the writer.
    /// </summary>
    public static string GameVersion
    {
        get
        {
            if (!isGetData)
            {
                gameVersion = PlayerPrefs.GetString("gameVersion", string.Empty);
            }
            return gameVersion;
        }
    }

    public static int playCount
    {
        get
        {
            if (isGetData)
            {
                return mPlayCount;
            }
            else
            {
                return PlayerPrefs.GetInt("PlayCount", 0);
            }
        }
        set
        {
            mPlayCount = value;
            // The value is written to PlayerPrefs, but PlayerPrefs.Save is not called here.
            PlayerPrefs.SetInt("PlayCount", mPlayCount);
        }
    }

    public static bool IsUnzipUnitAsset
    {
        get
        {
            if (!isGetData)
            {
                isUnzipUnitAsset = PlayerPrefs.GetInt("isUnzipUnitAsset", 0) == 1;
            }

            return isUnzipUnitAsset;
        }
        set
        {
            PlayerPrefs.SetInt("isUnzipUnitAsset", value ? 1 : 0);
            isUnzipUnitAsset = value;
        }
    }

    /// <summary>
    /// This method does nothing while isGetData is true, so it can be called repeatedly; only
    /// RemovePlayerPrefsData re-enables it.
    /// </summary>
    public static void GetPlayerPrefsData()
    {
        // 최초 한번만 PlayerPrefs에서  Data를 얻어오고 그 다음부턴 메모리에 있는 값을 넘겨준다..
        if (!isGetData)
        {
            // 언어 종류
            langType = PlayerPrefs.GetInt("LangType", (Application.systemLanguage == SystemLanguage.Korean)? 0:1 );
            musicOn = PlayerPrefs.GetInt("MusicOn", 1);
            sfxOn = PlayerPrefs.GetInt("SFXOn", 1);
            serverPushOn = PlayerPrefs.GetInt("serverPushOn", 1);      //서버 푸시
            // Overwrites the -1 placeholder with the stored count, or 0 if there is none.
            mPlayCount = PlayerPrefs.GetInt("PlayCount", 0);

            // 광고
            showTimeForAD = DateTime.ParseExact(PlayerPrefs.GetString("showTimeForAD", "19700101120000"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

            isUnzipUnitAsset = PlayerPrefs.GetInt("isUnzipUnitAsset", 0) == 1;

            alreadyLogin = PlayerPrefs.GetInt("AlreadyLogin", 0);
            isHighbrowLogin = PlayerPrefs.GetInt("IsHighbrowLogin", 0);

            cookie = PlayerPrefs.GetString("Cookie", string.Empty);

            // ParseExact needs the stored text to match the 14-digit pattern exactly, or it
            // throws; SetShowTimeForCRM writes that pattern.
            showTimeForCRM = DateTime.ParseExact(PlayerPrefs.GetString("showTimeForCRM", "19700101120000"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            // 유니티 앱 리뷰 팝업
            isShowReviewPopup = PlayerPrefs.GetInt("isShowReviewPopup", 0) == 1;
            gameVersion = PlayerPrefs.GetString("gameVersion", string.Empty);
            // 저장한 슬롯 번호
            selectSlotNum = PlayerPrefs.GetInt("selectSlotNum", 1);

            // The flag is set only after every field is filled, so a throw above leaves getters
            // reading PlayerPrefs.
            isGetData = true;
        }
    }

    /// <summary>
    /// 모든 자료 지우기
    /// </summary>
    public static void RemovePlayerPrefsData()
    {
        // The authentication token and id keys read further down are not in this list and survive
        // the reset.
        PlayerPrefs.DeleteKey("LangType");
        PlayerPrefs.DeleteKey("MusicOn");
        PlayerPrefs.DeleteKey("SFXOn");
        PlayerPrefs.DeleteKey("PlayCount");
        PlayerPrefs.DeleteKey("showTimeForAD");
        PlayerPrefs.DeleteKey("isUnzipUnitAsset");
        PlayerPrefs.DeleteKey("AlreadyLogin");
        PlayerPrefs.DeleteKey("IsHighbrowLogin");
        PlayerPrefs.DeleteKey("Cookie");
       
        PlayerPrefs.DeleteKey("serverPushOn");
        PlayerPrefs.DeleteKey("selectSlotNum");
        // CRM
        PlayerPrefs.DeleteKey("showTimeForCRM");
        PlayerPrefs.DeleteKey("isShowReviewPopup");
        PlayerPrefs.DeleteKey("gameVersion");

        // The static fields keep their old values; getters bypass them until GetPlayerPrefsData
        // runs again.
        isGetData = false;
    }

    /// <summary>
    /// 게임 버전 저장
    /// </summary>
    public static void SaveGameVersion()
    {
        // Keeps the in-memory copy current, because the GameVersion getter stops reading
        // PlayerPrefs after loading.
        gameVersion = Config.CURRENT_GAME_VERSION;
        PlayerPrefs.SetString("gameVersion", gameVersion);
    }

    /// <summary>
    /// 다음부터 유니티 앱 리뷰 팝업 나타나지 않게 한다.
    /// </summary>
    public static void ShowReviewPopup()
    {
        PlayerPrefs.SetInt("isShowReviewPopup", 1);
        isShowReviewPopup = true;
    }
    /// <summary>
    /// CRM 현재 보여준 시간을 얻어온다.
    /// </summary>
    public static DateTime GetShowTimeForCRM()
    {
        if (isGetData)
        {
            return showTimeForCRM;
        }
        else
        {
            return DateTime.ParseExact(PlayerPrefs.GetString("showTimeForCRM", "19700101120000"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// CRM 보여준 시간을 설정한다.
    /// </summary>
    /// <param name="showTime"></param>
    public static void SetShowTimeForCRM(DateTime showTime)
    {
        showTimeForCRM = showTime;
        // This pattern matches the one ParseExact expects in the loader and in GetShowTimeForCRM.
        PlayerPrefs.SetString("showTimeForCRM", showTime.ToString("yyyyMMddHHmmss"));
    }

    /// <summary>
    /// 마지막 선택한 슬롯 번호를 반환한다.
    /// </summary>
    public static int GetSelectSlotNumber()
    {
        if (isGetData)
        {
            return selectSlotNum;
        }
        else
        {
            // Slot numbering defaults to 1 when the key is absent.
            return PlayerPrefs.GetInt("selectSlotNum", 1);
        }
    }

    /// <summary>
    /// 슬롯 번호를 설정한다.
    /// </summary>
    /// <param name="slotNumber"></param>
    public static void SetSelectSlotNumber(int slotNumber)
    {
        selectSlotNum = slotNumber;

        PlayerPrefs.SetInt("selectSlotNum", selectSlotNum);
    }

    /// <summary>
    /// 광고 현재 보여준 시간을 얻어온다.
    /// </summary>
    public static DateTime GetShowTimeForAD()
    {
        if (isGetData)
        {
            return showTimeForAD;
        }
        else
        {
            return DateTime.ParseExact(PlayerPrefs.GetString("showTimeForAD", "19700101120000"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

    }
    /// <summary>
    /// 광고 보여준 시간을 설정한다.
    /// </summary>
    /// <param name="showTime"></param>
    public static void SetShowTimeForAD(DateTime showTime)
    {
        showTimeForAD = showTime;
        PlayerPrefs.SetString("showTimeForAD", showTime.ToString("yyyyMMddHHmmss"));
    }

    #region 설정화면 관련 정보 함수
    // 언어 셋.. ---------------------
    public static int GetLang()
    {
        // Unlike the other getters, this always reads PlayerPrefs and ignores the cached langType,
        // with the same system-language default.
        return PlayerPrefs.GetInt("LangType", (Application.systemLanguage == SystemLanguage.Korean)? 0:1 );
    }
    public static bool IsLangDefault()
    {
        if (isGetData)
        {
            return langType == 0;
        }
        else
        {
            return PlayerPrefs.GetInt("LangType", (Application.systemLanguage == SystemLanguage.Korean)? 0:1 ) == 0;
        }
    }

    public static void ToggleLang()
    {
        // Any non-zero value counts as non-default, so 1 or 2 both become 0, and 0 becomes 1.
        langType = IsLangDefault() ? 1 : 0;
        PlayerPrefs.SetInt("LangType", langType);
    }

    public static void SetLangType(int langType)
    {
        PlayerPrefs.SetInt("LangType", langType);
        // The class-qualified name is needed because the parameter shadows the static field.
        PlayerPrefsManager.langType = langType;
    }

    // 음악 ------------------------
    public static bool IsOnMusic()
    {
        if (isGetData)
        {
            return musicOn == 1;
        }
        else
        {
            return PlayerPrefs.GetInt("MusicOn", 1) == 1;
        }
    }

    public static bool IsOnServerPush()
    {
        if (isGetData)
        {
            return serverPushOn == 1;
        }
        else
        {
            return PlayerPrefs.GetInt("serverPushOn", 1) == 1;
        }
        
    }

    public static void SetServerPush(bool isON)
    {
        serverPushOn = isON ? 1 : 0;
        PlayerPrefs.SetInt("serverPushOn", serverPushOn);       
    }

    public static void ToggleMusic()
    {
        // The new flag is stored before SoundManager.ChangeVolume is called.
        SetMusicOn(!IsOnMusic());
        SoundManager.instance.ChangeVolume();
    }

    public static void SetMusicOn(bool isON)
    {
        musicOn = isON ? 1 : 0;
        PlayerPrefs.SetInt("MusicOn", musicOn);
    }

	// 음향 ------------------------
	public static bool IsOnSFX ()
	{
        if (isGetData)
        {
            return sfxOn == 1;
        }
        else
        {
            return PlayerPrefs.GetInt("SFXOn", 1) == 1;
        }
	}

    public static void ToggleSound()
    {
        SetSFXOn(!IsOnSFX());
        SoundManager.instance.ChangeVolume();
    }

	public static void SetSFXOn (bool isON)
	{
        sfxOn = isON ? 1 : 0;
		PlayerPrefs.SetInt ("SFXOn", sfxOn);
	}

    /// <summary>
    /// 고유 ID 구하기
    /// </summary>
    /// <returns></returns>
    public static string GetUniqueID()
    {
        // Unity's per-device identifier; nothing here stores it in PlayerPrefs.
        return SystemInfo.deviceUniqueIdentifier;
    }
    #endregion

    #region 로그인 관련 함수
    /// <summary>
    /// 로그인 한 적이 있는지
    /// </summary>
    /// <returns></returns>
    public static bool IsAlreadyLogin()
    {
        if (isGetData)
        {
            return alreadyLogin == 1;
        }
        else
        {
            return PlayerPrefs.GetInt("AlreadyLogin", 0) == 1;
        }
    }

    public static bool IsHighbrowLogin()
    {
        if (isGetData)
        {
            return isHighbrowLogin == 1;
        }
        else
        {
            return PlayerPrefs.GetInt("IsHighbrowLogin", 0) == 1;
        }
    }
    /// <summary>
    /// 로그인 정보를 설정한다.
    /// </summary>
    public static void SetAlreadyLogin()
    {
        PlayerPrefs.SetInt("AlreadyLogin", 1);
        alreadyLogin = 1;
    }

    /// <summary>
    /// 로그인 정보를 초기화한다. - 로그인 재시작을 위함
    /// </summary>
    public static void ResetAlreadyLogin()
    {
        PlayerPrefs.SetInt("AlreadyLogin", 0);
        alreadyLogin = 0;
    }

    /// <summary>
    /// Records which login kind succeeded, defaulting to true, then marks that a login has
    /// happened.
    /// </summary>
    public static void LoginSuccess(bool highbrowLogin = true)
    {
        isHighbrowLogin = highbrowLogin ? 1 : 0;
        PlayerPrefs.SetInt("IsHighbrowLogin", isHighbrowLogin);  
        SetAlreadyLogin();
    }

    // 하이브로 인증 키
    public static string GetHighbrowAT()
    {
        string key = "HighbrowAT";
        string highbrowAT = string.Empty;
        // Returns an empty string when the key has never been written.
        if (PlayerPrefs.HasKey(key))
        {
            highbrowAT = PlayerPrefs.GetString(key);
        }

        return highbrowAT;
    }
    public static void SetHighbrowAT(string highbrowAT)
    {
        string key = "HighbrowAT";
        PlayerPrefs.SetString(key, highbrowAT);
    }

    // 하이브로 인증 ID
    public static string GetHighbrowId()
    {
        string key = "HighbrowId";
        string highbrowId = string.Empty;
        if (PlayerPrefs.HasKey(key))
        {
            highbrowId = PlayerPrefs.GetString(key);
        }

        return highbrowId;
    }
    public static void SetHighbrowId(string highbrowId)
    {
        string key = "HighbrowId";
        PlayerPrefs.SetString(key, highbrowId);
    }
    #endregion

    #region session 관련 함수
    /// <summary>
    /// 로그인한 쿠키 정보 설정.
    /// </summary>
    /// <param name="s"></param>
    public static void SetCookieInfo(string s)
    {
        cookie = s;
        PlayerPrefs.SetString("Cookie", cookie);
    }

    /// <summary>
    /// 로그인한 쿠키 정보
    /// </summary>
    /// <returns></returns>
    public static string GetCookieInfo()
    {
        if (isGetData)
        {
            return cookie;
        }
        else
        {
            return PlayerPrefs.GetString("Cookie", string.Empty);
        }
    }

    public static bool isValidCookieInfo()
    {
        // Any non-empty cookie counts as valid; its content is not checked.
        return string.Empty != GetCookieInfo();
    }
    #endregion

    public static void RemoveData()
    {
        // 모든 데이타 지우기
        RemovePlayerPrefsData();
        // Reloading right after deletion fills every field with its default and sets isGetData to
        // true again.
        GetPlayerPrefsData();
    }
}
