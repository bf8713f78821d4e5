/*
 * Fills one row of the guild arena ranking from a JSON entry: alias, guild name, leader's flag,
 * emblem, level, score and rank. Child components are looked up and cached on the first Init, and
 * later calls on a reused row rewrite only the values. The caller passes bIsLegen to pick between
 * the weekly and season score, and ranks 1 to 3 show a dedicated marker in place of the numeric
 * label.
 */
using UnityEngine;
using System;
using LitJson;

/*************************************************************************************************************************************
class ArenaRankGuildBar
***************************************************************************************************************************************/
public class ArenaRankGuildBar : GameListItem
{
  private SpriteRenderer	m_splUse;
  private TextMesh		txtName;
  private TypogenicText	txtLevel;
  private TypogenicText	txtArenaRank;
  private TypogenicText	txtArenaScore;
  private TypogenicText	txtAlias;

  private GuildEmblem		guildIcon;
  private TypogenicText		txtGuildName;

  private NationalityFlag	playerFlag;

	/// <summary>
	/// Captured once, so a reused row returns to this size when a short name follows a long one.
	/// </summary>
	private float 		fOriginFontSize;

  // Use this for initialization
  void Start()
  {}
  // Update is called once per frame
  void Update()
  {
  }

  public void Init(JsonData js, int nRank, bool bIsLegen = false)
  {
    if(txtName == null)
    {
      txtName 	    = this.transform.Find("player_info/text_name"	).GetComponent<TextMesh>();
      txtLevel	    = this.transform.Find("player_info/text_level"	).GetComponent<TypogenicText>();
      txtArenaRank  = this.transform.Find("rank_num/r"		).GetComponent<TypogenicText>();
      txtArenaScore = this.transform.Find("text_scorepoint").GetComponent<TypogenicText>();	
      playerFlag    = this.transform.Find("player_info/flag").GetComponent<NationalityFlag>();
      guildIcon     = this.transform.Find("player_info/guild_icon").GetComponent<GuildEmblem>();
      txtGuildName  = this.transform.Find("player_info/guild_icon/text_guild_name").GetComponent<TypogenicText>();
      txtAlias	    = this.transform.Find("text_alias"		).GetComponent<TypogenicText>();
      
      fOriginFontSize = txtName.fontSize;
    }

    // The alias uses guild_alias_id with the same "arena_alias_" text keys as individual rows.
    int n = int.Parse(js["guild_alias_id"].ToString());
    txtAlias.Text = GameUtil.TEXT("arena_alias_" + n).ToUpper();
    
    txtName.text = js["guild_name"].ToString();
    if(txtName.text.Length > 10)
    {
      txtName.fontSize = (int)(fOriginFontSize * 0.9f);
    }
    else
    {
      txtName.fontSize = (int)fOriginFontSize;
    }
    // The flag shown is the guild leader's, from leader_n_id.
    playerFlag.m_flagId = int.Parse(js["leader_n_id"].ToString());
    playerFlag.ShowFlagPic();  

    // The emblem is set only when both keys exist and guild_emblem parses as an integer; otherwise
    // the icon keeps what it last showed, and this method never changes its visibility.
    if(GameUtil.JsonDataContainsKey(js, "guild_name") && GameUtil.JsonDataContainsKey(js, "guild_emblem") )
    {
      txtGuildName.Text = js["guild_name"].ToString();

      int n_guild_emblem = 0;      
      if(int.TryParse(js["guild_emblem"].ToString() , out n_guild_emblem ))
      {        
        guildIcon.m_guildIconId = n_guild_emblem;
        guildIcon.ShowGuildIconPic();
      }
    }

    txtLevel.Text = GameUtil.TEXT("LEVEL") + " " + js["level"].ToString();

    if(!bIsLegen)
      txtArenaScore.Text = js["weekly_score"].ToString();
    else
      txtArenaScore.Text = js["season_score"].ToString();

    txtArenaRank.Text = js["rank"].ToString();

    // The rank passed in is replaced by the entry's rank minus one. Rank "2" gives 1 and shows
    // rank_num/2; rank "4" gives 3 and shows rank_num/r with "4".
    nRank = int.Parse(js["rank"].ToString()) - 1;

    this.transform.Find("rank_num/1"	).gameObject.SetActive(false);
    this.transform.Find("rank_num/2"	).gameObject.SetActive(false);
    this.transform.Find("rank_num/3"	).gameObject.SetActive(false);
    this.transform.Find("rank_num/r"	).gameObject.SetActive(false);

    if(nRank < 3)
    {
      if(nRank == 0 ) this.transform.Find("rank_num/1"	).gameObject.SetActive(true);
      if(nRank == 1 ) this.transform.Find("rank_num/2"	).gameObject.SetActive(true);
      if(nRank == 2 ) this.transform.Find("rank_num/3"	).gameObject.SetActive(true);
    }
    else
    {
      this.transform.Find("rank_num/r"	).gameObject.SetActive(true);
    }
  }
  
  public void SetAcceptCallBack(Action cb)
  {
  }

  /// <summary>
  /// Returns the height of the bg sprite's bounds.
  /// </summary>
  internal float Bottom ()
  {
    m_splUse = transform.Find("bg").GetComponent <SpriteRenderer>();
    return m_splUse.bounds.size.y;
  }


}
