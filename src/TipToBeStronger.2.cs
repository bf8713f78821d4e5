/*
 * Shows one of eleven tip prefabs at random and can remove it again. m_goTip is static, so the
 * current tip is shared by every instance.
 */
using UnityEngine;

public partial class TipToBeStronger:MonoBehaviour
{
    static internal void ShowTip()
    {
        string[] strTipAll = 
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

        // Random.Range with int arguments excludes the upper bound, so any index from 0 to 10 can
        // be chosen.
        int rnd = Random.Range(0, strTipAll.Length);

        m_goTip = (GameObject)Instantiate(Resources.Load("tips/"+strTipAll[rnd]), Vector3.zero, Quaternion.identity);
        m_goTip.GetComponent<Canvas>().worldCamera = GameObject.Find("UI_Camera_3").GetComponent<Camera>();
    }

    /// <summary>
    /// Only the tip last stored in m_goTip is destroyed.
    /// </summary>
    static internal void CloseTip()
    {
        if (m_goTip != null)
        {
            Object.Destroy(m_goTip);
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
