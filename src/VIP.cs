using LitJson;

/// <summary>
/// The VIP tiers, level 0 first, and where the player stands among them: the level is the
/// player's VIP level, and the points are counted from the Exp of that level's tier.
/// </summary>
public class VIP
{
	private VIPData[] m_vipData;

	public VIP(JsonData js)
	{
		m_vipData = new VIPData[js.Count];
		for (int i = 0; i < js.Count; i++)
		{
			m_vipData[i] = new VIPData(js[i]);
		}
	}

	/// <summary>
	/// Null for a level that has no tier.
	/// </summary>
	public VIPData VIPUse(int nLevel)
	{
		if (nLevel < 0 || nLevel >= m_vipData.Length)
			return null;
		return m_vipData[nLevel];
	}

	public VIPData GetCurrentVipData()
	{
		return VIPUse(GamePlay.data.Player.VIPLEVEL);
	}

	/// <summary>
	/// The tier after the current one; the last tier stays its own next.
	/// </summary>
	public VIPData GetNextVipData()
	{
		int nLevel = GamePlay.data.Player.VIPLEVEL + 1;
		if (nLevel > m_vipData.Length - 1)
			nLevel = m_vipData.Length - 1;
		return VIPUse(nLevel);
	}

	public string CurrentVipName()
	{
		return GetCurrentVipData().Name;
	}

	public int GetCurrentExpInCurentLevel()
	{
		return GamePlay.data.Player.VIPPOINT - GetCurrentVipData().Exp;
	}

	public int GetNextExpInCurentLevel()
	{
		return GetNextVipData().Exp - GetCurrentVipData().Exp;
	}
}
