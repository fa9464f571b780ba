/*
 * Holds the single player profile and keeps each part of it in PlayerPrefs: gold and stones in
 * secured variables, owned animals grouped by table id, item counts, the representative animal and
 * a cached strongest animal, the tutorial step, achievements, the gift-box time and a five-slot
 * weekly raid deck. loadDatas() must run before anything else reads the profile. It restores the
 * animals before the parts that find animals by key. Every method that changes state saves its own
 * part at once and refreshes the lobby or top menu. getAllSaveDatas and loadDatas(string) move all
 * stored keys as one JSON object, and the nickname and version requests go through EAWWW behind a
 * loading indicator.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using SGuard;
using MiniJSON;

/// <summary>
/// Shared through Instance; other types call its methods to change currencies, animals and items,
/// and those methods save the changed part immediately.
/// </summary>
public class EAUser : Nullable
{
	/// <summary>
	/// PlayerPrefs key for the counter behind UseAnimalKey, which gives every animal a unique Key.
	/// </summary>
	static string SAVE_ANIMALKEY = "EA_Save_AnimalKey";

	public static float PreTimeScale;

	/// <summary>
	/// Stays empty until GetServerVersion gets a nonzero result from the server.
	/// </summary>
	public string ServerVersion = string.Empty;

    #region property

    #region Persistence
    /// <summary>
    /// Set only through EquipAnimal or loadRepresentativeAnimal, and cleared by RemoveAnimal when
    /// that animal leaves the collection.
    /// </summary>
    private EAAnimal m_representativeAnimal;
    /// <summary>
    /// Cached answer of HighPowerAnimal; it is recomputed only when isNewAnimal is true.
    /// </summary>
    private EAAnimal m_highPowerAnimal;
    private TutorialData m_selectTutorialData;
    /// <summary>
    /// Popup for the current tutorial step, kept so completeTutorial can hide it.
    /// </summary>
    private PopupUI m_tutorialPopup;
	#endregion

    #region In Game
    /// <summary>
    /// Read and written only through the gold property, so the stored value never changes without
    /// the secure wrapper.
    /// </summary>
    protected CSecureVar<long> se_gold = new CSecureVar<long>(0);
	protected CSecureVar<long> se_godStone = new CSecureVar<long>(0);
	/// <summary>
	/// Key is the table id (Data.id); each list holds every owned copy of that kind, told apart by
	/// their unique Key.
	/// </summary>
	protected Dictionary<int, List<EAAnimal>> m_animals = new Dictionary<int, List<EAAnimal>>();
    /// <summary>
    /// Current tower floor; after LoadTower it is at least 1.
    /// </summary>
    public int tower = 1;
    /// <summary>
    /// Item count per item id; a missing id counts as zero in GetItemCount.
    /// </summary>
    protected Dictionary<int, CSecureVar<int>> m_items = new Dictionary<int, CSecureVar<int>>();

    /// <summary>
    /// Starts true and saveAnimals sets it again, so the first HighPowerAnimal read after any
    /// change to the collection rescans every animal.
    /// </summary>
    private bool isNewAnimal = true;

    #endregion

    #endregion

    /// <summary>
    /// The rank keys are not read by this class except when the save is exported and imported.
    /// </summary>
    public static string EA_RANK_KEY = "EA_RankKey";
	public static string EA_RANK2_KEY = "EA_Rank2Key";
	public static string EA_WEALTH_KEY = "EA_WealthKey";
    public static string EA_FREEGOLDDATE_KEY = "EA_FreeGoldDateKey";
    public static string EA_NICKNAME_KEY = "EA_NicknameKey";
    public static string SAVE_SELECTTUTORIAL_KEY = "EA_SaveSelectTutorialKey";
    public static string EA_DUNGEON_AUTO_RETRY_KEY = "EA_SaveDungeonAutoRetryKey";
    public static string EA_SLEEPMODE_KEY = "EA_SaveSleepModeKey";
    public static string SAVE_SHOW_REVIEW_POPUP_KEY = "SaveShowReviewPopupKey";

    private static EAUser _instance;
    /// <summary>
    /// Created on first read and then reused for the rest of the session.
    /// </summary>
    private static EAUser instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EAUser();
            }

            return _instance;
        }
    }

    public static EAUser Instance
    {
        get
        {
            return instance;
        }
    }

    private const string EA_SAVE_ANIMALS_KEY = "EA_AnimalsKey";
	private const string EA_TOWER_KEY = "EA_TowerKey";
	private const string EA_ITEMS_KEY = "EA_ItemsKey";
	private const string REPRESENTATIVE_ANIMAL_KEY = "EA_RepresentativeAnimalKey";
    private const string SAVE_ACHIEVEMENTS_KEY = "Save_AchievementKey";
	private const string EA_GODSTONE_KEY = "EA_SaveGodStoneKey";
    /// <summary>
    /// Kept as a string because gold is stored as text and read back with long.Parse.
    /// </summary>
    private const string DEFAULT_GOLD = "5000";
	/// <summary>
	/// Value stored in place of a tutorial id to mark the tutorial as finished;
	/// loadSelectTutorialData checks for it.
	/// </summary>
	private const int COMPLETE_TUTORIAL_KEY = -10;
    private const string SAVE_GIFT_BOX_KEY = "SaveGiftBoxKey";

	/// <summary>
	/// m_weekRaidDeck is allocated with this length when the profile is created, so changing this
	/// static later does not resize an existing deck.
	/// </summary>
	public static int DEFAULT_WEEK_RAID_DECK_COUNT = 5;
	public static string SAVE_WEEK_RAID_DECK_KEY = "SaveWeekRaidDeckKey";

    /// <summary>
    /// MinValue means no gift-box time has been recorded yet.
    /// </summary>
    private DateTime m_giftBoxLastTime = DateTime.MinValue;

	/// <summary>
	/// Slots hold the same EAAnimal objects that are in m_animals, and a null slot is empty;
	/// RemoveAnimal finds an animal here by reference.
	/// </summary>
	private EAAnimal[] m_weekRaidDeck = new EAAnimal[DEFAULT_WEEK_RAID_DECK_COUNT];
    public EAAnimal[] WeekRaidDeck
	{
		get
		{
			return m_weekRaidDeck;
		}
	}

	/// <summary>
	/// Restores the whole profile. loadAnimals must run before loadRepresentativeAnimal,
	/// LoadFruitItemEquipAnimals and loadWeekRaidDeck, because these look up saved keys through
	/// GetAnimal. loadSelectTutorialData must follow loadRepresentativeAnimal, because it inspects
	/// RepresentativeAnimal.
	/// </summary>
	public void loadDatas()
	{
		// A first run is detected when neither the item list, the gold key nor the animal list
		// has ever been written.
		bool isFirstLoadData = true;
		if (PlayerPrefs.HasKey (EA_ITEMS_KEY) || PlayerPrefs.HasKey (EA_WEALTH_KEY) || PlayerPrefs.HasKey (EA_SAVE_ANIMALS_KEY)) 
		{
			isFirstLoadData = false;
		}

        EAFruitItemManager.Instance.Load();
        // The key counter is restored before any animal can be created, so a starter or reward
        // animal never reuses an existing Key.
        loadAnimalKey();
        loadAnimals();
        loadRepresentativeAnimal();
        EAFruitItemManager.Instance.LoadFruitItemEquipAnimals();
		loadItems ();
		LoadTower ();
		loadGoldData ();
		loadGodStoneData ();
		loadNickname();
        loadSelectTutorialData();
        loadAchievements();
        loadGiftBoxLastTime();
		loadWeekRaidDeck ();
		WeekRaidTicketManager.Instance.loadWeekRaidTicket ();

        // Cleared right before LoadData is called.
        AttendanceManager.Instance.isLoadData = false;
        AttendanceManager.Instance.LoadData();

		// A new player gets the animal with table id 1, saved at once. AddAnimal with isSave also
		// counts it toward the grade achievement.
		if (isFirstLoadData) 
		{
			AddAnimal (new EAAnimal (EAAnimalTable.GetData (1), UseAnimalKey ()), true);
		}
	}

    #region GetNickname
    /// <summary>
    /// Changes only after the server accepts a name in SetNickname, or through loadNickname.
    /// </summary>
    public string Nickname { get; protected set; }

    public void loadNickname()
    {
        Nickname = PlayerPrefs.GetString(EA_NICKNAME_KEY, string.Empty);
    }

    public void saveNickname()
    {
        PlayerPrefs.SetString(EA_NICKNAME_KEY, Nickname);
    }

    /// <summary>
    /// Posts the device id and the requested name. A result of 0 shows the duplicate-name popup and
    /// keeps the old name; any other result stores the name and updates the lobby. The callback
    /// gets true only when the name was accepted, and false on rejection or on a failed or empty
    /// response.
    /// </summary>
    public void SetNickname(string nickname, Action<bool> finishedCallback)
    {
        // Shown here and hidden as the first step of the response callback, so every outcome
        // removes it.
        CommonIndicatorManager.instance.Show();

        WWWForm data = new WWWForm();
        data.AddField("deviceId", EAWWW.instance.GetDeviceID());
        data.AddField("nickname", nickname);
        EAWWW.instance.Send("http://api.game.example/youranimal_nickname.php", data,
            (bool success, string _data) =>
            {
                CommonIndicatorManager.instance.Hide();
                Debug.Log(_data);

                if (success && 0 < _data.Length)
                {
                    Dictionary<string, object> root = Json.Deserialize(_data) as Dictionary<string, object>;
                    // MiniJSON returns numbers as long, so the value is unboxed to long before
                    // narrowing; a direct cast to int from object would throw.
                    int result = (int)((long)root["result"]);
                    if (result == 0)
                    {
                        CommonAlertPopupData popupData = new CommonAlertPopupData(LangPack.Get("EqualsNickname"));
                        PopupUI.ShowPopup(PopupType.CommonAlertPopup, popupData);
                    }
                    else
                    {
                        Nickname = nickname;
                        saveNickname();
                        EALobbyUI.Instance.UpdateNickname();
                    }

                    if (finishedCallback != null)
                    {
                        finishedCallback(result != 0);
                    }
                }
                else
                {
                    CommonAlertPopupData popupData = new CommonAlertPopupData("Server Error");
                    PopupUI.ShowPopup(PopupType.CommonAlertPopup, popupData);

                    if (finishedCallback != null)
                    {
                        finishedCallback(false);
                    }
                }
            });
    }
    #endregion
    
    #region Server Version
    /// <summary>
    /// Sends only the OS name. A nonzero result stores root["version"] in ServerVersion; a result
    /// of 0 or a failure leaves it as it was.
    /// </summary>
    public void GetServerVersion(Action finishedCallback)
    {
        CommonIndicatorManager.instance.Show();

        WWWForm data = new WWWForm();
        data.AddField("os", "Android");
		EAWWW.instance.Send("http://api.game.example/youranimal_version.php", data,
            (bool success, string _data) =>
            {
                CommonIndicatorManager.instance.Hide();

                if (success && 0 < _data.Length)
                {
                    Dictionary<string, object> root = Json.Deserialize(_data) as Dictionary<string, object>;
                    int result = (int)((long)root["result"]);
                    if (result == 0)
                    {
                        CommonAlertPopupData popupData = new CommonAlertPopupData(LangPack.Get("EqualsNickname"));
                        PopupUI.ShowPopup(PopupType.CommonAlertPopup, popupData);
                    }
                    else
                    {
                        ServerVersion = (string)root["version"];
                    }
                }
                else
                {
                    CommonAlertPopupData popupData = new CommonAlertPopupData("Server Error");
                    PopupUI.ShowPopup(PopupType.CommonAlertPopup, popupData);
                }

                // Unlike SetNickname, the callback runs after every outcome, including server
                // errors, so callers can always continue.
                if (finishedCallback != null)
                {
                    finishedCallback();
                }
            });
    }
    #endregion

    #region Gold System

    public long gold
	{
		get
		{
			return se_gold.Get ();
		}
		set
		{
			se_gold.Set (value);
		}
	}

	public void loadGoldData()
	{
		// A missing key parses DEFAULT_GOLD, so a new profile starts with 5000 gold.
		gold = long.Parse (PlayerPrefs.GetString (EA_WEALTH_KEY, DEFAULT_GOLD));
		// The top menu may not exist yet while loading, so it is checked here; UseGold and AddGold
		// call Refresh without a check and expect it to exist.
		if( EATopMenu.Instance )
			EATopMenu.Instance.Refresh ();
	}

	public void saveGoldData()
	{
		PlayerPrefs.SetString (EA_WEALTH_KEY, gold.ToString());
	}

	/// <summary>
	/// Deducts only when the balance covers the cost. For example, gold 300 and v 500 returns false
	/// and changes nothing, while gold 800 and v 500 leaves 300, saves it and returns true.
	/// </summary>
	public bool UseGold(int v)
	{
        if (gold >= v)
        {
            gold = gold - v;
            EATopMenu.Instance.Refresh();

            saveGoldData();
            return true;
        }

		return false;
	}

	/// <summary>
	/// Adds, saves and refreshes in one step; there is no upper limit.
	/// </summary>
	public void AddGold(int v)
	{
        gold = gold + v;

        saveGoldData();
        EATopMenu.Instance.Refresh();
    }
	#endregion

	#region God Stone
	/// <summary>
	/// The setter is protected, so code outside this type changes stones only through AddGodStone
	/// and UseGodStone, which both save.
	/// </summary>
	public long godStone
	{
		get
		{
			return se_godStone.Get ();
		}
		protected set
		{
			se_godStone.Set (value);
		}
	}

	public void loadGodStoneData()
	{
		// A missing key reads as zero stones.
		godStone = long.Parse (PlayerPrefs.GetString (EA_GODSTONE_KEY, "0"));
		if( EATopMenu.Instance )
			EATopMenu.Instance.Refresh ();
	}

	public void saveGodStoneData()
	{
		PlayerPrefs.SetString (EA_GODSTONE_KEY, godStone.ToString());
	}

	/// <summary>
	/// Same check-then-deduct pattern as UseGold: false leaves the balance and the save untouched.
	/// </summary>
	public bool UseGodStone(int v)
	{
		if (godStone >= v) 
		{
			godStone = godStone - v;
			EATopMenu.Instance.Refresh ();

			saveGodStoneData ();
			return true;
		}

		return false;
	}

	public void AddGodStone (int v)
	{
		godStone = godStone + v;
		saveGodStoneData ();
		EATopMenu.Instance.Refresh ();
	}
	#endregion

	#region Animal Management
	/// <summary>
	/// Last Key handed out; 0 means none has been issued yet.
	/// </summary>
	public int AnimalKey { get; protected set; }
    private void loadAnimalKey()
    {
        AnimalKey = PlayerPrefs.GetInt(SAVE_ANIMALKEY, 0);
    }
    private void saveAnimalKey()
    {
        PlayerPrefs.SetInt(SAVE_ANIMALKEY, AnimalKey);
    }

    /// <summary>
    /// Increments before returning, so the first key is 1. The counter is saved right away, so a
    /// key is never issued twice across restarts, even if the new animal itself is never saved.
    /// </summary>
    public int UseAnimalKey()
    {
        ++AnimalKey;
        saveAnimalKey();

        return AnimalKey;
    }

    public Dictionary<int, List<EAAnimal>> Animals
    {
        get
        {
            return m_animals;
        }
    }

    /// <summary>
    /// With isSave false (as in loadAnimals), the animal is only added to memory. With isSave true,
    /// it also counts toward an achievement and the whole collection is written.
    /// </summary>
    public void AddAnimal(EAAnimal animal, bool isSave = false)
    {
        if (m_animals.ContainsKey(animal.Data.id))
        {
            // A key may be present with a null list; a new list is made for it instead of adding
            // to null.
            if (m_animals[animal.Data.id] == null)
            {
                m_animals[animal.Data.id] = new List<EAAnimal>();
                m_animals[animal.Data.id].Add(animal);
            }
            else
            {
                m_animals[animal.Data.id].Add(animal);
            }
        }
        else
        {
            var list = new List<EAAnimal>();
            list.Add(animal);

            m_animals.Add(animal.Data.id, list);
        }

        if (isSave)
        {
            // Grade is mapped onto the achievement enum by subtracting one, so grade 1 counts
            // toward enum value 0 and grade 3 toward value 2.
            addAchievementValue((EAAchievementData.AchievementType)(animal.Data.Grade - 1), 1);

            saveAnimals();
        }
    }

    /// <summary>
    /// The data is tested through its bool conversion before gold is charged. A new Key is taken
    /// only after UseGold succeeds, so a failed purchase consumes nothing.
    /// </summary>
    public bool BuyAnimal(EAAnimalData data)
    {
        if (data && Instance.UseGold(data.Price))
        {
            AddAnimal(new EAAnimal(data, UseAnimalKey()), true);
            
            CommonAlertPopupData popupData = new CommonAlertPopupData(LangPack.Get("popup_text_buy_animal"));
            PopupUI.ShowPopup(PopupType.CommonAlertPopup, popupData);

            return true;
        }

        return false;
    }
	
	/// <summary>
	/// Linear search across all kinds for the unique Key; returns null when no owned animal has it.
	/// </summary>
	public EAAnimal GetAnimal(int key)
	{
        foreach (var animals in m_animals)
        {
            for (int i = 0; i < animals.Value.Count; i++)
            {
                if (animals.Value[i].Key == key)
                {
                    return animals.Value[i];
                }
            }
        }
       
        return null;
	}

	/// <summary>
	/// Rebuilds the collection from a flat JSON array of per-animal dictionaries and regroups it by
	/// Data.id through AddAnimal. An empty or missing save leaves no animals.
	/// </summary>
	public void loadAnimals()
    {
        m_animals.Clear();

        var animalsSerialize = PlayerPrefs.GetString(EA_SAVE_ANIMALS_KEY, string.Empty);
        if (0 < animalsSerialize.Length)
        {
            List<object> root = Json.Deserialize(animalsSerialize) as List<object>;
            foreach (Dictionary<string, object> data in root)
            {
                var animal = new EAAnimal(data);
                AddAnimal(animal);
            }
        }
	}

	/// <summary>
	/// Writes every animal of every kind into one flat array; the grouping by id is rebuilt on
	/// load.
	/// </summary>
	public void saveAnimals()
    {
        var root = new List<Dictionary<string, object>>();

        foreach (var animals in m_animals)
        {
            foreach (var animal in animals.Value)
            {
                root.Add(animal.getSaveData());
            }
        }

        var animalsSerialize = Json.Serialize(root);
        PlayerPrefs.SetString(EA_SAVE_ANIMALS_KEY, animalsSerialize);
        // Marks the cached strongest animal as stale after any saved change to the collection.
        isNewAnimal = true;
    }
	/// <summary>
	/// Pays the animal's Price before removing it. Passing isRefresh false lets a caller sell
	/// several animals and refresh the lobby once.
	/// </summary>
	public void SellAnimal(EAAnimal animal, Action finishedCallback, bool isRefresh = true)
	{
		Instance.AddGold (animal.Price);
		RemoveAnimal (animal);

		// 팀 리스트 UI Refresh
		if( isRefresh )
			EALobbyUI.Instance.Refresh ();

		if( finishedCallback != null )
			finishedCallback();
	}

    /// <summary>
    /// Removes every reference to the animal before dropping it: the representative slot, its
    /// equipped fruit items and any raid deck slots. The collection is saved last.
    /// </summary>
    public void RemoveAnimal(EAAnimal animal)
    {
        if (m_representativeAnimal != null && m_representativeAnimal.Key == animal.Key)
        {
            m_representativeAnimal = null;
            EALobbyUI.Instance.Refresh();
        }
        foreach (var item in animal.EquipFruitItems)
        {
            if (item.Value != null)
            {
                item.Value.UnEquip(false);
            }
        }
        // Fruit items are saved once, after all of them have been unequipped.
        EAFruitItemManager.Instance.saveFruitItems();

        // Every slot holding this exact object is cleared, and each clear saves the deck.
        for (int i = 0; i < m_weekRaidDeck.Length; i++)
        {
            if (m_weekRaidDeck[i] == animal)
            {
                DeleteWeekRaidDeck(i);
            }
        }
        
        // The kind's list stays in the dictionary even when it becomes empty.
        if (m_animals.ContainsKey(animal.Data.id))
        {
            m_animals[animal.Data.id].Remove(animal);
        }
        
        saveAnimals();
    }

	/// <summary>
	/// Needs a fully enchanted animal and AdvancementValue units of the item tied to its unit type.
	/// For example, with AdvancementValue 10 and 12 held, 10 are used and 2 remain. The result is
	/// AdvancementAnimalID when it is set, or else a random animal one grade higher. It returns
	/// null when any check fails.
	/// </summary>
	public EAAnimal AdvancementAnimal(EAAnimal animal)
	{
		if (!animal.isMaxEnchant)
			return null;

		// 레벨업 비용 확인
		int itemID = EAItemTable.GetItemID (animal.Data.unitType);
		if (animal.Data.AdvancementValue <= GetItemCount (itemID))
		{
			if (UseItem(itemID, animal.Data.AdvancementValue))
			{
                addAchievementValue(EAAchievementData.AchievementType.ClassUp, 1);

                // 기존꺼 제거
                // 새로운거
                EAAnimal advancementAnimal = null;

				if (animal.Data.AdvancementAnimalID != 0)
				{
                    advancementAnimal = new EAAnimal(EAAnimalTable.GetData(animal.Data.AdvancementAnimalID), UseAnimalKey());
				}
				else
				{
                    advancementAnimal = new EAAnimal(EAAnimalTable.GetRandomAnimal(animal.Data.Grade + 1), UseAnimalKey());
				}

				// The old animal is removed before the new one is added and equipped, so a
				// representative cleared by RemoveAnimal is immediately replaced.
				RemoveAnimal(animal);

				if (advancementAnimal)
				{
					AddAnimal(advancementAnimal, true);
					EquipAnimal(advancementAnimal);

					EALobbyUI.Instance.Refresh();
				}

                return advancementAnimal;
			}
            else
            {
                return null;
            }
		}

        return null;
	}

	/// <summary>
	/// Fuses two fully enchanted animals of the same grade into a random animal one grade higher,
	/// which becomes the representative. The new animal is added before the two old ones are
	/// removed.
	/// </summary>
	public EAAnimal ComposeAnimal(EAAnimal animal1, EAAnimal animal2)
	{
		if (!animal1.isMaxEnchant || !animal2.isMaxEnchant)
			return null;

		// 같은 등급인지 확인
		if (animal1.Data.Grade != animal2.Data.Grade)
			return null;

		// 기존꺼 제거
		// 새로운거

        addAchievementValue(EAAchievementData.AchievementType.Fusion, 1);

        EAAnimal substituteAnimal = new EAAnimal(EAAnimalTable.GetRandomAnimal(animal1.Data.Grade + 1), UseAnimalKey());
		AddAnimal (substituteAnimal, true);
		
		RemoveAnimal (animal1);
		RemoveAnimal (animal2);

		EquipAnimal (substituteAnimal);

		EALobbyUI.Instance.Refresh ();

        return substituteAnimal;
    }

    #region Tower 리워드
    /// <summary>
    /// Grants the floor's gold, one animal of the floor's AnimalID, and RewardGemValue of that
    /// animal's unit-type item. It then writes the current tower value without changing it.
    /// </summary>
    public void GetTowerReward(EATowerData towerData)
	{
		EAUser.Instance.AddGold (towerData.RewardGold);
		EAAnimalData animalData = EAAnimalTable.GetData (towerData.AnimalID);
		int itemID = EAItemTable.GetItemID (animalData.unitType);

		EAUser.Instance.AddAnimal (new EAAnimal (animalData, EAUser.Instance.UseAnimalKey ()), true);
		AddItem (itemID, towerData.RewardGemValue);

		SaveTower ();
	}
	#endregion
	#endregion

	#region Tower System

	public void LoadTower()
    {
        // A stored value of 0 or below reads as floor 1.
        tower = Mathf.Max(1, PlayerPrefs.GetInt(EA_TOWER_KEY, 1));
    }

    public void SaveTower()
    {
        PlayerPrefs.SetInt(EA_TOWER_KEY, tower);
    }
	#endregion

	#region Item System

	public Dictionary<int, CSecureVar<int>> Items
	{
		get
		{
			return m_items;
		}
	}

	public int GetItemCount(int id)
	{
		if (m_items.ContainsKey (id)) {
			return m_items[id].Get();
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Converts a unit type to its item id and returns that item's count.
	/// </summary>
	public int GetItemCount(EAAnimalData.UnitType unitType)
	{
		int itemID = EAItemTable.GetItemID (unitType);
		return GetItemCount (itemID);
	}

	/// <summary>
	/// Creates the entry on first gain and writes the whole item list on every call.
	/// </summary>
	public void AddItem(int id, int value)
	{
		if (m_items.ContainsKey (id)) {
			m_items[id].Set (m_items[id].Get() + value);
		} else {
			m_items.Add (id, new CSecureVar<int>(value));
		}
        saveItems();
    }

    /// <summary>
    /// Returns false only when the id has never been added. Callers such as AdvancementAnimal check
    /// GetItemCount before calling it.
    /// </summary>
    public bool UseItem(int id, int value)
    {
        if (m_items.ContainsKey(id))
        {
            m_items[id].Set(m_items[id].Get() - value);
            saveItems();

            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads a JSON array of {ID, Value} entries; MiniJSON numbers arrive as long. An empty or
    /// missing save leaves no items.
    /// </summary>
    public void loadItems()
    {
		m_items.Clear ();

		var itemsSerialize = PlayerPrefs.GetString(EA_ITEMS_KEY, string.Empty);
		if (0 < itemsSerialize.Length)
		{
			List<object> root = Json.Deserialize(itemsSerialize) as List<object>;
			foreach( Dictionary<string, object> data in root )
			{
				// Dictionary.Add throws if the saved data repeats an ID.
				m_items.Add( (int)((long)data["ID"]), new CSecureVar<int>((int)((long)data["Value"]) ));
			}
		}
    }

	public void saveItems()
	{
		var root = new List<Dictionary<string, object>> ();

		foreach( KeyValuePair<int, CSecureVar<int>> item in m_items )
		{
			var itemData = new Dictionary<string, object>();
			itemData.Add ("ID", item.Key);
			itemData.Add ("Value", item.Value.Get());
			root.Add (itemData);
		}
		
		var itemsSerialize = Json.Serialize(root);
        PlayerPrefs.SetString(EA_ITEMS_KEY, itemsSerialize);
	}

	/// <summary>
	/// Turns CombinationMaterialValue units of itemID into one unit of CombinationProductID. For
	/// example, a cost of 5 with 12 held leaves 7 and adds 1 product. It returns false when the
	/// item is not held, has no recipe (product id 0) or is too scarce.
	/// </summary>
	public bool CombinationItem(int itemID)
	{
		if (m_items.ContainsKey (itemID)) 
		{
			EAItemData itemData = EAItemTable.GetData (itemID);
            if (itemData && itemData.CombinationProductID != 0)
            {
                var itemValue = m_items[itemID].Get();
                if (itemData.CombinationMaterialValue <= itemValue)
				{
					m_items[itemID].Set(itemValue - itemData.CombinationMaterialValue);
					AddItem(itemData.CombinationProductID, 1);

					saveItems();
					return true;
				}
			}
		}

		return false;
	}

    #endregion

    #region Equip System
    public EAAnimal RepresentativeAnimal
	{ 
		get
		{
			return m_representativeAnimal;
		}
	}

	/// <summary>
	/// A null animal clears the slot in memory, but saveRepresentativeAnimal writes nothing for
	/// null, so the previously stored key stays.
	/// </summary>
	public void EquipAnimal(EAAnimal animal)
	{
		m_representativeAnimal = animal;
		saveRepresentativeAnimal ();
	}

	public void loadRepresentativeAnimal()
	{
		m_representativeAnimal = null;

		// -1 marks that no representative was ever saved.
		int savedRepresentativeAnimalKey = PlayerPrefs.GetInt (REPRESENTATIVE_ANIMAL_KEY, -1);
		if (savedRepresentativeAnimalKey != -1) 
		{
			// If the saved key no longer matches an owned animal, GetAnimal returns null and the
			// representative stays empty.
			EquipAnimal( GetAnimal(savedRepresentativeAnimalKey) );
		}
	}

	public void saveRepresentativeAnimal()
	{
		if (m_representativeAnimal != null) 
		{
            PlayerPrefs.SetInt(REPRESENTATIVE_ANIMAL_KEY, m_representativeAnimal.Key);
        }
	}
    #endregion

    #region Battle System
    /// <summary>
    /// When stale, scans every animal and keeps the first one with the highest power, truncated to
    /// int; ties keep the earlier one. If no animal has power above zero, the previous cached value
    /// (initially null) is returned.
    /// </summary>
    public EAAnimal HighPowerAnimal
	{
		get
		{
            if (isNewAnimal)
            {
                isNewAnimal = false;
                int highPower = 0;

                foreach (var animals in m_animals)
                {
                    for(int i = 0; i < animals.Value.Count;i++)
                    {
                        int power = (int)animals.Value[i].power;
                        if (highPower < power)
                        {
                            highPower = power;
                            m_highPowerAnimal = animals.Value[i];
                        }
                    }
                }
                   
            }
            return m_highPowerAnimal;
		}
	}

	/// <summary>
	/// Builds a battle opponent from the table, sorted by ascending AP, near the AP of the player's
	/// strongest animal. The opponent is then enchanted toward that animal's power.
	/// </summary>
	public EAAnimal GetVsEnemy()
	{
		EAAnimal myAnimal = HighPowerAnimal;

		List<EAAnimalData> animalDatas = new List<EAAnimalData> (EAAnimalTable.Datas);
		animalDatas.Sort ((x, y)=> x.AP < y.AP ? -1 : 1);

        int searchStartIndex = -1;
        int searchEndIndex = -1;

        for (int i = 0; i < animalDatas.Count; i++)
        {
            // The first entry with matching AP sets the window start one entry lower, clamped at
            // 0.
            if (animalDatas[i].AP == myAnimal.Data.AP)
            {
                if (searchStartIndex == -1)
                {
                    searchStartIndex = Mathf.Max(0, i - 1);
                }
                else if (searchEndIndex == -1)
                {
                    // A later matching entry that ends its AP run sets the window end one entry
                    // past it, or five past it for a fully enchanted animal. Example: APs
                    // [10,20,20,30] with my AP 20 give start 0 at i=1, then end min(3,2+1)=3 at
                    // i=2.
                    if ((i + 1 < animalDatas.Count) && (0 < i) && (animalDatas[i + 1].AP > myAnimal.Data.AP))
                    {
                        searchEndIndex = Mathf.Min(animalDatas.Count - 1, i + (myAnimal.isMaxEnchant ? 5 : 1));
                        break;
                    }
                }
            }
        }
        // With only one matching entry, or none, the window runs to the last table entry.
        if (searchEndIndex == -1)
        {
            searchEndIndex = animalDatas.Count - 1;
        }
            
        // Integer Random.Range excludes its upper bound, hence the +1. A fully enchanted animal
        // draws from the six entries ending at searchEndIndex instead of from searchStartIndex.
        int index = UnityEngine.Random.Range(myAnimal.isMaxEnchant ? searchEndIndex - 5 : searchStartIndex, searchEndIndex + 1);
		// The opponent uses Key 0 and the VsEnemy type, and it is never added to the collection.
		EAAnimal vsAnimal = new EAAnimal (animalDatas [index], 0, EAAnimal.UnitType.VsEnemy);
        vsAnimal.SimilarPowerEnchant(myAnimal.power);

		return vsAnimal;
	}
	#endregion

    #region Tutorial
    public TutorialData selectTutorialData
    {
        get
        {
            return m_selectTutorialData;
        }
    }
	/// <summary>
	/// Stores the step's SaveID only when it is nonzero, so steps without a SaveID never overwrite
	/// the saved progress.
	/// </summary>
	public void saveSelectTutorialData()
	{
		if (m_selectTutorialData && 0 != m_selectTutorialData.SaveID)
		{
            PlayerPrefs.SetInt(SAVE_SELECTTUTORIAL_KEY, m_selectTutorialData.SaveID);
        }
	}

	/// <summary>
	/// With a saved step, the tutorial resumes only at stored id 7 while the representative exists
	/// and is unenchanted; any other stored value, including COMPLETE_TUTORIAL_KEY, leaves no
	/// tutorial. With nothing saved, step 1 starts only when there is no representative animal.
	/// </summary>
	public void loadSelectTutorialData()
	{
		m_selectTutorialData = null;

		if (PlayerPrefs.HasKey (SAVE_SELECTTUTORIAL_KEY)) 
		{
			int tutorialSaveID = PlayerPrefs.GetInt (SAVE_SELECTTUTORIAL_KEY, 1);

			if (tutorialSaveID != COMPLETE_TUTORIAL_KEY) 
			{
				if (tutorialSaveID == 7 && RepresentativeAnimal && RepresentativeAnimal.enchant == 0) 
				{
					m_selectTutorialData = TutorialTable.GetData (tutorialSaveID);
				}
			}
		} 
		else 
		{
			if (RepresentativeAnimal == null) 
			{
				m_selectTutorialData = TutorialTable.GetData (1);
			}
		}
	}

	/// <summary>
	/// Position steps open a popup and wait for outside code to advance them. Popup steps complete
	/// and advance on close, so consecutive Popup steps run as a chain. A null step or any other
	/// type shows nothing.
	/// </summary>
	public void ShowTutorial()
	{
		if (m_selectTutorialData != null) 
		{
			if (m_selectTutorialData.type == TutorialData.Type.Touch) 
			{
				var popupData = new TutorialPositionPopupData (m_selectTutorialData);
				m_tutorialPopup = PopupUI.ShowPopup (PopupType.TutorialPositionPopup, popupData);
			} 
			else if (m_selectTutorialData.type == TutorialData.Type.Popup) 
			{
				var popupData = new EATutorialMessagePopupData (m_selectTutorialData);
				m_tutorialPopup = PopupUI.ShowPopup (PopupType.EATutorialMessagePopup, popupData, () =>
				{
					completeTutorial ();
					nextTutorial ();
				});
			}
		}
	}

	/// <summary>
	/// Loads table entry id+1 and shows it; the chain stops once ShowTutorial meets a null step.
	/// </summary>
	public void nextTutorial()
	{
		if (m_selectTutorialData != null) 
		{
			m_selectTutorialData = TutorialTable.GetData (m_selectTutorialData.id + 1);
			ShowTutorial ();
		}
	}

    /// <summary>
    /// Hides the current popup and saves the current step's SaveID, so a restart resumes from the
    /// last step that had one.
    /// </summary>
    public void completeTutorial()
    {
        if (null != m_tutorialPopup)
        {
            m_tutorialPopup.HideUI();
        }

		if (m_selectTutorialData) 
		{
			saveSelectTutorialData ();
		}
	}
	#endregion

    #region Achievement

    private Dictionary<EAAchievementData.AchievementType, EAAchievement> m_achievements = new Dictionary<EAAchievementData.AchievementType, EAAchievement>();
    public Dictionary<EAAchievementData.AchievementType, EAAchievement> achievements
    {
        get
        {
            return m_achievements;
        }
    }

    /// <summary>
    /// A missing key builds one entry per table type and saves it. Otherwise entries are read from
    /// the saved JSON array, where a duplicate type would throw from Dictionary.Add. Saves that
    /// lack the WeeklyRaid entry get every missing table type added and are saved again.
    /// </summary>
    public void loadAchievements()
    {
        m_achievements.Clear();

		if (!PlayerPrefs.HasKey(SAVE_ACHIEVEMENTS_KEY))
        {
            m_achievements.Clear();
			foreach (var data in EAAchievementTable.Datas)
			{
				m_achievements.Add(data.Type, new EAAchievement(data));
			}
            saveAchievements();
        }
        else
        {
            m_achievements.Clear();

            var serialize = PlayerPrefs.GetString(SAVE_ACHIEVEMENTS_KEY, string.Empty);
            if (0 < serialize.Length)
            {
                List<object> root = Json.Deserialize(serialize) as List<object>;
                foreach (Dictionary<string, object> data in root)
                {
                    var achievement = new EAAchievement(data);
                    m_achievements.Add(achievement.Data.Type, achievement);
                }
            }
        }

		if (!m_achievements.ContainsKey (EAAchievementData.AchievementType.WeeklyRaid)) 
		{
			foreach (var data in EAAchievementTable.Datas)
			{
				if( !m_achievements.ContainsKey(data.Type) )
					m_achievements.Add(data.Type, new EAAchievement(data));
			}
			saveAchievements();
		}
	}

	public void saveAchievements()
    {
        var root = new List<Dictionary<string, object>>();

        foreach (var achievement in m_achievements.Values)
        {
            root.Add(achievement.getSaveData());
        }
        
        var serialize = Json.Serialize(root);
        PlayerPrefs.SetString(SAVE_ACHIEVEMENTS_KEY, serialize);
    }

    /// <summary>
    /// Types without an entry are ignored, but the achievements are still saved. The lobby badge is
    /// refreshed only if the lobby exists.
    /// </summary>
    public void addAchievementValue(EAAchievementData.AchievementType type, int value = 1)
    {
        if (m_achievements.ContainsKey(type))
        {
            m_achievements[type].AddValue(value);
        }

        saveAchievements();

        if (null != EALobbyUI.Instance)
        {
            EALobbyUI.Instance.UpdateAchievementBadge();
        }
    }

    #endregion

    #region Last login save for gift box
    public DateTime GiftBoxLastTime
    {
        get
        {
            return m_giftBoxLastTime;
        }
    }
    /// <summary>
    /// An empty value keeps MinValue. Saving with ToString and reading back with Parse both use the
    /// invariant culture's format; a value saved in the device's culture by older versions is read
    /// with that culture.
    /// </summary>
    private void loadGiftBoxLastTime()
    {
        var savedTime = PlayerPrefs.GetString(SAVE_GIFT_BOX_KEY);
        if (0 < savedTime.Length)
        {
            m_giftBoxLastTime = Util.ParseSavedTime(savedTime);
        }
    }

    /// <summary>
    /// Uses the server's time rather than the device clock. MinValue from GetServerTime means no
    /// server time is known, so nothing is stored and the method returns false.
    /// </summary>
    public bool SaveGiftBoxLastTime()
    {
        var serverTime = EAWWW.instance.GetServerTime();
        if (serverTime != DateTime.MinValue)
        {
            m_giftBoxLastTime = serverTime;
            PlayerPrefs.SetString(SAVE_GIFT_BOX_KEY, serverTime.ToString(CultureInfo.InvariantCulture));

            return true;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// currentHP / HP is the share of HP left, and 1 minus it is the share dealt. That share goes
    /// through GetProbability, and each reward is interpolated between its min and max. Example: a
    /// boss left at 25% gives x 0.75 and p 0.9375, so a 100–500 gold range pays 100+400×0.9375=475.
    /// </summary>
    public List<RaidRewardData> onRewardRaidBoss(RaidBoss raidBoss)
    {
        List<RaidRewardData> datas = new List<RaidRewardData>();

        var raidData = raidBoss.Data;
        float remainingHpRate = raidBoss.currentHP / raidBoss.Data.HP;
        Debug.Log(string.Format("Boss HP{0}", remainingHpRate));

        float probability = GetProbability(1 - remainingHpRate);

        // 골드
        int gold = (int)Mathf.Round(((raidData.RewardMaxGold - raidData.RewardMinGold) * probability) + raidData.RewardMinGold);
		datas.Add(new RaidRewardData(RaidRewardData.RaidRewardType.Gold, null, gold, 0));
		AddGold(gold);

        // 신석
        var godStoneRate = ((raidData.RewardMaxGodStoneRate - raidData.RewardMinGodStoneRate) * probability) + raidData.RewardMinGodStoneRate;
        // The interpolated rate is a chance compared against a uniform roll.
        if (godStoneRate > UnityEngine.Random.Range(0f, 1f))
        {
			datas.Add(new RaidRewardData(RaidRewardData.RaidRewardType.GodStone, null, 1, 0));
            // Integer Range excludes 2, so exactly one stone is added, matching the count of 1 in
            // the reported reward.
            AddGodStone(UnityEngine.Random.Range(1, 2));
        }

        // 악세서리 아이템
        for (int i = 0; i < raidData.RewardItemIDs.Length; ++i)
        {
            // RewardItemIDs, the min and max rates and RewardItemCount are parallel arrays read at
            // the same index.
            float rate = ((raidData.RewardItemMaxRates[i] - raidData.RewardItemMinRates[i]) * probability) + raidData.RewardItemMinRates[i];
            Debug.Log(rate);
            if (UnityEngine.Random.value < rate)
            {
                // Count is scaled by p and truncated, but never below 1. For example, a base of 4
                // with p 0.2 gives 0.8, which truncates to 0 and is raised to 1.
                int count = Mathf.Max(1, (int)(raidData.RewardItemCount[i] * probability));
                if (0 < count)
                {
                    AddItem(raidData.RewardItemIDs[i], count);
                    datas.Add(new RaidRewardData(RaidRewardData.RaidRewardType.Item, null, count, raidData.RewardItemIDs[i]));
                }
            }
        }

        // 열매
        for (int i = 0; i < raidData.RewardFruitIDs.Length; ++i)
        {
            // A first roll decides whether this fruit drops at all; a second roll then picks the
            // grade from cumulative rates.
            float rate = ((raidData.RewardFruitMaxRates[i] - raidData.RewardFruitMinRates[i]) * probability) + raidData.RewardFruitMinRates[i];
            float proc = UnityEngine.Random.Range(0f, 1f);
            if (rate > proc)
            {
                Debug.Log(string.Format("Gain Fruit Index: {0}", i));
                List<float> gradeRates = raidData.RewardFruitGradeRates[i];

                float rateMin = 0;
                proc = UnityEngine.Random.Range(0f, 1f);

                // Example: grade rates [0.6,0.3,0.1] and a roll of 0.75 fall in 0.6–0.9, so j=1
                // and the grade is RewardFruitGrades[i][1]. If the rates sum below 1 and the roll
                // lands past them, no fruit is given.
                for (int j = 0; j < gradeRates.Count; ++j)
                {
                    if (rateMin <= proc && rateMin + gradeRates[j] > proc)
                    {
                        Debug.Log(string.Format("Gain Fruit Grade: {0}", j));
                        int fruitID = raidData.RewardFruitIDs[i];
                        int grade = raidData.RewardFruitGrades[i][j];
                        FruitItem item = new FruitItem(EAFruitItemTable.GetData(fruitID),
                        EAFruitItemManager.Instance.UseFruitItemKey(), grade);
						datas.Add(new RaidRewardData(RaidRewardData.RaidRewardType.FruitItem, item, 1, 0));
                        EAFruitItemManager.Instance.AddFruitItem(item, true);
                        break;
                    }

                    rateMin += gradeRates[j];
                }
            }
        }

        return datas;
	}

    /// <summary>
    /// Computes 2x−x², which maps 0 to 0, 0.5 to 0.75 and 1 to 1, so early damage raises rewards
    /// fastest.
    /// </summary>
    public float GetProbability(float x)
    {
        return (-Mathf.Pow(x, 2f) + 2*x);
    }

	#region Week Raid
	/// <summary>
	/// Clears all slots, then resolves each saved index and key through GetAnimal, so a key no
	/// longer owned leaves that slot null. It must run after loadAnimals.
	/// </summary>
	public void loadWeekRaidDeck()
	{
		for (int i = 0; i < DEFAULT_WEEK_RAID_DECK_COUNT; ++i) 
		{
			m_weekRaidDeck [i] = null;
		}

		var savedDeck = PlayerPrefs.GetString(SAVE_WEEK_RAID_DECK_KEY, string.Empty);
		if (0 < savedDeck.Length)
		{
			List<object> root = Json.Deserialize(savedDeck) as List<object>;
			foreach (Dictionary<string, object> d in root)
			{
				int index = (int)((long)d ["Index"]);
				int animalKey = (int)((long)d ["AnimalKey"]);

				m_weekRaidDeck [index] = GetAnimal (animalKey);
			}
		}
	}

	/// <summary>
	/// Only filled slots are written, each with its index, so gaps between slots survive a reload.
	/// </summary>
	public void saveWeekRaidDeck()
	{
		var root = new List<Dictionary<string, object>>();

		for (int i = 0; i < m_weekRaidDeck.Length; ++i) 
		{
			if (m_weekRaidDeck [i] != null) 
			{
				var d = new Dictionary<string, object> ();
				d.Add ("Index", i);
				d.Add ("AnimalKey", m_weekRaidDeck [i].Key);
				root.Add (d);
			}
		}

		var deckSerialize = Json.Serialize(root);
        PlayerPrefs.SetString(SAVE_WEEK_RAID_DECK_KEY, deckSerialize);
    }

	/// <summary>
	/// True when at least one slot holds an animal.
	/// </summary>
	public bool IsWeekRaidDeckAnimal()
	{
		for (int i = 0; i < m_weekRaidDeck.Length; ++i) 
		{
			if (m_weekRaidDeck [i] != null) 
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Overwrites the slot at index, which must be from 0 to DEFAULT_WEEK_RAID_DECK_COUNT−1, and
	/// saves the deck.
	/// </summary>
	public void InsertWeekRaidDeck(int index, EAAnimal animal)
	{
		m_weekRaidDeck [index] = animal;
        saveWeekRaidDeck();
    }

    public void DeleteWeekRaidDeck(int index)
    {
        m_weekRaidDeck[index] = null;
        saveWeekRaidDeck();
    }
    #endregion

    /// <summary>
    /// Reads stored PlayerPrefs values, not in-memory state, so only already-saved changes are
    /// exported. Missing int keys read as 0 and missing strings as empty. JSON keys are the
    /// constant names rather than their values.
    /// </summary>
    public string getAllSaveDatas()
    {
        Dictionary<string, object> root = new Dictionary<string, object>();

        root.Add("REPRESENTATIVE_ANIMAL_KEY", PlayerPrefs.GetInt(REPRESENTATIVE_ANIMAL_KEY));
        root.Add("SAVE_ANIMALKEY", PlayerPrefs.GetInt(SAVE_ANIMALKEY));
        root.Add("EA_TOWER_KEY", PlayerPrefs.GetInt(EA_TOWER_KEY));
        root.Add("SAVE_SELECTTUTORIAL_KEY", PlayerPrefs.GetInt(SAVE_SELECTTUTORIAL_KEY));
        root.Add("EA_WEALTH_KEY", PlayerPrefs.GetString(EA_WEALTH_KEY));
        root.Add("EA_GODSTONE_KEY", PlayerPrefs.GetString(EA_GODSTONE_KEY));
        root.Add("EA_SAVE_ANIMALS_KEY", PlayerPrefs.GetString(EA_SAVE_ANIMALS_KEY));
        root.Add("EA_ITEMS_KEY", PlayerPrefs.GetString(EA_ITEMS_KEY));
		root.Add("EA_RANK_KEY", PlayerPrefs.GetString(EA_RANK_KEY));
		root.Add("EA_RANK2_KEY", PlayerPrefs.GetString(EA_RANK2_KEY));
        root.Add("EA_NICKNAME_KEY", PlayerPrefs.GetString(EA_NICKNAME_KEY));
        root.Add("SAVE_ACHIEVEMENTS_KEY", PlayerPrefs.GetString(SAVE_ACHIEVEMENTS_KEY));
        root.Add("SAVE_GIFT_BOX_KEY", PlayerPrefs.GetString(SAVE_GIFT_BOX_KEY));
        root.Add("EA_SAVE_FRUIT_ITEMS_KEY", PlayerPrefs.GetString(EAFruitItemManager.EA_SAVE_FRUIT_ITEMS_KEY));
        root.Add("EA_SAVE_FRUIT_ITEMS_PRIMARY_KEY", PlayerPrefs.GetInt(EAFruitItemManager.EA_SAVE_FRUIT_ITEMS_PRIMARY_KEY));
        root.Add("SAVE_WEEK_RAID_TICKET_DATE_KEY", PlayerPrefs.GetString(WeekRaidTicketManager.SAVE_WEEK_RAID_TICKET_DATE_KEY));
        root.Add("SAVE_WEEK_RAID_TICKET_KEY", PlayerPrefs.GetInt(WeekRaidTicketManager.SAVE_WEEK_RAID_TICKET_KEY));

        root.Add("SAVE_ATTENDANCE_COUNT_KEY", PlayerPrefs.GetInt(AttendanceManager.SAVE_ATTENDANCE_COUNT_KEY));
        root.Add("SAVE_ATTENDANCE_DATE_KEY", PlayerPrefs.GetString(AttendanceManager.SAVE_ATTENDANCE_DATE_KEY));

        root.Add("SAVE_PUZZLE_TIME", PlayerPrefs.GetString(Config.SAVE_PUZZLE_TIME));
        root.Add("SAVE_WEEK_RAID_DECK_KEY", PlayerPrefs.GetString(SAVE_WEEK_RAID_DECK_KEY));

        return Json.Serialize(root);
    }
    /// <summary>
    /// Writes every exported value back into PlayerPrefs; the in-memory profile changes only when
    /// loadDatas() runs afterward. Every key except SAVE_PUZZLE_TIME and SAVE_WEEK_RAID_DECK_KEY must
    /// be present, or the dictionary indexer throws; without the deck key the deck is emptied. JSON
    /// that does not parse to an object writes nothing.
    /// </summary>
    public void loadDatas(string json)
    {
        Dictionary<string, object> root = Json.Deserialize(json) as Dictionary<string, object>;
        if (root != null)
        {
            PlayerPrefs.SetInt(REPRESENTATIVE_ANIMAL_KEY, (int)((long)root["REPRESENTATIVE_ANIMAL_KEY"]));
            PlayerPrefs.SetInt(SAVE_ANIMALKEY, (int)((long)root["SAVE_ANIMALKEY"]));
            PlayerPrefs.SetInt(EA_TOWER_KEY, (int)((long)root["EA_TOWER_KEY"]));
            PlayerPrefs.SetInt(SAVE_SELECTTUTORIAL_KEY, (int)((long)root["SAVE_SELECTTUTORIAL_KEY"]));
            PlayerPrefs.SetString(EA_WEALTH_KEY, (string)root["EA_WEALTH_KEY"]);
            PlayerPrefs.SetString(EA_GODSTONE_KEY, (string)root["EA_GODSTONE_KEY"]);
            PlayerPrefs.SetString(EA_SAVE_ANIMALS_KEY, (string)root["EA_SAVE_ANIMALS_KEY"]);
            PlayerPrefs.SetString(EA_ITEMS_KEY, (string)root["EA_ITEMS_KEY"]);
            PlayerPrefs.SetString(EA_RANK_KEY, (string)root["EA_RANK_KEY"]);
            PlayerPrefs.SetString(EA_RANK2_KEY, (string)root["EA_RANK2_KEY"]);
            PlayerPrefs.SetString(EA_NICKNAME_KEY, (string)root["EA_NICKNAME_KEY"]);
            PlayerPrefs.SetString(SAVE_ACHIEVEMENTS_KEY, (string)root["SAVE_ACHIEVEMENTS_KEY"]);
            PlayerPrefs.SetString(SAVE_GIFT_BOX_KEY, (string)root["SAVE_GIFT_BOX_KEY"]);
            PlayerPrefs.SetInt(EAFruitItemManager.EA_SAVE_FRUIT_ITEMS_PRIMARY_KEY, (int)((long)root["EA_SAVE_FRUIT_ITEMS_PRIMARY_KEY"]));
            PlayerPrefs.SetString(EAFruitItemManager.EA_SAVE_FRUIT_ITEMS_KEY, (string)root["EA_SAVE_FRUIT_ITEMS_KEY"]);
            PlayerPrefs.SetInt(WeekRaidTicketManager.SAVE_WEEK_RAID_TICKET_KEY, (int)((long)root["SAVE_WEEK_RAID_TICKET_KEY"]));
            PlayerPrefs.SetString(WeekRaidTicketManager.SAVE_WEEK_RAID_TICKET_DATE_KEY, (string)root["SAVE_WEEK_RAID_TICKET_DATE_KEY"]);
            PlayerPrefs.SetInt(AttendanceManager.SAVE_ATTENDANCE_COUNT_KEY, (int)((long)root["SAVE_ATTENDANCE_COUNT_KEY"]));
            PlayerPrefs.SetString(AttendanceManager.SAVE_ATTENDANCE_DATE_KEY, (string)root["SAVE_ATTENDANCE_DATE_KEY"]);
            if(root.ContainsKey("SAVE_PUZZLE_TIME") && 0 < ((string)root["SAVE_PUZZLE_TIME"]).Length)
            {
                PlayerPrefs.SetString(Config.SAVE_PUZZLE_TIME, (string)root["SAVE_PUZZLE_TIME"]);
            }
            PlayerPrefs.SetString(SAVE_WEEK_RAID_DECK_KEY, root.ContainsKey("SAVE_WEEK_RAID_DECK_KEY") ? (string)root["SAVE_WEEK_RAID_DECK_KEY"] : string.Empty);
        }
    }

    /// <summary>
    /// Blends three terms: a quarter of raw damage, half of it scaled by 1000/(1000+defence), and a
    /// quarter of damage minus half the defence. Example: damage 200 and defence 200 give 50 +
    /// 83.33 + 25 = 158.33.
    /// </summary>
    public static float CalculationDamage(float damage, float defence)
	{
		return (damage * 0.25f) + (damage * 0.5f * (1000 / (1000 + defence))) + ((damage - (defence * 0.5f)) * 0.25f);
	}

    /// <summary>
    /// Shown at most once: the flag is set before the popup opens, so closing it without rating
    /// still counts. It is skipped for the excluded store; confirming opens the store page for the
    /// current platform.
    /// </summary>
    public void ShowReviewPopup()
    {
        if (PlayerPrefs.GetInt(SAVE_SHOW_REVIEW_POPUP_KEY, 0) == 0 && Config.store != Config.Store.oneStore)
        {
            PlayerPrefs.SetInt(SAVE_SHOW_REVIEW_POPUP_KEY, 1);
            PopupUI.ShowPopup(PopupType.ReviewPopup, null, () =>
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Application.OpenURL("itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_STORE_ID");
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.youranimal");
                }
            });
        }
    }

    /// <summary>
    /// Grants each entry by index from the parallel RewardIds and RewardValues arrays. For GodStone
    /// only the values are used, and other reward types grant nothing here. No currency is charged
    /// in this method.
    /// </summary>
    public void PurchaseShop(EAShopData m_shopData)
    {
        for (int i = 0; i < m_shopData.RewardIds.Length; i++)
        {
            if (m_shopData.rewardType == EAShopData.RewardType.Item)
            {
                Instance.AddItem(m_shopData.RewardIds[i], m_shopData.RewardValues[i]);
            }
            else if (m_shopData.rewardType == EAShopData.RewardType.GodStone)
            {
                Instance.AddGodStone(m_shopData.RewardValues[i]);
            }
        }
    }
}
