/*
 * A list row showing one candidate player from JSON: avatar, upper-cased name, level and last
 * login. When the record has a hero entry, the row also shows that hero's level, icon, element and
 * rank stars. The list calls InitData again on every refresh. Component lookups are cached on the
 * first call, using textName being null as the signal. The invite button passes the row's player
 * id to the callback set through SetSelCalback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public partial class FriendInviteBT : GameListItem {

	public FriendInviteBT(){
		m_strPlayerId = string.Empty;
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void InitData( JsonData jsDat )
	{
		m_jsData = jsDat;		
		JsonData datHero = m_jsData["hff"];
		m_strPlayerId = m_jsData["pid"].ToString();
		if(textName == null)
		{
			textName			= transform.Find("player_info/text_name").GetComponent<TextMesh>( );
			textLevel			= transform.Find("player_info/text_level").GetComponent<TypogenicText>( );
			textLoginTime		= transform.Find("player_info/text_login_time").GetComponent<TypogenicText>();
			textHeroLevel		= transform.Find("hero_info/text_level").GetComponent<TypogenicText>();		
			m_starShow			= transform.Find("hero_info/star").GetComponent<StarShow>();	
			m_avatar			= transform.Find("player_info/icon").GetComponent<UserAvatar>();
		}
		
		// pic_id must parse as an integer, or int.Parse throws here.
		m_avatar.m_avatarId = int.Parse( m_jsData["pic_id"].ToString() );
		m_avatar.strUrl	= m_jsData["fbid"].ToString();
		m_avatar.ShowPic();
		
		textName.text		= m_jsData["dn"].ToString().ToUpper();
		textLevel.Text 		= GameUtil.TEXT("heroes_detail_level") + " " + m_jsData["lv"].ToString();
		// last_connect is passed as an argument to the localized "last_login" text rather than
		// shown raw.
		textLoginTime.Text	= GameUtil.TEXT("last_login", m_jsData["last_connect"].ToString());
		
		string strHeroId	 	= "0";
		int nExp				= 0;
		
		// When the hero entry is JSON null, the whole hero panel is hidden instead.
		if( datHero != null )
		{
			transform.Find("hero_info").gameObject.SetActive( true );
			strHeroId 			= datHero["hid"].ToString();
			nExp				= int.Parse(datHero["exp"].ToString());
			JsonData jsSkill	= datHero["sk"];
			JsonData jsEquip	= datHero["eq"];
		
		
			GameCharacterData data = HeroDataBase.CharData("he"+strHeroId);
			textHeroLevel			= transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
			// The shown level is one more than GetLevel's result. For example, a result of 4
			// displays as level 5.
			textHeroLevel.Text  	= GameUtil.TEXT("heroes_detail_level")+" "+ (data.GetLevel(nExp)+1);

			
			SpriteRenderer icon		= transform.Find("hero_info/icon").GetComponent<SpriteRenderer>();
			icon.sprite 		= data.GetCharIcon( );
			
			SpriteRenderer elemt	= transform.Find("hero_info/element").GetComponent<SpriteRenderer>();
			elemt.sprite 		= data.GetElementIcon( );
			
			// Rank maps to stars: common 1, basic 2, special 3, rare 4, legend 5, mega 6. Any
			// other rank keeps the default of 1.
			int nStar 			= 1;
			if(data.Rank.Equals("common"))
			{
				nStar = 1;
			}
			if(data.Rank.Equals("basic"))
			{
				nStar = 2;
			}
			if(data.Rank.Equals("special"))
			{
				nStar = 3;
			}
			if(data.Rank.Equals("rare"))
			{
				nStar = 4;
			}
			if(data.Rank.Equals("legend"))
			{
				nStar = 5;
			}
			if( data.Rank.Equals("mega") )
			{
				nStar = 6;
			}
			
			m_starShow.ShowStar( nStar );
		}
		else
		{
			transform.Find("hero_info").gameObject.SetActive( false );
		}
		GameUtil.GetBT( transform, "bt_invite").SetMouseUpCallback(CBMouseUp);
	}
	
	void CBMouseUp( GameObject go )
	{
		if( m_SelectFriendCallBack != null )
		{
			// Before InitData runs, m_strPlayerId holds the empty string set in the constructor.
			m_SelectFriendCallBack(m_strPlayerId );
		}
	}
	
	public void SetSelCalback( Action<string> mCB )
	{
		m_SelectFriendCallBack = mCB;
	}
}
