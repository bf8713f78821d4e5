/*
 * List entry icon bound to one ItemSlot, showing its sprite, count, enhance level, stars, and the
 * equipped and multi-select labels, and tinting the sprite by state. The owning list sets
 * m_bSelected, m_bDisable, m_bEquiped and m_bSet and then calls UpdateIconColorStatus, while
 * Update shows or hides the highlight object every frame from m_bSelected. Child objects are found
 * by name, again inside Init and SetMultiSelect, so those calls work before Start has run.
 */
using UnityEngine;

public class ItemIcon : GameListItem {
	SpriteRenderer m_splUse;
	internal bool m_bSelected;
	internal bool m_bDisable;
	internal bool m_bSet;
	internal bool m_bEquiped;
	internal bool m_bSetToBelt;

	/// <summary>
	/// Tint used for a selected icon; the list sets it to white.
	/// </summary>
	Color selectedColor = Color.gray;
	private ItemSlot m_ItemSlot;
	public Vector3 m_vOriginalScale;
	/// <summary>
	/// World position saved in Start; ToUpper offsets from it.
	/// </summary>
	Vector3 m_vOriginPos;

	GameObject m_Hilight;
	GameObject m_MultiHiLight;
	TypogenicText mText;
	TypogenicText mTextE;
	TypogenicText mTextELV;
	TypogenicText mTextSelected;

	StarShow m_star;

	public ItemSlot Item {
		get {
			return m_ItemSlot;
		}
	}

	#region Properties

	public HudInput Btn {
		get {
			return transform.Find("Icon").GetComponent<HudInput>();
		}
	}


	#endregion

	// Use this for initialization
	void Start () {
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
	/// Height of the icon sprite's world bounds; the renderer is fetched again in case Start has
	/// not run.
	/// </summary>
	internal float Bottom() {
		m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}
	
	// Update is called once per frame
	void Update () {
		// The highlight is driven only once an item is bound.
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
		this.selectedColor = cluse;
	}

	internal void Scale(float fScale) {
	}

	/// <summary>
	/// True shifts z by -0.5 from the saved position; false restores it.
	/// </summary>
	internal void ToUpper(bool bTrue) {
		Vector3 vecNewPos = m_vOriginPos;
		if (bTrue) {
			vecNewPos.z -= 0.5f;
		}
		transform.position = vecNewPos;
	}

	public void ChangeLayers(int nLayer) {
		ChangeLayersRecursively(transform, nLayer);
	}

	/// <summary>
	/// Sets the layer on this object and every descendant.
	/// </summary>
	public void ChangeLayersRecursively(Transform trans, int nLayer){
		trans.gameObject.layer = nLayer;
		foreach (Transform child  in trans) {            
			ChangeLayersRecursively (child, nLayer);
		}
	}

	/// <summary>
	/// Shows the localized selected label in upper case, or empty text when deselected.
	/// </summary>
	internal void SetMultiSelect(bool bSel) {
		if (mTextSelected == null) {
			mTextSelected = transform.Find("textSelected").GetComponent<TypogenicText>();
		}
		if (bSel) {
			mTextSelected.Text = GameUtil.TEXT("icon_item_selected").ToUpper();
		} else {
			mTextSelected.Text = string.Empty;
		}
	}

	/// <summary>
	/// Binds a slot and refreshes every label; the object is renamed "item_" plus its ItemId.
	/// </summary>
	internal void Init(ItemSlot itm) {
		name = "item_" + ItemId;
		this.m_ItemSlot = itm;

		if (mText == null) {
			m_star = GetComponentInChildren<StarShow>();

			m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
			mText = transform.Find("text").GetComponent<TypogenicText>();
			mTextE = transform.Find("textE").GetComponent<TypogenicText>();
			mTextELV = transform.Find("textELV").GetComponent<TypogenicText>();
			mTextSelected = transform.Find("textSelected").GetComponent<TypogenicText>();
		}
		// Enhance level 0 hides the text; for example ELV 3 shows "+3".
		if (m_ItemSlot.ELV == 0) {
			mTextELV.Text = string.Empty;
		} else {
			mTextELV.Text = "+" + m_ItemSlot.ELV;
		}

		if (m_star != null) {
			m_star.ShowStar(m_ItemSlot.Star());
		}

		mText.Text = "X " + m_ItemSlot.Count; 
		m_Hilight = transform.Find("hilight").gameObject;

		// hide text for some item type
		m_bEquiped = false;
		if (m_ItemSlot != null) {
			// Any Equiped of 0 or more counts as equipped here and shows the equipped label.
			if (m_ItemSlot.Equiped > -1) {
				mTextE.Text = GameUtil.TEXT("icon_item_equiped").ToUpper();
				m_bEquiped = true;
			} else {
				mTextE.Text = string.Empty;
			}
		}
		// Equipment hides the "X count" text; other types show it, for example "X 5".
		if (m_ItemSlot.ITEM.IsEquipment()) {
			mText.gameObject.SetActive(false);
		} else {
			mText.gameObject.SetActive(true);
		}

		UpdateIconColorStatus();
	}

	/// <summary>
	/// Checks flags in priority order: equipped 0.7 grey, disabled 0.5 grey, selected uses
	/// selectedColor, set yellow, otherwise white. For example an equipped and selected icon stays
	/// 0.7 grey. The stars get the same tint.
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
	/// Clears the icon sprite, fetching the renderer first so this works before Start.
	/// </summary>
	internal void SetToBlankSprite() {
		m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
		m_splUse.sprite = null;
	}

}
