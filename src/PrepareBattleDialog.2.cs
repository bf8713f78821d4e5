/*
 * Drives the pre-battle screen for the current stage. OnEnable fills in the header, energy cost,
 * stars, enemy slots and drop slots from GamePlay's current stage and difficulty, then sets up the
 * raid buttons from the star count and the player's RAID value. Battle, raid, item and cancel
 * actions compare the current team id with the one captured on enable. If it changed, the team is
 * saved through CallService.ManageTeam, and CBManageTeam resumes the pending action using the
 * m_bExit, m_bToInven, m_bToRaid and m_bRefillEn flags. Server replies are parsed with LitJson and
 * merged into the game save. Then the code changes scene, runs the raid result callback or closes
 * the dialog.
 */
using UnityEngine;
using LitJson;
public partial class PrepareBattleDialog : MonoBehaviour
{
	/// <summary>
	/// Caches the buttons and texts and wires every main button to OnButton. If asset bundles are
	/// not ready it returns at once, leaving all callbacks unset.
	/// </summary>
	void Start()
	{
		if(!ABLoader.IsReady())
		{
			return;
		}
		
		m_bReady = false;
		m_btBattle = transform.Find("BattleButton").GetComponent<HudInput>();
		m_btCancel = transform.Find("CancelButton").GetComponent<HudInput>();
		m_btItem = transform.Find("ItemButton").GetComponent<HudInput>();
		
		textHeader = transform.Find("PrepareMenu/TextHeader").GetComponent<TypogenicText>();
		textEnergy = transform.Find("PrepareMenu/EnergyUse/TextNumEnergy").GetComponent<TypogenicText>();
		
		m_btFriendSelect = transform.Find("FriendList").GetComponent<HudInput>();
		m_friendUseIcon = transform.Find("FriendList/icon").GetComponent<SpriteRenderer>();
		// The icon's starting sprite is kept as the empty-slot image, which DisableFriendUse puts
		// back when no friend is chosen.
		m_sprBlank = m_friendUseIcon.sprite;
		
		m_btFriendSelect.SetMouseUpCallback(OnButton);
		m_btBattle.SetMouseUpCallback(OnButton);
		m_btCancel.SetMouseUpCallback(OnButton);
		m_btItem.SetMouseUpCallback(OnButton);
		
		
	}
	
	/// <summary>
	/// Runs each time the dialog is shown, so all per-stage content is rebuilt here rather than in
	/// Start. On first activation Unity calls OnEnable before Start, so nothing cached in Start can
	/// be relied on here.
	/// </summary>
	void OnEnable()
	{
		if(!ABLoader.IsReady())
		{
			return;
		}
		
		gStagUse = GamePlay.GetCurrentStage();
		m_nCurrentDiff = GamePlay.GetCurrentMap().m_nCurrentDifficult;
		// The difficulty is read before this check, so GetCurrentMap must already return a map.
		if(gStagUse == null)
			return;
		GameCharacterData[] GCmonster = gStagUse.GetMonType();
		// Looked up again because on first activation Start has not run yet.
		textHeader = transform.Find("PrepareMenu/TextHeader").GetComponent<TypogenicText>();
		textEnergy = transform.Find("PrepareMenu/EnergyUse/TextNumEnergy").GetComponent<TypogenicText>();
		m_star = transform.Find("star").GetComponent<StarShow>();
		m_star.onMouseDown = OnStar;
		textHeader.Text = gStagUse.Title.ToUpper();
		// Concatenating with an empty string turns the energy number into text.
		textEnergy.Text = string.Empty + gStagUse.EnergyUSe;
		if(m_bUnderWorldMode)
		{
			m_star.gameObject.SetActive(false);
		}
		else
		{
			m_star.gameObject.SetActive(true);
			m_star.ShowStarEachStar(gStagUse.GetStarEachDiff(m_nCurrentDiff));
		}	
		
		
		// The "descript" child is optional. When it exists it becomes the panel that Update shows
		// after a star tap, and its text lists the star conditions.
		Transform txt_detail = transform.Find("descript");
		if(txt_detail!=null)
		{
			m_3StarCondDialog = txt_detail.gameObject;
			TextMesh txt_mesh = transform.Find("descript/text").GetComponent<TextMesh>();
			txt_mesh.text = StarCalculate.GetStarsConditionText(gStagUse);
		}
		
		
		// There are always five enemy slots, numbered from 1. Monsters past the fifth are not
		// shown, and unused slots get null. For example, with 3 monsters, slots 1–3 are filled and
		// slots 4–5 are empty.
		enemyList = new EnemyList[5];
		for(int i=0;i<5;i++)
		{
			enemyList[i]= new EnemyList();
			if(i<GCmonster.Length)
			{
				enemyList[i].SetData(GCmonster[i], gameObject, i+1);
			}
			else
			{
				enemyList[i].SetData(null, gameObject, i+1);
			}
		}
		
		GameItemData[] ItemDrop;
		// Drops depend on mode and difficulty and fill six slots in the same way as the enemies.
		ItemDrop = GamePlay.GetCurrentStage().GetItemsDrop(m_bUnderWorldMode,m_nCurrentDiff);
		itemList  = new ItemList[6];
		for(int i=0;i<6;i++)
		{
			itemList[i]= new ItemList();
			if(i<ItemDrop.Length)
			{
				itemList[i].SetData(ItemDrop[i], gameObject, i+1);
			}
			else
			{
				itemList[i].SetData(null, gameObject, i+1);
			}
		}
		
		// This team id snapshot lets later actions detect team edits made while the dialog is
		// open. Such edits are saved before leaving. The flags are reset so CBManageTeam cannot
		// replay an action from an earlier showing.
		m_nOldTeamID = GamePlay.data.CurrentTeamId;
		m_bExit = false;
		m_bToInven = false;		
		m_bToRaid = false;
		
		UpdateRaidButton();
		
		// Stages that do not allow revive also clear any chosen helper in GamePlay and blank the
		// icon.
		if(!gStagUse.IsCanRevive())
		{
			GamePlay.m_jsFriendUse = null;
			DisableFriendUse();
		}
	}
	
