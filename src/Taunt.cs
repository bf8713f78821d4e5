/*
 * Holds a pair of taunt text ids per instance, one offence and one defence, resolved against
 * static English and Thai lists loaded from the "taunt_text" object. The list used follows
 * OptionSetting.GetCurLanguage, and any language other than ENG reads the Thai list.
 */
using UnityEngine;
using LitJson;

public class Taunt
{
    int m_nIdTextOff = 0;
    int m_nIdTextDef = 0;

    static string[] m_strStaticTauntTextEn;
    static string[] m_strStaticTauntTextTh;

    static public string[] AllText
    {
        get
        {
            if (OptionSetting.GetCurLanguage() == (int)LANG.ENG)
                return m_strStaticTauntTextEn;
            return m_strStaticTauntTextTh;
        }
    }
    /// <summary>
    /// Both arrays take the "en" count, and "th" is read at the same indexes.
    /// </summary>
    static internal void LoadTauntText(JsonData jsTauntText)
    {
        JsonData jsData = jsTauntText["taunt_text"];
        JsonData jsData_En = jsData["en"];
        JsonData jsData_Th = jsData["th"];

        m_strStaticTauntTextEn = new string[jsData_En.Count];
        m_strStaticTauntTextTh = new string[jsData_En.Count];

        for (int i = 0; i < jsData_En.Count; i++)
        {
            m_strStaticTauntTextEn[i] = jsData_En[i].ToString();
            m_strStaticTauntTextTh[i] = jsData_Th[i].ToString();
        }
    }
    /// <summary>
    /// Ids past the end map to 0 and the text is upper-cased. For example, with ten entries, id 12
    /// returns entry 0.
    /// </summary>
    static internal string GetTaunt(int nId)
    {
        if (nId > m_strStaticTauntTextEn.Length - 1)
            nId = 0;
        if (OptionSetting.GetCurLanguage() == (int)LANG.ENG)
            return m_strStaticTauntTextEn[nId].ToUpper();

        return m_strStaticTauntTextTh[nId].ToUpper();
    }

    /// <summary>
    /// Reads ids from "text_off" and "text_def"; SetTauntUseId sets the same pair directly.
    /// </summary>
    public void Load(JsonData js)
    {
        m_nIdTextOff = int.Parse(js["text_off"].ToString());
        m_nIdTextDef = int.Parse(js["text_def"].ToString());
    }

    public void SetTauntUseId(int nOffId, int nDefId)
    {
        m_nIdTextOff = nOffId;
        m_nIdTextDef = nDefId;
    }

    /// <summary>
    /// Indexes the current language list with the stored id as it is, with no fallback and no
    /// upper-casing; DefenceTaunt does the same.
    /// </summary>
    public string OffenceTaunt
    {
        get
        {
            if (OptionSetting.GetCurLanguage() == (int)LANG.ENG)
                return m_strStaticTauntTextEn[m_nIdTextOff];
            return m_strStaticTauntTextTh[m_nIdTextOff];
        }
    }

    public string DefenceTaunt
    {
        get
        {
            if (OptionSetting.GetCurLanguage() == (int)LANG.ENG)
                return m_strStaticTauntTextEn[m_nIdTextDef];
            return m_strStaticTauntTextTh[m_nIdTextDef];
        }
    }

    public int OffID
    {
        get { return m_nIdTextOff; }
    }
    public int DefID
    {
        get { return m_nIdTextDef; }
    }
}
