/*
 * Shows the name, picture, stats or description, stars and sell price of the selected item. The
 * selection lives in the static itmSelected, so any code can change it, and the crafting dialog
 * does so directly. Update compares it with itmOld each frame and redraws only when it changes.
 * Start caches the child objects and draws once, and a null selection clears the panel.
 */
using UnityEngine;

public class InventoryCraftDetail : MonoBehaviour {

	/// <summary>
	/// Static, so every instance of this panel shows the same selection.
	/// </summary>
	internal static GameItemData itmSelected;
	private GameItemData itmOld;
	private TypogenicText m_TextName;
	private TypogenicText m_TextDetailHeader;
	private TypogenicText m_TextDetailValue;
	private TypogenicText m_TextPrice;
	private SpriteRenderer m_spr;
	private Sprite sprEmpty;
	private GameObject m_MoneyIcon;
	private HudInput m_btSell;
	private HudInput m_btSetToBelt;
	private HudInput m_Lock;
	private StarShow m_starShow;

	internal System.Action mCBRefreshItem;
	// Use this for initialization
	
	void Start () {
		m_TextName 			= transform.Find("text_header").GetComponent<TypogenicText>();
		
		m_TextDetailHeader 	= transform.Find("text_detail_header").GetComponent<TypogenicText>();
		m_TextDetailValue 	= transform.Find("text_detail_value").GetComponent<TypogenicText>();
		m_TextPrice 		= transform.Find("text_sell_price").GetComponent<TypogenicText>();
		
		m_MoneyIcon 		= transform.Find("icon_coin").gameObject;
		m_Lock				= transform.Find("lock").GetComponent<HudInput>();
		
		m_btSell	 		= transform.Find("bt_sell").GetComponent<HudInput>();
		m_btSetToBelt		= transform.Find("bt_set").GetComponent<HudInput>();

		m_spr 				= transform.Find("img_pic").GetComponent<SpriteRenderer>();
		m_starShow			= transform.Find("img_pic/star").GetComponent<StarShow>();

		// The picture's initial sprite is kept so the panel can be blanked again when nothing is
		// selected.
		sprEmpty			= m_spr.sprite;
		UpdateInfo();
	}
	
	public void SetItem(GameItemData itmSet){
		itmSelected = itmSet;
	}
	
	// Update is called once per frame
	void Update () {
		if(itmSelected != itmOld){
			itmOld = itmSelected;
			UpdateInfo();
		}
	}
	
	/// <summary>
	/// Resetting itmOld as well keeps Update from redrawing a second time after this explicit
	/// redraw.
	/// </summary>
	public void ClearShowDetail(){
		itmSelected = null;
		itmOld = null;
		UpdateInfo();
	}
	
	void UpdateInfo () {
		if(itmSelected != null){
			m_spr.gameObject.SetActive(true);
			m_spr.sprite = itmSelected.GetItemSprite();

			m_TextName.Text = itmSelected.Title.ToUpper();
			// Titles longer than 18 characters use a smaller size: a 20-character name gets 3.2,
			// and a 10-character name gets 4.
			if(m_TextName.Text.Length >18)
				m_TextName.Size = 3.2f;
			else
				m_TextName.Size = 4;
			// Only the exact type "Equipment" shows the attribute header and value pair; every
			// other type shows its description in the header text.
			if(itmSelected.Type.Equals("Equipment")){
				m_TextDetailHeader.Text = itmSelected.GetAttributeHeader();
				m_TextDetailValue.Text = itmSelected.GetAttributeValue();
			}else{
				m_TextDetailHeader.Text = itmSelected.Desc;
				m_TextDetailValue.Text = string.Empty;
			}
			// The sell price is cast to int, so any fraction is dropped before it is formatted
			// with commas.
			m_TextPrice.Text = GameUtil.COMMA_NUM((int)itmSelected.SellPrice);
			m_MoneyIcon.SetActive(true);
			m_TextPrice.gameObject.SetActive(true);
            m_starShow.ShowStar(itmSelected.Star());
        }else{
			// The null branch hides the sell and belt buttons, price and lock; the other branch
			// shows the price again, while the buttons and lock, which this panel wires to nothing,
			// stay hidden.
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
