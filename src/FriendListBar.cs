/*
 * Draws one row of the friends list from a FriendListData, and raises the owner's delete, send and
 * visit callbacks from its three buttons. InitData caches the child components on first use
 * through InitOBJ, fills in the player and hero details, and sets which buttons are enabled.
 * Button presses go through CBClick, which compares the clicked object with the cached buttons.
 */
using UnityEngine;
using System;
using LitJson;

public class FriendListBar : GameListItem
{

	private Action<string> CBDel;

	private TextMesh textName = null;
	private TypogenicText textLevel = null;
	private TypogenicText textLoginTime = null;

	private TypogenicText textHeroLevel = null;
	private HudInput btVisit = null;
	private HudInput btSend = null;
	private HudInput btdel = null;

	private StarShow m_stars = null;
	private SpriteRenderer m_sprIcon = null;
	private SpriteRenderer m_sprElm = null;
	private GameObject goHeroInfo = null;
	private UserAvatar m_avatar;
	private bool m_bEnable = true;

	private FriendListData m_FriendListData;

	public Action<string> m_CBDelFriend;
	public Action<string> m_CBSendPointToFriend;
	public Action<string> m_CBVisitFriend;

	// Use this for initialization
	void Start ()
	{
		m_bEnable = true;
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// The lookups run once per object, keyed on textName being null. Visit and send start gray and
	/// disabled until InitData enables them.
	/// </summary>
	void InitOBJ()
	{
		if (this.textName == null) {
			textName = transform.Find ("player_info/text_name").GetComponent<TextMesh> ();
			textLevel = transform.Find ("player_info/text_level").GetComponent<TypogenicText> ();
			textLoginTime = transform.Find ("player_info/text_login_time").GetComponent<TypogenicText> ();
			btVisit = transform.Find ("bt_visit").GetComponent<HudInput> ();
			btSend = transform.Find ("bt_send").GetComponent<HudInput> ();
			btdel = transform.Find ("bt_del").GetComponent<HudInput> ();

			textHeroLevel = transform.Find ("hero_info/text_level").GetComponent<TypogenicText> ();
			m_sprIcon = transform.Find ("hero_info/icon").GetComponent<SpriteRenderer> ();
			m_sprElm = transform.Find ("hero_info/element").GetComponent<SpriteRenderer> ();
			m_stars = transform.Find ("hero_info/star").GetComponent<StarShow> ();
			goHeroInfo = transform.Find ("hero_info").gameObject;


			m_avatar = transform.Find ("player_info/icon").GetComponent<UserAvatar> ();

			GameUtil.UpdateBtnSelected (btVisit, Color.gray);
			GameUtil.UpdateBtnSelected (btSend, Color.gray);

			btVisit.m_bEnable = false;
			btSend.m_bEnable = false;

			btdel.SetMouseUpCallback (CBClick);
			btSend.SetMouseUpCallback (CBClick);
			btVisit.SetMouseUpCallback (CBClick);
		}

	}

	void CBClick (GameObject go)
	{
		if (go == btdel.gameObject) {
			String headerDesc = GameUtil.TEXT ("friend_delete_friend_header");
			String strMsg = GameUtil.TEXT ("friend_delete_friend").Replace ("%d", m_FriendListData.DisplayName);
			// Deletion goes through a confirm box, and that box's delegate raises m_CBDelFriend
			// with the friend id.
			GameUtil.ShowMessageBoxCANCEL (headerDesc, strMsg, delegate() {
				if (m_CBDelFriend != null) {
					m_CBDelFriend (m_FriendListData.FriendID);
				}
			}, null,"UI_12");
		} else if (go == btSend.gameObject) {
			if (m_CBSendPointToFriend != null) {
				m_CBSendPointToFriend (m_FriendListData.FriendID);
			}
		} else if (go == btVisit.gameObject) {
			if (m_CBVisitFriend != null) {
				// The friend's Facebook id, avatar id and name are stored in static ScenePrepareF
				// fields before the visit callback, so they are already set for whatever runs
				// after it.
				ScenePrepareF.s_strFbId = m_avatar.strUrl;
				ScenePrepareF.s_strAvatarId = string.Empty + m_avatar.m_avatarId;
				ScenePrepareF.s_strFriendName = m_FriendListData.DisplayName;
				m_CBVisitFriend (m_FriendListData.FriendID);
			}
		}
	}

	public void InitData (FriendListData fDat)
	{
		this.m_FriendListData = fDat;
		InitOBJ ();

		if (fDat.IsHaveHero) {
			textHeroLevel.Text = GameUtil.TEXT ("heroes_detail_level") + " " + fDat.HeroLv;
			m_sprIcon.sprite = fDat.HeroIcon;
			m_sprElm.sprite = fDat.HeroElm;
			m_stars.ShowStar (fDat.HeroStar);
			goHeroInfo.SetActive (true);
		} else {
			goHeroInfo.SetActive (false);
		}

		textName.text = fDat.DisplayName;
		// The %d in the localized text is replaced by the raw last_connect string.
		textLoginTime.Text = GameUtil.TEXT ("last_login").Replace ("%d", fDat.LastLogin);
		textLevel.Text = GameUtil.TEXT ("heroes_detail_level") + " " + fDat.Level;
		m_avatar.m_avatarId = fDat.AvatarID;
		m_avatar.strUrl = fDat.Avatar;
		m_avatar.ShowPic ();

		// Send is enabled only when the entry's can_send flag is true, and visit is enabled
		// whenever data is bound.
		if (fDat.IsCanSend ()) {
			GameUtil.UpdateBtnSelected (btSend, Color.white);
			this.btSend.m_bEnable = true;
		} else {
			GameUtil.UpdateBtnSelected (btSend, Color.gray);
			this.btSend.m_bEnable = false;
		}

		this.btVisit.m_bEnable = true;
		GameUtil.UpdateBtnSelected (btVisit, Color.white);
	}

	/// <summary>
	/// Enable and Disable toggle input on the row's own HudInput, which must be on the same object.
	/// The child buttons are left untouched.
	/// </summary>
	internal void Enable ()
	{
		this.GetComponent<HudInput>().m_bEnable = true;
	}

	internal void Disable ()
	{
		this.GetComponent<HudInput>().m_bEnable = false;
	}
}
