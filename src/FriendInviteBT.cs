/*
 * Fills one row of the friend-invite list from a JSON player entry, and reports that player's id
 * when the row's invite button is released. The owning list calls InitData to bind an entry each
 * time the row is reused, and SetSelCalback to choose where the id goes. CBMouseUp then passes the
 * cached pid to that callback.
 */
using UnityEngine;
using System;
using LitJson;

public class FriendInviteBT : GameListItem {

	Action<String> m_SelectFriendCallBack;
	UserAvatar m_avatar;
	string m_strPlayerId = string.Empty;
	JsonData m_jsData;

	private TextMesh textName = null;
	private TypogenicText textLevel = null;
	private TypogenicText textLoginTime = null;

	private TypogenicText textHeroLevel = null;
	private StarShow m_starShow = null;

	void Start () {
	
	}
	

	void Update () {
	
	}

	/// <summary>
	/// Binds the row to one entry. The pid is cached for the invite callback, and the child lookups
	/// run only on the first call, which is why textName being null is the check.
	/// </summary>
	public void InitData(JsonData jsDat){
		m_jsData = jsDat;
		JsonData jsHff = m_jsData ["hff"];
		m_strPlayerId = m_jsData ["pid"].ToString ();

		if (textName == null) {
			textName = transform.Find ("player_info/text_name").GetComponent<TextMesh> ();
			textLevel = transform.Find ("player_info/text_level").GetComponent<TypogenicText> ();
			textLoginTime = transform.Find ("player_info/text_login_time").GetComponent<TypogenicText> ();

			textHeroLevel = transform.Find ("hero_info/text_level").GetComponent<TypogenicText> ();
			m_starShow = transform.Find ("hero_info/star").GetComponent<StarShow> ();

			m_avatar= transform.Find("player_info/icon").GetComponent<UserAvatar>();
		}

		// pic_id must hold an integer string, because int.Parse throws a FormatException
		// otherwise.
		m_avatar.m_avatarId = int.Parse (m_jsData ["pic_id"].ToString());
		m_avatar.strUrl = m_jsData ["fbid"].ToString ();
		m_avatar.ShowPic ();

		textName.text = m_jsData ["dn"].ToString ().ToUpper();
		textLevel.Text = GameUtil.TEXT ("heroes_detail_level") + " " + m_jsData ["lv"].ToString ();
		textLoginTime.Text = GameUtil.TEXT ("last_login", m_jsData ["last_connect"].ToString ());

		// A non-null hff is read through a CharacterSlot to fill the level, icon, element and
		// stars. Without it, the whole hero_info subtree is hidden so that a reused row does not
		// keep the previous player's hero.
		if (jsHff != null) {
			transform.Find("hero_info").gameObject.SetActive(true);
			CharacterSlot slot = new CharacterSlot ();
			slot.SetJSON (jsHff);

			textHeroLevel = transform.Find ("hero_info/text_level").GetComponent<TypogenicText> ();
			textHeroLevel.Text = GameUtil.TEXT ("heroes_detail_level") + " " + slot.m_nLevel;
			transform.Find ("hero_info/icon").GetComponent<SpriteRenderer>().sprite = slot.CharData.GetCharIcon ();
			transform.Find ("hero_info/element").GetComponent<SpriteRenderer>().sprite = slot.GetElementSprite ();
			m_starShow.ShowStar (slot.Star);
		}else{
			transform.Find ("hero_info").gameObject.SetActive(false);
		}

		// The callback is set on every bind. CBMouseUp reads m_strPlayerId at click time, so it
		// always reports the most recently bound entry.
		GameUtil.GetBT (transform, "bt_invite").SetMouseUpCallback (CBMouseUp);
	}


	void CBMouseUp (GameObject go)
	{
		if (m_SelectFriendCallBack != null) {
			m_SelectFriendCallBack (m_strPlayerId);
		}
	}

	public void SetSelCalback(Action<string> mCB){
		m_SelectFriendCallBack = mCB;
	}


}
