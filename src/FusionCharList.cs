/*
 * Lists the characters that can be picked as fusion material, in a grid view. UpdateIcon builds
 * the candidate list, excluding the main character, team members, locked heroes and the friend
 * hero. It then sorts the list and lays out the grid, and UpdateListItem maps each shown item to a
 * character slot through that sorted list. Characters already chosen are drawn grey and cannot be
 * clicked. Clicking any other item passes its slot id to the select callback. A sort dialog saves
 * the chosen order to the game save, then re-sorts and rebuilds the grid.
 */
using UnityEngine;
using System.Collections;

public class FusionCharList : GameListView {
		
	Vector3 vIconScale;
	/// <summary>
	/// Slot ids of characters already picked for fusion; UpdateListItem greys out any item whose
	/// slot id appears here.
	/// </summary>
	private int[] m_nCharToFusion;
	private System.Action<int> cbSelect;
	
	private bool bEnable = false;

	/// <summary>
	/// Holds SortId entries in display order, so an item's ItemId indexes this list, not the
	/// character list.
	/// </summary>
	private ArrayList m_arrListSort;
	private SortDialog m_sortDialog;
	private TypogenicText m_SortTextShow;

	/// <summary>
	/// Sort key read from the save; it picks the SortAbleArrayList order and the text shown on the
	/// sort button.
	/// </summary>
	private string m_strSort;
	/// <summary>
	/// Element used by the last "elm" sort; ChangeSorting advances it on every call.
	/// </summary>
	private string m_strElmUse = string.Empty;

	protected override void SubStart()
	{
		transform.Find("sort").GetComponent<HudInput>().SetMouseUpCallback(OnBtSortSelectClick);

		m_SortTextShow = transform.Find("sort/Text").GetComponent<TypogenicText>();
		m_sortDialog = transform.Find("sort_box").GetComponent<SortDialog>();
		m_sortDialog.gameObject.SetActive(false);

		m_sortDialog.m_acCBSort = OnSortClick;
	}

	/// <summary>
	/// The choice is stored and saved before ChangeSorting runs, because ChangeSorting reads the
	/// sort key back from the save.
	/// </summary>
	private void OnSortClick(string strSort)
	{
		GamePlay.data.Player.m_gameSave.SetCharacterSort(strSort);
		GamePlay.data.Player.m_gameSave.Save();

		ChangeSorting();
		InitItem(false);
	}

	private void OnBtSortSelectClick(GameObject go)
	{
		if (m_sortDialog.gameObject.activeSelf == false)
		{
			// Opens the dialog only from the sort button and only if it is not already open.
			if (go.name.Equals("sort"))
			{
				m_sortDialog.gameObject.SetActive(true);
			}
		}
	}

	void Update () 
	{
	    
	}
	public void SetSelectItemCB(System.Action<int> cbSet)
	{
		cbSelect = cbSet;
	}
	public override void UpdateListItem(GameListItem goList)
	{
		// Items past the end of the sorted list are hidden, which happens when the last grid row
		// is not full.
		if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
		{
			goList.gameObject.SetActive(false);
			return;
		}
        SpriteRenderer spRender = goList.GetComponent<SpriteRenderer>();
        HudInput input = goList.GetComponent<HudInput>();

		StarShow star = goList.GetComponentInChildren<StarShow>();


        goList.name = "fusion_slot_" + goList.ItemId;
        goList.gameObject.SetActive(true);

		CharacterListManager cManager = GamePlay.data.CharList;

		SortId sId = (SortId)m_arrListSort[goList.ItemId];
		int nSlotd = sId.id;
		CharacterSlot cSlot = cManager.CharFromSlot(nSlotd);

        spRender.sprite = cSlot.GetCharSprite();
        spRender.color = Color.white;
        input.m_bEnable = true;
        input.SetMouseUpCallback(CBClickItem);


		star.UpdateChar(cSlot);
		star.SetColor(Color.white);

		TypogenicText textLimit = goList.transform.Find("text_limit").GetComponent<TypogenicText>();
		if( cSlot.CLASS > 0)
		{
			textLimit.gameObject.SetActive(true);
			textLimit.Text = "+"+cSlot.CLASS;
		}
		else
		{
			textLimit.gameObject.SetActive(false);
			textLimit.Text = string.Empty;
		}

        

		SpriteRenderer sprElement = goList.transform.Find("elm").GetComponent<SpriteRenderer>();
		sprElement.sprite = cSlot.GetElementSprite();
		sprElement.color = Color.white;
        
        // Chosen characters stay visible but are greyed out, and their input is disabled so they
        // cannot be picked twice.
        for(int i = 0; i < m_nCharToFusion.Length; i++)
        {
            if(m_nCharToFusion[i] == nSlotd)
            {
                spRender.color = Color.gray;
                input.m_bEnable = false;
				star.SetColor(Color.gray);
				sprElement.color = Color.gray;
                break;
            }
        }
		
	}

