/*
 * Shows one guild item slot as a list entry: an icon sprite, a count label, stars and highlight
 * objects, all found by child name. Init binds a GuildItemSlot, fetching the child components
 * itself when Start has not run yet. It then writes the count text and calls UpdateIconColorStatus
 * to set the sprite and tint. The boolean flags are set from outside. Update mirrors m_bSelected
 * onto the highlight every frame, but the tint changes only when UpdateIconColorStatus is called
 * again. ToUpper shifts the entry in z relative to the position recorded in Start.
 */
using UnityEngine;
using LitJson;

public class GuildItemIcon : GameListItem
{
	SpriteRenderer m_splUse;
	/// <summary>
	/// These flags are read by UpdateIconColorStatus in priority order: equipped, disabled,
	/// selected, set, then plain white.
	/// </summary>
	internal bool m_bSelected = false;
	internal bool m_bDisable = false;
	internal bool m_bSet = false;
	internal bool m_bEquiped = false;
	internal bool m_bSetToBelt = false;

	GuildItemSlot m_ItemSlot;

	/// <summary>
	/// Captured from localScale in Start.
	/// </summary>
	public Vector3 m_vOriginalScale;
	private Vector3 m_vOriginPos;
	/// <summary>
	/// Tint for the selected state; it stays gray until SetSelectedColor replaces it.
	/// </summary>
	private Color selectedColor = Color.gray;

	GameObject m_Hilight;
	GameObject m_MultiHiLight;

	TypogenicText mText;
	TypogenicText mTextELV;
	TypogenicText mTextSelected;
	private StarShow m_star;

	public GuildItemSlot Item
	{
		get { return m_ItemSlot; }
	}
	
	public HudInput Btn
	{
		// The Icon child is looked up on every access; nothing is cached.
		get { return transform.Find("Icon").GetComponent<HudInput>(); }
	}

	void Start ()
	{
		m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();

		mText = transform.Find("text").GetComponent<TypogenicText>();
		mTextELV = transform.Find("textELV").GetComponent<TypogenicText>();
		mTextSelected = transform.Find("textSelected").GetComponent<TypogenicText>();

		m_Hilight = transform.Find("hilight").gameObject;
		m_MultiHiLight = transform.Find("multiHilight").gameObject;
		m_vOriginalScale = transform.localScale;
		m_vOriginPos = transform.position;
		
		m_Hilight.SetActive(false);
		m_MultiHiLight.SetActive(false);
	}
	
	internal float Bottom()
	{
		// The renderer is fetched again here so this works before Start. The result is the height
		// of the sprite's world bounds, not a position.
		m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}
	
	void Update()
	{
		// The highlight is toggled only once a slot is bound. m_Hilight may still be null because
		// it is assigned only in Start or Init.
		if (null != m_ItemSlot) {
			if (m_bSelected) {
				if (null != m_Hilight)
					m_Hilight.SetActive(true);
			} else {
				if (null != m_Hilight)
					m_Hilight.SetActive (false);
			}
		}
	}
	
	internal void SetSelectedColor(Color cluse){
		selectedColor = cluse;
	}

	internal void Scale(float fScale)
	{
	}
	
	internal void ToUpper(bool bTrue)
	{
		// Always starts from the stored origin, so repeated true calls do not stack, and false
		// restores the origin. For example, origin z 2 becomes 1.5 when raised. Before Start runs,
		// the origin is the zero vector.
		Vector3 v = m_vOriginPos;
		if (bTrue)
			v.z -= 0.5f;

		transform.position = v;
	}
	
	public void ChangeLayers(int nLayer)
	{
		ChangeLayersRecursively(transform, nLayer);
	}
	
	/// <summary>
	/// Sets the layer on this object and on every descendant, depth first.
	/// </summary>
	public void ChangeLayersRecursively(Transform trans, int nLayer)
	{
		trans.gameObject.layer = nLayer;
		foreach (Transform child in trans)
			ChangeLayersRecursively(child, nLayer);
	}	
	
	internal void SetMultiSelect(bool bSel){
		// Looked up lazily because this can be called before Start.
		if (null == mTextSelected) {
			mTextSelected = transform.Find("textSelected").GetComponent<TypogenicText>();
		}

		if(bSel){
			mTextSelected.Text = GameUtil.TEXT("icon_item_selected").ToUpper();
		}
		else{
			mTextSelected.Text = string.Empty;
		}

	}

	internal void Init(GuildItemSlot itm)
	{
		// The name comes from the ItemId kept by GameListItem, not from the slot.
		name = "item_" + ItemId;
		
		m_ItemSlot = itm;
		
		// A null mText means Start has not run, so the components are fetched here. m_star is
		// fetched only on this path.
		if (null == mText)
		{
			m_star = GetComponentInChildren<StarShow>();
			m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
			mText = transform.Find("text").GetComponent<TypogenicText>();
			mTextELV = transform.Find("textELV").GetComponent<TypogenicText>();
			mTextSelected = transform.Find("textSelected").GetComponent<TypogenicText>();
		}
		
		if(null != m_star)
			m_star.ShowStar(m_ItemSlot.Star());
		
		mText.Text = "X " + m_ItemSlot.Count;				//"X"

		m_Hilight = transform.Find("hilight").gameObject;
		
		// Init clears only the equipped flag; disabled, selected and set keep their values.
		m_bEquiped = false;

		UpdateIconColorStatus();
	}

	internal void UpdateIconColorStatus()
	{
		// The slot's sprite is applied first, then the first matching flag picks the tint. For
		// example, equipped and selected together give 0.7 gray, not selectedColor. The stars get
		// the same color.
		m_splUse.sprite = m_ItemSlot.GetItemSprite();
		if (null != m_ItemSlot) {
			if (m_bEquiped) {
				m_splUse.color = new Color (.7f, .7f, .7f);
				m_star.SetColor(m_splUse.color);
			} 
			else if (m_bDisable) {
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

	internal void SetToBlankSprite()
	{
		// Fetches the renderer again so blanking works even before Start.
		m_splUse = transform.Find("Icon").GetComponent<SpriteRenderer>();
		m_splUse.sprite = null;
	}
}
