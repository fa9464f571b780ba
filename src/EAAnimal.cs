/*
 * Represents one animal in play: an owned unit, an enemy with fixed stats, or an opponent built
 * from data and enchant. It combines the species row with an enchant level and equipped fruit
 * items. Non-Enemy units derive stats from the row, scaled by the enchant table and boosted by
 * fruit effects. In combat, setEnemyAnimal must come before Attack, which rolls damage and passes
 * it to the target's AddHP; that applies evasion and reductions, clamps HP and fires the
 * callbacks. Equip, unequip and enchant changes are saved through EAUser.saveAnimals.
 */
using UnityEngine;
using System.Collections.Generic;

public class EAAnimal : ListDataBase {
	public enum UnitType {
		My,
		Enemy,
		VsEnemy,
		None
	}

	private int _enchant = 0;
	/// <summary>
	/// -1 marks an animal that is not in the player's saved collection.
	/// </summary>
	private int _key = -1;

	/// <summary>
	/// Enemy makes the stat getters return the fixed fields below instead of derived values.
	/// </summary>
	public UnitType unitType = UnitType.None;

	private int _rpsCount = 0;
	private float _attack;
	private float _defence;
	private float _critical;
	private float _hp;
	/// <summary>
	/// Starts at 0, so AddHP(AttackData) ignores hits until ResetHP or ResetInstant fills it.
	/// </summary>
	private float _currentHP = 0f;

	// runtime 변수
	private Dictionary<int, FruitItem> m_equipFruitItems = new Dictionary<int, FruitItem>();

	private EAAnimal m_enemyAnimal;
	public DuelAnimal duelAnimal;

	/// <summary>
	/// Win count seen at the previous Attack, so that each RPS win boosts only one attack.
	/// </summary>
	private int m_preRpsCount = 0;
	
	public System.Action<DuelAnimal> DeathCallback;
	public System.Action<AttackData> ChangeHpCallback;

    public EAAnimalData Data;

	/// <summary>
	/// Owned animal: the key identifies it in saves, and enchant starts at 0.
	/// </summary>
	public EAAnimal(EAAnimalData data, int key) {
		Data = data;
		_key = key;
		unitType = UnitType.My;
	}

	/// <summary>
	/// Unit that is not owned, with stats still derived from Data at the given enchant.
	/// </summary>
	public EAAnimal(EAAnimalData data, int enchant, UnitType unitType) {
		Data = data;
		_enchant = enchant;
		_key = -1;
		this.unitType = unitType;
	}

	/// <summary>
	/// Fixed-stat enemy: attack, defence, hp and critical return these values directly, ignoring
	/// enchant and fruit.
	/// </summary>
	public EAAnimal(EAAnimalData data, int attack, int defence, int hp, int evasion = 0, int critical = 0) {
		Data = data;
		_attack = attack;
		_defence = defence;
		_hp = hp;
		_critical = critical;

		unitType = UnitType.Enemy;
	}

	/// <summary>
	/// Restores an owned animal from getSaveData output. FruitItem is a JSON list of Index and
	/// FruitItemKey pairs; key -1 entries are skipped and the others are looked up in
	/// EAFruitItemManager. A repeated Index would make Dictionary.Add throw.
	/// </summary>
	public EAAnimal(Dictionary<string, object> dict) {
		int id = (int)((long)dict["ID"]);
		_key = (int)((long)dict["Key"]);
		_enchant = (int)((long)dict["Enchant"]);
		Data = EAAnimalTable.GetData(id);
		unitType = UnitType.My;

		m_equipFruitItems.Clear();

		if (dict.ContainsKey("FruitItem")) {
			string fruitJson = (string)dict["FruitItem"];
			if (0 < fruitJson.Length) {
				var list = MiniJSON.Json.Deserialize(fruitJson) as List<object>;
				foreach (Dictionary<string, object> itemdata in list) {
					int index = (int)((long)itemdata["Index"]);
					int key = (int)((long)itemdata["FruitItemKey"]);
					if (key != -1) {
						m_equipFruitItems.Add(index, EAFruitItemManager.Instance.GetFruitItem(key));
					}
				}
			}
		}

	}

	public int enchant {
		get {
			return _enchant;
		}
		set {
			_enchant = value;
		}
	}

