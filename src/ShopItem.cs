using UnityEngine;
using LitJson;

/// <summary>
/// Represents one shop entry parsed from a JSON object. The constructor reads every field once and
/// the properties expose them read-only; DATE_DISCOUNT instead derives a UTC time from the
/// promotion timestamp.
/// </summary>
public class ShopItem
{
    private string m_strShopId;
    private string m_strConfId;
    private string m_strIMG;
    private int m_nNum;
    private int m_nBonusNum;
    private float m_nPrice;
    private string m_strName;
    private string m_strDesc;
    private string m_strPriceType;
    private int m_nColor;
    private int m_nDiscount;
    private long m_Promotime;
    private string m_strSpecialTag;
    private System.DateTime m_dateDiscount;

    /// <summary>
    /// Every key except bonus_num is read without a presence check. Numbers pass through ToString
    /// and Parse, so both JSON numbers and numeric strings work, while non-numeric text throws
    /// FormatException.
    /// </summary>
    public ShopItem(JsonData js)
    {
        m_strName = js["name"].ToString();
        m_strDesc = js["desc"].ToString();
        m_strPriceType = js["pricetype"].ToString();
        m_strShopId = js["shop_id"].ToString();
        m_strConfId = js["config_id"].ToString();
        m_nNum = int.Parse(js["num"].ToString());
        m_strIMG = js["pack_img"].ToString();
        m_nColor = int.Parse(js["c"].ToString());
        m_nDiscount = int.Parse(js["d"].ToString());
        m_Promotime = long.Parse(js["t"].ToString());
        m_strSpecialTag = js["tag"].ToString();
        // When bonus_num is absent, BONUSNUM keeps the int default of 0.
        if (GameUtil.JsonDataContainsKey(js, "bonus_num"))
        {
            m_nBonusNum = int.Parse(js["bonus_num"].ToString());
        }
        m_nPrice = float.Parse(js["price"].ToString());
    }

    public string NAME
    {
        get { return m_strName; }
    }

    public string DESC
    {
        get { return m_strDesc; }
    }

    public string PRICETYPE
    {
        get { return m_strPriceType; }
    }

    public string SHOP_ID
    {
        get { return m_strShopId; }
    }

    public string CONF_ID
    {
        get { return m_strConfId; }
    }

    public string IMG
    {
        get { return m_strIMG; }
    }

    public string TAG
    {
        get { return m_strSpecialTag; }
    }

    public int NUM
    {
        get { return m_nNum; }
    }

    public int BONUSNUM
    {
        get { return m_nBonusNum; }
    }

    public float PRICE
    {
        get { return m_nPrice; }
    }

    public int COLOR
    {
        get { return m_nColor; }
    }

    public int DISCOUNT
    {
        get { return m_nDiscount; }
    }

    public long PROMOTIME
    {
        get { return m_Promotime; }
    }

    /// <summary>
    /// Treats t as seconds since the Unix epoch in UTC, so a t of 3600 gives one hour past the
    /// epoch. The value is recomputed on every read and overwrites m_dateDiscount each time.
    /// </summary>
    public System.DateTime DATE_DISCOUNT
    {
        get
        {
            System.DateTime dateStartDiscount = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            m_dateDiscount = dateStartDiscount.AddSeconds(m_Promotime);
            return m_dateDiscount;
        }

    }

    /// <summary>
    /// Uses an exact, case-sensitive comparison with "in_app".
    /// </summary>
    public bool IsInApp()
    {
        return m_strPriceType.Equals("in_app");
    }

    public int nID { get; set; }
}
