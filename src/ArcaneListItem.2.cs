/*
 * Draws one arcane card in the list or detail panel and tracks its selection cursor. SetData
 * switches between the empty board and the card frame and sets the picture, tint and usable flag.
 * Update fills in the picture later if the arcane bundle was not loaded yet. Usable cards fade
 * their "off" overlay with one alpha shared by all cards, driven by a single coroutine started by
 * whichever card first finds s_alphaObj empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ArcaneListItem : GameListItem {

	public ArcaneCardData	ArcaneUse{ get { return m_arcaneUse; }}
	internal bool			IsCanUse{ get { return m_bCanUse; }}
	
	// Use this for initialization
	void Start () {
		// Alpha animation On arcane card can use
		if (s_alphaObj == null)
		{
			s_alphaObj = gameObject;
			if (m_cAlphaChange == null)
				m_cAlphaChange = StartCoroutine(ProcessColor());
		}
	}
	
	/// <summary>
	/// Ping-pongs the shared alpha between 0 and 1: once it reaches the target, the target flips to
	/// the other end. It advances once per frame.
	/// </summary>
	IEnumerator ProcessColor()
	{
		while (true) { 
			GameUtil.MoveToLimitForTiny(ref fArcaneAlpha, fArcaneAlphaTarget, 0.0f, 1.0f);
			if (fArcaneAlpha >= 1.0f)
			{
				if (fArcaneAlpha >= fArcaneAlphaTarget)
					fArcaneAlphaTarget = 0.0f;			
			}
			else if (fArcaneAlpha <= fArcaneAlphaTarget) {
				fArcaneAlphaTarget = 1.0f;	
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	static float fArcaneAlphaTarget = 1.0f;
	// Update is called once per frame
	void Update () {
		// Every usable card copies the same shared alpha, so all of them pulse in step.
		if (m_bCanUse)
		{
			Color c = m_sprOff.color;
			c.a = fArcaneAlpha;
			m_sprOff.color = c;
		}
		
		// Retries the picture each frame until the bundle is ready and the sprite is set.
		if (m_arcaneUse != null && null != m_sprCard && null == m_sprCard.sprite && true == ABLoader.IsHaveAsset("arcane"))
		{
			SetArcaneSprite();
		}
	}
	
	public void SetData(ArcaneCardData arcdat, bool bCanUse, bool bUnlock, bool bNoUseColor = false)
	{
		// A null arcane is the empty slot: the frame is hidden and the card counts as not usable.
		if (arcdat == null)
		{
			m_bCanUse  = false;
			m_arcaneUse = arcdat;
			HideFrame();
			return;	
		}
		
		ShowFrame();
		
		m_arcaneUse = arcdat;

		m_sprCard = transform.Find("frame/arcane_pic").GetComponent<SpriteRenderer>();
		if (true == ABLoader.IsHaveAsset("arcane"))
		{
			SetArcaneSprite();
		}
		
		m_bCanUse = bCanUse;
		
		// Board selected:
		if (bUnlock)
		{
			GameUtil.UpdateBtnSelected(gameObject, Color.white, false);
		}
		else {
			// A locked card is tinted as not selected unless bNoUseColor is true, which the detail
			// panel passes.
			if (bNoUseColor) {
				GameUtil.UpdateBtnSelected(gameObject, Color.white, false);
			}
			else {
				GameUtil.UpdateBtnSelected(gameObject, GameUtil.colorNotSelected, false);	
			}
			
		}
		
		Transform tfOff = transform.Find("frame/off");
		m_sprOff = tfOff.GetComponent<SpriteRenderer>();
		if (tfOff != null) {
			if (m_bCanUse) {
				tfOff.gameObject.SetActive(true);	
			}
			else {
				tfOff.gameObject.SetActive(true);
			}
		}

		Transform tfCursor = transform.Find("frame/arcane_card_cursor");
		if (tfCursor != null) {
			// Keeps the cursor in step with a selection made before this data was set.
			tfCursor.gameObject.SetActive(m_bSelect);
		}
	}
	
	public void ShowFrame()
	{
		transform.Find("frame").gameObject.SetActive(true);
		transform.Find("frame_dis").gameObject.SetActive(false);
	}
	public void HideFrame()
	{
		transform.Find("frame").gameObject.SetActive(false);
		transform.Find("frame_dis").gameObject.SetActive(true);
	}
	
	public void Select()
	{
		m_bSelect = true;
			
		// The cursor is shown in whichever frame is active; UnSelect hides both.
		if (transform.Find("frame_dis").gameObject.activeSelf)
		{
			Transform tfCursor = transform.Find("frame_dis/arcane_card_cursor");
			if (tfCursor != null) {
				tfCursor.gameObject.SetActive(m_bSelect);
			}
		}
		else {
			Transform tfCursor = transform.Find("frame/arcane_card_cursor");
			if (tfCursor != null) {
				tfCursor.gameObject.SetActive(m_bSelect);
			}
		}
	}
	
	public void UnSelect()
	{
		m_bSelect = false;
		Transform tfCursor = transform.Find("frame/arcane_card_cursor");
		if (tfCursor != null) {
			tfCursor.gameObject.SetActive(m_bSelect);
		}
		tfCursor = transform.Find("frame_dis/arcane_card_cursor");
		if (tfCursor != null) {
			tfCursor.gameObject.SetActive(m_bSelect);
		}
	}
	
	void OnDisable()
	{
		// Stopping the pulse frees s_alphaObj, so the next card enabled starts it again.
		if (null != m_cAlphaChange)
		{
			StopCoroutine(m_cAlphaChange);
			m_cAlphaChange = null;
			s_alphaObj = null;
		}
	}
	
	void OnEnable(){
		if (s_alphaObj == null)
		{
			s_alphaObj = gameObject;
			if (m_cAlphaChange == null)
				m_cAlphaChange = StartCoroutine(ProcessColor());
		}
	}
	
	private void SetArcaneSprite()
	{
		m_sprCard.sprite = m_arcaneUse.SpriteUse();
	}
	
	void OnDestroy()
	{
		
	}
}
