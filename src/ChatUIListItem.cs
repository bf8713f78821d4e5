/*
 * Renders one chat row. It turns an Smsg into rich text made of a coloured talker prefix plus a
 * localized sentence chosen by the message's verb action, and forwards taps on the row to the list
 * view together with a feed type. Localized templates are filled by replacing %s, %d, %d1, %d2 and
 * %d3 with hero, item, stage, level or rank values, looked up through HeroDataBase where ids are
 * given. The feed type set here decides what the list view's DialogFeedShow is asked to show.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatUIListItem : GameUIListItem {

    Dictionary<int, string> m_dicTextBuffer;
    UnityEngine.UI.Text m_text;
    Smsg m_msg = null;
    int m_nFeedType = -1; //1: feed_show for follow, 2:feed_show for item, 3: feed_show for guild, 4: goto room_mode
    internal System.Action<Smsg, int> m_acOnClick;
    public bool m_bClickable = true;

	// Use this for initialization
	void Start () {
		// Until asset bundles are ready, the detail and name handlers are not wired, so taps on
		// this row do not reach Click.
		if(!ABLoader.IsReady())
			return;

        // Both the detail area and the name forward to Click, which tells them apart by object
        // name.
        if (m_bClickable)
        {
            UiClick btnDetail = transform.Find("detail").GetComponent<UiClick>();
            UiClick btnUserName = transform.Find("name").GetComponent<UiClick>();
            btnDetail.m_acClick = Click;
            btnUserName.m_acClick = Click;
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetTextBuffer(Dictionary<int, string> dicTextBuffer){
		m_dicTextBuffer = dicTextBuffer;
	}

	public void UpdateMsg(Smsg msg){
		string strTalkerName = string.Empty;
		string strContext = string.Empty;

		if(m_text == null)
		{
			m_text = transform.Find("TextTalk").GetComponent<UnityEngine.UI.Text>();
		}
		
		strContext = msg.text;
        // Reset on every call because list rows are recycled for different messages; plain
        // messages keep 0.
        m_nFeedType = 0;
        //chaeck for joinroom message
        if (UserDetails.get() != null)
        {
			if(msg.content.verb.action=="joinroom"){
                // Join notices are shown in green brackets with no talker name.
                strContext = "<color=\"#baff34\">[" + strContext + "]</color>";
			}else if(msg.content.verb.action == "Summon"){
                m_nFeedType = 1;
				m_msg = msg;
                
                // info2 holds a numeric hero id that is turned into a hero key, e.g. "12" becomes
                // "he12". int.Parse throws if it is not a number.
                int fromId = int.Parse(msg.content.verb.info2);
                GameCharacterData CharData = HeroDataBase.CharData("he" + fromId);
				string roleName = CharData.Title;
                // info1 selects the template: "from10" and "from1" have their own, and anything
                // else uses the generic one. %s is the hero title and %d its star count.
                if (msg.content.verb.info1 == "from10")
                {
                    strContext = GameUtil.TEXT("feed_summon10").Replace("%s", roleName);
                }
			    else if (msg.content.verb.info1 == "from1")
                {
                    strContext = GameUtil.TEXT("feed_summon1").Replace("%s", roleName);
                }
                else
                {
                    strContext = GameUtil.TEXT("feed_summon").Replace("%s", roleName);
                }
				
				strContext = strContext.Replace("%d", CharData.Stars + string.Empty);
				
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action=="limit_break"){
                m_nFeedType = 1;
				m_msg = msg;
				int fromId = int.Parse(msg.content.verb.info2);
				string roleName = HeroDataBase.CharData("he" + fromId).Title;
				strContext = GameUtil.TEXT("feed_limit_break").Replace("%s", roleName);
				// The limit-break value is shown with a plus sign, e.g. info1 "3" gives "+3".
				strContext = strContext.Replace("%d", "+" + msg.content.verb.info1);
				
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action=="skill_levelup"){
                m_nFeedType = 1;
				m_msg = msg;
				int fromId = int.Parse(msg.content.verb.info2);
				string roleName = HeroDataBase.CharData("he" + fromId).Title;
				strContext = GameUtil.TEXT("feed_hero_skill_lvmax").Replace("%s", roleName);
				strContext = strContext.Replace("%d", string.Empty + msg.content.verb.info1);
				
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action=="herolevelup"){
                m_nFeedType = 1;
				m_msg = msg;
				int fromId = int.Parse(msg.content.verb.info2);
				string roleName = HeroDataBase.CharData("he" + fromId).Title;
				strContext = GameUtil.TEXT("feed_hero_lvmax").Replace("%s", roleName);
				strContext = strContext.Replace("%d", string.Empty + msg.content.verb.info1);
				
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action=="evolution"){
                m_nFeedType = 1;
				m_msg = msg;
				// Unlike the cases above, info2 here is already a full hero key. %d1 takes info1
				// as given and %d2 the hero's current stars.
				string roleName = HeroDataBase.CharData(msg.content.verb.info2).Title;
                GameCharacterData CharData = HeroDataBase.CharData(msg.content.verb.info2);
				strContext = GameUtil.TEXT("feed_hero_evolution").Replace("%s", roleName);
				strContext = strContext.Replace("%d1", msg.content.verb.info1);
                strContext = strContext.Replace("%d2", CharData.Stars + string.Empty);
				
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action == "level up"){
                m_nFeedType = 3;
				m_msg = msg;
				// %d is the player level taken from info1.
				strContext = GameUtil.TEXT("feed_player_lvup_each_5");
				strContext = strContext.Replace("%d", string.Empty + msg.content.verb.info1);
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action == "equipment"){ //from battle station
                m_nFeedType = 2;
				m_msg = msg;
				GameItemData itm = HeroDataBase.Item(msg.content.verb.info1);
				string strSource = msg.content.verb.info2;
				// info2 is a one-letter source code; c, d, t, b and i map to their feed_itm_from_
				// texts, and any other value is shown as it is.
				if(msg.content.verb.info2 == "c"){
					strSource = GameUtil.TEXT("feed_itm_from_craft");
				}else if(msg.content.verb.info2 == "d"){
					strSource = GameUtil.TEXT("feed_itm_from_drop");
				}else if(msg.content.verb.info2 == "t"){
					strSource = GameUtil.TEXT("feed_itm_from_treasure");
				}else if(msg.content.verb.info2 == "b") {
					strSource = GameUtil.TEXT("feed_itm_from_bkt");
				}else if(msg.content.verb.info2 == "i"){
					strSource = GameUtil.TEXT("feed_itm_from_iapp");
				}
				
				strContext = GameUtil.TEXT("feed_get_equipment");
                strContext = strContext.Replace("%d1", string.Empty+itm.Star());
				strContext = strContext.Replace("%d2", itm.Title);
                strContext = strContext.Replace("%d3", strSource);
				
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action == "goditem"){ //from battle station
                m_nFeedType = 2;
				m_msg = msg;
				GameItemData itm = HeroDataBase.Item(msg.content.verb.info1);
				string strSource = msg.content.verb.info2;
				if(msg.content.verb.info2 == "c"){
					strSource = GameUtil.TEXT("feed_itm_from_craft");
				}else if(msg.content.verb.info2 == "d"){
					strSource = GameUtil.TEXT("feed_itm_from_drop");
				}else if(msg.content.verb.info2 == "t"){
					strSource = GameUtil.TEXT("feed_itm_from_treasure");
				}else if(msg.content.verb.info2 == "b") {
					strSource = GameUtil.TEXT("feed_itm_from_bkt");
				}else if(msg.content.verb.info2 == "i"){
					strSource = GameUtil.TEXT("feed_itm_from_iapp");
				}
				
				// The same source mapping as equipment, filling the goditem template.
				strContext = GameUtil.TEXT("feed_get_goditem");
                strContext = strContext.Replace("%d1", string.Empty + itm.Star());
             	strContext = strContext.Replace("%d2", itm.Title);
				strContext = strContext.Replace("%d3", strSource);
				
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action == "upgradeweapon"){ //from blackmarket
                m_nFeedType = 2;
				m_msg = msg;
				GameItemData itm = HeroDataBase.Item(msg.content.verb.info1);
				
				strContext = GameUtil.TEXT("feed_enhance_item");
				strContext = strContext.Replace("%d1", itm.Title );
				strContext = strContext.Replace("%d2", string.Empty + itm.Star() );
				// %d3 is info2 inserted as given.
				strContext = strContext.Replace("%d3", msg.content.verb.info2);
				
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action == "wishcraft"){
                // Type 4 rows set m_msg, so a click acts on the message this row shows.
                m_nFeedType = 4;
				m_msg = msg;
				string strItemTitle = string.Empty;
				// When info3 is "itm", info1 is an item id looked up for its title; otherwise
				// info1 is used as a localization key.
				if(msg.content.verb.info3.Equals("itm")){
					GameItemData itm = HeroDataBase.Item(msg.content.verb.info1);
					strItemTitle = itm.Title;
				}else{
					strItemTitle = GameUtil.TEXT(msg.content.verb.info1);
				}
				strContext = GameUtil.TEXT("feed_wishcraft");
                strContext = strContext.Replace("%d1", strItemTitle);
				strContext = strContext.Replace("%d2", msg.content.verb.info2);
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action == "clear stage"){
                m_nFeedType = 4;
				m_msg = msg;
				
				char[] charSeparators = new char[] {'_'};
				// info1 has the form "mapId_level". For example, "5_h" gives the stage for map 5
				// and the hard label; an unknown level code is shown raw.
				string[] info = msg.content.verb.info1.Split(charSeparators);
				
				GameStage stage = HeroDataBase.GetGameStageFromMapID(int.Parse(info[0]));
				string strLevel = info[1];
				if(strLevel == "n"){
					strLevel = GameUtil.TEXT("adventure_map_level_normal");
				}else if(strLevel == "h"){
					strLevel = GameUtil.TEXT("adventure_map_level_hard");
				}else if(strLevel == "he"){
					strLevel = GameUtil.TEXT("adventure_map_level_hell");
				}
				
				strContext = GameUtil.TEXT("feed_clear_stage");
				strContext = strContext.Replace("%d1", stage.Title );
				strContext = strContext.Replace("%d2", strLevel);
				
				strTalkerName = GetTalkerName(msg);
			}else if(msg.content.verb.action == "arena"){
                m_nFeedType = 3;
				m_msg = msg;
				int nArena = int.Parse(msg.content.verb.info1);
				string strArena = GameUtil.TEXT("arena_alias_" + nArena).ToUpper();
				int nRank = int.Parse(msg.content.verb.info2);
				// With arena 2 and rank 35 the arena-name template is used. With rank 7, or with
				// arena 0 at any rank, the rank template gets nRank.
				if(nArena > 0 && nRank > 20){
					strContext = GameUtil.TEXT("feed_arena");
					strContext = strContext.Replace("%d", strArena);
				} else{
					strContext = GameUtil.TEXT("feed_arena_rank", nRank);
				}
				strTalkerName = GetTalkerName(msg);
			}
            else if (msg.content.verb.action == "say")
            {
                // Plain chat keeps msg.text as the body and adds the talker prefix.
                m_nFeedType = 4;
                m_msg = msg;
                strTalkerName = GetTalkerName(msg);
            }
		}else{
			if(msg.room_type.Equals("public"))
			{
                strTalkerName = "<color=\"#baff34\">["+msg.content.subject.username + "]</color> : ";
			}else if( msg.room_type.Equals("guild") ){
				strTalkerName = "<color=\"#baff34\">["+msg.content.subject.username + "](Guild)</color> : ";
			}
		}
		
		m_text.text = strTalkerName + strContext;
	}

	/// <summary>
	/// Own messages are cyan and others yellow. Guild rooms add "(Guild)", and any other room type
	/// gives an empty prefix.
	/// </summary>
	string GetTalkerName( Smsg msg){
		string strTalkerName="";
		if(msg.room_type.Equals("public"))
		{
			if( msg.content.subject.username == UserDetails.get().display_name )
			{
				strTalkerName = "<color=\"#00eaff\">[" + msg.content.subject.username + "]</color> : ";
			}else
			{
				strTalkerName = "<color=\"#ffff00\">[" + msg.content.subject.username + "]</color> : ";
			}
		}else if( msg.room_type.Equals("guild") ){
			if( msg.content.subject.username == UserDetails.get().display_name )
			{
				strTalkerName = "<color=\"#00eaff\">[" + msg.content.subject.username + "](Guild)</color> : ";
			}else
			{
				strTalkerName = "<color=\"#ffff00\">[" + msg.content.subject.username + "](Guild)</color> : ";
			}
		}
		return strTalkerName;
	}

    public void Click(GameObject go)
    {
        if (!m_bClickable)
        {
            return;
        }
        // m_msg is only set by actions that give the row a click behaviour, so it gates whether a
        // tap is handled at all.
        if (m_msg != null)
		{
            Debug.Log("m_nFeedType =" + m_nFeedType);
            // Tapping the name always requests type 4, whatever the row's own feed type. Other
            // taps pass m_nFeedType.
            if(go.name == "name")
			{
                if (m_acOnClick != null)
                {
                    // The message handed on is looked up in socketmanager.m_listMsg at this row's
                    // ItemId, not taken from m_msg.
                    m_acOnClick(socketmanager.m_listMsg[ItemId], 4);
                }
			}
			else if( m_nFeedType > -1)
			{
                if (m_acOnClick != null)
                {
                    m_acOnClick(socketmanager.m_listMsg[ItemId], m_nFeedType);
                }
			}
		}
    }
}
