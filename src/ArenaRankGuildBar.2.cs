/*
 * Fills one guild row of an arena ranking list from a JSON record. Init looks up and caches the
 * row's child text, flag and emblem components on its first call, then writes the alias, guild
 * name, leader flag, emblem, level, score and rank into them, and picks which rank badge to show.
 * Bottom returns the row's height for the list layout.
 */
using System;
using LitJson;
using UnityEngine;


public partial class ArenaRankGuildBar : GameListItem
{
    public ArenaRankGuildBar()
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
    /// The txtName null check makes the child lookups run once per row object, so the row can be
    /// reused for other records without searching the hierarchy again.
    /// </summary>
    public void Init(JsonData js, int nRank,bool bIsLegen = false)
    {
        if (txtName == null)
        {
            txtName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
            txtLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
            txtArenaRank = transform.Find("rank_num/r").GetComponent<TypogenicText>();
            txtArenaScore = transform.Find("text_scorepoint").GetComponent<TypogenicText>();
            playerFlag = transform.Find("player_info/flag").GetComponent<NationalityFlag>();
            guildIcon = this.transform.Find("player_info/guild_icon").GetComponent<GuildEmblem>();
            txtGuildName = transform.Find("player_info/guild_icon/text_guild_name").GetComponent<TypogenicText>();
            txtAlias = this.transform.Find("text_alias").GetComponent<TypogenicText>();
            // Recorded once so later shrinking is always based on the prefab's size, not on a size
            // an earlier record already reduced.
            fOriginFontSize = txtName.fontSize;
        }

        int nAliasId = int.Parse(js["guild_alias_id"].ToString());
        txtAlias.Text = GameUtil.TEXT("arena_alias_"+nAliasId).ToUpper();

        txtName.text = js["guild_name"].ToString();
        // Names over 10 characters drop to 90% of the original size. With an original size of 40,
        // a 12-character name gets (int)(40 * 0.9) = 36, and a short name goes back to 40.
        if (txtName.text.Length > 10)
        {
            txtName.fontSize = (int)(fOriginFontSize * 0.9f);
        }
        else
        {
            txtName.fontSize = (int)fOriginFontSize;
        }

        playerFlag.m_flagId = int.Parse(js["leader_n_id"].ToString());
        playerFlag.ShowFlagPic();

        // The guild label and emblem change only if both keys are present. The emblem changes only
        // if its value parses as an integer; otherwise the previous emblem stays.
        if (GameUtil.JsonDataContainsKey(js, "guild_name") && GameUtil.JsonDataContainsKey(js, "guild_emblem"))
        {
            this.txtGuildName.Text = js["guild_name"].ToString();

            int nGuildIconId = 0;
            if (int.TryParse(js["guild_emblem"].ToString(), out nGuildIconId))
            {
                guildIcon.m_guildIconId = nGuildIconId;
                guildIcon.ShowGuildIconPic();
            }
        }

        txtLevel.Text = GameUtil.TEXT("LEVEL") + " " + js["level"].ToString();

        // bIsLegen picks the season score instead of the weekly score, so the caller must pass it
        // to match the list being shown.
        if (!bIsLegen)
        {
            txtArenaScore.Text = js["weekly_score"].ToString();
        }
        else
            txtArenaScore.Text = js["season_score"].ToString();
        txtArenaRank.Text = js["rank"].ToString();

        // The badge index comes from the record's own rank, made zero-based, and overwrites the
        // nRank argument. Rank 1 gives 0 and shows badge "1"; rank 4 gives 3 and falls to the
        // numeric "r" label.
        nRank = int.Parse(js["rank"].ToString()) - 1;

        // All four badges are hidden before one is turned back on, so a reused row never shows the
        // badge from its previous record.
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
            transform.Find("rank_num/r").gameObject.SetActive(true);
        }
    }

    public void SetAcceptCallBack(Action cb)
    {
    }

    /// <summary>
    /// Looks up the "bg" sprite on every call and returns the world-space height of its bounds.
    /// </summary>
    internal float Bottom()
    {
        m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
        return m_splUse.bounds.size.y;
    }
}