	public int Key {
		get {
			return _key;
		}
	}

	public int RpsCount {
		get {
			return _rpsCount;
		}
	}

	/// <summary>
	/// Sell price is half the row price plus an enchant bonus. Example: Price 1000, EnchantPrice
	/// 200, SellPrice(grade) 1.5 at enchant 3 gives 500 + 300 = 800. At enchant 0 the bonus is 0.
	/// </summary>
	public int Price {
		get {
			var probData = EAEnchantProbabilityTable.GetData(enchant);
			int enchantPrice = (int)(enchant == 0 ? 0 : Data.EnchantPrice * probData.SellPrice(Data.Grade));
			return (int)(Data.Price * 0.5f + enchantPrice);
		}
	}

	/// <summary>
	/// Example: attack 100, defence 40 and hp 600 give 100 + 50 + 99.6 = 249.6.
	/// </summary>
	public float power {
		get {
			return attack + defence * 1.25f + hp * 0.166f;
		}
	}

	/// <summary>
	/// (base + enchant Status × increment) × (1 + summed Attack fruit values). For example, 50 + 2
	/// × 5 = 60, and with fruit 0.1 this gives 66. The enchant table needs a row for the current
	/// enchant.
	/// </summary>
	public float attack {
		get { 
			if (unitType == UnitType.Enemy) {
				return _attack;
			}
			var probData = EAEnchantProbabilityTable.GetData(enchant);
			float equipEffect = GetEquipItemValue(EASkillData.SkillType.Attack);
			return (Data.Attack + probData.Status * Data.AttackIncrement) * (1f + equipEffect);
		}
	}

	public float defence {
		get {
			if (unitType == UnitType.Enemy) {
				return _defence;
			}
			float equipEffect = GetEquipItemValue(EASkillData.SkillType.Defence);
			var probData = EAEnchantProbabilityTable.GetData(enchant);
			return (Data.Defence + probData.Status * Data.DefenceIncrement) * (1f + equipEffect);
		}
	}

	/// <summary>
	/// Fruit Critical values are added rather than multiplied, and the total is capped at 0.65.
	/// </summary>
	public float critical {
		get {
			if (unitType == UnitType.Enemy) {
				return _critical;
			}

			float fruitCriticalEffect = 0f;

			foreach (var p in m_equipFruitItems) {
				if (p.Value.Data.skillType == EASkillData.SkillType.Critical) {
					fruitCriticalEffect += p.Value.Value;
				}
			}

			var probData = EAEnchantProbabilityTable.GetData(enchant);
			return Mathf.Min(0.65f, Data.Critical + probData.Status * Data.CriticalIncrement + fruitCriticalEffect);
		}
	}

	/// <summary>
	/// Chance for the next enchant: the row's base chance times the next level's grade factor. It
	/// is 0 when the table has no row for enchant + 1.
	/// </summary>
	public float EnchantProbability {
		get {
			var nextProbData = EAEnchantProbabilityTable.GetData(enchant + 1);
			return nextProbData == null ? 0f : Data.EnchantProbability * nextProbData.EnchantProbability(Data.Grade);
		}
	}

	/// <summary>
	/// Stat gain the next enchant would bring; 0 past the last table row. The same holds for
	/// defence and HP below.
	/// </summary>
	public float AttackIncrement {
		get {
			var nextProbData = EAEnchantProbabilityTable.GetData(enchant + 1);
			return nextProbData == null ? 0f : nextProbData.StatusIncrement * Data.AttackIncrement;
		}
	}

	public float DefenceIncrement {
		get {
			var nextProbData = EAEnchantProbabilityTable.GetData(enchant + 1);
			return nextProbData == null ? 0f : nextProbData.StatusIncrement * Data.DefenceIncrement;
		}
	}
	
	public float HPIncrement {
		get {
			var nextProbData = EAEnchantProbabilityTable.GetData(enchant + 1);
			return nextProbData == null ? 0f : nextProbData.StatusIncrement * Data.HPIncrement;
		}
	}

