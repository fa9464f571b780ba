/*
 * Parses one enchant row into its price and status values, plus two five-entry lists for enchant
 * probability and sell price that are looked up by a 1-based grade.
 */
using System.Collections.Generic;
using UnityEngine;

public class EAEnchantProbabilityData : LZEntity
{
    public EAEnchantProbabilityData(JSONObject data = null) : base(null)
    {
        Init(data);
    }
    
    public float Price { get; protected set; }
    public float StatusIncrement { get; protected set; }
    public float Status { get; protected set; }

    /// <summary>
    /// After setDatas, both lists hold exactly five entries, with index 0 for grade 1.
    /// </summary>
    List<float> EnchantProbabilitys = new List<float>();
    List<float> SellPrices = new List<float>();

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
        Price = data.GetFloat("Price");
        StatusIncrement = data.GetFloat("StatusIncrement");
        Status = data.GetFloat("Status");

        // Clearing first keeps an Update from appending a second set of five behind the first.
        EnchantProbabilitys.Clear();
        SellPrices.Clear();
        EnchantProbabilitys.Add(data.GetFloat("EnchantProbability_1"));
        EnchantProbabilitys.Add(data.GetFloat("EnchantProbability_2"));
        EnchantProbabilitys.Add(data.GetFloat("EnchantProbability_3"));
        EnchantProbabilitys.Add(data.GetFloat("EnchantProbability_4"));
        EnchantProbabilitys.Add(data.GetFloat("EnchantProbability_5"));
        SellPrices.Add(data.GetFloat("SellPrice_1"));
        SellPrices.Add(data.GetFloat("SellPrice_2"));
        SellPrices.Add(data.GetFloat("SellPrice_3"));
        SellPrices.Add(data.GetFloat("SellPrice_4"));
        SellPrices.Add(data.GetFloat("SellPrice_5"));
    }

    public float EnchantProbability(int grade)
    {
        // Grade is 1-based: grade 1 reads index 0 and grade 5 reads index 4. Grade 0 or anything
        // above 5 throws ArgumentOutOfRangeException.
        return EnchantProbabilitys[grade - 1];
    }

    public float SellPrice(int grade)
    {
        return SellPrices[grade - 1];
    }
}
