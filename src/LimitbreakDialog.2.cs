/*
 * A closable popup: the OK button plays the "end" animation, and Update destroys the dialog once
 * that clip has almost finished.
 */
using UnityEngine;

public partial class LimitbreakDialog : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        m_btOk = transform.Find("popup/popUp_/bt_ok/bt_ok").GetComponent<HudInput>();
        m_btOk.SetMouseUpCallback((GameObject go) =>
        {
            OnClose();
        });
        m_anim = GetComponentInChildren<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bClose)
        {
            AnimatorStateInfo ainfo = m_anim.GetCurrentAnimatorStateInfo(0);
            if (ainfo.IsName("end"))
            {
                // Waiting for 98% of the end clip lets it play out. The "congrat_end" story
                // message is sent just before the dialog is destroyed.
                if (m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98f)
                {
                    StorySystem.SendGameMessage("congrat_end");
                    Destroy(gameObject);
                }
            }
        }
    }

    void OnClose()
    {
        m_anim.Play("end");
        m_bClose = true;
    }

    internal void SetData(Camera cam)
    {
        GetComponent<Canvas>().worldCamera = cam;
    }
}
