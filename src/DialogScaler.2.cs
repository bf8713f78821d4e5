/*
 * Scales the object uniformly for the screen aspect ratio, overriding the 16:9 size with the 4:3
 * or 3:2 size where those match. Awake runs it only when m_bScaleSinceStart is set.
 */
using UnityEngine;

public partial class DialogScaler : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        if (m_bScaleSinceStart)
            StartScale();
    }

    public void StartScale()
    {
        // The 16:9 size is applied first, so ratios matching none of the checks below keep it.
        transform.localScale = new Vector3(m_fSizeForRatio16_9, m_fSizeForRatio16_9, m_fSizeForRatio16_9);
        if (GameUtil.IsRatio16_9())
        {
        }
        else
        if (GameUtil.IsRatio4_3())
        {
            transform.localScale = new Vector3(m_fSizeForRatio4_3, m_fSizeForRatio4_3, m_fSizeForRatio4_3);
        }
        else
            if (GameUtil.IsRatio3_2())
        {
            transform.localScale = new Vector3(m_fSizeForRatio3_2, m_fSizeForRatio3_2, m_fSizeForRatio3_2);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
