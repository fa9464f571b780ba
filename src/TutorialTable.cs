/*
 * Parses tutorial step rows, each either a touch prompt or a popup. A step holds a screen
 * position, finger rotation, save id and message key. The rows are kept in a static list looked up
 * by id.
 */
using UnityEngine;
using System.Collections.Generic;
using Lorneren;

public class TutorialData : LZEntity
{
    public enum Type
    {
        Touch,
        Popup
    }

    public Type type { get; protected set; }
    public int PositionX { get; protected set; }
    public int PositionY { get; protected set; }
    public int FingerRotate { get; protected set; }
    public int SaveID { get; protected set; }
    public string MessageKey { get; protected set; }

    public TutorialData(JSONObject data = null) : base(null)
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
        // The Type column holds the enum name as text.
        type = Util.Parse<Type>(data.GetString("Type"));
        PositionX = data.GetInt("PositionX");
        PositionY = data.GetInt("PositionY");
        FingerRotate = data.GetInt("FingerRotate");
        // SaveID falls back to 0 when the row gives none.
        SaveID = data.GetInt("SaveID", 0);
        MessageKey = data.GetString("MessageKey");
    }
}

public class TutorialTable : DataTable
{
    const string tableName = "EATutorial";

    /// <summary>
    /// Static: every TutorialTable instance shares it, and it lasts for the whole run.
    /// </summary>
    static List<TutorialData> s_datas = new List<TutorialData>();

    public static List<TutorialData> Datas { get { return s_datas; } }

    public TutorialTable()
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
                TutorialData newData = new TutorialData(datas[i]);
                // Rows the list already Contains are skipped, so reloading keeps one copy of each.
                if (!Datas.Contains(newData))
                {
                    Datas.Add(newData);
                }
            }
        }
    }

    public static TutorialData GetData(int id)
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
}
