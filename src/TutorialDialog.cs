/*
 * Shows one tutorial speech bubble. SetTutorialScript fills its texts, then either places the
 * dialog at fixed local coordinates or pins it over a target object found by name, seen through
 * the camera with the given tag. Update closes the bubble by invoking cbEndCallback on any mouse
 * release unless a close button is used. In follow mode, Update also keeps re-pinning the bubble
 * or keeps searching for the target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialog : MonoBehaviour
{
    Image cntrTalkCursor;
    Text cntrTxtTalk;
    Text cntrTxtHeader;

    public bool bUseCloseBtn = false;
    public System.Action cbEndCallback;

    bool m_bFollow;
    GameObject goTarget;
    RectTransform rUse;
    RectTransform tectDlg;
    Camera cmUse;
    TutorialScript m_tutorScript;

    Button btClose;

    void Start()
    {
        InitCommponent();
    }

    /// <summary>
    /// Also called from SetTutorialScript, which can run before Start; text children that are not
    /// found leave their fields null and are skipped.
    /// </summary>
    void InitCommponent()
    {
        Transform trans = transform.Find("Canvas/dialog/Text");
        if (trans != null)
        {
            cntrTxtTalk = trans.GetComponent<Text>();
        }

        trans = transform.Find("Canvas/dialog/TextHeader");
        if (trans != null)
        {
            cntrTxtHeader = trans.GetComponent<Text>();
        }

        if (bUseCloseBtn)
        {
            btClose = GetComponentInChildren<Button>(true);
        }
    }

    void Update()
    {
        if (!bUseCloseBtn)
        {
            if (Input.GetMouseButtonUp(0))
            {
                if (cbEndCallback != null)
                {
                    cbEndCallback();
                }
            }
        }
        else
        {
            // With a close button, closing happens only through OnClose.
            btClose.interactable = true;
        }


        if (m_bFollow)
        {
            if (goTarget != null)
            {
                // Viewport coordinates run from 0 to 1 like anchors, so equal min and max pin the
                // dialog at the target's screen spot; a target at screen centre gives (0.5, 0.5).
                Vector2 pos = cmUse.WorldToViewportPoint(goTarget.transform.position);
                tectDlg = transform.Find("Canvas/dialog").GetComponent<RectTransform>();

                tectDlg.anchorMin = pos;
                tectDlg.anchorMax = pos;
                return;
            }
            else
            {
                // The canvas stays hidden until the target exists; once the search succeeds, the
                // canvas is shown and the camera is resolved.
                goTarget = GameObject.Find(m_tutorScript.POS_OBJ);
                if (goTarget != null)
                {
                    transform.Find("Canvas").gameObject.SetActive(true);
                    GameObject objCam = GameObject.FindGameObjectWithTag(m_tutorScript.CAM);
                    cmUse = objCam.GetComponent<Camera>();
                }
            }
        }
    }

    public void OnClose()
    {
        if (cbEndCallback != null)
        {
            cbEndCallback();
        }
    }

    public void SetTutorialScript( TutorialScript tutorScript )
    {       
        InitCommponent();

        m_tutorScript = tutorScript;
        
        if ( cntrTxtTalk != null )
        {
            cntrTxtTalk.text = tutorScript.TEXT;
        }

        if (cntrTxtHeader != null)
        {
            cntrTxtHeader.text = tutorScript.TEXTHEAD;
        }

        // An empty POS_OBJ means a fixed placement at POS_X, POS_Y with no following.
        if (tutorScript.POS_OBJ.Equals(string.Empty))
        {           
            transform.position = Vector3.zero;

            Vector3 pos = transform.Find("Canvas/dialog").GetComponent<RectTransform>().localPosition;
            pos.x = tutorScript.POS_X;
            pos.y = tutorScript.POS_Y;

            transform.Find("Canvas/dialog").GetComponent<RectTransform>().localPosition = pos;

            return;
        }

        goTarget = GameObject.Find( tutorScript.POS_OBJ );
        m_bFollow = tutorScript.FOLLOW;

        rUse = transform.Find("Canvas").GetComponent<RectTransform>();
        // The canvas is hidden until a target is found. Without FOLLOW, a target that is absent
        // now keeps it hidden, since Update searches only in follow mode.
        transform.Find("Canvas").gameObject.SetActive(false);

        if (goTarget != null)
        {
            transform.Find("Canvas").gameObject.SetActive(true);
            GameObject objCam = GameObject.FindGameObjectWithTag(tutorScript.CAM);
            cmUse = objCam.GetComponent<Camera>();

            Vector3 pos = cmUse.WorldToViewportPoint(goTarget.transform.position);

            tectDlg = transform.Find("Canvas/dialog").GetComponent<RectTransform>();

            tectDlg.anchorMin = pos;
            tectDlg.anchorMax = pos;
        }
    }

    void UpdateText()
    {
    }
}
