/*
 * Detail panel for one inventory item with a sell button. The selected item is a static shared by
 * all instances and set through SetItem; Update compares it with itmOld each frame and redraws
 * through UpdateInfo when it changes. Pressing sell opens the sell dialog, and after a sale
 * RefreshSell re-reads the item by inventory id and reports through mCBRefreshItem whether it is
 * gone.
 */
using UnityEngine;
using UnityEngine.UI;
using System;



public class ShopItemDetail : MonoBehaviour {
	internal static ItemSlot itmSelected = null;
	ItemSlot		itmOld;
	TypogenicText	m_TextName;
	TypogenicText	m_TextDetailHeader;
	TypogenicText	m_TextDetailValue;
	TypogenicText	m_TextPrice;
	TypogenicText   m_TextELV;

	SpriteRenderer	m_spr;
	Sprite			sprEmpty;

	GameObject		m_MoneyIcon;

	HudInput	    m_btSell;
	StarShow        m_starShow;
	/// <summary>
	/// Receives true when the sold item no longer exists in the inventory, false otherwise;
	/// RefreshSell calls it without a null check, so it must be set before a sale completes.
	/// </summary>
	internal System.Action<bool> mCBRefreshItem = null;
	int nBeltMode = 0;
	void Start () {
		m_TextName = transform.Find("text_header").GetComponent<TypogenicText>();
		m_TextDetailHeader = transform.Find("text_detail_header").GetComponent<TypogenicText>();
		m_TextDetailValue = transform.Find("text_detail_value").GetComponent<TypogenicText>();
		m_TextPrice = transform.Find("text_sell_price").GetComponent<TypogenicText>();
		m_MoneyIcon = transform.Find("icon_coin").gameObject;

		m_btSell = transform.Find("bt_sell").GetComponent<HudInput>();
		
		m_spr = transform.Find("img_pic").GetComponent<SpriteRenderer>();
		m_starShow = transform.Find("img_pic/star").GetComponent<StarShow>();
		m_TextELV = transform.Find("img_pic/textELV").GetComponent<TypogenicText>();
		// The sprite present at start serves as the placeholder when nothing is selected.
		sprEmpty = m_spr.sprite;
		
		
		UpdateInfo();
	}

	public void SetItem(ItemSlot itmSet)
	{
		itmSelected = itmSet;
	}
		void Update ()
	{
		if(itmSelected != itmOld)
		{
			itmOld = itmSelected;
			UpdateInfo();
		}

		// Sell presses are discarded while a dialog is open or the service is loading.
		if (GameUtil.gd != null || CallService.Use(this).IsLoading())
		{
			m_btSell.ClearBtn();
			return;
		}
		if (m_btSell.Up)
		{
			GameDialog gd = GameUtil.ShowSellDialog();
			DialogSell ds = gd.GetComponent<DialogSell>();
			ds.InitItem(itmSelected);
			ds.SetSellCallback(RefreshSell);
		}
		m_btSell.ClearBtn();
	}

	void RefreshSell()
    {
		// After the sale, a null lookup means the item left the inventory, so the panel is cleared
		// at once instead of waiting for Update.
		itmSelected = GamePlay.data.Player.GetItemSlotFromInvId(itmSelected.InvId);
		if(itmSelected == null)
        {
			UpdateInfo();
			mCBRefreshItem(true);
		}
        else
        {
			mCBRefreshItem(false);
		}
	}

	void UpdateInfo()
	{
		if (itmSelected != null)
		{
			m_spr.gameObject.SetActive(true);
			m_spr.sprite = itmSelected.GetItemSprite();
			m_TextName.Text = itmSelected.Title.ToUpper();
			// Equipment shows attribute names plus its special effect name beside the values;
			// other types show their description.
			if(itmSelected.Type.Equals("Equipment"))
			{
				m_TextDetailHeader.Text = itmSelected.GetAttributeHeader();
                m_TextDetailHeader.Text += itmSelected.GetSpecialEffectName();
                m_TextDetailValue.Text = itmSelected.GetAttributeValue();
			}
            else
            {
				m_TextDetailHeader.Text = itmSelected.Desc;
				m_TextDetailValue.Text = string.Empty;
			}
			m_TextPrice.Text = GameUtil.COMMA_NUM(itmSelected.SellPrice);
			m_btSell.Show();
			m_MoneyIcon.SetActive(true);
			m_TextPrice.gameObject.SetActive(true);
			m_starShow.ShowStar(itmSelected.Star());
			// The enhancement level shows as "+3" for ELV 3 and is blank at 0.
			if(itmSelected.ELV >0)
            {
				m_TextELV.Text = "+" + itmSelected.ELV;
			}
            else
            {
				m_TextELV.Text = string.Empty;
			}
		}
        else
        {
            m_spr.gameObject.SetActive(false);
			m_spr.sprite = sprEmpty;
            
			m_TextELV.Text = string.Empty;
			m_TextName.Text = string.Empty;
			m_TextDetailHeader.Text = string.Empty;
			m_TextDetailValue.Text = string.Empty;
			m_btSell.Hide();
			m_MoneyIcon.SetActive(false);
			m_TextPrice.gameObject.SetActive(false);
		}
	}

	
}
