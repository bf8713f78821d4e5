/*
 * Stores a nationality id per instance and, statically, parallel English, Thai and prefab-name
 * lists loaded from JSON. The text list is chosen by OptionSetting.GetCurLanguage, and any
 * language other than ENG reads the Thai list. The static getters map ids past the end to 0, and
 * GetNationality also upper-cases its result.
 */
using UnityEngine;
using LitJson;

public class Nationality
{
    int m_nId = 0;

    public int NationalityID
    {
        get { return m_nId; }
        set { m_nId = value; }
    }

    static string[] m_strStaticNationalityTextEn;
    static string[] m_strStaticNationalityTextTh;
    static string[] m_strStaticNationalityPrefabName;

    static public string[] AllText
    {
        get
        {
            if (OptionSetting.GetCurLanguage() == (int)LANG.ENG)
                return m_strStaticNationalityTextEn;
            return m_strStaticNationalityTextTh;
        }
    }
    /// <summary>
    /// All three arrays take the "en" count and are filled at the same index, so "th" and "prefab"
    /// need at least that many entries.
    /// </summary>
    static internal void LoadNationalityText(JsonData jsNationalityText)
    {
        JsonData jsNationalityTextEn = jsNationalityText["en"];
        JsonData jsNationalityTextTh = jsNationalityText["th"];
        JsonData jsNationalityPrefabName = jsNationalityText["prefab"];

        m_strStaticNationalityTextEn = new string[jsNationalityTextEn.Count];
        m_strStaticNationalityTextTh = new string[jsNationalityTextEn.Count];
        m_strStaticNationalityPrefabName = new string[jsNationalityTextEn.Count];
        for (int i = 0; i < jsNationalityTextEn.Count; i++)
        {
            m_strStaticNationalityTextEn[i] = jsNationalityTextEn[i].ToString();
            m_strStaticNationalityTextTh[i] = jsNationalityTextTh[i].ToString();
            m_strStaticNationalityPrefabName[i] = jsNationalityPrefabName[i].ToString();
        }
    }

    public void Load(JsonData js)
    {
        m_nId = int.Parse(js.ToString());
    }

    /// <summary>
    /// For example, with three entries, id 5 becomes 0 and the first name is returned in upper
    /// case.
    /// </summary>
    static internal string GetNationality(int nId)
    {
        if (nId > m_strStaticNationalityTextEn.Length - 1)
            nId = 0;

        if (OptionSetting.GetCurLanguage() == (int)LANG.ENG)
            return m_strStaticNationalityTextEn[nId].ToUpper();

        return m_strStaticNationalityTextTh[nId].ToUpper();
    }
    /// <summary>
    /// Returns an empty string for negative ids. Otherwise it indexes m_nId directly and returns
    /// the text without upper-casing.
    /// </summary>
    public string GetCurrentNationalityText
    {
        get
        {
            if (m_nId < 0)
                return string.Empty;

            if (OptionSetting.GetCurLanguage() == (int)LANG.ENG)
                return m_strStaticNationalityTextEn[m_nId];
            return m_strStaticNationalityTextTh[m_nId];
        }
    }

    /// <summary>
    /// Uses the same fallback as GetNationality, where an id past the end reads prefab entry 0.
    /// </summary>
    static internal string GetNationalityPrefabName(int nId)
    {
        if (nId > m_strStaticNationalityPrefabName.Length - 1)
            nId = 0;

        return m_strStaticNationalityPrefabName[nId];
    }
    static internal int GetNationalityLength()
    {
        return m_strStaticNationalityPrefabName.Length;
    }
}
