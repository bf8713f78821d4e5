/*
 * Builds the library grid of heroes. SubStart collects the heroes to show, sorts them by the
 * current sort type and lays them out five per row through the base list view, which fills cells
 * via GetListItem and UpdateListItem. Picking a sort option re-sorts the list and rebuilds the
 * grid. Clicking a hero opens a character detail dialog, and a flag plus the dialog's close
 * callback stop a second dialog from opening meanwhile.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class LibHeroListView : GameListView
{
		public LibHeroListView()
		{
			// Index order must match the m_nSortType values handled by SortHero and
			// OnSortSelected: 0 rank, 1 name, 2 race, 3 attack type.
			m_HeroSortType = 
				new[] {"sort_rank" , 
				"sort_name" ,
				"sort_race" , 
				"sort_atk type"};
		}
    protected override void SubStart()
    {
          m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
          m_BtSort.SetMouseUpCallback(OnSortClick);
          m_SortDLG = transform.Find("sort_box").GetComponent<SortDialog>();
          m_SortDLG.gameObject.SetActive(false);
          m_SortDLG.m_acCBSort = OnSortSelected;
          // Runs before any sorting, so the label shows whatever m_nSortType already holds.
          UpdateSortBTN();
          
          m_arHeroesData = new List<GameCharacterData>();
          FilterHero();
          SortHero(m_nSortType);
          
          m_nDataCount = m_arHeroesData.Count;
          
          m_nNumColInRow = 5;
          m_fOffsetX = 0.1f;
          m_fOffsetY = 0.1f;
          base.InitItem(true);
        
    }
    
    private void FilterHero()
    {
        int nCount = HeroDataBase.NumCharacter();
        for(int i = 0 ; i < nCount ; i++)
        {
            GameCharacterData gcd = HeroDataBase.CharData(i);
            // A character is kept only if its Prefab name contains "he" and its HeroID is in
            // PlayerData.s_LibHeroEnable.
            if(!(gcd.Prefab.Contains("he")))
            {
                continue;
            }
            if(!(PlayerData.s_LibHeroEnable.Contains(gcd.HeroID)))
            {
            	continue;
            }
            m_arHeroesData.Add(gcd);
        }
    }
    
    // sort hero by type
    private void SortHero(int sortType)
    {
        // Any value other than 0 to 3 leaves the current order unchanged.
        if(sortType == 0)
        {
            m_arHeroesData.Sort(SortByRank); // sort by rank
        }
        else if(sortType == 1)
        {
            m_arHeroesData.Sort(SortByName);
        }
        else if(sortType == 2)
        {
            m_arHeroesData.Sort(SortByRace);
        }
        else if(sortType == 3)
        {
            m_arHeroesData.Sort(SortByAtkType);
        }
    }

    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        
		goList.gameObject.SetActive(true);
		GameCharacterData gcd = m_arHeroesData[goList.ItemId];
        
        LibHeroItem item = goList.GetComponent<LibHeroItem>();
        HudInput buttonInput = goList.GetComponent<HudInput>();
        // The max marker and full-color display depend on the hero appearing in ActivityResult's
        // max-level and obtained lists.
        item.UpdateHero(gcd , 
        	ActivityResult.Obj.m_arrHeroUseToMaxLevel.Contains(gcd.HeroID),
        	ActivityResult.Obj.m_arrHeroGot.Contains(gcd.HeroID));
        buttonInput.m_Drag = m_Drag;
        buttonInput.SetMouseUpCallback(OnItemClick);
        
    }
    
    private void OnItemClick(GameObject go)
    {
        // Ignores clicks until OnLibCharacterDetailClose clears the flag, which happens when the
        // detail dialog's back button is used.
        if(m_bClickAlready)
        {
            return ;
        }
        m_bClickAlready = true;
        int nCount = go.GetComponent<GameListItem>().ItemId;
        GameObject go_dlgCharDetail = (GameObject) Instantiate(
          Resources.Load("UI/library/libCharacterDetail"));
        m_libCharacterDLG =  go_dlgCharDetail.GetComponent<LibCharacterDetail>();
		m_libCharacterDLG.SetCharacterData(m_arHeroesData[nCount]);
		m_libCharacterDLG.OnCLose = OnLibCharacterDetailClose;
    }
	
	private void OnLibCharacterDetailClose()
	{
		m_bClickAlready = false;
	}
    
	private void Update() 
      {    
        if(m_Drag != null)
        {
		      // Grid dragging is off while the detail dialog exists. After the dialog is
		      // destroyed, Unity's null check reports null and dragging resumes.
		      if(m_libCharacterDLG != null)
		      {
		             m_Drag.bProcess = false;
		      }
			  else
			  {
				m_Drag.bProcess = true;
			  }
		}

      }    

    public override GameObject GetListItem()
    {
        GameObject go_item = GameObject.Instantiate((GameObject) Resources.Load("UI/Library/lib_hero_card"));
        return go_item;
    }
    
	private void OnSortClick(GameObject go)
	{
		m_SortDLG.gameObject.SetActive(true);
	}
	
	private void OnSortSelected(string strTypeSort)
	{
		string[] _arrayType = strTypeSort.Split(new char[]{'_'});
		// Only the text after the last underscore is matched, so "sort_atk type" yields "atk type"
		// and sets 3. An unrecognized value keeps the previous sort type.
		if (_arrayType[_arrayType.Length - 1].Equals ("rank")) 
		{
			m_nSortType = 0;
		} 
		else if (_arrayType[_arrayType.Length - 1].Equals ("name")) 
		{
			m_nSortType = 1;
		}
		else if (_arrayType[_arrayType.Length - 1].Equals ("race")) 
		{
			m_nSortType = 2;
		}
		else if (_arrayType[_arrayType.Length - 1].Equals ("atk type")) 
		{
			m_nSortType = 3;
		}
		
		SortHero(m_nSortType);
		m_nDataCount = m_arHeroesData.Count;
		// InitItem rebuilds the grid so the cells show the new order.
		base.InitItem(true);
		UpdateSortBTN();
	}
	
	private void UpdateSortBTN()
	{
		string strText = GameUtil.TEXT("heroes_sort_title");
		// The "%s" in the localized title is replaced with the localized name of the current sort
		// key.
		strText = strText.Replace("%s", GameUtil.TEXT(m_HeroSortType[m_nSortType]));	
		m_BtSort.GetComponentInChildren<TypogenicText>().Text = strText;
	}
	
    #region Sort Heroes
    // call back function to sort by rarity
    private static int SortByRank(GameCharacterData o1, GameCharacterData o2)
    {
        // Ascending by stars, then by name; a 3-star and a 5-star hero compare as -2, so the
        // 3-star one comes first.
        if(o1.Stars - o2.Stars == 0)
        {
            return o1.Name.CompareTo(o2.Name);
        }
        return  o1.Stars - o2.Stars;
    }
    
    // compare to name
    private static int SortByName(GameCharacterData o1, GameCharacterData o2)
    {
       // By name, then by ascending stars when names are equal.
       int result =  o1.Name.CompareTo(o2.Name);
       if(result == 0)
       {
            return o1.Stars - o2.Stars;
       }
       return result;
    }
    
    // compare to race type 
    private static int SortByRace(GameCharacterData o1 , GameCharacterData o2)
    {
        // By race, then name, then ascending stars.
        int iValue = o1.Race.CompareTo(o2.Race);
        if(iValue == 0)
        {
            
            int nValue = o1.Name.CompareTo(o2.Name);
            if(nValue == 0)
            {
                return o1.Stars - o2.Stars;
            }
            return nValue;
        }
        return iValue;
    }
    
    // compare to attack type
    private static int SortByAtkType(GameCharacterData o1 , GameCharacterData o2)
    {
        // By attack type, then name, then ascending stars.
        int iValue = o1.AtkType.CompareTo(o2.AtkType);
        if(iValue == 0)
        {
            int nValue = o1.Name.CompareTo(o2.Name);
            if(nValue == 0)
            {
                return o1.Stars - o2.Stars;
            }
            return nValue;
        }
        return iValue;
    }
    #endregion
    
}
