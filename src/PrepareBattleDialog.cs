/*
 * Runs the pre-battle dialog for the current stage: OnEnable fills the header, energy cost, star
 * display, enemy and drop slots, raid buttons and friend slot, and button presses then lead to a
 * battle, a raid, the inventory hook or closing. Any action taken after the player switched team
 * first sends all teams through ManageTeam, records the pending action in the m_bExit, m_bToInven,
 * m_bToRaid and m_bRefillEn flags, and resumes it in CBManageTeam. Battles start through one of
 * three server calls chosen by the underworld and zodiac flags, and their callbacks update the
 * save and load the battle or cinematic scene. Raids go through Raid, GotoRaid and CBRaid, with
 * the result passed to m_acOnRaidClick. ItemList binds one drop item to its numbered slot under
 * the dialog.
 */
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// DestroyWindow deactivates this object's parent, so closing hides the container one level above
/// this component rather than destroying anything.
/// </summary>
public class PrepareBattleDialog : MonoBehaviour
{
	private bool m_bReady = false;

	//Label
	private TypogenicText textHeader;
	private TypogenicText textEnergy;

	//Enemy data
	private EnemyList[] enemyList;

	//Item List
	private ItemList[] itemList;

	//button
	private HudInput m_btBattle;
	private HudInput m_btCancel;
	private HudInput m_btItem;
	private HudInput m_btRaid1;
	private HudInput m_btRaid10;
	private HudInput m_btRaidVIP;
	private HudInput m_btRaidMinus;
	private HudInput m_btRaidPlus;
	private HudInput m_btFriendSelect;

	//friend to battle
	private GameObject m_FriendList = null;

	//star condition
	private GameObject m_3StarCondDialog = null;
	
	/// <summary>
	/// Friend slot icon; on first activation OnEnable runs before Start, which is why
	/// DisableFriendUse looks it up again when it is still null.
	/// </summary>
	private SpriteRenderer m_friendUseIcon;
	/// <summary>
	/// The icon's sprite as authored, captured in Start and put back by DisableFriendUse to show an
	/// empty friend slot.
	/// </summary>
	private Sprite m_sprBlank;

	private GameStage gStagUse;

	private StarShow m_star;

	/// <summary>
	/// Team id when the dialog opened or the team was last saved; every action compares it with
	/// GamePlay.data.CurrentTeamId and sends the teams through ManageTeam first when they differ.
	/// It is set to -1 after a failed save, so for any team id other than -1 the next press retries
	/// the save.
	/// </summary>
	private int m_nOldTeamID = -1;
	/// <summary>
	/// Pending-action flags read by CBManageTeam after a team save, checked in the order exit,
	/// inventory, raid, refill; when none is set, a battle starts.
	/// </summary>
	private bool m_bExit = false;
	private bool m_bToInven = false;
	private bool m_bToRaid = false;
	/// <summary>
	/// Set by OnRaidBT when stamina is below the raid cost; it stops Raid from setting m_bToRaid,
	/// so CBManageTeam opens the energy refill instead of raiding.
	/// </summary>
	private bool m_bRefillEn = false;
	/// <summary>
	/// Raid count for the VIP button, changed by the plus and minus buttons and capped at the
	/// player's RAID count and at 99; UpdateRaidButton also uses it to gate the VIP, plus and minus
	/// buttons.
	/// </summary>
	private int m_nVipRaid = 10;
	/// <summary>
	/// Raid count used by button_raid_10, and the minimum RAID count that enables that button.
	/// </summary>
	private int m_nRaidLv2 = 5;
	
	/// <summary>
	/// Hook for the item button, called directly or after a team save; nothing happens when it is
	/// unset.
	/// </summary>
	internal System.Action m_acOnItemClick;
	/// <summary>
	/// Receives the "raid" node from the data of a successful raid response.
	/// </summary>
	internal System.Action<JsonData> m_acOnRaidClick;

	private int m_nCurrentDiff;
	/// <summary>
	/// Seconds left to show the three-star conditions panel; OnStar sets it to 1 and Update counts
	/// it down.
	/// </summary>
	private float m_fShow3StarsCondition = 0.0f;

	/// <summary>
	/// When both mode flags are set, GotoBattle takes the underworld call.
	/// </summary>
	public bool m_bUnderWorldMode = false;
	public bool m_bZodiacMode = false;

