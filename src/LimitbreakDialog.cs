/*
 * Popup whose OK button plays the animator's "end" state. Update then waits until that state is at
 * least 98% through before sending the "congrat_end" story message and destroying the dialog.
 */
using UnityEngine;
using LitJson;

public class LimitbreakDialog : MonoBehaviour 
{
    HudInput m_btOk;
    Animator m_anim;
    bool m_bClose;
    // Use this for initialization
    void Start () 
    {
        m_btOk = transform.Find ("popup/popUp_/bt_ok/bt_ok").GetComponent<HudInput>();
        m_btOk.SetMouseUpCallback (( GameObject go ) => 
                               {
            OnClose();
        });
        m_anim = GetComponentInChildren<Animator>();
    }

    void Update()
    {
        if (m_bClose) {
            AnimatorStateInfo asi = m_anim.GetCurrentAnimatorStateInfo(0);
            if (asi.IsName("end")) {
                if (m_anim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.98f) {
                    StorySystem.SendGameMessage ("congrat_end");
                    Destroy (gameObject);
                }
            }

        }
    }

    void OnClose()
    {
        m_anim.Play ("end");
        m_bClose = true;
    }

    /// <summary>
    /// Sets the camera this object's Canvas renders with, so a Canvas must be attached.
    /// </summary>
    internal void SetData(Camera cam)
    {
        GetComponent<Canvas> ().worldCamera = cam;
    }
}
