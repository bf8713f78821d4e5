/*
 * Turns Unity mouse events on this object's collider into latched flags that callers read through
 * the properties below and reset with ClearBtn. A release over the object is accepted only when no
 * global loading, purchase, story, fade or dialog state blocks it. An accepted press sends the
 * object's name as a game message, may play a grow-then-shrink scale pulse that Update advances,
 * and after a short delay calls ActiveMouseUP. m_bClickAlready blocks further presses from
 * acceptance until ActiveMouseUP clears it.
 */
using System;
using UnityEngine;

public partial class HudInput : MonoBehaviour
{
    public bool Down
    {
        get { return m_bDown; }
    }

    public bool Up
    {
        get { return m_bUp; }
    }

    public bool Exit
    {
        get { return m_bExit; }
    }

    public bool Enter
    {
        get { return m_bEnter; }
    }

    public bool Click
    {
        get { return m_bClick; }
    }

    public bool Drag
    {
        get { return m_bDrag; }
    }

    void Start()
    {
        m_collider2D = GetComponent<Collider2D>();
        m_collider = GetComponent<Collider>();
        // The pulse both derives its peak from this scale and returns to it, so it must be
        // recorded before any pulse runs.
        m_vOriScale = transform.localScale;

        // Subclass hook, called after the colliders and scale are cached so overrides can rely on
        // them.
        subStart();
    }

    protected virtual void subStart()
    {

    }

    void Update()
    {
        // The collider is re-synced with m_bEnable every frame; a 2D collider takes precedence if
        // both exist.
        if (m_collider2D)
        {
            m_collider2D.enabled = m_bEnable;
        }
        else if (m_collider)
        {
            m_collider.enabled = m_bEnable;
        }

        AnimateScale();
    }

    protected void AnimateScale()
    {
        if (m_bClickAnimate && m_bUseAnimate)
        {
            // Step grows with the target and frame time: with an original x of 1, the peak is 1.1
            // and a 60 fps frame adds about 0.033, so growing takes roughly three frames;
            // shrinking toward 1 uses the smaller factor 1.8.
            m_fAnimateSpeed = (Time.deltaTime) * m_fScaleTargetX * 1.8f;
            Vector3 vScale = transform.localScale;
            Vector3 vWorldScale = transform.lossyScale;

            if (m_nScaleState == 0)
            {
                // Only x is compared; y gets the same additive step and is snapped to its own
                // target at the end.
                if(vScale.x >= m_fScaleTargetX)
                {
                    vScale.x = m_fScaleTargetX;
                    vScale.y = m_fScaleTargetY;

                    // Retargeting to the original scale makes the next phase shrink back down.
                    m_fScaleTargetX = m_vOriScale.x;
                    m_fScaleTargetY = m_vOriScale.y;

                    m_nScaleState = 1;
                }
                else
                {
                    vScale.x=vScale.x + m_fAnimateSpeed;
                    vScale.y=vScale.y + m_fAnimateSpeed;
                }
            }
            else if (m_nScaleState == 1)
            {
                if (vScale.x <= m_fScaleTargetX)
                {
                    vScale.x = m_fScaleTargetX;
                    vScale.y = m_fScaleTargetY;

                    m_nScaleState = 2;
                    m_bClickAnimate = false;
                    // The release is reported only once the pulse has fully settled.
                    Invoke("ActiveMouseUP", 0.1f);
                }
                else
                {
                    vScale.x=vScale.x - m_fAnimateSpeed;
                    vScale.y=vScale.y - m_fAnimateSpeed;
                }
            }

            transform.localScale = vScale;
        }
    }

    /// <summary>
    /// Flags are latched: events only ever set them, so a reader must call this after consuming
    /// them.
    /// </summary>
    public void ClearBtn()
    {
        m_bDown = false;
        m_bUp = false;
        m_bClick = false;
        m_bExit = false;
        m_bEnter = false;
        m_bDrag = false;
    }

    public void SetMouseUpCallback(Action<GameObject> acCallBack)
    {
        mMouseUpCallback = acCallBack;
    }

    void OnMouseDrag()
    {

    }

