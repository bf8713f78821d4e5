/*
 * Draws one arcane card in a grid or a panel: SetData picks which frame shows, plus the card
 * sprite, the tint and the cursor, while Select and UnSelect move the cursor. All instances share
 * one blinking alpha. A single coroutine on the instance held in s_alphaObj moves it between 0 and
 * 1, and Update applies it to the off sprite of usable cards. The card sprite is filled lazily
 * once the arcane bundle is loaded.
 */
using UnityEngine;
using System.Collections;

public class ArcaneListItem : GameListItem {
	ArcaneCardData	m_arcaneUse;
	SpriteRenderer	m_sprCard;
	SpriteRenderer	m_sprOff;
	
	bool			m_bCanUse;
	bool			m_bSelect;
	
	/// <summary>
	/// Static, so every card blinks in step.
	/// </summary>
	static float	fArcaneAlpha;
	static float	fArcaneAlphaTarget = 1f;
	Coroutine		m_cAlphaChange;
	
	/// <summary>
	/// Instance that owns the blink coroutine, so only one such coroutine runs at a time.
	/// </summary>
	static GameObject		s_alphaObj;

	public ArcaneCardData	ArcaneUse {
		get {
			return m_arcaneUse;
		}
	}
	
	internal bool	IsCanUse {
		get {
			return m_bCanUse;
		}
	}
	
	void Start () {
		if( s_alphaObj == null ) {
			s_alphaObj = gameObject;
			if( m_cAlphaChange == null ) {
				m_cAlphaChange = StartCoroutine(ProcessColor());
			}
		}
	}
	
	IEnumerator ProcessColor() {
		while( true ) {
			// Steps the alpha toward the target within 0 to 1; the target flips to 0 on reaching 1
			// and back to 1 on reaching 0, giving a ping-pong.
			GameUtil.MoveToLimitForTiny(ref fArcaneAlpha, fArcaneAlphaTarget, 0f, 1f );
			if( fArcaneAlpha >= 1f ) {
				// go down
				if( fArcaneAlpha >= fArcaneAlphaTarget ) {
					fArcaneAlphaTarget = 0f;
				}
			} else if( fArcaneAlpha <= fArcaneAlphaTarget ) {
				fArcaneAlphaTarget = 1f;
			}
			
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	void Update () {
		if( m_bCanUse ) {
			Color col = m_sprOff.color;
			col.a = fArcaneAlpha;
			m_sprOff.color = col;
		}
		
		// Sets the sprite later if the bundle was not ready when SetData ran.
		if( m_arcaneUse != null && m_sprCard != null && m_sprCard.sprite == null ) {
			if( ABLoader.IsHaveAsset("arcane") ) {
				SetArcaneSprite();
			}
		}
	}
	
	/// <summary>
	/// A null arcdat shows the disabled frame and returns; otherwise the card is tinted white when
	/// unlocked or when bNoUseColor is set, and colorNotSelected when locked.
	/// </summary>
	public void		SetData(ArcaneCardData arcdat, bool bCanUse, bool bUnlock = true, bool bNoUseColor = false ) {
		if( arcdat == null ) {
			m_bCanUse = false;
			m_arcaneUse = arcdat;
			HideFrame();
			return;
		} else {
			ShowFrame();
		}
		
		m_arcaneUse = arcdat;
		
		m_sprCard = transform.Find("frame/arcane_pic").GetComponent<SpriteRenderer>();
		if( ABLoader.IsHaveAsset("arcane") ) {
			SetArcaneSprite();
		}
		
		m_bCanUse = bCanUse;

		if( bUnlock ) {
			GameUtil.UpdateBtnSelected(gameObject, Color.white, false);
		} else {
			if( bNoUseColor ) {
				GameUtil.UpdateBtnSelected(gameObject, Color.white, false);
			} else {
				GameUtil.UpdateBtnSelected(gameObject, GameUtil.colorNotSelected, false);
			}
		}
		
		Transform	tfOff = transform.Find("frame/off");
		m_sprOff = tfOff.GetComponent<SpriteRenderer>();
		if( tfOff != null ) {
			if( m_bCanUse ) {
				tfOff.gameObject.SetActive(true);
			} else {
				tfOff.gameObject.SetActive(true);
			}
		}
		
		Transform tfCursor = transform.Find("frame/arcane_card_cursor");
		if( tfCursor != null ) {
			tfCursor.gameObject.SetActive(m_bSelect);
		}
	}
	
	public void	ShowFrame() {
		transform.Find("frame").gameObject.SetActive(true);
		transform.Find("frame_dis").gameObject.SetActive(false);
	}
	
	public void HideFrame() {
		transform.Find("frame").gameObject.SetActive(false);
		transform.Find("frame_dis").gameObject.SetActive(true);
	}
	
	public void Select() {
		m_bSelect = true;
		
		// The cursor is toggled under whichever frame is active.
		if( transform.Find("frame_dis").gameObject.activeSelf ) {
			Transform	tfCursor = transform.Find("frame_dis/arcane_card_cursor");
			if( tfCursor != null ) {
				tfCursor.gameObject.SetActive(m_bSelect);
			}
		} else {
			Transform	tfCursor = transform.Find("frame/arcane_card_cursor");
			if( tfCursor != null ) {
				tfCursor.gameObject.SetActive(m_bSelect);
			}
		}
			
	}
	
	public void UnSelect() {
		m_bSelect = false;
		
		Transform	tfCursor = transform.Find("frame/arcane_card_cursor");
		if( tfCursor != null ) {
			tfCursor.gameObject.SetActive(m_bSelect);
		}
		
		tfCursor = transform.Find("frame_dis/arcane_card_cursor");
		if( tfCursor != null ) {
			tfCursor.gameObject.SetActive(m_bSelect);
		}
	}
	
	/// <summary>
	/// Only the owner frees s_alphaObj, letting another card claim it in OnEnable.
	/// </summary>
	void	OnDisable() {
		if( m_cAlphaChange != null ) {
			StopCoroutine(m_cAlphaChange);
			m_cAlphaChange = null;
			s_alphaObj = null;
		}
	}
	
	void	OnEnable() {
		if( s_alphaObj == null ) {
			s_alphaObj = gameObject;
			if( m_cAlphaChange == null ) {
				m_cAlphaChange = StartCoroutine(ProcessColor());
			}
		}
	}
	
	void SetArcaneSprite() {
		m_sprCard.sprite = m_arcaneUse.SpriteUse();
	}
	void OnDestroy() {
		
	}
}
