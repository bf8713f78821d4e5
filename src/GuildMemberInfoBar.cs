/*
 * Fills one row of the guild member list from a member's JSON object and lets the user visit that
 * member. Init looks up its text and icon components on first use, then sets guild points, rank
 * title and icon, avatar, name, level, last login and, when the "hff" block is present, that
 * member's hero. The visit button sends a request with the member's "pid"; on success the response
 * is written into the game save, the avatar and name are copied into ScenePrepareF's static
 * fields, and m_CBGotoFriend, set by the owning list, runs.
 */
using UnityEngine;
using LitJson;

public class GuildMemberInfoBar : GameListItem
{
    private int m_nCurrentMember;
    private int m_nMaxMember ;
    /// <summary>
    /// Member JSON kept from Init; the visit button reads "pid" from it later.
    /// </summary>
    private JsonData m_jsGuildJoin;
    /// <summary>
    /// Assigned by GuildMemberInfoBox before each Init, then invoked after a successful visit.
    /// </summary>
    public  System.Action m_CBGotoFriend
    {
        get;
        set;
    }
    private HudInput m_btVisit;
    private TextMesh textName;
    private TypogenicText textLevel;
    private TypogenicText textLoginTime;
    private TypogenicText textHeroLevel;
    private StarShow m_starShow;
    private UserAvatar m_avatar;
    private TypogenicText textRankTitle;
    private TypogenicText textGuildPoint;
    private GameObject goLeaderIcon;
    private GameObject goViceLeaderIcon;

    private void Start ()
    {
        // Start and Init both call BtInit; its null check makes whichever runs first register the
        // click handler, and only once.
        BtInit();
    }

    private void Update ()
    {
    }

    public override string GetName()
    {
        return "guildMemberInfo_"; 
    }

