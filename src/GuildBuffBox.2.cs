/*
 * Runs the guild buff panel, which has four buff slots that each hold a buff effect id, plus a
 * list of bonus bars built from the guild level. SubStart wires up the slot buttons and the change
 * dialog, then sets m_bSubStartDone. CheckUpdateBuffInfo stores the guild state and starts
 * CheckGetGuildInfoList, which waits for that flag and the icon bundle before UpdateGuildBonusSlot
 * loads m_nBuffId from the server JSON and redraws. Clicking a slot opens GuildChangeBuffDialog,
 * and its pick callback edits m_nBuffId and sets m_bNeedUploadSave. Closing the dialog, or calling
 * SaveBuffChangeAndClose, sends getJS() to the server only while that flag is set.
 */
using System.Collections;
using UnityEngine;
using LitJson;

public partial class GuildBuffBox : GameListView
{
	/// <summary>
	/// The guild id stays -1 until CheckUpdateBuffInfo supplies the real one.
	/// </summary>
	public GuildBuffBox(){
		m_nGuildId = -1;
	}
	protected override void SubStart()
	{
		// The button array is sized from the children under BuffSlotBtGroup, but the per-slot
		// arrays below have four entries and the loop indexes all of them with the same i, so the
		// scene is expected to hold four slot buttons.
		int nNumOfBuff = transform.Find("buffSlot/BuffSlotBtGroup").childCount;

		// Holds one buff effect id per slot, where 0 marks an empty slot, as ChangeBuffIcon and
		// CBDialogChangeBuffClick write it.
		m_nBuffId = new int[4];
		m_TextBuffSlotPercent = new TypogenicText[4];
		m_TextBuffSlotName = new TypogenicText[4];
		m_SprBuffSlotImg = new SpriteRenderer[4];
		m_SprBuffSlotLock = new SpriteRenderer[4];
		m_btBuffSlot = new HudInput[nNumOfBuff];

		for (int i = 0; i < m_btBuffSlot.Length; i++) {
			m_btBuffSlot [i] = transform.Find ("buffSlot/BuffSlotBtGroup/bt_buffSlot_" + (i + 1)).GetComponent<HudInput> ();
			m_btBuffSlot [i].SetMouseUpCallback (OnClickBuffSlot);
			m_TextBuffSlotPercent[i] = transform.Find ("buffSlot/BuffSlotBtGroup/bt_buffSlot_"+ (i+1) + "/text_bonus_percent").GetComponent<TypogenicText> ();
			// The percent label is written only here, from the slot's multiplier; a multiplier of
			// 20 gives "X 20%".
			m_TextBuffSlotPercent[i].Text = "X " + GuildBuffData.BuffMultiplier[i] + "%";
			m_TextBuffSlotName [i] = transform.Find ("buffSlot/BuffSlotBtGroup/bt_buffSlot_" + (i + 1) + "/text_bonus_name").GetComponent<TypogenicText> ();
			m_SprBuffSlotImg [i] = transform.Find ("buffSlot/BuffSlotBtGroup/bt_buffSlot_" + (i + 1) + "/buff_icon").GetComponent<SpriteRenderer> ();
			m_SprBuffSlotLock [i] = transform.Find ("buffSlot/buffSlotLock/buff_lock" + (i + 1)).GetComponent<SpriteRenderer> ();
		}

		m_tBuffSlotHightlight = transform.Find ("buffSlot/buffSlot_HL").GetComponent<Transform> ();
		// The highlight stays hidden until OnClickBuffSlot moves it onto a slot.
		m_tBuffSlotHightlight.gameObject.SetActive (false);

		m_GuildChangeBuffDialog = transform.Find ("dialog_change_buff").GetComponent<GuildChangeBuffDialog> ();
		// Picking a buff type in the dialog calls CBDialogChangeBuffClick, and its close button
		// calls CBCloseChangeBuffDialog.
		m_GuildChangeBuffDialog.SetCB (CBDialogChangeBuffClick, CBCloseChangeBuffDialog);
		m_GuildChangeBuffDialog.Hide ();
		// CheckGetGuildInfoList waits on this flag, so the slot references above exist before any
		// redraw touches them.
		m_bSubStartDone = true;
	}

