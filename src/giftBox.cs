/*
 * Gift box dialog that lists gifts one per row through GameListView. dlgReady asks the server for
 * the gifts. CBGetGiftDone saves the reply and calls UpdateItemSlot, which stores the gift_box
 * array, sets the row count and the Get All button state, and rebuilds the list. Each row's claim
 * reports the new list back through CBAcceptItem. Get All claims everything in one request and
 * opens a summary dialog. The static m_ItmShow holds the single-claim reward popup and pauses
 * every GiftBar while it is set.
 */
using System;
using UnityEngine;

public class GiftBox : GameListView
{
    Action m_acClose;
    HudInput m_btBack;
    HudInput m_btGetAll;

    LitJson.JsonData m_jsGift;
    public static GameObject m_ItmShow;

    protected override void SubStart()
    {
        // Nothing is wired up until the asset loader reports ready.
        if (!ABLoader.IsReady())
            return;
        m_Drag = transform.Find("DLG/list").GetComponent<Drag>();
        m_btBack = transform.Find("DLG/bt_close").GetComponent<HudInput>();
        m_btGetAll = transform.Find("DLG/bt_get_all").GetComponent<HudInput>();
        // Cleared each time the dialog starts, so an old popup reference does not keep the new
        // rows paused.
        m_ItmShow = null;

        m_btBack.SetMouseUpCallback(OnBtClick);
        m_btGetAll.SetMouseUpCallback(OnBtClick);
        // Get All starts disabled until UpdateItemSlot sees at least one gift.
        m_btGetAll.m_bEnable = false;
        GameUtil.UpdateBtnSelected(m_btGetAll, GameUtil.colorDisable);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Recycled row objects whose index falls outside 0 to count minus 1 are hidden instead of
        // filled.
        if (goList.ItemId>=m_nDataCount || goList.ItemId<0)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        goList.gameObject.SetActive(true);
        GiftBar gb = goList.GetComponent<GiftBar>();
        gb.Init(m_jsGift[goList.ItemId]);
        // The reward popup gets no extra OK handler here; the list is refreshed through the
        // claim-done callback instead.
        gb.SetAcceptCallBack(null);
        gb.SetClaimDoneCallBack(CBAcceptItem);
    }

    public override GameObject GetListItem()
    {
        GameObject gItem = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/event/GiftBar"));
        return gItem;
    }

    void OnBtClick(GameObject go)
    {
        if (go.name.Equals("bt_close"))
        {
            GetComponent<Animator>().Play("dialogOut");
        }
        else if (go.name.Equals("bt_get_all") && !CallService.Use(this).IsLoading())
        {
            // Sends id "0" with the all_gift type as a single request; CBClaimRewardAll handles
            // the reply.
            CallService.Use(this).ClaimReward("0", "all_gift", CBClaimRewardAll);
        }
    }

    void Update()
	{
        if (!ABLoader.IsReady() || CallService.Use(this).IsLoading())
        {
            return;
        }
    }

    /// <summary>
    /// Saves data and rebuilds the list from gift_box the same way as a single claim, then opens
    /// the summary dialog with the reply's result object.
    /// </summary>
    void CBClaimRewardAll(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            LitJson.JsonReader reader = new LitJson.JsonReader(strResult);
            LitJson.JsonData jsData = LitJson.JsonMapper.ToObject(reader);
            if (jsData["status"].ToString() == "1")
            {
                LitJson.JsonData jsResult = jsData["data"];
                GamePlay.data.UpdateGameSave(jsResult,true);
                UpdateItemSlot(jsResult["gift_box"]);
                GameObject goGiftAllItemShow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/event/GiftAllItemShow"));
                GiftAllItemShow whGiftAII = goGiftAllItemShow.GetComponent<GiftAllItemShow>();
                whGiftAII.InitData(jsResult["result"]);
           }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
    void CBGetGiftDone(bool bAccess, string result)
    {
        if (bAccess)
        {
            LitJson.JsonReader reader = new LitJson.JsonReader(result);
            LitJson.JsonData jsData = LitJson.JsonMapper.ToObject(reader);
            if (jsData["status"].ToString() == "1")
            {
                LitJson.JsonData jsResult = jsData["data"];
                GamePlay.data.UpdateGameSave(jsResult,true);
                UpdateItemSlot(jsResult["gift_box"]);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    /// <summary>
    /// Replaces the whole data set. Get All is enabled only for a non-empty list, and InitItem
    /// rebuilds the rows in one column with a 0.12 vertical offset.
    /// </summary>
    public void UpdateItemSlot(LitJson.JsonData jsGiftBox)
    {
        m_jsGift = jsGiftBox;
        m_nDataCount = m_jsGift.Count;
        if (m_nDataCount > 0)
        {
            m_btGetAll.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btGetAll, Color.white);
        }
        else
        {
            m_btGetAll.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btGetAll, GameUtil.colorDisable);
        }
        m_fOffsetY = 0.12f;
        m_nNumColInRow = 1;
        InitItem(true);
    }

    public void SetCloseCB(Action ac)
    {
        m_acClose = ac;
    }

    void CBAcceptItem(LitJson.JsonData jData)
    {
        UpdateItemSlot(jData);
    }

    #region dialog
    /// <summary>
    /// Requests the gift list once the dialog is ready; CBGetGiftDone fills the view.
    /// </summary>
    public void dlgReady()
    {
        CallService.Use(this).GetGift(CBGetGiftDone);
    }
    /// <summary>
    /// Runs the close callback before destroying the dialog, so SetCloseCB has to have been called
    /// first.
    /// </summary>
    public void EndDialog()
    {
        m_acClose();
        Destroy(gameObject);
    }
    #endregion
}
