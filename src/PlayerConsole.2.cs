/*
 * Drives the player console HUD. On start it fills the experience bar and the battle-power label,
 * and it hooks the avatar so a click opens an option panel. Button messages are passed to the
 * callback given through SetBtCallBack unless the story runtime locks that message. Start and
 * Update return at once until ABLoader reports ready.
 */
using UnityEngine;
using System;
public partial class PlayerConsole : MonoBehaviour
{
    private void Start()
    {
		if(ABLoader.IsReady() == false)
				return;
        m_ExpGuage = transform.Find("playerConsole/expBG").GetComponent<Guage>();

        int oldValue = 0;

        int curLevel = GamePlay.data.Player.CurrentLevel();

       
        // The bar shows progress within the current level, using ExpTable[level - 2] as its base.
        // For example, at level 3 with EXP 150, ExpTable[1] = 100 and NextExp 300, the gauge gets
        // 50 of 200. Levels 1 and 2 use 0 as the base.
        if (curLevel - 2 <= 0)
        {
            oldValue = 0;
        }
        else
        {
            oldValue = GamePlay.data.Player.ExpTable[curLevel - 2];
        }

        m_ExpGuage.SetValue(GamePlay.data.Player.EXP - oldValue, GamePlay.data.Player.NextExp - oldValue, 1);

        UpdateBattlePower();


        HudInput curAvatar = transform.Find("playerConsole/avatar").GetComponent<HudInput>();

        if (curAvatar != null)
        {
            curAvatar.SetMouseUpCallback(OnClickAvatar);
        }
    }

    public void UpdateBattlePower()
    {
        Transform trPower = transform.Find("playerConsole/battlePower");

        if (trPower != null)
        {
            trPower.GetComponent<TextMesh>().text = "<color=#b2eb5c>" + GameUtil.TEXT("battle_power") + "</color> : <color=#ffffff>" + GamePlay.GetCurrentTeam().GetBattlePower() + "</color>";
        }
    }

    private void OnClickAvatar(GameObject go)
    {
        // Each click spawns a new panel and overwrites m_goOption, which is what IsShowOption
        // checks. Unity compares a destroyed object as null, so IsShowOption turns false once the
        // panel is gone.
        m_goOption = GameObject.Instantiate(Resources.Load("UI/optionSetting/option_setting")) as GameObject;

        m_goOption.GetComponent<OptionSetting>().m_acLogOut = m_cbLogOut;
        m_goOption.GetComponent<OptionSetting>().m_acCredit = m_cbCredit;

        m_goOption.transform.parent = transform;
    }

    private void Update()
    {
		if(ABLoader.IsReady() == false)
				return;
    }

    internal bool IsShowOption()
    {
        if (m_goOption != null)
        {
            return true;
        }
        return false;
    }

    public void SetBtCallBack(Action<string> cb,Action cbLogOut)
    {
        m_cbBTN = cb;
        m_cbLogOut = cbLogOut;
    }

    public void OnBTClick(string strMsg)
    {
        if (StoryRuntime.Get().IsLock(strMsg))
            return;

        if (m_cbBTN != null)
            m_cbBTN(strMsg);
    }
}
