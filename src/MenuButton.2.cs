/*
 * A clickable menu object. A mouse-up sends the object's name as a story message, plays a click,
 * sets a one-shot touch flag and calls m_CBOnClick with m_nButton. This happens only when the
 * button is enabled and the story runtime has not locked that name.
 */
using UnityEngine;

public partial class MenuButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public Vector3 GetPos()
	{
		return this.transform.position;
	}

	public bool IsMouseDown()
	{
		return false;
	}
	
	public void ClearButtonState()
    {
	}

	public bool IsTouch()
	{
		// Reads and clears the flag, so only the first call after a click returns true.
		if(m_bIsTouch)
		{
			m_bIsTouch = false;
			return true;
		}

		return false;
	}

    void OnEnable()
    {
        m_bIsTouch = false;
    }

	void OnMouseUpAsButton()
	{
		if(!m_bEnable)
			return;
		
		if(!StoryRuntime.Get().IsLock(name))
		{
			StorySystem.SendGameMessage(name);
			SceneManage.PlayClick();
			m_bIsTouch = true;

			if (m_CBOnClick != null)
				m_CBOnClick(m_nButton);
		}
	}
}
