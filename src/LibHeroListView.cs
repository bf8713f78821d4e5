/*
 * Shows the hero library as a five-column grid of hero cards, with a normal tab, a zodiac tab and
 * four sort orders. SubStart wires the sort and tab buttons, then fills m_arHeroesData through
 * FilterHero, which calls SortHero. The base list view binds each card through UpdateListItem by
 * index into that list. A tab or sort choice rebuilds the list and calls InitItem(true) again.
 * Clicking a card opens a character detail dialog, and Update freezes dragging while it is open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LibHeroListView : GameListView
{
	private SortDialog m_SortDLG;
	private HudInput m_BtSort;
	/// <summary>
	/// Localisation keys indexed by m_nSortType, so their order must match the 0 to 3 values that
	/// OnSortSelected assigns.
	/// </summary>
	private string[] m_HeroSortType = { "sort_rank", "sort_name", "sort_race", "sort_atk type" };

	private List<GameCharacterData> m_arHeroesData;
	private LibHeroType m_nCurrentHeroType;
	private HudInput m_BtNormal;
	private HudInput m_BtZodiac;
	private List<HudInput> m_arButton;
	private int m_nSortType = 0; //0 == STAR, 1 == NAME, 2 == RACE, 3 == ATK TYPE

	private LibCharacterDetail m_libCharacterDLG;
	/// <summary>
	/// Blocks a second detail dialog while one is open; only the dialog's close callback resets it.
	/// </summary>
	private bool m_bClickAlready = false;

	private enum LibHeroType
	{
		Normal,
		Zodiac,
	}

	protected override void SubStart()
	{
		//Sort BT
		m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
		m_BtSort.SetMouseUpCallback(OnSortClick);

		//Sort DLG
		m_SortDLG = transform.Find("sort_box").GetComponent<SortDialog>();
		m_SortDLG.gameObject.SetActive(false);
		m_SortDLG.m_acCBSort = OnSortSelected;
		UpdateSortBTN();

		//Hero Type BT
		m_BtNormal = transform.Find("filter_bar/bt_collection").GetComponent<HudInput>();
		m_BtZodiac = transform.Find("filter_bar/bt_zodiac").GetComponent<HudInput>();
		m_arButton = new List<HudInput> ();

		m_arButton.Add (m_BtNormal);
		m_arButton.Add(m_BtZodiac);
		m_BtNormal.SetMouseUpCallback(OnHeroTabClick);
		m_BtZodiac.SetMouseUpCallback(OnHeroTabClick);

		m_arHeroesData = new List<GameCharacterData>();
		m_nCurrentHeroType = LibHeroType.Normal;
		FilterHero(m_nCurrentHeroType);

		UpdateUIButton((int)m_nCurrentHeroType);

		m_nNumColInRow = 5;
		m_fOffsetX = 0.1f;
		m_fOffsetY = 0.1f;

		//Init
		InitItem(true);
	}

	/// <summary>
	/// Appends each hero whose prefab name contains "he" and whose ID is in
	/// PlayerData.s_LibHeroEnable, putting IDs from s_LibZHero on the zodiac tab and the rest on
	/// the normal tab. It then records the count and applies the current sort. Callers must clear
	/// m_arHeroesData first, or heroes are listed twice.
	/// </summary>
	private void FilterHero(LibHeroType nType)
	{
		int iNumDataTotal = HeroDataBase.NumCharacter();

		for (int i=0; i<iNumDataTotal; i++)
		{
			GameCharacterData gcd = HeroDataBase.CharData(i);

			if (gcd.Prefab.Contains("he") == false) continue;
			if (PlayerData.s_LibHeroEnable.Contains(gcd.HeroID) == false) continue;

			if (nType == LibHeroType.Normal)
			{
				if (PlayerData.s_LibZHero.Contains(gcd.HeroID) == false)
					m_arHeroesData.Add(gcd);
			}
			else if (nType == LibHeroType.Zodiac)
			{
				if (PlayerData.s_LibZHero.Contains(gcd.HeroID))
					m_arHeroesData.Add(gcd);
			}
		}

		m_nDataCount = m_arHeroesData.Count;
		SortHero(m_nSortType);
	}

	/// <summary>
	/// Every comparator sorts ascending and breaks ties on other keys. For rank, a 3-star against a
	/// 5-star hero gives 3 - 5 = -2, so fewer stars come first, and equal stars fall back to name.
	/// A sortType outside 0 to 3 leaves the order unchanged.
	/// </summary>
	private void SortHero(int sortType)
	{
		if (sortType == 0)
		{
			m_arHeroesData.Sort(delegate(GameCharacterData o1, GameCharacterData o2)
			{
				if (o1.Stars - o2.Stars == 0)
				{
					return o1.Name.CompareTo(o2.Name);
				}
				else
				{
					return o1.Stars - o2.Stars;
				}
			});
		}
		else if (sortType == 1)
		{
			m_arHeroesData.Sort(delegate(GameCharacterData o1, GameCharacterData o2)
			{
				int value = o1.Name.CompareTo(o2.Name);
				if (value == 0)
				{
					return (o1.Stars - o2.Stars);
				}
                else
                {
				    return value;
                }
			});
		}
		else if (sortType == 2)
		{
			m_arHeroesData.Sort(delegate(GameCharacterData o1, GameCharacterData o2)
			{
				int value = o1.Race.CompareTo(o2.Race);
				if (value == 0)
				{
					int nameValue = o1.Name.CompareTo(o2.Name);
					if (nameValue == 0)
					{
						return (o1.Stars - o2.Stars);
					}
					else
					{
						return nameValue;
					}
				}
				else
				{
					return value;
				}
			});
		}
		else if (sortType == 3)
		{
			m_arHeroesData.Sort(delegate(GameCharacterData o1, GameCharacterData o2)
			{
				int value = o1.AtkType.CompareTo(o2.AtkType);
				if (value == 0)
				{
					int nameValue = o1.Name.CompareTo(o2.Name);
					if (nameValue == 0)
					{
						return (o1.Stars - o2.Stars);
					}
					else
					{
						return nameValue;
					}
				}
				else
				{
					return value;
				}
			});
		}
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// Slots whose ItemId is outside 0 to m_nDataCount - 1 are hidden, so spare grid slots show
		// nothing.
		if ((goList.ItemId >= m_nDataCount) || (goList.ItemId < 0))
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);

			GameCharacterData gcd = m_arHeroesData[goList.ItemId];
			LibHeroItem goli = goList.GetComponent<LibHeroItem>();
			HudInput hud = goList.GetComponent<HudInput>();

			// The two flags say whether the hero's ID is in the activity result's max-level list
			// and in its obtained list.
			goli.UpdateHero(gcd, ActivityResult.Obj.m_arrHeroUseToMaxLevel.Contains(gcd.HeroID), ActivityResult.Obj.m_arrHeroGot.Contains(gcd.HeroID));
			hud.m_Drag = m_Drag;
			hud.SetMouseUpCallback(OnItemClick);
		}
	}

	private void OnItemClick(GameObject go)
	{
		if (m_bClickAlready) return;
		m_bClickAlready = true;
		int iItemIdx = go.GetComponent<GameListItem>().ItemId;
		GameObject goDetail = (GameObject)GameObject.Instantiate(Resources.Load("UI/library/libCharacterDetail"));

        m_libCharacterDLG = goDetail.GetComponent<LibCharacterDetail>();

        m_libCharacterDLG.SetCharacterData(m_arHeroesData[iItemIdx]);
        m_libCharacterDLG.OnCLose = OnLibCharacterDetailClose;
	}

    private void OnLibCharacterDetailClose()
    {
        m_bClickAlready = false;
    }

	/// <summary>
	/// Unity's overloaded null check treats a destroyed dialog as null, so dragging resumes once
	/// the detail dialog is gone.
	/// </summary>
	void Update()
	{
		if (m_Drag != null)
		{
			if (m_libCharacterDLG != null)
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
		GameObject go = (GameObject)Instantiate(Resources.Load("UI/Library/lib_hero_card"));
		return go;
	}

	private void OnSortClick(GameObject go)
	{
		m_SortDLG.gameObject.SetActive(true);
	}

	private void OnHeroTabClick(GameObject go)
	{
		if(go == m_BtNormal.gameObject)
		{
			m_nCurrentHeroType = LibHeroType.Normal;
		}
		else if( go == m_BtZodiac.gameObject )
		{
			m_nCurrentHeroType = LibHeroType.Zodiac;
		}

		UpdateUIButton((int)m_nCurrentHeroType);
		UpdateHeroDisplayWithType(m_nCurrentHeroType);
	}

	private void OnSortSelected(string strTypeSort)
	{
		// Only the text after the last underscore counts: "sort_atk type" splits into "sort" and
		// "atk type", giving 3. An unmatched suffix keeps the previous sort type.
		char[] sep = { '_' };
		string[] words = strTypeSort.Split(sep);
		
		if (words[words.Length - 1].Equals("rank"))
		{
			m_nSortType = 0;
		}
		else if (words[words.Length - 1].Equals("name"))
		{
			m_nSortType = 1;
		}
		else if (words[words.Length - 1].Equals("race"))
		{
			m_nSortType = 2;
		}
		else if (words[words.Length - 1].Equals("atk type"))
		{
			m_nSortType = 3;
		}

		SortHero(m_nSortType);

		m_nDataCount = m_arHeroesData.Count;
		InitItem(true);

		UpdateSortBTN();
	}

	private void UpdateSortBTN()
	{
		string str = GameUtil.TEXT("heroes_sort_title");
		// The "%s" in the localised title is replaced by the localised name of the current sort
		// key.
		str = str.Replace("%s", GameUtil.TEXT(m_HeroSortType[m_nSortType]));
		m_BtSort.GetComponentInChildren<TypogenicText>().Text = str;
	}

	/// <summary>
	/// The index matches the enum value because SubStart adds the buttons in enum order. The
	/// selected tab gets full alpha and the others take GameUtil.colorDisable's alpha, changing
	/// only the top-left colour.
	/// </summary>
	private void UpdateUIButton(int selectedButton)
	{
		TypogenicText btText = null;
		Color color = Color.white;
		for (int i = 0; i < m_arButton.Count; i++)
		{
			btText = m_arButton[i].transform.GetComponentInChildren<TypogenicText>();
			color = btText.ColorTopLeft;
			
			if(selectedButton != i)
			{
				color.a = GameUtil.colorDisable.a;
				btText.ColorTopLeft = color;
			}
			else
			{
				color.a = 1.0f;
				btText.ColorTopLeft = color;
			}
		}
	}

	/// <summary>
	/// Clearing first keeps FilterHero from appending onto the previous tab's heroes.
	/// </summary>
	private void UpdateHeroDisplayWithType(LibHeroType nType)
	{
		m_arHeroesData.Clear();
		FilterHero(nType);
		InitItem(true);
	}
}
