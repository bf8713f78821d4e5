/*
 * Shows a quest-complete popup and closes it with an end animation. Start wires the OK button to
 * OnClose and writes the name stored by SetData, so SetData must run before Start. OnClose either
 * plays the end animation directly or, when IsNoQuestNoti is true, first reports through
 * UpdateJustFinishQuest. Update destroys the object once the end state is nearly finished.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class QuestCompleteDLG : MonoBehaviour
{
	private void Start()
	{
		m_text_questname = transform.Find("popup/popUp_quest/icon/text_questname").GetComponent<TypogenicText>();
		m_btOk			= transform.Find("popup/popUp_quest/bt_ok/bt_ok").GetComponent<HudInput>();

		m_btOk.SetMouseUpCallback((GameObject go) => {
			OnClose();
		});

		m_anim = GetComponentInChildren<Animator>();
		
		m_text_questname.Text = m_strQuestName;
	}

	void Update()
	{
		if(m_bClose == true)
		{
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);

			if(info.IsName("end"))
			{
				// normalizedTime counts whole passes of the clip, so 0.98 is reached just before
				// the end clip's first pass completes.
				if(m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98f)
				{
					Destroy(this.gameObject);
				}
			}
		}
	}

	void OnClose()
	{
		if(ActivityResult.Obj.IsNoQuestNoti() == true)
		{
			CallService.Use(this).UpdateJustFinishQuest(CBJustFinishQuest);
		}
		else
		{
			m_anim.Play("end");
			m_bClose = true;
		}
	}

	void CBJustFinishQuest(bool bAccess, string strResult)
	{
		if(bAccess == true)
		{
			LitJson.JsonReader reader = new LitJson.JsonReader(strResult);
			LitJson.JsonData data = LitJson.JsonMapper.ToObject(reader);

			// Only a status of 1 updates the save and closes; any other status shows the server's
			// message and leaves the popup open.
			if(data["status"].ToString() == "1")
			{
				LitJson.JsonData result = data["data"];

				GamePlay.data.UpdateGameSave(result, true);

				try{
					m_anim.Play("end");
				}catch(System.NullReferenceException) {
					Destroy(this.gameObject);
				}

				m_bClose = true;
			}
			else
			{
				GameUtil.ShowMessageBox("ERROR", data["friendly_msg_en"].ToString() , null , "UI_12");
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail") , null , "UI_12");
		}
	}

	internal void SetData(string strQuest, Camera cam)
	{
		GetComponent<Canvas>().worldCamera = cam;
		m_strQuestName = strQuest;
	}
} // class QuestCompleteDLG
