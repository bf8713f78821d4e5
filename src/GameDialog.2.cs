/*
 * Drives a dialog with an OK button and an optional Cancel button. The SetTextMessage variants
 * write the header and message text, store the callbacks and label the buttons. The check box
 * variant also wires up to three GameCheckBox children and keeps them in m_lstChk. A button
 * release only records which button was pressed and plays the dialogOut animation; EndDialog later
 * runs the matching callback and destroys the dialog, so callbacks fire at that point and not on
 * the click. Ready reports whether dlgReady has been called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class GameDialog : MonoBehaviour {

    public bool        Ready
    {
        get
        {
            return bReady;
        }
    }


    /// <summary>
    /// Buttons are hooked up only when m_bProcess is set; the cancel button is optional and is
    /// looked up only if it is present.
    /// </summary>
    void Start () 
	{
		if (m_bProcess == false)
			return;
		
		m_BtOK = transform.Find ("DLG/button/buttonOK").GetComponent<HudInput> ();
		m_BtOK.SetMouseUpCallback (ButtonUp);
		if (transform.Find ("DLG/button/buttonCANCEL") != null) {
			m_BtCancel = transform.Find ("DLG/button/buttonCANCEL").GetComponent<HudInput> ();
			m_BtCancel.SetMouseUpCallback (ButtonUp);
		}
	}
	
	void Update () 
	{
		if (m_bProcess == false)
			return;
	}

	/// <summary>
	/// Callbacks are not run here; the flags are read later by EndDialog. Releasing either button
	/// plays the closing animation.
	/// </summary>
	void	ButtonUp(GameObject go)
	{
		if (go == m_BtOK.gameObject)
			bOnOK = true;
		
		if (m_BtCancel != null && go == m_BtCancel.gameObject)
			bOnCancel = true;

		GetComponent<Animator>().Play ("dialogOut");
	}

    /// <summary>
    /// The base of every SetTextMessage variant: stores the OK callback and the texts, then resets
    /// the button labels to the localized OK and Cancel strings.
    /// </summary>
    public void    SetTextMessageManual(string cmdmsg, string exmsg, Action cbHandle)
    {
        m_cbHandle = cbHandle;
        m_strHeader = cmdmsg;
        m_strMessage = exmsg;
        TypogenicText       tPartHeader         = transform.Find("DLG/dialog/header").GetComponent<TypogenicText>();
        TypogenicText       tPartMessage        = transform.Find("DLG/dialog/message").GetComponent<TypogenicText>();
        tPartHeader.Text = m_strHeader;
        tPartMessage.Text = m_strMessage;

        SetButtonName(GameUtil.TEXT("system_btn_ok"), GameUtil.TEXT("system_btn_cancel"));
    }

    /// <summary>
    /// The cancel callback is stored before delegating, because SetTextMessageManual does not set
    /// it.
    /// </summary>
    public void    SetTextMessageWithDiamondsUse(string cmdmsg, string exmsg, int numDiamonds, Action cbHandle, Action cbCancel)
    {
        m_cbCancelHandle = cbCancel;
        SetTextMessageManual(cmdmsg, exmsg, cbHandle);

        TypogenicText       tPartNumDia = transform.Find("DLG/dialog/numdiamond").GetComponent<TypogenicText>();
        tPartNumDia.Text = string.Empty + numDiamonds;
    }

    public void    SetTextMessageWithCheckBox(string cmdmsg, Action cbHandle, Action cbCancel, 
                                              int nNumCheckBox, 
                                              string CheckBox1msg, Action<GameObject> cbCheckBox1, bool chk1Selected,
                                              string CheckBox2msg, Action<GameObject> cbCheckBox2, bool chk2Selected,
                                              string CheckBox3msg = "", Action<GameObject> cbCheckBox3 = null, bool chk3Selected = false)
    {
        // The number of check box slots in the layout, used to scale the group to the requested
        // count.
        int MaxNumChk = 3;

        m_cbCancelHandle = cbCancel;
        SetTextMessageManual(cmdmsg, string.Empty, cbHandle);

        // Cleared so that repeated calls do not keep boxes from an earlier setup.
        m_lstChk.Clear();

        GameCheckBox GCheck1 = transform.Find("DLG/CheckBoxGroup/check_box_1").GetComponent<GameCheckBox>();
        TypogenicText TxtChk1 = transform.Find("DLG/CheckBoxGroup/check_box_1/text").GetComponent<TypogenicText>();
        TxtChk1.Text = string.Empty + CheckBox1msg;

        GameCheckBox GCheck2 = transform.Find("DLG/CheckBoxGroup/check_box_2").GetComponent<GameCheckBox>();
        TypogenicText TxtChk2 = transform.Find("DLG/CheckBoxGroup/check_box_2/text").GetComponent<TypogenicText>();
        TxtChk2.Text = string.Empty + CheckBox2msg;

        GameCheckBox GCheck3 = transform.Find("DLG/CheckBoxGroup/check_box_3").GetComponent<GameCheckBox>();
        TypogenicText TxtChk3 = transform.Find("DLG/CheckBoxGroup/check_box_3/text").GetComponent<TypogenicText>();
        TxtChk3.Text = string.Empty + CheckBox3msg;

        // Boxes 1 and 2 are configured whenever they are found, whatever nNumCheckBox is; only box
        // 3 depends on it. The list keeps the boxes in the order 1, 2, 3.
        if(GCheck1 != null)
        {
            GCheck1.SetACOnClick(cbCheckBox1);
            GCheck1.SELECTED = chk1Selected;
            m_lstChk.Add(GCheck1);
        }
        
        if(GCheck2 != null)
        {
            GCheck2.SetACOnClick(cbCheckBox2);
            GCheck2.SELECTED = chk2Selected;
            m_lstChk.Add(GCheck2);
        }
        
        if(GCheck3 != null)
        {
            if(nNumCheckBox >= 3)
            {
                GCheck3.SetACOnClick(cbCheckBox3);
                GCheck3.SELECTED = chk3Selected;
                m_lstChk.Add(GCheck3);
            }
            else
            {
                GCheck3.gameObject.SetActive(false);
            }
        }

        Transform ChkGroup = transform.Find("DLG/CheckBoxGroup");
        // Shrinks the group's height in proportion to the boxes used: with 2 of 3 boxes, a y scale
        // of 1 becomes about 0.667.
        ChkGroup.localScale = new Vector3(ChkGroup.localScale.x, ChkGroup.localScale.y * nNumCheckBox / MaxNumChk, ChkGroup.localScale.z);
    }
    
    /// <summary>
    /// Returns the live field list, or null when no box was set up, so callers must check for null.
    /// </summary>
    public  List<GameCheckBox>  getGameCheckBoxList()
    {
        if(m_lstChk.Count > 0)
        {
            return m_lstChk;
        }

        return null;
    }

    public void    SetTextMessage(string cmdmsg, Action cbHandle, Action cbCancel, string exmsg)
    {
        m_cbCancelHandle = cbCancel;
        SetTextMessageManual(cmdmsg, exmsg, cbHandle);
    }

    /// <summary>
    /// Leaves in place any cancel callback stored by an earlier call.
    /// </summary>
    public void    SetTextMessage(string cmdmsg, Action cbHandle, string exmsg)
    {
        SetTextMessageManual(cmdmsg, exmsg, cbHandle);
    }

    /// <summary>
    /// Looks the buttons up itself, so labels can be set before Start runs or when Start returned
    /// early.
    /// </summary>
    public void SetButtonName(string strOK, string strCancel)
    {
        m_BtOK = transform.Find("DLG/button/buttonOK").GetComponent<HudInput>();
        TypogenicText tOK = m_BtOK.GetComponentInChildren<TypogenicText>();
        if (tOK != null)
        {
            tOK.Text = strOK;
        }

        if (transform.Find("DLG/button/buttonCANCEL") != null)
        {
            m_BtCancel = transform.Find("DLG/button/buttonCANCEL").GetComponent<HudInput>();
            TypogenicText tCancel = m_BtCancel.GetComponentInChildren<TypogenicText>();
            if (tCancel != null)
            {
                tCancel.Text = strCancel;
            }
        }
    }


	/// <summary>
	/// If both flags are set, the OK callback runs first; if neither is set, only the destroy
	/// happens.
	/// </summary>
	public void	EndDialog()
	{
		if (bOnOK && m_cbHandle != null)
				m_cbHandle();

		if (bOnCancel && m_cbCancelHandle != null)
			m_cbCancelHandle();

		Destroy (this.gameObject);
	}



	/// <summary>
	/// Sets the flag that Ready exposes.
	/// </summary>
	public virtual void dlgReady()
	{
		bReady = true;
	}

	public void		ChangeLayers(int nLayer)
	{
		ChangeLayersRecursively (transform, nLayer);
	}
	
	
	/// <summary>
	/// Sets the layer on trans and then, depth-first, on every descendant.
	/// </summary>
	public void ChangeLayersRecursively(Transform trans, int nLayer)
	{
		// 걍레이어 바꾼다.
		trans.gameObject.layer = nLayer;

		for (int i = 0; i < trans.childCount; ++i) 
			ChangeLayersRecursively(trans.GetChild(i), nLayer);
	}

}
