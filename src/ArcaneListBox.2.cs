/*
 * Runs the dialog where a player picks the arcane for the current team, or for team 9 when
 * m_bArena is set. SubStart builds the card list with a leading null slot meaning no arcane, sorts
 * it, wires the buttons and starts loading the "arcane" asset bundle. Only when that load finishes
 * is the ArcaneInfo detail panel created and the list items filled. Clicking a card goes through
 * SelectArcane to the detail panel, whose buttons send unlock or team-save requests; their
 * callbacks update the game save. The dialog closes through m_acClose followed by Destroy, and
 * OnDestroy frees the bundle unless a team save succeeded.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public partial class ArcaneListBox : GameListView {

	public ArcaneListBox()
	{
		// -1 means no card is highlighted yet; UpdateListItem and SelectArcane set it to the
		// matching or clicked item id.
		m_nCurrentSelectId = -1;
		// Stays true unless CBManageTeam succeeds, so OnDestroy unloads the arcane bundle on every
		// other way out.
		bNeedClearMem = true;
		m_listArcane = new List<ArcaneCardData>();
	}

	protected override void SubStart()
	{
		// With 5 arcanes in HeroDataBase the count is 6, and the list below holds null followed by
		// the 5 cards.
		m_nDataCount = HeroDataBase.get().NumArcane() + 1; // 0 For arcane non use, others is arcane item
		
		for (int i=0; i<m_nDataCount; ++i)
		{
			if (i == 0)
			{
				m_listArcane.Add(null);
				continue;
			}
			
			m_listArcane.Add(HeroDataBase.get().Arcane(i - 1));
		}

		// Sorting arcane
		m_listArcane.Sort(delegate(ArcaneCardData c1, ArcaneCardData c2)
		{
			// Sort keys: the null slot gets -100 so it stays first, unlocked cards use their
			// numeric Arcane_ID and locked cards add 1000 to it. An unlocked ID 5 (key 5)
			// therefore comes before a locked ID 2 (key 1002). Arcane_ID must parse as an int or
			// int.Parse throws.
			int i1 = 0;
			int i2 = 0;
			
			if (c1 == null)
				i1 = -100;
			if (c2 == null)
				i2 = -100;

			if (c1 != null)
			{
				if (true == c1.IsPlayerUnlocked())
					i1 = int.Parse (c1.Arcane_ID);
				else
					i1 = 1000 + int.Parse(c1.Arcane_ID);
			}
			
			if (c2 != null)
			{
				if (true == c2.IsPlayerUnlocked())
					i2 = int.Parse(c2.Arcane_ID);
				else
					i2 = 1000 + int.Parse(c2.Arcane_ID);
			}
			
			return i1-i2;
		});
			
		
		m_nNumColInRow = 3;

		m_fOffsetX = 0.12f;
		m_fOffsetY = 0.12f;
		
		HudInput goHudInputBack = transform.Find("arcane_back").GetComponent<HudInput>();
		
		goHudInputBack.SetMouseUpCallback(CloseDialog);
		
		textArcaneEnabled = transform.Find("text_num_arcane_enable").GetComponent<TypogenicText>();
		
		// The detail panel stays hidden until a card is selected or CheckArcaneEnable finds the
		// team's current arcane.
		transform.Find("arcane_info").gameObject.SetActive(false);
		m_btUnlockByDiamonds = transform.Find("arcane_info/unlock_section/bt_arcane_unlock_diamond").GetComponent<HudInput>();
		m_btUnlockByMat		 = transform.Find("arcane_info/unlock_section/bt_arcane_unlock_mat").GetComponent<HudInput>();
		m_btArcaneUse		 = transform.Find("arcane_info/bt_arcane_use").GetComponent<HudInput>();

		// Loading is asynchronous and OnPrepareArcaneAssetFinish does the rest of the setup, so
		// m_Info is null until then.
		StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane", OnPrepareArcaneAssetFinish));

		// All three detail-panel buttons share OnButtonClick, which tells them apart by GameObject
		// name.
		m_btUnlockByMat.SetMouseUpCallback(OnButtonClick);
		m_btUnlockByDiamonds.SetMouseUpCallback(OnButtonClick);
		m_btArcaneUse.SetMouseUpCallback(OnButtonClick);
	}
	
	/// <summary>
	/// Collects the cards the current team may use and shows their count, in red when there are
	/// none. It then opens the detail panel on the arcane the team already has. State 1 (enabled)
	/// needs that card to be both unlocked and usable, otherwise 0. If the team's arcane ID matches
	/// no card, the panel stays hidden.
	/// </summary>
	private void CheckArcaneEnable()
	{
		m_listCanUseArcane = new List<ArcaneCardData>();
		for (int i=0; i<m_listArcane.Count; ++i)
		{
			ArcaneCardData ms = m_listArcane[i] as ArcaneCardData;
			if (null == ms) continue ;
			if (ms.IsTeamCanUse(TeamUse())) {

				m_listCanUseArcane.Add(ms);
			}
		}
		
		// The localized text carries a %d marker that is replaced by the count as plain text.
		textArcaneEnabled.Text = GameUtil.TEXT("arcane_num_enabled").Replace("%d", string.Empty + m_listCanUseArcane.Count);
		
		if (m_listCanUseArcane.Count == 0) {
			textArcaneEnabled.ColorBottomLeft = Color.red;
		}
		else {
			textArcaneEnabled.ColorBottomLeft = Color.white;
		}
		
		
		string strArcane = TeamUse().strArcane;
	
		ArcaneCardData acArcaneUse = HeroDataBase.get().Arcane ( strArcane );
		if (acArcaneUse != null)
		{
			int nArcaneState = 0;
			if (acArcaneUse.IsPlayerUnlocked() && m_listCanUseArcane.Contains(acArcaneUse))
			{
				nArcaneState = 1;
			}
			UpdateArcaneCardShow(acArcaneUse, nArcaneState);
			transform.Find("arcane_info").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Only the material unlock button is switched here, greyed out and disabled when
	/// IsCanUnlockWithMat is false; the diamond button is left as it is. The usable flag is
	/// recomputed for the current team before the panel is refreshed.
	/// </summary>
	private void UpdateArcaneCardShow(ArcaneCardData ArcaneUse, int nArcaneState)
	{
		if (true == ArcaneUse.IsCanUnlockWithMat()) {
			m_btUnlockByMat.m_bEnable = true;
			GameUtil.UpdateBtnSelected(m_btUnlockByMat, Color.white);
		}
		else {
			m_btUnlockByMat.m_bEnable = false;
			GameUtil.UpdateBtnSelected(m_btUnlockByMat, GameUtil.colorDisable);
		}

		bool bCanUse = ArcaneUse.IsTeamCanUse(TeamUse());
		m_Info.UpdateData(ArcaneUse, nArcaneState, bCanUse);
	}
	
	private void OnPrepareArcaneAssetFinish()
	{
		// Created before InitItem because UpdateListItem reads m_Info.ArcaneID() to find the card
		// to highlight.
		m_Info = new ArcaneInfo(transform.Find("arcane_info"));
		CheckArcaneEnable();
		InitItem(true);
	}
	
	/// <summary>
	/// Back button handler: notifies the owner, then removes the dialog, which runs OnDestroy and
	/// the bundle unload.
	/// </summary>
	private void CloseDialog(GameObject go)
	{
		if (m_acClose != null)
			m_acClose();
		Destroy(gameObject);
	}
	
	System.Action m_acClose;
	/// <summary>
	/// The callback runs on every close path: the back button, choosing the current arcane again,
	/// and a successful team save.
	/// </summary>
	public void SetOnCloseCallBack(System.Action acClose)
	{
		m_acClose = acClose;
	}
	
	public override void UpdateListItem(GameListItem goList)
	{
		// Ids outside 0 to m_nDataCount - 1 have no data, so their item objects are hidden.
		if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
			goList.gameObject.SetActive(false);
		}
		else {
			goList.gameObject.SetActive(true);
			ArcaneListItem goArcane = goList.GetComponent<ArcaneListItem>();
			ArcaneCardData ms = m_listArcane[goList.ItemId] as ArcaneCardData;
			
			HudInput goInput = goList.GetComponent<HudInput>();
			goInput.m_Drag = m_Drag;
			if (ms == null)
			{
				// This is the null slot; SetData with null hides the card frame and shows the
				// empty board.
				goArcane.SetData(ms, true, true);
			}
			else
			{
				bool bUnlocked = GamePlay.data.Player.IsArcaneUnlocked(ms);
				
				bool bCanUse = ms.IsTeamCanUse(TeamUse());
				goArcane.SetData(ms, bCanUse, bUnlocked);
								
				// Highlights the card matching the one in the detail panel, so the team's current
				// arcane is marked when the list first fills.
				if (m_Info.ArcaneID().Equals (ms.Arcane_ID))
				{
					m_nCurrentSelectId = goList.ItemId;
					SelectArcane(goList);
				}
			}
			
			
			// When visiting a friend, the empty slot at id 0 has its handler removed so it cannot
			// reach the clearing path of SelectArcane. Other cards can still be clicked to view
			// their details.
			if (GamePlay.s_bVisitFriendMode) {
				if (goList.ItemId > 0) {
					goInput.SetMouseUpCallback( delegate(GameObject go)
							                   {
												   SelectArcane(goList); 	
											   });
				}
				else {
					goInput.SetMouseUpCallback(null);
				}
			}
			else {
				goInput.SetMouseUpCallback( delegate(GameObject go)
							                   {
												   SelectArcane(goList); 	
											   });
			}
			
			// Set on every update, so an item object shown for another id does not keep an old
			// highlight.
			if (m_nCurrentSelectId == goList.ItemId)
				goArcane.Select();
			else
				goArcane.UnSelect();
		}
	}
	
	private TeamSlot TeamUse()
	{
		TeamSlot ts = null;			

		if ( m_bArena ) {
			ts = GamePlay.GetTeam(9); // Arena Team
		} else {
			ts = GamePlay.GetCurrentTeam();	
		}
		
		return ts;
	}
	
	/// <summary>
	/// Moves the highlight to the clicked card, then acts on it. The null slot clears the team's
	/// arcane. If one was set (not empty and not "0"), the change is sent to the server and
	/// CBManageTeam closes the dialog on success. If none was set, the dialog closes at once. Any
	/// other card opens the detail panel with state 1 when the team can use it, else 0.
	/// </summary>
	private void SelectArcane(GameListItem goList)
	{
		// Clears the cursor on every buffered item before the clicked one is selected.
		for (int i=0; i<m_listItemBuffer.Count; ++i)
			((Component)m_listItemBuffer[i]).GetComponent<ArcaneListItem>().UnSelect();
		
		ArcaneListItem goArcane = goList.GetComponent<ArcaneListItem>();
		
		goArcane.Select();

		m_nCurrentSelectId = goList.ItemId;
		
		// Non use arcane / empty arcane board
		if (goArcane.ArcaneUse == null)
		{		
			if (TeamUse().strArcane != string.Empty && TeamUse().strArcane != "0") {
				TeamUse().SetArcaneUse(string.Empty);
				// The dialog stays open until the server answers.
				CallService.Use(this).ManageTeam(CBManageTeam, GamePlay.data.GetAllTeamSave());
			}
			else {
				TeamUse().SetArcaneUse(string.Empty);
				if (m_acClose != null)
					m_acClose();
				Destroy(gameObject);				
			}
			transform.Find("arcane_info").gameObject.SetActive(false);
		}
		else {
			int nArcaneState = 0;
			if ( goArcane.ArcaneUse.IsTeamCanUse ( TeamUse () ) )
			{
				nArcaneState = 1;
			}
			UpdateArcaneCardShow(goArcane.ArcaneUse, nArcaneState);
			
			if (m_nCurrentSelectId == goList.ItemId)
				goArcane.Select();
			
			transform.Find("arcane_info").gameObject.SetActive(true);
		}
	}
	
	public override GameObject GetListItem()
	{
		// Each list card is a fresh instance of the Resources prefab, scaled up by 1.15.
		GameObject goCard = Instantiate(UnityEngine.Resources.Load("UI/arcane/arcane_card") as GameObject) as GameObject;
		goCard.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
		return goCard;
	}	
	
	/// <summary>
	/// Clicks are ignored while a server call is loading, so a request cannot be sent twice. Both
	/// unlock buttons send the current team save only when IsDataChange reports it differs from the
	/// last synced snapshot, and null otherwise.
	/// </summary>
	private void OnButtonClick(GameObject go) {
		
		if (true == CallService.Use(null).IsLoading())
			return ;
		
		if (go.name.Equals("bt_arcane_unlock_diamond")) { // Buy with diamond
			
			if (true == IsDataChange()) {
				CallService.Use(null).UnlockArcane(CBUnlockArcane, m_Info.ArcaneID(), "diamond", GamePlay.data.GetAllTeamSave());
			}
			else
				CallService.Use(null).UnlockArcane(CBUnlockArcane, m_Info.ArcaneID(), "diamond", null);
		}
		if (go.name.Equals("bt_arcane_unlock_mat")) { // Buy with item
			
			if (true == IsDataChange()) {
				CallService.Use(null).UnlockArcane(CBUnlockArcane, m_Info.ArcaneID(), "item", GamePlay.data.GetAllTeamSave());
			}
			else
				CallService.Use(null).UnlockArcane(CBUnlockArcane, m_Info.ArcaneID(), "item", null);
		}
		if (go.name.Equals("bt_arcane_use")) { // Set Arcane Use
			// A save is sent only when the chosen arcane differs from the team's current one;
			// choosing the same arcane just closes.
			if (TeamUse().strArcane != m_Info.ArcaneID()) {
				TeamUse().SetArcaneUse(m_Info.ArcaneID());
				CallService.Use(this).ManageTeam(CBManageTeam, GamePlay.data.GetAllTeamSave());
			}
			else {
				TeamUse().SetArcaneUse(m_Info.ArcaneID());
				if (m_acClose != null)
					m_acClose();
				Destroy(gameObject);					
			}
		}
	}
	
	/// <summary>
	/// Compares the JSON text of the current team save with the snapshot in OldSaveInfo, and the
	/// current team id with the stored one; any difference counts as a change.
	/// </summary>
	private bool IsDataChange () {
		JsonData jsonCheck = GamePlay.data.GetAllTeamSave();

		string check = OldSaveInfo.m_strOldTeamSave.ToJson();
		if (false == check.Equals(jsonCheck.ToJson())
			|| GamePlay.data.CurrentTeamId != OldSaveInfo.m_nOldTeamId) {
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// On a reply with status "1", the returned data replaces the game save and the dialog closes.
	/// bNeedClearMem is cleared first so OnDestroy leaves the arcane bundle loaded. Any other
	/// status leaves the dialog open with no message, while a failed connection shows an error box.
	/// </summary>
	void CBManageTeam(bool access, string result){
		
		Debug.Log("Callback CBManageTeam");
		if(access == true){
			
			JsonReader reader = new JsonReader(result);
			JsonData jsonObject = LitJson.JsonMapper.ToObject(reader);
			
			if(jsonObject["status"].ToString() == "1"){	                
				JsonData temp = jsonObject["data"];				
				GamePlay.data.UpdateGameSave(temp, true);
				
				if (m_acClose != null)
					m_acClose();
				bNeedClearMem = false;
				Destroy(gameObject);			
			}
		}
		else{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
	
	private void CBUnlockArcane (bool bAccess, string strResult) {
		
		if (bAccess) {
			JsonReader reader = new JsonReader(strResult);
			JsonData jsonObject = JsonMapper.ToObject (reader);
			if (jsonObject["status"].ToString() == "1") {
				JsonData jsonValue = jsonObject["data"];
				GamePlay.data.UpdateGameSave(jsonValue, true);
				// The snapshot is refreshed to the newly synced save, so the next IsDataChange
				// compares against it.
				OldSaveInfo.m_strOldTeamSave = GamePlay.data.GetAllTeamSave();
				OldSaveInfo.m_nOldTeamId = GamePlay.data.CurrentTeamId;
				SceneManage.PlaySound("gift_item");
				
				RefreshList();
				
				// After the list is refreshed, the detail panel is redrawn for the same arcane
				// with the usable state recomputed.
				int nArcaneState = 0;
				if ( m_Info.ArcaneUse().IsTeamCanUse ( TeamUse () ) )
				{
					nArcaneState = 1;
				}
				UpdateArcaneCardShow(m_Info.ArcaneUse(), nArcaneState);	
			}
		}
		else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");	
		}
	}
	
	/// <summary>
	/// Unloads the arcane bundle and forces a collection with pending finalizers; this is skipped
	/// after a successful team save.
	/// </summary>
	void OnDestroy()
	{		
		// Clear asset Bundel
		if (bNeedClearMem)
		{
			ABLoader.Unload("arcane");
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}
	}
	
	#region Components	
	partial class ArcaneInfo
	{
		/// <summary>
		/// Caches the panel's child widgets under the given transform; each named child must exist
		/// for GetComponent to be reached.
		/// </summary>
		public ArcaneInfo(Transform tf){
			
			m_tf = tf;
			
			acItem					= tf.Find("arcane_card").GetComponent<ArcaneListItem>();
			textArcaneName			= tf.Find("text_arcane_name").GetComponent<TypogenicText>();
			textEffectDetail		= tf.Find("text_effect_detail").GetComponent<TypogenicText>();
			textActiveArcane		= tf.Find("text_active_arcane").GetComponent<TypogenicText>();
			textConditionDetail 	= tf.Find("text_condition_detail").GetComponent<TypogenicText>();
			textCondition			= tf.Find("text_condition").GetComponent<TypogenicText>();
			m_btArcaneUse			= tf.Find("bt_arcane_use").GetComponent<HudInput>();
		}

		/// <summary>
		/// The panel's arcane is whatever card its own acItem shows; returns an empty string when
		/// none is set.
		/// </summary>
		public string ArcaneID()
		{
			if (acItem.ArcaneUse == null)
				return string.Empty;
			return acItem.ArcaneUse.Arcane_ID;
		}
		
		public ArcaneCardData ArcaneUse()
		{
			return acItem.ArcaneUse;
		}
		
		/// <summary>
		/// nState picks the status label: 0 is disabled in grey, 1 enabled in green and 2 selected
		/// in yellow; other values leave the label as it was. The preview card is drawn with
		/// bNoUseColor true so a locked card is not greyed. The use button appears only for an
		/// unlocked arcane outside friend mode.
		/// </summary>
		public void UpdateData(ArcaneCardData acData, int nState, bool bCanUse){
			
			if (nState == 0)
			{
				textActiveArcane.Text = GameUtil.TEXT("arcane_disable").ToUpper();
				textActiveArcane.ColorBottomLeft = Color.gray;
			}
			else if (nState == 1)
			{
				textActiveArcane.Text = GameUtil.TEXT("arcane_enable").ToUpper();
				textActiveArcane.ColorBottomLeft = Color.green;
			}
			else if (nState == 2)
			{
				textActiveArcane.Text = GameUtil.TEXT("arcane_selected").ToUpper();
				textActiveArcane.ColorBottomLeft = Color.yellow;
			}
			
			textCondition.Text = GameUtil.TEXT("arcane_condition") + " (" + acData.GetConditionTypeText() + ")";
			textConditionDetail.Text = acData.GetConditionText();
			
			textArcaneName.Text = acData.Title.ToUpper();
			textEffectDetail.Text = acData.Desc;
			
			bool bUnlocked = GamePlay.data.Player.IsArcaneUnlocked(acData);

			acItem.SetData(acData, bCanUse, bUnlocked, true);
			
			if (bUnlocked && !GamePlay.s_bVisitFriendMode)
			{
				m_btArcaneUse.gameObject.SetActive(true);
				m_btArcaneUse.m_bEnable = true;
				GameUtil.UpdateBtnSelected(m_btArcaneUse, GameUtil.colorEnable);
			}
			else {
				m_btArcaneUse.gameObject.SetActive(false);
			}
			
			UpdateUnlockSection(bUnlocked);
		}
		
		public void UpdateUnlockSection(bool bUnlocked)
		{
			// Unlock costs are shown only for a locked arcane outside friend mode: the diamond
			// price and material slots 0 to 2 with their counts.
			Transform tfUnlock = m_tf.Find("unlock_section");
			
			TypogenicText textUnlockDiamond = tfUnlock.Find("text_diamondnum").GetComponent<TypogenicText>();
			MaterialIcon miMat1 = tfUnlock.Find("gain_item/materials_pos_1").GetComponent<MaterialIcon>();
			MaterialIcon miMat2 = tfUnlock.Find("gain_item/materials_pos_2").GetComponent<MaterialIcon>();
			MaterialIcon miMat3 = tfUnlock.Find("gain_item/materials_pos_3").GetComponent<MaterialIcon>();
			
			if (bUnlocked || GamePlay.s_bVisitFriendMode)
			{
				tfUnlock.gameObject.SetActive(false);
			}
			else {
				tfUnlock.gameObject.SetActive(true);	
				 
				textUnlockDiamond.Text = "X " + acItem.ArcaneUse.DiamondsUnlock();
				
				miMat1.SetItem(acItem.ArcaneUse.ItemUnlock(0), acItem.ArcaneUse.ItemUnlockNumUse(0));
				miMat2.SetItem(acItem.ArcaneUse.ItemUnlock(1), acItem.ArcaneUse.ItemUnlockNumUse(1));
				miMat3.SetItem(acItem.ArcaneUse.ItemUnlock(2), acItem.ArcaneUse.ItemUnlockNumUse(2));
			}
		}
	}
	#endregion
}
