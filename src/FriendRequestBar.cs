/*
 * Shows one pending friend request as a list row and reports the player's choice on it. InitData
 * must run first: it stores the JSON record, looks up the child components on the first call only,
 * and fills in the avatar, name, level, last login and an optional hero panel. A tap on the delete
 * or add button goes to CBClick, which passes a command string and the record's "pid" to
 * m_CBClick. Enable and Disable switch input on or off for the row and both buttons together.
 */
using UnityEngine;
using System;
using LitJson;
public class FriendRequestBar : GameListItem
{
    /// <summary>
    /// Record for this row. CBClick reads "pid" from it, so a click before InitData has nothing to
    /// read.
    /// </summary>
    JsonData m_jsData;
    /// <summary>
    /// Called with a command and a player id: "0" from bt_del, "1" from bt_add.
    /// </summary>
    public Action<string, string> m_CBClick;
    private UserAvatar m_avatar;
    private TextMesh textName;
    TypogenicText textLevel;
    TypogenicText textLoginTime;
    TypogenicText textHeroLevel;
    StarShow m_starShow;
    bool m_bEnable = true;



    void Start()
    {
    }

    internal void Enable()
    {
        transform.GetComponent<HudInput>().m_bEnable = true;
        GameUtil.GetBT(transform, "bt_del").m_bEnable = true;
        GameUtil.GetBT(transform, "bt_add").m_bEnable = true;
    }

    internal void Disable()
    {
        transform.GetComponent<HudInput>().m_bEnable = false;
        GameUtil.GetBT(transform, "bt_del").m_bEnable = false;
        GameUtil.GetBT(transform, "bt_add").m_bEnable = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Branches on the clicked object's name. The row's own HudInput also routes here, but its name
    /// matches neither button, so nothing happens.
    /// </summary>
    void CBClick(GameObject go)
    {
        if (go.name.Equals("bt_del"))
        {
            if (m_CBClick != null)
            {
                m_CBClick.Invoke("0", m_jsData["pid"].ToString());
            }
        }
        else if (go.name.Equals("bt_add"))
        {
            if (m_CBClick != null)
            {
                m_CBClick.Invoke("1", m_jsData["pid"].ToString());
            }
        }
    }
    public void InitData(JsonData jsDat)
    {
        m_jsData = jsDat;
        transform.GetComponent<HudInput>().SetMouseUpCallback(CBClick);
        m_bEnable = true;
        // textName marks whether the lookups have run, so later InitData calls on the same object
        // skip the Find calls.
        if (textName == null)
        {
            textName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
            textLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
            textLoginTime = transform.Find("player_info/text_login_time").GetComponent<TypogenicText>();
            textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
            m_starShow = transform.Find("hero_info/star").GetComponent<StarShow>();
            m_avatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();
        }
        // int.Parse throws if "pic_id" is not an integer string.
        m_avatar.m_avatarId = int.Parse(m_jsData["pic_id"].ToString());
        m_avatar.strUrl = m_jsData["fbid"].ToString();
        m_avatar.ShowPic();

        textName.text = m_jsData["dn"].ToString();
        textLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_jsData["lv"].ToString();
        textLoginTime.Text = GameUtil.TEXT("last_login", m_jsData["last_connect"].ToString());
        // The hero panel shows only when the "hff" value is non-null. Otherwise the whole
        // hero_info branch is hidden.
        JsonData jsCharData = m_jsData["hff"];
        if (jsCharData != null)
        {
            transform.Find("hero_info").gameObject.SetActive(true);
            // Wraps the hero JSON so level, icon, element sprite and star count come from
            // CharacterSlot rather than raw fields.
            CharacterSlot charHFF = new CharacterSlot();
            charHFF.SetJSON(jsCharData);

            textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
            textHeroLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + charHFF.m_nLevel;

            transform.Find("hero_info/icon").GetComponent<SpriteRenderer>().sprite = charHFF.CharData.GetCharIcon();
            transform.Find("hero_info/element").GetComponent<SpriteRenderer>().sprite = charHFF.GetElementSprite();
            m_starShow.ShowStar(charHFF.Star);
        }
        else
        {
            transform.Find("hero_info").gameObject.SetActive(false);
        }

        // Both buttons share CBClick, which tells them apart by name. They are registered again on
        // every InitData.
        GameUtil.GetBT(transform, "bt_del").SetMouseUpCallback(CBClick);
        GameUtil.GetBT(transform, "bt_add").SetMouseUpCallback(CBClick);
    }
}
