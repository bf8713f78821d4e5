/*
 * Shows the gift box dialog as a one-column list of GiftBar rows. SubStart caches the buttons and
 * clears the shared popup. dlgReady requests the gift list, and each reply is stored by
 * UpdateItemSlot, which toggles "get all" and rebuilds the rows through InitItem. A single claim
 * returns through CBAcceptItem and a claim-all through CBClaimRewardAll; both end in
 * UpdateItemSlot. EndDialog runs the close callback, then destroys the dialog.
 */
using UnityEngine;
using LitJson;
using System;

public partial class GiftBox : GameListView 
{
	protected override void SubStart()
	{
		// If the loader is not ready, the buttons are never cached.
		if (!ABLoader.IsReady())
		{
			return;
		}

		m_Drag = this.transform.Find ("DLG/list").GetComponent<Drag>();
		m_btBack = this.transform.Find("DLG/bt_close").GetComponent<HudInput>();
		m_btGetAll = this.transform.Find("DLG/bt_get_all").GetComponent<HudInput> ();

		// Clearing the static popup lets every GiftBar accept clicks again.
		m_ItmShow = null;

		m_btBack.SetMouseUpCallback(OnBtClick);
		m_btGetAll.SetMouseUpCallback(OnBtClick);
		m_btGetAll.m_bEnable = false;
		GameUtil.UpdateBtnSelected(m_btGetAll, GameUtil.colorDisable);
	}

	#region Logic
	public override void UpdateListItem (GameListItem goList)
	{
		// Rows with an index outside the gift data are hidden, since the view may hold more rows
		// than gifts.
		if (goList.ItemId >= m_nDataCount
			|| goList.ItemId < 0)
		{
			goList.gameObject.SetActive (false);
		}
		else 
		{
			goList.gameObject.SetActive (true);
			GiftBar bar = goList.GetComponent<GiftBar> ();
			bar.Init (m_jsGift [goList.ItemId]);
			// A null accept callback leaves the reward popup's OK action empty.
			bar.SetAcceptCallBack (null);
			bar.SetClaimDoneCallBack (CBAcceptItem);
		}
	}

	public override GameObject GetListItem ()
	{
		GameObject goItem = (GameObject)Instantiate (Resources.Load ("UI/event/GiftBar"));
		return goItem;
	}

	void OnBtClick(GameObject go)
	{
		if (go.name.Equals ("bt_close"))
		{
			this.GetComponent<Animator>().Play("dialogOut");
		}
		else if (go.name.Equals ("bt_get_all"))
		{
			if (!CallService.Use(this).IsLoading())
			{
				// A claim-all is sent with gift id "0" and type "all_gift".
				CallService.Use(this).ClaimReward("0", "all_gift", CBClaimRewardAll);
			}
		}
	}
	#endregion

	void Update ()
	{
		if (!ABLoader.IsReady())
		{
			return;
		}


		if (CallService.Use(this).IsLoading())
		{
			return;
		}
	}

	void CBClaimRewardAll(bool bAccess, string strResult)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader (strResult);
			JsonData jsRtn = JsonMapper.ToObject (reader);
			if (jsRtn["status"].ToString() == "1")
			{
				JsonData jsData = jsRtn["data"];
				GamePlay.data.UpdateGameSave(jsData, true);
				UpdateItemSlot (jsData ["gift_box"]);

				// After the list refresh, a summary popup shows the "result" data.
				GameObject goItem = (GameObject)Instantiate(Resources.Load("UI/event/GiftAllItemShow"));
				GiftAllItemShow itemDone = goItem.GetComponent<GiftAllItemShow>();
				itemDone.InitData(jsData ["result"]);
			}
		}
		else
		{
			GameUtil.ShowMessageBox (
				GameUtil.TEXT("ERROR"),
				GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	void CBGetGiftDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader (result);
			JsonData jsRtn = JsonMapper.ToObject (reader);
			if (jsRtn["status"].ToString() == "1")
			{
				JsonData jsData = jsRtn["data"];
				GamePlay.data.UpdateGameSave(jsData, true);
				UpdateItemSlot (jsData ["gift_box"]);
			}
		}
		else
		{
			GameUtil.ShowMessageBox (
				GameUtil.TEXT("ERROR"),
				GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	public void UpdateItemSlot(JsonData jsGiftBox)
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

		// Each rebuild uses one column with a 0.12 vertical offset.
		m_fOffsetY = 0.12f;
		m_nNumColInRow = 1;
		InitItem (true);
	}

	System.Action m_acClose;
	public void SetCloseCB(System.Action ac)
	{
		m_acClose = ac;
	}

	void CBAcceptItem(JsonData jData)
	{
		UpdateItemSlot (jData);
	}

	public void dlgReady()
	{
		// Get all giftbar
		CallService.Use(this).GetGift(CBGetGiftDone);
	}

	public void EndDialog()
	{
		// SetCloseCB must have been called first; m_acClose is invoked without a null check.
		m_acClose ();
		Destroy (this.gameObject);
	}
}