    private void CBClickItem(GameObject go)
    {
        // Ignores a click that ends a drag. It expects cbSelect to have been set through
        // SetSelectItemCB.
        if (m_Drag.IsDrag() == false)
        {
            CharacterListManager cManager = GamePlay.data.CharList;

            GameListItem glist = go.GetComponent<GameListItem>();

            SortId sId = (SortId)m_arrListSort[glist.ItemId];
            int nSlotd = sId.id;

            cbSelect(nSlotd);
        }
    }
	public override GameObject GetListItem()
	{
        // Each grid item is a new instance of the fusion hero icon prefab from Resources.
        GameObject gameObjTemp = Object.Instantiate((GameObject)Resources.Load("UI/characterMenu/iconHero_fuse"));
		return gameObjTemp;
	}

	
	
	public void UpdateIcon( string mainChar, int[] nCharToFusion, bool bSetStartPos = false)
	{
		CharacterListManager cManager = GamePlay.data.CharList;
        m_nCharToFusion = nCharToFusion;

		if (m_arrListSort == null)
		{
			m_arrListSort = new ArrayList();
		}
		else
		{
			m_arrListSort.Clear();
		}
		// Walks slots from the highest index down to 0; the final order comes from ChangeSorting,
		// not from this walk.
		for(int i = cManager.NumHero-1; i > -1; i--)
        {
	        CharacterSlot cSlot = cManager.CharFromSlot(i);
			cSlot.UpdateData(false);	
				// A character qualifies only if it is not the main character, belongs to no team
				// (empty m_strTeam), is not locked, and is not the hero set for friends.
				if ( cSlot.CharID != mainChar 
					&& cSlot.m_strTeam.Equals(string.Empty) 
					&& cSlot.IsLock == false
					&& GamePlay.data.Player.HEROFORFRIEND.Equals(cSlot.CharID) == false)
				{
					m_arrListSort.Add( new SortId( i, cManager.CharFromSlot(i)));
				}
        }
		
		// Sorting must happen before m_nDataCount and InitItem, because items read their slot
		// through m_arrListSort. UpdateIcon must run before any later resort so the list exists.
		ChangeSorting();

		m_nDataCount = m_arrListSort.Count;		
		
		m_nNumColInRow = 4;
		m_fOffsetX = 0.05f;
		m_fOffsetY = 0.05f;
        InitItem(bSetStartPos);
    }

	private void ChangeSorting()
	{
		m_strSort = GamePlay.data.Player.m_gameSave.CHAR_SORT;

		// Particular GAMESWITCH values override the saved choice and force the "new" order.
		if(GamePlay.data.Player.GAMESWITCH[0] == 11)
			m_strSort = "new";
			
        if(GamePlay.data.Player.GAMESWITCH[0] == 25  && GamePlay.data.Player.GAMESWITCH[15] == 9
          && GamePlay.data.Player.GAMESWITCH[50] == 3 && GamePlay.data.Player.GAMESWITCH[51] == 5
          && GamePlay.data.Player.GAMESWITCH[52] == 2 && GamePlay.data.Player.GAMESWITCH[53] == 2
          && GamePlay.data.Player.GAMESWITCH[55] == 1
          )
            m_strSort = "new";

		SortAbleArrayList sortAbleAL =new SortAbleArrayList();
		sortAbleAL.strType = m_strSort;
        // Looked up here as well in case this runs before SubStart has cached it.
        if (m_SortTextShow == null)
        { 
		m_SortTextShow = transform.Find("sort/Text").GetComponent<TypogenicText>();
        }
		m_SortTextShow.Text = GameUtil.TEXT( "heroes_sort_title").Replace( "%s" , GameUtil.TEXT( "sort_" + m_strSort));

		// Each "elm" sort moves to the next element: Fire, Water, Thunder, Dark, Light, then back
		// to Fire. An empty value starts at Fire, so picking elm twice sorts by Fire and then by
		// Water.
		if (sortAbleAL.strType.Equals("elm"))
		{
			if (m_strElmUse.Equals(string.Empty) || m_strElmUse.Equals("Light"))
			{
				m_strElmUse = "Fire";
			}
			else if (m_strElmUse.Equals("Fire"))
			{
				m_strElmUse = "Water";
			}
			else if (m_strElmUse.Equals("Water"))
			{
				m_strElmUse = "Thunder";
			}
			else if (m_strElmUse.Equals("Thunder"))
			{
				m_strElmUse = "Dark";
			}
			else if (m_strElmUse.Equals("Dark"))
			{
				m_strElmUse = "Light";
			}
			sortAbleAL.SortByElement(m_strElmUse);
		}

		m_arrListSort.Sort(sortAbleAL);
	}

	public void Disable()
	{
		bEnable = false;
	}
	public void Enable()
	{
		bEnable = true;
	}
}
