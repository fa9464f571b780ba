/*
 * Parses skill rows into EASkillData, whose type, trigger and effect range come from enum names
 * given as text in the data. Every EASkillTable shares one static list of these rows. Lookups scan
 * that list in insertion order, by id or by skill type. Optional columns are read only when they
 * have text, so on Update an empty column keeps the value from the previous parse.
 */
using UnityEngine;
using System.Collections.Generic;
using Lorneren;

public class EASkillData : LZEntity
{
    public enum SkillType
    {
        Hp,
        Attack,
        Defence,
        Critical,
        MammalDamageIncrease,
        FishDamageIncrease,
        BirdDamageIncrease,
        ReptileDamageIncrease,
        PredatorDamageIncrease,
        MammalDamageDecrease,
        FishDamageDecrease,
        BirdDamageDecrease,
        ReptileDamageDecrease,
        PredatorDamageDecrease,
        BossSkillDamageDecrease,
        DoubleAttack,
        Evasion,
        DamageReflect,
        HpAbsorption,
        BossSkillEvasion,
        Resurrection,
        Breathe,
        ClawAttack,
        InstantDeath,
        CriticalSkill,
        Freeze,
        EnvoyOfDeath,
        TailAttack,
        None
    }
    public enum SkillTriggerType
    {
        PassiveRate,
        PassiveStatus,
        ActiveAttack,
        None
    }
    public enum EffectRange
    {
        Single,
        Multi,
        None
    }
    /// <summary>
    /// All three stay None until parsed; the effect range stays None when its column is empty.
    /// </summary>
    SkillType m_skillType = SkillType.None;
    SkillTriggerType m_skillTriggerType = SkillTriggerType.None;
    EffectRange m_effectRange = EffectRange.None;

    public SkillType skillType { get { return m_skillType; } }
    public SkillTriggerType skillTriggerType { get { return m_skillTriggerType; } }
    public EffectRange effectRange { get { return m_effectRange; } }

    public int TargetCount { get; protected set; }
    public int Value { get; protected set; }
    public string Effect { get; protected set; }
    public string Sound { get; protected set; }

    public EASkillData(JSONObject data = null) : base(null)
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
        // These two are parsed unconditionally, unlike the columns below.
        m_skillType = Util.Parse<SkillType>(data.GetString("SkillType"));
        m_skillTriggerType = Util.Parse<SkillTriggerType>(data.GetString("SkillTriggerType"));
        // Each optional column is copied only when its text is non-empty. An empty TargetCount or
        // Value therefore leaves 0 on a new row and the old number on an update.
        if (0 < data.GetString("EffectRange").Length)
            m_effectRange = Util.Parse<EffectRange>(data.GetString("EffectRange"));
        if (0 < data.GetString("TargetCount").Length) 
            TargetCount = data.GetInt("TargetCount");
        if (0 < data.GetString("Value").Length) 
            Value = data.GetInt("Value");
        if (0 < data.GetString("Effect").Length)
            Effect = data.GetString("Effect");
        if( 0 < data.GetString("Sound").Length )
            Sound = data.GetString("Sound");
    }
}

public class EASkillTable : DataTable
{
    const string tableName = "EASkills";

    /// <summary>
    /// Static: every table instance shares it, and nothing here ever clears it.
    /// </summary>
    static List<EASkillData> s_datas = new List<EASkillData>();

    public static List<EASkillData> Datas { get { return s_datas; } }

    public EASkillTable()
    {

    }

    public void loadDatas()
    {

        LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            for (int i = 0; i < datas.Count; i++)
            {
                EASkillData newData = new EASkillData(datas[i]);
                // Rows the list already Contains are not added again.
                if (!Datas.Contains(newData))
                {
                    Datas.Add(newData);
                }
            }
        }
    }

    public static EASkillData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
        {
            if (Datas[i].id == id)
            {
                return Datas[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first row of the given type, so when several skills share a type, this overload
    /// never returns the later ones.
    /// </summary>
    public static EASkillData GetData(EASkillData.SkillType type)
    {
        for (int i = 0; i < Datas.Count; i++)
        {
            if (Datas[i].skillType == type)
            {
                return Datas[i];
            }
        }
        return null;
    }

}
