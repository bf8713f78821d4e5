/*
 * Shows one randomly picked tip prefab loaded from Resources under "tips/" and closes it later.
 * The instance is kept in a static field, so only the most recent tip is tracked and closed.
 */
using System;
using UnityEngine;

public class TipToBeStronger : MonoBehaviour
{
	public TipToBeStronger()
	{
	}

	internal static void ShowTip()
	{
		string[] arrTip = new string[]
		{
			"tips_arena",
			"tips_carftitem",
			"tips_challenge_exp",
			"tips_challenge_gold",
			"tips_evolution",
			"tips_fusion",
			"tips_itembelt",
			"tips_previous",
			"tips_quest",
			"tips_shop",
			"tips_summon"
		};
		// Random.Range with integer bounds excludes the upper bound, so the index runs from 0 to
		// 10 and any of the 11 tips can be picked.
		int nTip = UnityEngine.Random.Range(0, arrTip.Length);
		TipToBeStronger.m_goTip = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("tips/" + arrTip[nTip]), Vector3.zero, Quaternion.identity);
		// The canvas renders through the camera on the object named UI_Camera_3, which must exist
		// in the scene.
		TipToBeStronger.m_goTip.GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera_3").GetComponent<Camera>();
	}

	internal static void CloseTip()
	{
		if (TipToBeStronger.m_goTip != null)
		{
			UnityEngine.Object.Destroy(TipToBeStronger.m_goTip);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private static GameObject m_goTip = null;
}