    public void Init(JsonData js)
    {
        m_jsGuildJoin = js;
        BtInit();
        // textName serves as the marker that lookups are done, so a reused row skips the Find
        // calls.
        if(textName == null)
        {
            textName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
            textLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
            textLoginTime = transform.Find("player_info/text_login_time").GetComponent<TypogenicText>();
            textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
            m_starShow = transform.Find("hero_info/star").GetComponent<StarShow>();
            m_avatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();
            textRankTitle = transform.Find("guild_rank_title/text").GetComponent<TypogenicText>();
            textGuildPoint = transform.Find ("guild_point").GetComponent<TypogenicText>();
            goLeaderIcon = transform.Find ("player_info/icon/guild_rank_leader").gameObject;
            goViceLeaderIcon = transform.Find ("player_info/icon/guild_rank_vice_leader").gameObject;
        }
        // int.Parse throws if "guild_point" is not an integer string; the parsed value is then
        // formatted by COMMA_NUM.
        textGuildPoint.Text = (GameUtil.COMMA_NUM(int.Parse(m_jsGuildJoin["guild_point"].ToString())));
        int position_id = int.Parse( m_jsGuildJoin["position_id"].ToString());
        // Position 1 is leader and 2 is vice leader; every other value shows as member. Both icons
        // are set in every branch so a reused row never keeps the previous member's icon.
        if(position_id == 1)
        {
            textRankTitle.Text = (GameUtil.TEXT("guild_rank_leader"));
            goLeaderIcon.SetActive(true);
            goViceLeaderIcon.SetActive(false);
        }
        else if(position_id == 2)
        {
            textRankTitle.Text = (GameUtil.TEXT("guild_rank_vice_leader"));
            goLeaderIcon.SetActive(false);
            goViceLeaderIcon.SetActive(true);
        }
        else
        {
            textRankTitle.Text = (GameUtil.TEXT("guild_rank_member"));
            goLeaderIcon.SetActive(false);
            goViceLeaderIcon.SetActive(false);
        }
            
        m_avatar.m_avatarId = int.Parse(m_jsGuildJoin["pic_id"].ToString());
        // Avatar url and id are read back in CBVisitFriend to hand to the visited scene.
        m_avatar.strUrl = m_jsGuildJoin["fbid"].ToString();
        m_avatar.ShowPic ();
        textName.text = m_jsGuildJoin["dn"].ToString();
        textLevel.Text = GameUtil.TEXT("heroes_detail_level") +" "+m_jsGuildJoin["lv"].ToString();
        textLoginTime.Text = GameUtil.TEXT("last_login",m_jsGuildJoin["last_connect"].ToString());

        string heroId = "0";
        int heroExp = 0;
        JsonData jsSkill,jsEquipment;
        JsonData jsFriendHero = m_jsGuildJoin["hff"];
        // With a null "hff" value the whole hero section is hidden.
        if (jsFriendHero != null) 
        {
            transform.Find("hero_info").gameObject.SetActive(true);
            heroId = jsFriendHero ["hid"].ToString();
            heroExp = int.Parse (jsFriendHero ["exp"].ToString());
            jsSkill = jsFriendHero ["sk"];
            jsEquipment = jsFriendHero ["eq"];
            // Hero data key is "he" plus the id, e.g. hid "12" looks up "he12".
            GameCharacterData heroData = HeroDataBase.CharData("he" + heroId);
     
            textHeroLevel = transform.Find ("hero_info/text_level").GetComponent<TypogenicText> ();
            // Shown level is GetLevel plus one, so a result of 0 is displayed as 1.
            textHeroLevel.Text = GameUtil.TEXT("heroes_detail_level")+" "+(heroData.GetLevel (heroExp)+1);
            transform.Find ("hero_info/icon").GetComponent<SpriteRenderer> ().sprite = heroData.GetCharIcon ();
            transform.Find ("hero_info/element").GetComponent<SpriteRenderer> ().sprite = heroData.GetElementIcon ();

            // Rank names map to 1 to 7 stars, e.g. "rare" gives 4; an unknown rank keeps the
            // default of 1.
            int star = 1;
            if (heroData.Rank.Equals ("common"))
                star = 1;
            if (heroData.Rank.Equals ("basic"))
                star = 2;
            if (heroData.Rank.Equals ("special"))
                star = 3;
            if (heroData.Rank.Equals ("rare"))
                star = 4;
            if (heroData.Rank.Equals ("legend"))
                star = 5;
            if (heroData.Rank.Equals ("mega"))
                star = 6;
            if (heroData.Rank.Equals ("ultra"))
                star = 7;
			m_starShow.ShowStar (star);
        }
        else
        {
            transform.Find ("hero_info").gameObject.SetActive(false);
        }
			
    }
    private void BtInit()
    {
        if(m_btVisit == null)
        {
            m_btVisit = transform.Find("bt_visit").GetComponent<HudInput>();
            m_btVisit.SetMouseUpCallback(OnVisitButtonClick);
        }
    }
    private void OnVisitButtonClick(GameObject go)
    {
        VisitFriend(m_jsGuildJoin["pid"].ToString());
    }
    private void VisitFriend(string strFriendId)
    {
        // Clicks are ignored while another service request is loading.
        if(!CallService.Use(this).IsLoading())
        {
            CallService.Use(this).VisitFriend(CBVisitFriend, strFriendId);
        }
    }
    /// <summary>
    /// A status other than "1" does nothing; only a failed connection shows an error box.
    /// </summary>
    private void CBVisitFriend(bool bAccess, string strResult)
    {
        if(bAccess == true)
        {
            JsonReader reader = new JsonReader(strResult);
            var data = JsonMapper.ToObject(reader);
            string status = data["status"].ToString();
            if(status == "1")
            {
                JsonData jsData = data["data"];
                GamePlay.data.UpdateGameSave(jsData, false);
                // These values come from this row's widgets and are stored before the callback
                // runs.
                ScenePrepareF.s_strFbId = m_avatar.strUrl;
                ScenePrepareF.s_strAvatarId = "" + m_avatar.m_avatarId;
                ScenePrepareF.s_strFriendName = textName.text;
                if(m_CBGotoFriend != null)
                {
                    m_CBGotoFriend();
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"),null,"UI_9");
        }
    }
}
