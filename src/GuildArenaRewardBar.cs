/*
 * Fills one row of a guild arena reward list from a JSON tier record: a localized alias, the rank
 * range, a localized rank name and two reward slots, each with an icon and a count. The row's
 * "bg/active" child is switched on only when the player's standing falls inside the tier's range.
 * That standing is compared as a percentage or as an absolute rank, depending on whether min_rank
 * contains "%". Bottom reports the row height from its background sprite.
 */
using UnityEngine;
using LitJson;

public class GuildArenaRewardBar : GameListItem {

	SpriteRenderer m_splUse;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Reads guild_alias_id, min_rank, max_rank and rank, plus reward{n}_type, reward{n}_item_id or
    /// reward{n}_hero_id, and reward{n}_con for n = 1 and 2. nCurrentRank is checked against plain
    /// ranges and nCurrentRankPercentage against "%" ranges.
    /// </summary>
    public void Init(JsonData js , int nCurrentRank , int nCurrentRankPercentage)
	{
		TypogenicText text_scorepoint = transform.Find("text_scorepoint").GetComponent<TypogenicText>();
        TypogenicText text_rank_name = transform.Find("text_rank_name").GetComponent<TypogenicText>();
        TypogenicText text_alias = transform.Find("text_alias").GetComponent<TypogenicText>();
		int naliasId = int.Parse(js["guild_alias_id"].ToString());
		text_alias.Text =  GameUtil.TEXT("arena_alias_" + naliasId).ToUpper();

        string strMinRank = js["min_rank"].ToString();
        string strMaxRank = js["max_rank"].ToString();
        // A single-rank tier shows just that rank, so min "3" and max "3" give "3", while min "4"
        // and max "10" give "4 - 10".
        if (strMinRank.Equals(strMaxRank))
        {
            text_scorepoint.Text = strMinRank;
        }
        else
        {
            text_scorepoint.Text = strMinRank + " - " + strMaxRank;
        }
        string strRank = js["rank"].ToString();
        text_rank_name.Text = GameUtil.TEXT("rank_" + strRank.ToLower()).ToUpper();
        string stringType;
        string strRewardNumber=string.Empty;
        // There are exactly two reward slots, matched to children item_1 and item_2. A type other
        // than the six handled keeps the slot's existing sprite, but its count text is still set.
        for (int i = 0; i < 2; i++)
        {
           stringType= js["reward"+(i+1)+"_type"].ToString();
           TypogenicText numItem = transform.Find("item_"+(i+1)+"/num").GetComponent<TypogenicText>();
           SpriteRenderer spritem = transform.Find("item_" + (i + 1)).GetComponent<SpriteRenderer>();
           if (stringType.Equals("item"))
           {
               strRewardNumber = js["reward" + (i + 1) + "_item_id"].ToString();
               spritem.sprite = HeroDataBase.Item(strRewardNumber).GetItemSprite();
           }
           if (stringType.Equals("hero"))
           {
               strRewardNumber = js["reward" + (i + 1) + "_hero_id"].ToString();
               string name = "he" + strRewardNumber;
               spritem.sprite = HeroDataBase.CharData(name).GetCharIcon();
           }
           if (stringType.Equals("gems"))
           {
               // Currency-like rewards copy their sprite from scene objects under special_item, so
               // those objects must exist when Init runs.
               spritem.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
           }
           if (stringType.Equals("money"))
           {
               spritem.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
           }
           if (stringType.Equals("player_en"))
           {
               spritem.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
           }
           if (stringType.Equals("arena_en"))
           {
               spritem.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
           }
           numItem.Text = "X " + js["reward" + (i + 1) + "_con"].ToString();
        }
        // Removing "%" lets both kinds of bound parse as ints, so "10%" becomes 10. The comparison
        // kind is decided from min_rank alone.
        int iMaxRank = int.Parse(strMaxRank.Replace("%" , string.Empty));
        int iMinRank = int.Parse(strMinRank.Replace("%", string.Empty));
        if (strMinRank.Contains("%"))
        {
            if (nCurrentRankPercentage >= iMinRank && nCurrentRankPercentage <=  iMaxRank)
            {
                transform.Find("bg/active").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("bg/active").gameObject.SetActive(false);
            }
        }
        else
        {
            // Both bounds are inclusive, so rank 4 in "4 - 10" activates the row.
            if (nCurrentRank >= iMinRank && nCurrentRank <= iMaxRank)
            {
                transform.Find("bg/active").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("bg/active").gameObject.SetActive(false);
            }
        }
	}

	/// <summary>
	/// Looks up the bg renderer on every call and returns the world-space height of its bounds.
	/// </summary>
	internal float Bottom()
	{
		m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}


}