	public float hp {
		get {
			if (unitType == UnitType.Enemy) {
				return _hp;
			}
			float equipEffect = GetEquipItemValue(EASkillData.SkillType.Hp);
			var probData = EAEnchantProbabilityTable.GetData(enchant);
			return (Data.HP + probData.Status * Data.HPIncrement) * (1f + equipEffect);
		}
	}

	public float CurrentHP {
		get {
			return _currentHP;
		}
	}

	/// <summary>
	/// Takes a hit only while alive. Evasion and, for boss skills, boss-skill evasion roll
	/// independently. A miss skips damage but still reports to ChangeHpCallback with damage 0.
	/// </summary>
	public void AddHP(AttackData attackData, System.Action<float> DamageReflectCallback = null) {
		if (0f < _currentHP) {
			float damage = 0;
			bool isMiss = false;

			float evasion = GetEquipItemValue(EASkillData.SkillType.Evasion);
			if (evasion > Random.Range(0f, 1f)) {
				isMiss = true;
			}

			if (attackData.isBoss && attackData.isSkill) {
				float bossSkillEvasion = GetEquipItemValue(EASkillData.SkillType.BossSkillEvasion);
				if (bossSkillEvasion > Random.Range(0f, 1f)) {
					isMiss = true;
				}
			}

			if (!isMiss) {
				var skillType = EASkillData.SkillType.None;
				switch (attackData.AttackUnitType) {
				case EAAnimalData.UnitType.Mammal:
					skillType = EASkillData.SkillType.MammalDamageDecrease;
					break;
				case EAAnimalData.UnitType.Bird:
					skillType = EASkillData.SkillType.BirdDamageDecrease;
					break;
				case EAAnimalData.UnitType.Fish:
					skillType = EASkillData.SkillType.FishDamageDecrease;
					break;
				case EAAnimalData.UnitType.Predator:
					skillType = EASkillData.SkillType.PredatorDamageDecrease;
					break;
				case EAAnimalData.UnitType.Reptile:
					skillType = EASkillData.SkillType.ReptileDamageDecrease;
					break;
				}

				float bossDamageDecrease = 0f;
				if (attackData.isBoss && attackData.isSkill) {
					bossDamageDecrease = GetEquipItemValue(EASkillData.SkillType.BossSkillDamageDecrease);
				}

				float damageDecrease = GetEquipItemValue(skillType);
				
				// Damage arrives negative. Type and boss reductions multiply, and Min(-1, ...)
				// keeps at least 1 point of loss per hit. Example: -100 with a 0.2 type reduction
				// becomes -80, and HitCount 2 makes -160.
				damage = Mathf.Min(-1, attackData.Damage * (1f - damageDecrease) * (1f - bossDamageDecrease));

				// Death is judged before clamping; once HP is clamped to 0 the guard above blocks
				// further hits, so DeathCallback fires once.
				bool isDeath = 0f >= _currentHP + damage * attackData.HitCount;

				_currentHP = Mathf.Min(hp, Mathf.Max(0, _currentHP + damage * attackData.HitCount));

				// Reflection uses the per-hit damage, not multiplied by HitCount, times the summed
				// reflect value, and hands the result to the attacker's callback.
				float damageReflectRate = GetEquipItemTriggerRate(EASkillData.SkillType.DamageReflect);
				if (damageReflectRate > Random.Range(0f, 1f)) {
					float reflectedDamage = damage * GetEquipItemValue(EASkillData.SkillType.DamageReflect);
					if (DamageReflectCallback != null) {
						DamageReflectCallback(reflectedDamage);
					}
				}

				if (null != DeathCallback && isDeath) {
					DeathCallback(duelAnimal);
				}
			}

			if (null != ChangeHpCallback) {
				ChangeHpCallback(new AttackData(damage, attackData.isCritical, attackData.HitCount, attackData.AttackUnitType, attackData.isBoss, attackData.isSkill, attackData.isHitAnimation, attackData.isAnimation, isMiss));
			}

		
		}
	}

    /// <summary>
    /// Sets HP to half of max without notifying ChangeHpCallback.
    /// </summary>
    public void Resurrection() {
        _currentHP = hp * 0.5f;
    }

