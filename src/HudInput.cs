/*
 * Turns mouse events on a 2D or 3D collider into button flags and a delayed click notification.
 * The mouse callbacks raise the Down, Enter, Exit and Drag flags, which stay set until ClearBtn.
 * OnMouseUpAsButton checks global loading, purchase, story and dialog state, then sends the
 * object's name as a game message and plays a sound. It then either schedules ActiveMouseUP or
 * starts a scale pulse that Update advances. ActiveMouseUP raises Up, runs the registered callback
 * and releases the click guard. Rect-only buttons skip the sprite alpha test that other buttons
 * must pass.
 */
using UnityEngine;

public class HudInput : MonoBehaviour
{
	protected bool m_bDown = false;
	public bool Down
	{
		get
		{
			return m_bDown;
		}
	}
	protected bool m_bUp = false;
	public bool Up
	{
		get
		{
			return m_bUp;
		}
	}
	protected bool m_bExit = false;
	public bool Exit
	{
		get
		{
			return m_bExit;
		}
	}
	protected bool m_bEnter = false;
	public bool Enter
	{
		get
		{
			return m_bEnter;
		}
	}
	protected bool m_bClick = false;
	public bool Click
	{
		get
		{
			return m_bClick;
		}
	}
	/// <summary>
	/// Update copies this to the collider every frame, so clearing it stops mouse events from the
	/// next frame on; OnMouseUpAsButton also rejects clicks while it is false.
	/// </summary>
	internal bool m_bEnable = true;
	protected bool m_bDrag = false;
	public bool Drag
	{
		get
		{
			return m_bDrag;
		}
	}
	public bool m_bUseAnimate = true;
	public string soundClick = "button_click";
	SpriteRenderer spr;
	public bool m_bIsRectOnly = false;
	System.Action<GameObject> mMouseUpCallback;

	bool m_bClickAnimate = false;
	float m_fScaleTime;
	int m_nScaleState = 0;
	protected Collider2D m_collider2D;
	protected Collider m_collider;
	/// <summary>
	/// Captured once in Start; the pulse always returns to this scale, even if the scale was
	/// changed after Start.
	/// </summary>
	Vector3 m_vOriScale;
	public Drag m_Drag = null;
	float m_fAnimateSpeed = 0f;
	float m_fScaleTargetX = 0f;
	float m_fScaleTargetY = 0f;
	// Use this for initialization
	void Start()
	{
		m_collider2D = GetComponent<Collider2D>();
		m_collider = GetComponent<Collider>();
		m_vOriScale = transform.localScale;
		subStart();
	}
	virtual protected void subStart()
	{
	}
	void Update()
	{
		// Only one collider is driven, and a 2D collider wins when both exist.
		if(m_collider2D)
		{
			m_collider2D.enabled = m_bEnable;
		}
		else if(m_collider)
		{
			m_collider.enabled = m_bEnable;
		}

		AnimateScale();
	}

	protected void AnimateScale()
	{
		if(m_bClickAnimate && m_bUseAnimate)
		{
			// The step is proportional to the target scale, and y moves by the same step as x.
			// With an original scale of 1, growing to 1.1 advances at 1.98 per second, taking
			// about 0.05 s. Shrinking back to 1 advances at 1.8 per second, taking about 0.056 s.
			m_fAnimateSpeed = Time.deltaTime * m_fScaleTargetX * 1.8f;
			Vector3 Scale = transform.localScale;
			Vector3 gameScale = transform.lossyScale; 
			// State 0 grows toward the target and state 1 shrinks back to the original scale. For
			// sprite buttons the target is already the original scale, so state 0 ends on the
			// first frame.
			if(m_nScaleState == 0)
			{
				if(Scale.x >= m_fScaleTargetX)
				{
					Scale.x = m_fScaleTargetX;
					Scale.y = m_fScaleTargetY;
					m_fScaleTargetX = m_vOriScale.x;
					m_fScaleTargetY = m_vOriScale.y;
					m_nScaleState = 1;
				}
				else
				{
					Scale.x = Scale.x + m_fAnimateSpeed;
					Scale.y = Scale.y + m_fAnimateSpeed;
				}
			}
			else 
				if(m_nScaleState == 1)
			{
				if(Scale.x <= m_fScaleTargetX)
				{
					Scale.x = m_fScaleTargetX;
					Scale.y = m_fScaleTargetY;
					m_nScaleState = 2;
					m_bClickAnimate = false;
					// a sprite button's click already called it from OnMouseUpAsButton
					if(m_bIsRectOnly) Invoke("ActiveMouseUP",0.100f);
				}
				else
				{
					Scale.x = Scale.x - m_fAnimateSpeed;
					Scale.y = Scale.y - m_fAnimateSpeed;
				}
			}
			transform.localScale = Scale;
		}
	}

	public void ClearBtn()
	{
		m_bDown = false;
		m_bUp = false;
		m_bClick = false;
		m_bExit = false;
		m_bEnter = false;
		m_bDrag = false;
	}

