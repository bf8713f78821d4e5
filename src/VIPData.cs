using LitJson;

/// <summary>
/// One VIP tier from the "vipdata" resource: its name, description, the VIP points that reach it,
/// and the daily offers and bonuses it gives, each a name with a count.
/// </summary>
public class VIPData
{
	private string m_strName;
	private string m_strDesc;
	private int m_nExp;
	private JsonData m_jsDailyOffer;
	private JsonData m_jsVipBonus;

	public VIPData(JsonData js)
	{
		m_strName = js["name"].ToString();
		m_strDesc = js["desc"].ToString();
		m_nExp = int.Parse(js["exp"].ToString());
		m_jsDailyOffer = js["daily_offer"];
		m_jsVipBonus = js["vip_bonus"];
	}

	public string Name { get { return m_strName; } }

	public string Desc { get { return m_strDesc; } }

	public int Exp { get { return m_nExp; } }

	public int NumDailyOffer { get { return m_jsDailyOffer.Count; } }

	public string DailyOfferName(int i) { return m_jsDailyOffer[i]["name"].ToString(); }

	public int DailyOfferNum(int i) { return int.Parse(m_jsDailyOffer[i]["num"].ToString()); }

	public int NumVipBonus { get { return m_jsVipBonus.Count; } }

	public string VipBonusName(int i) { return m_jsVipBonus[i]["name"].ToString(); }

	public int VipBonusNum(int i) { return int.Parse(m_jsVipBonus[i]["num"].ToString()); }
}
