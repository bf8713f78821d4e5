/*
 * Drives a screen where up to four material characters are picked for a chosen main character and
 * then sent to the server to be fused or limit-broken. Show sets the main character and empties
 * the four slots. Picks from the character list and taps on filled slots both open the detail
 * panel, whose callback adds or removes a material and recomputes the cost. The slot array
 * m_CharToFusion is shared state, read by the cost calculation, the icon rebuild and the request.
 * A request first hands the pre-fusion data to the fusion scene; on a successful reply the new
 * save is applied, announcements are sent and the next scene is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using LitJson;

public class PrepareFusion : MonoBehaviour 
{
	/// <summary>
	/// Character-list slot index of the character last picked from the list, or -1 before any pick.
	/// SetCharToFusionSlot copies it into the first free material slot.
	/// </summary>
	private int m_nCharSlotSelectedId = -1;
	
	bool			m_bShow;
	FusionCharList m_FusionCharList;
	FusionCharDetail m_FusionCharDetail;
	HudInput []	m_hudIp;
	
	/// <summary>
	/// Four material entries, each a character-list slot index or -1 for an empty slot.
	/// ClearCharToFusionSlot sets all four to -1.
	/// </summary>
	int []		m_CharToFusion;	
	ArrayList	m_arrListFusionIcon;
	/// <summary>
	/// Index 0-3 of the material slot being handled. Adding a material sets it to the first free
	/// slot, and tapping a filled slot in Update sets it to that slot, which is the one
	/// RemoveCharFromFusionSlot clears.
	/// </summary>
	int			m_nFusionSlotId;
	HudInput m_btFusion;
	HudInput m_btLimitBreak;
	string			m_mainCharID;
	GameCharacter	m_mainChar;
	GameCharacterData m_mainCharData;
	FusionPossible	m_fusionPossible;
	/// <summary>
	/// Number of materials that pass the limit-break test in UpdateMoney. Both buttons use it to
	/// decide whether to ask for confirmation first.
	/// </summary>
	int m_numLimitBreakMat;
	bool m_bIndividual;
	CharacterSlot	m_curCharSlot;
	/// <summary>
	/// Gold seen at the last UpdateMoney, so Update only recomputes the cost labels after the
	/// player's gold has changed.
	/// </summary>
	int				PlayerCurrentGold;
	/// <summary>
	/// The "data" object of the last successful reply, applied to the game save in DoFusion.
	/// m_jsFuseInfo holds its "fuse_info" member.
	/// </summary>
	JsonData			m_jsSaveData;
	JsonData			m_jsFuseInfo;
	/// <summary>
	/// Cost of the current selection: main character level × number of materials × 100.
	/// </summary>
	int				m_nMoneyUse;
	// Use this for initialization
	void Start () 
	{	
		m_FusionCharList = transform.Find("fusionlist").GetComponent<FusionCharList>();
		m_FusionCharDetail = transform.Find("FusionCharDetail").GetComponent<FusionCharDetail>();
		m_fusionPossible = transform.Find("fusionPossible").GetComponent<FusionPossible>();
		m_btFusion = transform.Find("bt_fusion").GetComponent<HudInput>();
		m_btLimitBreak = transform.Find("bt_limitbreak").GetComponent<HudInput>();
		m_btFusion.SetMouseUpCallback( (go)=>{
			OnClickFusion();
		});
		m_btLimitBreak.SetMouseUpCallback( (go)=>{
			OnClickLimitBreak();
		});
		m_FusionCharList.SetSelectItemCB(CBSelectCharSlot);
		m_FusionCharDetail.SetCallBack(CBFusionDetail);
		m_FusionCharList.Enable();
		// Slot button i corresponds to m_CharToFusion[i]; the objects are named Slot_1 to Slot_4.
		m_hudIp = new HudInput[4];
		for(int i=0;i<4;i++)
		{
			m_hudIp[i] = transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<HudInput>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		for( int i=0;i<m_hudIp.Length;i++)
		{
			if( m_hudIp[i].Up )
			{
				// A tap only acts when the array exists and that slot holds a material. The slot
				// index is kept so that a later deselect answer (2) from the detail panel removes
				// this slot.
				if( m_CharToFusion != null && m_CharToFusion[i]>-1 )
				{
					m_nFusionSlotId = i;
					m_curCharSlot = GamePlay.data.CharList.CharFromSlot( m_CharToFusion[m_nFusionSlotId] );
					m_FusionCharDetail.Show(m_curCharSlot ,1);
				}
			}
		}
		// Every frame, all four slot button states are reset after they have been read.
		for( int i=0;i<m_hudIp.Length;i++)
		{
			m_hudIp[i].ClearBtn();
		}
		if( GamePlay.data.Player.Gold != PlayerCurrentGold )
		{
			UpdateMoney();
		}
	}
		
	void OnClickFusion()
	{
		// Clicks are ignored while a service call is still loading.
		if( !CallService.Use(this).IsLoading() )
		{
			JsonData jsIng = new JsonData();
			CharacterListManager listManager = GamePlay.data.CharList;
			bool bExistAnyFusion = false;
			
			// Entries for which CharFromSlot returns null are skipped; the CharIDs of the rest are
			// gathered in slot order into a JSON array.
			for( int i=0; i<4; i++ )
			{
				CharacterSlot chListItem = listManager.CharFromSlot(m_CharToFusion[i] );
				if( chListItem != null )
				{
					bExistAnyFusion = true;
					jsIng.Add(chListItem.CharID);
				}
			}
						
			if( !bExistAnyFusion )
			{
				GameDialog gameDialog = GameUtil.ShowMessageBox( GameUtil.TEXT("WARNING"),GameUtil.TEXT("fusion_empty_heroes"), null, "UI_12" );
			}
			else if( m_numLimitBreakMat>0 )
			{
				// When any material also qualifies for a limit break, the player must confirm
				// before the request is sent. Cancelling sends nothing.
				GameDialog gameDialog = GameUtil.ShowMessageBoxCANCEL( GameUtil.TEXT("heroes_detail_fusion_btn_1"),
					GameUtil.TEXT("fusion_has_limitbreak_heroes"),
					()=>{CallServiceFusion(jsIng,"1");}, null, "UI_12" );
			}
			else 
			{
				CallServiceFusion(jsIng,"0");
			}
		}
	}
		
	void OnClickLimitBreak()
	{
		if( !CallService.Use(this).IsLoading() )
		{
			JsonData jsIng = new JsonData();
			CharacterListManager listManager = GamePlay.data.CharList;
			bool bExistAnyFusion = false;
			
			for( int i=0; i<4; i++ )
			{
				CharacterSlot chListItem = listManager.CharFromSlot(m_CharToFusion[i] );
				if( chListItem != null )
				{
					bExistAnyFusion = true;
					jsIng.Add(chListItem.CharID);
				}
			}
						
			if( !bExistAnyFusion )
			{
				GameDialog gameDialog = GameUtil.ShowMessageBox( GameUtil.TEXT("WARNING"),GameUtil.TEXT("fusion_empty_heroes"), null, "UI_12" );
			}
			else if( m_numLimitBreakMat>1 )
			{
				// With more than one qualifying material the player confirms first. Otherwise the
				// request goes out at once with type "1".
				GameDialog gameDialog = GameUtil.ShowMessageBoxCANCEL( GameUtil.TEXT("heroes_detail_fusion_btn_2"),
					GameUtil.TEXT("limitbreak_more_heroes"),
					()=>{CallServiceFusion(jsIng,"1");}, null, "UI_12" );
			}
			else 
			{
				CallServiceFusion(jsIng,"1");
			}
		}
	}
	
	/// <summary>
	/// strType picks the analytics event: "0" logs a fusion and "1" a limit break, and the same
	/// string is passed to the server. PrepareShowDataFusion runs before the request, so the fusion
	/// scene receives the main character's data as it was before the reply changes the save.
	/// </summary>
	void CallServiceFusion(JsonData jsIng,string strType)
	{
		if( strType == "0" )
		{
			SendAnalytic.SendFusion(m_mainChar.m_CharacterSlotUse.CharID,m_mainChar.m_CharacterSlotUse.CharData.Name);
		}
		else if( strType == "1" )
		{
			SendAnalytic.SendLimitbreak(m_mainChar.m_CharacterSlotUse.CharID,m_mainChar.m_CharacterSlotUse.CharData.Name);
		}
		PrepareShowDataFusion();
		
		CallService.Use(this).Fusion( CBFusion,m_mainChar.m_CharacterSlotUse.CharID,jsIng, strType );			

	}
	
	/// <summary>
	/// When the call reaches the server, the reply text is parsed and the result is applied only if
	/// status is "1"; any other status is dropped without a message. A failed call shows a
	/// server-access error.
	/// </summary>
	void CBFusion(bool access,string result)
	{
		if( access )
		{
			//	コンバート
			JsonReader jsReader = new JsonReader( result );	
			JsonData jsAll = JsonMapper.ToObject(jsReader);
				
			if( jsAll["status"].ToString() == "1" )
			{	
				m_jsSaveData = jsAll["data"];
				m_jsFuseInfo = m_jsSaveData["fuse_info"];
				DoFusion();
			}
		}
		else
		{
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"), null, "UI_12" );
		}		
	}
	
	/// <summary>
	/// Called by the list with a character-slot index. It remembers the index, shows that character
	/// in the detail panel with mode 0, and disables the list until the panel answers.
	/// </summary>
	void CBSelectCharSlot(int n)
	{
		m_nCharSlotSelectedId = n;
		m_curCharSlot = GamePlay.data.CharList.CharFromSlot( n );
		m_FusionCharDetail.Show(m_curCharSlot, 0);
		m_FusionCharList.Disable();
	}
	
	/// <summary>
	/// Answer from the detail panel: 0 cancels, 1 adds the remembered character as a material, and
	/// 2 removes the material at m_nFusionSlotId. Every path re-enables the list. Adding and
	/// removing also recompute the cost and refresh the list icons against the new slot array.
	/// </summary>
	void CBFusionDetail(int n)
	{
		if( n == 0 )//	cancel
		{
			m_FusionCharDetail.Hide();
			m_FusionCharList.Enable();
		}
		else if( n == 1 )		//	select
		{
			StorySystem.SendGameMessage("bt_select");
			m_FusionCharDetail.Hide();		
			SetCharToFusionSlot();
			UpdateMoney();
			m_FusionCharList.Enable();
			m_FusionCharList.UpdateIcon(m_mainChar.m_CharacterSlotUse.CharID,m_CharToFusion,false);
		}
		else if( n == 2 )		//	deselect
		{
			m_FusionCharDetail.Hide();		
			RemoveCharFromFusionSlot();
			UpdateMoney();
			m_FusionCharList.Enable();
			m_FusionCharList.UpdateIcon(m_mainChar.m_CharacterSlotUse.CharID,m_CharToFusion,false);
		}
	}
	
	/// <summary>
	/// Recomputes the cost and limit-break availability from the slots. Limit break starts disabled
	/// and grey. A material enables it when its star and level are at least the main character's,
	/// the main character is at max level, and its CLASS is below 5. Example: a level-40 main
	/// character with three materials gives 40×3×100 = 12000, which turns red when above current
	/// gold.
	/// </summary>
	void UpdateMoney()
	{
		m_nMoneyUse = 0;
		m_numLimitBreakMat = 0;
		m_btFusion = transform.Find("bt_fusion").GetComponent<HudInput>();
		m_btLimitBreak = transform.Find("bt_limitbreak").GetComponent<HudInput>();
		m_btLimitBreak.m_bEnable = false;
		GameUtil.UpdateBtnSelected(m_btLimitBreak,Color.gray);
		if( m_mainChar != null )
		{
			int numMat = 0;
			CharacterListManager	listManager = GamePlay.data.CharList;			
			for( int i=0; i<4; i++ )
			{
				if( m_CharToFusion[i] > -1 )
				{
					CharacterSlot chListItem = listManager.CharFromSlot( m_CharToFusion[i] );			
					if( chListItem.Star>=m_mainChar.m_CharacterSlotUse.Star && 
						chListItem.m_nLevel>=m_mainChar.m_CharacterSlotUse.m_nLevel &&
						m_mainChar.m_CharacterSlotUse.IsMaxLevel(false)==true
						&& m_mainChar.m_CharacterSlotUse.CLASS < 5
					 )
					{
						m_btLimitBreak.m_bEnable = true;
						GameUtil.UpdateBtnSelected(m_btLimitBreak,Color.white);
						m_numLimitBreakMat++;
					}
					
					numMat ++;	
				}
			}
			
			m_nMoneyUse = (int)m_mainChar.m_CharacterSlotUse.m_nLevel*numMat*100;
		}
		
		// The callbacks are registered again on the button components just looked up.
		m_btFusion.SetMouseUpCallback( (go)=>{
			OnClickFusion();
		});
		m_btLimitBreak.SetMouseUpCallback( (go)=>{
			OnClickLimitBreak();
		});
		TypogenicText text_cost = m_btFusion.transform.Find("text_money").GetComponent<TypogenicText>();
		text_cost.Text = string.Empty+m_nMoneyUse;
		
		TypogenicText text_cost2 = m_btLimitBreak.transform.Find("text_money").GetComponent<TypogenicText>();			
		// The limit-break label shows the cost only while the button is enabled. Otherwise it
		// shows "0" and its colour is left as it was.
		if( m_btLimitBreak.m_bEnable )
		{
			text_cost2.Text = string.Empty+m_nMoneyUse;
		}
		else
		{
			text_cost2.Text = "0";
		}
		
		
		if( m_nMoneyUse > GamePlay.data.Player.Gold )
		{
			text_cost.ColorBottomLeft = Color.red;
			if( m_btLimitBreak.m_bEnable )
			{
				text_cost2.ColorBottomLeft = Color.red;
			}
		}
		else
		{
			text_cost.ColorBottomLeft = Color.white;
			if( m_btLimitBreak.m_bEnable )
			{
				text_cost2.ColorBottomLeft = Color.white;
			}
		}	
		PlayerCurrentGold = GamePlay.data.Player.Gold;		
	}
	
	/// <summary>
	/// Fills the fusion scene's static data: materials at positions 1-4 by slot, and the main
	/// character at 0 together with a before-fusion copy of its slot. With no materials it returns
	/// right after clearing, so the main character is not set.
	/// </summary>
	void PrepareShowDataFusion()
	{
		CharacterListManager	listManager = GamePlay.data.CharList;		
		bool bHasMaterial = false;
		SceneFusion.ClearCharacterFusion();
		for( int i=0; i<4; i++ )
		{
			CharacterSlot chListItem = listManager.CharFromSlot(m_CharToFusion[i] );
			if( chListItem != null )
			{
				bHasMaterial = true;
				SceneFusion.SetCharacterFusion(i+1,chListItem.CharData);				
			}
		}
		
		if( !bHasMaterial )
		{
			return;
		}
		SceneFusion.SetBeforeFusionMainCharData( m_mainChar.m_CharacterSlotUse );
		SceneFusion.SetCharacterFusion(0,m_mainCharData);			
	}
	
	/// <summary>
	/// Records the main character's class, skill levels 1-4 and max-level state, applies the reply
	/// to the save, then reloads the character and compares. A limit-break message is sent when
	/// class rose and star is above 4. A skill message is sent for each skill that went from below
	/// 10 to 10. A level message is sent when max level was newly reached and star is above 4.
	/// SceneFusion is also set as the next scene.
	/// </summary>
	void DoFusion()
	{
		int nClassBefore = m_mainChar.m_CharacterSlotUse.CLASS;
		int skill1 = m_mainChar.m_CharacterSlotUse.SkillLV(1);
		int skill2 = m_mainChar.m_CharacterSlotUse.SkillLV(2);
		int skill3 = m_mainChar.m_CharacterSlotUse.SkillLV(3);
		int skill4 = m_mainChar.m_CharacterSlotUse.SkillLV(4);
		bool bMax = m_mainChar.m_CharacterSlotUse.IsMaxLevel(false);

		StorySystem.SendGameMessage("fusion");
				
		//	update payload and arrangement
		GamePlay.data.UpdateGameSave( m_jsSaveData ,true);
		CharacterListManager	listManager = GamePlay.data.CharList;			
			
		// The main character is looked up again by CharID after the save update, so the after
		// values come from the updated list.
		CharacterSlot chListItem = listManager.CharSlotFromCharID( m_mainCharID );
		SceneFusion.SetAfterFusionMainCharData(chListItem,m_jsFuseInfo);
		ScenePrepareS.m_bClearCached = true;
	    SceneManage.SetNextSceneName("SceneFusion");
			
		int skill1_ = chListItem.SkillLV(1);
		int skill2_ = chListItem.SkillLV(2);
		int skill3_ = chListItem.SkillLV(3);
		int skill4_ = chListItem.SkillLV(4);
		bool bMax_ = chListItem.IsMaxLevel(false);

		string strClassBefore = (string.Empty+chListItem.CLASS);
		string heroID = (string.Empty+chListItem.CharData.HeroID);
		
		if( chListItem.CLASS > nClassBefore && chListItem.Star > 4 )
		{
			socketmanager.Obj.say_limit_break(strClassBefore, heroID, chListItem.SkillLVFeed());
		}
		if( skill1 != 10 && skill1_ == 10 )
		{
			socketmanager.Obj.say_skill_levelup(chListItem.Skill[1].Name, heroID, chListItem.SkillLVFeed());
		}
		if( skill2 != 10 && skill2_ == 10 )
		{
			socketmanager.Obj.say_skill_levelup(chListItem.Skill[2].Name, heroID,  chListItem.SkillLVFeed());
		}
		if( skill3 != 10 && skill3_ == 10 )
		{
			socketmanager.Obj.say_skill_levelup(chListItem.Skill[3].Name, heroID,  chListItem.SkillLVFeed());
		}
		if( skill4 != 10 && skill4_ == 10 )
		{
			socketmanager.Obj.say_skill_levelup(chListItem.Skill[4].Name, heroID,  chListItem.SkillLVFeed());
		}
		if( !bMax )
		{
			if( bMax_ == true && chListItem.Star > 4 )
			{
				socketmanager.Obj.say_herolevelup((string.Empty+chListItem.m_nLevelMax), heroID,  chListItem.SkillLVFeed());
			}
		}

	}
	
	public bool IsShow()
	{
		return m_bShow;
	}
	
	public void Hide()
	{
		m_bShow = false;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The screen is only rebuilt when a different character is passed. Showing the same one again
	/// keeps the chosen materials and cost.
	/// </summary>
	public void Show(GameCharacter gDat )
	{
		if( gDat != m_mainChar )
		{
			m_mainChar = gDat;
			m_mainCharID = gDat.m_CharacterSlotUse.CharID;
			m_mainCharData = gDat.GetStaticCharData();
			SetMainCharacter();	
			m_FusionCharList = transform.Find("fusionlist").GetComponent<FusionCharList>();
			m_FusionCharList.UpdateIcon(m_mainChar.m_CharacterSlotUse.CharID,m_CharToFusion,true);
			UpdateMoney();
		}
		gameObject.SetActive(true);	
		m_bShow = true;		
	}
	
	/// <summary>
	/// Destroys the icons from the last rebuild and makes all four slot sprites opaque white.
	/// Callers then recreate the icons from m_CharToFusion.
	/// </summary>
	void PrepareFusionSlot()
	{
		if( m_arrListFusionIcon != null )
		{
			for( int i = 0; i < m_arrListFusionIcon.Count; i++ )
			{
			    GameObject go = (GameObject)m_arrListFusionIcon[i];
			   	Destroy(go);
			}
			m_arrListFusionIcon.Clear();
		}
		else
		{
			m_arrListFusionIcon = new ArrayList();
		}
		for( int i=0;i<4;i++ )
		{
			transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
		}
	}
	
	/// <summary>
	/// For a new main character: empties all slots, removes the icons, and refreshes fusionPossible
	/// with the empty array.
	/// </summary>
	void SetMainCharacter()
	{
		ClearCharToFusionSlot();	
		PrepareFusionSlot();
		m_fusionPossible = transform.Find("fusionPossible").GetComponent<FusionPossible>();
		m_fusionPossible.UpdateData(m_mainChar,m_CharToFusion);
		m_fusionPossible.gameObject.SetActive(true);
	}	
	
	void ClearCharToFusionSlot()
	{
		m_CharToFusion = new int[4];
		m_CharToFusion[0] = -1;
		m_CharToFusion[1] = -1;
		m_CharToFusion[2] = -1;
		m_CharToFusion[3] = -1;
	}
	
	/// <summary>
	/// Puts m_nCharSlotSelectedId into the first empty slot, then rebuilds every icon. For example,
	/// slots {5,-1,8,-1} with selection 12 become {5,12,8,-1}. When all four slots are filled, a
	/// warning is shown and nothing changes.
	/// </summary>
	public void SetCharToFusionSlot()
	{
		bool bFull = true;
		
		for( int i=0;i<4;i++ )
		{
			if( m_CharToFusion[i] == -1 )
			{
				bFull = false;
				m_nFusionSlotId = i;
				break;
			}
		}
		
		if( bFull )
		{
			//	message
			GameDialog gameDialog = GameUtil.ShowMessageBox( GameUtil.TEXT("WARNING"),GameUtil.TEXT("fusion_slot_full"), null, "UI_12" );
			return;
		}
		
		PrepareFusionSlot();		
		//	add to matrail
		m_CharToFusion[m_nFusionSlotId] = m_nCharSlotSelectedId;
		//	set to view
		CharacterListManager	listManager = GamePlay.data.CharList;		
		for( int i=0; i<4; i++ )
		{
			if( m_CharToFusion[i] != -1 )
			{
				//	show icon
				CharacterSlot chListItem = listManager.CharFromSlot( m_CharToFusion[i] );
				chListItem.UpdateData(false);
				
				GameObject goCharIcon = (GameObject)GameObject.Instantiate(Resources.Load("UI/characterMenu/iconHero"));
				goCharIcon.GetComponent<HudInput>().enabled = false;
				GameUtil.ChangeLayers(gameObject.layer,goCharIcon);
				goCharIcon.GetComponent<SpriteRenderer>().sprite = chListItem.GetCharSprite();
				goCharIcon.transform.Find("star").GetComponent<StarShow>().UpdateChar(chListItem);
				goCharIcon.transform.Find("elm").GetComponent<SpriteRenderer>().sprite = chListItem.GetElementSprite();
				
				// Each icon is placed at its slot's position, shifted 0.001 along z, with the
				// slot's scale.
				Vector3 pos = transform.Find("FusionSlot/Slot_"+(i+1)).position;				
				pos.z+=0.001f;
				goCharIcon.transform.parent = transform.Find("FusionSlot");		
				goCharIcon.transform.position = pos;
				goCharIcon.transform.localScale = transform.Find("FusionSlot/Slot_"+(i+1)).localScale;				
			
				TypogenicText text_limit = goCharIcon.transform.Find("text_limit").GetComponent<TypogenicText>();
				// A CLASS above 0 shows a "+CLASS" label, e.g. "+2"; otherwise the label is
				// hidden.
				if( chListItem.CLASS > 0 )
				{
					text_limit.gameObject.SetActive(true);
					text_limit.Text = "+"+chListItem.CLASS;
				}
				else
				{
					text_limit.gameObject.SetActive(false);
					text_limit.Text = string.Empty;
				}				
				// A filled slot's sprite becomes fully transparent so only the icon shows; empty
				// slots are set to white.
				transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
				
				m_arrListFusionIcon.Add(goCharIcon);
			}
			else
			{
				transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = Color.white;
			}
		}	

		m_fusionPossible = transform.Find("fusionPossible").GetComponent<FusionPossible>();
		m_fusionPossible.UpdateData(m_mainChar,m_CharToFusion);
	}
	
	/// <summary>
	/// Clears m_nFusionSlotId, the slot last tapped in Update, then rebuilds the remaining icons
	/// the same way SetCharToFusionSlot does.
	/// </summary>
	public void RemoveCharFromFusionSlot()
	{
		PrepareFusionSlot();			
		//	remove from matrail
		m_CharToFusion[m_nFusionSlotId] = -1;
		//	set to view
		CharacterListManager	listManager = GamePlay.data.CharList;		
		for( int i=0; i<4; i++ )
		{
			if( m_CharToFusion[i] != -1 )
			{
				//	show icon
				CharacterSlot chListItem = listManager.CharFromSlot( m_CharToFusion[i] );
				chListItem.UpdateData(false);
				
				GameObject goCharIcon = (GameObject)GameObject.Instantiate(Resources.Load("UI/characterMenu/iconHero"));
				goCharIcon.GetComponent<HudInput>().enabled = false;
				GameUtil.ChangeLayers(gameObject.layer,goCharIcon);
				goCharIcon.GetComponent<SpriteRenderer>().sprite = chListItem.GetCharSprite();
				goCharIcon.transform.Find("star").GetComponent<StarShow>().UpdateChar(chListItem);
				goCharIcon.transform.Find("elm").GetComponent<SpriteRenderer>().sprite = chListItem.GetElementSprite();

				Vector3 pos = transform.Find("FusionSlot/Slot_"+(i+1)).position;				
				pos.z+=0.001f;				
				goCharIcon.transform.parent = transform.Find("FusionSlot");		
				goCharIcon.transform.position = pos;
				goCharIcon.transform.localScale = transform.Find("FusionSlot/Slot_"+(i+1)).localScale;				
			
				TypogenicText text_limit = goCharIcon.transform.Find("text_limit").GetComponent<TypogenicText>();
				if( chListItem.CLASS > 0 )
				{
					text_limit.gameObject.SetActive(true);
					text_limit.Text = "+"+chListItem.CLASS;
				}
				else
				{
					text_limit.gameObject.SetActive(false);
					text_limit.Text = string.Empty;
				}
				transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
								
				m_arrListFusionIcon.Add(goCharIcon);
			}
			else
			{
				transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = Color.white;
			}
		}	
		
		m_fusionPossible = transform.Find("fusionPossible").GetComponent<FusionPossible>();
		m_fusionPossible.UpdateData(m_mainChar,m_CharToFusion);
	}	
}