	// Use this for initialization
	void Start ()
	{
		// Skips setup while ABLoader is not ready; Unity runs Start once per component, so these
		// lookups and callback bindings are not repeated later.
		if (!ABLoader.IsReady ())
		{
			return;
		}

		m_bReady = false;

		this.m_btBattle = this.transform.Find ("BattleButton").GetComponent("HudInput") as HudInput;
		this.m_btCancel = this.transform.Find ("CancelButton").GetComponent("HudInput") as HudInput;
		this.m_btItem = this.transform.Find ("ItemButton").GetComponent("HudInput") as HudInput;

		this.textHeader = this.transform.Find ("PrepareMenu/TextHeader").GetComponent ("TypogenicText") as TypogenicText;
		this.textEnergy = this.transform.Find ("PrepareMenu/EnergyUse/TextNumEnergy").GetComponent ("TypogenicText") as TypogenicText;


		this.m_btFriendSelect = this.transform.Find ("FriendList").GetComponent ("HudInput") as HudInput;
		this.m_friendUseIcon = this.transform.Find ("FriendList/icon").GetComponent ("SpriteRenderer") as SpriteRenderer;
		// Saved before any friend is shown so the empty look can be restored.
		this.m_sprBlank = this.m_friendUseIcon.sprite;

		// All four buttons share OnButton, which tells them apart by the GameObject passed in.
		this.m_btFriendSelect.SetMouseUpCallback (OnButton);
		this.m_btBattle.SetMouseUpCallback (OnButton);
		this.m_btCancel.SetMouseUpCallback (OnButton);
		this.m_btItem.SetMouseUpCallback (OnButton);
	}

	void OnEnable ()
	{
		if (!ABLoader.IsReady ())
		{
			return;
		}

		// Stage and difficulty are read on each enable, so reopening the dialog shows the stage
		// selected since; without a stage the rest of the setup is skipped.
		this.gStagUse = GamePlay.GetCurrentStage ();
		this.m_nCurrentDiff = GamePlay.GetCurrentMap().m_nCurrentDifficult;
		if (gStagUse == null)
		{
			return;
		}

		GameCharacterData[] enemyData = this.gStagUse.GetMonType ();

		// Looked up again here because on first activation OnEnable runs before Start.
		this.textHeader = this.transform.Find ("PrepareMenu/TextHeader").GetComponent ("TypogenicText") as TypogenicText;
		this.textEnergy = this.transform.Find ("PrepareMenu/EnergyUse/TextNumEnergy").GetComponent ("TypogenicText") as TypogenicText;
		this.m_star = this.transform.Find ("star").GetComponent ("StarShow") as StarShow;
		// Pressing the star display starts the timed three-star conditions panel in Update.
		this.m_star.onMouseDown = OnStar;

		textHeader.Text = gStagUse.Title.ToUpper ();
		textEnergy.Text = "" + gStagUse.EnergyUSe;

		// Underworld and zodiac stages hide the star display; other stages show the stars earned
		// at the current difficulty.
		if (this.m_bUnderWorldMode || this.m_bZodiacMode)
		{
			this.m_star.gameObject.SetActive (false);
		}
		else
		{
			this.m_star.gameObject.SetActive (true);
			this.m_star.ShowStarEachStar (gStagUse.GetStarEachDiff(this.m_nCurrentDiff));
		}

		//Dialog 3 Stars
		Transform t = this.transform.Find ("descript");
		// The conditions panel is optional; when it is absent, m_3StarCondDialog stays null and
		// Update skips it.
		if (t != null)
		{
			this.m_3StarCondDialog = t.gameObject;
			TextMesh text_descript = this.transform.Find ("descript/text").GetComponent("TextMesh") as TextMesh;
			if (this.m_bUnderWorldMode)
			{
				text_descript.text = StarCalculate.GetStarsConditionText (gStagUse);
			}
			else if (this.m_bZodiacMode)
			{
				text_descript.text = StarCalculate.GetStarsConditionText (gStagUse);
			}
			else
			{
				text_descript.text = StarCalculate.GetStarsConditionText (gStagUse);
			}
		}
						

		//Enemy List
		enemyList = new EnemyList[5];
		// Always five enemy slots, numbered 1 to 5; slots past the stage's monster types get null,
		// and any types beyond five are not shown.
		for(int i=0 ; i<5 ; i++)
		{
			enemyList[i] = new EnemyList();
			if(i<enemyData.Length)
			{
				enemyList[i].SetData (enemyData[i],this.gameObject,(i+1));
			}
			else
			{
				enemyList[i].SetData (null,this.gameObject,(i+1));
			}
		}

		// The drop list depends on the difficulty and on whether either special mode is on.
		GameItemData[] itmData = GamePlay.GetCurrentStage().GetItemsDrop (this.m_bUnderWorldMode || this.m_bZodiacMode, this.m_nCurrentDiff);

		//Item List
		itemList = new ItemList[6];
		// Six item slots named ItemList_1 to ItemList_6; e.g. with 4 drops, slots 5 and 6 get null
		// and ItemList.SetData hides them, and drops beyond six are not shown.
		for(int i=0 ; i<6 ; i++)
		{
			itemList[i] = new ItemList();
			
			if(i<itmData.Length)
			{
				itemList[i].SetData(itmData[i],this.gameObject,(i+1));
			}
			else
			{
				itemList[i].SetData(null,this.gameObject,(i+1));
			}
		}

		// Takes the team snapshot and clears the pending flags; m_bRefillEn is left as it is, to
		// be reset by OnRaidBT or the battle button.
		this.m_nOldTeamID = GamePlay.data.CurrentTeamId;
		this.m_bExit = false;
		this.m_bToInven = false;
		this.m_bToRaid = false;
		
		this.UpdateRaidButton ();
	
		// Stages that disallow revive also clear any chosen friend, both in GamePlay and on the
		// icon.
		if (!gStagUse.IsCanRevive () )
		{
			GamePlay.m_jsFriendUse = null;
			this.DisableFriendUse ();
		}
	}