	/// <summary>
	/// Heal path with no evasion or death check. It caps at hp but has no lower clamp, and reports
	/// a single non-critical hit of type None.
	/// </summary>
	public void AddHP(float v) {
		_currentHP = Mathf.Min(hp, _currentHP + v);
		if (null != ChangeHpCallback) {
			ChangeHpCallback(new AttackData(v, false, 1, EAAnimalData.UnitType.None, false, false, true, true));
		}
	}

	/// <summary>
	/// Sums Value over equipped fruit with this skill type, so items with the same skill stack
	/// additively. Null slots are skipped, and None always gives 0.
	/// </summary>
	public float GetEquipItemValue(EASkillData.SkillType skillType) {
		if (skillType == EASkillData.SkillType.None) {
			return 0f;
		}
		
		float statusValueSum = 0f;
		
		foreach (var p in m_equipFruitItems) {
			if (p.Value && p.Value.Data.skillType == skillType) {
				statusValueSum += p.Value.Value;
			}
		}
		
		return statusValueSum;
	}

	/// <summary>
	/// Same sum over TriggerRate, which callers compare with a 0–1 roll as a chance.
	/// </summary>
	public float GetEquipItemTriggerRate(EASkillData.SkillType skillType) {
		if (skillType == EASkillData.SkillType.None) {
			return 0f;
		}
		
		float statusValueSum = 0f;
		
		foreach (var p in m_equipFruitItems) {
			if (p.Value && p.Value.Data.skillType == skillType) {
				statusValueSum += p.Value.TriggerRate;
			}
		}
		
		return statusValueSum;
	}

	public bool isMaxEnchant {
		get { return EAAnimalData.MAX_ANIMAL_ENCHANT <= enchant; }
	}

	public void setEnemyAnimal(EAAnimal enemy) {
		m_enemyAnimal = enemy;
	}

	/// <summary>
	/// Does nothing until setEnemyAnimal has set a target. The base roll is 80–100% of attack, then
	/// reduced against the target's defence by EAUser.CalculationDamage.
	/// </summary>
	public void Attack() {
		if (m_enemyAnimal) {
			float dmg = attack * Random.Range(0.8f, 1f);

			dmg = EAUser.CalculationDamage(dmg, m_enemyAnimal.defence);

			bool isCritical = false;
			int hitCount = 1;
			// The RPS multiplier is 2 + 0.2 per extra win, capped at 4, so 3 wins give 2.4, and
			// owned units hit min(5, wins) times. Without a new win, the normal critical chance
			// gives 1.5x.
			if (0 < _rpsCount && m_preRpsCount != _rpsCount) {
				dmg *= Mathf.Min(4f, 2f + 0.2f * (_rpsCount - 1));
				isCritical = true;
				if (unitType == UnitType.My) {
					hitCount = Mathf.Min(5, _rpsCount);
				}
			} else {
				float rand = Random.Range(0f, 1f);
				isCritical = critical > rand;
				if (isCritical) {
					dmg *= 1.5f;
				}
			}
			m_preRpsCount = _rpsCount;

			// DoubleAttack adds one hit on top of any RPS hit count.
			if (GetEquipItemValue(EASkillData.SkillType.DoubleAttack) > Random.Range(0f, 1f)) {
				hitCount++;
			}

			// 10% more damage when the incompatibility table says this type is strong against the
			// target's type.
			var incompatibleData = EAIncompatibleTable.GetData(Data.unitType);
			if (incompatibleData && incompatibleData.isStrengthUnitType(m_enemyAnimal.Data.unitType)) {
				dmg *= 1.1f;
			}
			
			var skillType = EASkillData.SkillType.None;
			switch (m_enemyAnimal.Data.unitType) {
			case EAAnimalData.UnitType.Mammal:
				skillType = EASkillData.SkillType.MammalDamageIncrease;
				break;
			case EAAnimalData.UnitType.Bird:
				skillType = EASkillData.SkillType.BirdDamageIncrease;
				break;
			case EAAnimalData.UnitType.Fish:
				skillType = EASkillData.SkillType.FishDamageIncrease;
				break;
			case EAAnimalData.UnitType.Predator:
				skillType = EASkillData.SkillType.PredatorDamageIncrease;
				break;
			case EAAnimalData.UnitType.Reptile:
				skillType = EASkillData.SkillType.ReptileDamageIncrease;
				break;
			}

			float damageIncrease = GetEquipItemValue(skillType);

			// The fruit bonus for the target's type multiplies, then damage is floored at 1 before
			// being negated for the target.
			dmg = Mathf.Max(1, dmg * (1f + damageIncrease));

			// Lifesteal heals a fraction of the per-hit damage before the hit is delivered,
			// regardless of HitCount.
			float hpAbsorptionRate = GetEquipItemTriggerRate(EASkillData.SkillType.HpAbsorption);
			if (hpAbsorptionRate > Random.Range(0f, 1f)) {
				AddHP(dmg * GetEquipItemValue(EASkillData.SkillType.HpAbsorption));
			}

			// Reflected damage comes back negative and passes through this animal's own AddHP, so
			// evasion and reductions apply to it too.
			m_enemyAnimal.AddHP(new AttackData(-dmg, isCritical, hitCount, Data.unitType), (float reflectDamage) => {
				AddHP(new AttackData(reflectDamage, false, 1, Data.unitType));
			});
		}
	}


