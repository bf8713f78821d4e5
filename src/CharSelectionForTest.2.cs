/*
 * Shows a 25-slot grid of character buttons for the characters whose prefab name contains a
 * mode-dependent substring, and pages through that filtered list. Open rebuilds the button
 * references, and on a mode change FilterHero rebuilds m_arHeroesData and m_nMaxPage before
 * UpdateHeroPage fills the visible slots. Clicking a slot reports that character's HeroID through
 * m_acOnClose and hides the panel. OnNPButton moves between pages or closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class CharSelectionForTest : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }


    }
	
    public void Open(int nMode)
    {
        gameObject.SetActive(true);

		//--------- build button--------
		m_btHero = new Button[25];
		for (int i=0;i< m_btHero.Length;i++)
        {
            // Per-iteration copy so each listener keeps its own slot index; capturing i directly
            // would make every button report 25.
            int nId = i;

			m_btHero[i] = transform.Find("hero_group/bt_" + i).GetComponent<Button>();
			// Clearing first stops listeners piling up, because Open runs this loop on every call.
			m_btHero[i].onClick.RemoveAllListeners();
			m_btHero[i].onClick.AddListener(() => {
				OnHeroButton(nId);
			});
			
		}

		// Reopening in the same mode keeps the current list and page; only the button wiring is
		// redone.
		if (nMode == m_nMode)
			return;

        m_nPage = 0;
        m_nMode = nMode;
		if (m_nMode == 0)
		{
			FilterHero("he");
		}
		else
			FilterHero("mo");

		UpdateHeroPage();
    }

    private void UpdateHeroPage()
    {
        for (int i = 0; i < m_btHero.Length; i++)
        {
            // Slot index plus page offset, e.g. page 1, slot 3 gives list index 28.
            int nIndex = i + m_nPage * 25;
            if (nIndex < m_arHeroesData.Count)
            {
                m_btHero[i].gameObject.SetActive(true);
                m_btHero[i].GetComponent<Image>().sprite = m_arHeroesData[nIndex].GetCharIcon();
                m_btHero[i].GetComponentInChildren<Text>().text = m_arHeroesData[nIndex].HeroID + "\n" + m_arHeroesData[nIndex].Prefab;
            }
            else
            {
                m_btHero[i].gameObject.SetActive(false);
                m_btHero[i].GetComponentInChildren<Text>().text = string.Empty;
            }
        }
    }

	

    private void FilterHero(string strPrefix)
    {
        m_arHeroesData = new List<GameCharacterData>();

        int nMax = HeroDataBase.NumCharacter();
        for (int i=0;i< nMax; i++)
        {
            GameCharacterData charData = HeroDataBase.CharData(i);
            // This is a substring match anywhere in the prefab name. In "he" mode a character must
            // also appear in s_LibHeroEnable; in the other mode every match is kept.
            if (charData.Prefab.Contains(strPrefix))
            {
                
                if (strPrefix == "he")
                {
                    if (PlayerData.s_LibHeroEnable.Contains(charData.HeroID))
                    {
                        m_arHeroesData.Add(charData);
                    }
                }
                else
                    m_arHeroesData.Add(charData);
            }
        }

        //------------build page ------------
        m_nMaxPage = Mathf.CeilToInt(m_arHeroesData.Count / 25f);
	}

    // Update is called once per frame
    void Update()
    {

    }

    private void OnHeroButton(int nId)
    {

        // Uses the same slot-to-index mapping as UpdateHeroPage. The panel hides even when no
        // callback is set.
        if (m_acOnClose != null)
            m_acOnClose(m_arHeroesData[nId + m_nPage * 25].HeroID);

        gameObject.SetActive(false);
    }

    public void OnNPButton(int nId)
    {
        // A positive id goes forward and a negative id goes back. Zero closes the panel. With 0
        // pages the first clamp gives -1, and the second clamp restores 0.
        if (nId > 0)
        {
            m_nPage++;
            if (m_nPage >= (int)m_nMaxPage)
                m_nPage = m_nMaxPage - 1;
            if (m_nPage < 0)
                m_nPage = 0;
            UpdateHeroPage();
        }
        else if (nId < 0)
        {
            m_nPage--;
            if (m_nPage< 0)
                m_nPage = 0;

            UpdateHeroPage();
        }
        else
            gameObject.SetActive(false);
    }
}
