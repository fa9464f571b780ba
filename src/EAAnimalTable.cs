/*
 * Holds every animal row in one static list shared by all instances, and answers lookups by id and
 * random picks by grade. loadDatas hands the table name to the base loader, and rows reach the
 * list through InsertData. GetRandomAnimal builds a grade-to-ids index from that list the first
 * time it runs and reuses it afterwards.
 */
using System.Collections.Generic;
using Lorneren;
using UnityEngine;

public class EAAnimalTable : DataTable
{
    const string tableName = "EAAnimals";

    private static List<EAAnimalData> s_datas = new List<EAAnimalData>();
    public static List<EAAnimalData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    /// <summary>
    /// Maps a grade to the ids of animals with that grade. It is filled only on a GetRandomAnimal
    /// call while it is empty, so rows inserted afterwards are not indexed.
    /// </summary>
    private static Dictionary<int, List<int>> m_gradeAnimals = new Dictionary<int, List<int>>() { };

    public void loadDatas()
    {
        LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            for (int i = 0; i < datas.Count; ++i)
            {
                EAAnimalData data = new EAAnimalData(datas[i]);

                // List.Contains uses the row's Equals, so a new row is dropped only when that
                // equality matches one already stored.
                if (!Datas.Contains(data))
                    Datas.Add(data);
            }
        }
    }

    public static EAAnimalData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (Datas[i].id == id)
                return Datas[i];
        }
        return null;
    }

    public static EAAnimalData GetRandomAnimal(int grade)
    {
        if (0 >= m_gradeAnimals.Count)
        {
            _SetGradeAnimalDictonary();
        }

        // Grades above 5 are treated as 5, so 8 becomes 5; lower grades pass through unchanged.
        grade = Mathf.Min(5, grade);

        if (m_gradeAnimals.ContainsKey(grade))
        {
            // Each list has at least one id because it is created with its first entry. The
            // exclusive upper bound keeps pos inside the list, so 3 ids give 0 to 2.
            int pos = Random.Range(0, m_gradeAnimals[grade].Count);

            return GetData(m_gradeAnimals[grade][pos]);
        }
        return null;
    }

    static void _SetGradeAnimalDictonary()
    {
        m_gradeAnimals.Clear();
        for (int i = 0; i < s_datas.Count; ++i)
        {
            EAAnimalData data = s_datas[i];

            if (m_gradeAnimals.ContainsKey(data.Grade))
            {
                m_gradeAnimals[data.Grade].Add(data.id);
            }
            else
            {
                List<int> tempList = new List<int>();
                tempList.Add(data.id);
                m_gradeAnimals.Add(data.Grade, tempList);
            }
        }
    }
}
