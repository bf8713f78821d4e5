/*
 * Parses one underworld gate from JSON: enable flag, door type, per-language titles and
 * descriptions, prefab name and expiry data. When constructed it loads its banner sprite through
 * ABLoader from underworld_banner under the prefab name, and the properties then read these values
 * back.
 */
using UnityEngine;

public class UnderworldGate
{
    private int m_areaID;

    private double m_fExpire;

    private bool m_bOpened;

    private bool m_bEnable;

    private string m_strDoorType;

    private string[] m_strTitle;

    private string[] m_strDesc;

    private string m_stPrefabs;

    private Sprite m_sprBG;

    public UnderworldGate(LitJson.JsonData js)
    {
        this.m_bEnable = bool.Parse(js["enable"].ToString());
        this.m_strDoorType = js["type"].ToString();
        // The title count sizes both arrays, so desc needs at least as many entries.
        int count = js["title"].Count;
        this.m_strTitle = new string[count];
        this.m_strDesc = new string[count];
        for (int i = 0; i < count; i++)
        {
            this.m_strTitle[i] = js["title"][i].ToString();
            this.m_strDesc[i] = js["desc"][i].ToString();
        }
        this.m_stPrefabs = js["prefab"].ToString();
        LitJson.JsonData jsExpire = js["area_expire"];
        // expire_date is read through its string form as a double and exposed as EXPIRE for the
        // countdown.
        this.m_fExpire = double.Parse(jsExpire["expire_date"].ToString());
        this.m_bOpened = (bool)jsExpire["opened"];
        this.m_sprBG = (Sprite)ABLoader.Load("underworld_banner", this.m_stPrefabs, typeof(Sprite));
    }

    public bool OPENED
    {
        get
        {
            return this.m_bOpened;
        }
    }

    public bool ENABLE
    {
        get
        {
            return this.m_bEnable;
        }
    }

    public double EXPIRE
    {
        get
        {
            return this.m_fExpire;
        }
    }

    public string DOORTYPE
    {
        get
        {
            return this.m_strDoorType;
        }
    }

    public string TITLE
    {
        get
        {
            // Indexed by the current language, which must be below the number of titles read.
            return this.m_strTitle[OptionSetting.GetCurLanguage()];
        }
    }

    public string DESC
    {
        get
        {
            return this.m_strDesc[OptionSetting.GetCurLanguage()];
        }
    }

    public string PREFEBS
    {
        get
        {
            return this.m_stPrefabs;
        }
    }

    public int AREAID
    {
        get
        {
            return this.m_areaID;
        }
    }

    public Sprite GetSprite()
    {
        return this.m_sprBG;
    }
}
