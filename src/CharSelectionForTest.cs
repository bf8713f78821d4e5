using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paged picker with 25 buttons per page. Mode 0 lists heroes and any other mode lists monsters.
/// </summary>
public class CharSelectionForTest : MonoBehaviour
{
	private Button[] m_btHero;

	private List<GameCharacterData> m_arHeroesData;

	private int m_nPage;

	private int m_nMaxPage;

	private int m_nMode = -1;

	public Action<int> m_acOnClose;

	private void Start()
	{
		if (!ABLoader.IsReady())
		{
			return;
		}
	}

	public void Open(int nMode)
	{
		base.gameObject.SetActive(true);
		this.m_btHero = new Button[25];
		for (int i = 0; i < this.m_btHero.Length; i++)
		{
			int nId = i;
			this.m_btHero[i] = base.transform.Find("hero_group/bt_" + i).GetComponent<Button>();
			this.m_btHero[i].onClick.RemoveAllListeners();
			this.m_btHero[i].onClick.AddListener(delegate()
			{
				this.OnHeroButton(nId);
			});
		}
		// Reopening in the same mode keeps the current list and page.
		if (nMode == this.m_nMode)
		{
			return;
		}
		this.m_nPage = 0;
		this.m_nMode = nMode;
		if (this.m_nMode == 0)
		{
			this.FilterHero("he");
		}
		else
		{
			this.FilterHero("mo");
		}
		this.UpdateHeroPage();
	}

	private void UpdateHeroPage()
	{
		for (int i = 0; i < this.m_btHero.Length; i++)
		{
			// This maps a slot to a list index by page. For example, page 2, slot 3 gives 53.
			int nHeroIndex = i + this.m_nPage * 25;
			if (nHeroIndex < this.m_arHeroesData.Count)
			{
				this.m_btHero[i].gameObject.SetActive(true);
				this.m_btHero[i].GetComponent<Image>().sprite = this.m_arHeroesData[nHeroIndex].GetCharIcon();
				this.m_btHero[i].GetComponentInChildren<Text>().text = string.Concat(new object[]
				{
					this.m_arHeroesData[nHeroIndex].HeroID,
					"\n",
					this.m_arHeroesData[nHeroIndex].Prefab
				});
			}
			else
			{
				this.m_btHero[i].gameObject.SetActive(false);
				this.m_btHero[i].GetComponentInChildren<Text>().text = string.Empty;
			}
		}
	}

	private void FilterHero(string strPrefix)
	{
		this.m_arHeroesData = new List<GameCharacterData>();
		int nNumCharacter = HeroDataBase.NumCharacter();
		for (int i = 0; i < nNumCharacter; i++)
		{
			GameCharacterData gameCharacterData = HeroDataBase.CharData(i);
			if (gameCharacterData.Prefab.Contains(strPrefix))
			{
				if (strPrefix == "he")
				{
					// A hero shows only if its ID is in the enabled set. Monsters are not filtered
					// this way.
					if (PlayerData.s_LibHeroEnable.Contains(gameCharacterData.HeroID))
					{
						this.m_arHeroesData.Add(gameCharacterData);
					}
				}
				else
				{
					this.m_arHeroesData.Add(gameCharacterData);
				}
			}
		}
		// For example, 51 entries give 3 pages.
		this.m_nMaxPage = Mathf.CeilToInt((float)this.m_arHeroesData.Count / 25f);
	}

	private void Update()
	{
	}

	private void OnHeroButton(int nId)
	{
		if (this.m_acOnClose != null)
		{
			// Uses the same page offset as UpdateHeroPage, so the clicked slot's HeroID is passed.
			this.m_acOnClose(this.m_arHeroesData[nId + this.m_nPage * 25].HeroID);
		}
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// A positive nId goes to the next page, a negative one to the previous page, and zero closes.
	/// The page stays within 0 to m_nMaxPage - 1.
	/// </summary>
	public void OnNPButton(int nId)
	{
		if (nId > 0)
		{
			this.m_nPage++;
			if (this.m_nPage >= this.m_nMaxPage)
			{
				this.m_nPage = Mathf.Max(0, this.m_nMaxPage - 1);
			}
			this.UpdateHeroPage();
		}
		else if (nId < 0)
		{
			this.m_nPage--;
			if (this.m_nPage < 0)
			{
				this.m_nPage = 0;
			}
			this.UpdateHeroPage();
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}
}
