/*
 * Menu button that fades to the zodiac scene on click. It acts only when enabled and when the
 * story runtime has not locked its object name, and it first sends that name as a story message
 * and plays a click sound.
 */
using UnityEngine;
using System;

public class MenuButtonZodiac : MonoBehaviour
{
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
            SceneManage.SetNextSceneNameFade("SceneZodiac");
        }
    }
}
