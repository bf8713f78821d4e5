/*
 * Drives one talker portrait in a story scene. SetTalker stores the talker name and plays the
 * slide-out animation. PrepareNextSprite then replaces the portrait with the talker's prefab from
 * the "story_face" bundle, or hides it when the name is empty, and plays the slide-in. The
 * direction field picks the left or right animation pair, and Show, Hide and Dim change the
 * colours of the sprite renderers cached from the current portrait.
 */
using UnityEngine;

public class StoryNPCPrefab : MonoBehaviour {
	public enum MOVESTATE
	{
		NO_MOVE = 0,
		MOVING_IN,
		MOVING_OUT,
	}

	Vector2 vTargetPos;
	Vector2 vStartMovePos;
	/// <summary>
	/// Start sets this to MOVING_OUT, which GetMoveState reports.
	/// </summary>
	MOVESTATE nMoveState = MOVESTATE.MOVING_IN;
	/// <summary>
	/// Seconds since Start, added up in Update.
	/// </summary>
	float mfTime;
	string m_strTalker = string.Empty;
	bool bIsMove = false;
	Animator m_anim = null;
	GameObject m_goMain = null;

    SpriteRenderer[] mImageGroup = null;
    /// <summary>
    /// 0 plays the left animations (talk_l_*); any other value plays the right ones.
    /// </summary>
    public int direction;

    public Canvas cvUse;
    float fCanvasWidth;

	// Use this for initialization
	void Start () {
        if (m_anim == null)
		{
			m_anim = GetComponent<Animator>();
		}

        // The portrait starts out of view.
        if (direction == 0)
        {
            m_anim.Play("talk_l_out");
        }
        else
        {
            m_anim.Play("talk_r_out");
        }
        nMoveState = MOVESTATE.MOVING_OUT;
        mfTime = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		mfTime += Time.deltaTime;
	}

	/// <summary>
	/// An empty m_strTalker means no speaker, so the cached portrait is hidden instead of replaced.
	/// Either way the slide-in animation plays.
	/// </summary>
	public void PrepareNextSprite () {
		if (m_strTalker != string.Empty) {

			if (m_goMain != null) {
				GameObject.Destroy(m_goMain);
			}

			m_goMain = Instantiate(GetPrefabTalker(m_strTalker));

			// Assigning transform.parent keeps the world transform, which would change the local
			// scale, so the prefab's own local scale is saved and restored.
			Vector3 vLocalScale = m_goMain.transform.localScale;

			m_goMain.transform.parent = this.transform.Find("Main" );
			m_goMain.transform.localPosition = new Vector3(0f, 0f , 0f);
			m_goMain.transform.localScale = vLocalScale;

			// Renderers are cached so that Show, Hide and Dim act on the current portrait; before
			// the first portrait they do nothing.
			mImageGroup = m_goMain.GetComponentsInChildren<SpriteRenderer>();
			Show();
		}
		else {
			Hide();
		}

        MoveIn();
	}

	public MOVESTATE GetMoveState () {
		return nMoveState;
	}

	public bool IsMove () {
		return bIsMove;
	}

	public void MoveIn ()
	{
        // Looked up on demand because public calls can come before Start.
        if (m_anim == null)
        {
            m_anim = GetComponent<Animator>();
        }

        if (direction == 0)
        {
            m_anim.Play("talk_l_in");
        }
        else
        {
            m_anim.Play("talk_r_in");
        }
	}

	public void MoveOut ()
	{
        if (m_anim == null)
        {
            m_anim = GetComponent<Animator>();
        }

        if (direction == 0)
        {
            m_anim.Play("talk_l_out");
        }
        else
        {
            m_anim.Play("talk_r_out");
        }
	}

	public void Hide () {

        if (mImageGroup != null)
        {
            foreach (SpriteRenderer sprTalker in mImageGroup)
            {
                Color cl = sprTalker.color;
                cl.a = 0f;
                sprTalker.color = cl;
            }
        }
	}

	public void Show () {

        if (mImageGroup != null)
        {
            foreach (SpriteRenderer sprTalker in mImageGroup)
            {
                Color cl = sprTalker.color;
                cl.a = 1f;
                sprTalker.color = cl;
            }
        }
	}

    /// <summary>
    /// Gray when true and white when false, keeping each renderer's alpha so a hidden portrait
    /// stays hidden.
    /// </summary>
    public void Dim(bool bTrue)
    {
        if (mImageGroup != null)
        {
            foreach (SpriteRenderer sprTalker in mImageGroup)
            {
                Color cl = Color.gray;
                if (bTrue == false)
                {
                    cl = Color.white;
                }
                cl.a = sprTalker.color.a;                
                sprTalker.color = cl;
            }
        }
    }

	/// <summary>
	/// Only records the name; the new portrait appears when PrepareNextSprite is called.
	/// </summary>
	public void SetTalker (string strTalker) {

		m_strTalker = strTalker;
		bIsMove = false;

		MoveOut();
	}

    /// <summary>
    /// Returns null for an empty name or when the bundle load returns nothing.
    /// </summary>
    private GameObject GetPrefabTalker(string strTalker)
    {
        if (strTalker.Equals(string.Empty))
        {
            return null;
        }

        GameObject objTalkerPre = (GameObject)ABLoader.Load("story_face", strTalker, typeof(GameObject));

        if (objTalkerPre != null)
        {
            return objTalkerPre;
        }
        else
        {
            return null;
        }
    }
}
