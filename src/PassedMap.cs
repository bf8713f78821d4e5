using LitJson;

/// <summary>
/// A stage the player has cleared, from the "pass" list of the player data: its map id and the
/// score won on each difficulty, difficulty 0 first, e.g. {"map_id":"12","score":[3,1,0]}.
/// </summary>
public class PassedMap
{
	private string m_strMapId;
	private int[] m_nScore;

	public PassedMap(JsonData js)
	{
		m_strMapId = js["map_id"].ToString();
		JsonData jsScore = js["score"];
		m_nScore = new int[jsScore.Count];
		for (int i = 0; i < jsScore.Count; i++)
		{
			m_nScore[i] = int.Parse(jsScore[i].ToString());
		}
	}

	public string MAP_ID { get { return m_strMapId; } }

	/// <summary>
	/// A difficulty past the end of the list has not been cleared and scores 0.
	/// </summary>
	public int GetScore(int nDiff)
	{
		if (nDiff < 0 || nDiff >= m_nScore.Length)
			return 0;
		return m_nScore[nDiff];
	}
}
