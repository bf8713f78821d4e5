/*
 * Shows the player's item bag as a row of belt slots, each with an icon, a star rating and a
 * count, plus a refill button. Start caches the child slot components and draws them once the
 * asset loader is ready. Update then turns slot taps into a selection highlight that is reported
 * to mainList, and sends the bag JSON to the refill service. The refill callback reloads the save,
 * redraws the belt and the inventory slots, then runs the callback set through SetCallBackRefill.
 * Disable and Enable tint every child sprite and text grey or white and switch input off or on.
 */
using UnityEngine;
using System;
using LitJson;

public partial class InventoryBeltDialog : MonoBehaviour
{
	void Start ()
	{
		// Unity calls Start only once, so if the loader is not ready at that moment, m_bStart
		// stays false and Update never handles input.
		if(!ABLoader.IsReady())
			return;



		mBag = GamePlay.data.Player.ItemBag;
		
		itmPos = new Vector3[mBag.numItm];
		
		m_ItemSel = new HudInput[6];
		m_textNum = new TypogenicText[6];
		m_starShow = new StarShow[6];
		
		m_HiLight =transform.Find("hi_light").gameObject;
		m_HiLight.SetActive(false);
		m_btRefill =transform.Find("bt_refill").GetComponent<HudInput>();


		for (int i = 0;i<mBag.numItm;i++)
		{
			m_ItemSel[i] = transform.Find("itm_"+(i+1)).GetComponent<HudInput>();
			m_textNum[i] = transform.Find("itm_"+(i+1)+"/text_num").GetComponent<TypogenicText>();
			m_starShow[i] = transform.Find("itm_"+(i+1)+"/star").GetComponent<StarShow>();
			
			itmPos[i] = m_ItemSel[i].transform.position;
			// Each slot's starting sprite overwrites this field, so the blank sprite comes from
			// the last slot; UpdateBattleItemBag uses it for empty slots.
			m_BlankSprite = m_ItemSel[i].GetComponent<SpriteRenderer>().sprite;
		}

		UpdateBattleItemBag();

		m_bStart = true;

	}

	void Update()
	{
		if(!m_bStart)
			return;

		// Pending button states are cleared while loading, so a tap made during loading does not
		// fire afterwards.
		if(!ABLoader.IsReady() || CallService.Use(this).IsLoading())
		{
			if(m_ItemSel != null)
			{
				for (int i = 0;i<m_ItemSel.Length;i++)
				{
					m_ItemSel[i].ClearBtn();
				}
			}
			if(m_btRefill != null)
			{
				m_btRefill.ClearBtn();
			}
			
			return;
		}

		// While the inventory dialog is open, slot taps are thrown away; the refill button is not
		// cleared on this path.
		if(InventoryDialog.mDialog != null)
		{
			for (int i = 0;i<m_ItemSel.Length;i++)
			{
				m_ItemSel[i].ClearBtn();
			}
			
			return;
		}
		
		if(!bEnable)
		{
			return;
		}

		// Each released slot calls UpdateIconSelected in index order, so if two slots are released
		// in the same frame, the higher index ends up selected.
		for (int i = 0;i<m_ItemSel.Length;i++)
		{
			if(m_ItemSel[i].Up)
			{
				nSelectID = i;

				UpdateIconSelected();

			}
		}

		// Clearing after the scan makes each release count once.
		for (int i = 0;i<m_ItemSel.Length;i++)
		{
			m_ItemSel[i].ClearBtn();
		}

		
		if(m_btRefill.Up)
		{
			JsonData jsSend = GamePlay.data.Player.ItemBag.JSON();
			
			CallService.Use(this).RefillItem(CBRefillItem,jsSend);
		}
		
		m_btRefill.ClearBtn();
	}

	public void SetCallBackRefill(Action ac)
	{
		m_acCBRefill = ac;
	}

