/*
 * Binds one item to a library card: its sprite, its star rating, an empty caption and one visible
 * card frame chosen by the item ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class LibItemItem : GameListItem
{
	private List<GameObject> m_arCard;
	private SpriteRenderer m_itemimage;
	private StarShow m_starShow;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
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
		// The child lookups run only on the first update, and a non-null m_arCard marks them as
		// done.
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

        // Index into m_arCard: IDs in the listed ranges pick frame 1, 3 or 4, and any other ID
        // keeps frame 0. The chosen frame is shown and every other frame is hidden.
        int iKindOfItem = 0;
		m_itemimage.sprite = gid.GetItemSprite();

        m_starShow.ShowStar(gid.Star());

        transform.Find ("text").GetComponent<TypogenicText>().Text = string.Empty;

        int iItemId = (int)gid.ID;

        if (iItemId >= 308 && iItemId <= 327
            || iItemId >= 359 && iItemId <= 363)
        {
            iKindOfItem = 1;
        }
        else if (iItemId == 358 || iItemId == 357 || iItemId == 356
            || iItemId == 355 || iItemId == 354 || iItemId == 297)
        {
            iKindOfItem = 3;
        }
        else if (iItemId == 395
            || iItemId == 396
            || iItemId == 397
            || iItemId == 398
            || iItemId == 399
            || iItemId == 400)
        {
            iKindOfItem = 4;
        }

        m_arCard[iKindOfItem].SetActive(true);

        for (int i = 0; i < m_arCard.Count; i++)
        {
            if (i != iKindOfItem)
            {
                m_arCard[i].SetActive(false);
            }
        }
	}
}
