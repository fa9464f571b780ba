/*
 * Static definition of one animal species read from a table row: classification enums, model and
 * skin, economy values, base combat stats with per-enchant increments, advancement links and a
 * lock value. Init and Update both go through setDatas, which overwrites every property from the
 * row.
 */
using UnityEngine;

public class EAAnimalData : LZEntity {

	public enum UnitType {
		None,
		Mammal,
		Reptile,
		Fish,
		Bird,
		Predator,
		Legend,
		LegendSea,
        Boss,
	}

	public enum AreaType {
		Europe,
		Africa,
		MiddleEast,
		Asia,
		Oceania,
		NorthAmerica,
		SouthAmerica,
		Sea,
		None
	}

	public enum Habitat {
		Meadow, //초원
		Plain, // 사바나
		Jungle, // 정글
		Sea, //깊은 바다
		Waterside, //연안
		Desert, //사막
		Polar, //북극해
		AncientJungle, //고대정글
		AncientSea, //고대바다
		Ground,		//지면
		None
	}

	/// <summary>
	/// Static and mutable cap read by EAAnimal.isMaxEnchant and SimilarPowerEnchant, so changing it
	/// affects every animal.
	/// </summary>
	public static int MAX_ANIMAL_ENCHANT = 30;


    public EAAnimalData(JSONObject data = null) : base(null) {
		Init(data);
	}

	public UnitType unitType { get; protected set; }

	public AreaType areaType { get; protected set; }

	public Habitat habitat { get; protected set; }

	public int Grade { get; protected set; }
	public string Model  { get; protected set; }
	public string Skin  { get; protected set; }
	public float Scale { get; protected set; }

	public int Price { get; protected set; }

	public float AP  { get; protected set; }
	
	public string IconImageFileName  { get; protected set; }
	
	public int EnchantPrice  { get; protected set; }
	public float EnchantProbability  { get; protected set; }

	public float Attack  { get; protected set; }
	public float Defence  { get; protected set; }
	public float HP  { get; protected set; }
	public float Critical  { get; protected set; }

	public float AttackIncrement  { get; protected set; }
	public float DefenceIncrement  { get; protected set; }
	public float HPIncrement  { get; protected set; }
	public float CriticalIncrement  { get; protected set; }

	public int AdvancementListID  { get; protected set; }

	public int AdvancementAnimalID  { get; protected set; }

	public int AdvancementValue  { get; protected set; }

	public int EnhancedStone  { get; protected set; }


	public int Lock { get; protected set; }

	public override void Init(JSONObject data) {
		base.Init(data);

        setDatas(data);
	}

	public override void Update(JSONObject data) {
		base.Update(data);

        setDatas(data);
	}

    /// <summary>
    /// Enum fields are parsed from their names; the unit type is read from the key "Unittype" and
    /// the area from "Area".
    /// </summary>
    private void setDatas(JSONObject data) {
        unitType = Util.Parse<UnitType>(data.GetString("Unittype"));
		areaType = Util.Parse<AreaType>(data.GetString("Area"));
		habitat = Util.Parse<Habitat>(data.GetString("Habitat"));
		Price = data.GetInt("Price");
		AP = data.GetFloat("AP");

		Model = data.GetString("Model");
		Skin = data.GetString("Skin");
		Grade = data.GetInt("Grade");
		Scale = data.GetFloat("Scale");
		// Example: Model "lion" and Skin "2" give "icon_animal_lion_2".
		IconImageFileName = string.Format("icon_animal_{0}_{1}", Model, Skin);

		EnchantPrice = data.GetInt("EnchantPrice");
		EnchantProbability = data.GetFloat("EnchantProbability");

		Attack = data.GetFloat("Attack");
		Defence = data.GetFloat("Defence");
		HP = data.GetFloat("HP");
		Critical = data.GetFloat("Critical");

		AttackIncrement = data.GetFloat("AttackIncrement");
		DefenceIncrement = data.GetFloat("DefenceIncrement");
		HPIncrement = data.GetFloat("HPIncrement");
		CriticalIncrement = data.GetFloat("CriticalIncrement");
		
		AdvancementListID = data.GetInt("AdvancementListID");
		AdvancementAnimalID = data.GetInt("AdvancementAnimalID");
		AdvancementValue = data.GetInt("AdvancementValue");

		EnhancedStone = data.GetInt("EnhancedStone");

		Lock = data.GetInt("Lock");
    }
}
