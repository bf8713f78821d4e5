using UnityEngine;
using UnityEngine.SceneManagement;

public partial class AnimationCallBack : MonoBehaviour {

	/// <summary>
	/// Reset in both Awake and Start so the flag is false before any animation event.
	/// </summary>
	void Awake()
	{
		m_bEnd = false;
	}

	// Use this for initialization
	void Start () 
	{
		m_bEnd = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (m_bEnd == false && Input.GetMouseButtonUp (0))
		{
		}
	}

	/// <summary>
	/// Event call on end animation
	/// </summary>
	public void EndAnimation()
	{
		m_bEnd = true;
		if (m_cbEndAnimate != null)
			m_cbEndAnimate();
	}

	/// <summary>
	/// Play The Music
	/// </summary>
	/// <param name="strMusic">music name.</param>
	public void PlayMusic( string strMusic )
	{
		// Background music loops and starts with no fade time.
		SceneManage.PlayBGMusic( strMusic , true, 0f );
	}

	public void PlaySound(string strSound)
	{
		SceneManage.PlaySound (strSound, false);
	}
}
