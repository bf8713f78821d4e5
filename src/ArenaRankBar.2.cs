/*
 * Displays one row of the individual arena ranking from a JSON record. Init caches child
 * components on its first call, then sets the alias, name, avatar, flag, guild, level, score and
 * rank. The top three ranks show a dedicated marker object, and every other rank shows the rank
 * number text.
 */
using UnityEngine;
using System;
using LitJson;

public class ArenaRankBar : GameListItem {

	public ArenaRankBar()
	{
	}

	void Start () {
	}

	void Update () {
	}

	public void Init(JsonData js, int nRank)
	{
        if (txtName == null)
        {
		    txtName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
		    txtLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();

		    txtArenaRank = transform.Find("rank_num/r").GetComponent<TypogenicText>();
		    txtArenaScore = transform.Find("text_scorepoint").GetComponent<TypogenicText>();

            playerAvatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();
		    playerFlag = transform.Find("player_info/flag").GetComponent<NationalityFlag>();

            guildIcon = transform.Find("player_info/guild_icon").GetComponent<GuildEmblem>();
		    txtGuildName = transform.Find("player_info/guild_icon/text_guild_name").GetComponent<TextMesh>();

            txtAlias = transform.Find("text_alias").GetComponent<TypogenicText>();

            // Kept so the font size can be restored when a reused row gets a short name.
            fOriginFontSize = txtName.fontSize;
        }

        int nAliasId = int.Parse(js["arena_alias_id"].ToString());
        txtAlias.Text = GameUtil.TEXT("arena_alias_" + nAliasId).ToUpper();

		txtName.text = js["display_name"].ToString();

        // Names longer than 10 characters use 90% of the original size, truncated to an int, so 40
        // becomes 36.
        if (txtName.text.Length > 10)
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

		// guild
		bool isGuild = true;
		guildIcon.gameObject.SetActive(isGuild);
		txtGuildName.gameObject.SetActive(isGuild);
		// The guild parts stay visible only when both guild fields exist, the name is non-empty
		// and the emblem parses as an integer.
		if (GameUtil.JsonDataContainsKey(js, "guild_name") &&
			GameUtil.JsonDataContainsKey(js, "guild_emblem"))
		{
			txtGuildName.text = js["guild_name"].ToString();

			if (txtGuildName.text.Equals(string.Empty))
			{
				isGuild = false;
			}

			int guildIconID = 0;
			if (!int.TryParse(js["guild_emblem"].ToString(), out guildIconID))
			{
				isGuild = false;
			}
			else
			{
				guildIcon.m_guildIconId = guildIconID;
				guildIcon.ShowGuildIconPic();
			}
		}
		else
		{
			isGuild = false;	
		}
		guildIcon.gameObject.SetActive(isGuild);
		txtGuildName.gameObject.SetActive(isGuild);

		txtLevel.Text = GameUtil.TEXT("LEVEL") +" "+ js["lv"].ToString();
		txtArenaScore.Text = js["arena_score"].ToString();
        txtArenaRank.Text = js["rank"].ToString();

        // The rank parameter is replaced by the record's own rank minus one, so rank "1" becomes
        // index 0 and shows the rank_num/1 marker.
        nRank = int.Parse(js["rank"].ToString())-1;

        // All four markers are hidden first so a reused row does not keep the marker from its
        // previous record.
        transform.Find("rank_num/1").gameObject.SetActive(false);
        transform.Find("rank_num/2").gameObject.SetActive(false);
        transform.Find("rank_num/3").gameObject.SetActive(false);
        transform.Find("rank_num/r").gameObject.SetActive(false);

        if (nRank < 3)
        {
			if (nRank == 0)
			{
                transform.Find("rank_num/1").gameObject.SetActive(true);
            }
			
			if (nRank == 1)
			{
                transform.Find("rank_num/2").gameObject.SetActive(true);
            }
			
			if (nRank == 2)
			{
                transform.Find("rank_num/3").gameObject.SetActive(true);
            }
        }
        else
        {
            // Rank 4 and below show the numeric text that was set from the rank field.
            transform.Find("rank_num/r").gameObject.SetActive(true);
        }
	}

	public void SetAcceptCallBack(Action cb)
	{
	}

	internal float Bottom() {
		m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
		return m_splUse.bounds.size.y;
	}
}
