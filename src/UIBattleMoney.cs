/*
 * Displays the gold earned in a battle as a counter that runs toward a static total. GetGold adds
 * to the total and plays the GetGold animation. Update moves the shown value toward the total and
 * caps it at the maximum set by SetGoldMax. The animator is static and set in Start, so GetGold
 * needs a started instance.
 */
using UnityEngine;

public class UIBattleMoney : MonoBehaviour
{
	public UIBattleMoney()
	{
	}

	private void Start()
	{
		UIBattleMoney.mthis = this;
		this.m_nGoldRun = UIBattleMoney.m_nGoldGet;
		this.m_text = base.transform.Find("text").GetComponent<TypogenicText>();
		this.m_text.Text = string.Empty + (int)this.m_nGoldRun;
		UIBattleMoney.m_ani = base.GetComponent<Animator>();
	}

	private void Update()
	{
		int nGoldBefore = (int)this.m_nGoldRun;
		// The speed argument is half the current total, e.g. 100 for a total of 200.
		GameUtil.MoveToLimitTime(ref this.m_nGoldRun, UIBattleMoney.m_nGoldGet, UIBattleMoney.m_nGoldGet / 2f, 1f);
		if (nGoldBefore != UIBattleMoney.m_nGoldGet)
		{
			if (this.m_nGoldRun > UIBattleMoney.m_nGoldMax)
			{
				this.m_nGoldRun = UIBattleMoney.m_nGoldMax;
			}
			// Rounded up, so 12.2 shows as 13.
			this.m_text.Text = string.Empty + Mathf.CeilToInt(this.m_nGoldRun);
		}
	}

	public static void ResetGoldGet()
	{
		UIBattleMoney.m_nGoldGet = 0f;
	}

	public static void GetGold(float fGet)
	{
		UIBattleMoney.m_nGoldGet += fGet;
		UIBattleMoney.m_ani.Play("GetGold");
	}

	public static void SetGoldMax(float fMax)
	{
		UIBattleMoney.m_nGoldMax = fMax;
	}

	private TypogenicText m_text;

	private static float m_nGoldGet;

	private static float m_nGoldMax;

	private float m_nGoldRun;

	private static Animator m_ani;

	private static MonoBehaviour mthis;
}
