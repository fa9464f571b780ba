/*
 * Drives the settings popup: setup syncs four toggle groups to stored preferences and attaches
 * callbacks that write changes back, then hands off to the base PopupUI setup. The other public
 * methods are button handlers. The link, popup and service handlers play the btn_main click sound
 * first, while the ad, gold, animal, tower and item handlers act directly. Game-service actions
 * act at once when connected. Otherwise they call Connect and subscribe a one-shot handler to
 * OnPlayerConnected that unsubscribes itself before acting. Reset and backup run their work only
 * inside the OK delegate of a confirm popup.
 */
using UnityEngine;

public class EASettingPopup : PopupUI
{
	/// <summary>
	/// Its values are used as indexes into m_toggleButtons, so the array must hold the BGM, effect,
	/// push and language toggles in that order; None is never used as an index here.
	/// </summary>
	private enum ToggleType
	{
		BGMSound,
		EffectSound,
		Push,
		Language,
		None,
	}

	public dhToggleButtons[]	m_toggleButtons;
	public GameObject			m_couponObject;



	////////////////////////////////////////
	/////////////////세팅 함수들////////////////
	////////////////////////////////////////
	public override void SetPopupInfo( PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null )
	{
		if( m_toggleButtons != null )
		{
			// For both sound toggles, index 0 means on and index 1 means off, so enabled music
			// selects button 0.
			m_toggleButtons[ (int)ToggleType.BGMSound ].Select( PlayerPrefsManager.IsOnMusic() ? 0 : 1 );
			m_toggleButtons[ (int)ToggleType.BGMSound ].changeCallback = delegate( int index )
			{
				PlayerPrefsManager.SetMusicOn( index == 0 ? true : false );
				// RefreshStatus is called after the flag is saved, then music is either stopped or
				// restarted with bgm_main and 1f depending on the new setting.
				SoundManager.instance.RefreshStatus();
				if( !PlayerPrefsManager.IsOnMusic() ) SoundManager.instance.StopBgm();
				else SoundManager.instance.PlayBgm( SoundManager.SoundType.bgm, "bgm_main", 1f );
			};

			m_toggleButtons[ (int)ToggleType.EffectSound ].Select( PlayerPrefsManager.IsOnSFX() ? 0 : 1 );
			m_toggleButtons[ (int)ToggleType.EffectSound ].changeCallback = delegate( int index )
			{
				PlayerPrefsManager.SetSFXOn( index == 0 ? true : false );
				SoundManager.instance.RefreshStatus();
			};

			// The stored sleep-mode value is used directly as the toggle index, and it defaults to
			// 1 when the key is unset.
			m_toggleButtons[ (int)ToggleType.Push ].Select( PlayerPrefs.GetInt( EAUser.EA_SLEEPMODE_KEY, 1 ) );
			m_toggleButtons[ (int)ToggleType.Push ].changeCallback = delegate( int index )
			{
				// Index 0 sets the target frame rate to 30 and index 1 sets it to 60; the index is
				// also saved so the toggle shows it next time.
				Application.targetFrameRate = index == 0 ? 30 : 60;
				PlayerPrefs.SetInt( EAUser.EA_SLEEPMODE_KEY, index );
			};

			// The toggle index is the LangPack.LangType value, so the button order must match that
			// enum; the lobby UI is refreshed after switching.
			m_toggleButtons[ (int)ToggleType.Language ].Select( (int)LangPack.langCode );
			m_toggleButtons[ (int)ToggleType.Language ].changeCallback = delegate( int index )
			{
				LangPack.ChangeLangType( (LangPack.LangType)index );
				EALobbyUI.Instance.Refresh();
			};
		}

		// The coupon entry is visible only on Android and in the Windows editor.
		if( m_couponObject ) m_couponObject.SetActive( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor );

		base.SetPopupInfo( popupType, popupData, okAction, cancelAction, param );	
	}


