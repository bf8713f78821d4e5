/*
 * A list item that shows one character: portrait, element, role, level bar, HP, stars, limit
 * badge, and friend and new tags. SetData names the item from ItemId, finds the child objects on
 * its first call, and fills or blanks every display. Update does nothing until a slot is set. When
 * a mouse release passes OnMouseUpAsButton's checks, the item sends a story message, plays a
 * click, starts a short grow-then-shrink pulse driven by Update, and calls acOnClick.
 */
using UnityEngine;

public class CharacterIcon2 : GameListItem
{
 	float			m_fDownTime = 0.0f;
	CharacterSlot	m_CharSlotData = null;
	
	TypogenicText	m_TextName;
	TypogenicText	m_TextNew;
	TypogenicText	m_TextLevel;
	TypogenicText	m_TextUsed;
	TypogenicText	m_TextHP;
	TypogenicText   m_TextLimit;      //limit symbol+level
	TypogenicText	m_TextMax;
	
	SpriteRenderer	m_IconSprite;
	SpriteRenderer	m_IconTypeSprite;
	SpriteRenderer  m_SpriteBG;
	Color			m_defaultColor;
	Guage			m_LvBar;   
	
	GameObject		m_goFriendSign;
	GameObject   m_goLimit;//limit
	Collider2D 			m_collider2D;
	Collider					m_collider;
	
	CharTypeRoleIcon			m_sprRoleIcon;
	
	/// <summary>
	/// Called with this game object after a click passes every check in OnMouseUpAsButton.
	/// </summary>
	public System.Action< GameObject >	acOnClick;
	public bool					m_bEnable	= true;
	
	bool 						m_bClickAnimate = false;
	/// <summary>
	/// Pulse phase: 0 grows the scale and 1 shrinks it. m_fScaleTime times the current phase.
	/// </summary>
	int							m_nScaleState = 0;
	float						m_fScaleTime = 0.0f;
	Vector3						vOriginScale;
	Vector3						m_vTargetScale;
	float						m_fScaleSpeed = 0f;
	
	// Feature Start Sign  added.
	GameObject 					starShow = null;
	
	/// <summary>
	/// Set by Selected and cleared only when the shrink phase ends, so clicks during the pulse are
	/// ignored.
	/// </summary>
	private bool	m_bClickAlready = false;
	
	public CharacterSlot		Character
	{
		get{
			return m_CharSlotData;
		}
	}
	
	public bool IsHaveChar()
	{
		if( m_CharSlotData == null ) return false;
		
		return m_CharSlotData.m_strCharName != string.Empty;
	}

	void Start () 
	{
		m_collider2D = GetComponent<Collider2D>();
		m_collider = GetComponent<Collider>();
	}

	public void RemoveData()
	{
		m_CharSlotData = null;	
		
		m_TextName.Text = string.Empty;
		m_TextUsed.Text = string.Empty;
		m_TextLevel.Text = string.Empty;
		m_TextHP.Text = string.Empty;
	}
	
	public void ShowTeam()
	{		
		if( m_TextUsed == null ) return;
		
		m_TextUsed.Text = m_CharSlotData.m_strTeam;
	}
	
	void Update () 
	{		
		// Items without a slot keep their colliders untouched and do not animate.
		if( m_CharSlotData == null ) return;
		
		// The collider follows m_bEnable every frame. A 2D collider takes precedence over a 3D
		// one.
		if( m_collider2D ) m_collider2D.enabled = m_bEnable;
		else if( m_collider ) m_collider.enabled = m_bEnable;
		
		AnimateScale();
	}
	