	/// <summary>
	/// Weak hit: 5% of the rolled attack, with no defence, critical, bonus or floor; reflection is
	/// ignored.
	/// </summary>
	public void TouchAttack() {
		if (m_enemyAnimal) {
			float dmg = attack * Random.Range(0.8f, 1f) * 0.05f;
			
			m_enemyAnimal.AddHP(new AttackData(-dmg, false, 1, Data.unitType), (float reflectDamage) => {
			});
		}
	}

	/// <summary>
	/// Computes a hit against a given type and defence and returns it through the callback instead
	/// of applying it. Only the normal critical roll is used, with no RPS or double attack.
	/// </summary>
	public void GetDamage(EAAnimalData.UnitType unitType, float defence, System.Action<bool, float> callback) {
		float dmg = attack * Random.Range(0.8f, 1f);
		
		dmg = EAUser.CalculationDamage(dmg, defence);

		bool isCritical = false;
		float rand = Random.Range(0f, 1f);
		isCritical = critical > rand;
		if (isCritical) {
			dmg *= 1.5f;
		}

		var incompatibleData = EAIncompatibleTable.GetData(Data.unitType);
		if (incompatibleData && incompatibleData.isStrengthUnitType(unitType)) {
			dmg *= 1.1f;
		}

		var skillType = EASkillData.SkillType.None;
		switch (unitType) {
		case EAAnimalData.UnitType.Mammal:
			skillType = EASkillData.SkillType.MammalDamageIncrease;
			break;
		case EAAnimalData.UnitType.Bird:
			skillType = EASkillData.SkillType.BirdDamageIncrease;
			break;
		case EAAnimalData.UnitType.Fish:
			skillType = EASkillData.SkillType.FishDamageIncrease;
			break;
		case EAAnimalData.UnitType.Predator:
			skillType = EASkillData.SkillType.PredatorDamageIncrease;
			break;
		case EAAnimalData.UnitType.Reptile:
			skillType = EASkillData.SkillType.ReptileDamageIncrease;
			break;
		}

		float fruitItemDamageIncrease = 0f;

		foreach (var p in m_equipFruitItems) {
			if (p.Value.Data.skillType == skillType) {
				fruitItemDamageIncrease += p.Value.Value;
			}
		}

		dmg = Mathf.Max(1, dmg * (1f + fruitItemDamageIncrease));

		if (callback != null) {
			callback(isCritical, dmg);
		}
	}

	public void ResetHP() {
		_currentHP = hp;
	}

	/// <summary>
	/// Prepares for a new fight. DeathCallback and m_preRpsCount are left unchanged.
	/// </summary>
	public void ResetInstant() {
		_currentHP = hp;
		ChangeHpCallback = null;
		_rpsCount = 0;
	}

	public Dictionary<int, FruitItem> EquipFruitItems {
		get { return m_equipFruitItems; }
	}


	/// <summary>
	/// Unequips any item already in the slot before equipping the new one, then saves all animals.
	/// </summary>
	public void EquipFruitItem(int index, FruitItem item) {
		if (m_equipFruitItems.ContainsKey(index)) {
			if (m_equipFruitItems[index] != null) {
				m_equipFruitItems[index].UnEquip(true);
			}

			m_equipFruitItems[index] = item;
			m_equipFruitItems[index].Equip(this);
		}
		else {
			item.Equip(this);
			m_equipFruitItems.Add(index, item);
		}

		EAUser.Instance.saveAnimals();
	}