	public override void UpdateListItem (GameListItem goList)
	{
		// Rows with ItemId outside 0 to m_nDataCount-1 are hidden. Any other row shows level
		// m_nGuildLv + ItemId, so at guild level 5, item 0 shows level 5 and item 2 shows level 7.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
			goList.gameObject.SetActive (false);
		} else {
			goList.gameObject.SetActive (true);
			GuildBuffBonusBar item = goList.GetComponent<GuildBuffBonusBar> ();
			item.Init (m_nGuildLv + item.ItemId , m_nGuildLv , m_nCurrentMember);
		}
	}

	public override GameObject GetListItem ()
	{
		// Each call loads and instantiates a new bar prefab from Resources.
		GameObject item = Instantiate (Resources.Load ("UI/guild/guild_bonus_skill_bar")) as GameObject;

		return item;
	}

	void Update ()
	{
	
	}

	/// <summary>
	/// The callback is kept so that later server replies can pass guild_info back to the caller.
	/// </summary>
	public void CheckUpdateBuffInfo(int nGuildLv , int nGuildId , int nCurrentMember , JsonData jsGuildBuffUse , System.Action<JsonData> CBSendGuildInfo){
        m_CBSendGuildInfo = CBSendGuildInfo;
        m_nGuildLv = nGuildLv;
		m_nGuildId = nGuildId;
		m_jsGuildBuffUse = jsGuildBuffUse;
		m_nCurrentMember = nCurrentMember;
		StartCoroutine (CheckGetGuildInfoList ());
	}

	/// <summary>
	/// Checks each end of frame until the bundle request has finished and SubStart has run, then
	/// registers the bundle with ABLoader. If no request is returned, it waits only for SubStart.
	/// </summary>
	public IEnumerator CheckGetGuildInfoList(){
		WWW www = ABLoader.PrepareAssetBundleFromFileCompressSync ("icon_status");
		if (www != null) {
			while(!(www.isDone) || !m_bSubStartDone)
				yield return new WaitForEndOfFrame ();
			ABLoader.SetAsset ("icon_status", www);
			www = null;
		} else {
			while (!m_bSubStartDone)
				yield return new WaitForEndOfFrame ();
		}

		UpdateGuildBonusSlot ();
	}


	public void UpdateGuildBonusSlot(){
		// Adding one includes the current level as a row, so if GuildRemainLv returns 3 the list
		// gets 4 rows in a single column.
		m_nDataCount = GamePlay.data.Player.GuildRemainLv(m_nGuildLv) + 1;
		m_nNumColInRow = 1;

		// Copies the JSON entries into slots by position. Slots past the JSON count keep the ids
		// they already had.
		int nBuffCount = m_jsGuildBuffUse.Count;
		if(nBuffCount > 0){
			for(int i=0; i<nBuffCount; i++){
				JsonData thisData = m_jsGuildBuffUse [i];
                m_nBuffId[i] = int.Parse (thisData.ToString ());
			}
		}

		// The ids now match the server data, so nothing is pending upload.
		m_bNeedUploadSave = false;
		ChangeBuffIcon ();
		InitItem (true);
	}
		

	private void OnClickBuffSlot(GameObject go){
		// Only players whose MyGuildPos is nonzero can open the buff dialog.
		if (GamePlay.data.Player.MyGuildPos != 0) {
            // If no button matches, slot 0 is used.
            int slotNum = 0;
			for (int i = 0; i < m_btBuffSlot.Length; i++) {
				if (go == m_btBuffSlot [i].gameObject) {
					slotNum = i;
					break;
				}
			}
			ChangeBuffIcon ();
            // Moves the highlight to the slot's x and y but keeps its own z, so its depth is
            // unchanged.
            m_tBuffSlotHightlight.position = new Vector3(m_btBuffSlot[slotNum].transform.position.x, m_btBuffSlot[slotNum].transform.position.y, m_tBuffSlotHightlight.position.z);
			m_tBuffSlotHightlight.gameObject.SetActive (true);
			m_GuildChangeBuffDialog.SetSlotNumber (slotNum);
			m_GuildChangeBuffDialog.Show ();
            // The list is hidden while the dialog is open; CBCloseChangeBuffDialog and
            // SaveBuffChangeAndClose show it again.
            m_listDrag.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// A type of -1 means nothing is picked. A locked slot, or a buff id that is already in any
	/// slot (this one included), clears the slot to 0. So picking the type a slot already holds
	/// clears it, and one buff never fills two slots; if slot 0 holds id X and slot 1 is given X,
	/// slot 1 becomes 0.
	/// </summary>
	private void CBDialogChangeBuffClick(int nBuffSlotNumber , int nBuffType){
		if (nBuffType >= 0 && nBuffSlotNumber >= 0) {
			m_bNeedUploadSave = true;
			int nBuffId = GuildBuffData.GetBuffEffetIdFromType (nBuffType);
			if (!IsUnlock (nBuffSlotNumber) || System.Array.Exists (m_nBuffId, element => element == nBuffId)) {
				m_nBuffId [nBuffSlotNumber] = 0;
			} else {
				m_nBuffId [nBuffSlotNumber] = nBuffId;
			}
		}

		ChangeBuffIcon ();
	}

	/// <summary>
	/// On status "1", hands guild_info to the stored callback, updates or resets the player's guild
	/// info, and reloads and redraws through CheckGetGuildInfoList. Any other status does nothing,
	/// and a failed request shows an error box.
	/// </summary>
	private void CBSetGuildBuffDone(bool bAccess,string result)
	{
		if (bAccess) {
			JsonReader reader = new JsonReader (result);
			JsonData c = JsonMapper.ToObject (reader);
			if (c ["status"].ToString () == "1") {
				JsonData data = c ["data"];

				JsonData dataGuildInfo = data ["guild_info"];
                if (m_CBSendGuildInfo != null)
                    m_CBSendGuildInfo(dataGuildInfo);

				if (GameUtil.JsonDataContainsKey (data, "myinfo")) {
					JsonData dataMyInfo = data ["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo (dataMyInfo);
				} else {
					GamePlay.data.Player.ResetMyGuildInfo ();
				}
				StartCoroutine (CheckGetGuildInfoList ());
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_12");
		}
	}

	/// <summary>
	/// Follows the same reply path as CBSetGuildBuffDone but does not redraw. It clears the pending
	/// flag and runs the stored after-close callback once before dropping it.
	/// </summary>
	private void CBSetGuildBuffAndCloseDone(bool bAccess,string result)
	{
		if (bAccess) {
			JsonReader reader = new JsonReader (result);
			JsonData c = JsonMapper.ToObject (reader);
			if (c ["status"].ToString () == "1") {
				JsonData data = c ["data"];
				JsonData dataGuildInfo = data ["guild_info"];
                if (m_CBSendGuildInfo != null)
                    m_CBSendGuildInfo(dataGuildInfo);

				if (GameUtil.JsonDataContainsKey (data, "myinfo")) {
					JsonData dataMyInfo = data ["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo (dataMyInfo);
				} else {
					GamePlay.data.Player.ResetMyGuildInfo ();
				}

				m_bNeedUploadSave = false;
				if (m_CBAfterSaveAndClose != null) {
					m_CBAfterSaveAndClose ();
					m_CBAfterSaveAndClose = null;
				}
			}
		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), null, "UI_12");
		}
	}

	/// <summary>
	/// Builds a JSON array of every slot id in slot order. Ids that GuildBuffData does not know are
	/// reset to 0 both in the output and in m_nBuffId.
	/// </summary>
	internal JsonData getJS() {
		JsonData output = new JsonData ();
		for (int i = 0; i < m_nBuffId.Length; i++) {
			if (!GuildBuffData.HaveBuffEffetId(m_nBuffId [i])) {
				m_nBuffId [i] = 0;
			}
			output.Add (m_nBuffId [i]);
		}
		Debug.Log ("jsData string" + output.ToString ());
		return output;
	}

	/// <summary>
	/// A locked slot is forced to id 0, shows its lock sprite and unlock-level text, and its button
	/// is disabled and greyed. An unlocked slot maps its id to a skill effect and then to a buff
	/// type. It gets an icon and name only when the type is 0 or more and the id is known;
	/// otherwise it is left blank.
	/// </summary>
	private void ChangeBuffIcon(){

		SkillEffect[] skEffect = new SkillEffect[m_nBuffId.Length];

		for (int i = 0; i < m_nBuffId.Length; i++) {
			if (!IsUnlock (i)) {
				m_nBuffId [i] = 0;
				m_SprBuffSlotLock [i].gameObject.SetActive (true);
				m_SprBuffSlotImg [i].sprite = null;
				m_TextBuffSlotName [i].Text = GameUtil.TEXT ("guild_buff_unlock_lv", (string)GuildBuffData.BuffUnlockLv [i]);
				m_btBuffSlot [i].m_bEnable = false;
				GameUtil.UpdateBtnSelected (m_btBuffSlot [i].gameObject, GameUtil.colorNotSelected , true);
			} else {
				m_SprBuffSlotLock [i].gameObject.SetActive (false);
				m_btBuffSlot [i].m_bEnable = true;
				GameUtil.UpdateBtnSelected (m_btBuffSlot [i], Color.white);
				skEffect [i] = HeroDataBase.SkillEffectUse (m_nBuffId [i]);

				int nBuffType = -1;
				if (skEffect [i] != null) {
					nBuffType = GuildBuffData.GetGuildBuffType (skEffect [i]);
				}

				if (nBuffType >= 0 && GuildBuffData.HaveBuffEffetId(m_nBuffId [i])) {
					m_SprBuffSlotImg [i].sprite = ABLoader.Load ("icon_status", GuildBuffData.BuffSlotIcon [nBuffType], typeof(Sprite))as Sprite;
					m_SprBuffSlotImg [i].transform.localScale = new Vector3(2.25f,2.25f,2.25f);
					m_TextBuffSlotName [i].Text = GameUtil.TEXT (GuildBuffData.BuffSlotText [nBuffType],(int)GuildBuffData.BuffMultiplier[i]);
				} else {
					m_SprBuffSlotImg [i].sprite = null;
					m_TextBuffSlotName [i].Text = string.Empty;
				}
			}
		}
	}

	private bool IsUnlock(int nSlotNum){
		// BuffUnlockLv entries are level strings. An entry of "10" unlocks the slot at guild level
		// 10 or above.
		int nUnlockLevel = int.Parse ((string)GuildBuffData.BuffUnlockLv [nSlotNum]);
		return nUnlockLevel <= m_nGuildLv;
	}

	/// <summary>
	/// Closes the dialog UI first. When there is pending data and the player has a guild position,
	/// the callback runs only after a successful server reply; otherwise it runs right away. If the
	/// request fails, the callback stays stored and is not run.
	/// </summary>
	public void SaveBuffChangeAndClose(System.Action CBAfterSaveAndClose){
		m_CBAfterSaveAndClose = CBAfterSaveAndClose;
		m_tBuffSlotHightlight.gameObject.SetActive (false);
        m_listDrag.gameObject.SetActive (true);
		m_GuildChangeBuffDialog.Hide ();
		if (m_bNeedUploadSave && GamePlay.data.Player.MyGuildPos != 0) {
			CallService.Use(this).GuildBuffSet(CBSetGuildBuffAndCloseDone , m_nGuildId , getJS ());
		} else if (m_CBAfterSaveAndClose != null) {
			m_CBAfterSaveAndClose ();
			m_CBAfterSaveAndClose = null;
		}
	}

	private void CBCloseChangeBuffDialog(){
		m_tBuffSlotHightlight.gameObject.SetActive (false);
        m_listDrag.gameObject.SetActive (true);
		m_GuildChangeBuffDialog.Hide ();
		// Uploads only if a pick changed a slot since the last load or save, and redraws when the
		// reply comes back.
		if (m_bNeedUploadSave) {
			CallService.Use(this).GuildBuffSet(CBSetGuildBuffDone , m_nGuildId , getJS ());
		}
	}
}