	void OnStar()
	{
		// Counted down in unscaled time, so the panel shows for one second even when
		// Time.timeScale is 0.
		this.m_fShow3StarsCondition = 1.0f;
	}

	void UpdateRaidButton()
	{
		// Buttons are looked up on every call because CBRaid also calls this after a raid changes
		// the RAID count.
		this.m_btRaid1 = this.transform.Find ("RaidMenu/button_raid_1").GetComponent("HudInput") as HudInput;
		this.m_btRaid10 = this.transform.Find ("RaidMenu/button_raid_10").GetComponent("HudInput") as HudInput;
		this.m_btRaidVIP = this.transform.Find ("RaidMenu/button_raid_vip").GetComponent("HudInput") as HudInput;
		this.m_btRaidMinus = this.transform.Find ("RaidMenu/button_minus").GetComponent("HudInput") as HudInput;
		this.m_btRaidPlus = this.transform.Find ("RaidMenu/button_plus").GetComponent("HudInput") as HudInput;

		
		// Raiding needs three stars at the current difficulty; below that every raid control is
		// greyed and disabled, and no raid callbacks are bound.
		if (gStagUse.GetStarEachDiff(this.m_nCurrentDiff) < 3)
		{
			//disable
			GameUtil.UpdateBtnSelected (this.m_btRaid1,GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected (this.m_btRaid10,GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected (this.m_btRaidVIP,GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected (this.m_btRaidMinus,GameUtil.colorDisable);
			GameUtil.UpdateBtnSelected (this.m_btRaidPlus,GameUtil.colorDisable);
			this.m_btRaid1.m_bEnable = false;
			this.m_btRaid10.m_bEnable = false;
			this.m_btRaidVIP.m_bEnable = false;
			this.m_btRaidMinus.m_bEnable = false;
			this.m_btRaidPlus.m_bEnable = false;
		}
		else
		{
			//enable
			GameUtil.UpdateBtnSelected (this.m_btRaid1,Color.white);
			GameUtil.UpdateBtnSelected (this.m_btRaid10,Color.white);
			GameUtil.UpdateBtnSelected (this.m_btRaidVIP,Color.white);
			GameUtil.UpdateBtnSelected (this.m_btRaidMinus,Color.white);
			GameUtil.UpdateBtnSelected (this.m_btRaidPlus,Color.white);
			this.m_btRaid1.m_bEnable = true;
			this.m_btRaid10.m_bEnable = true;
			this.m_btRaidVIP.m_bEnable = true;
			this.m_btRaidMinus.m_bEnable = true;
			this.m_btRaidPlus.m_bEnable = true;

			// Callbacks are bound only in this branch, so the raid buttons of a stage without
			// three stars have no handlers.
			this.m_btRaid1.SetMouseUpCallback (OnRaidBT);
			this.m_btRaid10.SetMouseUpCallback (OnRaidBT);
			this.m_btRaidVIP.SetMouseUpCallback (OnRaidBT);
			this.m_btRaidMinus.SetMouseUpCallback (OnRaidBT);
			this.m_btRaidPlus.SetMouseUpCallback (OnRaidBT);

			// Each button then needs enough RAID count for its raid size: e.g. with RAID 7 and
			// m_nVipRaid 10, the single raid and the m_nRaidLv2 (5) raid stay enabled while VIP,
			// plus and minus are disabled.
			if (GamePlay.data.Player.RAID < 1)
			{
				GameUtil.UpdateBtnSelected (this.m_btRaid1,GameUtil.colorDisable);
				this.m_btRaid1.m_bEnable = false;
			}

			if (GamePlay.data.Player.RAID < this.m_nRaidLv2)
			{
				GameUtil.UpdateBtnSelected (this.m_btRaid10,GameUtil.colorDisable);
				this.m_btRaid10.m_bEnable = false;
			}

			if (GamePlay.data.Player.RAID < this.m_nVipRaid)
			{
				GameUtil.UpdateBtnSelected (this.m_btRaidVIP,GameUtil.colorDisable);
				GameUtil.UpdateBtnSelected (this.m_btRaidMinus,GameUtil.colorDisable);
				GameUtil.UpdateBtnSelected (this.m_btRaidPlus,GameUtil.colorDisable);
				this.m_btRaidVIP.m_bEnable = false;
				this.m_btRaidMinus.m_bEnable = false;
				this.m_btRaidPlus.m_bEnable = false;
			}

		}
		
		// The VIP count label is refreshed whether or not raiding is allowed.
		UpdateVIPRaidBT ();
	}

	private int m_nNumRaid;
	/// <summary>
	/// Stores the count for GotoRaid, then either saves a changed team first, with the raid resumed
	/// in CBManageTeam, or raids at once; with an unchanged team the raid request goes out even
	/// when m_bRefillEn is set.
	/// </summary>
	void Raid(int nNum)
	{
		this.m_nNumRaid = nNum;
		if (GamePlay.data.CurrentTeamId != this.m_nOldTeamID)
		{
			// A press while a request is loading is ignored, leaving m_nOldTeamID untouched so the
			// next press tries again.
			if (!CallService.Use (this).IsLoading ())
			{
				if (!this.m_bRefillEn)
					this.m_bToRaid = true;
				
				this.m_nOldTeamID = GamePlay.data.CurrentTeamId;
				CallService.Use (this).ManageTeam (CBManageTeam,GamePlay.data.GetAllTeamSave());
			}
		}
		else
		{
			this.GotoRaid ();
		}
	}

	void OnRaidBT(GameObject go)
	{
		// The "%d" in the question becomes the total energy cost: e.g. EnergyUSe 6 on the
		// button_raid_10 button gives 6 * 5 = 30.
		string strQuestion = GameUtil.TEXT ("raid_en_need");
		string strAlert = string.Empty;

		// Cleared on each press, so only a raid the player cannot afford at this moment leads to
		// the refill path.
		this.m_bRefillEn = false;
		if (go == this.m_btRaid1.gameObject)
		{
			strQuestion = strQuestion.Replace ("%d","" + gStagUse.EnergyUSe);
			strAlert = GameUtil.TEXT ("raid_1_ask");
			// Both branches show the same confirm box; they differ only in setting m_bRefillEn,
			// which steers Raid and CBManageTeam.
			if (GamePlay.data.Player.Stamina < gStagUse.EnergyUSe )
			{
				this.m_bRefillEn = true;
				GameUtil.ShowMessageBoxCANCEL (strQuestion, strAlert, () => { 
					Raid(1);
				}, null, "UI_12");
			}
			else
			{
				GameUtil.ShowMessageBoxCANCEL (strQuestion, strAlert, () => { 
					Raid(1);
				}, null, "UI_12");
			}

			// Lets a purchase flow run this raid again; CBRaid clears it once the raid call
			// returns.
			Purchase.s_acPurchaseContinue = delegate() {
				Raid(1);
			};
		}
		else if (go == this.m_btRaid10.gameObject)
		{
			strQuestion = strQuestion.Replace ("%d","" + gStagUse.EnergyUSe * this.m_nRaidLv2);
			strAlert = GameUtil.TEXT ("raid_10_ask");
			if (GamePlay.data.Player.Stamina < gStagUse.EnergyUSe * this.m_nRaidLv2 )
			{
				this.m_bRefillEn = true;
				GameUtil.ShowMessageBoxCANCEL (strQuestion, strAlert, () => { 
					Raid(this.m_nRaidLv2);
				}, null, "UI_12");
			}
			else
			{
				GameUtil.ShowMessageBoxCANCEL (strQuestion, strAlert, () => { 
					Raid(this.m_nRaidLv2);
				}, null, "UI_12");
			}

			Purchase.s_acPurchaseContinue = delegate() {
				Raid (this.m_nRaidLv2);
			};

		}
		else if (go == this.m_btRaidVIP.gameObject)
		{
			if (GamePlay.data.Player.VIPLEVEL < 1000000)
			{
				strQuestion = strQuestion.Replace ("%d","" + gStagUse.EnergyUSe * this.m_nVipRaid);
				strAlert = GameUtil.TEXT ("raid_vip_ask").Replace ("%d","" + this.m_nVipRaid);
				if (GamePlay.data.Player.Stamina < gStagUse.EnergyUSe * this.m_nVipRaid)
				{
					this.m_bRefillEn = true;
					GameUtil.ShowMessageBoxCANCEL (strQuestion, strAlert, () => {
						Raid (this.m_nVipRaid);
					}, null, "UI_12");
				}
				else
				{
					GameUtil.ShowMessageBoxCANCEL (strQuestion, strAlert, () => {
						Raid (this.m_nVipRaid);
					}, null,"UI_12");
				}
			}
			else 
			{
				GameUtil.ShowMessageBox (GameUtil.TEXT ("vip_raid"),GameUtil.TEXT ("vip_raid_detail"), null,"UI_12");
			}
		}
		else if (go == this.m_btRaidPlus.gameObject)
		{
			// Plus raises the count by one, clamped to the player's RAID count and then to 99:
			// e.g. with RAID 15 the count goes 10, 11, up to 15 and stays at 15.
			this.m_nVipRaid++;
			if (this.m_nVipRaid >= GamePlay.data.Player.RAID)
			{
				this.m_nVipRaid = GamePlay.data.Player.RAID;
			}

			if (this.m_nVipRaid > 99)
			{
				this.m_nVipRaid = 99;
			}
			
			this.UpdateVIPRaidBT ();
		}
		else if (go == this.m_btRaidMinus.gameObject)
		{
			// Minus lowers the count only while it is above 11, so it stops at 11 and never
			// returns to the starting 10.
			if (this.m_nVipRaid > 11)
			{
				this.m_nVipRaid--;
			}
			this.UpdateVIPRaidBT ();
		}
	}

	void UpdateVIPRaidBT()
	{
		// Shows the VIP count as "X n" on the button's text_num child.
		this.m_btRaidVIP.transform.Find ("text_num").GetComponent<TypogenicText> ().Text = "X " + this.m_nVipRaid;
	}

	void OnButton(GameObject go)
	{
		if (go == this.m_btBattle.gameObject)
		{
			// A battle needs at least one character in the current team; otherwise only an alert
			// is shown.
			if(!GamePlay.IsNoCharInCurrentTeam())
			{
				if (GamePlay.data.CurrentTeamId != this.m_nOldTeamID)
				{
					if (!CallService.Use (this).IsLoading ())
					{
						// All pending flags are cleared so CBManageTeam falls through to
						// GotoBattle after the save.
						this.m_bExit = false;
						this.m_bToInven = false;
						this.m_bToRaid = false;
						this.m_bRefillEn = false;
						this.m_nOldTeamID = GamePlay.data.CurrentTeamId;
						CallService.Use (this).ManageTeam (CBManageTeam,GamePlay.data.GetAllTeamSave());
					}
				}
				else
				{
					this.GotoBattle ();
				}
			}
			else
			{
				GameUtil.ShowMessageBox (GameUtil.TEXT ("alert_no_hero_inteam_header"),GameUtil.TEXT ("alert_no_hero_inteam_desc"),null,"UI_12");
			}
		}
		else if (go == this.m_btCancel.gameObject)
		{
			if (GamePlay.data.CurrentTeamId != this.m_nOldTeamID)
			{
				if (!CallService.Use (this).IsLoading ())
				{
					// Exit after the save; CBManageTeam checks this flag first.
					this.m_bExit = true;
					this.m_nOldTeamID = GamePlay.data.CurrentTeamId;
					CallService.Use (this).ManageTeam (CBManageTeam,GamePlay.data.GetAllTeamSave());
				}
			}
			else
			{
				this.ExitDialog ();
			}
		}
		else if (this.m_btFriendSelect.gameObject == go)
		{
			if (!this.gStagUse.IsCanRevive ())
			{
				GameUtil.ShowMessageBox (GameUtil.TEXT ("cannot_use_friend_header"), GameUtil.TEXT ("cannot_use_friend_detail"), null, "UI_12");
			}
			else
			{
				// The friend picker is a separate instance; while it exists Update does nothing,
				// and CBSelectFriend destroys it.
				this.m_FriendList = Instantiate(Resources.Load("UI/prepareBattle/friend_to_battle_box")) as GameObject;
				FriendToBattleBox fToBattle = this.m_FriendList.GetComponent<FriendToBattleBox>();
				fToBattle.m_CBSelectFriend = this.CBSelectFriend;
			}
		}
		else if (this.m_btItem.gameObject == go)
		{
			if (GamePlay.data.CurrentTeamId != this.m_nOldTeamID)
			{
				if (!CallService.Use (this).IsLoading ())
				{
					this.m_bToInven = true;
					this.m_nOldTeamID = GamePlay.data.CurrentTeamId;
					CallService.Use (this).ManageTeam (CBManageTeam,GamePlay.data.GetAllTeamSave());
				}
			}
			else if (this.m_acOnItemClick != null)
			{
				this.m_acOnItemClick ();
			}

		}
	}

	void ExitDialog()
	{
		// With an Animator the "OUT" animation plays and this method does not close the window
		// itself; without one the window is hidden at once.
		Animator ani = this.GetComponent<Animator> ();
		if (ani == null)
		{
			this.DestroyWindow();
			return;
		}
		ani.Play ("OUT");
	}

	void Update()
	{
		if (!ABLoader.IsReady ())
			return;

		// Freezes the conditions panel timer while the friend picker is open.
		if (this.m_FriendList != null)
			return;

		// The panel stays active until the timer runs out, then it is hidden on each frame.
		if (this.m_fShow3StarsCondition > 0)
		{
			this.m_fShow3StarsCondition -= Time.unscaledDeltaTime;
			if (this.m_3StarCondDialog != null)
				this.m_3StarCondDialog.SetActive (true);
		}
		else if (this.m_3StarCondDialog != null)
		{
			this.m_3StarCondDialog.SetActive (false);
		}
		
		SceneManage.SetDebug (" s_acPurchaseContinue " + Purchase.s_acPurchaseContinue);
	}

	void GotoBattle()
	{
		string strHelpFriendId = string.Empty;
		// Starts the burst gauge at a random float from 0 to 40 and resets to the first wave
		// before the server call.
		PlayerData.m_fBurstGuage = Random.Range (0f, 40f);
		GamePlay.data.CurrentWaveId = 0;
		SceneBattle.s_bShowVictory = true;

		GameStage gStage = GamePlay.GetCurrentStage ();
		this.m_nCurrentDiff = GamePlay.GetCurrentMap().m_nCurrentDifficult;
		if (GamePlay.m_jsFriendUse != null) 
		{
			strHelpFriendId = GamePlay.m_jsFriendUse.m_strPlayerId;
		}

		// The mode picks the call: neither flag gives the normal battle with difficulty, zodiac
		// alone gives BattleZodiac, and underworld, with or without zodiac, gives
		// BattleUnderWorld.
		if (!this.m_bUnderWorldMode && !this.m_bZodiacMode)
		{
			// Battle power passes through ObscuredInt before being sent as a plain int.
			ObscuredInt battlePower = (ObscuredInt)GamePlay.GetCurrentTeam().GetBattlePower();
			CallService.Use (this).Battle (gStage.MapID,(int)battlePower,strHelpFriendId,CBBattle, this.m_nCurrentDiff);
		}
		else if (!this.m_bUnderWorldMode && this.m_bZodiacMode)
		{
			ObscuredInt battlePower = (ObscuredInt)GamePlay.GetCurrentTeam ().GetBattlePower ();
			CallService.Use (this).BattleZodiac (gStage.MapID, (int)battlePower, strHelpFriendId, CBZodiac);
		}
		else
		{
			ObscuredInt battlePower = (ObscuredInt)GamePlay.GetCurrentTeam().GetBattlePower();
			CallService.Use (this).BattleUnderWorld (gStage.MapID,(int)battlePower,strHelpFriendId,CBBattleUnderWorld);
		}
	}
	
	void GotoRaid()
	{
		// Checked again here because GotoRaid is also reached from CBManageTeam after a team save.
		if(GamePlay.IsNoCharInCurrentTeam())
		{
			GameUtil.ShowMessageBox (GameUtil.TEXT ("alert_no_hero_inteam_header"),GameUtil.TEXT ("alert_no_hero_inteam_desc"),null,"UI_12");
		}
		else
		{
			if (!CallService.Use (this).IsLoading ())
			{
				GameStage g = GamePlay.GetCurrentStage ();
				TeamSlot t = GamePlay.GetCurrentTeam ();
				// Sends the count stored by Raid, the current difficulty and the ids of the team's
				// characters.
				CallService.Use (this).Raid (g.MapID, this.m_nNumRaid, this.m_nCurrentDiff, t.strCharIdUse(), CBRaid);
			}
		}
	}
	
	void CBRaid(bool access, string result)
	{
		if (access)
		{
			JsonReader reader = new JsonReader( result);
			JsonData jsResponse = JsonMapper.ToObject(reader);
			
			// Only status "1" counts as success; any other status changes nothing apart from
			// clearing the purchase continuation below.
			if (jsResponse["status"].ToString()=="1")
			{
				JsonData jsData = jsResponse["data"];
				GamePlay.data.UpdateGameSave (jsData,true);
				// The save now holds the new RAID count, so the buttons are gated again before the
				// result hook runs.
				this.UpdateRaidButton();
				Purchase.s_acPurchaseContinue = null;
				
				if (this.m_acOnRaidClick != null)
				{
					this.m_acOnRaidClick (jsData["raid"]);
				}
			}
		}
		else 
		{
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"),null,"UI_12");
		}
		
		// Cleared on every outcome, including a server failure.
		Purchase.s_acPurchaseContinue = null;
	}

	void CBManageTeam(bool access, string result)
	{
		print ("Callback CBManageTeam");
		if (access)
		{
			JsonReader reader = new JsonReader( result);
			JsonData jsResponse = JsonMapper.ToObject(reader);
			if (jsResponse["status"].ToString()=="1")
			{
				JsonData jsData = jsResponse["data"];
				GamePlay.data.UpdateGameSave (jsData,true);

				ScenePrepareS.ClearCharAtHome();

				// Resumes the action that triggered the save, and the first set flag wins; e.g.
				// after the battle button all flags are false and GotoBattle runs.
				if(this.m_bExit)
				{
					this.ExitDialog();
				}
				else if (this.m_bToInven)
				{
					if (this.m_acOnItemClick != null)
					{
						this.m_acOnItemClick();
					}
				}
				else if (this.m_bToRaid)
				{
					this.GotoRaid ();
				}
				else if (this.m_bRefillEn)
				{
					Purchase.ShowRefillEnergy ();
				}
				else
				{
					this.GotoBattle ();
				}
			}
			else
			{
				// A rejected or failed save resets the snapshot so the next action sends the team
				// again.
				this.m_nOldTeamID = -1;
			}
		}
		else
		{
			this.m_nOldTeamID = -1;
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"),null,"UI_12");
		}
	}
	
	void CBBattle(bool access, string result)
	{
		print ("Callback CBBattle");
		if (access)
		{
			JsonReader reader = new JsonReader( result);
			JsonData jsResponse = JsonMapper.ToObject(reader);
			// A status other than "1" leaves the dialog as it is, with no message.
			if (jsResponse["status"].ToString()=="1")
			{
				JsonData jsData = jsResponse["data"];
				GamePlay.data.UpdateGameSave (jsData,true);
				// Only the normal battle stores the log id from the response.
				GamePlay.data.m_strBattleLogId = jsData["log_id"].ToString();

				StorySystem.SendGameMessage ("stage_" + GamePlay.data.CurrentStageId.ToString());

				GameStage gStage = GamePlay.GetCurrentStage ();

				GuildBuffData.CheckGuildBonus (jsData);

				// An empty BossCinematic on the current wave loads SceneBattle directly, keeping
				// the ad loading object alive across the load; otherwise SceneCinematic loads with
				// SceneBattle set as its next scene.
				if (gStage.GetCurrentWave().BossCinematic.Equals(string.Empty))
				{
					SceneBattle.s_bUse2xAndAuto = true;
					ABLoader.UnloadAll (false);
					SceneManage.m_adLoading = Instantiate(Resources.Load("loading/ad_loading")) as GameObject;
                    GameObject.DontDestroyOnLoad (SceneManage.m_adLoading);
					UIBattleMoney.ResetGoldGet ();
                    SceneBattle.s_saveStoryWhenPassmap = null;
                    SceneManage.SetNextSceneNameFade("SceneBattle", false, false);
                }
                else
				{

					ABLoader.UnloadAll (false);
					UIBattleMoney.ResetGoldGet ();
					
					SceneCinematic.m_strCinematicName = gStage.GetCurrentWave().BossCinematic;
					SceneBattle.s_saveStoryWhenPassmap = null;
					SceneCinematic.m_strNextScene = "SceneBattle";

                    SceneManage.SetNextSceneNameFade("SceneCinematic", false, false);
                }
			}
		}
		else
		{
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"),null,"UI_12");
		}
	}

	void CBBattleUnderWorld(bool access, string result)
	{
		print ("Callback CBBattleUnderWorld");
		if (access)
		{
			JsonReader reader = new JsonReader( result);
			JsonData jsResponse = JsonMapper.ToObject(reader);
			if (jsResponse["status"].ToString()=="1")
			{
				JsonData jsData = jsResponse["data"];
				GamePlay.data.UpdateGameSave (jsData,true);
				
				StorySystem.SendGameMessage ("stage_" + GamePlay.data.CurrentStageId.ToString());
				
				GameStage gStage = GamePlay.GetCurrentStage ();
				
				GuildBuffData.CheckGuildBonus (jsData);
				
				// Same scene choice as CBBattle, without the log id, the loading object or the
				// s_bUse2xAndAuto flag.
				if (gStage.GetCurrentWave().BossCinematic.Equals(string.Empty))
				{
					ABLoader.UnloadAll (false);
					UIBattleMoney.ResetGoldGet ();
					SceneBattle.s_saveStoryWhenPassmap = null;

					SceneManage.SetNextSceneNameFade ("SceneBattle",false,false);
				}
				else
				{
					ABLoader.UnloadAll (false);

					SceneCinematic.m_strCinematicName = gStage.GetCurrentWave().BossCinematic;
					SceneCinematic.m_strNextScene = "SceneBattle";

					SceneManage.SetNextSceneNameFade ("SceneCinematic",false,false);
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"),null,"UI_12");
		}
	}

	void CBZodiac(bool access, string result)
	{
		print ("Callback CBZodiac");
		if (access)
		{
			JsonReader reader = new JsonReader( result);
			JsonData jsResponse = JsonMapper.ToObject(reader);
			if (jsResponse["status"].ToString()=="1")
			{
				JsonData jsData = jsResponse["data"];
				GamePlay.data.UpdateGameSave (jsData,true);
				
				StorySystem.SendGameMessage ("stage_" + GamePlay.data.CurrentStageId.ToString());
				
				GameStage gStage = GamePlay.GetCurrentStage ();
				
				GuildBuffData.CheckGuildBonus (jsData);
				
				// Same scene choice as CBBattleUnderWorld.
				if (gStage.GetCurrentWave().BossCinematic.Equals(string.Empty))
				{
					ABLoader.UnloadAll (false);
					UIBattleMoney.ResetGoldGet ();
					SceneBattle.s_saveStoryWhenPassmap = null;
					
					SceneManage.SetNextSceneNameFade ("SceneBattle",false,false);
				}
				else
				{
					ABLoader.UnloadAll (false);
					
					SceneCinematic.m_strCinematicName = gStage.GetCurrentWave().BossCinematic;
					SceneCinematic.m_strNextScene = "SceneBattle";
					
					SceneManage.SetNextSceneNameFade ("SceneCinematic",false,false);
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"),null,"UI_12");
		}
	}


	void CBSelectFriend()
	{
		// A chosen friend fills the icon with the character's portrait, element and stars and,
		// when CLASS is above 0, a "+CLASS" badge; no friend restores the empty slot.
		if (GamePlay.m_jsFriendUse != null)
		{
			GameCharacterData gUse = GamePlay.m_jsFriendUse.m_charSlotHff.CharData;
			this.m_friendUseIcon.sprite = gUse.GetCharIcon();

			this.m_friendUseIcon.transform.Find ("elm").gameObject.SetActive (true);
			this.m_friendUseIcon.transform.Find ("star").gameObject.SetActive (true);
			this.m_friendUseIcon.transform.Find ("star").GetComponent<StarShow>().ShowStar(gUse.Stars);

			this.m_friendUseIcon.transform.Find ("elm").GetComponent<SpriteRenderer>().sprite = GamePlay.m_jsFriendUse.m_charSlotHff.GetElementSprite();
			
			//CLASS
			if (GamePlay.m_jsFriendUse.m_charSlotHff.CLASS > 0)
			{
				this.m_friendUseIcon.transform.Find ("limit_sign").gameObject.SetActive (true);
				this.m_friendUseIcon.transform.Find ("limit_sign/TextLimit").GetComponent<TypogenicText>().Text = "+" + GamePlay.m_jsFriendUse.m_charSlotHff.CLASS;
			}
			else
			{
				this.m_friendUseIcon.transform.Find ("limit_sign").gameObject.SetActive (false);
			}
		}
		else
		{
			this.DisableFriendUse();
		}

		// Destroying the picker here also lets Update resume.
		Destroy (this.m_FriendList);
	}
	
	void DisableFriendUse()
	{
		// This can run from OnEnable before Start has found the icon.
		if (this.m_friendUseIcon == null)
		{
			this.m_friendUseIcon = this.transform.Find ("FriendList/icon").GetComponent("SpriteRenderer") as SpriteRenderer;
		}
		this.m_friendUseIcon.transform.Find ("star").gameObject.SetActive (false);
		this.m_friendUseIcon.transform.Find ("elm").gameObject.SetActive (false);
		this.m_friendUseIcon.transform.Find ("limit_sign").gameObject.SetActive (false);
		
		this.m_friendUseIcon.sprite = this.m_sprBlank;
	}

	#region FUNCTION

	public void WindowReady()
	{
		this.m_bReady = true;
	}

	/// <summary>
	/// Hides the parent instead of destroying it, so the same dialog can be shown again, and
	/// OnEnable refills it when it is.
	/// </summary>
	public void DestroyWindow()
	{
		this.transform.parent.gameObject.SetActive (false);
	}

	#endregion
}

/// <summary>
/// Binds one drop item to its numbered slot; the instance holds the looked-up icon and star only
/// after SetData.
/// </summary>
class ItemList
{
	private SpriteRenderer sprItmIcon;
	private StarShow star;

	public ItemList()
	{

	}
	
	public void SetData(GameItemData itmData,GameObject parrent,int nId)
	{
		// nId is 1-based and names the child, e.g. 3 gives PrepareMenu/ItemList/ItemList_3; a
		// missing child throws when its gameObject is read.
		string strName = "PrepareMenu/ItemList/ItemList_" + nId;
		GameObject goItm = parrent.transform.Find (strName).gameObject;

		this.sprItmIcon = parrent.transform.Find (strName + "/IconItem").GetComponent<SpriteRenderer>();
		this.star = parrent.transform.Find (strName + "/IconItem/star").GetComponent<StarShow>();

		// A null item hides both the slot and its icon; otherwise both are shown with the item's
		// stars and sprite.
		if(itmData == null)
		{
			goItm.SetActive(false);
			this.sprItmIcon.gameObject.SetActive(false);
		}
		else
		{
			goItm.SetActive(true);
			this.sprItmIcon.gameObject.SetActive(true);
			
			this.star.ShowStar (itmData.Star());
			this.sprItmIcon.sprite = itmData.GetItemSprite();
		}
	}
}
