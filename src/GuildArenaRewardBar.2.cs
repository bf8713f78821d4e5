/*
 * Shows one row of the guild arena reward table. It fills in the guild alias, the rank range and
 * the rank colour name, plus icons and counts for two rewards. It then turns on "bg/active" when
 * the caller's rank, or rank percentage, lies within the row's range.
 */
using UnityEngine;
using LitJson;
using System;

public class GuildArenaRewardBar : GameListItem 
{
	void Start () {
	
	}

	void Update () {

	}

	// nCurrentRank
	public void Init(JsonData js, int nCurrentRank, int nCurrentRankPercentage)
	{
		TypogenicText typScore = this.transform.Find ("text_scorepoint").GetComponent<TypogenicText> ();
		TypogenicText typRankName = this.transform.Find ("text_rank_name").GetComponent<TypogenicText> ();
		TypogenicText txtAlias = this.transform.Find ("text_alias").GetComponent<TypogenicText> ();

		int nAliasID = int.Parse(js ["guild_alias_id"].ToString());
		txtAlias.Text = GameUtil.TEXT ("arena_alias_" + nAliasID).ToUpper();

		// Range
		string strMin = js["min_rank"].ToString();
		string strMax = js["max_rank"].ToString();

		// Example: min "3" and max "3" show "3"; min "4" and max "10" show "4 - 10".
		if (strMin.Equals (strMax))
		{
			typScore.Text = strMin;
		}
		else
		{
			typScore.Text = strMin + " - " + strMax;
		}

		// Color
		string strColor = js ["rank"].ToString();
		typRankName.Text = GameUtil.TEXT ("rank_" + strColor.ToLower()).ToUpper();

		// Reward
		string strTypeReward;
		string strIdReward = string.Empty;
		// Each row has exactly two reward slots, "item_1" and "item_2", read from keys such as
		// "reward1_type".
		for (int i = 0; i < 2; i ++)
		{
			strTypeReward = js ["reward" + (i+1) + "_type"].ToString ();
			TypogenicText typRewardItemNum = this.transform.Find ("item_" + (i+1) + "/num").GetComponent<TypogenicText> ();
			SpriteRenderer sprRewardItem = this.transform.Find ("item_" + (i+1)).GetComponent<SpriteRenderer> ();

			// Any other reward type leaves the slot's sprite as it was, but its count is still
			// written.
			if (strTypeReward.Equals ("item"))
			{
				strIdReward = js ["reward" + (i+1) + "_item_id"].ToString ();
				sprRewardItem.sprite = HeroDataBase.Item (strIdReward).GetItemSprite ();
			}

			if (strTypeReward.Equals ("hero"))
			{
				strIdReward = js ["reward" + (i+1) + "_hero_id"].ToString();
				string strHeroId = "he" + strIdReward;
				sprRewardItem.sprite = HeroDataBase.CharData (strHeroId).GetCharIcon ();
			}

			if (strTypeReward.Equals ("gems"))
			{
				sprRewardItem.sprite = GameObject.Find ("special_item/diamond").GetComponent<SpriteRenderer> ().sprite;
			}

			if (strTypeReward.Equals ("money"))
			{
				sprRewardItem.sprite = GameObject.Find ("special_item/money").GetComponent<SpriteRenderer> ().sprite;
			}

			if (strTypeReward.Equals ("player_en"))
			{
				sprRewardItem.sprite = GameObject.Find ("special_item/energy").GetComponent<SpriteRenderer> ().sprite;
			}

			if (strTypeReward.Equals ("arena_en"))
			{
				sprRewardItem.sprite = GameObject.Find ("special_item/arena").GetComponent<SpriteRenderer> ().sprite;
			}
				
			typRewardItemNum.Text = "X " + js ["reward" + (i+1) + "_con"].ToString ();
		}

		// Example: "10%" becomes 10; int.Parse throws if any character other than digits or "%"
		// remains.
		int nMin = int.Parse(strMin.Replace("%", string.Empty));
		int nMax = int.Parse(strMax.Replace("%", string.Empty));
		// Only min_rank is checked for "%"; if it has one, the row is compared against the
		// percentage. Example: "1%" to "5%" with 3 percent is active, and "4" to "10" with rank 7
		// is active.
		if (strMin.Contains("%"))
		{
			if (nCurrentRankPercentage >= nMin 
				&& nCurrentRankPercentage <= nMax)
			{
				this.transform.Find ("bg/active").gameObject.SetActive (true);
			}
			else
			{
				this.transform.Find ("bg/active").gameObject.SetActive (false);
			}
		}
		else
		{
			if (nCurrentRank >= nMin 
				&& nCurrentRank <= nMax)
			{
				this.transform.Find ("bg/active").gameObject.SetActive (true);
			}
			else
			{
				this.transform.Find ("bg/active").gameObject.SetActive (false);
			}
		}
	}

	internal float Bottom ()
	{
		// Returns the height of the "bg" sprite's bounds, in world units.
		m_splUse = this.transform.Find ("bg").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}
}
