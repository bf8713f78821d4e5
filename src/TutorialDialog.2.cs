/*
 * Shows a tutorial text box with an optional body and header, placed at fixed coordinates or
 * pinned over a named scene object. SetTutorialScript fills in the texts and the position, and
 * Update keeps the box on the target when following is on. Without a close button, a mouse release
 * ends the step through the callback; with one, the end comes through OnClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class TutorialDialog : MonoBehaviour {

    void Start ()
    {
        this.InitCommponent();
	}

    private void InitCommponent()
    {
        // Either text child may be absent; its field then stays unset and SetTutorialScript skips
        // that text.
        Transform findObj = transform.Find("Canvas/dialog/Text");
        if (findObj != null)
        {
            cntrTxtTalk = findObj.GetComponent<Text>();
        }

        findObj = transform.Find("Canvas/dialog/TextHeader");
        if (findObj != null)
        {
            cntrTxtHeader = findObj.GetComponent<Text>();
        }

        if (bUseCloseBtn)
        {
            // Only the first Button found under this object is used.
            btClose = GetComponentInChildren<Button>();
        }
    }

    void Update () {

        // End Callback =========
        if (!bUseCloseBtn)
        {
            if (Input.GetMouseButtonUp(0) && cbEndCallback != null)
            {
                cbEndCallback();
            }
        }
        else
        {
            // The button is made interactable again on every frame while close-button mode is on.
            btClose.interactable = true;
        }

        // Follow target =========
        if (m_bFollow)
        {
            if (goTarget != null)
            {
                // Both dialog anchors are pinned to the target's viewport point on every frame.
                Vector2 viewport = cmUse.WorldToViewportPoint(goTarget.transform.position);

                tectDlg = transform.Find("Canvas/dialog").GetComponent<RectTransform>();

                tectDlg.anchorMin = viewport;
                tectDlg.anchorMax = viewport;
            }
            else
            {
                // Retries the lookup each frame until the object exists, then shows the canvas and
                // takes the camera tagged CAM.
                goTarget = GameObject.Find(m_tutorScript.POS_OBJ);
                if (goTarget != null)
                {
                    transform.Find("Canvas").gameObject.SetActive(true);
                    GameObject gCamera = GameObject.FindGameObjectWithTag(m_tutorScript.CAM);
                    cmUse = gCamera.GetComponent<Camera>();
                }
            }
        }
    }

    public void OnClose()
    {
        if(cbEndCallback != null)
        {
            cbEndCallback();
        }
    }

    public void SetTutorialScript(TutorialScript tutorScript)
    {
        this.InitCommponent();

        m_tutorScript = tutorScript;

        // Set text dialog ========
        if (cntrTxtTalk != null)
        {
            cntrTxtTalk.text = tutorScript.TEXT;
        }

        if (cntrTxtHeader != null)
        {
            cntrTxtHeader.text = tutorScript.TEXTHEAD;
        }

        // In case it target
        if (tutorScript.POS_OBJ.Equals(string.Empty))
        {
            // Only the fixed-position case resets the world position; POS_X and POS_Y then set the
            // dialog's local position.
            transform.position = Vector3.zero;

            // Setup pos to display
            Vector3 vPos = transform.Find("Canvas/dialog").GetComponent<RectTransform>().localPosition;
            vPos.x = tutorScript.POS_X;
            vPos.y = tutorScript.POS_Y;

            transform.Find("Canvas/dialog").GetComponent<RectTransform>().localPosition = vPos;
        }
        else
        {
            goTarget = GameObject.Find(tutorScript.POS_OBJ);
            m_bFollow = tutorScript.FOLLOW;
            rUse = transform.Find("Canvas").GetComponent<RectTransform>();

            // Temp off canvas because it our pos is zero
            transform.Find("Canvas").gameObject.SetActive(false);

            // If the target is missing, the canvas stays hidden until Update finds it, which
            // happens only when FOLLOW is set.
            if (goTarget != null)
            {
                // Turn on upto our pos = right pos
                transform.Find("Canvas").gameObject.SetActive(true);
                GameObject gCamera = GameObject.FindGameObjectWithTag(tutorScript.CAM);
                cmUse = gCamera.GetComponent<Camera>();

                Vector3 viewport = cmUse.WorldToViewportPoint(goTarget.transform.position);
                tectDlg = transform.Find("Canvas/dialog").GetComponent<RectTransform>();

                tectDlg.anchorMin = viewport;
                tectDlg.anchorMax = viewport;

            }
        }
    }

    private void UpdateText()
    {

    }
}
