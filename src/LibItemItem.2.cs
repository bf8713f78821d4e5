/*
 * Draws one item card in the library grid: the item sprite, its star count, a cleared caption, and
 * exactly one of five card backgrounds chosen by the item's ID.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class LibItemItem : GameListItem
{
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public override string GetName()
    {
        return "lib_item_";
    }

    public void InitItem(GameItemData itmUse)
    {

    }

    public void UpdateItem(GameItemData gid)
    {
        // The child lookups run only on the first UpdateItem call, and later calls reuse the
        // cached references.
        if (m_arCard == null)
        {
            m_itemimage = transform.Find("item").GetComponent<SpriteRenderer>();
            m_starShow = transform.Find("star").GetComponent<StarShow>();

            m_arCard = new List<GameObject>();
            m_arCard.Add(transform.Find("card_1").gameObject);
            m_arCard.Add(transform.Find("card_2").gameObject);
            m_arCard.Add(transform.Find("card_3").gameObject);
            m_arCard.Add(transform.Find("card_4").gameObject);
            m_arCard.Add(transform.Find("card_5").gameObject);
        }

        // Index 0 (card_1) is the default background when none of the ID checks below match.
        int cardIndex = 0;
        m_itemimage.sprite = gid.GetItemSprite();
        m_starShow.ShowStar(gid.Star());
        transform.Find("text").GetComponent<TypogenicText>().Text = string.Empty;

        // IDs 308–327 or 359–363 pick card_2 (index 1), the six listed single IDs pick card_4
        // (index 3), and IDs 395–400 pick card_5 (index 4).
        if ( 
            ( ( int ) gid.ID >= 308 && ( int ) gid.ID <= 327 ) ||
            ( ( int ) gid.ID >= 359 && ( int ) gid.ID <= 363 )
           )
        {
            cardIndex = 1;
        }
        else if (
            ( int ) gid.ID == 358 || ( int ) gid.ID == 357 || ( int ) gid.ID == 356 ||
            ( int ) gid.ID == 355 || ( int ) gid.ID == 354 || ( int ) gid.ID == 297
               )
        {
            cardIndex = 3;
        }
        else if (
            ( ( int ) gid.ID >= 395 && ( int ) gid.ID <= 400 )
               )
        {  
            cardIndex = 4;
        }

        // The chosen card is shown and every other card is hidden, so a card updated with new data
        // drops its previous background.
        m_arCard[cardIndex].SetActive(true);
        for (int j = 0; j < m_arCard.Count; j++)
        {
            if (j != cardIndex)
            {
                m_arCard[j].SetActive(false);
            }
        }
    }
}
