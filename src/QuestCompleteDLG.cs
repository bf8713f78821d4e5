/*
 * Shows a quest-complete popup with the quest name passed to SetData, which must run before Start
 * for the name to appear. Pressing OK plays the end animation. When ActivityResult reports no
 * quest notification, OK first calls UpdateJustFinishQuest and plays the animation only after the
 * reply has status "1" and its data is saved. Update destroys the popup once the end state is
 * nearly finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestCompleteDLG : MonoBehaviour
{

	TypogenicText m_text_questname;
	HudInput m_btOk;
	string m_strQuestName = string.Empty;
	bool m_bClose = false;

	Animator m_anim = null;

	void Start () {
		m_text_questname = transform.Find ("popup/popUp_quest/icon/text_questname").GetComponent<TypogenicText>();
		m_btOk = transform.Find ("popup/popUp_quest/bt_ok/bt_ok").GetComponent<HudInput>();
		m_btOk.SetMouseUpCallback(delegate(GameObject go) {
			OnClose();
		});

		m_anim = GetComponentInChildren<Animator>();

		m_text_questname.Text = m_strQuestName;
	}

	void Update () {
		if(m_bClose){
			AnimatorStateInfo clipInfo = m_anim.GetCurrentAnimatorStateInfo(0);
			if (clipInfo.IsName("end")) {
				// Destroys the popup once the end state's normalized time reaches 0.98, just short
				// of 1.
				if(m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98f){
					Destroy(gameObject);
				}
			}
		}
	}

	void OnClose()
	{

		if (ActivityResult.Obj.IsNoQuestNoti())
		{
			CallService.Use(this).UpdateJustFinishQuest(CBJustFinishQuest);
		}
		else
		{
			m_anim.Play("end");
			m_bClose = true;
		}
	}

	void CBJustFinishQuest(bool bAccess, string strResult) {
		if (bAccess) {
			LitJson.JsonReader jsonReader = new LitJson.JsonReader (strResult);
			LitJson.JsonData result = LitJson.JsonMapper.ToObject (jsonReader);
			if (result ["status"].ToString () == "1") {
				LitJson.JsonData jdResult = result ["data"];
				GamePlay.data.UpdateGameSave (jdResult, true);
				try{
					m_anim.Play("end");
				}catch(System.NullReferenceException) {
					Destroy(transform.gameObject);
				}
				m_bClose = true;
			}
			else {
				GameUtil.ShowMessageBox ("ERROR", result ["friendly_msg_en"].ToString (), null, "UI_12");
			}

		} 
		else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	internal void SetData(string strQuest, Camera cam) {
		GetComponent<Canvas>().worldCamera = cam;
		m_strQuestName = strQuest;
	}
}