	public void SetMouseUpCallback(System.Action<GameObject> acCallBack)
	{
		mMouseUpCallback = acCallBack;
	}

	void OnMouseDrag()
	{

	}

	protected bool m_bClickAlready = false;
	void OnMouseUpAsButton()
	{
		// Blocks repeat clicks until ActiveMouseUP clears the guard; each rejecting branch below
		// resets it so later clicks still work.
		if(m_bClickAlready) return;
		m_bClickAlready = true;
		if(!m_bEnable || CallService.Use(this).IsLoading()
			  || Purchase.bIsPurchasing || StoryRuntime.Get().IsTalking()
			|| SceneManage.m_bShowFadeIn || SceneManage.m_bLoadResource)
		{
			m_bClickAlready = false;
			return;
		}

		// The "alway" tag bypasses the story lock, offer dialog and quest dialog checks, but not
		// the checks above.
		if(StoryRuntime.Get().IsLock(this.name) && !this.tag.Equals("alway"))
		{
			m_bClickAlready = false;
			return;
		}

		if(SceneManage.m_OfferDlg != null && !this.tag.Equals("alway"))
		{
			m_bClickAlready = false;
			return;
		}
		if(SceneManage.m_QuestComplete != null && !this.tag.Equals("alway"))
		{
			m_bClickAlready = false;
			return;
		}
		if(m_Drag != null && m_Drag.IsDrag())
		{
			m_bClickAlready = false;
			return;	
		}
		if(m_bIsRectOnly)
		{
			if(!m_bClickAnimate)
			{
				if(m_bUseAnimate)
				{
					m_bClickAnimate = true;
					StorySystem.SendGameMessage(this.name);
					// Rect-only buttons pulse to 110% of their original size before ActiveMouseUP
					// fires.
					m_fScaleTargetX = m_vOriScale.x * 1.1f;
					m_fScaleTargetY = m_vOriScale.y * 1.1f;
					m_fScaleTime = 0f;
					m_nScaleState = 0;
				}
				else
				{
					StorySystem.SendGameMessage(this.name);
					Invoke("ActiveMouseUP", 0.0700f);
				}
				SceneManage.PlaySound(soundClick);
			}
			return;
		}

		spr = GetComponent<SpriteRenderer>();
		if(spr == null) return;
		// A fully transparent sprite ignores clicks.
		if(spr.color.a > 0 && !m_bClickAnimate)
		{
			SceneManage.PlaySound(soundClick);
			StorySystem.SendGameMessage(this.name);
			Invoke("ActiveMouseUP", 0.0700f);
			if(m_bUseAnimate)
			{
				m_bClickAnimate = true;
				m_fScaleTargetX = m_vOriScale.x;
				m_fScaleTargetY = m_vOriScale.y;
				m_nScaleState = 0;
				m_fScaleTime = 0f;
			}
		}
		
	}
	void ActiveMouseUP()
	{
		StorySystem.SendGameMessage(this.name);
		if(mMouseUpCallback != null)
		{
			mMouseUpCallback(this.gameObject);
		}
		// Up stays true until ClearBtn resets it.
		m_bUp = true;
		m_bClickAlready = false;
		// a sprite button whose own Update hides this one's would otherwise keep the flag for good
		if(!m_bIsRectOnly) m_bClickAnimate = false;
	}
	void OnMouseOver()
	{
		if(m_bIsRectOnly)
		{
			m_bDrag = true;
			return;
		}
		
		spr = GetComponent<SpriteRenderer>();
		if(spr == null) return;
		if(spr.color.a > 0)
		{
			m_bDrag = true;
		}
	}
	void OnMouseExit()
	{
		spr = GetComponent<SpriteRenderer>();
		if(spr == null) return;
		if(spr.color.a > 0)
		{
			m_bExit = true;
		}
	}
	void OnMouseEnter()
	{
		if(m_bIsRectOnly)
		{
			m_bEnter = true;
			return;
		}

		spr = GetComponent<SpriteRenderer>();
		if(spr == null) return;
		if(spr.color.a > 0)
		{
			m_bEnter = true;
		}
	}

	void OnMouseDown()
	{
		if(m_bIsRectOnly)
		{
			m_bDown = true;
		}

		spr = GetComponent<SpriteRenderer>();
		if(spr == null) return;
		if(spr.color.a > 0)
		{
			m_bDown = true;
		}
	}

	internal void Hide()
	{
		gameObject.SetActive(false);
	}

	internal void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The bounds are in world space, so a running pulse changes the result.
	/// </summary>
	public float GetWidth()
	{
		spr = GetComponent<SpriteRenderer>();
		if(spr == null) return 0f;
		return spr.bounds.size.x;
	}

	public float GetHeight()
	{
		spr = GetComponent<SpriteRenderer>();
		if(spr == null) return 0f;
		return spr.bounds.size.y;
	}
}
