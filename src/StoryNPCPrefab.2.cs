/*
 * Shows a story portrait that slides in and out. SetTalker stores the next talker and plays the
 * out animation for the side set by direction. PrepareNextSprite then replaces the face with a
 * copy of the talker prefab from "story_face" under "Main", shows it, and plays the in animation;
 * an empty talker hides the face instead. Hide, Show and Dim change the alpha or tint of the
 * renderers cached in mImageGroup. mfTime counts seconds since Start.
 */
using UnityEngine;

public partial class StoryNPCPrefab : MonoBehaviour
{
    void Start()
    {
        if (m_anim == null)
            m_anim = GetComponent<Animator>();

        // direction 0 uses the left clips; any other value uses the right ones.
        if (direction == 0)
            m_anim.Play("talk_l_out");
        else
            m_anim.Play("talk_r_out");

        nMoveState = MOVESTATE.MOVING_OUT;
        mfTime = 0;
    }

    void Update()
    {
        mfTime += Time.deltaTime;
    }

    public void PrepareNextSprite()
    {
        if (m_strTalker != string.Empty)
        {
            if (m_goMain != null)
                Destroy(m_goMain);
            m_goMain = (GameObject)Instantiate(GetPrefabTalker(m_strTalker));
            // The scale is saved before reparenting and restored afterwards, so the face keeps its
            // prefab scale under Main.
            Vector3 scale = m_goMain.transform.localScale;
            m_goMain.transform.parent = this.transform.Find("Main");
            m_goMain.transform.localPosition = new Vector3(0, 0,0);
            m_goMain.transform.localScale = scale;
            // Only the current face's renderers are cached, and Hide, Show and Dim act on them
            // alone.
            mImageGroup = m_goMain.GetComponentsInChildren<SpriteRenderer>();
            Show();
        }
        else
            Hide();

        // The in animation plays even when the talker is empty and the face is hidden.
        MoveIn();

    }

    public MOVESTATE GetMoveState()
    {
        return nMoveState;
    }

    public bool IsMove()
    {
        return bIsMove;
    }

    public void MoveIn()
    {
		if (m_anim == null)
			m_anim = GetComponent<Animator>();

        if (direction == 0)
            m_anim.Play("talk_l_in");
        else
            m_anim.Play("talk_r_in");
    }

    public void MoveOut()
    {
        if (m_anim == null)
            m_anim = GetComponent<Animator>();

        if (direction == 0)
            m_anim.Play("talk_l_out");
        else
            m_anim.Play("talk_r_out");
    }

    public void Hide()
    {
        if (mImageGroup != null)
        {
            foreach (SpriteRenderer imageAlpha in mImageGroup)
            {
                Color color = imageAlpha.color;
                color.a = 0;
                imageAlpha.color = color;
            }
        }
    }

    public void Show()
    {
        if (mImageGroup != null)
        {
            foreach (SpriteRenderer imageAlpha in mImageGroup)
            {
                Color color = imageAlpha.color;
                color.a = 1;
                imageAlpha.color = color;
            }
        }
    }

    public void Dim(bool bTrue)
    {
        if (mImageGroup != null)
        {
            foreach (SpriteRenderer imageAlpha in mImageGroup)
            {
                // true tints gray and false restores white, each keeping its renderer's alpha, so
                // a hidden face stays hidden.
                Color color = Color.gray;
                if (!bTrue)
                    color = Color.white;

                color.a = imageAlpha.color.a;
                imageAlpha.color = color;
            }
        }
    }

    public void SetTalker(string strTalker)
    {
        m_strTalker = strTalker;
        bIsMove = false;
        MoveOut();
    }

    GameObject GetPrefabTalker(string strTalker)
    {
        // An empty name returns null without touching the asset bundle.
        if (strTalker.Equals(string.Empty))
            return null;

       GameObject goTarget = (GameObject)ABLoader.Load("story_face", strTalker, typeof(GameObject));
       if (goTarget != null)
           return goTarget;
         

        return null;
    }
   
}
