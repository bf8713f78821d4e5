/*
 * Drives a notification badge that shows a count from one of several sources. Start maps the
 * inspector string m_strMode to a numeric mode, and every frame UpdateData reads that mode's
 * count. The sprite and text change only when the count differs from the last value shown in
 * nCount. A zero count hides the badge, and counts above 99 read "99+". SetManualCount switches
 * the badge to a count pushed in by the caller.
 */
using Facebook.Unity;
using System;
using UnityEngine;

public partial class NotiIcon : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		m_spr = GetComponent<SpriteRenderer> ();
		m_textNum = GetComponentInChildren<TypogenicText> ();
		// The mode strings map to 0 gift, 1 quest, 2 friend, 3 craft, 4 guild_request and 5
		// guild_quest; any other string leaves m_nMode unchanged.
		if(m_strMode.Equals("gift") == true){
			m_nMode = 0;
		}
		if(m_strMode.Equals("quest") == true){
			m_nMode = 1;
		}
		if(m_strMode.Equals("friend") == true){
			m_nMode = 2;
		}
		if (m_strMode.Equals("craft") == true) {
			m_nMode = 3;		
		}
		if (m_strMode.Equals("guild_request") == true) {
			m_nMode = 4;		
		}
        if (m_strMode.Equals("guild_quest") == true) {
            m_nMode = 5;       
        }
        UpdateData();	
	}
	/// <summary>
	/// Mode 6 falls through to the final else in UpdateData, so from then on the badge shows only
	/// the value stored here; UpdateData picks it up on the next frame.
	/// </summary>
	public void SetManualCount (int nNum)
    {
        m_nCurrentCount = nNum;
		m_nMode = 6;	
	}

	// Update is called once per frame
	void Update () {
        // Polling every frame lets the badge follow its source without events, and the nCount
        // comparison keeps it from rewriting the text when nothing changed.
        UpdateData();
	}

	/// <summary>
	/// Every branch follows the same pattern: the badge is shown first, then hidden again if the
	/// new count is 0. For example, 150 shows "99+", 42 shows "42" and 0 hides both sprite and
	/// text.
	/// </summary>
	private void UpdateData () {
		if (m_nMode == 0) {
			// The stored nCount is the last value displayed, so a repeated NUMGIFT value changes
			// nothing.
			if (nCount != ActivityResult.Obj.NUMGIFT) {
				m_spr.enabled = true;
				m_textNum.gameObject.SetActive (true);
				nCount = ActivityResult.Obj.NUMGIFT;
				if (nCount == 0) {
					m_spr.enabled = false;
					m_textNum.gameObject.SetActive (false);
				} else if (nCount > 99) {
					m_textNum.Text = "99+";
				} else {
					m_textNum.Text = string.Empty + nCount;
				}
			}
        }else if (m_nMode == 1) {
			if (nCount != ActivityResult.Obj.NUMQUEST) {
				m_spr.enabled = true;
				m_textNum.gameObject.SetActive (true);
				nCount = ActivityResult.Obj.NUMQUEST;
				if (nCount == 0) {
					m_spr.enabled = false;
					m_textNum.gameObject.SetActive (false);
				} else if (nCount > 99) {
					m_textNum.Text = "99+";
				} else {
					m_textNum.Text = string.Empty + nCount;
				}
			}
        }else if (m_nMode == 2) {
			if (nCount != ActivityResult.Obj.NUMFRIENDREQ) {
				m_spr.enabled = true;
				m_textNum.gameObject.SetActive (true);
				nCount = ActivityResult.Obj.NUMFRIENDREQ;
				if (nCount == 0) {
					m_spr.enabled = false;
					m_textNum.gameObject.SetActive (false);
				} else if (nCount > 99) {
					m_textNum.Text = "99+";
				} else {
					m_textNum.Text = string.Empty + nCount;
				}
			}
		}else if (m_nMode == 3) {
            // check craft is finish or not 
			int nFinishCount = CraftNotiManage.Get ().GetFinishCount ();
			if (nCount != nFinishCount) {
				m_spr.enabled = true;
				m_textNum.gameObject.SetActive (true);
				nCount = nFinishCount;
				if (nCount == 0) {
					m_spr.enabled = false;
					m_textNum.gameObject.SetActive (false);
				} else if (nCount > 99) {
					m_textNum.Text = "99+";
				} else {
					m_textNum.Text = string.Empty + nCount;
				}
			}
		}else if (m_nMode == 4) {
			// check guild request
			int nNumRequest = GuildJoinedDialog.GetNumberGuildRequest ();
			// Until the guild request count is initialized the badge stays hidden, and nCount is
			// not updated, so the first real count is compared against the old value.
			if (GuildJoinedDialog.bInitNumberGuildRequest == false) {
				m_spr.enabled = false;
				m_textNum.gameObject.SetActive (false);
				return;			
			}
			if (nCount != nNumRequest) {
				m_spr.enabled = true;
				m_textNum.gameObject.SetActive (true);
				nCount = nNumRequest;
				if (nCount == 0) {
					m_spr.enabled = false;
					m_textNum.gameObject.SetActive (false);
				} else if (nCount > 99) {
					m_textNum.Text = "99+";
				} else {
					m_textNum.Text = string.Empty + nCount;
				}
			}		
		} else if(m_nMode ==5) {
            // Guild quests read MyGuildQuestPass from the player save rather than from
            // ActivityResult.
            int nNumGuildQuest = GamePlay.data.Player.MyGuildQuestPass;
            if (nCount != nNumGuildQuest)
            {
                m_spr.enabled = true;
                m_textNum.gameObject.SetActive(true);
                nCount = nNumGuildQuest;
                if (nCount == 0)
                {
                    m_spr.enabled = false;
                    m_textNum.gameObject.SetActive(false);
                }
                else if (nCount > 99)
                {
                    m_textNum.Text = "99+";
                }
                else
                {
                    m_textNum.Text =  string.Empty + nCount;
                }
            }
        }
        else
        {
			// This branch serves mode 6 and any mode number not handled above, comparing against
			// m_nCurrentCount from SetManualCount.
			if (nCount != m_nCurrentCount) {
				m_spr.enabled = true;
				m_textNum.gameObject.SetActive (true);
				nCount = m_nCurrentCount;
				if (nCount == 0) {
					m_spr.enabled = false;
					m_textNum.gameObject.SetActive (false);
				} else if (nCount > 99) {
					m_textNum.Text = "99+";
				} else {
					m_textNum.Text = string.Empty + nCount;
				}
			}		
		}
	}
}
