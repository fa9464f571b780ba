/*
 * Turns one fruit item row into drop, skill and enchant settings, splitting slash-separated
 * columns into per-level numeric arrays. Init and Update both run the base handling and then
 * setDatas, which parses each column into its own array. Float columns use the invariant culture,
 * so a dot is always the decimal separator; int columns use int.Parse with the current culture. An
 * array is replaced only when its column holds at least two values, so a single-value column
 * leaves the previous array in place, or null on a new object.
 */
using System;
using System.Globalization;
using UnityEngine;

public class EAFruitItemData : LZEntity
{
    public enum DropType
    {
        Normal,
        Hidden,
        None,
    }
    public DropType dropType
    {
        get
        {
            return m_dropType;
        }
    }
    /// <summary>
    /// Starts as None and stays None on an object built without data.
    /// </summary>
    DropType m_dropType = DropType.None;

    public EASkillData.SkillType skillType
    {
        get
        {
            return m_skillType;
        }
    }
    EASkillData.SkillType m_skillType = EASkillData.SkillType.None;

    public float DropRate { get; protected set; }

    public float[] MinValue { get; protected set; }
    public float[] MaxValue { get; protected set; }
    /// <summary>
    /// IncrementValues, TriggerRates, TriggerIncrements and the two advancement arrays are public
    /// fields, so other code can replace them directly. The properties can only be set from this
    /// class or its subclasses.
    /// </summary>
    public float[] IncrementValues;

    public float ExtraValue { get; protected set; }

    public float[] TriggerRates;
    public float[] TriggerIncrements;

    public int[] advancementIDs;
    public int[] advancementValues;

    public int[] EnchantPrices { get; protected set; }
    public float[] EnchantProbabilitys { get; protected set; }
    public string IconPrefixFileName { get; protected set; }
    public int[] SellPrices { get; protected set; }

    /// <summary>
    /// Init runs only for non-null data. With null, every member keeps its default, such as null
    /// arrays and None types.
    /// </summary>
    public EAFruitItemData(JSONObject data = null) : base(null)
    {
        if (data != null)
        {
            Init(data);
        }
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
        m_dropType = Util.Parse<DropType>(data.GetString("DropType"));
        m_skillType = Util.Parse<EASkillData.SkillType>(data.GetString("SkillType"));

        ExtraValue = data.GetFloat("ExtraValue");

        DropRate = data.GetFloat("DropRate");

        // Example: "1.5/2/3" splits into three pieces and becomes {1.5, 2, 3}. "4" gives one
        // piece, fails the 1 < Length test and leaves MinValue as it was.
        string[] minvalues = data.GetString("MinValue").Split('/');
        if (1 < minvalues.Length)
        {
            MinValue = new float[minvalues.Length];
            // A piece that is not a number, including the empty piece in "1//2", makes float.Parse
            // throw FormatException, and setDatas stops partway.
            for (int i = 0; i < minvalues.Length; ++i){ MinValue[i] = float.Parse(minvalues[i], CultureInfo.InvariantCulture); }
        }

        string[] maxvalues = data.GetString("MaxValue").Split('/');
        if (1 < maxvalues.Length)
        {
            MaxValue = new float[maxvalues.Length];
            for (int i = 0; i < maxvalues.Length; ++i) { MaxValue[i] = float.Parse(maxvalues[i], CultureInfo.InvariantCulture); }
        }

        string[] incrementValues = data.GetString("IncrementValue").Split('/');
        if (1 < incrementValues.Length)
        {
            IncrementValues = new float[incrementValues.Length];
            for (int i = 0; i < incrementValues.Length; ++i) { IncrementValues[i] = float.Parse(incrementValues[i], CultureInfo.InvariantCulture); }
        }

        string[] triggerRates = data.GetString("TriggerRates").Split('/');
        if (1 < triggerRates.Length)
        {
            TriggerRates = new float[triggerRates.Length];
            for (int i = 0; i < triggerRates.Length; ++i) { TriggerRates[i] = float.Parse(triggerRates[i], CultureInfo.InvariantCulture); }
        }

        string[] triggerIncrements = data.GetString("TriggerIncrements").Split('/');
        if (1 < triggerIncrements.Length)
        {
            TriggerIncrements = new float[triggerIncrements.Length];
            for (int i = 0; i < triggerIncrements.Length; ++i) { TriggerIncrements[i] = float.Parse(triggerIncrements[i], CultureInfo.InvariantCulture); }
        }

        string[] advancementIDs = data.GetString("AdvancementIDs").Split('/');
        if (1 < advancementIDs.Length)
        {
            this.advancementIDs = new int[advancementIDs.Length];
            // Ids and values are parsed with int.Parse, so a decimal piece such as "1.5" throws
            // instead of being rounded.
            for (int i = 0; i < advancementIDs.Length; ++i) { this.advancementIDs[i] = int.Parse(advancementIDs[i]); }
        }

        string[] advancementValues = data.GetString("AdvancementValues").Split('/');
        if (1 < advancementValues.Length)
        {
            this.advancementValues = new int[advancementValues.Length];
            for (int i = 0; i < advancementValues.Length; ++i) { this.advancementValues[i] = int.Parse(advancementValues[i]); }
        }

        string[] prices = data.GetString("EnchantPrices").Split('/');
        if (1 < prices.Length)
        {
            EnchantPrices = new int[prices.Length];
            for (int i = 0; i < prices.Length; ++i) { EnchantPrices[i] = int.Parse(prices[i]); }
        }
        string[] probabilitys = data.GetString("EnchantProbabilitys").Split('/');
        if (1 < probabilitys.Length)
        {
            EnchantProbabilitys = new float[probabilitys.Length];
            for (int i = 0; i < probabilitys.Length; ++i) { EnchantProbabilitys[i] = float.Parse(probabilitys[i], CultureInfo.InvariantCulture); }
        }

        IconPrefixFileName = data.GetString("IconFileName");

        string[] sells = data.GetString("SellPrices").Split('/');
        if (1 < sells.Length)
        {
            SellPrices = new int[sells.Length];
            for (int i = 0; i < sells.Length; ++i) { SellPrices[i] = int.Parse(sells[i]); }
        }
    }
}
