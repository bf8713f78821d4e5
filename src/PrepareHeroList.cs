/*
 * Shows the player's heroes as a three-column scrolling grid in the saved sort order and reports
 * taps as character-list slot indices. InitData builds one SortId entry per hero, sorts them, and
 * passes the count to the base list view. UpdateListItem fills each pooled item by mapping its
 * grid position through the sorted list. The sort dialog saves a new sort and rebuilds the list,
 * and taps reach the owner through m_acOnCharaterIconClick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PrepareHeroList : GameListView 
{
	Vector2 			m_vPlateDistance;
	CharacterListManager	m_CharacterListManager;
	Camera 					m_uiCam;
	private Vector2 		m_MouseLimit1;
	private Vector2 		m_MouseLimit2;
	private ArrayList		m_arrListSort;


	internal PrepareTeamList m_TeamList;
	/// <summary>
	/// Position in the sorted list of the last tapped icon. CurrentSlotId holds that icon's
	/// character-list slot index.
	/// </summary>
	public int				m_CurrentSelectedSlotId;
	private int				m_nSlotSelected = -1;
	public	int 			CurrentSlotId	
	{
		get
		{
			return m_nSlotSelected;
		}
		set
		{
			m_nSlotSelected = value; 
		}
		
	}

	string m_strSort = string.Empty;
	string m_strElmUse = string.Empty;
	
	private SortDialog		m_sortDialog;
	private TypogenicText m_SortTextShow;
	
	protected override void SubStart()
    {
 		transform.Find("sort").GetComponent<HudInput>().SetMouseUpCallback(OnBtClick);
		m_SortTextShow = transform.Find("sort/Text").GetComponent<TypogenicText>();
		m_sortDialog = transform.Find("sort_box").GetComponent<SortDialog>();
		m_sortDialog.gameObject.SetActive(false);
		m_sortDialog.m_acCBSort = OnSortClick;
    }
	
	/// <summary>
	/// Stores and saves the chosen sort, then rebuilds with false so the list keeps its scroll
	/// position.
	/// </summary>
	void OnSortClick(string strSort)
	{
		GamePlay.data.Player.m_gameSave.SetCharacterSort(strSort);
		GamePlay.data.Player.m_gameSave.Save();		
		InitData(false);
	}

	void OnBtClick(GameObject go)
	{
		if( !m_sortDialog.gameObject.activeSelf)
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
		if( m_SortTextShow == null )
		{
			m_SortTextShow = transform.Find("sort/Text").GetComponent<TypogenicText>();
		}
		// The sort label puts the localized sort name in place of "%s" in the title text.
		m_SortTextShow.Text = GameUtil.TEXT("heroes_sort_title").Replace("%s",GameUtil.TEXT("sort_"+m_strSort));

        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
		m_MouseLimit1 = transform.Find ("ref_1").position;
		m_MouseLimit2 = transform.Find ("ref_2").position;

		
		m_arrListSort =  new ArrayList();
		m_CharacterListManager = GamePlay.data.CharList;
		
		
		for(int i = 0;i < m_CharacterListManager.NumHero ; i++)
		{
			m_arrListSort.Add(new SortId(i,m_CharacterListManager.CharFromSlot(i)));
		}
		
		SortAbleArrayList sorter = new SortAbleArrayList();
		sorter.strType = m_strSort;	
		
		//	duel use new sort
		if( (GamePlay.data.Player.GAMESWITCH[0]==12) 
		   ||
		   (GamePlay.data.Player.GAMESWITCH[0]==13) 
		   ||
		   (GamePlay.data.Player.GAMESWITCH[0]==28) 
		   ||
		   (GamePlay.data.Player.GAMESWITCH[0]==25 && GamePlay.data.Player.GAMESWITCH[55] == 1))
			{
			sorter.strType = "new";
			m_strSort = "new";
			m_SortTextShow.Text = GameUtil.TEXT("heroes_sort_title").Replace("%s",GameUtil.TEXT("sort_"+m_strSort));
		}
		else if( GamePlay.data.Player.GAMESWITCH[0]==16 && GamePlay.data.Player.GAMESWITCH[51] == 4 )
		{
			sorter.strType = "lv";
			m_strSort = "lv";
			m_SortTextShow.Text = GameUtil.TEXT("heroes_sort_title").Replace("%s",GameUtil.TEXT("sort_"+m_strSort));
		}


		// The element sort moves on by one on each call: empty or Light → Fire → Water → Thunder →
		// Dark → Light. So every rebuild under "elm" sorts by the next element.
		if( sorter.strType.Equals("elm"))
		{
			if(m_strElmUse.Equals(string.Empty) || m_strElmUse.Equals("Light"))
			{
				m_strElmUse = "Fire";
			}
			else if(m_strElmUse.Equals("Fire"))
			{
				m_strElmUse = "Water";
			}
			else if(m_strElmUse.Equals("Water"))
			{
				m_strElmUse = "Thunder";
			}
			else if(m_strElmUse.Equals("Thunder"))
			{
				m_strElmUse = "Dark";
			}
			else if(m_strElmUse.Equals("Dark"))
			{
				m_strElmUse = "Light";
			}
			sorter.SortByElement(m_strElmUse);
		}

		m_arrListSort.Sort(sorter);
		
        if (m_CharacterListManager.CharacterList != null )
        {
            m_nDataCount        = m_CharacterListManager.NumHero;
    		m_nNumColInRow	    = 3;
			m_fOffsetX		    = 0.05f;
			m_fOffsetY		    = 0.05f;
			
            InitItem(bStartpos);
        }
    }

    void Update()
    {
    }
    
    public override void UpdateListItem(GameListItem goList)
    {
        // Pooled items whose position is outside 0 to count-1 are hidden.
        if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        goList.gameObject.SetActive(true);

        CharacterIcon2 cGo = goList.GetComponent<CharacterIcon2>();
        cGo.m_Drag = m_Drag;

        m_CharacterListManager = GamePlay.data.CharList;

        // ItemId is a position in sorted order; its SortId maps it back to the character-list
        // slot.
        SortId cGD = (SortId)m_arrListSort[goList.ItemId];
        cGo.SetData(m_CharacterListManager.CharFromSlot(cGD.id));
		cGo.ShowTeam();

        cGo.m_bEnable = true;
		cGo.acOnClick = CBMouseSelect;
    }
	
	System.Collections.IEnumerator Update( CharacterIcon2 chItem )
	{
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Recomputes team membership, then refreshes the team marker on each pooled item that holds a
	/// valid position.
	/// </summary>
	internal void UpdateTeamSign()
	{
		GamePlay.data.UpdateCharacerInTeam();
		for( int i = 0; i < m_listItemBuffer.Count; i++ )
		{
			GameListItem goList = m_listItemBuffer[i];
			if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)	continue;
			
			CharacterSlot chListItem = m_CharacterListManager.CharFromSlot(goList.ItemId);

			CharacterIcon2 cGo = m_listItemBuffer[i].GetComponent<CharacterIcon2>();
			cGo.ShowTeam();
		}
	}
	
    public override GameObject GetListItem()
    {
        GameObject goBuff = (GameObject)GameObject.Instantiate(Resources.Load("Prepare/CharacterIcon2"));
        goBuff.SetActive(false);
        return goBuff;
    }

    
    void OnDisable()
    {
      
    }
	
	internal bool IsDrag()
	{
		if( m_Drag == null )	return false;
		return m_Drag.IsDrag();
	}
	
	internal void ProcessCharacterList()
	{
		// Dragging is enabled only while no story dialogue is running and the arcane list is
		// hidden.
		if( !StoryRuntime.Get().IsTalking() && !m_bShowArcaneList )
		{
			m_Drag.bProcess = true;			
		}
		else
		{	
			m_Drag.bProcess = false;

			return ;
		}
	}

	/// <summary>
	/// For example, a tap on position 0 holding slot 7 sets m_CurrentSelectedSlotId to 0 and
	/// CurrentSlotId to 7, reports 7 to the owner, and sends "bt_hero" and "bt_hero_7".
	/// </summary>
	private void CBMouseSelect( GameObject go )
	{		
		int n = go.GetComponent<GameListItem>().ItemId;
		SortId cGD = (SortId)m_arrListSort[n];
		
		m_CurrentSelectedSlotId = n;
		m_nSlotSelected = cGD.id;
	    if (m_acOnCharaterIconClick != null)
        {
            m_acOnCharaterIconClick(m_nSlotSelected);
        }
        StorySystem.SendGameMessage("bt_hero");
        StorySystem.SendGameMessage("bt_hero_" + m_nSlotSelected);
	}
    internal System.Action<int> m_acOnCharaterIconClick;
	internal bool				m_bShowArcaneList;
}
