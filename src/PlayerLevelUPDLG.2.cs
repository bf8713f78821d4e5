/*
 * Shows the player level-up popup with the user's display name and the level string passed to
 * SetData. On OK it clears the matching VIP or normal level-up flag in ActivityResult and plays
 * the end animation. Update then waits for that animation to finish before it opens the follow-up
 * bonus dialog and destroys the popup.
 */
using UnityEngine;

public partial class PlayerLevelUpDLG : MonoBehaviour
{
    void Start()
    {
        m_btOk = transform.Find("popup/popUp_playerLV/bt_ok/bt_ok").GetComponent<HudInput>();
        m_textName = transform.Find("popup/popUp_playerLV/icon/text_").GetComponent<TypogenicText>();
        m_textLv = transform.Find("popup/popUp_playerLV/icon/text_lv").GetComponent<TypogenicText>();

        m_btOk.SetMouseUpCallback(t =>
        {
            OnClose();
        });

        m_anim = GetComponentInChildren<Animator>();

        m_textName.Text = UserDetails.get().display_name;
        // m_strLV is read here, so SetData has to run before this Start for the level text to
        // appear.
        m_textLv.Text = m_strLV;
    }

    void atl(GameObject go)
    {
        OnClose();
    }

    private void OnClose()
    {
        if (m_bVip == true)
        {
            ActivityResult.Obj.ResetVipLevelUp();
        }
        else
        {
            ActivityResult.Obj.ResetLevelUp();
        }
        m_anim.Play("end");

        m_bClose = true;
    }

    void Update()
    {
        if (m_bClose == true)
        {
            var anim = m_anim.GetCurrentAnimatorStateInfo(0);
            // Checking the state name first keeps the progress test from reading the state that
            // played before the switch to end. A normalised time of 0.98 counts as finished.
            if (anim.IsName("end") == true)
            {
                if (m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98)
                {
                    if(m_bVip == false)
                    {
                        GameUtil.ShowPlayerLevelUpBonus();
                    }
                    else
                    {
                        // The VIP reward is handed to the bonus dialog and then set to null so it
                        // is shown once. With no reward, no VIP dialog opens, though the popup is
                        // still destroyed.
                        if (ActivityResult.Obj.m_jsVipReward != null)
                        {
                            GameDialog oDlg = GameUtil.ShowPlayerVipLevelUpBonus();
                            oDlg.GetComponent<GiftAllItemShow>().InitDataArray(ActivityResult.Obj.m_jsVipReward);
                            ActivityResult.Obj.m_jsVipReward = null;
                        }
                    }
                    GameObject.Destroy(gameObject);
                }
            }
        }


    }

    internal void SetData(string strLV, Camera cam)
    {
        GetComponent<Canvas>().worldCamera = cam;
        m_strLV = strLV;
    }
}