    void OnMouseUpAsButton()
    {
        // Re-entry guard: further releases are ignored until ActiveMouseUP runs, and every
        // rejected path below resets it so a blocked press doesn't lock the button.
        if (m_bClickAlready)
            return;

        m_bClickAlready = true;

        if (!m_bEnable
            || CallService.Use(this).IsLoading()
            || Purchase.bIsPurchasing
            || StoryRuntime.Get().IsTalking()
            || SceneManage.m_bShowFadeIn
            || SceneManage.m_bLoadResource)
        {
            m_bClickAlready = false;
            return;
        }

        // The "alway" tag exempts a button from the story lock and the offer and quest dialogs,
        // but not from the loading, purchase, talking or fade checks above.
        if (StoryRuntime.Get().IsLock(this.name)
            && !this.tag.Equals("alway"))
        {
            m_bClickAlready = false;
            return;
        }

        if (SceneManage.m_OfferDlg != null
            && !this.tag.Equals("alway"))
        {
            m_bClickAlready = false;
            return;
        }
		 if (SceneManage.m_QuestComplete != null
            && !this.tag.Equals("alway"))
        {
            m_bClickAlready = false;
            return;
        }

        if (m_Drag != null && m_Drag.IsDrag())
        {
            m_bClickAlready = false;
            return;
        }


        // Rect-only buttons ignore sprite transparency and may use the scale pulse; with it,
        // ActiveMouseUP comes from AnimateScale instead of a timer.
        if (m_bIsRectOnly)
        {
            if (!m_bClickAnimate)
            {
                if(m_bUseAnimate)
                {
                    m_bClickAnimate=true;
                    StorySystem.SendGameMessage(this.name);

                    m_fScaleTargetX = m_vOriScale.x * 1.1f;
                    m_fScaleTargetY = m_vOriScale.y * 1.1f;
                    m_fScaleTime = 0;
                    m_nScaleState = 0;
                }
                else
                {
                    StorySystem.SendGameMessage(this.name);
                    Invoke("ActiveMouseUP", 0.07f);
                }
                SceneManage.PlaySound(soundClick);
            }
            return;
        }

        spr = GetComponent<SpriteRenderer>();

        if (spr == null)
            return;

        // A fully transparent sprite takes no clicks.
        if ((spr.color.a > 0) && !m_bClickAnimate)
        {
            SceneManage.PlaySound(soundClick);
            StorySystem.SendGameMessage(this.name);

            Invoke("ActiveMouseUP", 0.07f);

            m_bClickAnimate = true;
            m_nScaleState = 0;
            m_fScaleTime = 0;
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it silently stops release handling.
    /// </summary>
    void ActiveMouseUP()
    {
        StorySystem.SendGameMessage(this.name);

        if (mMouseUpCallback != null)
        {
            mMouseUpCallback(gameObject);
        }

        m_bUp = true;
        m_bClickAlready = false;
        // a sprite button whose own Update hides this one's would otherwise keep the flag for good
        if (!m_bIsRectOnly) m_bClickAnimate = false;
    }

    void OnMouseOver()
    {
        // Set on every frame the pointer stays over the object.
        if (m_bIsRectOnly)
        {
            m_bDrag = true;
            return;
        }

        spr = GetComponent<SpriteRenderer>();

        if (spr == null)
            return;

        if (spr.color.a > 0)
        {
            m_bDrag = true;
        }
    }

    /// <summary>
    /// Unlike the other handlers this has no rect-only branch, so Exit is only set for a visible
    /// sprite.
    /// </summary>
    void OnMouseExit()
    {
        spr = GetComponent<SpriteRenderer>();

        if (spr == null)
            return;

        if (spr.color.a > 0)
        {
            m_bExit = true;
        }
    }

    void OnMouseEnter()
    {
        if (m_bIsRectOnly)
        {
            m_bEnter = true;
            return;
        }

        spr = GetComponent<SpriteRenderer>();

        if (spr == null)
            return;

        if(spr.color.a>0)
        {
            m_bEnter = true;
        }
    }

    void OnMouseDown()
    {
        // A rect-only button still falls through to the sprite check; either path can set Down.
        if (m_bIsRectOnly)
        {
            m_bDown = true;
        }

        spr = GetComponent<SpriteRenderer>();

        if (spr == null)
            return;

        if (spr.color.a > 0)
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

    public  float GetWidth()
    {
        spr = GetComponent<SpriteRenderer>();

        if (spr == null)
            return 0.0f;

        // World-space bounds, so the result includes parent scaling and any running pulse; 0
        // without a SpriteRenderer.
        return spr.bounds.size.x;
    }

    public float GetHeight()
    {
        spr = GetComponent<SpriteRenderer>();

        if (spr == null)
            return 0.0f;

        return spr.bounds.size.y;
    }
}
