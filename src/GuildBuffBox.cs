/*
 * Runs the guild buff panel: a set of buff slots, each unlocked by guild level, above a list of
 * per-level bonus rows drawn through the GameListView base. CheckUpdateBuffInfo stores the guild's
 * level, id, member count and buff ids. A coroutine then waits for SubStart and the icon bundle
 * before filling the slots and the list. Clicking a slot opens a change dialog whose choice edits
 * the in-memory buff id array and marks it dirty. Closing the dialog, or calling
 * SaveBuffChangeAndClose, sends that array to the server through GuildBuffSet, and successful
 * replies are forwarded through the stored guild-info callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class GuildBuffBox : GameListView
{

    /// <summary>
    /// Set at the end of SubStart. The coroutine polls it so that the slot arrays exist before
    /// UpdateGuildBonusSlot uses them.
    /// </summary>
    bool m_bSubStartDone = false;

    int m_nGuildLv;
    int m_nCurrentMember;
    HudInput[] m_btBuffSlot;
    Transform m_tBuffSlotHightlight;
    TypogenicText[] m_TextBuffSlotPercent;
    TypogenicText[] m_TextBuffSlotName;
    SpriteRenderer[] m_SprBuffSlotImg;
    SpriteRenderer[] m_SprBuffSlotLock;
    GuildChangeBuffDialog m_GuildChangeBuffDialog;
    System.Action<JsonData> m_CBSendGuildInfo;

    System.Action m_CBAfterSaveAndClose;
    int m_nGuildId = -1;

    /// <summary>
    /// Holds one effect id per slot, with 0 meaning empty. getJS sends it in slot order after
    /// zeroing unknown ids.
    /// </summary>
    int[] m_nBuffId;
    JsonData m_jsGuildBuffUse;
    /// <summary>
    /// Dirty flag: set by dialog choices, and cleared by a reload or a successful save-and-close.
    /// </summary>
    bool m_bNeedUploadSave;
    /// <summary>
    /// The per-slot arrays have four entries while the button array is sized from BuffSlotBtGroup's
    /// child count. The loop fills them all at the same index, so every button index must be valid
    /// for the four-entry arrays.
    /// </summary>
    protected override void SubStart()
    {
        int nBuffSlotLen = transform.Find("buffSlot/BuffSlotBtGroup").childCount ;
        m_nBuffId = new int[4];
        m_TextBuffSlotPercent = new TypogenicText[4];
        m_TextBuffSlotName = new TypogenicText[4];
        m_SprBuffSlotImg = new SpriteRenderer[4];
        m_SprBuffSlotLock = new SpriteRenderer[4];
        m_btBuffSlot = new HudInput[nBuffSlotLen];
        for (int i = 0; i < m_btBuffSlot.Length; i++)
        {
            m_btBuffSlot[i] = transform.Find("buffSlot/BuffSlotBtGroup/bt_buffSlot_" + (i + 1)).GetComponent<HudInput>();
            m_btBuffSlot[i].SetMouseUpCallback(OnClickBuffSlot);
            m_TextBuffSlotPercent[i] = transform.Find("buffSlot/BuffSlotBtGroup/bt_buffSlot_" + (i + 1) + "/text_bonus_percent").GetComponent<TypogenicText>();
            // Each slot's multiplier is fixed by its index, not by the buff chosen for it.
            m_TextBuffSlotPercent[i].Text = "X " + GuildBuffData.BuffMultiplier[i] + "%";
            m_TextBuffSlotName[i] = transform.Find("buffSlot/BuffSlotBtGroup/bt_buffSlot_" + (i + 1) + "/text_bonus_name").GetComponent<TypogenicText>();
            m_SprBuffSlotImg[i] = transform.Find("buffSlot/BuffSlotBtGroup/bt_buffSlot_" + (i + 1) + "/buff_icon").GetComponent<SpriteRenderer>();
            m_SprBuffSlotLock[i] = transform.Find("buffSlot/buffSlotLock/buff_lock" + (i + 1)).GetComponent<SpriteRenderer>();
        }
        m_tBuffSlotHightlight = transform.Find("buffSlot/buffSlot_HL").GetComponent<Transform>();
        m_tBuffSlotHightlight.gameObject.SetActive(false);

        m_GuildChangeBuffDialog = transform.Find("dialog_change_buff").GetComponent<GuildChangeBuffDialog>();
        // The dialog reports a choice through CBDialogChangeBuffClick and a close through
        // CBCloseChangeBuffDialog.
        m_GuildChangeBuffDialog.SetCB(CBDialogChangeBuffClick , CBCloseChangeBuffDialog);
        m_GuildChangeBuffDialog.Hide();
        m_bSubStartDone = true;
    }

    /// <summary>
    /// Items whose id falls outside 0 to m_nDataCount - 1 are hidden. A visible item shows level
    /// m_nGuildLv + ItemId, so at guild level 4 item 2 shows level 6, and only item 0 matches the
    /// current level.
    /// </summary>
    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            GuildBuffBonusBar m_data = goList.GetComponent<GuildBuffBonusBar>();
            m_data.Init(m_nGuildLv + m_data.ItemId , m_nGuildLv , m_nCurrentMember);
        }

    }

    public override GameObject GetListItem()
    {
        // Loads and instantiates the row prefab from Resources on every request.
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/guild/guild_bonus_skill_bar"));

        return go;
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// May be called before SubStart has run; the coroutine waits for it.
    /// </summary>
    public void CheckUpdateBuffInfo(int nGuildLv, int nGuildId, int nCurrentMember, JsonData jsGuildBuffUse, System.Action<JsonData> CBSendGuildInfo)
    {
        m_CBSendGuildInfo = CBSendGuildInfo;
        m_nGuildLv = nGuildLv;
        m_nGuildId = nGuildId;
        m_jsGuildBuffUse = jsGuildBuffUse;
        m_nCurrentMember = nCurrentMember;
        StartCoroutine(CheckGetGuildInfoList());
    }
    /// <summary>
    /// If the bundle request exists, waits for both the download and SubStart, then registers the
    /// bundle as "icon_status" so ChangeBuffIcon can load slot icons. Otherwise it waits only for
    /// SubStart.
    /// </summary>
    public IEnumerator CheckGetGuildInfoList()
    {
        WWW wwwIconStatus = ABLoader.PrepareAssetBundleFromFileCompressSync("icon_status");
        if (wwwIconStatus != null)
        {
            while ((!wwwIconStatus.isDone || !m_bSubStartDone))
            {
                yield return new WaitForEndOfFrame();
            }
            ABLoader.SetAsset("icon_status", wwwIconStatus);
            wwwIconStatus = null;
        }
        else
        {
            while (!m_bSubStartDone)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        UpdateGuildBonusSlot();
    }
    public void UpdateGuildBonusSlot()
    {
        // Makes one row for the current level plus one for each remaining level, so 3 remaining
        // levels give 4 rows, all in a single column.
        m_nDataCount = GamePlay.data.Player.GuildRemainLv(m_nGuildLv) + 1;
        m_nNumColInRow = 1;
        // Copies the server ids into the slots in order. Slots beyond the JSON array's length keep
        // the ids they held before.
        int nSizeBuffArr = m_jsGuildBuffUse.Count;
        if (nSizeBuffArr > 0)
        {
            for (int i = 0; i < nSizeBuffArr; i++)
            {
                JsonData item = m_jsGuildBuffUse[i];
                m_nBuffId[i] = int.Parse(item.ToString());
            }
        }
        // The array now mirrors the server, so there is nothing to upload.
        m_bNeedUploadSave = false;
        ChangeBuffIcon();
        InitItem();
    }
    /// <summary>
    /// A guild position of 0 makes the click do nothing.
    /// </summary>
    void OnClickBuffSlot(GameObject go)
    {
        if (GamePlay.data.Player.MyGuildPos == 0)
        {
            return;
        }
        // If no button matches, slot 0 is used.
        int nBuffSlotNumber = 0;
        for (int i = 0; i < m_btBuffSlot.Length; i++)
        {
            if (go == m_btBuffSlot[i].gameObject)
            {
                nBuffSlotNumber = i;
                break;
            }
        }
        ChangeBuffIcon();
        // The highlight moves onto the slot but keeps its own z. The list is hidden while the
        // dialog is open, and both close paths show it again.
        m_tBuffSlotHightlight.position = new Vector3(m_btBuffSlot[nBuffSlotNumber].transform.position.x,
                m_btBuffSlot[nBuffSlotNumber].transform.position.y,
                m_tBuffSlotHightlight.position.z);
        m_tBuffSlotHightlight.gameObject.SetActive(true);

        m_GuildChangeBuffDialog.SetSlotNumber(nBuffSlotNumber);

        m_GuildChangeBuffDialog.Show();
        m_listDrag.gameObject.SetActive(false);
    }
    /// <summary>
    /// A negative slot or type changes nothing and only refreshes the icons. Picking a buff already
    /// held by any slot, including this one, or acting on a locked slot sets this slot to 0. For
    /// example, choosing again the type that slot 1 already holds empties slot 1. The dirty flag is
    /// set in either case.
    /// </summary>
    void CBDialogChangeBuffClick(int nBuffSlotNumber , int nBuffType)
    {
        if (nBuffType >=0 && nBuffSlotNumber >=0  )
        {
            m_bNeedUploadSave = true;
            int nBuffId = GuildBuffData.GetBuffEffetIdFromType(nBuffType);
            if (IsUnlock(nBuffSlotNumber) == false || System.Array.Exists(m_nBuffId, element => element == nBuffId))
            {
                m_nBuffId[nBuffSlotNumber] = 0;
            }
            else
            {
                m_nBuffId[nBuffSlotNumber] = nBuffId;
            }
          
        }
        ChangeBuffIcon();
    }
    /// <summary>
    /// On status "1", forwards guild_info, updates or resets the player's own guild info depending
    /// on whether myinfo is present, then reruns the coroutine. The rerun rebuilds the slots and
    /// list and clears the dirty flag. Any other status changes nothing, and a failed connection
    /// shows an error box.
    /// </summary>
    void CBSetGuildBuffDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonResult = JsonMapper.ToObject(reader);

			if (jsonResult["status"].ToString() == "1")
			{
				JsonData jsData = jsonResult["data"];

                JsonData jsGuildinfo = jsData["guild_info"];
                if (m_CBSendGuildInfo != null)
                {
                    m_CBSendGuildInfo(jsGuildinfo);
                }

                if (GameUtil.JsonDataContainsKey(jsData, "myinfo"))
				{
					JsonData jsMyGuild = jsData["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(jsMyGuild);
				}
				else
				{
					GamePlay.data.Player.ResetMyGuildInfo();
				}
                StartCoroutine(CheckGetGuildInfoList());
			}

		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null);
		}
	}
    /// <summary>
    /// Instead of reloading, clears the dirty flag and runs the stored close callback once, then
    /// drops it so it cannot fire twice. On failure the flag stays set and the callback is not run.
    /// </summary>
    void CBSetGuildBuffAndCloseDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsonResult = JsonMapper.ToObject(reader);

            if (jsonResult["status"].ToString() == "1")
            {
                JsonData jsData = jsonResult["data"];

                JsonData jsGuildinfo = jsData["guild_info"];
                if (m_CBSendGuildInfo != null)
                {
                    m_CBSendGuildInfo(jsGuildinfo);
                }

                if (GameUtil.JsonDataContainsKey(jsData, "myinfo"))
                {
                    JsonData jsMyGuild = jsData["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(jsMyGuild);
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                }

                m_bNeedUploadSave = false;
                if (m_CBAfterSaveAndClose != null)
                {
                    m_CBAfterSaveAndClose();
                    m_CBAfterSaveAndClose = null;
                }
            }

        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null);
        }
    }

    /// <summary>
    /// Zeroes, in place, any id that GuildBuffData does not recognize, then returns a JSON array of
    /// every slot id in order, for example [12, 0, 7, 0].
    /// </summary>
    internal LitJson.JsonData getJS()
    {
        JsonData jsData = new JsonData();
        for (int i = 0; i < m_nBuffId.Length; i++)
        {
            if (GuildBuffData.HaveBuffEffetId(m_nBuffId[i]) == false)
            {
                m_nBuffId[i] = 0;
            }
            jsData.Add(m_nBuffId[i]);
        }
        Debug.Log("jsData string" + jsData.ToString());
        return jsData;
    }
    /// <summary>
    /// A locked slot gets id 0, its lock overlay, a disabled greyed button and an unlock-level
    /// label. An unlocked slot is enabled, and its icon and label come from the buff's type index
    /// into BuffSlotIcon and BuffSlotText. A missing effect or an unknown id leaves the slot blank.
    /// </summary>
    void ChangeBuffIcon()
    {
        SkillEffect[] effUse = new SkillEffect[m_nBuffId.Length];
        for (int i = 0; i < m_nBuffId.Length; i++)
        {
            if (IsUnlock(i) == false)
            {
                m_nBuffId[i] = 0;
                m_SprBuffSlotLock[i].gameObject.SetActive(true);
                m_SprBuffSlotImg[i].sprite = null;
                m_TextBuffSlotName[i].Text = GameUtil.TEXT("guild_buff_unlock_lv", (string)GuildBuffData.BuffUnlockLv[i]);
                m_btBuffSlot[i].m_bEnable = false;
                GameUtil.UpdateBtnSelected(m_btBuffSlot[i].gameObject, GameUtil.colorNotSelected, true);
            }
            else
            {
                m_SprBuffSlotLock[i].gameObject.SetActive(false);
                m_btBuffSlot[i].m_bEnable = true;
                GameUtil.UpdateBtnSelected(m_btBuffSlot[i], Color.white);
                effUse[i] = HeroDataBase.SkillEffectUse(m_nBuffId[i]);
                int nBuffType = -1;
                if (effUse[i] != null)
                {
                    nBuffType = GuildBuffData.GetGuildBuffType(effUse[i]);
                }
                
                if (nBuffType >= 0 && GuildBuffData.HaveBuffEffetId(m_nBuffId[i]))
                {
                    // The icon is loaded from the icon_status bundle that the coroutine
                    // registered.
                    m_SprBuffSlotImg[i].sprite = ABLoader.Load("icon_status", GuildBuffData.BuffSlotIcon[nBuffType], typeof(Sprite)) as Sprite;
                    m_SprBuffSlotImg[i].transform.localScale = new Vector3(2.25f, 2.25f, 2.25f);
                    // The label shows the slot's own multiplier, truncated to an int.
                    m_TextBuffSlotName[i].Text = GameUtil.TEXT(GuildBuffData.BuffSlotText[nBuffType], (int)GuildBuffData.BuffMultiplier[i]);
                }
                else
                {
                    m_SprBuffSlotImg[i].sprite = null;
                    m_TextBuffSlotName[i].Text = string.Empty;
                }
            }
           
        }
    }
    /// <summary>
    /// The unlock level is stored as a string in the table and compared against the guild's current
    /// level.
    /// </summary>
    bool IsUnlock(int nSlotNum)
    {
        int unLockLv = int.Parse ((string)GuildBuffData.BuffUnlockLv[nSlotNum]);
        return (unLockLv <= m_nGuildLv);
    }
    /// <summary>
    /// Hides the highlight and dialog and shows the list again. It uploads only when there are
    /// changes and the guild position is not 0. The callback then runs after the server confirms,
    /// or immediately when there is no upload.
    /// </summary>
    public void SaveBuffChangeAndClose( System.Action CBAfterSaveAndClose)
    {
        m_CBAfterSaveAndClose = CBAfterSaveAndClose;

            m_tBuffSlotHightlight.gameObject.SetActive(false);
            m_listDrag.gameObject.SetActive(true);

            m_GuildChangeBuffDialog.Hide();

            if (m_bNeedUploadSave && GamePlay.data.Player.MyGuildPos != 0)
            {
                CallService.Use(this).GuildBuffSet(CBSetGuildBuffAndCloseDone, m_nGuildId, getJS());
            }
            else
            {
                if (m_CBAfterSaveAndClose != null)
                {
                    m_CBAfterSaveAndClose();
                    m_CBAfterSaveAndClose = null;
                }
            }
        
       
    }

    /// <summary>
    /// This path uploads whenever there are changes, with no guild-position check, and reloads
    /// through CBSetGuildBuffDone.
    /// </summary>
    void CBCloseChangeBuffDialog()
    {
        m_tBuffSlotHightlight.gameObject.SetActive(false);
        m_listDrag.gameObject.SetActive(true);

        m_GuildChangeBuffDialog.Hide();

        if (m_bNeedUploadSave)
        {
            CallService.Use(this).GuildBuffSet(CBSetGuildBuffDone, m_nGuildId, getJS());
        }

    }


}
