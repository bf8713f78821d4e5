/*
 * Shows the selected item's picture, name, stats or description, sell price and enhancement level,
 * and opens a sell dialog from its sell button. The selection lives in the static itmSelected,
 * which other code such as ShopSellList assigns; Update spots a change by reference against itmOld
 * and redraws. After a sale, RefreshSell reloads the item by inventory id and reports through
 * mCBRefreshItem whether the selection is gone.
 */
using UnityEngine;
using UnityEngine.Events;

public partial class ShopItemDetail : MonoBehaviour
{
	void Start()
	{
		m_TextName = transform.Find("text_header").GetComponent<TypogenicText>();
		m_TextDetailHeader = transform.Find("text_detail_header").GetComponent<TypogenicText>();
		m_TextDetailValue = transform.Find("text_detail_value").GetComponent<TypogenicText>();
		m_TextPrice = transform.Find("text_sell_price").GetComponent<TypogenicText>();
		m_MoneyIcon = transform.Find("icon_coin").gameObject;
		m_btSell = transform.Find("bt_sell").GetComponent<HudInput>();
		m_spr    = transform.Find("img_pic").GetComponent<SpriteRenderer>();
		m_starShow		= transform.Find ("img_pic/star").GetComponent<StarShow> ();
		m_TextELV		= transform.Find ("img_pic/textELV").GetComponent<TypogenicText> ();
		// The sprite set in the scene is kept so an empty selection can restore it.
		sprEmpty = m_spr.sprite;
		
		UpdateInfo();	
	}
	
	public void SetItem(ItemSlot itmSet)
	{
		itmSelected = itmSet;
	}
	
    void Update() 
	{
		// This is a reference comparison, so a different object for the same item still triggers a
		// redraw.
		if(!object.ReferenceEquals(itmSelected , itmOld) )
		{
			itmOld = itmSelected;
			UpdateInfo();
        }
		
		// While a dialog is up or the service is loading, a sell press is discarded.
		if(GameUtil.gd!=null || CallService.Use(this).IsLoading())
		{
			m_btSell.ClearBtn();
			return;
		}
		
		if(m_btSell.Up)
		{
			GameDialog gmd = GameUtil.ShowSellDialog();
			DialogSell ds = gmd.GetComponent<DialogSell>();
			ds.InitItem(itmSelected);
			ds.SetSellCallback(RefreshSell);
		}
		
		m_btSell.ClearBtn();
	}

	private void RefreshSell()
	{
		// A null result means the item is no longer in the inventory, so the panel is cleared and
		// the callback is asked to drop the selection; otherwise the caller only refreshes.
		itmSelected = GamePlay.data.Player.GetItemSlotFromInvId(itmSelected.InvId);

		if (itmSelected == null)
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
		if(itmSelected!=null)
		{
			m_spr.gameObject.SetActive(true);
			m_spr.sprite = itmSelected.GetItemSprite();
			m_TextName.Text = itmSelected.Title.ToUpper();
			// Equipment shows attribute names plus its special effect name, with the values in the
			// second text; other types show only their description.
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
			
			// The enhancement level shows as "+N", for example ELV 3 gives "+3"; 0 or less shows
			// nothing.
			if(itmSelected.ELV>0)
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
			m_TextName.Text =string.Empty;
			m_TextDetailHeader.Text = string.Empty;
			m_TextDetailValue.Text = string.Empty;
			m_btSell.Hide();
			m_MoneyIcon.SetActive(false);
			m_TextPrice.gameObject.SetActive(false);
		}
	}
}
