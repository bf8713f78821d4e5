/*
 * Shows one crafting slot in one of three states: locked with its unlock cost, empty and unlocked,
 * or holding an item that is being crafted or is finished. InitItem fills the row from a
 * CraftingSlot and caches child objects on its first call. After that, Update counts down to the
 * slot's end time each frame and switches the row to its finished look when time runs out. Claim
 * taps go to the server through CallService, and a CB callback handles each reply, updating the
 * save data and passing the slot's new crafting data to m_acOnClaimClick. Claiming early first
 * asks the server for the diamond cost and needs the player's confirmation.
 */
using UnityEngine;
using System;
using LitJson;


public class InventoryCraftingItem : GameListItem
{	
	GameItemData itmCraft;
	SpriteRenderer sprImgItm;
	
	HudInput	m_btClaim;
	HudInput	m_btClaimQuick;
	
	StarShow m_star;
	
	TypogenicText	strName;
	TypogenicText	strAttrItem;
	TypogenicText	strSP;
	TypogenicText	strCraftTimeUse;
	
	GameObject		m_bgLock;
	GameObject		m_bgEmpty;
	GameObject		m_crafting;
	GameObject		m_done;
	GameObject		m_anvil;
	
	Guage			m_TimeGuage;
	float			m_fStartFontSize;
	
	CraftingSlot	m_craftingSLot;
	
	/// <summary>
	/// Receives the claimed item, or null after an unlock, together with the crafting entry of the
	/// server reply.
	/// </summary>
	internal Action<GameItemData, JsonData> m_acOnClaimClick;
	internal Action<GameItemData, Vector3> m_acOnMatShow;
	
	float			m_fTime;
	
