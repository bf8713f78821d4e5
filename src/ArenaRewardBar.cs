/*
 * Fills one row of the arena reward list from a JSON record: the rank band, its alias and rank
 * name, two reward slots with icon and count, and a highlight when the player's current standing
 * falls inside the band. The owning list view calls Init whenever the row is bound to a record,
 * and Bottom reports the row height from its background sprite.
 */
using System;
using UnityEngine;
using LitJson;

public class ArenaRewardBar : GameListItem
{
	/// <summary>
	/// Only Bottom sets and reads this; Init does not use it.
	/// </summary>
	private SpriteRenderer m_splUse;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init( JsonData js, int nCurrentRank, int nCurrentRankPercentage ) {

        TypogenicText tg_score = transform.Find("text_scorepoint").GetComponent<TypogenicText>();
        TypogenicText tg_rank_name = transform.Find("text_rank_name").GetComponent<TypogenicText>();
        TypogenicText tg_rank_alias = transform.Find("text_alias").GetComponent<TypogenicText>();
        
        // The alias id must parse as an integer; a non-numeric value makes Int32.Parse throw
        // FormatException.
        int nAliasId = Int32.Parse(js["arena_alias_id"].ToString());
        tg_rank_alias.Text = GameUtil.TEXT("arena_alias_" + nAliasId).ToUpper();
        
        string strMinRank = js["min_rank"].ToString();
        string strMaxRank = js["max_rank"].ToString();
        // Equal bounds show a single value such as "1"; otherwise the band is shown as, for
        // example, "11 - 50".
        if (strMinRank.Equals(strMaxRank))
        {
            tg_score.Text = strMinRank;
        }
        else {
            tg_score.Text = strMinRank + " - " + strMaxRank;
        }

        string strRank = js["rank"].ToString();
        tg_rank_name.Text = GameUtil.TEXT("rank_" + strRank.ToLower()).ToUpper();

        string strType;
        string strUse = string.Empty;
        // Exactly two reward slots are filled, from keys reward1_* and reward2_* into the children
        // item_1 and item_2. A type other than the six handled here leaves the slot's sprite
        // unchanged, but its count is still written.
        for (int i = 0; i < 2; ++i)
        {
            strType = js["reward" + (i + 1) + "_type"].ToString();
            TypogenicText tg_use = transform.Find("item_" + (i + 1) + "/num").GetComponent<TypogenicText>();
            SpriteRenderer spr = transform.Find("item_" + (i + 1)).GetComponent<SpriteRenderer>();
            if (strType.Equals("item")) {
                strUse = js["reward" + (i + 1) + "_item_id"].ToString();
                spr.sprite = HeroDataBase.Item(strUse).GetItemSprite();
            }
            if (strType.Equals("hero"))
            {
                strUse = js["reward" + (i + 1) + "_hero_id"].ToString();
                // Hero ids are looked up with the prefix "he", so a reward hero id of 12 becomes
                // "he12".
                string id = "he" + strUse;
                spr.sprite = HeroDataBase.CharData(id).GetCharIcon();
            }

            if (strType.Equals("gems"))
            {
                spr.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
            }
            
            if (strType.Equals("money"))
            {
                spr.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
            }
            
            if (strType.Equals("player_en"))
            {
                spr.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
            }
            
            if (strType.Equals("arena_en"))
            {
                spr.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
            }

            tg_use.Text = "X " + js["reward" + (i + 1) + "_con"].ToString();
        }

        // The % sign is stripped before parsing, so "10%" gives 10. Only min_rank decides whether
        // the band is a percentage. With "10%" to "20%", a current percentage of 15 lights
        // bg/active, while the -1 used when no percentage is known falls below any band starting
        // at 0 or above. Plain bands compare the rank instead; for example, rank 7 lies inside 1
        // to 10.
        int nMin = Int32.Parse(strMinRank.Replace("%", string.Empty));
        int nMax = Int32.Parse(strMaxRank.Replace("%", string.Empty));
        if (strMinRank.Contains("%")) {
            if( nCurrentRankPercentage >= nMin && nCurrentRankPercentage <= nMax ) {
                transform.Find("bg/active").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("bg/active").gameObject.SetActive(false);
            }
        }else {
            if (nCurrentRank >= nMin && nCurrentRank <= nMax)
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
    /// Returns the height, in world units, of the bounds of the bg child's sprite.
    /// </summary>
    internal float Bottom()
    {
        m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
        return m_splUse.bounds.size.y;
    }
}
