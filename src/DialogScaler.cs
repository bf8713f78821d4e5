using UnityEngine;

public class DialogScaler : MonoBehaviour
{
	public bool m_bScaleSinceStart;

	public float m_fSizeForRatio16_9 = 1f;

	public float m_fSizeForRatio4_3 = 0.9f;

	public float m_fSizeForRatio3_2 = 1f;

	private void Awake()
	{
		// With m_bScaleSinceStart off, StartScale must be called from elsewhere.
		if (this.m_bScaleSinceStart)
		{
			this.StartScale();
		}
	}

	public void StartScale()
	{
		// The 16:9 scale is the default. It stays for 16:9 and for any ratio none of the checks
		// match.
		base.transform.localScale = new Vector3(this.m_fSizeForRatio16_9, this.m_fSizeForRatio16_9, this.m_fSizeForRatio16_9);
		if (GameUtil.IsRatio16_9())
		{
		}
		else if (GameUtil.IsRatio4_3())
		{
			base.transform.localScale = new Vector3(this.m_fSizeForRatio4_3, this.m_fSizeForRatio4_3, this.m_fSizeForRatio4_3);
		}
		else if (GameUtil.IsRatio3_2())
		{
			base.transform.localScale = new Vector3(this.m_fSizeForRatio3_2, this.m_fSizeForRatio3_2, this.m_fSizeForRatio3_2);
		}
	}

	private void Update()
	{
	}
}
