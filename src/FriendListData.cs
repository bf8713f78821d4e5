/*
 * Holds one friend entry parsed from server JSON for FriendListBar and FriendListBox. The
 * constructor reads every field at once, so a non-numeric pic_id makes int.Parse throw there
 * rather than in a getter. The optional hff block is turned into a CharacterSlot for the hero
 * getters.
 */
using UnityEngine;
using LitJson;

public class FriendListData
{
	private string strFriendId = string.Empty;
	private string strDisplayName = string.Empty;
	private string strLastLogin = string.Empty;
	private string strAvatar = string.Empty;
	private string strLevel = string.Empty;
	private bool bCanSend = false;
	private JsonData jsHeroForFriend = null;
	private int m_nAvatarID = 0;
	private bool m_bIsHaveHero = false;

	private CharacterSlot m_charSlotHff = null;

	public FriendListData(JsonData jsDat)
	{
		this.strFriendId = jsDat["pid"].ToString();
		this.strDisplayName = jsDat["dn"].ToString();
		this.strAvatar = jsDat["fbid"].ToString();
		this.m_nAvatarID = int.Parse(jsDat["pic_id"].ToString());
		this.bCanSend = (bool)jsDat["can_send"];
		this.jsHeroForFriend = jsDat["hff"];
		
		// hff is optional. The hero getters read m_charSlotHff, which stays null without it, so
		// callers check IsHaveHero first, as FriendListBar does.
		if (jsHeroForFriend != null) {
			m_bIsHaveHero = true;
			m_charSlotHff = new CharacterSlot ();
			m_charSlotHff.SetJSON (jsHeroForFriend);
		}

		strLastLogin= jsDat["last_connect"].ToString();
		strLevel = jsDat["lv"].ToString();
	}

	public string FriendID
	{
		get { return this.strFriendId; }
	}

	public string DisplayName
	{
		get { return this.strDisplayName; }
	}

	public string LastLogIn
	{
		get { return this.strLastLogin; }
	}

	public string Avatar
	{
		get { return this.strAvatar; }
	}

	public string Level
	{
		get { return this.strLevel; }
	}

	public string LastLogin
	{
		get { return this.strLastLogin; }
	}

	public int AvatarID
	{
		get { return this.m_nAvatarID; }
	}

	public int HeroLv
	{
		get { return (int)this.m_charSlotHff.m_nLevel; }
	}
	public int HeroStar
	{
		get { return this.m_charSlotHff.Star; }
	}
	public Sprite HeroIcon
	{
		get { return this.m_charSlotHff.CharData.GetCharIcon(); }
	}

	public Sprite HeroElm
	{
		get { return this.m_charSlotHff.GetElementSprite(); }
	}

	public bool IsHaveHero
	{
		get
		{
			return this.m_bIsHaveHero;
		}
	}

	/// <summary>
	/// True under the same condition as IsHaveHero: the hff value read in the constructor was not
	/// null.
	/// </summary>
	public bool IsHaveFriend()
	{
		return !(jsHeroForFriend == null);
	}

	public bool IsCanSend ()
	{
		return this.bCanSend;
	}
}