	void AnimateScale()
	{
		if( m_bClickAnimate == true )
		{	
			Vector3 vScale = transform.localScale;
			Vector3 vScale2 = transform.lossyScale;
			// At 60 fps each frame adds about 0.025 to x and y. The timer passes 0.07 on the fifth
			// frame, so the item grows for four frames (+0.1), then shrinks for four, and snaps
			// back on the fifth.
			m_fScaleSpeed = Time.deltaTime * 1.5f;
	
			if( m_nScaleState == 0 )
			{
				m_fScaleTime += Time.deltaTime;
				if( m_fScaleTime > 0.07f )
				{
					m_fScaleTime = 0.0f;
					m_nScaleState = 1;
				}
				else
				{
					vScale.x += m_fScaleSpeed;
					vScale.y += m_fScaleSpeed;
				}
			}
			else
			{
				m_fScaleTime += Time.deltaTime;
				if( m_fScaleTime > 0.07f )
				{
					m_fScaleTime = 0.0f;
					m_nScaleState = 0;
					m_bClickAnimate = false;
					m_bClickAlready = false;
					// Snapping to the stored scale keeps the uneven deltaTime steps of the two
					// phases from accumulating drift.
					vScale = vOriginScale;
				}
				else
				{
					vScale.x -= m_fScaleSpeed;
					vScale.y -= m_fScaleSpeed;
				}
			}
			
			transform.localScale = vScale;
		}
	}
	
	public void SetData( CharacterSlot charSlotData )
	{
		// This name is also the key for the story lock check and the message in OnMouseUpAsButton.
		name = "bt_hero_" + ItemId;
		m_CharSlotData = charSlotData;
		// This is the scale the click pulse returns to.
		vOriginScale = transform.localScale;
		
		// Children are looked up on the first SetData rather than in Start, so they exist even if
		// Start has not run yet; the icon sprite reference serves as the flag.
		if( m_IconSprite == null )
		{
			m_SpriteBG = transform.Find("heroesBG").GetComponent<SpriteRenderer>();
			m_IconSprite = transform.Find("Icon").GetComponent<SpriteRenderer>();
			m_IconTypeSprite = transform.Find("element").GetComponent<SpriteRenderer>();
			m_LvBar = transform.Find("heroesLVbar").GetComponent<Guage>();
			m_TextName = transform.Find("TextName").GetComponent<TypogenicText>();
			m_TextNew = transform.Find("TextNew").GetComponent<TypogenicText>();
			m_TextLevel = transform.Find("TextLevel").GetComponent<TypogenicText>();
			m_TextUsed = transform.Find("TextUsed").GetComponent<TypogenicText>();
			m_TextHP = transform.Find("TextHp").GetComponent<TypogenicText>();
			m_goFriendSign = transform.Find("Icon/set_friend_sign").gameObject;
			m_goLimit = transform.Find("Icon/limit_sign").gameObject;
			m_TextLimit = transform.Find("Icon/limit_sign/TextLimit").GetComponent<TypogenicText>();
			m_TextMax = transform.Find("heroesLVbar/TextMax").GetComponent<TypogenicText>();
			starShow = transform.Find("star").gameObject;
			m_sprRoleIcon = transform.Find("role").GetComponent<CharTypeRoleIcon>();
		}
		
		// 방문 모드에서는 new 표시 가려준다.
		if (!GamePlay.s_bVisitFriendMode) {
			m_TextNew.gameObject.SetActive(charSlotData.m_bNew);
		} else {
			m_TextNew.gameObject.SetActive(false);
		}

		m_TextName.Text = string.Empty;
		m_TextUsed.Text = string.Empty;
		m_TextLevel.Text = string.Empty;
		m_TextUsed.Text = string.Empty;
		m_TextHP.Text = string.Empty;		
		m_SpriteBG.color = Color.white;
		
		if( IsHaveChar() == true )
		{
			m_CharSlotData.UpdateData(false);
			
			m_IconSprite.sprite = m_CharSlotData.GetCharSprite();
			m_TextName.Text = m_CharSlotData.UnitName;
			// role color
			m_sprRoleIcon.initRoleInfo(m_CharSlotData, false);

			// HP shown is the integer max HP plus GetEquipedValFromInvId(0).
			m_TextHP.Text = GameUtil.TEXT("heroes_detail_status_hp") + " : "
						  	+ ((int)m_CharSlotData.ChStat.HPMAX + m_CharSlotData.GetEquipedValFromInvId(0)); 
				
			m_IconTypeSprite.sprite = m_CharSlotData.GetElementSprite();
			m_LvBar.gameObject.SetActive( true );	
			
			if( m_CharSlotData.IsMaxLevel() )
			{
				m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " : " + m_CharSlotData.m_nLevelMax;				
				m_LvBar.SetValue( 1.0f, 1.0f );
				m_TextMax.gameObject.SetActive( true );
			}
			else
			{
				m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " : " + m_CharSlotData.m_nLevel;
								
				// Progress within the current level. For example, exp 150, with the level starting
				// at 100 and the next at 300, gives 50 of 200, a quarter-filled bar.
				float fValue = (int)m_CharSlotData.m_nExp - m_CharSlotData.StartLVExp();			
				float fMax = m_CharSlotData.NextExp() - m_CharSlotData.StartLVExp();				
				m_LvBar.SetValue( fValue, fMax );
				m_TextMax.gameObject.SetActive(false);
			}
			
			//limit+
 			if (m_CharSlotData.CLASS <= 0)
 			{
 				m_goLimit.SetActive(false);
 			}
 			else
 			{
 				m_goLimit.SetActive(true);
 				m_TextLimit.Text = "+" + m_CharSlotData.CLASS;
 			}
			
			// characte feature start
			starShow.SetActive(true);
			for( int i = 0 ; i < starShow.transform.childCount ; ++i )
			{
				Transform star = starShow.transform.GetChild(i) ;
				// Child i is shown when i is less than Star. For example, Star 3 shows children 0
				// to 2 and hides the rest.
				if( i > m_CharSlotData.Star - 1 )
				{
					star.gameObject.SetActive(false);
				}
				else
				{
					star.gameObject.SetActive(true);
				}
			}

			// The friend sign appears when this slot's CharID equals the player's HEROFORFRIEND.
			if (GamePlay.data.Player.HEROFORFRIEND.Equals( m_CharSlotData.CharID ) )
			{
				m_goFriendSign.SetActive(true);
			}
			else
			{
				m_goFriendSign.SetActive(false);
			}
			
			// 트라이얼 아이템 처리
			if (charSlotData.CharData.RTYPE > 0) {
				// A nonzero RTYPE also makes OnMouseUpAsButton ignore clicks on this item.
				m_SpriteBG.color = new Color(1.0f, 0.3f, 0.3f, 1.0f);
			}
		}
		else
		{
			// For an empty slot, every character visual is hidden or blanked.
			m_IconSprite.sprite = null;
			m_IconTypeSprite.sprite = null;
			m_LvBar.gameObject.SetActive( false );
			starShow.SetActive(false);
			m_goFriendSign.SetActive(false);
			m_goLimit.SetActive(false);
		}
	}
	
