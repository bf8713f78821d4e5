/*
 * Drives a popup dialog. One of the SetTextMessage methods writes header, message and button
 * labels, and stores an OK callback and, optionally, a cancel callback. Releasing a button records
 * which one was pressed and plays the dialogOut animation. EndDialog then invokes the callback
 * matching the recorded button and destroys the dialog, so callbacks fire only if EndDialog runs
 * after a release. The check-box variant also configures up to three GameCheckBox children and
 * scales their group to the count used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameDialog : MonoBehaviour
{
    public string m_strHeader = null;
    public string m_strMessage = null;
    public Action m_cbHandle = null;
    public Action m_cbCancelHandle = null;
    private HudInput m_BtOK = null;
    private HudInput m_BtCancel = null;
    private bool	bOnOK = false;
    private bool	bOnCancel = false;
    protected bool bReady = false;
    /// <summary>
    /// When false, Start leaves the buttons unwired and Update does nothing.
    /// </summary>
    public bool		m_bProcess = true;

    /// <summary>
    /// Check boxes configured by SetTextMessageWithCheckBox, in order 1 to 3; cleared on each call.
    /// </summary>
    private List<GameCheckBox> m_lstChk = new List<GameCheckBox>();

    public bool Ready
    {
        get { return bReady; }
    }

    // Use this for initialization
    void Start()
    {
        if (m_bProcess == false)
            return;

        m_BtOK = transform.Find("DLG/button/buttonOK").GetComponent<HudInput>();
        m_BtOK.SetMouseUpCallback(ButtonUp);


        // CANCEL BUTTON
        if ( transform.Find("DLG/button/buttonCANCEL") != null )
        {
            m_BtCancel = transform.Find("DLG/button/buttonCANCEL").GetComponent<HudInput>();
            m_BtCancel.SetMouseUpCallback(ButtonUp);
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (m_bProcess == false)
            return;

    }

    /// <summary>
    /// Any wired button starts the out animation; the flag it sets decides which callback EndDialog
    /// runs.
    /// </summary>
    void ButtonUp(GameObject go)
    {
        if ( go == m_BtOK.gameObject)
        {
            bOnOK = true;
        }

        if ( m_BtCancel != null && go == m_BtCancel.gameObject)
        {
            bOnCancel = true;
        }

        this.GetComponent<Animator>().Play("dialogOut");
    }


    /// <summary>
    /// Stores only the OK callback and resets both labels to the localized OK and cancel text. The
    /// cancel callback must be set separately, as the wrappers do before calling this.
    /// </summary>
    public void SetTextMessageManual( string cmdmsg, string exmsg, Action cbHandle )
    {
        m_cbHandle = cbHandle;

        m_strHeader = cmdmsg;
        m_strMessage = exmsg;

        TypogenicText header = transform.Find ("DLG/dialog/header").GetComponent<TypogenicText> ();
        TypogenicText message = transform.Find ("DLG/dialog/message").GetComponent<TypogenicText> ();
        header.Text = m_strHeader;
        message.Text = m_strMessage;

        
        SetButtonName(GameUtil.TEXT("system_btn_ok"), GameUtil.TEXT("system_btn_cancel"));
    }


    public void SetTextMessageWithDiamondsUse(string cmdmsg, string exmsg, int numDiamonds, Action cbHandle, Action cbCancel)
    {
        m_cbCancelHandle = cbCancel;

        SetTextMessageManual(cmdmsg, exmsg, cbHandle);
        TypogenicText numdiamond = transform.Find ("DLG/dialog/numdiamond").GetComponent<TypogenicText> ();

        numdiamond.Text = "" + numDiamonds;
    }

    public void SetTextMessageWithCheckBox(string cmdmsg, Action cbHandle, Action cbCancel,
                                           int nNumCheckBox,
                                           string CheckBox1msg, Action<GameObject> cbCheckBox1, bool chk1Selected,
                                           string CheckBox2msg, Action<GameObject> cbCheckBox2, bool chk2Selected,
                                           string CheckBox3msg = "", Action<GameObject> cbCheckBox3 = null, bool chk3Selected = false)
    {
        // Number of check-box slots in the prefab, used below as the denominator for the group's
        // vertical scale.
        int nMax = 3;
        m_cbCancelHandle = cbCancel;
        SetTextMessageManual( cmdmsg, "", cbHandle );

        m_lstChk.Clear();

        var checkBox1 = transform.Find("DLG/CheckBoxGroup/check_box_1").GetComponent<GameCheckBox>();
        var textCB1 = transform.Find("DLG/CheckBoxGroup/check_box_1/text").GetComponent<TypogenicText>();
        textCB1.Text = "" + CheckBox1msg;

        var checkBox2 = transform.Find("DLG/CheckBoxGroup/check_box_2").GetComponent<GameCheckBox>();
        var textCB2 = transform.Find("DLG/CheckBoxGroup/check_box_2/text").GetComponent<TypogenicText>();
        textCB2.Text = "" + CheckBox2msg;

        var checkBox3 = transform.Find("DLG/CheckBoxGroup/check_box_3").GetComponent<GameCheckBox>();
        var textCB3 = transform.Find("DLG/CheckBoxGroup/check_box_3/text").GetComponent<TypogenicText>();
        textCB3.Text = "" + CheckBox3msg;

        if (checkBox1 != null)
        {
            checkBox1.SetACOnClick(cbCheckBox1);
            checkBox1.SELECTED = chk1Selected;
            m_lstChk.Add(checkBox1);
}

        if (checkBox2 != null)
        {
            checkBox2.SetACOnClick(cbCheckBox2);
            checkBox2.SELECTED = chk2Selected;
            m_lstChk.Add(checkBox2);
        }

        // Boxes 1 and 2 are used whenever present. The third is used only when nNumCheckBox is at
        // least 3 and is hidden otherwise.
        if (checkBox3 != null)
        {
            if (nNumCheckBox >= 3)
            {
                checkBox3.SetACOnClick(cbCheckBox3);
                checkBox3.SELECTED = chk3Selected;
                m_lstChk.Add(checkBox3);
            }
            else
                checkBox3.gameObject.SetActive(false);
        }

        var checkBoxGroup = this.transform.Find("DLG/CheckBoxGroup");
        // Multiplies before dividing on a float. With y scale 1 and two boxes, 1 * 2 / 3 gives
        // about 0.67.
        checkBoxGroup.localScale = new Vector3( checkBoxGroup.localScale.x,
                                                checkBoxGroup.localScale.y * nNumCheckBox/nMax, 
                                                checkBoxGroup.localScale.z );
    }

    /// <summary>
    /// Returns null rather than an empty list when no boxes were configured.
    /// </summary>
    public List<GameCheckBox> getGameCheckBoxList()
    {
        if (m_lstChk.Count  <= 0)
            return null;

        return m_lstChk;
    }


    public void SetTextMessage( string cmdmsg, Action cbHandle, Action cbCancel, string exmsg )
    {
        m_cbCancelHandle = cbCancel;
        SetTextMessageManual( cmdmsg, exmsg, cbHandle );
    }
    
    public void SetTextMessage( string cmdmsg, Action cbHandle, string exmsg )
    {
        SetTextMessageManual( cmdmsg, exmsg, cbHandle );
    }

    /// <summary>
    /// Looks the buttons up itself, so labels can be set before Start runs.
    /// </summary>
    public void SetButtonName( string strOK, string strCancel )
    {
        m_BtOK = transform.Find("DLG/button/buttonOK").GetComponent<HudInput>();
        TypogenicText textOK = m_BtOK.GetComponentInChildren<TypogenicText>();
        if( textOK != null )
            textOK.Text = strOK;


        if( transform.Find("DLG/button/buttonCANCEL") != null )
        {
            m_BtCancel = transform.Find("DLG/button/buttonCANCEL").GetComponent<HudInput>();
            TypogenicText textCancel = m_BtCancel.GetComponentInChildren<TypogenicText>();
            if( textCancel != null )
                textCancel.Text = strCancel;
        }
    }

    /// <summary>
    /// With neither flag set, no callback runs, but the dialog is still destroyed.
    /// </summary>
    public void EndDialog()
    {
        if ( bOnOK && m_cbHandle != null)
        {
            m_cbHandle.Invoke();
        }

        if (bOnCancel && m_cbCancelHandle != null)
        {
            m_cbCancelHandle.Invoke();
        }

        Destroy(this.gameObject);
    }

    public virtual void dlgReady()
    {
        bReady = true;
    }

    public void ChangeLayers( int nLayer )
    {
        ChangeLayersRecursively(this.transform, nLayer);
    }
    /// <summary>
    /// Sets the layer on trans, then recurses depth-first into every child.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, int nLayer)
    {
        trans.gameObject.layer = nLayer;

        for (int i = 0; i < trans.childCount; i++)
        {
            ChangeLayersRecursively(trans.GetChild(i), nLayer);
        }
    }
}
