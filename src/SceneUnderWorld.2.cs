/*
 * Underworld gate screen that runs in stages tracked by m_nState. At 0 it waits for the
 * underworld_banner bundle, retrying on every failure. At 1 it waits for the service to go idle,
 * then requests the area list that fills the gate list. At 2 it runs normal screen logic. Clicking
 * a gate requests that gate's stage list, and the reply either opens an UnderWorldListBox or, for
 * unopened mode 1 or 2 gates, offers a key or diamonds. Confirming re-sends the same gate request
 * with a higher confirm value. m_nGateId and m_jsArea link a click to its reply.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;

public class SceneUnderWorld : SceneManage {

	private GameObject m_PrepareBattle;
	private int m_nState = 0;
	private GateListView m_gateList;
	private int m_nGateId;
	private double[] m_expireDate;
	private GameObject m_UnderWorldListBox;
	private ChatBox m_chatBox;
	private string m_strGateSelected;
	private JsonData m_jsArea;
	private int m_nMode;
	/// <summary>
	/// -1 means no gate has been clicked yet. m_expireDate holds one expiry per gate index, so it
	/// covers gate ids 0 to 6.
	/// </summary>
	public SceneUnderWorld(){
		m_nGateId = -1;
		m_expireDate = new double[7];
	}

	public override void Start () {
		base.Start();

		if(!ABLoader.IsReady())return;

		GamePlay.m_jsRival = null;
		GamePlay.m_jsFriendUse = null;
		m_PrepareBattle = transform.Find("UnderWorldPrepareBattleWindows").gameObject;
		m_PrepareBattle.gameObject.SetActive(false);

		m_gateList = transform.Find("underworldMain/gate_list").GetComponent<GateListView> ();
		m_gateList.SetOnGateClick (OnGateClick);

		PlayBGMusic ("arenaMain", true);
		m_bMainSceneInit = true;
		SceneBattle.s_strFromScene = "SceneUnderWorld";

		UIBattleMoney.ResetGoldGet ();
		StoryRuntime.Get().RunStory();

		HudInput hi;
		hi = transform.Find("Canvas/bottom_left/bt_underworld_back").GetComponent<HudInput>();
		hi.SetMouseUpCallback(OnBtCloseClick);

		// Replaces the scene's chat box with a runtime instance from Resources that reuses the
		// scene canvas's camera. The new instance is named "ChatBox" so that ShowChat's lookup
		// finds it.
		GameObject ChatBoxObject = transform.Find ("ChatBox").gameObject;
		Canvas cv = ChatBoxObject.GetComponent<Canvas> ();
		Camera cm = cv.worldCamera;

		GameObject ChatBoxRuntime = (GameObject)Instantiate(Resources.Load ("UI/chat/ChatBox"));

		cv = ChatBoxRuntime.GetComponent<Canvas> ();
		cv.worldCamera = cm;

		ChatBoxRuntime.transform.parent = transform;
		ChatBoxRuntime.name = "ChatBox";
		ChatBoxRuntime.SetActive (false);

		Destroy (ChatBoxObject);

		hi = transform.Find("PlayerConsole/bt_chat").GetComponent<HudInput>();
		hi.SetMouseUpCallback((GameObject g) => { ShowChat(); });



		// State stays 0 until OnPrepareDone moves it to 1.
		m_nState = 0;
		StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress(
			"underworld_banner",
			OnPrepareDone, OnPrepareFail));
	}

	/// <summary>
	/// Suspends dragging on the gate list and any open stage box while chat is shown. The chat
	/// box's OnClose turns dragging back on.
	/// </summary>
	private void ShowChat () {

		m_gateList.m_Drag.bProcess = false;
		if (m_UnderWorldListBox != null) {
			m_UnderWorldListBox.GetComponent<UnderWorldListBox> ().m_Drag.bProcess = false;
		}

		m_chatBox = transform.Find ("ChatBox").GetComponent<ChatBox> ();
		m_chatBox.gameObject.SetActive (true);
		m_chatBox.OnClose = () => {
			m_gateList.m_Drag.bProcess = true;
			if (m_UnderWorldListBox != null) {
				m_UnderWorldListBox.GetComponent<UnderWorldListBox> ().m_Drag.bProcess = true;
			}
		};

	}

	private void OnPrepareDone()
	{
		m_nState = 1;
	}

	/// <summary>
	/// Retries the same preparation with the same callbacks, so state stays 0 until a preparation
	/// succeeds.
	/// </summary>
	private void OnPrepareFail()
	{
		StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress(
			"underworld_banner",
			OnPrepareDone, OnPrepareFail));
	}

	protected override void Update () {
		if(!ABLoader.IsReady())return;

		base.Update ();
		if (m_nState == 0) {
			return;
		} else if (m_nState == 1) {
			// Switching to state 2 before the request is sent means the area list is requested
			// only once.
			if (CallService.Use (this).IsLoading () == false) {
				m_nState = 2;
				CallService.Use (this).UnderWorldAreaList (UnderWorldAreaDone);
			}
		}else{
			// Shows the quest-complete dialog only when nothing else is up or pending.
			// ShowOfferDialog is evaluated last, so it is called only after every other condition
			// holds.
			if(!m_PrepareBattle.gameObject.activeSelf && 
				m_UnderWorldListBox == null &&
				GameUtil.gd == null &&
				m_DailyBonusDlg == null &&
				Purchase.IsPurchaseWorking() == false &&
				CallService.Use(this).IsLoading()==false &&
				ShowOfferDialog()==false){
				ShowQuestCompleteDlg();
			}

			// While the prepare dialog is hidden, stage-box dragging follows chat visibility: off
			// while chat is shown, on otherwise.
			if (!m_PrepareBattle.gameObject.activeSelf) {
				bool bDragProcess = true;
				if (m_chatBox != null && m_chatBox.gameObject.activeSelf) {
					bDragProcess = false;
				}

				if (m_UnderWorldListBox != null) {
					m_UnderWorldListBox.GetComponent<UnderWorldListBox> ().m_Drag.bProcess = bDragProcess;
				}
			}

			StoryRuntime.Get().Update();
		}
	}

	public void OnGateClick(int nId)
	{
		// Ignores clicks while a request is in flight or while a stage box is already open.
		if (CallService.Use (this).IsLoading () || m_UnderWorldListBox != null) {
			return;
		}

		m_nGateId = nId;
		CallAPIGate (0);
	}

	/// <summary>
	/// nConfirm is 0 for a plain gate click, 1 after a key confirmation and 2 after a diamond
	/// confirmation. Any positive value also plays the unlock sound. The gate title is kept in
	/// upper case for the stage box header.
	/// </summary>
	private void CallAPIGate(int nConfirm){
		if (nConfirm > 0) {
			SceneManage.PlaySound ("unlockGate", false);
		}
		if (m_nGateId > -1) {
			UnderworldGate uw = new UnderworldGate (m_jsArea [m_nGateId]);
			m_strGateSelected = uw.TITLE.ToUpper ();
			CallService.Use (this).UnderWorldStageList (UnderWorldStageDone, m_jsArea [m_nGateId]["area_id"].ToString(),nConfirm);
		}
	}

	public void OnBtCloseClick(GameObject go)
	{
		if (CallService.Use (this).IsLoading ()) {
			return;
		}

		SetNextSceneNameFade("ScenePrepareS", false);
	}
	private void OnExpired(GameObject go){
		
	}

	/// <summary>
	/// Uses m_expireDate[m_nGateId], which UnderWorldStageDone sets just before calling here. The
	/// gate list is hidden while the box is open, and the box's close callback shows it again.
	/// </summary>
	private void OpenStageList(JsonData jsDat){
		
		m_UnderWorldListBox = (GameObject)Instantiate (Resources.Load ("UI/underworld/UnderWorldBox"));
		m_UnderWorldListBox.GetComponent<UnderWorldListBox> ().InitData (jsDat,m_strGateSelected,m_expireDate[m_nGateId],m_nMode);
		m_UnderWorldListBox.GetComponent<UnderWorldListBox> ().m_acCBOnStageSelect = OnStageSeleted;
		m_UnderWorldListBox.transform.parent = this.gameObject.transform;
		m_gateList.gameObject.SetActive (false);

		m_UnderWorldListBox.GetComponent<UnderWorldListBox> ().m_acCBOnClose = () => {
			m_gateList.gameObject.SetActive (true);
		};
	}
	/// <summary>
	/// Stops stage-box dragging under the prepare dialog and routes the dialog's item click to the
	/// inventory.
	/// </summary>
	private void OnStageSeleted(){
		m_PrepareBattle.gameObject.SetActive(true);
		m_UnderWorldListBox.GetComponent<UnderWorldListBox> ().m_Drag.bProcess = false;
		m_PrepareBattle.GetComponentInChildren<PrepareBattleDialog>().m_acOnItemClick = GotoInventory;
	}
	/// <summary>
	/// Loads the inventory additively. AfterInvLoadDone hides this scene, and BackFromInv shows it
	/// again and makes it the current scene.
	/// </summary>
	private void GotoInventory(){
		Application.LoadLevelAdditiveAsync("SceneInventory");
		InventoryDialog.s_acAfterInvLoadDone = AfterInvLoadDone;
		InventoryDialog.s_acBackFromInv = BackFromInv;
	}
	public void BackFromInv(){
		m_CurScene = this;
		gameObject.SetActive(true);
	}
	public void AfterInvLoadDone(){
		this.gameObject.SetActive(false);
	}
	/// <summary>
	/// Only a status of "1" updates the save data and the gate list, and other statuses change
	/// nothing. A failed call shows an error box.
	/// </summary>
	private void UnderWorldAreaDone(bool bAccess, string result){
		if (bAccess == true) {
			JsonReader reader = new JsonReader(result);
			JsonData jso = JsonMapper.ToObject(reader);
			if(jso["status"].ToString() == "1"){
				JsonData jsDat = jso["data"]; 
				GamePlay.data.UpdateGameSave(jsDat,true);
				m_jsArea = jsDat["area_list"];
				m_gateList.SetUnderWorldData (m_jsArea,true);
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null);
		}
	}

	/// <summary>
	/// On success, stores the returned token on the player and in PlayerPrefs under "Token", then
	/// replaces m_jsArea. An error_code of 1 offers a diamond purchase. Mode 0 always opens the
	/// stage list, while other modes open it only when the reply says the gate is open; otherwise
	/// the underworld_offer data is handled.
	/// </summary>
	private void UnderWorldStageDone(bool bAccess, string result){
		if (bAccess == true) {
			JsonReader reader = new JsonReader(result);
			JsonData jso = JsonMapper.ToObject(reader);
			if(jso["status"].ToString() == "1"){
				JsonData jsDat = jso["data"];
				GamePlay.data.Player.StrToken = jsDat ["token"].ToString ();
				PlayerPrefs.SetString ("Token", jsDat ["token"].ToString ());
				GamePlay.data.UpdateGameSave(jsDat,true);
				JsonData expire = jsDat["area_expire"];
				m_jsArea = jsDat ["area_list"];

				m_nMode = int.Parse(expire["mode"].ToString());
				bool opened = (bool)expire["opened"];
				if((int)expire["error_code"] == 1){
					GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("underworld_open_gate_diamond_header"),
												  GameUtil.TEXT ("underworld_open_gate_diamond_desc"),
												  BuyMoreDiamond,
												  null);
				}else{
					if (m_nMode == 0) {
						m_expireDate [m_nGateId] = double.Parse (expire ["expire_date"].ToString ());
						m_gateList.SetUnderWorldData (m_jsArea, false);
						OpenStageList (jsDat ["stage_list"]);
					} else {
						if (opened) {
							m_expireDate [m_nGateId] = double.Parse (expire ["expire_date"].ToString ());
							m_gateList.SetUnderWorldData (m_jsArea, false);
							OpenStageList (jsDat ["stage_list"]);
						} else {
							ManageOpenGate (jsDat ["underworld_offer"]);
						}
					}
				}

			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null);
		}
	}

	/// <summary>
	/// Mode 1 uses silver keys and mode 2 uses golden keys, and a held key is offered first.
	/// Otherwise, if the offer is enabled, %s1 and %s2 in the message are filled in. For example,
	/// diamond_use 50 and remain_times 3 give those numbers. If the offer is not enabled, only an
	/// information box is shown, and any other mode does nothing.
	/// </summary>
	private void ManageOpenGate(JsonData jsDat){
		if (m_nMode == 1) {
			if (GamePlay.data.Player.SILVER_KEY > 0) {
				GameUtil.ShowMessageBoxCANCEL_Lock (GameUtil.TEXT ("use_silver_key_header"),
					GameUtil.TEXT ("use_silver_key_desc"),
					ConfirmUseSilverKey,
					null);
			} else if (bool.Parse (jsDat ["enable"].ToString ())) {
				int nDiamondUse = int.Parse (jsDat ["diamond_use"].ToString ());
				int nTimesRemain = int.Parse (jsDat ["remain_times"].ToString ());
				string strMsg = GameUtil.TEXT ("use_diamond_opengate").Replace ("%s1", "" + nDiamondUse);
				strMsg = strMsg.Replace ("%s2", "" + nTimesRemain);

				GameUtil.ShowMessageBoxCANCEL_Lock (GameUtil.TEXT ("no_silver_key_header"),
					strMsg,
					()=>{ ConfirmUseDiamond(nDiamondUse);}, 
					null);
			} else {
				GameUtil.ShowMessageBox (GameUtil.TEXT ("no_silver_key_header"),
					GameUtil.TEXT ("no_silver_key_desc"),
					null);
			}
		} else if (m_nMode == 2) {
			if (GamePlay.data.Player.GOLDEN_KEY > 0) {
				GameUtil.ShowMessageBoxCANCEL_Lock (GameUtil.TEXT ("use_golden_key_header"),
					GameUtil.TEXT ("use_golden_key_desc"),
					ConfirmUseGoldenKey,
					null);
			} else if (bool.Parse (jsDat ["enable"].ToString ())) {
				int nDiamondUse = int.Parse (jsDat ["diamond_use"].ToString ());
				int nTimesRemain = int.Parse (jsDat ["remain_times"].ToString ());
				string strMsg = GameUtil.TEXT ("use_diamond_opengate").Replace ("%s1", "" + nDiamondUse);
				strMsg = strMsg.Replace ("%s2", "" + nTimesRemain);

				GameUtil.ShowMessageBoxCANCEL_Lock (GameUtil.TEXT ("no_golden_key_header"),
					strMsg,
					()=>{ ConfirmUseDiamond(nDiamondUse);}, 
					null);
			} else {
				GameUtil.ShowMessageBox (GameUtil.TEXT ("no_golden_key_header"),
					GameUtil.TEXT ("no_golden_key_desc"),
					null);
			}
		}

	}

	private void ConfirmUseGoldenKey()
	{
		CallAPIGate (1);
	}

	private void ConfirmUseSilverKey()
	{
		CallAPIGate (1);
	}

	/// <summary>
	/// Checks the local diamond balance before calling the server. A player who is short gets the
	/// purchase prompt instead.
	/// </summary>
	private void ConfirmUseDiamond(int nDiamondUse)
	{
		if (GamePlay.data.Player.Diamond < nDiamondUse) {
			GameUtil.ShowMessageBoxCANCEL (GameUtil.TEXT ("underworld_open_gate_diamond_header"),
				GameUtil.TEXT ("underworld_open_gate_diamond_desc"),
				BuyMoreDiamond,
				null);

		} else {
			CallAPIGate (2);
		}
	}

	private void BuyMoreDiamond(){
		Purchase.ShowPurchaseDiamond ();
	}

	/// <summary>
	/// Releases the banner bundle prepared in Start.
	/// </summary>
	void OnDestroy(){
		ABLoader.Unload ("underworld_banner", true);
	}
}
