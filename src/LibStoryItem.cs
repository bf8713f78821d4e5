/*
 * Fills one story row of the library list from its index: localized act and section titles in
 * upper case, the matching picture, and whether the row is shown and clickable based on story
 * progress.
 */
using UnityEngine;

public class LibStoryItem : GameListItem {
	void Start () {
	}

	void Update () {
	}

	public void SetDataShow(int nId){
		string strActName = GameUtil.TEXT ("lib_story_act_name_" + nId).ToUpper ();
		string strSecName = GameUtil.TEXT ("lib_story_sec_name_" + nId).ToUpper ();
		TypogenicText textAct = transform.Find ("bar/text_act").GetComponent<TypogenicText> ();
		TypogenicText textActName = transform.Find ("bar/text_act_name").GetComponent<TypogenicText> ();
		textAct.Text = strActName;
		textActName.Text = strSecName;
		transform.Find ("bar/pic_0").gameObject.SetActive (false);
		transform.Find ("bar/pic_1").gameObject.SetActive (false);
		transform.Find ("bar/pic_2").gameObject.SetActive (false);
		transform.Find ("bar/pic_" + nId).gameObject.SetActive (true);

		// Row 0 is always available; row 1 needs game switch 0 above 39 and row 2 above 51, so a
		// switch value of 45 shows rows 0 and 1 and hides row 2.
		bool bEnable = true;
		if (nId == 1) {
			bEnable = (GamePlay.data.Player.GetGameSwitch (0) > 39);
		} else if (nId == 2) {
			bEnable = (GamePlay.data.Player.GetGameSwitch (0) > 51);
		}
		if (bEnable) {
			gameObject.SetActive(true);
			GetComponent<HudInput>().m_bEnable = true;
			GameUtil.UpdateBtnSelected(gameObject, GameUtil.colorEnable, true);
		}
		else {
			gameObject.SetActive(false);
			GetComponent<HudInput>().m_bEnable = false;
			GameUtil.UpdateBtnSelected(gameObject, GameUtil.colorDisable, true);
		}
	}
}
