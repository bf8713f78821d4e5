/*
 * Fills one reward-tier row of the arena reward list from a JSON record. Init writes the alias,
 * the rank range, the tier name and two reward slots, each with its icon and count. It then turns
 * on the row's highlight when the player's current rank, or rank percentage, falls inside the
 * tier's range. Bottom gives the row height for layout.
 */
using LitJson;
using UnityEngine;

public class ArenaRewardBar : GameListItem
{
    public ArenaRewardBar()
    {

    }

    // Use this for initialization
    private void Start()
    {


    }

    // Update is called once per frame
    private void Update()
    {

    }


    /// <summary>
    /// nCurrentRank and nCurrentRankPercentage are both passed in. The record's min_rank string
    /// decides which of the two is compared against the tier's range.
    /// </summary>
    public void Init(JsonData js, int nCurrentRank, int nCurrentRankPercentage)
    {
        TypogenicText txtScore = transform.Find("text_scorepoint").GetComponent<TypogenicText>();
        TypogenicText txtRank = transform.Find("text_rank_name").GetComponent<TypogenicText>();
        TypogenicText txtAlias = this.transform.Find("text_alias").GetComponent<TypogenicText>();


        int nAliasId = int.Parse(js["arena_alias_id"].ToString());
        txtAlias.Text = GameUtil.TEXT("arena_alias_" + nAliasId).ToUpper();

        string strMinRank = js["min_rank"].ToString();
        string strMaxRank = js["max_rank"].ToString();
        // Equal bounds show one value, so "1" and "1" show "1", while "4" and "10" show "4 - 10".
        if (strMinRank.Equals(strMaxRank))
        {
            txtScore.Text = strMinRank;
        }
        else
        {
            txtScore.Text = strMinRank + " - " + strMaxRank;
        }

        string strRank = js["rank"].ToString();
        txtRank.Text = GameUtil.TEXT("rank_" + strRank.ToLower()).ToUpper();

        // Set item
        string strType;
        string strItemId = string.Empty;

        // Reads the two reward slots, reward1_* and reward2_*, which map to the child objects
        // item_1 and item_2.
        for (int a = 0; a < 2; a++)
        {
            strType = js["reward" + (a + 1) + "_type"].ToString();

            TypogenicText txtItemNum = transform.Find("item_" + (a + 1) + "/num").GetComponent<TypogenicText>();
            SpriteRenderer spr = transform.Find("item_" + (a + 1)).GetComponent<SpriteRenderer>();
            // The type string picks where the icon comes from. Items and heroes are looked up by
            // id; gems, money and the two energy kinds copy the sprite from the matching object
            // under the scene's "special_item" object. An unmatched type leaves the slot's sprite
            // unchanged, but its count is still written.
            if (strType.Equals("item"))
            {
                strItemId = js["reward" + (a + 1) + "_item_id"].ToString();
                spr.sprite = HeroDataBase.Item(strItemId).GetItemSprite();
            }
            if (strType.Equals("hero"))
            {
                strItemId = js["reward" + (a + 1) + "_hero_id"].ToString();
                // Hero icons are looked up by the id with "he" in front of it.
                string strIconName = "he" + strItemId;
                spr.sprite = HeroDataBase.CharData(strIconName).GetCharIcon();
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

            txtItemNum.Text = "X " + js["reward" + (a + 1) + "_con"].ToString();
        }


        //  Active bar show
        int nMin = int.Parse(strMinRank.Replace("%", string.Empty));
        // The "%" is removed before parsing, so "10%" and "10" both give 10, and the range can be
        // compared as numbers.
        int nMax = int.Parse(strMaxRank.Replace("%", string.Empty));


        // Only min_rank is checked for "%". A tier of "1%" to "10%" lights up for a percentage of
        // 5, and a tier of "4" to "10" lights up for rank 7. Both bounds are inclusive.
        if (strMinRank.Contains("%"))
        {
            if (nCurrentRankPercentage >= nMin && nCurrentRankPercentage <= nMax)
            {
                transform.Find("bg/active").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("bg/active").gameObject.SetActive(false);
            }
        }
        else
            if (nCurrentRank >= nMin && nCurrentRank <= nMax)
            {
                transform.Find("bg/active").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("bg/active").gameObject.SetActive(false);
            }
    }

    internal float Bottom()
    {
        m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
        return m_splUse.bounds.size.y;
    }
}
