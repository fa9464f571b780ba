using UnityEngine;
using Lorneren;

[System.Serializable]
public class LZEntity : ListDataBase
{
    // ===================== Setting Section ============================

    protected SGuard.CSecureVar<int> se_id = new SGuard.CSecureVar<int> ();
    protected string m_name;
    protected string m_name_eng;
    protected string m_name_jpn;
    protected string m_name_chi;
    public string m_desc;
    public string m_desc_eng;
    public string m_desc_jpn;
    public string m_desc_chi;

    // ===================== Setting Section ============================

    public LZEntity(JSONObject data = null)
    {
        if (data != null)
        {
            Init(data);
        }
    }

    public int id
    {
        get
        {
            return se_id.Get ();
        }

        protected set
        {
            se_id.Set (value);
        }
    }
    public virtual string name
    {
        get
        {
            if (LangPack.langType == LangPack.LangType.CHI)
            {
                return m_name_chi;
            }
            else if (LangPack.langType == LangPack.LangType.JPN)
            {
                return m_name_jpn;
            }
            else if (LangPack.langType == LangPack.LangType.ENG)
            {
                return m_name_eng;
            }
            else
            {
                return m_name;
            }
        }
    }

    public virtual string descript
    {
        get
        {
            if (LangPack.langType == LangPack.LangType.CHI)
            {
                return m_desc_chi;
            }
            else if (LangPack.langType == LangPack.LangType.JPN)
            {
                return m_desc_jpn;
            }
            else if (LangPack.langType == LangPack.LangType.ENG)
            {
                return m_desc_eng;
            }
            else
            {
                return m_desc;
            }
        }
    }

    public virtual void Init(JSONObject data) {
        setDatas (data);
    }

	public virtual void Update(JSONObject data) {
        setDatas (data);
    }

    private void setDatas(JSONObject data) {
        id = data.GetInt("ID", 9999);

        if (data.Get("Name") != null)
        {
            m_name = data.GetString("Name").Replace("\\n", "\n");  
        }
        else
        {
            m_name = string.Empty;
        }

        if (data.Get("Name_ENG") != null)
        {
            m_name_eng = data.GetString("Name_ENG").Replace("\\n", "\n");
        }
        else
        {
            m_name_eng = string.Empty;
        }

        if (data.Get("Name_JPN") != null)
        {
            m_name_jpn = data.GetString("Name_JPN").Replace("\\n", "\n");
        }
        else
        {
            m_name_jpn = string.Empty;
        }

        if (data.Get("Name_CHI") != null)
        {
            m_name_chi = data.GetString("Name_CHI").Replace("\\n", "\n");
        }
        else
        {
            m_name_chi = string.Empty;
        }

        if (data.Get("Desc") != null)
        {
            m_desc = data.GetString("Desc").Replace("\\n", "\n");  
        }
        else
        {
            m_desc = string.Empty;
        }

        if (data.Get("Desc_ENG") != null)
        {
            m_desc_eng = data.GetString("Desc_ENG").Replace("\\n", "\n");
        }
        else
        {
            m_desc_eng = string.Empty;
        }

        if (data.Get("Desc_JPN") != null)
        {
            m_desc_jpn = data.GetString("Desc_JPN").Replace("\\n", "\n");
        }
        else
        {
            m_desc_jpn = string.Empty;
        }

        if (data.Get("Desc_CHI") != null)
        {
            m_desc_chi = data.GetString("Desc_CHI").Replace("\\n", "\n");
        }
        else
        {
            m_desc_chi = string.Empty;
        }

    }
}
