/*
 * Runs the panel where one main hero is fused with up to four material heroes, or limit-broken by
 * them. Start wires the child list, detail popup and buttons. Show picks the main hero and resets
 * the four slots, which hold character slot indices with -1 meaning empty. Picking a hero in the
 * list opens the detail popup, whose reply adds it to or removes it from a slot. Each change
 * reruns UpdateMoney for the fee and the limit-break state. A fusion or limit-break click sends
 * the filled slots to the server, and a successful reply runs DoFusion, which saves the result,
 * queues the fusion scene and posts guild notices.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public partial class PrepareFusion : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		// Looks up child objects by fixed names, so renaming them in the scene breaks this lookup.
		m_FusionCharList			= transform.Find("fusionlist").GetComponent<FusionCharList>();
		m_FusionCharDetail			= transform.Find("FusionCharDetail").GetComponent<FusionCharDetail>();
		m_fusionPossible			= transform.Find("fusionPossible").GetComponent<FusionPossible>();
		m_btFusion = transform.Find("bt_fusion").GetComponent<HudInput>();
		m_btLimitBreak = transform.Find("bt_limitbreak").GetComponent<HudInput>();
		m_btFusion.SetMouseUpCallback(go => OnClickFusion());
		m_btLimitBreak.SetMouseUpCallback(go => OnClickLimitBreak());
		m_FusionCharList.SetSelectItemCB(CBSelectCharSlot);
		m_FusionCharDetail.SetCallBack(CBFusionDetail);
		
		
		m_FusionCharList.Enable();
		
		// The four slot buttons map one to one onto m_CharToFusion, so index i is the object named
		// Slot_(i+1).
		m_hudIp = new HudInput[4];
		for( int i = 0; i < 4; ++i )
		{
			m_hudIp[i] = transform.Find("FusionSlot/Slot_" + (i+1)).GetComponent<HudInput>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		for( int i = 0; i < m_hudIp.Length; ++i )
		{
			if( m_hudIp[i].Up )
			{
				// Only a filled slot opens the detail popup, in mode 1, which the popup uses for a
				// hero already in a slot. The null check covers frames before Show has created the
				// slot array.
				if( m_CharToFusion != null &&  m_CharToFusion[i] > -1 )
				{
					// Remembers which slot was tapped so that RemoveCharFromFusionSlot knows which
					// entry to clear if the popup answers 2.
					m_nFusionSlotId = i;
					m_curCharSlot = GamePlay.data.CharList.CharFromSlot( m_CharToFusion[ m_nFusionSlotId] );
					m_FusionCharDetail.Show( m_curCharSlot, 1 );
				}
			}
		}
		
		for( int i = 0; i < m_hudIp.Length; ++i )
		{
			// Button states are reset every frame after the poll loop, whether or not they were
			// read.
			m_hudIp[i].ClearBtn();
		}
		
		// PlayerCurrentGold is written at the end of UpdateMoney, so this reruns only when gold
		// changes elsewhere and the fee colour needs updating.
		if( GamePlay.data.Player.Gold != PlayerCurrentGold)
		{
			UpdateMoney();
		}
	}

	void OnClickFusion()
	{
		CallService service = CallService.Use(this);
		if( service.IsLoading() == false )
		{
			JsonData ch = new JsonData();
			
			CharacterListManager list = GamePlay.data.CharList;
			
			bool bHaveCharacter = false;
			
			// Gathers the CharIDs of filled slots in slot order. Empty slots hold -1 and yield no
			// character here.
			for( int i = 0; i < 4; ++i )
			{
				CharacterSlot cs = list.CharFromSlot( m_CharToFusion[i] );
				if( cs != null )
				{
					bHaveCharacter = true;
					ch.Add( cs.CharID );
				}
			}
			
			if( bHaveCharacter == false )
			{
				GameDialog box = GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), GameUtil.TEXT("fusion_empty_heroes"), null, /* Scene fusion */ "UI_12" );
				return;
			}
			
			// When any material qualifies for limit break, the player is asked first, and
			// confirming sends the request with type "1". Otherwise a plain fusion goes out with
			// type "0".
			if( m_numLimitBreakMat > 0 )
			{
				GameDialog box = GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("heroes_detail_fusion_btn_1"), GameUtil.TEXT("fusion_has_limitbreak_heroes"), () => CallServiceFusion(ch,"1"), null,/* Scene fusion */ "UI_12" );
				return;
			}
			
			CallServiceFusion( ch, "0" );
			
		}	
	}
	
	void OnClickLimitBreak()
	{
		CallService service = CallService.Use(this);
		if( service.IsLoading() == false )
		{
			JsonData ch = new JsonData();
			
			CharacterListManager list = GamePlay.data.CharList;
			
			bool bHaveCharacter = false;
			
			for( int i = 0; i < 4; ++i )
			{
				CharacterSlot cs = list.CharFromSlot( m_CharToFusion[i] );
				if( cs != null )
				{
					bHaveCharacter = true;
					ch.Add( cs.CharID );
				}
			}
			
			if( bHaveCharacter == false )
			{
				GameDialog box = GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), GameUtil.TEXT("fusion_empty_heroes"), null, /* Scene fusion */ "UI_12" );
				return;
			}
			
			
			// With more than one qualifying material, a confirmation box comes first. Either path
			// ends in a type "1" request.
			if( m_numLimitBreakMat > 1 )
			{
				GameDialog box = GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("heroes_detail_fusion_btn_2"), GameUtil.TEXT("limitbreak_more_heroes"), () => CallServiceFusion(ch,"1"), null, /* Scene fusion */ "UI_12");
				return;
			}
			
			CallServiceFusion( ch ,"1");
			
		}	
	}
	
	/// <summary>
	/// Sends analytics by type, stages the before-fusion display data, then calls the server with
	/// the main hero's CharID, the ingredient ID list and the type string.
	/// </summary>
	void CallServiceFusion( JsonData jsIng, string strType )
	{
		// fusion / limitbreak analytics
		
		if( strType == "0" )
		{
			SendAnalytic.SendFusion( m_mainChar.m_CharacterSlotUse.CharID , m_mainChar.m_CharacterSlotUse.CharData.Name );	
			
		}else if( strType == "1"){
			
			SendAnalytic.SendLimitbreak( m_mainChar.m_CharacterSlotUse.CharID , m_mainChar.m_CharacterSlotUse.CharData.Name );
		}
		// Must run before the request, because DoFusion later overwrites the save data that this
		// snapshot reads from.
		PrepareShowDataFusion();
		CallService.Use(this).Fusion(CBFusion, m_mainChar.m_CharacterSlotUse.CharID, jsIng, strType );
	}
	
	void CBFusion(bool access, string result)
	{
		if( access )
		{
			JsonReader reader = new JsonReader(result);
			JsonData dat = JsonMapper.ToObject( reader );
			// Only status "1" continues. Any other status is dropped without a message, and a
			// failed connection shows the server error box.
			if( dat["status"].ToString() == "1" )
			{
				m_jsSaveData = dat["data"];
				m_jsFuseInfo = m_jsSaveData["fuse_info"];
				DoFusion();
			}
		}else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, /* Scene fusion */ "UI_12");
		}
		
	}
	
	/// <summary>
	/// n is a slot index in the character list. The list is disabled while the popup is open and
	/// re-enabled by CBFusionDetail.
	/// </summary>
	void CBSelectCharSlot( int n )
	{
		m_nCharSlotSelectedId = n;
		m_curCharSlot = GamePlay.data.CharList.CharFromSlot( n );
		m_FusionCharDetail.Show(m_curCharSlot, 0 );
		m_FusionCharList.Disable();
	}
	
	/// <summary>
	/// Popup reply codes: 0 closes, 1 adds the selected hero to the first free slot, 2 removes the
	/// hero in the last tapped slot. Every branch re-enables the list, and 1 and 2 also refresh fee
	/// and icons.
	/// </summary>
	void CBFusionDetail( int n )
	{
		if( n == 0 )
		{
			//close
			m_FusionCharDetail.Hide();
			m_FusionCharList.Enable();
		}else if( n == 1)
		{
			StorySystem.SendGameMessage( "bt_select" );
			// add to slot
			m_FusionCharDetail.Hide();
			SetCharToFusionSlot();
			UpdateMoney();
			m_FusionCharList.Enable();
			m_FusionCharList.UpdateIcon(m_mainChar.m_CharacterSlotUse.CharID , m_CharToFusion);
		}else if( n == 2)
		{
			//remove slot
			m_FusionCharDetail.Hide();
			RemoveCharFromFusionSlot();
			UpdateMoney();
			m_FusionCharList.Enable();
			m_FusionCharList.UpdateIcon(m_mainChar.m_CharacterSlotUse.CharID , m_CharToFusion);
		}
	}
	// fusion fee ( charlv * (char count) * 100
	void UpdateMoney()
	{
		m_nMoneyUse = 0;
		m_numLimitBreakMat = 0;
		// The buttons are looked up again and their callbacks re-registered below, so this works
		// even if it is called before Start.
		m_btFusion = transform.Find("bt_fusion").GetComponent<HudInput>();
		m_btLimitBreak = transform.Find("bt_limitbreak").GetComponent<HudInput>();
		m_btLimitBreak.m_bEnable = false;
		GameUtil.UpdateBtnSelected( m_btLimitBreak, Color.gray);
		if( m_mainChar != null )
		{
			int num = 0;
			CharacterListManager list = GamePlay.data.CharList;
			for( int i = 0; i < 4; ++i )
			{
				if( m_CharToFusion[i] > -1 )
				{
					CharacterSlot cs = list.CharFromSlot( m_CharToFusion[i] );
					
					// A material counts for limit break when its star and level are at least the
					// main hero's, the main hero is at max level and its CLASS is below 5. One
					// such material is enough to enable the button.
					if( cs.Star >= m_mainChar.m_CharacterSlotUse.Star && cs.m_nLevel >= m_mainChar.m_CharacterSlotUse.m_nLevel
						&& m_mainChar.m_CharacterSlotUse.IsMaxLevel() && m_mainChar.m_CharacterSlotUse.CLASS < 5)
					{
						m_btLimitBreak.m_bEnable = true;
						GameUtil.UpdateBtnSelected( m_btLimitBreak, Color.white);
						m_numLimitBreakMat++;
					}
					
					num++;
				}
			}
			
			// Example: main hero level 30 with three filled slots gives 30 * 3 * 100 = 9000. Both
			// modes show this one fee.
			m_nMoneyUse = m_mainChar.m_CharacterSlotUse.m_nLevel * num * 100;	
		}
		
		m_btFusion.SetMouseUpCallback(go => OnClickFusion());
		m_btLimitBreak.SetMouseUpCallback(go => OnClickLimitBreak());
		TypogenicText text = m_btFusion.transform.Find("text_money").GetComponent<TypogenicText>();
		text.Text = string.Empty + m_nMoneyUse;
		
		TypogenicText text2 = m_btLimitBreak.transform.Find("text_money").GetComponent<TypogenicText>();
		
		if( m_btLimitBreak.m_bEnable == true )
		{
			text2.Text = string.Empty + m_nMoneyUse;
		}else
		{
			// A disabled limit-break button shows 0 instead of the fee.
			text2.Text = string.Empty + "0";
		}
		
		// The fee is only coloured red when it exceeds current gold. Nothing here blocks the
		// request.
		if( m_nMoneyUse > GamePlay.data.Player.Gold )
		{
			text.ColorBottomLeft = Color.red;
			if( m_btLimitBreak.m_bEnable == true )
			{
				text2.ColorBottomLeft = Color.red;
			}
		}else
		{
			text.ColorBottomLeft = Color.white;
			if( m_btLimitBreak.m_bEnable == true )
			{
				text2.ColorBottomLeft = Color.white;
			}
		}
		
		PlayerCurrentGold = GamePlay.data.Player.Gold;
	}
	
	void PrepareShowDataFusion()
	{
		CharacterListManager list = GamePlay.data.CharList;
		
		bool bHaveCharacter = false;
		
		// Clears the fusion scene's slots first, so heroes left over from an earlier fusion don't
		// stay in the display.
		SceneFusion.ClearCharacterFusion();
			
		for( int i = 0; i < 4; ++i )
		{
			CharacterSlot cs = list.CharFromSlot( m_CharToFusion[i] );
			if( cs != null )
			{
				bHaveCharacter = true;
				
				// Material heroes go to scene indices 1 to 4, and index 0 is set to the main hero
				// below.
				SceneFusion.SetCharacterFusion( i + 1, cs.CharData );
			}
		}
		if( bHaveCharacter == false )
		{
			return;
		}
		
		SceneFusion.SetBeforeFusionMainCharData(m_mainChar.m_CharacterSlotUse);
		SceneFusion.SetCharacterFusion( 0, m_mainCharData);
	}
	
	void DoFusion()
	{
		// Values are captured before UpdateGameSave so they can be compared with the updated hero
		// to detect what this fusion changed.
		int pre_class = m_mainChar.m_CharacterSlotUse.CLASS;

		int pre_skill_lv_0 = m_mainChar.m_CharacterSlotUse.SkillLV(1);
		int pre_skill_lv_1 = m_mainChar.m_CharacterSlotUse.SkillLV(2);
		int pre_skill_lv_2 = m_mainChar.m_CharacterSlotUse.SkillLV(3);
		int pre_skill_lv_3 = m_mainChar.m_CharacterSlotUse.SkillLV(4);

		bool pre_ismaxlevel = m_mainChar.m_CharacterSlotUse.IsMaxLevel();


		StorySystem.SendGameMessage( "fusion" );
		
		GamePlay.data.UpdateGameSave( m_jsSaveData, true);
		CharacterListManager list = GamePlay.data.CharList;
		// The main hero is looked up again by CharID after the save update, and its values after
		// fusion come from this slot.
		CharacterSlot mainCharSlot = list.CharSlotFromCharID( m_mainCharID );
		
		SceneFusion.SetAfterFusionMainCharData(mainCharSlot ,m_jsFuseInfo );
		
		// Flags the prepare scene to clear its cache and queues SceneFusion as the next scene.
		ScenePrepareS.m_bClearCached = true;
		
		SceneManage.SetNextSceneName("SceneFusion");

		int new_skill_lv_0 = mainCharSlot.SkillLV(1);
		int new_skill_lv_1 = mainCharSlot.SkillLV(2);
		int new_skill_lv_2 = mainCharSlot.SkillLV(3);
		int new_skill_lv_3 = mainCharSlot.SkillLV(4);

		bool new_ismaxlevel = mainCharSlot.IsMaxLevel();

		string str_class = string.Empty+mainCharSlot.CLASS;
		string str_heroid = string.Empty+mainCharSlot.CharData.HeroID;
			 
		// guild notice
		if(mainCharSlot.CLASS > pre_class )
		{
			if(mainCharSlot.Star>4)
			{
				// limitbreak guild notice
				socketmanager.Obj.say_limit_break(str_class , str_heroid , mainCharSlot.SkillLVFeed() );
			}
		}
		
		// A skill notice is sent only when the level reaches 10 in this fusion. SkillLV(k) is
		// matched to Skill[k] for k from 1 to 4.
		if( pre_skill_lv_0 !=10 && new_skill_lv_0 == 10)
		{
			socketmanager.Obj.say_skill_levelup( mainCharSlot.Skill[1].Name, str_heroid , mainCharSlot.SkillLVFeed());
		}
		
		if( pre_skill_lv_1 !=10 && new_skill_lv_1 == 10)
		{
			socketmanager.Obj.say_skill_levelup( mainCharSlot.Skill[2].Name, str_heroid , mainCharSlot.SkillLVFeed());
		}
		
		if( pre_skill_lv_2 !=10 && new_skill_lv_2 == 10)
		{
			socketmanager.Obj.say_skill_levelup( mainCharSlot.Skill[3].Name, str_heroid , mainCharSlot.SkillLVFeed());
		}
		
		if( pre_skill_lv_3 !=10 && new_skill_lv_3 == 10)
		{
			socketmanager.Obj.say_skill_levelup( mainCharSlot.Skill[4].Name, str_heroid , mainCharSlot.SkillLVFeed());
		}

		// The level-max notice fires only on the change from not max to max, and only for heroes
		// above 4 stars.
		if(pre_ismaxlevel !=true && new_ismaxlevel==true)
		{
			if(mainCharSlot.Star>4)
			{
				// heroexpmax guild notice
				socketmanager.Obj.say_herolevelup(string.Empty+mainCharSlot.m_nLevelMax , str_heroid , mainCharSlot.SkillLVFeed());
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
	
	public void Show( GameCharacter gDat )
	{
		// Choosing the same hero again keeps its current slots. A new hero clears all slots, icons
		// and fee.
		if( m_mainChar != gDat )
		{
			m_mainChar = gDat;
			m_mainCharID = gDat.m_CharacterSlotUse.CharID;	
			m_mainCharData = gDat.GetStaticCharData();
			
			SetMainCharacter();
			
			m_FusionCharList = transform.Find("fusionlist").GetComponent<FusionCharList>();
			
			m_FusionCharList.UpdateIcon(m_mainChar.m_CharacterSlotUse.CharID , m_CharToFusion, true);
			
			UpdateMoney();
		}

		gameObject.SetActive(true);
		m_bShow = true;
	}
	
	/// <summary>
	/// Destroys the icons placed over the slots and makes the slot sprites fully opaque again, so
	/// callers rebuild every icon from m_CharToFusion afterwards.
	/// </summary>
	void PrepareFusionSlot()
	{
		if( m_arrListFusionIcon != null )
		{
			for( int i = 0; i < m_arrListFusionIcon.Count; ++i )
			{
				GameObject go = (GameObject)m_arrListFusionIcon[i];
				Destroy(go);
			}
			
			m_arrListFusionIcon.Clear();
		}else
		{
			m_arrListFusionIcon = new ArrayList();
		}
		
		for( int i = 0; i < 4; ++i )
		{
			transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
		}
	}
	
	void SetMainCharacter()
	{
		ClearCharToFusionSlot();
		PrepareFusionSlot();
		m_fusionPossible			= transform.Find("fusionPossible").GetComponent<FusionPossible>();
		m_fusionPossible.UpdateData(m_mainChar, m_CharToFusion );
		m_fusionPossible.gameObject.SetActive(true);
	}
	
	void ClearCharToFusionSlot()
	{
		// -1 marks an empty slot. Every reader of m_CharToFusion tests for it.
		m_CharToFusion = new int[4];
		m_CharToFusion[0] = -1;	
		m_CharToFusion[1] = -1;	
		m_CharToFusion[2] = -1;	
		m_CharToFusion[3] = -1;	
	}
	
	public void SetCharToFusionSlot()
	{
		// bFreeSlot stays true only when no slot is -1, so true here means all four are full.
		bool bFreeSlot = true;
		for( int i = 0; i < 4; ++i )
		{
			if(m_CharToFusion[i] == -1 )
			{
				bFreeSlot = false;
				m_nFusionSlotId = i;
				break;
			}
		}
		
		if( bFreeSlot == true )
		{
			GameDialog box = GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), GameUtil.TEXT("fusion_slot_full"), null,/* Scene fusion */ "UI_12" );
			return ;
		}
		
		PrepareFusionSlot();
		
		// The first empty slot gets the hero picked in the list, from m_nCharSlotSelectedId set by
		// CBSelectCharSlot.
		m_CharToFusion[m_nFusionSlotId] = m_nCharSlotSelectedId;
		
		CharacterListManager list = GamePlay.data.CharList;
		for( int i = 0; i < 4; ++i )
		{
			
			if(m_CharToFusion[i] != -1 )
			{
				
				CharacterSlot cs = list.CharFromSlot( m_CharToFusion[i]);
				cs.UpdateData(false);
				GameObject go = (GameObject)Instantiate(Resources.Load("UI/characterMenu/iconHero"));
				go.GetComponent<HudInput>().enabled = false;
				GameUtil.ChangeLayers(gameObject.layer, go);
				go.GetComponent<SpriteRenderer>().sprite = cs.GetCharSprite();
				go.transform.Find("star").GetComponent<StarShow>().UpdateChar( cs );
				go.transform.Find("elm").GetComponent<SpriteRenderer>().sprite = cs.GetElementSprite();

				
				Vector3 pos = transform.Find("FusionSlot/Slot_"+(i+1)).position;
				// A small z offset places the icon just in front of its slot sprite.
				pos.z += 0.001f;
				go.transform.parent = transform.Find("FusionSlot");
				go.transform.position = pos;
				go.transform.localScale = transform.Find("FusionSlot/Slot_"+(i+1)).localScale;

				
				TypogenicText limit = go.transform.Find("text_limit").GetComponent<TypogenicText>();
				if( cs.CLASS > 0 )
				{
					limit.gameObject.SetActive(true);
					limit.Text = "+"+cs.CLASS;
				}else
				{
					limit.gameObject.SetActive(false);
					limit.Text = string.Empty;
				}

				
				// Hides the slot sprite under a placed icon by setting alpha to 0. Empty slots are
				// set back to white.
				transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
				m_arrListFusionIcon.Add(go);
				
			}else
			{
				transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = Color.white;
			}
			
		}
		
		m_fusionPossible			= transform.Find("fusionPossible").GetComponent<FusionPossible>();
		m_fusionPossible.UpdateData(m_mainChar, m_CharToFusion );
	}
	
	
	public void RemoveCharFromFusionSlot()
	{
		PrepareFusionSlot();
		
		// Clears the slot last tapped in Update. The icons are then rebuilt from the remaining
		// entries.
		m_CharToFusion[m_nFusionSlotId] = -1;
		
		CharacterListManager list = GamePlay.data.CharList;
		for( int i = 0; i < 4; ++i )
		{
			
			if(m_CharToFusion[i] != -1 )
			{
				
				CharacterSlot cs = list.CharFromSlot( m_CharToFusion[i]);
				cs.UpdateData(false);
				GameObject go = (GameObject)Instantiate(Resources.Load("UI/characterMenu/iconHero"));
				go.GetComponent<HudInput>().enabled = false;
				GameUtil.ChangeLayers(gameObject.layer, go);
				go.GetComponent<SpriteRenderer>().sprite = cs.GetCharSprite();
				go.transform.Find("star").GetComponent<StarShow>().UpdateChar( cs );
				go.transform.Find("elm").GetComponent<SpriteRenderer>().sprite = cs.GetElementSprite();

				Vector3 pos = transform.Find("FusionSlot/Slot_"+(i+1)).position;
				pos.z += 0.001f;
				go.transform.parent = transform.Find("FusionSlot");
				go.transform.position = pos;
				go.transform.localScale = transform.Find("FusionSlot/Slot_"+(i+1)).localScale;
				
				
				TypogenicText limit = go.transform.Find("text_limit").GetComponent<TypogenicText>();
				if( cs.CLASS > 0 )
				{
					limit.gameObject.SetActive(true);
					limit.Text = "+"+cs.CLASS;
				}else
				{
					limit.gameObject.SetActive(false);
					limit.Text = string.Empty;
				}
				
				transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
				m_arrListFusionIcon.Add(go);
				
			}else
			{
				transform.Find("FusionSlot/Slot_"+(i+1)).GetComponent<SpriteRenderer>().color = Color.white;
			}
			
		}
		
		m_fusionPossible			= transform.Find("fusionPossible").GetComponent<FusionPossible>();
		m_fusionPossible.UpdateData(m_mainChar, m_CharToFusion );
	}
}
