/*
 * Displays one selected game item: its sprite, upper-case title, attribute or description text,
 * sell price and star rating. The selection lives in the static itmSelected, so other classes (the
 * craft dialog) can set it directly. Update compares it with itmOld every frame and redraws when
 * it changes. ClearShowDetail resets both fields and blanks the panel.
 */
using UnityEngine;

using LitJson;

public partial class InventoryCraftDetail : MonoBehaviour
{
	/// <summary>
	/// Static, so all instances show the same selection.
	/// </summary>
	public static GameItemData itmSelected;

	GameItemData itmOld;

	void Start ()
	{
		m_TextName = transform.Find ("text_header").GetComponent<TypogenicText>();
		
		m_TextDetailHeader = transform.Find ("text_detail_header").GetComponent<TypogenicText>();
		
		m_TextDetailValue = transform.Find ("text_detail_value").GetComponent<TypogenicText>();
		
		m_TextPrice = transform.Find ("text_sell_price").GetComponent<TypogenicText>();
		
		m_MoneyIcon = transform.Find("icon_coin").gameObject;
		
		m_Lock = transform.Find("lock").GetComponent<HudInput>();

		m_btSell = transform.Find("bt_sell").GetComponent<HudInput>();
		
		m_btSetToBelt = transform.Find("bt_set").GetComponent<HudInput>();
		
		m_spr = transform.Find("img_pic").GetComponent<SpriteRenderer>();

		m_starShow = transform.Find("img_pic/star").GetComponent<StarShow>();

		// The sprite set in the scene is kept so it can be restored when nothing is selected.
		sprEmpty = m_spr.sprite;
		
		UpdateInfo();

	}

	public void SetItem(GameItemData itmSet)
	{
		itmSelected = itmSet;

	}

	void Update()
	{
		if(itmSelected != itmOld)
		{
			itmOld = itmSelected;

			UpdateInfo();
		}
	}

	public void ClearShowDetail()
	{
		itmSelected = null;
		// Both fields end up null, so Update sees no change; the explicit UpdateInfo call draws
		// the empty panel.
		itmOld = null;

		UpdateInfo();
	}

	void UpdateInfo()
	{
		if(itmSelected != null)
		{
			m_spr.gameObject.SetActive(true);
			
			m_spr.sprite = itmSelected.GetItemSprite();
			
			m_TextName.Text = itmSelected.Title.ToUpper();

			// Long titles shrink: a 19-character title gets size 3.2, and an 18-character title
			// keeps size 4.
			if(m_TextName.Text.Length > 18)
			{
				m_TextName.Size = 3.2f;
			}else{
				m_TextName.Size = 4f;
			}
			
			// Only a Type exactly equal to "Equipment" shows attributes; any other type shows its
			// description.
			if(itmSelected.Type.Equals("Equipment"))
			{
				m_TextDetailHeader.Text = itmSelected.GetAttributeHeader();
				
				m_TextDetailValue.Text = itmSelected.GetAttributeValue();
				
			}else{
				m_TextDetailHeader.Text = itmSelected.Desc;
				
				m_TextDetailValue.Text = string.Empty;
			}

			// SellPrice is cast to int, so any fraction is dropped before comma formatting.
			m_TextPrice.Text = GameUtil.COMMA_NUM((int)itmSelected.SellPrice);

			m_MoneyIcon.SetActive(true);

			m_TextPrice.gameObject.SetActive(true);

			m_starShow.ShowStar(itmSelected.Star());
		}else{
			// The lock, sell and set-to-belt controls are only hidden here; the filled branch
			// leaves them as they are.
			m_Lock.gameObject.SetActive(false);
			
			m_spr.gameObject.SetActive(false);
			
			m_spr.sprite = sprEmpty;
			
			m_TextName.Text = string.Empty;
			
			
			m_TextDetailHeader.Text = string.Empty;
			
			m_TextDetailValue.Text = string.Empty;
			
			
			m_btSell.Hide();
			
			m_btSetToBelt.Hide();
			
			
			m_MoneyIcon.SetActive(false);
				
			m_TextPrice.gameObject.SetActive(false);

		}
	}
}