	/// <summary>
	/// Starts a one-second timer that Update counts down. While it runs, the star-condition panel
	/// stays visible.
	/// </summary>
	void OnStar()
	{
		m_fShow3StarsCondition = 1.0f;
	}
	
	/// <summary>
	/// The buttons are found again on every call. With fewer than 3 stars at this difficulty, every
	/// raid control is greyed and disabled. Otherwise all are enabled and wired, then disabled one
	/// by one by RAID: single raid needs at least 1, the ten button needs m_nRaidLv2, and VIP plus
	/// the +/- buttons need m_nVipRaid.
	/// </summary>
	void UpdateRaidButton()
	{
		m_btRaid1 = transform.Find("RaidMenu/button_raid_1").GetComponent<HudInput>();
		m_btRaid10 = transform.Find("RaidMenu/button_raid_10").GetComponent<HudInput>();		
		m_btRaidVIP = transform.Find("RaidMenu/button_raid_vip").GetComponent<HudInput>();		
		m_btRaidMinus = transform.Find("RaidMenu/button_minus").GetComponent<HudInput>();
		m_btRaidPlus = transform.Find("RaidMenu/button_plus").GetComponent<HudInput>();
		
		if(gStagUse.GetStarEachDiff(m_nCurrentDiff) < 3)
		{
			GameUtil.UpdateBtnSelected(m_btRaid1, GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected(m_btRaid10, GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected(m_btRaidVIP, GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected(m_btRaidMinus, GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected(m_btRaidPlus, GameUtil.colorDisable);
			
			m_btRaid1.m_bEnable = false;
			m_btRaid10.m_bEnable = false;
			m_btRaidVIP.m_bEnable = false;
			m_btRaidMinus.m_bEnable = false;
			m_btRaidPlus.m_bEnable = false;
			// The VIP count label is refreshed even when raids are locked.
			UpdateVIPRaidBT();
			return;
		}
		
		
		
		GameUtil.UpdateBtnSelected(m_btRaid1, Color.white);
		GameUtil.UpdateBtnSelected(m_btRaid10, Color.white);
		GameUtil.UpdateBtnSelected(m_btRaidVIP, Color.white);		
		GameUtil.UpdateBtnSelected(m_btRaidMinus, Color.white);		
		GameUtil.UpdateBtnSelected(m_btRaidPlus, Color.white);
		
		m_btRaid1.m_bEnable = true;
		m_btRaid10.m_bEnable = true;
		m_btRaidVIP.m_bEnable = true;	
		m_btRaidMinus.m_bEnable = true;
		m_btRaidPlus.m_bEnable = true;
		
		m_btRaid1.SetMouseUpCallback(OnRaidBT);
		m_btRaid10.SetMouseUpCallback(OnRaidBT);	
		m_btRaidVIP.SetMouseUpCallback(OnRaidBT);
		m_btRaidMinus.SetMouseUpCallback(OnRaidBT);
		m_btRaidPlus.SetMouseUpCallback(OnRaidBT);
		
		if(GamePlay.data.Player.RAID<1)
		{
			GameUtil.UpdateBtnSelected(m_btRaid1, GameUtil.colorDisable);
			m_btRaid1.m_bEnable = false;
		}
		
		if(GamePlay.data.Player.RAID<m_nRaidLv2)
		{
			GameUtil.UpdateBtnSelected(m_btRaid10, GameUtil.colorDisable);
			m_btRaid10.m_bEnable = false;		
		}
		
		if(GamePlay.data.Player.RAID<m_nVipRaid)
		{
			GameUtil.UpdateBtnSelected(m_btRaidVIP, GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected(m_btRaidMinus, GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected(m_btRaidPlus, GameUtil.colorDisable);
			
			m_btRaidVIP.m_bEnable = false;
			m_btRaidMinus.m_bEnable = false;
			m_btRaidPlus.m_bEnable = false;
		}
		
		UpdateVIPRaidBT();		
	}
	
	/// <summary>
	/// Stores the count for GotoRaid. If the team changed, the team is saved first. m_bToRaid is
	/// set only when energy is enough, so CBManageTeam runs GotoRaid; with m_bRefillEn set it opens
	/// the energy refill instead. A tap made while a request is loading is dropped.
	/// </summary>
	void Raid(int nNum)
	{		
		m_nNumRaid = nNum;
		if(GamePlay.data.CurrentTeamId != m_nOldTeamID)
		{
			if(!CallService.Use(this).IsLoading())
			{
				if(!m_bRefillEn)
				{
					m_bToRaid = true;
				}
				
				// The id is updated before the reply arrives, so a second tap goes straight to
				// GotoRaid instead of saving again.
				m_nOldTeamID = GamePlay.data.CurrentTeamId;
				CallService.Use(this).ManageTeam(CBManageTeam,GamePlay.data.GetAllTeamSave());	

			}
			
		}else
		{
			GotoRaid();
		}
	}
	
	/// <summary>
	/// Builds the confirmation from a localized template by replacing %d with the total energy,
	/// EnergyUSe times the raid count. For example, 6 energy × 10 raids shows "60". Both stamina
	/// branches show the same box; they differ only in m_bRefillEn, which Raid and CBManageTeam
	/// read later.
	/// </summary>
	void OnRaidBT(GameObject go)
	{				
		string message = GameUtil.TEXT("raid_en_need");
		string header = string.Empty;		
		
		m_bRefillEn = false;
		
		if(go == m_btRaid1.gameObject)
		{
			message = message.Replace("%d",string.Empty + gStagUse.EnergyUSe);
			header = GameUtil.TEXT("raid_1_ask");
			
			if(GamePlay.data.Player.Stamina < gStagUse.EnergyUSe)
			{
				m_bRefillEn = true;
				GameUtil.ShowMessageBoxCANCEL(message, header, ()=>{Raid(1);}, null, "UI_12");
			}else
			{
				GameUtil.ShowMessageBoxCANCEL(message, header, ()=>{Raid(1);}, null, "UI_12");
			}
			
			// Stored on Purchase as the action to continue with. CBRaid clears it.
			Purchase.s_acPurchaseContinue = ()=>{Raid(1);};
		}else if(go == m_btRaid10.gameObject)
		{
			message = message.Replace("%d",string.Empty + (gStagUse.EnergyUSe * m_nRaidLv2));
			header = GameUtil.TEXT("raid_10_ask");
			
			if(GamePlay.data.Player.Stamina < (gStagUse.EnergyUSe * m_nRaidLv2))
			{
				m_bRefillEn = true;
				GameUtil.ShowMessageBoxCANCEL(message, header, ()=>{Raid(m_nRaidLv2);}, null, "UI_12");
			}else
			{
				GameUtil.ShowMessageBoxCANCEL(message, header, ()=>{Raid(m_nRaidLv2);}, null, "UI_12");
			}
			
			Purchase.s_acPurchaseContinue = ()=>{Raid(m_nRaidLv2);};
		}else if(go == m_btRaidVIP.gameObject)
		{
			// Players with VIPLEVEL below 1000000 get the confirm box. Others get an information
			// box and no raid.
			if(GamePlay.data.Player.VIPLEVEL < 1000000)
			{
				message = message.Replace("%d",string.Empty + (gStagUse.EnergyUSe * m_nVipRaid));
				header = GameUtil.TEXT("raid_vip_ask").Replace("%d", string.Empty+ m_nVipRaid);
				
				if(GamePlay.data.Player.Stamina >= (gStagUse.EnergyUSe * m_nVipRaid))
				{
					GameUtil.ShowMessageBoxCANCEL(message, header, ()=>{Raid(m_nVipRaid);}, null, "UI_12");
				}else
				{
					m_bRefillEn = true;
					GameUtil.ShowMessageBoxCANCEL(message, header, ()=>{Raid(m_nVipRaid);}, null, "UI_12");
				}
			}else
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("vip_raid"), GameUtil.TEXT("vip_raid_detail"), null, "UI_12");
			}
		}else if(go == m_btRaidPlus.gameObject)
		{
			// Plus raises the count, then caps it at the player's RAID value and at 99. For
			// example, with RAID 50, a count of 50 becomes 51, then 50 again.
			m_nVipRaid++;
			if(m_nVipRaid>=GamePlay.data.Player.RAID)
			{
				m_nVipRaid = GamePlay.data.Player.RAID;
			}
			
			if(m_nVipRaid>99)
			{
				m_nVipRaid = 99;
			}
			
			UpdateVIPRaidBT();
		}else if(go == m_btRaidMinus.gameObject)
		{
			// Minus lowers the count only while it is above 11, so 11 is the floor.
			if(m_nVipRaid>11)
			{
				m_nVipRaid--;
			}
			
			UpdateVIPRaidBT();
		}
	}
	
	void UpdateVIPRaidBT()
	{
		TypogenicText tx = m_btRaidVIP.transform.Find("text_num").GetComponent<TypogenicText>();
		tx.Text = "X "+m_nVipRaid;
	}
	
	/// <summary>
	/// Battle needs a non-empty team. After a team save, none of the exit, inventory or raid flags
	/// is set, so CBManageTeam ends in GotoBattle, or in the energy refill if m_bRefillEn is still
	/// set from a raid prompt.
	/// </summary>
	void OnButton(GameObject go)
	{
		if(go == m_btBattle.gameObject)
		{
			if(!GamePlay.IsNoCharInCurrentTeam())
			{
				if(GamePlay.data.CurrentTeamId != m_nOldTeamID)
                {
                    if (!CallService.Use(this).IsLoading())
                    {
                        m_nOldTeamID = GamePlay.data.CurrentTeamId;
                        CallService.Use(this).ManageTeam(CBManageTeam, GamePlay.data.GetAllTeamSave());
                    }
                }
                else
                {
                    GotoBattle();
                }


                return;
			}
			
			GameUtil.ShowMessageBox(GameUtil.TEXT("alert_no_hero_inteam_header"), GameUtil.TEXT("alert_no_hero_inteam_desc"), null, "UI_12");
			
		}else if(go == m_btCancel.gameObject)
		{
			if(GamePlay.data.CurrentTeamId != m_nOldTeamID)
			{
				if(!CallService.Use(this).IsLoading())
				{
					m_bExit = true;
					m_nOldTeamID = GamePlay.data.CurrentTeamId;
					CallService.Use(this).ManageTeam(CBManageTeam,GamePlay.data.GetAllTeamSave());	
					
				}
				
			}else
			{
				ExitDialog();
			}
			
		}else if(m_btFriendSelect.gameObject == go)
		{
			if(!gStagUse.IsCanRevive())
			{
				GameUtil.ShowMessageBox(GameUtil.TEXT("cannot_use_friend_header"), 
					GameUtil.TEXT("cannot_use_friend_detail"), null, "UI_12");
				return;
			}
				
			
			m_FriendList = (GameObject)GameObject.Instantiate(Resources.Load("UI/prepareBattle/friend_to_battle_box"));
			m_FriendList.GetComponent<FriendToBattleBox>().m_CBSelectFriend = CBSelectFriend;
		}else if(m_btItem.gameObject == go)
		{
			// The item action waits for the team save and then runs m_acOnItemClick from
			// CBManageTeam.
			if(GamePlay.data.CurrentTeamId != m_nOldTeamID)
			{
                if (!CallService.Use(this).IsLoading())
				{
					m_bToInven = true;
					m_nOldTeamID = GamePlay.data.CurrentTeamId;
					CallService.Use(this).ManageTeam(CBManageTeam,GamePlay.data.GetAllTeamSave());	
				}

				return;
			}
			
			if(m_acOnItemClick!=null)
			{
				m_acOnItemClick();
			}
		}
		
	}
	
	/// <summary>
	/// If there is an Animator, plays the "OUT" state; otherwise hides the window at once.
	/// </summary>
	void ExitDialog()
	{
		Animator ani = GetComponent<Animator>();
		if(ani == null)
		{
			DestroyWindow();	
		}else
		{
			ani.Play("OUT");
		}
		
	}
	
	
	/// <summary>
	/// Returns early while the friend box is open, so the star-panel timer pauses. It counts down
	/// with unscaled time, so it still runs when timeScale is 0.
	/// </summary>
	void Update () {
		if(!ABLoader.IsReady())
		{
			return;
		}

        if (m_FriendList!=null)
		{
			return;
		}
		
		if(m_fShow3StarsCondition>0)
		{
			m_fShow3StarsCondition-=Time.unscaledDeltaTime;
			if(m_3StarCondDialog!=null)
			{
				m_3StarCondDialog.SetActive(true);
			}
		}else
		{
			if(m_3StarCondDialog!=null)
			{
				m_3StarCondDialog.SetActive(false);
			}
		}
		
		SceneManage.SetDebug(" s_acPurchaseContinue "+Purchase.s_acPurchaseContinue);
	}
	
	
	/// <summary>
	/// Resets the battle state: a random burst gauge between 0 and 40, wave 0 and the victory flag.
	/// The friend id stays empty when no helper is chosen. The underworld request sends no
	/// difficulty.
	/// </summary>
	void GotoBattle()
	{		
		string strFriendUse=string.Empty;		
		PlayerData.m_fBurstGuage = Random.Range(0.0f, 40.0f);
		
		GamePlay.data.CurrentWaveId = 0;
		SceneBattle.s_bShowVictory = true;
		GameStage gstageUse = GamePlay.GetCurrentStage();
		m_nCurrentDiff = GamePlay.GetCurrentMap().m_nCurrentDifficult;
		
		if(GamePlay.m_jsFriendUse!=null)
		{
			strFriendUse = GamePlay.m_jsFriendUse.m_strPlayerId;
		}
		
		if(!m_bUnderWorldMode)
		{
			CallService.Use(this).Battle(gstageUse.MapID,
				GamePlay.GetCurrentTeam().GetBattlePower(),strFriendUse,CBBattle,m_nCurrentDiff);
		}else
		{
			CallService.Use(this).BattleUnderWorld(gstageUse.MapID,GamePlay.GetCurrentTeam().GetBattlePower(),
				strFriendUse,CBBattleUnderWorld);
			
		}
		
		
		
	}
	
	void GotoRaid()
	{
		
		// Checked again here because CBManageTeam can reach this method without going through
		// OnButton.
		if(GamePlay.IsNoCharInCurrentTeam())
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("alert_no_hero_inteam_header"), GameUtil.TEXT("alert_no_hero_inteam_desc"), null, "UI_12");
			return;
		}
			
		if(CallService.Use(this).IsLoading())
		{
			return;
		}
		
		GameStage gstageUse = GamePlay.GetCurrentStage();
		TeamSlot WorkTeam = GamePlay.GetCurrentTeam();
		CallService.Use(this).Raid(gstageUse.MapID,m_nNumRaid,m_nCurrentDiff,WorkTeam.strCharIdUse(), CBRaid);
	}
	
	/// <summary>
	/// A reply only counts as success when status is the string "1". The raid buttons are refreshed
	/// because the merged save can change RAID and stars. The "raid" data goes to m_acOnRaidClick.
	/// The purchase continuation is cleared on every path, including failure.
	/// </summary>
	void CBRaid(bool access, string result)
    {
		if(access)
        {
			JsonReader reader = new JsonReader(result);
			JsonData jsObj = JsonMapper.ToObject(reader);
			if(jsObj["status"].ToString()=="1")
			{
				JsonData updateJS = jsObj["data"];
				
				GamePlay.data.UpdateGameSave(updateJS, true);
				UpdateRaidButton();
				
				Purchase.s_acPurchaseContinue=null;
				
				if(m_acOnRaidClick!=null)
				{
					m_acOnRaidClick((JsonData)updateJS["raid"]);	
				}
			}		
			
		}else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
		
		Purchase.s_acPurchaseContinue=null;
	}
	
	/// <summary>
	/// After a successful save, the pending action is chosen in this order: exit, then inventory,
	/// then raid, then energy refill, then battle. The flags are not cleared here; OnEnable resets
	/// them. Any status other than "1" does nothing.
	/// </summary>
	void CBManageTeam(bool access, string result)
    {
		print("Callback CBManageTeam");
		
		if(access)
        {
			JsonReader reader = new JsonReader(result);
			JsonData jsObj = JsonMapper.ToObject(reader);
			if(jsObj["status"].ToString()=="1")
			{
				JsonData updateJS = jsObj["data"];
				
				GamePlay.data.UpdateGameSave(updateJS, true);
				ScenePrepareS.ClearCharAtHome();
			
				if(m_bExit)
				{
					ExitDialog();
				}else if(m_bToInven)
				{					
					if(m_acOnItemClick!=null)
					{
						m_acOnItemClick();
					}
				}else if(m_bToRaid)
				{
					GotoRaid();
				}else
				{
					if(m_bRefillEn)
					{					
						Purchase.ShowRefillEnergy();
					}else
					{
						GotoBattle();
					}
				}
			}
		}else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
	
	/// <summary>
	/// Keeps the battle log id and sends the stage message. If the current wave has no boss
	/// cinematic, it goes straight to SceneBattle under a loading overlay kept alive across the
	/// scene load by DontDestroyOnLoad. Otherwise it plays the cinematic first, with SceneBattle as
	/// the next scene. Asset bundles are unloaded on both paths.
	/// </summary>
	void CBBattle(bool access, string result)
    {
		print("Callback CBBattle");
		if(access)
        {
			JsonReader reader = new JsonReader(result);
			JsonData jsObj = JsonMapper.ToObject(reader);
			if(jsObj["status"].ToString()=="1")
			{
				JsonData updateJS = jsObj["data"];								
				GamePlay.data.UpdateGameSave(updateJS, true);
				
				
				GamePlay.data.m_strBattleLogId = updateJS["log_id"].ToString();
				
				StorySystem.SendGameMessage("stage_"+ GamePlay.data.CurrentStageId);
				
				GameStage gstageUse = GamePlay.GetCurrentStage();
				GuildBuffData.CheckGuildBonus(updateJS);
				if(gstageUse.GetCurrentWave().BossCinematic.Equals(string.Empty))
				{
					SceneBattle.s_bUse2xAndAuto = true;
					ABLoader.UnloadAll(false);
					
					SceneManage.m_adLoading = (GameObject)GameObject.Instantiate(Resources.
						Load("loading/ad_loading"));
					GameObject.DontDestroyOnLoad(SceneManage.m_adLoading);					
					UIBattleMoney.ResetGoldGet();
					SceneBattle.s_saveStoryWhenPassmap = null;
					SceneManage.SetNextSceneNameFade("SceneBattle", false, false);	
				}else
				{					
					ABLoader.UnloadAll(false);										
					UIBattleMoney.ResetGoldGet();
					SceneCinematic.m_strCinematicName = gstageUse.GetCurrentWave().BossCinematic;
					SceneBattle.s_saveStoryWhenPassmap = null;
					SceneCinematic.m_strNextScene = "SceneBattle";
					SceneManage.SetNextSceneNameFade("SceneCinematic",false,false);
				}
				
				
			}
			
		}else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
	
	/// <summary>
	/// Same flow as CBBattle, but with no log id, no loading overlay and no 2x/auto flag. Gold is
	/// reset only on the path without a cinematic.
	/// </summary>
	void CBBattleUnderWorld(bool access, string result)
    {
		print("Callback CBBattleUnderWorld");
		
		if(access)
        {
			JsonReader reader = new JsonReader(result);
			JsonData jsObj = JsonMapper.ToObject(reader);
			if(jsObj["status"].ToString()=="1")
			{
				JsonData updateJS = jsObj["data"];								
				GamePlay.data.UpdateGameSave(updateJS, true);
				
				StorySystem.SendGameMessage("stage_"+ GamePlay.data.CurrentStageId);
				
				GameStage gstageUse = GamePlay.GetCurrentStage();
				GuildBuffData.CheckGuildBonus(updateJS);
				
				if(gstageUse.GetCurrentWave().BossCinematic.Equals(string.Empty))
				{
					ABLoader.UnloadAll(false);
					
					UIBattleMoney.ResetGoldGet();
					SceneBattle.s_saveStoryWhenPassmap = null;
					SceneManage.SetNextSceneNameFade("SceneBattle", false, false);	
				}else
				{					
					ABLoader.UnloadAll(false);										
					
					SceneCinematic.m_strCinematicName = gstageUse.GetCurrentWave().BossCinematic;
					SceneCinematic.m_strNextScene = "SceneBattle";
					SceneManage.SetNextSceneNameFade("SceneCinematic",false,false);
				}
				
				
			}
			
		}else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}
	
	/// <summary>
	/// Reads the helper from GamePlay.m_jsFriendUse and shows its icon, stars and element. The
	/// limit sign shows "+CLASS" only when CLASS is above 0; for example, CLASS 2 shows "+2". The
	/// picker is destroyed either way, which lets Update run again.
	/// </summary>
	void CBSelectFriend()
	{	
		
		if(GamePlay.m_jsFriendUse != null)
		{
			GameCharacterData tempGCFriend = GamePlay.m_jsFriendUse.m_charSlotHff.CharData;
			m_friendUseIcon.sprite = tempGCFriend.GetCharIcon();
			
			m_friendUseIcon.transform.Find("elm").gameObject.SetActive(true);
			m_friendUseIcon.transform.Find("star").gameObject.SetActive(true);
			m_friendUseIcon.transform.Find("star").GetComponent<StarShow>().ShowStar(tempGCFriend.Stars);
			m_friendUseIcon.transform.Find("elm").GetComponent<SpriteRenderer>().sprite = 
				GamePlay.m_jsFriendUse.m_charSlotHff.GetElementSprite();
				
			if(GamePlay.m_jsFriendUse.m_charSlotHff.CLASS > 0)
			{
				m_friendUseIcon.transform.Find("limit_sign").gameObject.SetActive(true);
				m_friendUseIcon.transform.Find("limit_sign/TextLimit").GetComponent<TypogenicText>().Text = "+"+(GamePlay.m_jsFriendUse.m_charSlotHff.CLASS);
				
			}else
			{
				m_friendUseIcon.transform.Find("limit_sign").gameObject.SetActive(false);
			}
		}else
		{
			
			DisableFriendUse();
		}
		
		Destroy(m_FriendList);
	}
	
	void DisableFriendUse()
	{
		// OnEnable can call this before Start has cached the icon, so it is looked up here when
		// missing.
		if(m_friendUseIcon==null)
		{
			m_friendUseIcon = transform.Find("FriendList/icon").GetComponent<SpriteRenderer>();
		}
		
		m_friendUseIcon.transform.Find("star").gameObject.SetActive(false);
		m_friendUseIcon.transform.Find("elm").gameObject.SetActive(false);
		m_friendUseIcon.transform.Find("limit_sign").gameObject.SetActive(false);
		m_friendUseIcon.sprite = m_sprBlank;
	}
	
	public void WindowReady()
	{
		m_bReady = true;
	}
	
	/// <summary>
	/// Deactivates the parent instead of destroying it, so showing it again runs OnEnable and
	/// rebuilds the content.
	/// </summary>
	public void DestroyWindow()
	{
		transform.parent.gameObject.SetActive(false);
		
	}
}
