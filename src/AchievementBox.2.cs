/*
 * Drives a three-tab panel (daily quests, quests, achievements) that lists event rows inside a
 * draggable list. Start runs only once the loader is ready; until then Update keeps retrying it
 * while m_btType is still null. Start requests achievement data through CallService, and
 * CBGetAchievementDone stores the "event" part in m_jsEvent and builds the rows. Switching tabs or
 * accepting an item rebuilds the rows from m_jsEvent. The close button invokes the callback given
 * to SetCloseCB and then destroys the panel.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public partial class AchievementBox : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Nothing is set up when the loader is not ready; Update runs this setup once the loader
		// becomes ready, so no field is used before it exists.
		if(!ABLoader.IsReady())
			return;
		// Holds the AchievementBar rows now on screen, so UpdateItemSlot can destroy them before
		// building new ones.
		m_arrItemIcon = new ArrayList();
		m_Drag = transform.Find("list").GetComponent<Drag>();

		m_btBack = transform.Find("bt_close").GetComponent<HudInput>();



		m_StartPos = new Vector3[3];
		m_StartPos[0] = m_Drag.m_startPos.position;
		m_StartPos[1] = m_Drag.m_startPos.position;
		m_StartPos[2] = m_Drag.m_startPos.position;

		m_btType = new HudInput[3];
		m_btType[0] = transform.Find("bt_dailyquest").GetComponent<HudInput>();
		m_btType[1] = transform.Find("bt_quest").GetComponent<HudInput>();
		m_btType[2] = transform.Find("bt_achievement").GetComponent<HudInput>();
		

		// The row step is the y gap between two marker objects; with marker y values 1.0 and 0.7
		// it is -0.3, so each later row sits 0.3 lower.
		vecIconPos1 = transform.Find("list/list_pos_1").position;
		vecIconPos2 = transform.Find("list/list_pos_2").position;
		fItemSpaceY = vecIconPos2.y - vecIconPos1.y;

		// The markers are only hidden, and Transform.Find still finds inactive children, so
		// UpdateItemSlot can read them again.
		transform.Find("list/list_pos_1").gameObject.SetActive( false );
		transform.Find("list/list_pos_2").gameObject.SetActive( false );

		m_ItmShow = null;

		
		// The list is built only in this callback, which is why Update checks m_jsEvent for null
		// before rebuilding on a tab switch.
		CallService.Use(this).GetAchievement(CBGetAchievementDone);

		UpdateButtonType ();
	}

	void UpdateButtonType()
	{
		// The tab whose index equals m_nType is drawn white and every other tab grey.
		for (int s = 0; s < m_btType.Length; s++) {
			
			// Selected tab
			if (m_nType == s) {
				GameUtil.UpdateBtnSelected (m_btType [s], Color.white);
	
			}
			// Other tabs
			else {
				GameUtil.UpdateBtnSelected (m_btType [s], Color.grey);
			}
		}
	}	
	
	// Update is called once per frame
	void Update () {

		if(!ABLoader.IsReady())
			return;
		// A null m_btType means Start returned early on an earlier frame, so setup is run here
		// instead.
		if (m_btType == null)
			Start ();
		// While a request is loading, tab presses are cleared and skipped, so they do not act once
		// loading ends.
		if (CallService.Use(this).IsLoading ()) {
			for (int i = 0; i < m_btType.Length; i++)
				m_btType [i].ClearBtn ();
			return;
		}
	
		if(m_btBack.Up)
		{
			m_acClose();
			Destroy(gameObject);
		}

		for (int i = 0; i < m_btType.Length; i++) {
			// Pressing the tab that is already selected does not rebuild the list.
			if (m_btType [i].Up && m_nType != i) {
				m_nType = i;

				UpdateButtonType();

				if (m_jsEvent != null)
					UpdateItemSlot();
			}
			m_btType [i].ClearBtn ();
		}

		m_btBack.ClearBtn ();
	}

	void CBGetAchievementDone( bool bAccess , string result )
	{
		if(bAccess)
		{
			JsonReader r = new JsonReader(result);
			JsonData s = JsonMapper.ToObject(r);
			// Only status "1" updates the save and the list; any other status changes nothing and
			// shows no message.
			if(s["status"].ToString() == "1")
			{
				JsonData data = s["data"];
				GamePlay.data.UpdateGameSave(data,true);
				m_jsEvent = data["event"];

				UpdateItemSlot();
			}
		}else
		{
			// A failed server call shows an error box and leaves the current list as it is.
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),null,"UI_12");
		}
	}

	public void UpdateItemSlot()
	{
		m_Drag.SetStart();
		m_Drag.DragReady();
		
		
		
		// The markers are children of the dragged list, so their positions are read again after
		// SetStart has reset it.
		vecIconPos1 = transform.Find("list/list_pos_1").position;
		vecIconPos2 = transform.Find("list/list_pos_2").position;
		fItemSpaceY = vecIconPos2.y - vecIconPos1.y;

		int count = 0;
		int i;
		
		for(i = 0 ; i < m_arrItemIcon.Count ; ++i)
		{
			AchievementBar script = (AchievementBar)m_arrItemIcon[i];
			Destroy(script.gameObject);
		}
		
		m_arrItemIcon.Clear();

		// Maps the tab index to its key in the event data; daily quests is the default.
		string strEventMode = "daily_quest_event";
		if (m_nType == 0)
			strEventMode = "daily_quest_event";
		if (m_nType == 1)
			strEventMode = "quest_event";
		if (m_nType == 2)
			strEventMode = "achievement_event";

		NotiIcon iconDailyquest = transform.Find("bt_dailyquest/icon_noti").GetComponent<NotiIcon> ();
		NotiIcon iconQuest = transform.Find("bt_quest/icon_noti").GetComponent<NotiIcon> ();
		NotiIcon iconAchievement = transform.Find("bt_achievement/icon_noti").GetComponent<NotiIcon> ();


		int nDailyQuestRemain = m_jsEvent["daily_quest_event"].Count;
		int nQuestRemain = m_jsEvent["quest_event"].Count;
		int nAchievementRemain = m_jsEvent["achievement_event"].Count;

		// Each badge stays hidden unless its remain key is present, in which case it shows that
		// value parsed as an int.
		iconDailyquest.gameObject.SetActive (false);
		iconQuest.gameObject.SetActive (false);
		iconAchievement.gameObject.SetActive (false);

		if (GameUtil.JsonDataContainsKey (m_jsEvent , "dq_remain")) {
			iconDailyquest.gameObject.SetActive (true);
			iconDailyquest.SetManualCount (int.Parse (m_jsEvent ["dq_remain"].ToString ()));
		}

		if (GameUtil.JsonDataContainsKey (m_jsEvent , "q_remain")) {
			iconQuest.gameObject.SetActive (true);
			iconQuest.SetManualCount (int.Parse (m_jsEvent ["q_remain"].ToString ()));
		}

		if (GameUtil.JsonDataContainsKey (m_jsEvent , "ac_remain")) {
			iconAchievement.gameObject.SetActive (true);
			iconAchievement.SetManualCount (int.Parse (m_jsEvent ["ac_remain"].ToString ()));
		}



		JsonData ItemNow = m_jsEvent[strEventMode];
		float fBottom = 0;
		float m_fItemHeight = 0;
		for(i = 0 ; i < ItemNow.Count ; ++i)
		{
			GameObject slot_item = (GameObject)Object.Instantiate(Resources.Load("UI/event/AchievementBar"));
			AchievementBar script = slot_item.GetComponent<AchievementBar>();
			if(m_nType == 0)
				script.m_strMode = "daily_mission";
			if(m_nType == 1)
				script.m_strMode = "quest_events";
			if(m_nType == 2)
				script.m_strMode = "achievement";
			
			Vector3 vecIconPos = vecIconPos1;
			script.transform.parent = m_Drag.transform;
			
			GameUtil.ChangeLayers(m_Drag.gameObject.layer,script.gameObject);
			// Row i is placed at the first marker plus i times the row step, with z lowered by
			// 0.01.
			vecIconPos.y += fItemSpaceY*count;
			vecIconPos.z -= 0.01f;
			script.transform.position = vecIconPos;
			
			script.Init(ItemNow[i]);
			// Accepting an item hands new event data to CBAcceptItem, which replaces m_jsEvent and
			// rebuilds the list.
			script.SetAcceptCallBack(CBAcceptItem);
			
			m_arrItemIcon.Add(script);
			
			m_fItemHeight = script.Bottom();
			fBottom = vecIconPos.y - script.Bottom();
			
			++count;
		}
		// Sets how far the list may be dragged from the last row's bottom. With fBottom -2.0,
		// height 0.4 and list y 0.5 this gives -2.0 - 0.1 + 0.2 - 0.5 = -2.4; with no rows both
		// values stay 0.
		m_Drag.vMaxPos.y = fBottom - 0.1f +  m_fItemHeight / 2  - m_Drag.transform.position.y;
	}

	/// <summary>
	/// Update calls m_acClose without a null check, so this must be set before the close button is
	/// used.
	/// </summary>
	public void SetCloseCB(System.Action ac)
	{
		m_acClose = ac;
	}

	void CBAcceptItem( JsonData jsEvent  )
	{
		m_jsEvent = jsEvent;
		UpdateItemSlot();
	}


}
