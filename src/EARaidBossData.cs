/*
 * Holds one raid boss's stats, rewards and display data, filled from a JSONObject row. The
 * constructor and Init run base.Init and then setDatas, while Update runs base.Update and then
 * setDatas, so each call reads the fields again from the row. List columns arrive as strings.
 * Simple lists are split on '/', and the fruit-grade columns use '|' between groups and '/' inside
 * a group. Decimal values are parsed with the invariant culture, so a dot is the decimal separator
 * whatever the device locale.
 */
using System.Collections.Generic;
using System.Globalization;

public class EARaidBossData : LZEntity
{
	public string Model				{ get; protected set; }
	public string Skin				{ get; protected set; }

	public float Attack				{ get; protected set; }
	public float Defence			{ get; protected set; }
	public float HP					{ get; protected set; }
	public float Critical			{ get; protected set; }

	public EAAnimalData.UnitType unitType	{ get; protected set; }

	/// <summary>
	/// Each array is parsed on its own from its own column, so its length comes from the data
	/// alone.
	/// </summary>
	public int[] Skills;
	public float[] SkillTriggerRates;

	public int RewardMinGold		{ get; protected set; }
	public int RewardMaxGold		{ get; protected set; }
	public float RewardMinGodStoneRate			{ get; protected set; }
	public float RewardMaxGodStoneRate			{ get; protected set; }
	public int[] RewardItemIDs					{ get; protected set; }
	public float[] RewardItemMinRates				{ get; protected set; }
	public float[] RewardItemMaxRates				{ get; protected set; }
	public int[] RewardItemCount				{ get; protected set; }
	public int[] RewardFruitIDs					{ get; protected set; }
	public float[] RewardFruitMinRates				{ get; protected set; }
	public float[] RewardFruitMaxRates				{ get; protected set; }
	/// <summary>
	/// These lists are created with the object, and setDatas adds one inner list for each
	/// '|'-separated group in the column.
	/// </summary>
	public List<List<int>> RewardFruitGrades		= new List<List<int>>();
	public List<List<float>> RewardFruitGradeRates	= new List<List<float>>();

	public string[] Speech			{ get; protected set; }

	public int BGNumber				{ get; protected set; }
	public string Day				{ get; protected set; }

	#region Initialize

	/// <summary>
	/// Passes null to the base constructor and hands data to Init, which does all the reading.
	/// </summary>
	public EARaidBossData(JSONObject data = null) : base(null)
	{
		Init(data);
	}

	public override void Init(JSONObject data)
	{
		base.Init(data);
		setDatas(data);
	}
	
	public override void Update(JSONObject data)
	{
		base.Update(data);
		setDatas(data);
	}

