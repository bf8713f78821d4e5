/*
 * Shows or hides a check mark on a clickable object. A click flips SELECTED, which flags a refresh
 * only when the value really changes, and the next Update shows or hides the "true_sign" child to
 * match before the stored callback receives this object.
 */
using System;
using UnityEngine;

public partial class GameCheckBox : MonoBehaviour
{


    Action<GameObject> m_acOnClick;

    
    public bool SELECTED
    {
        get { return m_bSelected; }
        set
        {
            if (m_bSelected != value)
            { bUpdate = true; }
            m_bSelected = value;
        }
    }


    public void SetACOnClick(Action<GameObject> acOnClick)
    { m_acOnClick = acOnClick; }

    private void Start()
    {
        transform.Find("true_sign").gameObject.SetActive(m_bSelected);
    }

    private void Update()
    {
        if (bUpdate)
        {
            bUpdate = false;
          
            transform.Find("true_sign").gameObject.SetActive(m_bSelected);

        }
    }

    private void OnMouseUpAsButton()
    {
        // A click that arrives while the box is disabled, or while story, loading or purchase work
        // is running, is dropped without a sound or a toggle.
        if (!m_bEnable || StoryRuntime.Get().IsTalking() ||
            CallService.Use(this).IsLoading() || Purchase.IsPurchaseWorking())
            return;

        SceneManage.PlayClick();

        SELECTED = !SELECTED;

        if (m_acOnClick != null)
        { m_acOnClick(gameObject); }
    }
}