	public GameItemData ITEM
	{
		get
		{
			return itmCraft;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		m_fTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		CraftingUpdateTime();
	}
	
	void CraftingUpdateTime()
	{
		// Nothing runs before InitItem or for empty and locked slots, where no item was found.
		if (m_TimeGuage != null && itmCraft != null && m_craftingSLot != null)
		{
			TimeSpan c;
			DateTime nowtime = DateTime.Now;
			// The current time as a TimeSpan of ticks, on the same scale as the slot's end TIME,
			// so their difference is the seconds left.
			c = new TimeSpan(nowtime.Ticks);
			
			float currSec = (float)(m_craftingSLot.TIME.TotalSeconds - c.TotalSeconds);
			if (currSec < 0.0f)
				currSec = 0.0f;
			TimeSpan time = TimeSpan.FromSeconds(currSec);
			
			GameUtil.CountTime(strCraftTimeUse, time, "00:00:00");
			// The gauge gets elapsed time out of the total. A 600 s craft with 150 s left is set
			// to 450 of 600.
			m_TimeGuage.SetValue((float)itmCraft.CraftTime()-currSec, (float)itmCraft.CraftTime(), 1);
			if (currSec > 0.0f)
			{
				m_crafting.SetActive(true);
				m_done.SetActive(false);
				m_anvil.SetActive(true);
			}
			else
			{
				// Once time is up, the quick-claim button is swapped for the plain claim button.
				m_crafting.SetActive(false);
				m_done.SetActive(true);
				m_btClaimQuick.gameObject.SetActive(false);
				m_btClaim.gameObject.SetActive(true);
				m_anvil.SetActive(false);
			}
		}
	}
	
	public override string GetName ()
	{
		return "crafting_";
	}
	
	void OnClaim(GameObject go)
	{
		TimeSpan c;
		DateTime nowtime = DateTime.Now;
		c = new TimeSpan(nowtime.Ticks);
		
		float currSec = (float)(m_craftingSLot.TIME.TotalSeconds - c.TotalSeconds);
		
		// A finished craft is claimed directly. An unfinished one first asks the server how many
		// diamonds finishing it now would cost.
		if (currSec <= 0.0f)
		{
			CallService.Use(this).ClaimWhenDone(CBClaim, m_craftingSLot.SLOTID);
		}
		else
		{
			CallService.Use(this).CheckCraftingSlotUseCurrentDiamonds(CBCheckCraftingSlotUseCurrentDiamonds, m_craftingSLot.SLOTID);
		}
	}
	
	void OnUnlockCraftingSlot(GameObject go)
	{
		// The confirmation dialog shows the slot's UNLOCK cost, and the server call runs only if
		// the player confirms.
		GameUtil.ShowMessageBoxCraftClaim(GameUtil.TEXT("craft_crafting_unlock_header"), GameUtil.TEXT("craft_crafting_unlock_desc"), m_craftingSLot.UNLOCK, delegate() {
			CallService.Use(this).UnlockCraftingSlot(CBUnlockCraftingSlot);
		}, null, "UI_12");
	}
	
	/// <summary>
	/// Called from the diamond confirmation dialogs. Its reply comes back to CBClaim like a normal
	/// claim.
	/// </summary>
	private void ImediateClaim()
	{
		CallService.Use(this).ClaimWithDiamonds(CBClaim, m_craftingSLot.SLOTID);
	}
	
	public void CBUnlockCraftingSlot(bool access,string result)
	{
		// A failed request only shows an error, and a reply whose status is not 1 is ignored.
		if(!access)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),delegate() {
			},"UI_12");
			return;
		}
		JsonReader reader = new JsonReader(result);
		JsonData jsData = JsonMapper.ToObject(reader);
		if(jsData["status"].ToString()=="1")
		{
			JsonData jdData = jsData["data"];
			GamePlay.data.UpdateGameSave(jdData, true);
			// No item is passed, since unlocking a slot claims nothing.
			m_acOnClaimClick(null, jdData["crafting"]);
		}
	}
	
	public void CBClaim(bool access,string result)
	{
		if(!access)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),delegate() {
			},"UI_12");
			return;
		}
		JsonReader reader = new JsonReader(result);
		JsonData jsData = JsonMapper.ToObject(reader);
		if(jsData["status"].ToString()=="1")
		{
			JsonData jdData = jsData["data"];
			GamePlay.data.UpdateGameSave(jdData, true);
			// A diamond_used field means the claim still needs diamonds, so the player is asked to
			// confirm instead of the claim finishing here.
			if( GameUtil.JsonDataContainsKey(jdData, "diamond_used") )
			{
				int iDiamondUsed = int.Parse(jdData["diamond_used"].ToString());
				GameUtil.ShowMessageBoxCraftClaim(GameUtil.TEXT("craft_claim_confirm_header"), GameUtil.TEXT("craft_claim_confirm_desc"), iDiamondUsed, ImediateClaim, null, "UI_12");
			}
			else
			{
				if (GameUtil.JsonDataContainsKey(jdData, "claim_by"))
				{
					string claim_by = jdData["claim_by"].ToString();
					// claim_by selects which analytics event is sent; any other value sends none.
					if (claim_by.Equals("reduce"))
					{
						SendAnalytic.SendPlayerGetQuickCraftItem("" + itmCraft.ID);
					}
					else if (claim_by.Equals("claim"))
					{
						SendAnalytic.SendPlayerGetCraftItem("" + itmCraft.ID);
					}
				}
				m_acOnClaimClick(itmCraft, jdData["crafting"]);
			}
		}
	}
	
	public void CBCheckCraftingSlotUseCurrentDiamonds(bool access,string result)
	{
		if(!access)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),delegate() {
			},"UI_12");
			return;
		}
		JsonReader reader = new JsonReader(result);
		JsonData jsData = JsonMapper.ToObject(reader);
		if(jsData["status"].ToString()=="1")
		{
			JsonData jdData = jsData["data"];
			
			int iDiamondUsed = int.Parse(jdData["diamond_used"].ToString());
			GameUtil.ShowMessageBoxCraftClaim(GameUtil.TEXT("craft_claim_confirm_header"), GameUtil.TEXT("craft_claim_confirm_desc"), iDiamondUsed, ImediateClaim, null, "UI_12");
		}
	}
	
	public void InitItem(CraftingSlot crtSlot)
	{
		m_craftingSLot = crtSlot;
		name = "crafting_" + ItemId;
		itmCraft = HeroDataBase.Item(""+crtSlot.ITEMID);
		// A null sprImgItm marks the first call, when the child objects are looked up and cached.
		if (sprImgItm == null)
		{
			sprImgItm = transform.Find("item_pic").GetComponent<SpriteRenderer>();
			m_btClaim = transform.Find("bt_claim").GetComponent<HudInput>();
			m_btClaimQuick = transform.Find("bt_claimquick").GetComponent<HudInput>();
			m_star = transform.Find("item_pic/star").GetComponent<StarShow>();
			strName = transform.Find("item_name_text").GetComponent<TypogenicText>();
			strAttrItem = transform.Find("text_attr").GetComponent<TypogenicText>();
			strSP = transform.Find("text_sp").GetComponent<TypogenicText>();
			strCraftTimeUse = transform.Find("text_time_use").GetComponent<TypogenicText>();
			m_bgLock = transform.Find("bg_lock").gameObject;
			m_bgEmpty = transform.Find("bg_empty").gameObject;
			m_crafting = transform.Find("text_crafting").gameObject;
			m_done = transform.Find("text_done").gameObject;
			m_fStartFontSize = strName.Size;
			m_TimeGuage = transform.Find("time_bar").GetComponent<Guage>();
			m_anvil = transform.Find("crafting_sprite").gameObject;
		}
		// Every state object is reset first, so a reused row shows only the state chosen below.
		m_crafting.SetActive(false);
		m_done.SetActive(false);
		m_bgEmpty.SetActive(false);
		
		m_btClaim.SetMouseUpCallback(OnClaim);
		m_btClaimQuick.SetMouseUpCallback(OnClaim);
		
		if (itmCraft != null)
		{
			strAttrItem.Text = itmCraft.GetAttributeShowValue(false, true);
			strSP.Text = string.Empty;
			TimeSpan itmCraftTime = TimeSpan.FromSeconds(crtSlot.FINISHTIME);
			GameUtil.CountTime(strCraftTimeUse, itmCraftTime, "00:00:00");
			strName.Text = itmCraft.Title.ToUpper();
			if (strName.Text.Length > 18)
			{
				strName.Size = m_fStartFontSize * 0.8f;
			}else	{
				strName.Size = m_fStartFontSize;
			}
			sprImgItm.sprite = itmCraft.GetItemSprite();
			m_star.ShowStar(itmCraft.Star());
			m_btClaim.m_bEnable = true;
			m_btClaimQuick.m_bEnable = true;
			// A positive FINISHTIME means crafting is still running, so only the quick-claim
			// button shows. At zero or below the item is done and the plain claim button shows.
			if (crtSlot.FINISHTIME > 0.0d)
			{
				m_crafting.SetActive(true);
				m_done.SetActive(false);
				m_btClaim.gameObject.SetActive(false);
				m_btClaimQuick.gameObject.SetActive(true);
				m_anvil.SetActive(true);
			}else{
				m_crafting.SetActive(false);
				m_done.SetActive(true);
				m_btClaim.gameObject.SetActive(true);
				m_btClaimQuick.gameObject.SetActive(false);
				m_anvil.SetActive(false);
			}
			
			TimeSpan nowtime = new TimeSpan(DateTime.Now.Ticks);
			
			m_TimeGuage.SetValue((float)(crtSlot.TIME.TotalSeconds - nowtime.TotalSeconds), (float)itmCraft.CraftTime(), 1);
		}else{
			// With no item, an unlocked slot shows the empty background. A locked one shows its
			// unlock cost as X followed by the amount and wires up the unlock button.
			if (crtSlot.ISLOCK == false)
			{
				m_bgEmpty.SetActive(true);
			}else{
				HudInput btClaim = m_bgLock.transform.Find("bt_unlock").GetComponent<HudInput>();
				TypogenicText realNum = m_bgLock.transform.Find("text_num").GetComponent<TypogenicText>();
				realNum.Text = "X" + crtSlot.UNLOCK;
				btClaim.SetMouseUpCallback(OnUnlockCraftingSlot);
			}
			m_btClaim.gameObject.SetActive(false);
			m_btClaimQuick.gameObject.SetActive(false);
			m_anvil.SetActive(false);
		}
		// The lock background follows ISLOCK in every branch above.
		m_bgLock.SetActive (crtSlot.ISLOCK);
		
	}
	
}
