/*
 * Player HUD panel that shows level progress on an experience gauge and the current team's battle
 * power, opens an option dialog when the avatar is clicked, and forwards named button messages to
 * a callback set by SetBtCallBack unless the story runtime reports them locked.
 */
using UnityEngine;
using System;

public class PlayerConsole : MonoBehaviour {

	Guage m_ExpGuage;
	Action<string> m_cbBTN;
	Action m_cbLogOut;
	internal Action m_cbCredit;
	GameObject m_goOption;

	void Start() {
		if (!ABLoader.IsReady ()) {
			return;
		}
		m_ExpGuage = transform.Find ("playerConsole/expBG").GetComponent<Guage> ();

		int currentLevel = GamePlay.data.Player.CurrentLevel();
		int minExp = 0;
		// Level 1 starts counting from 0 exp; higher levels use ExpTable[level - 2] as the
		// floor.
		if (currentLevel - 2 < 0) {
			minExp = 0;
		} else {
			minExp = GamePlay.data.Player.ExpTable[currentLevel - 2];
		}
		// The gauge shows progress within the current level: with EXP 150, NextExp 300 and a floor
		// of 100, it shows 50 of 200.
		m_ExpGuage.SetValue(GamePlay.data.Player.EXP - minExp, GamePlay.data.Player.NextExp - minExp, 1);
		UpdateBattlePower ();

		HudInput avatar = transform.Find ("playerConsole/avatar").GetComponent<HudInput> ();
		if (avatar != null) {
			avatar.SetMouseUpCallback(OnClickAvatar);
		}
	}

	public void UpdateBattlePower(){
		Transform trBattlePower = transform.Find ("playerConsole/battlePower");
		if (trBattlePower != null) {
			trBattlePower.GetComponent<TextMesh> ().text = "<color=#b2eb5c>" + GameUtil.TEXT ("battle_power") + "</color> : <color=#ffffff>" + GamePlay.GetCurrentTeam ().GetBattlePower () + "</color>";
		}
	}

	void OnClickAvatar(GameObject go){
		m_goOption = (GameObject)GameObject.Instantiate (Resources.Load("UI/optionSetting/option_setting"));
		m_goOption.GetComponent<OptionSetting> ().m_acLogOut = m_cbLogOut;
		m_goOption.GetComponent<OptionSetting>().m_acCredit = m_cbCredit;
		// Parented under this console; IsShowOption reports true until this object is destroyed,
		// since Unity's null comparison treats destroyed objects as null.
		m_goOption.transform.parent = transform;
	}

	void Update() {
		if (!ABLoader.IsReady ()) {
			return;
		}
	}

	internal bool IsShowOption()
	{
		if (m_goOption != null) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Until this is called, OnBTClick drops every message.
	/// </summary>
	public void SetBtCallBack(Action<string> cb, Action cbLogOut){
		m_cbBTN = cb;
		m_cbLogOut = cbLogOut;
	}

	public void OnBTClick(string strMsg){
		if (StoryRuntime.Get().IsLock(strMsg) == false && m_cbBTN != null) {
			m_cbBTN(strMsg);
		}
	}
}