	void CBRefillItem(bool bAccess,string strResult)
	{
		if(bAccess)
		{
			JsonReader reader  = new JsonReader(strResult);

			JsonData jsData = JsonMapper.ToObject(reader);
			
			// Only status "1" is applied. The save is updated first because UpdateBattleItemBag
			// reads the bag back from GamePlay.data.
			if(jsData["status"].ToString() == "1")
			{
				
				JsonData jsPlayer = jsData["data"];
				
				GamePlay.data.UpdateGameSave(jsPlayer);
				
				SceneManage.PlaySound("itemAdd");
				
				UpdateBattleItemBag();
				
				mainList.UpdateItemSlot();

				if(m_acCBRefill != null)
				 m_acCBRefill();

				
			}
			
		}else{
			GameUtil.ShowMessageBox("ERROR","Access server fail!!!",null,"UI_3");
			
			
		}
	}
	
	internal void UpdateBattleItemBag()
	{
		// The bag is read again from GamePlay.data instead of relying on the reference cached in
		// Start.
		mBag = GamePlay.data.Player.ItemBag;

		m_HiLight.SetActive(false);

		for (int i = 0;i<m_ItemSel.Length;i++)
		{
			ItemSlot slData = mBag.Item(i);
			
			// A slot is drawn as filled only when it exists and holds an item; a count of 3 shows
			// "X 3". Otherwise it gets the blank sprite, hidden stars and empty text.
			if(slData != null && mBag.Item(i).IsHaveItem())
			{
				m_ItemSel[i].GetComponent<SpriteRenderer>().sprite = slData.GetItemSprite();
				
				m_starShow[i].gameObject.SetActive(true);
				
				m_starShow[i].ShowStar(slData.Star());
				
				m_textNum[i].Text = "X " + mBag.Num(i);
				

				
			}else{
				m_ItemSel[i].GetComponent<SpriteRenderer>().sprite = m_BlankSprite;
				m_starShow[i].gameObject.SetActive(false);

				m_textNum[i].Text = string.Empty;
				
			}
		}
	}

	internal void Disable()
	{
		bEnable = false;

		m_HiLight.gameObject.SetActive(false);

		SpriteRenderer[] arrSprRend = GetComponentsInChildren<SpriteRenderer>();

		foreach(SpriteRenderer sprRend in arrSprRend)
		{
			// Every child sprite, including the highlight and the refill button, gets the same 0.6
			// grey tint.
			sprRend.color = new Color(0.6f,0.6f,0.6f);
		}
		
		TypogenicText[] arrTextTPG = GetComponentsInChildren<TypogenicText>();
		
		foreach(TypogenicText txtTPG in arrTextTPG)
		{
			txtTPG.ColorBottomLeft = new Color(0.6f,0.6f,0.6f);
		}

		for (int i = 0;i<m_ItemSel.Length;i++)
		{
			m_ItemSel[i].m_bEnable = false;
		}

		m_btRefill.m_bEnable = false;
	}

	internal void ClearSelection()
	{
		m_HiLight.SetActive(false);
	}

	internal void Enable()
	{
		bEnable =true;

		SpriteRenderer[] arrSprRend = GetComponentsInChildren<SpriteRenderer>();
		
		foreach(SpriteRenderer sprRend in arrSprRend)
		{
			sprRend.color = Color.white;
		}
		
		TypogenicText[] arrTextTPG = GetComponentsInChildren<TypogenicText>();
		
		foreach(TypogenicText txtTPG in arrTextTPG)
		{
			txtTPG.ColorBottomLeft = Color.white;
		}
		
		for (int i = 0;i<m_ItemSel.Length;i++)
		{
			m_ItemSel[i].m_bEnable = true;
		}

		m_btRefill.m_bEnable = true;
	}

	void UpdateIconSelected()
	{
		ItemSlot itmSelected = null;
		
		itmSelected = mBag.Item(nSelectID);
		
		if(itmSelected != null)
		{
			Vector3 vIconPos = m_ItemSel[nSelectID].transform.position;
			
			m_HiLight.SetActive(true);
			
			// The highlight keeps its own z, so only its x and y follow the slot.
			vIconPos.z = m_HiLight.transform.position.z;
			
			m_HiLight.transform.position = vIconPos;
		}else{
			
			m_HiLight.SetActive(false);
			
		}

		
		// mainList is told even when the slot is null, which lets it clear its own selection.
		mainList.UpdateIconSelectFromBelt(itmSelected);
	}

	

}