	void setDatas(JSONObject data)
	{
		Model = data.GetString("Model");
		Skin = data.GetString("Skin");

		Attack = data.GetFloat("Attack");
		Defence = data.GetFloat("Defence");
		HP = data.GetFloat("HP");
		Critical = data.GetFloat("Critical");

		unitType = Util.Parse<EAAnimalData.UnitType>(data.GetString("UnitType"));
		
		// RemoveEmptyEntries drops blank pieces, so an empty column gives a zero-length array and
		// "3//7" gives {3, 7}. int.Parse throws on any other non-numeric piece.
		string[] tmpSkills = data.GetString("Skills").Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 <= tmpSkills.Length)
		{
			Skills = new int[tmpSkills.Length];
			for(int i = 0; i < tmpSkills.Length; i++)
				Skills[i] = int.Parse(tmpSkills[i]);
		}
		string[] tmpSkillTriggerRates = data.GetString("SkillTriggerRates").Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 <= tmpSkillTriggerRates.Length)
		{
			SkillTriggerRates = new float[tmpSkillTriggerRates.Length];
			for(int i = 0; i < tmpSkillTriggerRates.Length; i++)
				SkillTriggerRates[i] = float.Parse(tmpSkillTriggerRates[i], CultureInfo.InvariantCulture);
		}

		RewardMinGold = data.GetInt("RewardMinGold");
		RewardMaxGold = data.GetInt("RewardMaxGold");
		RewardMinGodStoneRate = data.GetFloat("RewardMinGodStoneRate");
		RewardMaxGodStoneRate = data.GetFloat("RewardMaxGodStoneRate");
		// The reward item columns follow the same '/' pattern. IDs, min rates, max rates and
		// counts are read into separate arrays in that order.
		string[] tmpRewardItemIDs = data.GetString("RewardItemIDs").Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 <= tmpRewardItemIDs.Length)
		{
			RewardItemIDs = new int[tmpRewardItemIDs.Length];
			for(int i = 0; i < tmpRewardItemIDs.Length; i++)
				RewardItemIDs[i] = int.Parse(tmpRewardItemIDs[i]);
		}
		string[] tmpRewardItemMinRates = data.GetString("RewardItemMinRates").Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 <= tmpRewardItemMinRates.Length)
		{
			RewardItemMinRates = new float[tmpRewardItemMinRates.Length];
			for(int i = 0; i < tmpRewardItemMinRates.Length; i++)
				RewardItemMinRates[i] = float.Parse(tmpRewardItemMinRates[i], CultureInfo.InvariantCulture);
		}
		string[] tmpRewardItemMaxRates = data.GetString("RewardItemMaxRates").Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 <= tmpRewardItemMaxRates.Length)
		{
			RewardItemMaxRates = new float[tmpRewardItemMaxRates.Length];
			for(int i = 0; i < tmpRewardItemMaxRates.Length; i++)
				RewardItemMaxRates[i] = float.Parse(tmpRewardItemMaxRates[i], CultureInfo.InvariantCulture);
		}
		// The JSON key is the singular RewardItemCount.
		string[] tmpRewardItemCounts = data.GetString("RewardItemCount").Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 <= tmpRewardItemCounts.Length)
		{
			RewardItemCount = new int[tmpRewardItemCounts.Length];
			for(int i = 0; i < tmpRewardItemCounts.Length; i++)
				RewardItemCount[i] = int.Parse(tmpRewardItemCounts[i]);
		}
		string[] tmpRewardFruitIDs = data.GetString("RewardFruitIDs").Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 <= tmpRewardFruitIDs.Length)
		{
			RewardFruitIDs = new int[tmpRewardFruitIDs.Length];
			for(int i = 0; i < tmpRewardFruitIDs.Length; i++)
				RewardFruitIDs[i] = int.Parse(tmpRewardFruitIDs[i]);
		}
		string[] tmpRewardFruitMinRates = data.GetString("RewardFruitMinRates").Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 <= tmpRewardFruitMinRates.Length)
		{
			RewardFruitMinRates = new float[tmpRewardFruitMinRates.Length];
			for(int i = 0; i < tmpRewardFruitMinRates.Length; i++)
				RewardFruitMinRates[i] = float.Parse(tmpRewardFruitMinRates[i], CultureInfo.InvariantCulture);
		}
		string[] tmpRewardFruitMaxRates = data.GetString("RewardFruitMaxRates").Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 <= tmpRewardFruitMaxRates.Length)
		{
			RewardFruitMaxRates = new float[tmpRewardFruitMaxRates.Length];
			for(int i = 0; i < tmpRewardFruitMaxRates.Length; i++)
				RewardFruitMaxRates[i] = float.Parse(tmpRewardFruitMaxRates[i], CultureInfo.InvariantCulture);
		}
		// Groups are split on '|' with empty groups dropped, then each group is split on '/'
		// keeping empty pieces. So "1/2|3" yields [[1,2],[3]], while "1//2" makes int.Parse throw
		// on the empty piece.
		string[] tmpRewardFruitGrades = data.GetString("RewardFruitGrades").Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
		// An empty column adds no groups.
		if(0 < tmpRewardFruitGrades.Length)
		{
			for(int i = 0; i < tmpRewardFruitGrades.Length; i++)
			{
				string[] tmp = tmpRewardFruitGrades[i].Split('/');
				List<int> rewardFruitGrade = new List<int>();
				for(int j = 0; j < tmp.Length; j++)
					rewardFruitGrade.Add(int.Parse(tmp[j]));
				RewardFruitGrades.Add(rewardFruitGrade);
			}
		}
		// Follows the same two-level pattern with floats, so "0.5/0.5|1" yields [[0.5,0.5],[1]].
		string[] tmpRewardFruitGradeRates = data.GetString("RewardFruitGradeRates").Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(0 < tmpRewardFruitGradeRates.Length)
		{
			for(int i = 0; i < tmpRewardFruitGradeRates.Length; i++)
			{
				string[] tmp = tmpRewardFruitGradeRates[i].Split('/');
				List<float> rewardFruitGradeRate = new List<float>();
				for(int j = 0; j < tmp.Length; j++)
					rewardFruitGradeRate.Add(float.Parse(tmp[j], CultureInfo.InvariantCulture));
				RewardFruitGradeRates.Add(rewardFruitGradeRate);
			}
		}

		// This split keeps empty pieces. An empty column gives one empty string, and "a//b" gives
		// three entries.
		Speech = data.GetString("Speech").Split('/');

		// Read from the JSON key BG.
		BGNumber = data.GetInt("BG");
		Day = data.GetString("Day");
	}

	#endregion
}