	public void Selected()
	{
		m_bClickAlready = true;
		// The pulse restarts only when idle, so a repeated call mid-pulse does not reset its
		// phase.
		if( m_bClickAnimate == false )
		{
			m_bClickAnimate = true;
			m_nScaleState = 0;
			m_fScaleTime = 0.0f;
		}
	}
	
	public void DragIcon()
	{
		m_IconSprite.color = Color.gray;
	}
	
	public void UpdateData()
	{
		m_IconSprite.color = Color.white;
		m_TextUsed.Text = string.Empty;
	}

	void OnMouseUpAsButton()
	{
		// Clicks are dropped while the item is disabled or already pulsing, while a story is
		// talking, a service call is loading or a purchase is running, or when the slot is unset
		// or has a nonzero RTYPE.
		if (!m_bEnable || m_bClickAlready || StoryRuntime.Get().IsTalking() || CallService.Use(this).IsLoading() || Purchase.IsPurchaseWorking()
			|| m_CharSlotData == null || m_CharSlotData.CharData.RTYPE != 0
			) return;
		
		if( StoryRuntime.Get().IsLock( "bt_hero_" + ItemId ) == true )
		{
			return;
		}
		
		// A release that ends a drag is not treated as a click.
		if( m_Drag.IsDrag() == true ) return;
				
		// The story system is told about the click before the sound, the pulse and the callback
		// run.
		StorySystem.SendGameMessage( "bt_hero_" + ItemId );
		
		SceneManage.PlayClick();
		
		Selected();
		
		if( acOnClick != null ) acOnClick( gameObject );
	}
}
