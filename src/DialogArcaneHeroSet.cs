/*
 * Shows a grid of the heroes that an arcane card's condition names, plus a close button that
 * destroys the dialog. SetArcaneData has to run before SubStart, because SubStart reads the card,
 * turns each hero ID into character data and sets the grid layout fields before calling InitItem.
 * GetListItem makes a cell from the "UI/library/iconHero_set" prefab. UpdateListItem fills a cell,
 * or hides it, by its ItemId.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogArcaneHeroSet : GameListView
{
    private ArcaneCardData m_arcData;
    private int[] m_listHeroID;
    private List<GameCharacterData> m_ListChar;
    private HudInput m_btClose;

    internal void SetArcaneData(ArcaneCardData arcData)
    {
        m_arcData = arcData;
    }

    protected override void SubStart()
    {
        m_btClose = transform.Find("bt_close").GetComponent<HudInput>();
        m_btClose.SetMouseUpCallback((GameObject go) =>
        {
            Destroy(gameObject);
        });

        // Without arcane data only the close button works and no cells are built.
        if (m_arcData == null)
        {
            return;
        }

        m_ListChar = new List<GameCharacterData>();
        m_listHeroID = m_arcData.GetHeroIDFromCondition();
        m_fOffsetY = 0.3f;
        // The count is taken from the IDs, but m_ListChar can be shorter because IDs with no
        // character data are skipped. UpdateListItem therefore checks both counts.
        m_nDataCount = m_listHeroID.Length;
        m_nNumColInRow = 4;
        for (int i = 0; i < m_nDataCount; i++)
        {
            // Keys are built by prefixing "he", so ID 12 looks up "he12".
            GameCharacterData chardata = HeroDataBase.CharData("he" + m_listHeroID[i]);
            if (chardata != null)
                m_ListChar.Add(chardata);
        }

        InitItem(true);

    }

    public override void UpdateListItem(GameListItem goList)
    {
        // For example, with 5 IDs where one has no data, m_ListChar has 4 entries. ItemId 4 is
        // hidden, and the heroes after the skipped ID move down one index.
        if (goList.ItemId >= m_nDataCount || goList.ItemId >= m_ListChar.Count || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        goList.gameObject.SetActive(true);
        goList.GetComponent<SpriteRenderer>().sprite = m_ListChar[goList.ItemId].GetCharIcon();
        goList.GetComponentInChildren<StarShow>().ShowStar(m_ListChar[goList.ItemId].Stars);
        goList.transform.Find("text_name").GetComponent<TypogenicText>().Text = m_ListChar[goList.ItemId].Title;
    }

    public override GameObject GetListItem()
    {
        GameObject go = Instantiate((GameObject)Resources.Load("UI/library/iconHero_set"));
        return go;
    }

    public override void SetLayer(int nLayer)
    {
        GameUtil.ChangeLayers(nLayer, gameObject);
        // The list, mask and close button go one layer above the root's nLayer.
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("list").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bt_close").gameObject);
    }
}
