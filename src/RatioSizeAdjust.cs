/*
 * At Awake, sets a uniform local scale picked by screen aspect ratio. It uses the inspector values
 * for 16:9, 4:3 and 3:2 and otherwise scales against 16:9.
 */
using UnityEngine;


public class RatioSizeAdjust : MonoBehaviour 
{
    public float m_fSizeForRatio16_9 = 1.0f;
    public float m_fSizeForRatio4_3 = 0.9f;
    public float m_fSizeForRatio3_2 = 1.0f;
    public float CURRENT_SCALE { get; set; }

    void Awake()
    {
        CURRENT_SCALE = m_fSizeForRatio16_9;
        Vector3 v3 = this.transform.localScale;
        if (GameUtil.IsRatio16_9())
        {
            CURRENT_SCALE = m_fSizeForRatio16_9;
        }
        else  if (GameUtil.IsRatio4_3())
        {
            CURRENT_SCALE = m_fSizeForRatio4_3;
        }
        else if (GameUtil.IsRatio3_2())
        {
            CURRENT_SCALE = m_fSizeForRatio3_2;
        }
        else
        {
            //16:9 비율 기반을 맞춰야 한다.
            float fScreenRatio = (float)Screen.width / (float)Screen.height;
            float fOrigRaio = 16.0f / 9.0f;
            CURRENT_SCALE = fScreenRatio / fOrigRaio;
        }

        // All three axes get the same value and replace whatever scale the object had.
        v3.x = CURRENT_SCALE;
        v3.y = CURRENT_SCALE;
        v3.z = CURRENT_SCALE;
        this.transform.localScale = v3;
    }
}
