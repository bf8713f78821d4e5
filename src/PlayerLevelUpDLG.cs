/*
 * Player or VIP level-up popup that shows the user's display name and a level string. SetData must
 * run before Start, because Start copies m_strLV into the label. Closing resets the matching
 * level-up state on ActivityResult.Obj, plays "end", and Update waits for that animation to finish
 * before opening the follow-up dialog and destroying the popup.
 */
using UnityEngine;

public class PlayerLevelUpDLG : MonoBehaviour
{
    TypogenicText m_text_questname;

    HudInput m_btOk;

    TypogenicText m_textName;

    TypogenicText m_textLv;

    Animator m_anim;

    bool m_bClose = false;

    public bool m_bVip = false;

    string m_strLV = string.Empty;
    // Use this for initialization
    void Start()
    {
        m_btOk = transform.Find("popup/popUp_playerLV/bt_ok/bt_ok").GetComponent<HudInput>();
        m_btOk.SetMouseUpCallback(delegate (GameObject go)
        {
            OnClose();
        });

        m_textName = transform.Find("popup/popUp_playerLV/icon/text_").GetComponent<TypogenicText>();
        m_textLv = transform.Find("popup/popUp_playerLV/icon/text_lv").GetComponent<TypogenicText>();
        m_anim = gameObject.GetComponentInChildren<Animator>();

        m_textName.Text = UserDetails.get().display_name;
        m_textLv.Text = m_strLV;
    }

    // Update is called once per frame
    void Update()
    {
        // Waits until the "end" state has played at least 98 percent of its length, so the
        // follow-up dialog opens only as the popup finishes.
        if (m_bClose)
        {
            AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
            if (info.IsName("end"))
            {
                if (m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98f)
                {
                    if (m_bVip)
                    {
                        if (ActivityResult.Obj.m_jsVipReward != null)
                        {
                            GameDialog dialog = GameUtil.ShowPlayerVipLevelUpBonus();
                            dialog.GetComponent<GiftAllItemShow>().InitDataArray(ActivityResult.Obj.m_jsVipReward);
                            // Clearing the stored reward stops the same VIP reward from being
                            // shown by a later popup.
                            ActivityResult.Obj.m_jsVipReward = null;
                        }
                    }
                    else
                        GameUtil.ShowPlayerLevelUpBonus();

                    Destroy(this.gameObject);
                }
            }
        }
    }

    void OnClose()
    {
        if (m_bVip)
            ActivityResult.Obj.ResetVipLevelUp();
        else
            ActivityResult.Obj.ResetLevelUp();
        m_anim.Play("end");
        m_bClose = true;
    }

    /// <summary>
    /// Called after instantiation and before Start runs, to set the canvas camera and the level
    /// text that Start displays.
    /// </summary>
    internal void SetData(string strLV, Camera cam)
    {
        GetComponent<Canvas>().worldCamera = cam;
        m_strLV = strLV;
    }
}
