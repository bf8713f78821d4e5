/*
 * Shows the player's heroes as a scrolling grid of three columns built on GameListView, in the
 * order chosen by the saved sort setting. InitData rebuilds m_arrListSort, a list of SortId
 * entries that maps each display position to a character slot index, sorts it and rebuilds the
 * items. UpdateListItem and CBMouseSelect read through that mapping. Choosing a sort in the dialog
 * saves it and calls InitData again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class PrepareHeroList : GameListView {

	public PrepareHeroList()
	{
		m_nSlotSelected = -1;		
		m_strSort		= string.Empty;
		m_strElmUse		= string.Empty;
	}
		
	public int CurrentSlotId
	{
		get{ return m_nSlotSelected;}
		set{ m_nSlotSelected = value;}
	}
	
	protected override void SubStart()
	{
		// add sort button
		transform.Find("sort").GetComponent<HudInput>().SetMouseUpCallback(OnBtClick);
		
		// The sort label is cached here. InitData looks it up itself if it is still null.
		m_SortTextShow = transform.Find("sort/Text").GetComponent<TypogenicText>();
		
		// add sort dialog
		m_sortDialog = transform.Find("sort_box").GetComponent<SortDialog>();
		m_sortDialog.gameObject.SetActive(false);
		m_sortDialog.m_acCBSort = OnSortClick;

	}
	
	void OnSortClick(string strSort)
	{
		// The choice is saved before re-sorting, because InitData reads the sort back from the
		// save.
		GamePlay.data.Player.m_gameSave.SetCharacterSort(strSort);
		
		GamePlay.data.Player.m_gameSave.Save();
		
		// start re-sort
		InitData(false);
	}
	
	void OnBtClick(GameObject go )
	{
		if(!m_sortDialog.gameObject.activeSelf)
		{
			if(go.name.Equals("sort"))
			{
				m_sortDialog.gameObject.SetActive(true);
			}
		}
	}
	
	void OnBuySlot()
	{
		InitData(false);
	}
	
	public void InitData(bool bStartpos = true) 
	{
		m_strSort = GamePlay.data.Player.m_gameSave.CHAR_SORT;
		
		if(m_SortTextShow==null)
		{
			m_SortTextShow = transform.Find("sort/Text").GetComponent<TypogenicText>();
		}
		
		// The "%s" in the title text is replaced with the localized name of the current sort.
		m_SortTextShow.Text = GameUtil.TEXT("heroes_sort_title").Replace("%s",GameUtil.TEXT( "sort_"+m_strSort));
		
		m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
		m_MouseLimit1 = transform.Find("ref_1").position;
		m_MouseLimit2 = transform.Find("ref_2").position;
		
		m_arrListSort = new ArrayList();
		
		m_CharacterListManager = GamePlay.data.CharList;
		for( int i = 0; i < m_CharacterListManager.NumHero; ++i)
		{
			// Each entry pairs a slot index with its character, so sorting reorders display
			// positions without moving any characters.
			m_arrListSort.Add(new SortId(i, m_CharacterListManager.CharFromSlot(i)));
		}
		
		SortAbleArrayList arrList = new SortAbleArrayList();
		arrList.strType = m_strSort;
		
		// Certain GAMESWITCH values force the "new" or "lv" order and its label, overriding the
		// saved setting for this build only.
		if(GamePlay.data.Player.GAMESWITCH[0] == 12 || GamePlay.data.Player.GAMESWITCH[0] == 13 ||
			GamePlay.data.Player.GAMESWITCH[0] == 28 ||( GamePlay.data.Player.GAMESWITCH[0] == 25 && GamePlay.data.Player.GAMESWITCH[55] == 1) )
		{
			arrList.strType = "new";
			m_strSort = "new";
			
			m_SortTextShow.Text = GameUtil.TEXT("heroes_sort_title").Replace("%s",GameUtil.TEXT( "sort_"+m_strSort));
		}else if( GamePlay.data.Player.GAMESWITCH[0] == 16 && GamePlay.data.Player.GAMESWITCH[51] == 4 )
		{
			// sim:201  id:16 , sw:51 , val:4
			arrList.strType = "lv";
			m_strSort = "lv";
			
			m_SortTextShow.Text = GameUtil.TEXT("heroes_sort_title").Replace("%s",GameUtil.TEXT( "sort_"+m_strSort));
		}
		
		
		// element sort build order to use
		if( arrList.strType.Equals("elm") == true )
		{
			// Every element-sorted rebuild moves on to the next element in the cycle Fire, Water,
			// Thunder, Dark, Light, then back to Fire. An empty value starts at Fire.
			if( m_strElmUse.Equals(string.Empty) || m_strElmUse.Equals("Light") == true)
			{
				m_strElmUse = "Fire";
			}else if(m_strElmUse.Equals("Fire") == true)
			{
				m_strElmUse = "Water";
			}else if(m_strElmUse.Equals("Water") == true)
			{
				m_strElmUse = "Thunder";
			}else if(m_strElmUse.Equals("Thunder") == true)
			{
				m_strElmUse = "Dark";
			}else if(m_strElmUse.Equals("Dark") == true)
			{
				m_strElmUse = "Light";
			}
			
			arrList.SortByElement( m_strElmUse );
		}
		
		
		
		
		
		m_arrListSort.Sort(arrList);
		
		
		if(m_CharacterListManager.CharacterList != null)
		{
			m_nDataCount = m_CharacterListManager.NumHero;
			
			m_nNumColInRow = 3;
			
			m_fOffsetX = 0.05f;
			m_fOffsetY = 0.05f;

			InitItem(bStartpos);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
	
	public override void UpdateListItem(GameListItem goList)
	{
		// Items outside 0 to m_nDataCount-1 are hidden. This covers buffered items beyond the last
		// hero.
		if(goList.ItemId<0 || goList.ItemId >= m_nDataCount)
		{
			goList.gameObject.SetActive(false);
			return;
		}
		
		goList.gameObject.SetActive(true);
		
		CharacterIcon2 gl = goList.GetComponent<CharacterIcon2>();
		
		gl.m_Drag = m_Drag;
		
		m_CharacterListManager = GamePlay.data.CharList;
		
		// ItemId is a display position, and it is turned into the real slot index through the
		// sorted list.
		SortId si = (SortId)m_arrListSort[goList.ItemId];
		
		CharacterSlot cs = m_CharacterListManager.CharFromSlot( si.id );
		
		gl.SetData(cs);
		gl.ShowTeam();
		gl.m_bEnable = true;
		gl.acOnClick = CBMouseSelect;
	}

    public override GameObject GetListItem()
	{	
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prepare/CharacterIcon2"));
		obj.SetActive(false);
		return obj;
	}
	
	private IEnumerator Update( CharacterIcon2 chItem )
	{
		yield return new WaitForEndOfFrame();
	}
	
	void OnDisable()
	{
	}
	
	internal void UpdateTeamSign()
	{ 
		GamePlay.data.UpdateCharacerInTeam();
		
		for( int i = 0; i < m_listItemBuffer.Count; ++i )
		{
			
			GameListItem goList = m_listItemBuffer[i];
			
			if(goList.ItemId<0 || goList.ItemId >= m_nDataCount)
			{
				continue;
			}
			
			CharacterSlot cs = m_CharacterListManager.CharFromSlot( goList.ItemId );
			
			CharacterIcon2 gl = ((GameListItem)m_listItemBuffer[i]).GetComponent<CharacterIcon2>();
			gl.ShowTeam();
			
		}
	}
	
	internal bool IsDrag()
	{
		if( m_Drag == null )
		{
			return false;
		}
		
		return m_Drag.IsDrag();
	}

	internal void ProcessCharacterList()
	{
		// Dragging is allowed only while no story dialogue is running and the arcane list is not
		// shown.
		if(StoryRuntime.Get().IsTalking() == false && m_bShowArcaneList == false)
		{
			m_Drag.bProcess = true;
		}else
		{
			m_Drag.bProcess = false;
			return;
		}
	}
	
	private void CBMouseSelect( GameObject go )
	{
		int id = go.GetComponent<GameListItem>().ItemId;
		// Converts the tapped display position to a slot index before passing it to the callback
		// and to the story messages.
		SortId si = (SortId)m_arrListSort[id];
		m_CurrentSelectedSlotId = id;
		m_nSlotSelected = si.id;
		
		if( m_acOnCharaterIconClick != null )
		{
			m_acOnCharaterIconClick(m_nSlotSelected);
		}
		
		StorySystem.SendGameMessage( "bt_hero" );
		StorySystem.SendGameMessage( "bt_hero_"+m_nSlotSelected );
	}
}
