/*
 * Dialog for choosing a team's arcane card. It builds a card list with an empty first slot and
 * sorts it. It then loads the arcane asset bundle and fills the details panel and the grid once
 * the bundle is ready. Clicking a grid item goes through SelectArcane, which redraws the panel
 * through ArcaneInfo, while the panel buttons send unlock or team-change requests through
 * CallService. Server callbacks apply the returned save data and then either redraw the grid or
 * run the close callback and destroy the dialog. m_bArena decides, through TeamUse, which team
 * every call works on.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArcaneListBox : GameListView
{
	/// <summary>
	/// Grid id of the highlighted item; -1 means none, and UpdateListItem and SelectArcane set it.
	/// </summary>
	internal int	m_nCurrentSelectId = -1;
	System.Action<string>	m_acOnuseArcane;
	/// <summary>
	/// Cleared only after a successful team save, so OnDestroy then skips unloading the arcane
	/// bundle and forcing a collection.
	/// </summary>
	bool			bNeedClearMem = true;
	
	/// <summary>
	/// Every card plus one null entry that stands for the no-arcane choice; grid item ids index
	/// this list.
	/// </summary>
	List<ArcaneCardData>	m_listArcane = new List<ArcaneCardData>();
	ArcaneInfo		m_Info;
	TypogenicText	textArcaneEnabled;
	/// <summary>
	/// Rebuilt by CheckArcaneEnable with the cards the current team may use.
	/// </summary>
	List<ArcaneCardData>	m_listCanUseArcane;

	/// <summary>
	/// When true, TeamUse works on team slot 9 instead of the current team.
	/// </summary>
	public bool	m_bArena = false;
	
	/// <summary>
	/// Run on every path in this class that destroys the dialog.
	/// </summary>
	System.Action	m_acClose;
	
	HudInput		m_btUnlockByMat;
	HudInput		m_btUnlockByDiamonds;
	HudInput		m_btArcaneUse;
	
	protected override void SubStart () {
		// One extra slot for the null entry added at index 0.
		m_nDataCount = HeroDataBase.get().NumArcane() + 1;
		for( int i=0; i<m_nDataCount; i++ ) {
			if( i ==0 ) {
				m_listArcane.Add(null);
				continue;
			}
			m_listArcane.Add( HeroDataBase.get().Arcane( i-1 ) );
		}
		
		// Sort key: -100 for the empty slot, the numeric ID for unlocked cards and 1000 plus the
		// ID for locked ones, so unlocked cards come first; for example unlocked "3" keys 3 and
		// locked "2" keys 1002, and two nulls compare equal. Arcane_ID must parse as an int or
		// int.Parse throws.
		m_listArcane.Sort((ArcaneCardData c1, ArcaneCardData c2) => {
			int	nValue1 = 0;
			int nValue2 = 0;
			if( c1 == null ) {
				nValue1 = -100;
			}
			if( c2 == null ) {
				nValue2 = -100;
			}
			if( c1 != null ) {
				if( c1.IsPlayerUnlocked() ) {
					nValue1 = int.Parse( c1.Arcane_ID );
				} else {
					nValue1 = 1000 + int.Parse( c1.Arcane_ID );
				}
			}
			if( c2 != null ) {
				if( c2.IsPlayerUnlocked() ) {
					nValue2 = int.Parse( c2.Arcane_ID );
				} else {
					nValue2 = 1000 + int.Parse( c2.Arcane_ID );
				}
			}
			
			return nValue1 - nValue2;
		});
		
		// Three columns with 0.12 spacing on both axes, read by the inherited GameListView layout.
		m_nNumColInRow = 3;
		m_fOffsetX	= 0.12f;
		m_fOffsetY	= 0.12f;
		
		transform.Find("arcane_back").GetComponent<HudInput>().SetMouseUpCallback(CloseDialog);
		textArcaneEnabled = transform.Find ("text_num_arcane_enable").GetComponent<TypogenicText>();
		// The panel stays hidden until CheckArcaneEnable finds an arcane on the team or a card is
		// selected.
		transform.Find ("arcane_info").gameObject.SetActive(false);
		
		m_btUnlockByDiamonds = transform.Find("arcane_info/unlock_section/bt_arcane_unlock_diamond").GetComponent<HudInput>();
		m_btUnlockByMat = transform.Find ("arcane_info/unlock_section/bt_arcane_unlock_mat").GetComponent<HudInput>();
		m_btArcaneUse		= transform.Find ("arcane_info/bt_arcane_use").GetComponent<HudInput>();
		
		// OnPrepareArcaneAssetFinish is passed as the finish callback and continues the setup that
		// needs the bundle.
		StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane", OnPrepareArcaneAssetFinish, null));
		
		// All three buttons share OnButtonClick, which tells them apart by GameObject name.
		m_btUnlockByMat.SetMouseUpCallback(OnButtonClick);
		m_btUnlockByDiamonds.SetMouseUpCallback(OnButtonClick);
		m_btArcaneUse.SetMouseUpCallback(OnButtonClick);
	}
	
	/// <summary>
	/// Counts the usable cards for the label, and when the team already has an arcane it shows that
	/// card in the panel, with state 1 only if the card is both unlocked and usable.
	/// </summary>
	void	CheckArcaneEnable() {
		m_listCanUseArcane = new List<ArcaneCardData>();
		for( int i=0; i<m_listArcane.Count; i++ ) {
			ArcaneCardData	acData = m_listArcane[i];
			if( acData == null ) continue;
			if( acData.IsTeamCanUse(TeamUse()) ) {
				m_listCanUseArcane.Add(acData);
			}
		}
		
		textArcaneEnabled.Text = GameUtil.TEXT("arcane_num_enabled").Replace("%d",
			"" + m_listCanUseArcane.Count
		);

		// The count turns red when no card is usable.
		if( m_listCanUseArcane.Count == 0 ) {
			textArcaneEnabled.ColorBottomLeft = Color.red;
		} else {
			textArcaneEnabled.ColorBottomLeft = Color.white;
		}
		
		string strArcaneUse = TeamUse().strArcane;
		// A lookup that finds no card leaves the panel hidden.
		ArcaneCardData	ArcaneUse = HeroDataBase.get().Arcane(strArcaneUse);
		if( ArcaneUse != null ) {
			int	nArcaneState = 0;
			if( ArcaneUse.IsPlayerUnlocked() && m_listCanUseArcane.Contains(ArcaneUse) ) {
				nArcaneState = 1;
			}
			
			UpdateArcaneCardShow(ArcaneUse, nArcaneState);
			
			transform.Find("arcane_info").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Only the material unlock button is toggled here; the use button and the unlock section are
	/// set inside ArcaneInfo.UpdateData.
	/// </summary>
	void	UpdateArcaneCardShow(ArcaneCardData ArcaneUse, int nArcaneState) {
		if( ArcaneUse.IsCanUnlockWithMat() ) {
			m_btUnlockByMat.m_bEnable = true;
			GameUtil.UpdateBtnSelected(m_btUnlockByMat, Color.white);
		} else {
			m_btUnlockByMat.m_bEnable = false;
			GameUtil.UpdateBtnSelected(m_btUnlockByMat, GameUtil.colorDisable);
		}
		
		bool	bTeamCanUse = ArcaneUse.IsTeamCanUse(TeamUse());
		 
		m_Info.UpdateData(ArcaneUse, nArcaneState, bTeamCanUse);
	}
	
	/// <summary>
	/// m_Info must exist before CheckArcaneEnable and InitItem run, since both reach it through
	/// UpdateArcaneCardShow and UpdateListItem.
	/// </summary>
	void	OnPrepareArcaneAssetFinish() {
		m_Info = new ArcaneInfo( transform.Find("arcane_info") );
		CheckArcaneEnable();
		InitItem(true);
	}
	
	void	CloseDialog(GameObject go) { 
		if( m_acClose != null ) {
			m_acClose();
		}
		Destroy(gameObject);
	}
	
	public void		SetOnCloseCallBack( System.Action acClose ) {
		m_acClose = acClose;
	}
	
	/// <summary>
	/// Fills one grid item from m_listArcane[ItemId]; ids outside 0 to m_nDataCount-1 are hidden
	/// and get no data.
	/// </summary>
	public override void UpdateListItem (GameListItem goList) {
		if( goList.ItemId >= m_nDataCount || goList.ItemId < 0 ) {
			goList.gameObject.SetActive(false);
			return;
		} else {
			goList.gameObject.SetActive(true);
		}
		
		ArcaneListItem ArcaneItem = goList.GetComponent<ArcaneListItem>();
		
		ArcaneCardData	ArcaneInItem =  m_listArcane[goList.ItemId];
		
		var huditem = goList.GetComponent<HudInput>();
		huditem.m_Drag = m_Drag;
		
		// The empty slot passes true for both flags, but SetData with null only swaps to the
		// disabled frame.
		if( ArcaneInItem == null ) {
			ArcaneItem.SetData(ArcaneInItem, true, true);
		} else {
			bool	bUnlocked = GamePlay.data.Player.IsArcaneUnlocked(ArcaneInItem);
			bool	bTeamCanUse = ArcaneInItem.IsTeamCanUse(TeamUse());
			
			ArcaneItem.SetData(ArcaneInItem, bTeamCanUse, bUnlocked);
			
			// The item holding the card already in the panel becomes the selection, which also
			// redraws the panel through SelectArcane.
			if( m_Info.ArcaneID().Equals(ArcaneInItem.Arcane_ID )) {
				m_nCurrentSelectId = goList.ItemId;
				SelectArcane( goList );
			}
		}
		
		// When visiting a friend, the empty slot at id 0 gets no click handler, so the team's
		// arcane cannot be cleared; other cards can still be opened in the panel.
		if (GamePlay.s_bVisitFriendMode) {
			if (goList.ItemId>0) {
				huditem.SetMouseUpCallback( delegate(GameObject go) {
					SelectArcane( goList );
				});
			} else {
				huditem.SetMouseUpCallback(null);
			}
		} else {
			huditem.SetMouseUpCallback( delegate(GameObject go) {
				SelectArcane( goList );
			});
		}


		// The highlight follows m_nCurrentSelectId, so only the item with that id shows the
		// cursor.
		if( m_nCurrentSelectId == goList.ItemId ) {
			ArcaneItem.Select();
		} else {
			ArcaneItem.UnSelect();
		}
	}
	
	/// <summary>
	/// Looked up on every call rather than cached.
	/// </summary>
	TeamSlot	TeamUse() {
		TeamSlot	cur;
		if( m_bArena ) {
			cur = GamePlay.GetTeam(9);
		} else {
			cur = GamePlay.GetCurrentTeam();
		}
		return cur;
	}
	
	/// <summary>
	/// Moves the highlight to goList and acts on its card: the empty slot clears the team's arcane,
	/// and any other card is shown in the panel.
	/// </summary>
	void	SelectArcane( GameListItem goList ) {
		for( int i=0; i<m_listItemBuffer.Count; i++ ) {
			m_listItemBuffer[i].GetComponent<ArcaneListItem>().UnSelect();
		}
		
		ArcaneListItem	ArcaneItem = goList.GetComponent<ArcaneListItem>();
		
		ArcaneItem.Select();
		m_nCurrentSelectId = goList.ItemId;
		
		if( ArcaneItem.ArcaneUse == null ) {
			// A team that holds an arcane (anything but empty or "0") is cleared and saved to the
			// server; CBManageTeam closes the dialog when the save succeeds.
			if( TeamUse().strArcane != string.Empty && TeamUse().strArcane != "0" ) {
				TeamUse().SetArcaneUse( string.Empty );
				CallService.Use(this).ManageTeam( CBManageTeam, GamePlay.data.GetAllTeamSave() );
			} else {
				// There is nothing to save, so the dialog closes at once.
				TeamUse().SetArcaneUse( string.Empty );
				if( m_acClose != null ) {
					m_acClose();
				}
				Destroy(gameObject);
			}
			transform.Find ("arcane_info").gameObject.SetActive(false);
		} else {
			// Unlike CheckArcaneEnable, the state here depends only on whether the team may use
			// the card, not on whether it is unlocked.
			int	nArcaneState = 0;
			if( ArcaneItem.ArcaneUse.IsTeamCanUse(TeamUse()) ) {
				nArcaneState = 1;
			}
			UpdateArcaneCardShow(ArcaneItem.ArcaneUse, nArcaneState);
			
			if(m_nCurrentSelectId == goList.ItemId) {
				ArcaneItem.Select();
			}
			
			transform.Find("arcane_info").gameObject.SetActive(true);
		}
	}
	
	public override GameObject	GetListItem() {
		// Each grid item is a new copy of the arcane_card prefab, scaled by 1.15.
		GameObject	goArcane = (GameObject)GameObject.Instantiate( Resources.Load ("UI/arcane/arcane_card") );
		goArcane.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f );
		return goArcane;
	}
	
	void OnButtonClick( GameObject go ) {
		// Clicks are ignored while a service call is loading, so a second request is not sent on
		// top of it.
		if( CallService.Use(null).IsLoading() ) return;
		
		if( go.name.Equals("bt_arcane_unlock_diamond") ) {
			// The full team save goes with the unlock only when IsDataChange finds unsaved team
			// edits; otherwise null is sent.
			if( IsDataChange() ) {
				CallService.Use(null).UnlockArcane(CBUnlockArcane, m_Info.ArcaneID(),"diamond", GamePlay.data.GetAllTeamSave() );
			} else {
				CallService.Use(null).UnlockArcane(CBUnlockArcane, m_Info.ArcaneID(),"diamond", null );
			}
		}
		if( go.name.Equals("bt_arcane_unlock_mat") ) {
			if( IsDataChange() ) {
				CallService.Use(null).UnlockArcane(CBUnlockArcane, m_Info.ArcaneID(),"item", GamePlay.data.GetAllTeamSave() );
			} else {
				CallService.Use(null).UnlockArcane(CBUnlockArcane, m_Info.ArcaneID(),"item", null );
			}
		}
		if( go.name.Equals("bt_arcane_use") ) {
			// Choosing a different arcane saves the team and leaves closing to CBManageTeam;
			// choosing the one already set closes at once without a request.
			if( TeamUse().strArcane != m_Info.ArcaneID() ) {
				TeamUse().SetArcaneUse( m_Info.ArcaneID() );
				
				CallService.Use(this).ManageTeam(CBManageTeam, GamePlay.data.GetAllTeamSave() );
			} else {
				TeamUse().SetArcaneUse( m_Info.ArcaneID() );
			
				if( m_acClose != null ) {
					m_acClose();
				}
				Destroy(gameObject);
			}
		}
	}
	
	/// <summary>
	/// Compares the current team save, serialized to JSON, with the snapshot in OldSaveInfo, and
	/// the current team id with the stored one; any difference counts as a change.
	/// </summary>
	bool	IsDataChange() {
		var	jsdata = GamePlay.data.GetAllTeamSave();
		string	strSave = OldSaveInfo.m_strOldTeamSave.ToJson();
		if( !strSave.Equals( jsdata.ToJson() ) || GamePlay.data.CurrentTeamId != OldSaveInfo.m_nOldTeamId ) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// On status "1" it applies the returned save, runs the close callback and destroys the dialog
	/// with bNeedClearMem false; any other status leaves the dialog open with no message.
	/// </summary>
	void CBManageTeam(bool access,string result) {
		print ("Callback CBManageTeam");
		if( access ) {
			var reader = new LitJson.JsonReader(result);			
			var getjson = LitJson.JsonMapper.ToObject(reader);						
			if( getjson["status"].ToString() == "1" ) {
				var jsdata = getjson["data"];	
				GamePlay.data.UpdateGameSave(jsdata, true);
				
				{
					if( m_acClose != null ) {
						m_acClose();
					}
					bNeedClearMem = false;
					Destroy(gameObject);
				}
			}
		} else {
			// Reached only when the request itself failed.
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12" );
		}
	}
	/// <summary>
	/// After a successful unlock, the save is applied and the OldSaveInfo snapshot is refreshed, so
	/// IsDataChange compares later edits with what the server now holds; the grid and panel are
	/// then redrawn.
	/// </summary>
	void CBUnlockArcane(bool bAccess, string strResult) {
		if( bAccess ) {
			var reader = new LitJson.JsonReader(strResult);			
			var getjson = LitJson.JsonMapper.ToObject(reader);						
			if( getjson["status"].ToString() == "1" ) {
				var jsdata = getjson["data"];	
				GamePlay.data.UpdateGameSave(jsdata, true);
				OldSaveInfo.m_strOldTeamSave = GamePlay.data.GetAllTeamSave();
				OldSaveInfo.m_nOldTeamId = GamePlay.data.CurrentTeamId;
				
				SceneManage.PlaySound("gift_item", false);
				RefreshList();
				
				int state = 0;
				if( m_Info.ArcaneUse().IsTeamCanUse(TeamUse()) ) {
					state = 1;
				}
				UpdateArcaneCardShow(m_Info.ArcaneUse(), state);
				
			}
		} else {
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12" );
		}
	}
	/// <summary>
	/// Unloads the arcane bundle and forces a full collection that waits for finalizers, unless a
	/// successful team save cleared bNeedClearMem.
	/// </summary>
	void OnDestroy() {
		if( bNeedClearMem ) {
			ABLoader.Unload ("arcane", false);
			
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}
	}
	
	/// <summary>
	/// Wraps the arcane_info panel: a large card, its texts, the use button and the unlock section;
	/// the panel's current card is whatever acItem last received.
	/// </summary>
	class	ArcaneInfo {
		ArcaneListItem	acItem;
		TypogenicText	textArcaneName;
		TypogenicText	textEffectDetail;
		TypogenicText	textActiveArcane;
		TypogenicText	textConditionDetail;
		TypogenicText	textCondition;
		Transform		m_tf;
		
		HudInput		m_btArcaneUse;
		
		public ArcaneInfo( Transform tf ) {
			m_tf		= tf;
		    acItem		 	= tf.Find("arcane_card").GetComponent<ArcaneListItem>();
			textArcaneName	= tf.Find("text_arcane_name").GetComponent<TypogenicText>();
			textEffectDetail= tf.Find ("text_effect_detail").GetComponent<TypogenicText>();
			textActiveArcane= tf.Find ("text_active_arcane").GetComponent<TypogenicText>();
			textConditionDetail = tf.Find ("text_condition_detail").GetComponent<TypogenicText>();
			textCondition		= tf.Find ("text_condition").GetComponent<TypogenicText>();
			m_btArcaneUse		= tf.Find ("bt_arcane_use").GetComponent<HudInput>();
		}
		
		/// <summary>
		/// Returns an empty string when the panel holds no card; UpdateListItem compares this value
		/// and OnButtonClick sends it.
		/// </summary>
		public string	ArcaneID() {
			if( acItem.ArcaneUse == null ) {
				return string.Empty;
			}
			return acItem.ArcaneUse.Arcane_ID;
		}
		
		public ArcaneCardData	ArcaneUse() {
			return acItem.ArcaneUse;
		}
		
		/// <summary>
		/// nState 0 shows disabled in gray, 1 enabled in green and 2 selected in yellow; any other
		/// value leaves the status text as it was.
		/// </summary>
		public void		UpdateData(  ArcaneCardData	acData, int nState, bool bCanUse ) {
			if( nState == 0 ) {	
				textActiveArcane.Text = GameUtil.TEXT("arcane_disable").ToUpper();
				textActiveArcane.ColorBottomLeft = Color.gray;
			} else if( nState == 1 ) {
				textActiveArcane.Text = GameUtil.TEXT("arcane_enable").ToUpper();
				textActiveArcane.ColorBottomLeft = Color.green;
			} else if( nState == 2 ) {
				textActiveArcane.Text = GameUtil.TEXT("arcane_selected").ToUpper();
				textActiveArcane.ColorBottomLeft = Color.yellow;
			}
			textCondition.Text = GameUtil.TEXT ("arcane_condition") + " (" + acData.GetConditionTypeText() + ")";
			textConditionDetail.Text = acData.GetConditionText();
			textArcaneName.Text = acData.Title.ToUpper();
			textEffectDetail.Text = acData.Desc;
			
			
			bool	bUnlocked = GamePlay.data.Player.IsArcaneUnlocked(acData);
			
			// bNoUseColor true keeps a locked card untinted in the panel; this call also sets
			// acItem.ArcaneUse, which UpdateUnlockSection reads next, so the order matters.
			acItem.SetData(acData, bCanUse, bUnlocked, true);
			// The use button appears only for an unlocked card, and never while visiting a friend.
			if( bUnlocked && !GamePlay.s_bVisitFriendMode) {
				m_btArcaneUse.gameObject.SetActive(true);
				m_btArcaneUse.m_bEnable = true;
				GameUtil.UpdateBtnSelected(m_btArcaneUse, GameUtil.colorEnable);
			} else {
				m_btArcaneUse.gameObject.SetActive(false);
			}
			
			UpdateUnlockSection( bUnlocked );
		}
		
		/// <summary>
		/// Shown only for a locked card outside visit mode, with the diamond cost and the three
		/// material costs at indexes 0 to 2.
		/// </summary>
		public void		UpdateUnlockSection( bool bUnlocked ) {
			var ulTranform		= m_tf.Find ("unlock_section");
			
			var txDNum			= ulTranform.Find ("text_diamondnum").GetComponent<TypogenicText>();

			var ulSect1 = ulTranform.Find ("gain_item/materials_pos_1").GetComponent<MaterialIcon>();
			var ulSect2 = ulTranform.Find ("gain_item/materials_pos_2").GetComponent<MaterialIcon>();
			var ulSect3 = ulTranform.Find ("gain_item/materials_pos_3").GetComponent<MaterialIcon>();
			
			if( bUnlocked || GamePlay.s_bVisitFriendMode ) {
				ulTranform.gameObject.SetActive(false);
			} else {
				ulTranform.gameObject.SetActive(true);
				txDNum.Text = "X " + acItem.ArcaneUse.DiamondsUnlock();
				
				ulSect1.SetItem( acItem.ArcaneUse.ItemUnlock(0), acItem.ArcaneUse.ItemUnlockNumUse(0) );
				ulSect2.SetItem( acItem.ArcaneUse.ItemUnlock(1), acItem.ArcaneUse.ItemUnlockNumUse(1) );
				ulSect3.SetItem( acItem.ArcaneUse.ItemUnlock(2), acItem.ArcaneUse.ItemUnlockNumUse(2) );
			}
		}
	}
}
