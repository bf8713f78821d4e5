/*
 * Menu button that acts on a click only if it is enabled and the story runtime has not locked its
 * object name. It then sends the name as a story message, plays a click sound, sets the touch flag
 * and passes m_nButton to m_CBOnClick.
 */
using UnityEngine;
using System;

public class MenuButton : MonoBehaviour
{

    public int m_nButton = 0;
    public bool m_bEnable = true;
    private bool m_bIsTouch;

    internal Action<int> m_CBOnClick;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    public Vector3 GetPos()
    {
        Vector3 pos = transform.position;
        return pos;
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
        // Consumes the click flag: returns true once per click, then false until the next one.
        if (m_bIsTouch) { m_bIsTouch = false; return true; }
        return false;

    }
    void OnEnable()
    {
        m_bIsTouch = false;
    }
    void OnMouseUpAsButton()
    {
        if (!m_bEnable)
            return;
        if (!StoryRuntime.Get().IsLock(name))
        {
            StorySystem.SendGameMessage(name);
            SceneManage.PlayClick();
            m_bIsTouch = true;
            if (m_CBOnClick != null)
                m_CBOnClick(m_nButton);
        }
    }
}
