/*
 * Places a tutorial pointer showing one of four directional arrows, either at fixed canvas
 * coordinates or pinned over a named scene object. SetArrowScript applies a script's settings.
 * When following is on, Update projects the target each frame through the camera found by tag, and
 * while the target is missing it keeps searching and reveals the canvas once the target appears.
 * Any mouse-button release invokes the end callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class TutorialArrow : MonoBehaviour {

    void Start () {

        this.InitCommponent();
        
    }

    private void InitCommponent()
    {
        // Array order is up, right, down, left.
        arrow = new GameObject[4];
        arrow[0] = transform.Find("Canvas/dialog/up").gameObject;
        arrow[1] = transform.Find("Canvas/dialog/right").gameObject;
        arrow[2] = transform.Find("Canvas/dialog/down").gameObject;
        arrow[3] = transform.Find("Canvas/dialog/left").gameObject;

    }

    void Update () {
        // End Callback =========
        if (Input.GetMouseButtonUp(0) && cbEndCallback != null)
        {
            cbEndCallback();
        }

        // Follow target =========
        if (m_bFollow)
        {
            if (goTarget != null)
            {
                // Viewport coordinates run from 0 to 1, so a target at screen centre gives (0.5,
                // 0.5); setting both anchors to that point pins the dialog there.
                Vector2 viewport = cmUse.WorldToViewportPoint(goTarget.transform.position);

                tectDlg = transform.Find("Canvas/dialog").GetComponent<RectTransform>();

                tectDlg.anchorMin = viewport;
                tectDlg.anchorMax = viewport;
            }
            else
            {
                goTarget = GameObject.Find(m_arrowS.POS_OBJ);
                if (goTarget != null)
                {
                    transform.Find("Canvas").gameObject.SetActive(true);
                    GameObject gCamera = GameObject.FindGameObjectWithTag(m_arrowS.CAM);
                    cmUse = gCamera.GetComponent<Camera>();
                }
            }
        }
    }

    public void SetArrowScript(ArrowScript arrowS)
    {
        this.InitCommponent();

        // The object sits at the world origin before any positioning below.
        transform.position = Vector3.zero;

        m_arrowS = arrowS;

        // Check type for display
        if (arrowS.TYPE.Equals("none"))
        {
            // TYPE none means no arrow: the object is destroyed and nothing else is set up.
            Destroy(gameObject);
            return;
        }
        // In case it target
        if (arrowS.POS_OBJ.Equals(string.Empty))
        {
            // Setup pos to display
            Vector3 vPos = transform.Find("Canvas/dialog").GetComponent<RectTransform>().localPosition;
            vPos.x = arrowS.POS_X;
            vPos.y = arrowS.POS_Y;

            transform.Find("Canvas/dialog").GetComponent<RectTransform>().localPosition = vPos;
        }
        else
        {
            goTarget = GameObject.Find(arrowS.POS_OBJ);
            m_bFollow = arrowS.FOLLOW;
            rUse = transform.Find("Canvas").GetComponent<RectTransform>();

            // Temp off canvas because it our pos is zero
            transform.Find("Canvas").gameObject.SetActive(false);

            // With no target found, the canvas stays hidden; Update retries the lookup only when
            // FOLLOW is set.
            if (goTarget != null)
            {
                // Turn on upto our pos = right pos
                transform.Find("Canvas").gameObject.SetActive(true);
                GameObject gCamera = GameObject.FindGameObjectWithTag(arrowS.CAM);
                cmUse = gCamera.GetComponent<Camera>();

                Vector3 viewport = cmUse.WorldToViewportPoint(goTarget.transform.position);
                tectDlg = transform.Find("Canvas/dialog").GetComponent<RectTransform>();

                tectDlg.anchorMin = viewport;
                tectDlg.anchorMax = viewport;
            }
        }

        // setup display arrow
        transform.Find("Canvas/dialog/up").gameObject.SetActive(false);
        transform.Find("Canvas/dialog/right").gameObject.SetActive(false);
        transform.Find("Canvas/dialog/down").gameObject.SetActive(false);
        transform.Find("Canvas/dialog/left").gameObject.SetActive(false);

        // TYPE must name one of the four arrow children, so left shows Canvas/dialog/left.
        transform.Find("Canvas/dialog/" + arrowS.TYPE).gameObject.SetActive(true);
    }
}
