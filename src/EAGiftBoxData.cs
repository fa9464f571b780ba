/*
 * Parses one gift box row into its gift and reward types, item id, rate, and slash-separated
 * integer min and max arrays. Init and Update both overwrite every field through setDatas.
 */
using System;
using UnityEngine;

public class EAGiftBoxData : LZEntity
{
    public enum GiftType
    {
        Fixed,
        Random,
        None,
    }
    public GiftType giftType
    {
        get
        {
            return m_giftType;
        }
    }
    GiftType m_giftType = GiftType.None;

    public GiftCard.GiftRewardType giftRewardType
    {
        get
        {
            return m_giftRewardType;
        }
    }
    GiftCard.GiftRewardType m_giftRewardType = GiftCard.GiftRewardType.None;

    public float rate { get; protected set; }
    public int itemID { get; protected set; }
    public int[] minValues { get; protected set; }
    /// <summary>
    /// minValues and maxValues are built separately, so their lengths match only if the two columns
    /// hold the same number of pieces.
    /// </summary>
    public int[] maxValues { get; protected set; }

    public EAGiftBoxData(JSONObject data = null) : base(null)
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
        m_giftType = Util.Parse<GiftType>(data.GetString("GiftType"));
        m_giftRewardType = Util.Parse<GiftCard.GiftRewardType>(data.GetString("GiftRewardType"));

        itemID = data.GetInt("ItemID");
        rate = data.GetFloat("Rate");

        string[] minvalues = data.GetString("MinValue").Split('/');
        // Split always returns at least one piece, so this test always passes and the array is
        // always rebuilt. "10/20" gives {10, 20} and "5" gives {5}, while an empty value yields
        // one empty piece that int.Parse rejects with FormatException.
        if (0 < minvalues.Length)
        {
            minValues = new int[minvalues.Length];
            for (int i = 0; i < minvalues.Length; ++i) { minValues[i] = int.Parse(minvalues[i]); }
        }

        string[] maxvalues = data.GetString("MaxValue").Split('/');
        if (0 < maxvalues.Length)
        {
            maxValues = new int[maxvalues.Length];
            for (int i = 0; i < maxvalues.Length; ++i) { maxValues[i] = int.Parse(maxvalues[i]); }
        }
    }
}
