/*
 * Screen shown to a player with no guild, with a tab bar switching between the join list and the
 * create form. Setup waits for ABLoader: Start returns early if assets are not ready, and Update
 * calls it again once they are. Update reads the tab and back buttons each frame. The init
 * coroutine waits for setup before showing the current tab with the initial guild list data.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;

public class GuildDialogNotJoin : MonoBehaviour
{
    private GuildJoinListBox m_JoinGuild;
    
    private GameObject[] m_arrDlgGroup;
    private HudInput[] m_btType;
    private HudInput m_btBack;

    private int m_nType;

    private string[] m_sTypeHeaderKey;
    private TypogenicText m_txtHeaderText;

    void Start()
    {
        Debug.Log("GuildDialogNotJoin start()");

        // If assets are not ready, setup is skipped here and retried from Update once they are.
        if(! ABLoader.IsReady())
            return;

		m_JoinGuild = transform.Find ("dlg_join_guild").GetComponent<GuildJoinListBox> ();

        m_txtHeaderText = transform.Find("head_bar/header_title/text").GetComponent<TypogenicText>();

        // Arrays are sized by the bottom bar's child count, but only tabs 0 (join) and 1 (create)
        // are filled here.
        int nTypeCount = transform.Find("bottom_bar").childCount;
        m_btType = new HudInput[nTypeCount];
        m_sTypeHeaderKey = new string[nTypeCount];
        m_arrDlgGroup = new GameObject[nTypeCount];

        m_btType[0] = transform.Find("bottom_bar/bt_join").GetComponent<HudInput>();
        m_sTypeHeaderKey[0] = "guild_not_join_join_title";
        m_arrDlgGroup[0] = transform.Find("dlg_join_guild").gameObject;

        m_btType[1] = transform.Find("bottom_bar/bt_create").GetComponent<HudInput>();
        m_sTypeHeaderKey[1] = "guild_not_join_create_title";
        m_arrDlgGroup[1] = transform.Find("dlg_create").gameObject;

        m_btBack = transform.Find("bt_back").GetComponent<HudInput>();

		UpdateButtonTypeSelected();
	}

	void Update()
	{
        if (!ABLoader.IsReady())
            return;

        // A null button array means setup has not run yet.
        if (m_btType == null)
            Start();

        // Input is polled only while GameUtil.gd is null; each button is cleared every frame so a
        // press is handled once.
        if (GameUtil.gd == null)
        {
			for (int i = 0; i < m_btType.Length; ++i)
			{
				if (m_btType[i].Up)
				{
					m_nType = i;
					UpdateButtonTypeSelected();
					UpdateDlg(m_nType);
				}
				m_btType[i].ClearBtn();
			}

			if (m_btBack.Up)
			{
                SceneManage.SetNextSceneNameFade("ScenePrepareS", false, false);
            }
			m_btBack.ClearBtn();
		}
	}

    private void UpdateButtonTypeSelected()
    {
        for (int i = 0; i < m_btType.Length; i++)
        {
            if (m_nType == i)
            {
                GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
                m_txtHeaderText.Text = GameUtil.TEXT(m_sTypeHeaderKey[i]).ToUpper();
            }
            else
            {
                // Unselected tabs are tinted a semi-transparent grey.
                GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
            }
        }
    }

	private void UpdateDlg(int nType)
	{
        UpdateShowDlg(nType);
        // Switching to the join tab refreshes the list with no data passed in, unlike init, which
        // hands over its initial data.
        if(nType == 0)
        {
            m_JoinGuild.CheckUpdateGuildListSlot(true, null);
        }
    }

    private void UpdateShowDlg(int nType)
    {
        for (int i = 0; i < m_btType.Length; i++)
        {
            if (nType == i)
            {
                m_arrDlgGroup[i].SetActive(true);
            }
            else
            {
                m_arrDlgGroup[i].SetActive(false);
            }
        }
    }

    private void UpdateShowDlg(int nType, bool fristTime, JsonData jsInitData)
    {
        UpdateShowDlg(nType);
        if (fristTime && nType == 0)
        {
            m_JoinGuild.CheckUpdateGuildListSlot(false, jsInitData);
        }
    }

    public IEnumerator init(JsonData jsInitData)
    {
        JsonData js = jsInitData;

        // Waits until Start has found the buttons, since init can be started before assets are
        // ready. m_nType starts at 0, so the join tab shows first.
        while (m_btType == null || m_btBack == null)
        {
            yield return new WaitForEndOfFrame();
        }

        UpdateShowDlg(m_nType, true, js);

    }
}
