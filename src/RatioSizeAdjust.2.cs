/*
 * Sets this object's uniform local scale once, in Awake, from the screen aspect ratio. It uses a
 * configured size for 16:9, 4:3 or 3:2, and for any other ratio it divides the screen's aspect by
 * 16:9.
 */
using UnityEngine;
using LitJson;

public partial class RatioSizeAdjust : MonoBehaviour
{

    private float _cur_scale;
    public float CURRENT_SCALE
    {
        get { return _cur_scale; }
        set { _cur_scale = value; }
    }

    void Awake()
    {
        // Default, replaced by whichever branch below matches.
        CURRENT_SCALE = m_fSizeForRatio16_9;

        Vector3 scale = transform.localScale;

        if (GameUtil.IsRatio16_9())
        {
            CURRENT_SCALE = m_fSizeForRatio16_9;
        }
        else if (GameUtil.IsRatio4_3())
        {
            CURRENT_SCALE = m_fSizeForRatio4_3;
        }
        else if (GameUtil.IsRatio3_2())
        {
            CURRENT_SCALE = m_fSizeForRatio3_2;
        }
        else
        {
            float cur = (float)Screen.width / (float)Screen.height;
            float def = 16.0f / 9.0f;

            // Example: a 2160x1080 screen gives 2.0 / 1.778, about 1.125, so the object is
            // enlarged by about an eighth.
            CURRENT_SCALE = cur / def;
        }

        scale.x = CURRENT_SCALE;
        scale.y = CURRENT_SCALE;
        scale.z = CURRENT_SCALE;

        transform.localScale = scale;
    }

}
