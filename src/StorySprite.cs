/*
 * Shows a talker portrait as a UI Image that slides in and out by Animator clips, using the left
 * clips when direction is 0 and the right ones otherwise. SetTalker stores the name and plays the
 * out clip; PrepareNextSprite then loads the matching face from the "story_face" bundle, shows or
 * hides the image and plays the in clip.
 */
using UnityEngine.UI;

using UnityEngine;

public class StorySprite : MonoBehaviour
{

	public enum MOVESTATE
	{
		NO_MOVE = 0,
		MOVING_IN,
		MOVING_OUT
		
	}
	
	private Vector2 vTargetPos;
	private Vector2 vStartMovePos;
	private MOVESTATE nMoveState;
	private Image mImage;
	private float mfTime;
	private bool bIsMove;
	public int direction = 0;
	public Canvas cvUse;

	private string m_strTalker = string.Empty;
	
	private void Start()
	{
		if (m_anim == null) {
			m_anim = GetComponent<Animator>();
		}
		if (direction == 0) {
			m_anim.Play ( "talk_l_out");
		} else {
			m_anim.Play ( "talk_r_out");
		}
			
		nMoveState = MOVESTATE.MOVING_OUT;
		mfTime = 0;
		mImage = this.GetComponent<Image>();
		// cvUse must be set to a canvas with a CanvasScaler, or Start fails here.
		fCanvasWidth = cvUse.GetComponent<CanvasScaler>().referenceResolution.x;

	}
	
	private void Update()
	{
		mfTime += Time.deltaTime;
	}
	
	public void PrepareNextSprite()
	{
		if (m_strTalker != string.Empty) {
			this.Show();
			Sprite spr = GetSpriteTalker (m_strTalker);
			mImage.sprite 				= spr;
			if (spr != null) {
				mImage.rectTransform.sizeDelta 	= spr.textureRect.size;
			} else {
				this.Hide();
			}
		} else {
			this.Hide();
		}
		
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
		if (m_anim == null) {
			m_anim = GetComponent<Animator>();
		}
		if (direction == 0) {
			m_anim.Play ( "talk_l_in");
		} else {
			m_anim.Play ( "talk_r_in");
		}
			
	}
	
	public void MoveOut()
	{
		if (m_anim == null) {
			m_anim = GetComponent<Animator>();
		}
		if (direction == 0) {
			m_anim.Play ( "talk_l_out");
		} else {
			m_anim.Play ( "talk_r_out");
		}
	}

	private Animator m_anim;
	float  fCanvasWidth;
	/// <summary>
	/// Hide and Show change only the alpha and fetch the Image again, so they work before Start has
	/// run.
	/// </summary>
	public void Hide()
	{
		mImage = this.GetComponent<Image>();
		Color col = mImage.color;
		col.a = 0;
		mImage.color = col;
	}
	public void Show()
	{
		mImage = this.GetComponent<Image>();
		Color col = mImage.color;
		col.a = 1;
		mImage.color = col;
	}

	/// <summary>
	/// Keeps the current alpha, so dimming a hidden portrait leaves it hidden.
	/// </summary>
	public void Dim(bool bTrue)
	{
		mImage = this.GetComponent<Image>();
		Color col = Color.gray;
		if(!bTrue)
		{
			col = Color.white;
		}
		col.a = mImage.color.a;
		mImage.color = col;
	}
	
	public void SetTalker(string strTalker)
	{
		m_strTalker = strTalker;
		mImage = this.GetComponent<Image>();
		bIsMove = false;
		MoveOut();
	}
	
	/// <summary>
	/// Scans every asset in the bundle on each call and returns the first whose name equals the
	/// talker; null when none does.
	/// </summary>
	private Sprite GetSpriteTalker(string strTalker)
	{

		if(strTalker.Equals(string.Empty))
			return null;
		
		UnityEngine.Object[] arrFaces = null;
		arrFaces = ABLoader.LoadAll ("story_face");

		foreach(UnityEngine.Object o in arrFaces){
			if(o.name.Equals(strTalker)){
				return (Sprite) o;
			}
		}
		return null;
	}
}
