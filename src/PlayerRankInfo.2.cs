/*
 * Fills a ranking entry's name, level, rank and arena title labels from one player's JSON record.
 */
using UnityEngine;
using LitJson;

public class PlayerRankInfo : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	public void UpdateYourRank(JsonData jsPlayer)
    {
        // arena_alias_id must be an integer string, because int.Parse throws otherwise. Its value
        // builds the localisation key for the arena title, such as arena_alias_3.
        int nArenaId = int.Parse(jsPlayer["arena_alias_id"].ToString());
        transform.Find("text_name").GetComponent<TextMesh>().text = jsPlayer["display_name"].ToString();
        transform.Find("text_level").GetComponent<TypogenicText>().Text = GameUtil.TEXT("heroes_detail_level") + " " + jsPlayer["lv"].ToString();
        transform.Find("text_rank").GetComponent<TypogenicText>().Text = jsPlayer["rank"].ToString();
        transform.Find("text_alias").GetComponent<TypogenicText>().Text = GameUtil.TEXT("arena_alias_" + nArenaId).ToUpper();
    }
}