	/// <summary>
	/// Only plays the click sound.
	/// </summary>
	public void onClickCredit()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );
	}

	public void onClickReset()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );

		CommonConfirmPopupData data = new CommonConfirmPopupData(LangPack.Get("ResetDataConfirmTitle"), LangPack.Get("Confirm"));
		PopupUI.ShowPopup( PopupType.CommonConfirmPopup, data, delegate()
		{
			// DeleteAll wipes every key, so LangType is read first and written back afterwards,
			// which keeps the chosen language across a reset.
			int curlangtype = PlayerPrefs.GetInt( "LangType", 0 );
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt( "LangType", curlangtype );

			Debug.Log( PlayerPrefs.GetString("EA_AnimalsKey") );
			// The UIManager and SoundManager objects are destroyed immediately, before the lobby
			// is unloaded and TitleScene is loaded.
			DestroyImmediate( UIManager.Instance.gameObject );			
			DestroyImmediate( SoundManager.instance.gameObject );
			Application.UnloadLevel( "EALobby" );
			Application.LoadLevel( "TitleScene" );
		} );
	}

	public void onClickFacebookButton()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );
		Application.OpenURL( "https://www.facebook.com/sampledev/?ref=bookmarks" );
	}

	public void onClickCafeButton()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );
		GLink.sharedInstance().startWidget();
	}

	public void onClickShowLeaderBoardButton()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );
		
		if( UM_GameServiceManager.Instance.IsConnected )
		{
			UM_GameServiceManager.Instance.ShowLeaderBoardUI( "Leaderboard_OperatingPeriod" );
		}
		else
		{
			UM_GameServiceManager.Instance.Connect();
			// Removing before adding keeps at most one subscription when the button is pressed
			// repeatedly while disconnected.
			UM_GameServiceManager.OnPlayerConnected -= onConnectedLeaderBoard;
			UM_GameServiceManager.OnPlayerConnected += onConnectedLeaderBoard;
		}
	}

	private void onConnectedLeaderBoard()
	{
		// Unsubscribes first so a later connection does not reopen the leaderboard.
		UM_GameServiceManager.OnPlayerConnected -= onConnectedLeaderBoard;
		UM_GameServiceManager.Instance.ShowLeaderBoardUI( "Leaderboard_OperatingPeriod" );
	}

	public void onClickMailButton()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );
		Application.OpenURL( "mailto:support@sampledev.example" );
	}

	public void onClickBackDataButton()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );
		
		CommonConfirmPopupData data = new CommonConfirmPopupData(LangPack.Get("BackupDataConfirmTitle"), LangPack.Get("Confirm"));
		PopupUI.ShowPopup( PopupType.CommonConfirmPopup, data, delegate()
		{
			// The connection check happens only after the user confirms the backup.
			if( UM_GameServiceManager.Instance.IsConnected )
			{
				backupData();
			}
			else
			{
				UM_GameServiceManager.Instance.Connect();
				UM_GameServiceManager.OnPlayerConnected -= onConnectedBackupData;
				UM_GameServiceManager.OnPlayerConnected += onConnectedBackupData;
			}			
		} );
	}

	private void onConnectedBackupData()
	{
		UM_GameServiceManager.OnPlayerConnected -= onConnectedBackupData;
		backupData();
	}

	/// <summary>
	/// Shows the indicator while all user save data goes to cloud Slot_1. The callback hides the
	/// indicator and shows a success or failure popup; the returned data string is not used.
	/// </summary>
	private void backupData()
	{
		CommonIndicatorManager.instance.Show();

		CloudManager.Instance.SaveData( CloudManager.DataType.Slot_1, EAUser.Instance.getAllSaveDatas(), delegate(bool isSuccess, string data)
		{
			CommonIndicatorManager.instance.Hide();

			if( isSuccess )
			{
				CommonConfirmPopupData successData = new CommonConfirmPopupData( LangPack.Get("DataBackup_Success"), LangPack.Get("Confirm") );
				PopupUI.ShowPopup( PopupType.CommonConfirmPopup, successData );
			}
			else
			{				
				CommonConfirmPopupData failData = new CommonConfirmPopupData( LangPack.Get("DataBackup_Fail"), LangPack.Get("Confirm") );
				PopupUI.ShowPopup( PopupType.CommonConfirmPopup, failData );
			}
		});
	}

	public void onClickHelpButton()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );
		PopupUI.ShowPopup( PopupType.EAHelpPopup );		
	}

	public void onClickReviewButton()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );

		// Other platforms open nothing, and on Android a store other than google or oneStore opens
		// nothing either.
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			Application.OpenURL("itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=APP_STORE_ID");
		}
		else if( Application.platform == RuntimePlatform.Android )
		{
			if( Config.store == Config.Store.google )
				Application.OpenURL("https://play.google.com/store/apps/details?id=ANDROID_PACKAGE_ID");
			else if( Config.store == Config.Store.oneStore )
				Application.OpenURL("http://onesto.re/ONESTORE_APP_ID");
		}
	}

	public void onClickMoreGames()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );
		Application.OpenURL("http://www.sampledev.example/games.html");
	}

	public void onClickCoupon()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false );
		PopupUI.ShowPopup( PopupType.EACouponPopup );
	}

	public void onClickUnityAdsTest()
	{
		// The first argument is true here and false in onClickAdmobTest; the result callback
		// ignores the outcome.
		EAAdvertisements.instance.ShowAd( true, delegate( bool adSuccess ){ }, "rewardedVideo" );
	}

	public void onClickAdmobTest()
	{
		EAAdvertisements.instance.ShowAd( false, delegate( bool adSuccess ){ }, "rewardedVideo" );
	}

	public void onClickAddGold()
	{
		// Adds 10000 gold and 10000 god stones.
		EAUser.Instance.AddGold( 10000 );
		EAUser.Instance.AddGodStone( 10000 );
	}

	public void onClickAppendAnimal1()
	{
		// Each append handler builds an animal from a fixed table ID (1, 25, 59, 94 or 145) with a
		// fresh key from UseAnimalKey, sets enchant to 30 and adds it.
		EAAnimal animal = new EAAnimal( EAAnimalTable.GetData(1), EAUser.Instance.UseAnimalKey() );
		animal.enchant = 30;
        EAUser.Instance.AddAnimal( animal, true );
	}

	public void onClickAppendAnimal2()
	{
		EAAnimal animal = new EAAnimal( EAAnimalTable.GetData(25), EAUser.Instance.UseAnimalKey() );
		animal.enchant = 30;
		EAUser.Instance.AddAnimal( animal, true );
	}
	public void onClickAppendAnimal3()
	{
		EAAnimal animal = new EAAnimal( EAAnimalTable.GetData(59), EAUser.Instance.UseAnimalKey() );
		animal.enchant = 30;
		EAUser.Instance.AddAnimal( animal, true );
	}
	public void onClickAppendAnimal4()
	{
		EAAnimal animal = new EAAnimal( EAAnimalTable.GetData(94), EAUser.Instance.UseAnimalKey() );
		animal.enchant = 30;
		EAUser.Instance.AddAnimal( animal, true );
	}
	public void onClickAppendAnimal5()
	{
		EAAnimal animal = new EAAnimal( EAAnimalTable.GetData(145), EAUser.Instance.UseAnimalKey() );
		animal.enchant = 30;
		EAUser.Instance.AddAnimal( animal, true );
	}

	public void onClickResetTower()
	{
		// Sets tower back to 1 and saves it.
		EAUser.Instance.tower = 1;
		EAUser.Instance.SaveTower();
	}

	public void onClickItem()
	{
		// Adds 100 of each item ID from 1 to 12.
		for (int i=0; i<12; i++)
		{
			EAUser.Instance.AddItem( i + 1, 100 );
		}
	}
}
