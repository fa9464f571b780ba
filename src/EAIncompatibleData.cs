/*
 * Reads one unit-type row and the slash-separated unit types it is strong against. It answers
 * whether a given type is in that list.
 */
using System;
using UnityEngine;

public class EAIncompatibleData : LZEntity
{
    public EAAnimalData.UnitType unitType;
    public EAAnimalData.UnitType[] strengthsUnitTypes;


    public EAIncompatibleData(JSONObject data = null) : base(null)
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
        unitType = Util.Parse<EAAnimalData.UnitType>(data.GetString("UnitType"));

        string[] Strengths = data.GetString("Strengths").Split('/');

        // Split yields at least one piece, so the array is always rebuilt. Each piece, such as
        // both halves of "X/Y", is converted with Util.Parse.
        if (0 < Strengths.Length)
        {
            strengthsUnitTypes = new EAAnimalData.UnitType[Strengths.Length];
            for (int i = 0; i < Strengths.Length; i++)
            {
                strengthsUnitTypes[i] = Util.Parse<EAAnimalData.UnitType>(Strengths[i]);
            }
        }
    }

    public bool isStrengthUnitType(EAAnimalData.UnitType type)
    {
        // Linear scan that returns true on the first matching entry and false when none match.
        for (int i = 0; i < strengthsUnitTypes.Length; ++i)
        {
            if (strengthsUnitTypes[i] == type)
            {
                return true;
            }
        }
        return false;
    }
}
