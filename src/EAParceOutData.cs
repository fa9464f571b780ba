/*
 * Parses one row that pairs an animal grade with slash-separated item ids and item rates.
 */
using System.Globalization;
using UnityEngine;

public class EAParceOutData : LZEntity
{
    /// <summary>
    /// With null data nothing is parsed, and the fields keep their defaults: grade 0 and null
    /// arrays.
    /// </summary>
    public EAParceOutData(JSONObject data = null) : base(null)
    {
        if (data != null)
        {
            Init(data);
        }
    }

    public int AnimalGrade { get; protected set; }
    public int[] ItemIds { get; protected set; }
    public float[] itemRates { get; protected set; }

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
        AnimalGrade = data.GetInt("AnimalGrade");

        string[] arrTemp = data.GetString("ItemIds").Split('/');
        // Split returns at least one piece, so both arrays are always rebuilt; "3/7" gives ItemIds
        // {3, 7}. Each array is sized from its own column, so the two lengths can differ.
        if(0 < arrTemp.Length)
        {
            ItemIds = new int[arrTemp.Length];
            for (int i = 0; i < arrTemp.Length; ++i){ ItemIds[i] = int.Parse(arrTemp[i]);}
        }

        arrTemp = data.GetString("ItemRates").Split('/');
        if(0 < arrTemp.Length)
        {
            itemRates = new float[arrTemp.Length];
            for (int i = 0; i < arrTemp.Length; ++i) { itemRates[i] = float.Parse(arrTemp[i], CultureInfo.InvariantCulture); }
        }
    }
}
