/*
 * Fills one row of the individual arena ranking from a JSON entry: alias, name, avatar, flag,
 * guild, level, score and rank. On the first Init the row looks up its child components and caches
 * them, so later calls on a reused row only rewrite values. Ranks 1 to 3 show a dedicated marker
 * object, and other ranks show the numeric label.
 */
using UnityEngine;
using System;
using LitJson;

/*************************************************************************************************************************************
class ArenaRankBar
***************************************************************************************************************************************/
public class ArenaRankBar : GameListItem
{
  private SpriteRenderer	m_splUse;
  private TextMesh		txtName;
  private TypogenicText	txtLevel;
  private TypogenicText	txtArenaRank;
  private TypogenicText	txtArenaScore;
  private TypogenicText	txtAlias;
  private UserAvatar	playerAvatar;
  private NationalityFlag	playerFlag;

  private GuildEmblem	guildIcon;
  private TextMesh		txtGuildName;

  /// <summary>
  /// The name's font size as it was at the first Init, so repeated Init calls on a reused row never
  /// shrink the name more than once.
  /// </summary>
  private float		fOriginFontSize;

  // Use this for initialization
  void Start()
  {
  }
  // Update is called once per frame
  void Update()
  {
  }

  public void Init(JsonData js, int nRank)
  {
    // txtName is null only before the first Init, so all child lookups happen once per row.
    if (txtName == null)
    {
      txtName 	   	 = this.transform.Find("player_info/text_name"		).GetComponent<TextMesh>();
      txtLevel	   	 = this.transform.Find("player_info/text_level"	).GetComponent<TypogenicText>();
      txtArenaRank 	 = this.transform.Find("rank_num/r"		).GetComponent<TypogenicText>();
      txtArenaScore	 = this.transform.Find("text_scorepoint"	).GetComponent<TypogenicText>();	
      playerAvatar 	 = this.transform.Find("player_info/icon"		).GetComponent<UserAvatar>();
      playerFlag   	 = this.transform.Find("player_info/flag"		).GetComponent<NationalityFlag>();
      guildIcon	   =  this.transform.Find("player_info/guild_icon").GetComponent<GuildEmblem>();
      txtGuildName =  this.transform.Find("player_info/guild_icon/text_guild_name").GetComponent<TextMesh>();

      txtAlias	   	 = this.transform.Find("text_alias"			).GetComponent<TypogenicText>();

      fOriginFontSize = txtName.fontSize;
    }

    int n = int.Parse(js["arena_alias_id"].ToString());
    // The alias text comes from the arena_alias_id number, for example key "arena_alias_3", and is
    // uppercased.
    txtAlias.Text = GameUtil.TEXT("arena_alias_" + n).ToUpper();

    txtName.text = js["display_name"].ToString();
    // Names over 10 characters use 90% of the original size; an original size of 40 gives 36.
    if(txtName.text.Length > 10)
    {
      txtName.fontSize = (int)(fOriginFontSize * 0.9f);
    }
    else
    {
      txtName.fontSize = (int)fOriginFontSize;
    }
    playerAvatar.m_avatarId = int.Parse(js["pic_id"].ToString());
    playerAvatar.strUrl = js["fbid"].ToString();
    playerAvatar.ShowPic();
    playerFlag.m_flagId = int.Parse(js["n_id"].ToString());
    playerFlag.ShowFlagPic();

    // The flag starts true and is cleared when the guild name is empty, the emblem does not parse
    // as an integer, or either key is missing. The guild icon and name stay visible only while it
    // is true.
    bool bNoGuild = true;
    guildIcon.gameObject.SetActive(bNoGuild);
    txtGuildName.gameObject.SetActive(bNoGuild);
    // Guild Emblem
    if(GameUtil.JsonDataContainsKey(js, "guild_name") && GameUtil.JsonDataContainsKey(js, "guild_emblem") )
    {
      txtGuildName.text = js["guild_name"].ToString();

      if(txtGuildName.text.Equals(string.Empty))
        bNoGuild = false;

      int n_guild_emblem = 0;
      if(!int.TryParse(js["guild_emblem"].ToString() , out n_guild_emblem ))
      {
        bNoGuild = false;
      }
      else
      {
        guildIcon.m_guildIconId = n_guild_emblem;
        guildIcon.ShowGuildIconPic();
      }
    }
    else
    {
      bNoGuild = false;
    }

    guildIcon.gameObject.SetActive(bNoGuild);
    txtGuildName.gameObject.SetActive(bNoGuild);


    txtLevel.Text = GameUtil.TEXT("LEVEL") + " " + js["lv"].ToString();
    txtArenaScore.Text = js["arena_score"].ToString();
    txtArenaRank.Text = js["rank"].ToString();

    // The nRank argument is replaced by the entry's rank minus one. Rank "1" gives 0 and shows
    // rank_num/1; rank "7" gives 6 and shows rank_num/r with "7". Rank "0" gives -1, so no marker
    // is shown.
    nRank = int.Parse(js["rank"].ToString()) - 1;

    this.transform.Find("rank_num/1"	).gameObject.SetActive(false);
    this.transform.Find("rank_num/2"	).gameObject.SetActive(false);
    this.transform.Find("rank_num/3"	).gameObject.SetActive(false);
    this.transform.Find("rank_num/r"	).gameObject.SetActive(false);
    if (nRank < 3)
    {
      if (nRank == 0)
	this.transform.Find("rank_num/1"	).gameObject.SetActive(true);
      if (nRank == 1)
	this.transform.Find("rank_num/2"	).gameObject.SetActive(true);
      if (nRank == 2)
	this.transform.Find("rank_num/3"	).gameObject.SetActive(true);
    }
    else
    {
      this.transform.Find("rank_num/r"	).gameObject.SetActive(true);
    }
  }

  public void SetAcceptCallBack(Action cb)
  {
  }

  internal float Bottom ()
  {
    // Returns the height of the bg sprite's bounds, looking the sprite up again on each call.
    m_splUse = transform.Find("bg").GetComponent <SpriteRenderer>();
    return m_splUse.bounds.size.y;
  }

}
