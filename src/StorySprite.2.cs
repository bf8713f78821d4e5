/*
 * Runs the same talker flow on a UI Image. SetTalker stores the name and plays the out animation;
 * PrepareNextSprite finds the sprite with that name among all "story_face" assets, sets it,
 * resizes the Image to it and plays the in animation. Start caches the Image and the reference
 * width from cvUse's CanvasScaler.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class StorySprite : MonoBehaviour
{
    void Start()
    {
        if (m_anim == null)
            m_anim = GetComponent<Animator>();

        if (direction == 0)
            m_anim.Play("talk_l_out");
        else
            m_anim.Play("talk_r_out");

        nMoveState = MOVESTATE.MOVING_OUT;
        mfTime = 0;

        mImage = GetComponent<Image>();
        fCanvasWidth = cvUse.GetComponent<CanvasScaler>().referenceResolution.x;
    }

    void Update()
    {
        mfTime += Time.deltaTime;
    }

    public void PrepareNextSprite()
    {
        if (m_strTalker != string.Empty)
        {
            Show();
            Sprite sprite = GetSpriteTalker(m_strTalker);
            mImage.sprite = sprite;
            // The Image takes the sprite's pixel size: a 256 by 512 texture rect gives sizeDelta
            // (256, 512).
            mImage.rectTransform.sizeDelta = sprite.textureRect.size;
        }
        else
            Hide();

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
        // Hide, Show, Dim and SetTalker fetch the Image again on each call, so they also work
        // before Start has run.
        mImage = GetComponent<Image>();
        Color color = mImage.color;
        color.a = 0;
        mImage.color = color;
    }

    public void Show()
    {
        mImage = GetComponent<Image>();
        Color color = mImage.color;
        color.a = 1;
        mImage.color = color;
    }

    public void Dim(bool bTrue)
    {
        mImage = GetComponent<Image>();
        Color color = Color.gray;
        if (!bTrue)
            color = Color.white;

        // Only the tint changes; the current alpha is kept, so Dim does not reveal a hidden
        // talker.
        color.a = mImage.color.a;
        mImage.color = color;
        
    }

    public void SetTalker(string strTalker)
    {
        m_strTalker = strTalker;
        mImage = GetComponent<Image>();
        bIsMove = false;
        MoveOut();
    }

    Sprite GetSpriteTalker(string strTalker)
    {
        if (strTalker.Equals(string.Empty))
            return null;

        Object[] sprites = null;

       // All assets are loaded on each call and searched by exact name; the first match is
       // returned as a Sprite, and no match gives null.
       sprites = ABLoader.LoadAll("story_face");
       foreach (Object sprite in sprites)
       {
           if (sprite.name.Equals(strTalker))
           {
               return (Sprite)sprite;
           }
       }
         

        return null;
    }
   

}
