/*
 * Fills the player's rank row from a JSON object; the arena alias id builds the localization key
 * "arena_alias_<id>", shown in upper case.
 */
using UnityEngine;

using LitJson;

public class PlayerRankInfo : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	public void UpdateYourRank(JsonData jsPlayer)
	{
		int arena_alias_id = int.Parse(jsPlayer["arena_alias_id"].ToString());

		transform.Find("text_name").GetComponent<TextMesh>().text = jsPlayer["display_name"].ToString();
		transform.Find("text_level").GetComponent<TypogenicText>().Text = GameUtil.TEXT("heroes_detail_level") + " " + jsPlayer["lv"].ToString();
		transform.Find("text_rank").GetComponent<TypogenicText>().Text = jsPlayer["rank"].ToString();
		transform.Find("text_alias").GetComponent<TypogenicText>().Text = GameUtil.TEXT("arena_alias_" + arena_alias_id).ToUpper();
	}
}
