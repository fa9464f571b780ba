/*
 * Reads one dungeon row from JSON into stats and reward rates that only this class or subclasses
 * can set. Construction, Init and Update all end in setDatas, so a later Update replaces every
 * value instead of merging.
 */
using UnityEngine;

public class EADungeonData : LZEntity
{
    public EADungeonData(JSONObject data = null) : base(null)
    {
        Init(data);
    }

    public int AnimalID { get; protected set; }
    public float HP { get; protected set; }
    public float Attack { get; protected set; }
    public float Defence { get; protected set; }

    public int RewardGold { get; protected set; }

    public float RewardGemRate { get; protected set; }
    public float RewardStoneRate { get; protected set; }
    public float RewardGodStoneRate { get; protected set; }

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
        // AnimalID and RewardGold are read with 1 as the fallback argument, while the stats and
        // reward rates use 0.
        AnimalID = data.GetInt("AnimalID", 1);

        RewardGold = data.GetInt("RewardGold", 1);
        HP = data.GetFloat("HP", 0f);
        Attack = data.GetFloat("Attack", 0f);
        Defence = data.GetFloat("Defence", 0f);

        RewardGemRate = data.GetFloat("RewardGemRate", 0f);
        RewardStoneRate = data.GetFloat("RewardStoneRate", 0f);
        RewardGodStoneRate = data.GetFloat("RewardGodStoneRate", 0f);
    }
}
