/*
 * Shows a guild item slot as a list cell: icon sprite, count, stars and highlight objects, with a
 * tint that reflects the equipped, disabled, selected and set flags. Init may run before Start, so
 * when mText is still null it finds the child components itself, then calls UpdateIconColorStatus
 * to choose the tint. Update turns the highlight on or off every frame from m_bSelected, but only
 * while a slot is bound.
 */
using UnityEngine;

public partial class GuildItemIcon : GameListItem {
	public GuildItemIcon() : base()
	{
		// Gray is the default selection tint; SetSelectedColor can replace it.
		selectedColor = Color.gray;
	}
	public GuildItemSlot Item { 
		get { return m_ItemSlot; }
	}
	public HudInput Btn { 
		// Looks up the child button again on every access rather than caching it.
		get { return transform.Find ("Icon").GetComponent<HudInput> (); }
	}
	private void Start () {
		
		m_splUse = transform.Find ("Icon").GetComponent<SpriteRenderer> ();
		mText = transform.Find ("text").GetComponent<TypogenicText> ();
		mTextELV = transform.Find ("textELV").GetComponent<TypogenicText> ();
		mTextSelected = transform.Find ("textSelected").GetComponent<TypogenicText> ();
		m_Hilight = transform.Find ("hilight").gameObject;
		m_MultiHiLight = transform.Find ("multiHilight").gameObject;
		// The scale and position are kept as they were at start; ToUpper offsets from this stored
		// position.
		m_vOriginalScale = transform.localScale;
		m_vOriginPos = transform.position;
		m_Hilight.SetActive (false);
		m_MultiHiLight.SetActive (false);
	}
	internal float Bottom() {
		// Finds the renderer again so this also works before Start. Returns the height of the
		// sprite's bounds in world units.
		m_splUse = transform.Find ("Icon").GetComponent<SpriteRenderer> ();
		return m_splUse.bounds.size.y;
	}
	private void Update () {
		if (m_ItemSlot != null) {
			if (m_bSelected) {
				if(m_Hilight != null)
					m_Hilight.SetActive(true);
			} else {
				if(m_Hilight != null)
					m_Hilight.SetActive(false);
			}
		}
	}

	internal void SetSelectedColor(Color cluse) {
		selectedColor = cluse;
	}
	internal void Scale(float fScale) {
	}
	internal void ToUpper(bool bTrue) {
		// Passing true moves the icon 0.5 toward negative z from its stored position. Passing
		// false puts it back exactly.
		Vector3 vNewPos = m_vOriginPos;
		if (bTrue) {
			vNewPos.z = vNewPos.z - 0.5f;
		}
		transform.position = vNewPos;
	}
	public void ChangeLayers(int nLayer)
	{
		ChangeLayersRecursively(transform, nLayer);
	}
	
	/// <summary>
	/// Sets the layer depth-first on this object and every descendant.
	/// </summary>
	public void ChangeLayersRecursively(Transform trans, int nLayer)
	{
		trans.gameObject.layer = nLayer;
		foreach (Transform child in trans)
		{
			ChangeLayersRecursively(child, nLayer);
		}
	}

	internal void SetMultiSelect(bool bSel) {
		if (mTextSelected == null) {
			mTextSelected = transform.Find ("textSelected").GetComponent<TypogenicText> ();
		}
		if (bSel) {
			mTextSelected.Text = GameUtil.TEXT ("icon_item_selected").ToUpper();
		} else {
			mTextSelected.Text = "";
		}
	}
	internal void Init(GuildItemSlot itm) {
		name = "item_"+ ItemId;
		m_ItemSlot = itm;
		if (mText == null) {
			// m_star is looked up only here, so it stays unset if Start has already filled mText.
			m_star = GetComponentInChildren<StarShow>();
			m_splUse = transform.Find ("Icon").GetComponent<SpriteRenderer> ();
			mText = transform.Find ("text").GetComponent<TypogenicText>();
			mTextELV = transform.Find ("textELV").GetComponent<TypogenicText>();
			mTextSelected = transform.Find ("textSelected").GetComponent<TypogenicText>();
		}
		if (m_star != null) {
			m_star.ShowStar (m_ItemSlot.Star ());
		}
		// Shows the count, for example "X 3".
		mText.Text = "X " + m_ItemSlot.Count;
		m_Hilight = transform.Find ("hilight").gameObject;
		m_bEquiped = false;
		UpdateIconColorStatus ();
	}
	/// <summary>
	/// Tints by priority: equipped is 0.7 gray, then disabled is 0.5 gray, then selected uses
	/// selectedColor, then set is yellow, and anything else is white. The stars take the same
	/// color.
	/// </summary>
	internal void UpdateIconColorStatus() {
		m_splUse.sprite = m_ItemSlot.GetItemSprite ();
		if (m_ItemSlot != null) {
			if (m_bEquiped) {
				m_splUse.color = new Color (0.7f, 0.7f, 0.7f);
				m_star.SetColor(m_splUse.color);
			} else if (m_bDisable) {
				m_splUse.color = new Color (0.5f, 0.5f, 0.5f);
				m_star.SetColor(m_splUse.color);
			} else if (m_bSelected) {
				m_splUse.color = selectedColor;
				m_star.SetColor(m_splUse.color);
			} else if (m_bSet) {
				m_splUse.color = Color.yellow;
				m_star.SetColor(m_splUse.color);
			} else {
				m_splUse.color = Color.white;
				m_star.SetColor(m_splUse.color);
			}
		}
	}
	internal void SetToBlankSprite() {
			m_splUse = transform.Find ("Icon").GetComponent<SpriteRenderer> ();
			m_splUse.sprite = null;
	}
}