	public FruitItem GetEquipFruitItem(int index) {
		if (m_equipFruitItems.ContainsKey(index)) {
			return m_equipFruitItems[index];
		}

		return null;
	}

	/// <summary>
	/// Removes the slot entirely rather than leaving a null entry; a save runs even if the slot was
	/// empty.
	/// </summary>
	public void Unequip(int index) {
		if (m_equipFruitItems.ContainsKey(index)) {
			if (m_equipFruitItems[index] != null) {
				m_equipFruitItems[index].UnEquip(true);
			}

			m_equipFruitItems[index] = null;
			m_equipFruitItems.Remove(index);
		}

		EAUser.Instance.saveAnimals();
	}

	/// <summary>
	/// Finds the slot by item Key and delegates. The break is needed because Unequip(index) removes
	/// from the dictionary being enumerated.
	/// </summary>
	public void Unequip(FruitItem item) {
		if (m_equipFruitItems.ContainsValue(item)) {
			int count = 0;
			foreach (var p in m_equipFruitItems) {
				if (p.Value.Key == item.Key) {
					Unequip(p.Key);
					break;
				}

				++count;
			}
		}

		EAUser.Instance.saveAnimals();
	}
	
	/// <summary>
	/// Null slots are skipped, and the fruit list is stored as a JSON string in the form the
	/// dictionary constructor parses.
	/// </summary>
	public Dictionary<string,object> getSaveData() {
		Dictionary<string,object> dict = new Dictionary<string, object>();
		dict.Add("ID", Data.id);
		dict.Add("Key", Key);
		dict.Add("Enchant", enchant);

		List<Dictionary<string, object>> saveList = new List<Dictionary<string, object>>();
		foreach (var p in m_equipFruitItems) {
			if (p.Value != null) {
				Dictionary<string, object> itemdata = new Dictionary<string, object>();
				itemdata.Add("Index", p.Key);
				itemdata.Add("FruitItemKey", p.Value.Key);
				saveList.Add(itemdata);
			}
		}

		string jsonStr = MiniJSON.Json.Serialize(saveList);
		dict.Add("FruitItem", jsonStr);

		return dict;
	}

	/// <summary>
	/// The roll is compared with the base chance, plus an owned item's value (one is consumed),
	/// plus 0.1 at enchant 0 during the tutorial.
	/// </summary>
	public bool onEnchant(int itemID) {

		float rand = Random.Range(0f, 1f);
		float probability = EnchantProbability;

		if (itemID != -1 && 0 < EAUser.Instance.GetItemCount(itemID)) {
			EAUser.Instance.UseItem(itemID, 1);
			
			EAItemData data = EAItemTable.GetData(itemID);
			probability += data.value;
		}

		if (EAUser.Instance.selectTutorialData && _enchant == 0) {
			probability += 0.1f;
		}
		
		if (probability > rand) {
			++_enchant;
			EAUser.Instance.saveAnimals();
			return true;
		} 

		// Failure drops one level except at 0, 10 and 20, which act as floors: 15 falls to 14,
		// while 20 stays 20.
		if (0 < _enchant && _enchant != 10 && _enchant != 20) {
			--_enchant;
		}
		
		EAUser.Instance.saveAnimals();

		return false;
	}

	/// <summary>
	/// Keeps raising enchant while a roll in 0.9–1.2 exceeds this power divided by the target
	/// power, stopping at max enchant. A ratio of 0.8 always continues, and 1.25 always stops.
	/// </summary>
	public void SimilarPowerEnchant(float power) {
		float rand = Random.Range(0.9f, 1.2f);
		float powerRatio = this.power / power;

		if (!isMaxEnchant && rand > powerRatio) {
			++_enchant;
			SimilarPowerEnchant(power);
		}
	}

	/// <summary>
	/// The win count feeds the RPS critical multiplier in Attack.
	/// </summary>
	public void ResetRPS() {
		_rpsCount = 0;
	}

	public void WinRps() {
		_rpsCount++;
	}


}
