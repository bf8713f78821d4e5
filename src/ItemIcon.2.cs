/*
 * One inventory grid cell. Init binds an ItemSlot and fills the enhance level, stars, count and
 * equipped label; UpdateIconColorStatus picks the tint from the flags the owning list sets. Update
 * shows the highlight object while the cell is selected. Init looks up the child components itself
 * when they are still null, so binding works even before Start has run.
 */
using UnityEngine;

public partial class ItemIcon : GameListItem {
	/// <summary>
	/// The selected tint defaults to gray; the list can change it with SetSelectedColor.
	/// </summary>
	public ItemIcon() {
		selectedColor = Color.gray;
	}

	public ItemSlot Item {
		get {
			return m_ItemSlot;
		}
	}

	/// <summary>
	/// Looks up the button again on every access.
	/// </summary>
	public HudInput Btn {
		get {
			return transform.Find("Icon").GetComponent<HudInput>();
		}
	}

	void Start() {
		m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
		mText = transform.Find("text").GetComponent<TypogenicText>();
		mTextE = transform.Find("textE").GetComponent<TypogenicText>();
		mTextELV = transform.Find("textELV").GetComponent<TypogenicText>();
		mTextSelected = transform.Find("textSelected").GetComponent<TypogenicText>();
		m_star = GetComponentInChildren<StarShow>();
		m_Hilight = transform.Find("hilight").gameObject;
		m_MultiHiLight = transform.Find("multiHilight").gameObject;
		m_vOriginalScale = transform.localScale;
		m_vOriginPos = transform.position;

		m_Hilight.SetActive(false);
		m_MultiHiLight.SetActive(false);
	}

	/// <summary>
	/// Returns the height of the icon sprite's world bounds.
	/// </summary>
	internal float Bottom() {
		m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}

	void Update() {
		if (m_ItemSlot != null) {
			if (m_bSelected) {
				if (m_Hilight != null) {
					m_Hilight.SetActive(true);
				}
			} else {
				if (m_Hilight != null) {
					m_Hilight.SetActive(false);
				}
			}
		}
	}

	internal void SetSelectedColor(Color cluse) {
		selectedColor = cluse;
	}

	internal void Scale(float fScale) {
	}

	/// <summary>
	/// With true, moves the icon 0.5 lower in z from the position recorded in Start; with false,
	/// puts it back at that position.
	/// </summary>
	internal void ToUpper(bool bTrue) {
		Vector3 vPosTemp = m_vOriginPos;
		if (bTrue == true) {
			vPosTemp.z = vPosTemp.z - 0.5f;
		}
		transform.position = vPosTemp;
	}

	public void ChangeLayers(int nLayer)
	{
		ChangeLayersRecursively(transform, nLayer);
	}

	/// <summary>
	/// Sets the layer on this transform and all its descendants, depth first.
	/// </summary>
	public void ChangeLayersRecursively(Transform trans, int nLayer)
	{
		trans.gameObject.layer = nLayer;
		foreach (Transform child in trans)
		{
			ChangeLayersRecursively(child, nLayer);
		}
	}

	/// <summary>
	/// The multi-select marker is a text label; an empty string hides it.
	/// </summary>
	internal void SetMultiSelect(bool bSel) {
		if (mTextSelected == null) {
			mTextSelected = transform.Find("textSelected").GetComponent<TypogenicText>();
		}
		if (bSel)
			mTextSelected.Text = GameUtil.TEXT("icon_item_selected").ToUpper();
		else 
			mTextSelected.Text = string.Empty;
	}

	/// <summary>
	/// Names the GameObject after its list position.
	/// </summary>
	internal void Init(ItemSlot itm) {
		name = "item_" + ItemId;
		m_ItemSlot = itm;

		if (mText == null) {
			m_star = GetComponentInChildren<StarShow>();
			m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
			mText = transform.Find("text").GetComponent<TypogenicText>();
			mTextE = transform.Find("textE").GetComponent<TypogenicText>();
			mTextELV = transform.Find("textELV").GetComponent<TypogenicText>();
			mTextSelected = transform.Find("textSelected").GetComponent<TypogenicText>();
		}
        // An enhance level of 0 hides the label; 3 shows "+3".
        if (m_ItemSlot.ELV == 0)
        {
			mTextELV.Text = string.Empty;
        }
        else
        {
			mTextELV.Text = "+" + m_ItemSlot.ELV;
		}
        if (m_star != null) {
			m_star.ShowStar(m_ItemSlot.Star());
		}
		mText.Text = "X " + m_ItemSlot.Count;

		// Hilight sprite
		m_Hilight = transform.Find("hilight").gameObject;

		//check equiped
		m_bEquiped = false;
		// Any Equiped value above -1, including 0, counts as equipped and shows the label.
		if (m_ItemSlot != null) {
            if (m_ItemSlot.Equiped > -1) {
                mTextE.Text = GameUtil.TEXT("icon_item_equiped").ToUpper();
				
				m_bEquiped = true;
			} else {
				mTextE.Text = string.Empty;
			}
		}
		// The count text is hidden for equipment.
		if (m_ItemSlot.ITEM.IsEquipment()) {
			mText.gameObject.SetActive(false);
		} else {
			mText.gameObject.SetActive(true);
		}
		UpdateIconColorStatus();
	}

	/// <summary>
	/// Tint priority is equipped (0.7 grey), then disabled (0.5 grey), then selected, then m_bSet
	/// (yellow), then white; an icon that is both equipped and selected gets 0.7 grey. The stars
	/// always take the same tint.
	/// </summary>
	internal void UpdateIconColorStatus() {
		m_splUse.sprite = m_ItemSlot.GetItemSprite();
        if (m_ItemSlot != null) {
		if (m_bEquiped) {
				m_splUse.color = new Color(0.7f, 0.7f, 0.7f);
				m_star.SetColor(m_splUse.color);
			} else if (m_bDisable) {
				m_splUse.color = new Color(0.5f, 0.5f, 0.5f);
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

	/// <summary>
	/// Removes the icon sprite, leaving the cell blank.
	/// </summary>
	internal void SetToBlankSprite() {
		m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
		m_splUse.sprite = null;
	}
}
