/*
 * Shifts this object sideways once in Start, by an offset taken from the UI camera's aspect ratio.
 * An m_nAdjust of 1 adds the offset, 2 subtracts it, and any other value leaves the object where
 * it is.
 */
using UnityEngine;

public class OrthoAdjust : MonoBehaviour
{
    Vector3 m_vOriginal;
    Camera cam;
    public int m_nAdjust = 1;
    void Start()
    {
        m_vOriginal = transform.position;
        // The camera lookup tries the object named UI_Camera first, then the ui_cam tag, then the
        // MainCamera tag.
        GameObject go = GameObject.Find("UI_Camera");
        if (go == null)
            go = GameObject.FindWithTag("ui_cam");
        if (go == null)
            go = GameObject.FindWithTag("MainCamera");

        cam = go.GetComponent<Camera>();

        float fx = OrthoAdjust.GetOffsetX(cam);
        Vector3 vv = m_vOriginal;

        if (m_nAdjust == 1) //left
        {
            vv.x = vv.x + fx;
        }
        else if (m_nAdjust == 2)//right
        {
            vv.x = vv.x - fx;
        }
        transform.position = vv;
    }

    public static float GetOffsetX(Camera cam)
    {
        // The offset is zero at aspect 1.775 and rises by 0.8 for every 0.255 below that, so
        // aspect 1.52 gives 0.8; a wider aspect gives a negative offset.
        return  (1.775f - cam.aspect)/0.255f * 0.8f ;
    }

    void Update()
    {
    }


}
