/*
 * Keeps the player's fruit items in memory, grouped by their data id, and stores them as one JSON
 * list in PlayerPrefs. It also runs the buy, advancement, fusion and sell flows on those items.
 * The manager is a lazily created singleton. Load reads the items and then the running key
 * counter, and LoadFruitItemEquipAnimals must run after that to turn each item's stored animal key
 * into an animal reference. Most paths that change an item's presence, enchant or equipped animal
 * write the whole collection back through saveFruitItems. FruitItem holds one item's rolled value,
 * grade and enchant, and derives its price, stats and odds from per-grade arrays in its data,
 * indexed by Grade - 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;

using MiniJSON;

public class EAFruitItemManager : Nullable
{
    private static EAFruitItemManager _instance = null;
	public static EAFruitItemManager Instance
	{
		get{
			if(_instance == null)
			{
                _instance = new EAFruitItemManager();
			}
			return _instance;
		}
	}
	/// <summary>
	/// PlayerPrefs key holding the JSON array of every item's save dictionary.
	/// </summary>
	public static string EA_SAVE_FRUIT_ITEMS_KEY = "EA_SaveFruitItemKey";
    /// <summary>
    /// PlayerPrefs key holding the last item key handed out by UseFruitItemKey.
    /// </summary>
    public static string EA_SAVE_FRUIT_ITEMS_PRIMARY_KEY = "EA_SaveFruitItemPrimaryKey";

    /// <summary>
    /// One list per Data.id holding every owned copy of that fruit; a list can stay in the
    /// dictionary empty after removals.
    /// </summary>
    protected Dictionary<int, List<FruitItem>> m_fruitItems = new Dictionary<int, List<FruitItem>>();
	/// <summary>
	/// Does not resolve equipped animals; call LoadFruitItemEquipAnimals once EAUser can return
	/// animals by key.
	/// </summary>
	public void Load()
	{
        loadFruitItems();
        loadFruitItemKey();
	}
    public Dictionary<int, List<FruitItem>> FruitItems
    {
        get{ return m_fruitItems;}
    }

    /// <summary>
    /// Linear search across every group; returns the first item whose Key matches, or null when
    /// none does.
    /// </summary>
    public FruitItem GetFruitItem(int key)
    {
        foreach(KeyValuePair<int, List<FruitItem>> pair in m_fruitItems)
        {
            List<FruitItem> list = pair.Value;
            for(int i = 0; i < list.Count; i++)
            {
                if(list[i].Key == key)
                {
                    return list[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a new flat list, so the sort below never reorders the stored group lists.
    /// </summary>
    public List<FruitItem> GetFruitItemList()
    {
        List<FruitItem> list = new List<FruitItem>();
        foreach(KeyValuePair<int, List<FruitItem>> pair in m_fruitItems)
        {
            List<FruitItem> l = pair.Value;
            for(int i = 0; i < l.Count; i++)
            {
                list.Add(l[i]);
            }
        }
        return sort(list);
    }

    /// <summary>
    /// Sorts in place: higher grade first, then lower data id, then higher enchant. For example
    /// (grade 2, id 5), (grade 3, id 9), (grade 3, id 4, enchant 1), (grade 3, id 4, enchant 6) end
    /// up as grade 3 id 4 enchant 6, grade 3 id 4 enchant 1, grade 3 id 9, grade 2 id 5.
    /// </summary>
    private List<FruitItem> sort(List<FruitItem> list)
    {
        list.Sort((x, y) =>
        {
            if(x.Grade == y.Grade)
            {
                if(x.Data.id == y.Data.id)
                {
                    return y.enchant.CompareTo(x.enchant);
                }
                return x.Data.id < y.Data.id ? -1 : 1;
            }
            return x.Grade > y.Grade ? -1 : 1;
        });
        return list;
    }

    /// <summary>
    /// Items whose saved animal key is -1 keep no animal reference.
    /// </summary>
    public void LoadFruitItemEquipAnimals()
    {
        foreach(KeyValuePair<int, List<FruitItem>> pair in m_fruitItems)
        {
            for(int i = 0; i < pair.Value.Count; i++)
            {
                pair.Value[i].SetEquipAnimal();
            }
        }
    }

    private int _fruitItemKey{get;set;}
    private void loadFruitItemKey()
    {
        _fruitItemKey = PlayerPrefs.GetInt(EA_SAVE_FRUIT_ITEMS_PRIMARY_KEY, 0);
    }

    private void saveFruitItemKey()
    {
        PlayerPrefs.SetInt(EA_SAVE_FRUIT_ITEMS_PRIMARY_KEY, _fruitItemKey);
    }
    /// <summary>
    /// Increments before saving and returning, so with nothing stored the first key issued is 1.
    /// </summary>
    public int UseFruitItemKey()
    {
        _fruitItemKey++;
        saveFruitItemKey();
        return _fruitItemKey;
    }

	/// <summary>
	/// Clears first so repeated calls do not duplicate items; a missing or empty save leaves the
	/// collection empty. Items are added without saving, so loading does not rewrite the data it
	/// just read.
	/// </summary>
	public void loadFruitItems()
	{
        m_fruitItems.Clear();
        string jsonString = PlayerPrefs.GetString(EA_SAVE_FRUIT_ITEMS_KEY, string.Empty);
        if(0 < jsonString.Length)
        {
            // Each element must be a dictionary in the shape getSaveData writes.
            List<object> objectList = Json.Deserialize(jsonString) as List<object>;
            foreach(Dictionary<string, object> dict in objectList)
            {
                FruitItem item = new FruitItem(dict);
                AddFruitItem(item);
            }
        }
	}

    /// <summary>
    /// Flattens every group into one array; the grouping is rebuilt on load from each item's ID.
    /// </summary>
    public void saveFruitItems()
    {
        List<Dictionary<string, object>> dictList = new List<Dictionary<string, object>>();
        foreach(KeyValuePair<int, List<FruitItem>> pair in m_fruitItems)
        {
            foreach(FruitItem item in pair.Value)
            {
                dictList.Add(item.getSaveData());
            }
        }
        string jsonString = Json.Serialize(dictList);
        PlayerPrefs.SetString(EA_SAVE_FRUIT_ITEMS_KEY, jsonString);
    }

	/// <summary>
	/// Appends to the group for item.Data.id, creating the list when the id is absent or its list
	/// is null. Duplicates are not checked, so adding the same instance twice stores it twice.
	/// </summary>
	public void AddFruitItem(FruitItem item, bool isSave = false)
	{
        if(m_fruitItems.ContainsKey(item.Data.id))
        {
            if(m_fruitItems[item.Data.id] == null)
            {
                m_fruitItems[item.Data.id] = new List<FruitItem>();
                m_fruitItems[item.Data.id].Add(item);
            }
            else
            {
                m_fruitItems[item.Data.id].Add(item);
            }
        }
        else
        {
            List<FruitItem> list = new List<FruitItem>();
            list.Add(item);
            m_fruitItems.Add(item.Data.id, list);
        }
        if(isSave)
            saveFruitItems();
	}
    /// <summary>
    /// A bought item starts at grade 5 with a freshly rolled value and a new key; returns false and
    /// adds nothing when the data test fails.
    /// </summary>
    public bool BuyFruitItem(EAFruitItemData data)
    {
        if(data)
        {
            AddFruitItem(new FruitItem(data, UseFruitItemKey(), 5), true);
            saveFruitItemKey();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null unless the item is at max enchant, the user holds at least AdvancementValue of
    /// the advancement item, and UseItem succeeds. The replacement keeps the same data and gets
    /// grade + 1, a new key, enchant 0 and a newly rolled value. The old item is removed and
    /// unequipped before the new one is added and saved.
    /// </summary>
    public FruitItem AdvancementFruitItem(FruitItem fruitItem)
    {
        if(!fruitItem.isMaxEnchant)
        {
            return null;
        }
        int itemID = fruitItem.AdvancementID;
        if(fruitItem.AdvancementValue <= EAUser.Instance.GetItemCount(itemID))
        {
            if(EAUser.Instance.UseItem(itemID, fruitItem.AdvancementValue))
            {
                EAUser.Instance.addAchievementValue(EAAchievementData.AchievementType.ClassUp, 1);

                FruitItem item = 
                    new FruitItem(fruitItem.Data, Instance.UseFruitItemKey(), fruitItem.Grade + 1);
                EAFruitItemManager.Instance.RemoveFruitItem ( fruitItem );
                if(item)
                {
                    EAFruitItemManager.Instance.AddFruitItem ( item, true );
                    EALobbyUI.Instance.Refresh();
                }
                return item;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }
	/// <summary>
	/// Needs both items at max enchant and of equal grade. The result is random fruit data at grade
	/// + 1, added and saved before the two inputs are removed.
	/// </summary>
	public FruitItem ComposeFruitItem(FruitItem item1, FruitItem item2)
	{
        if(!item1.isMaxEnchant || !item2.isMaxEnchant)
        {
            return null;
        }
        if(item1.Grade != item2.Grade)
        {
            return null;
        }
        EAUser.Instance.addAchievementValue(EAAchievementData.AchievementType.Fusion, 1);
        FruitItem newItem = 
            new FruitItem(EAFruitItemTable.RandomFruitItemData(), UseFruitItemKey(), item1.Grade + 1);
        AddFruitItem(newItem, true);

        // Only item1's slot is handed on: if item1 sits in one of its animal's three slots, the
        // new item takes that slot. item2 is only unequipped by its removal.
        if(item1.EquipAnimal != null)
        {
            for(int i = 0; i < 3; i++)
            {
                if(item1 == item1.EquipAnimal.GetEquipFruitItem ( i ))
                {
                    item1.EquipAnimal.EquipFruitItem( i, newItem );
                    break;
                }
            }
        }
        RemoveFruitItem ( item1 );
        RemoveFruitItem ( item2 );
		EALobbyUI.Instance.Refresh();
		return newItem;
	}
	/// <summary>
	/// Gold is credited from Price before removal; Price still reads the item's grade and enchant
	/// at that point.
	/// </summary>
	public void SellFruitItem(FruitItem fruitItem, System.Action finishedCallback, bool isRefresh = true)
	{
        EAUser.Instance.AddGold( fruitItem.Price );
        
        RemoveFruitItem ( fruitItem );
        
        if(isRefresh)
            EALobbyUI.Instance.Refresh();
        
        if(finishedCallback != null)
            finishedCallback ();
		
	}
	
	/// <summary>
	/// The emptied group list stays in the dictionary; the item is unequipped from its animal if it
	/// has one, and the collection is saved.
	/// </summary>
	public void RemoveFruitItem(FruitItem fruitItem)
	{
        if(m_fruitItems.ContainsKey(fruitItem.Data.id))
        {
            m_fruitItems[fruitItem.Data.id].Remove(fruitItem);
        }
        if(fruitItem.EquipAnimal)
        {
            fruitItem.EquipAnimal.Unequip( fruitItem );
        }
        saveFruitItems();
	}

	public EAFruitItemManager() {}
}

/// <summary>
/// One owned fruit with its identity Key, grade, enchant, rolled base value and equipped animal.
/// Values come from data arrays indexed by Grade - 1, so Grade must lie between 1 and those arrays'
/// lengths.
/// </summary>
public class FruitItem : ListDataBase
{
    private int _key = -1;
    private int m_grade = 1;
    private int _enchant;
    private float _value;
    private EAFruitItemData m_data;

    private EAAnimal m_equipAnimal;
    /// <summary>
    /// Animal key read from a save; only SetEquipAnimal reads it, and UnEquip clears it.
    /// </summary>
    public int m_equipAnimalKey = -1;

    /// <summary>
    /// Rolls the base value by evaluating the curve at a uniform random point and interpolating
    /// between the grade's min and max. For example, min 10, max 20 and a curve result of 0.25 give
    /// 12.5. Enchant starts at 0.
    /// </summary>
    public FruitItem(EAFruitItemData data, int key, int grade)
    {
        m_data = data;
        _key = key;
        m_grade = grade;

        float rate = Random.Range(0f, 1f);
        float addRate = EALobbyUI.Instance.m_fruitItemValueCurve.Evaluate(rate);

        _value = (data.MaxValue[grade - 1] - data.MinValue[grade - 1]) * addRate + data.MinValue[grade - 1];  
    }
    /// <summary>
    /// Rebuilds an item from known enchant and value without rolling.
    /// </summary>
    public FruitItem(EAFruitItemData data, int key, int grade ,int enchant, float value)
    {
        m_data = data;
        _key = key;
        m_grade = grade;
        this.enchant = enchant;
        _value = value;
    }

    /// <summary>
    /// MiniJSON yields integers as long, hence the (int)(long) casts; a missing required key
    /// throws. EquipAnimalKey is optional and stays -1 when absent. Data is looked up from the
    /// table by ID.
    /// </summary>
    public FruitItem(Dictionary<string, object> dict)
    {
        int id = (int)((long)dict["ID"]);
        _key = (int)((long)dict["Key"]);
        _enchant = (int)((long)dict["Enchant"]);
        Grade = (int)((long)dict["Grade"]);
        if (!float.TryParse((string)dict["Value"], NumberStyles.Float, CultureInfo.InvariantCulture, out _value))
            _value = float.Parse((string)dict["Value"]); // saved in the device's culture by older versions
        if(dict.ContainsKey("EquipAnimalKey"))
        {
            m_equipAnimalKey = (int)((long)dict["EquipAnimalKey"]);
        }
        m_data = EAFruitItemTable.GetData(id);
    }
    public int enchant
    {
        get{return _enchant;}
        set{ _enchant = value;}
    }
    public int Key
    {
        get{ return _key;}
    }
    /// <summary>
    /// Base value plus the grade's increment times the Status of the current enchant level; for
    /// example base 12.5, increment 2 and Status 3 give 18.5. The setter writes only the base
    /// value.
    /// </summary>
    public float Value
    {
        get{ 
            EAEnchantProbabilityData  enchantData = EAEnchantProbabilityTable.GetData(enchant);
            return _value + Data.IncrementValues[Grade - 1] * enchantData.Status;
        }
        set{ _value = value; }
    }
    public int Grade
    {
        get{return m_grade;}
        set{m_grade = value;}
    }
    /// <summary>
    /// Enchant 0 sells for DefaultPrice alone. Otherwise the enchant share is truncated to int, for
    /// example 100 + (int)(40 * 1.75) = 170.
    /// </summary>
    public int Price
    {
        get
        {
            EAEnchantProbabilityData data = EAEnchantProbabilityTable.GetData(enchant );
            int _enchantPrice = enchant == 0 ? 0 : (int)(EnchantPrice * data.SellPrice( Grade ));
            return DefaultPrice + _enchantPrice;
        }
    }
    public int DefaultPrice
    {
        get
        {
            return Data.SellPrices[Grade - 1];
        }
    }
    public int EnchantPrice
    {
        get
        {
            return Data.EnchantPrices[Grade - 1];
        }
    }
    
    /// <summary>
    /// -1 when there is no data or no entry for this grade; the same holds for AdvancementValue.
    /// </summary>
    public int AdvancementID
    {
        get
        {
            if(Data && Grade - 1 < Data.advancementIDs.Length)
            {
                return Data.advancementIDs[Grade - 1];
            }
            return -1;
        }
    }
    public int AdvancementValue
    {
        get
        {
            if(Data && Grade - 1 < Data.advancementValues.Length)
            {
                return Data.advancementValues[Grade - 1];
            }
            return -1;
        }
    }
    /// <summary>
    /// Odds of reaching enchant + 1: the grade's base probability times the next level's factor.
    /// Returns 0 when the table has no row for the next level.
    /// </summary>
    public float EnchantProbability
    {
        get
        {
            EAEnchantProbabilityData data = EAEnchantProbabilityTable.GetData(enchant + 1);
            return data == null ? 0f : Data.EnchantProbabilitys[Grade - 1] * data.EnchantProbability( Grade );
        }
    }
    /// <summary>
    /// Stat gain the next enchant level would add, or 0 when no next level exists.
    /// </summary>
    public float Increment
    {
        get
        {
            EAEnchantProbabilityData data = EAEnchantProbabilityTable.GetData(enchant + 1);
            return data == null ? 0f : data.StatusIncrement * Data.IncrementValues[Grade - 1];
        }
    }
    /// <summary>
    /// The fruit enchant cap is the animal data's MAX_ANIMAL_ENCHANT.
    /// </summary>
    public bool isMaxEnchant
    {
        get{return EAAnimalData.MAX_ANIMAL_ENCHANT <= enchant;}
    }

    /// <summary>
    /// Returns 0 when the data has no trigger rates; otherwise the base rate plus the current
    /// level's Status times the per-grade increment.
    /// </summary>
    public float TriggerRate
    {
        get
        {
            if(Data.TriggerRates == null)
            {
                return 0;
            }
            EAEnchantProbabilityData data = EAEnchantProbabilityTable.GetData(enchant);
            return Data.TriggerRates[Grade - 1] + data.Status * Data.TriggerIncrements[Grade - 1];
        }
    }
    public EAFruitItemData Data
    {
        get{ return m_data; }
    }

    public EAAnimal EquipAnimal
    {
        get{return m_equipAnimal;}
    }
    /// <summary>
    /// Run after animals exist; a key of -1 leaves the current reference unchanged.
    /// </summary>
    public void SetEquipAnimal()
    {
        if(m_equipAnimalKey != -1)
        {
            m_equipAnimal = EAUser.Instance.GetAnimal(m_equipAnimalKey);
        }
    }
    /// <summary>
    /// The value is saved as an invariant-culture string to match the parser. The animal key comes
    /// from the resolved EquipAnimal, not m_equipAnimalKey, so an item saved before SetEquipAnimal
    /// runs is written with -1.
    /// </summary>
    public Dictionary<string, object> getSaveData()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("ID", Data.id);
        dict.Add("Key", Key);
        dict.Add("Enchant", enchant);
        dict.Add("Grade", Grade);
        dict.Add("Value", _value.ToString(CultureInfo.InvariantCulture));
        dict.Add("EquipAnimalKey", EquipAnimal != null ? EquipAnimal.Key : -1);

        return dict;
    }
    /// <summary>
    /// Sets only the reference; later saves still write the right key because they read
    /// EquipAnimal.Key.
    /// </summary>
    public void Equip(EAAnimal animal)
    {
        m_equipAnimal = animal;
        EAFruitItemManager.Instance.saveFruitItems ();
    }

    /// <summary>
    /// Passing isSave false lets a caller skip the write, for example to batch several changes.
    /// </summary>
    public void UnEquip(bool isSave = true)
    {
        m_equipAnimal = null;
        m_equipAnimalKey = -1;
        if(isSave)
            EAFruitItemManager.Instance.saveFruitItems();
    }
    /// <summary>
    /// Success when the rate exceeds a uniform roll; an owned boost item adds its value to the rate
    /// and is consumed even on failure. For example, rate 0.3 and roll 0.5 fail, so enchant 7 drops
    /// to 6. The result is saved either way.
    /// </summary>
    public bool onEnchant(int itemID)
    {
        float compareRate = Random.Range( 0f, 1f );
        float rate = EnchantProbability;
        if(itemID != -1)
        {
            if(0 < EAUser.Instance.GetItemCount( itemID ))
            {
                EAUser.Instance.UseItem( itemID, 1 );
                EAItemData itemData = EAItemTable.GetData( itemID );
                rate += itemData.value;
            }
        }
        if( rate > compareRate )
        {
            _enchant ++;
            EAFruitItemManager.Instance.saveFruitItems ();
            return true;
        }
        if(0 < _enchant)
        {
            // Enchant levels 10 and 20 never drop on failure.
            if(_enchant != 10 && _enchant != 20)
		    {
		        _enchant--;
		    }
        }
		
        EAFruitItemManager.Instance.saveFruitItems ();
        return false;
    }
}
