/*
 * Loads the attendance rewards (EAAttendance) into one static list; GetData finds a day by id.
 */
using System.Collections.Generic;
using Lorneren;

public class AttendanceTable : DataTable
{
    const string tableName = "EAAttendance";

    static List<AttendanceData> s_datas = new List<AttendanceData>();

    public static List<AttendanceData> Datas { get { return s_datas; } }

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
                Datas.Add(new AttendanceData(datas[i]));
            }
        }
    }

    public static AttendanceData GetData(int id)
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
