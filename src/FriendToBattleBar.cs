/*
 * Shows one friend's hero as a selectable row when choosing a battle helper. InitData wraps the
 * JSON in FriendToBattleData, looks up the child components on the first call only, and fills in
 * the avatar. If the friend has no hero, it shows the disable overlay and drops the data.
 * Otherwise it fills in name, levels, class bonus, hero icon, element, stars, skill icons and
 * equipment slots. A click stores the row's data in GamePlay.m_jsFriendUse and then calls
 * m_CBClick with no arguments, so the receiver has to read the friend from that static.
 */
using UnityEngine;
using LitJson;
using System;

public class FriendToBattleBar : GameListItem
{
    /// <summary>
    /// Takes no arguments. The selected friend is passed through GamePlay.m_jsFriendUse, which is
    /// set just before the call.
    /// </summary>
    public Action m_CBClick;
    private TextMesh textName;
    TypogenicText textLevel;
    TypogenicText textClass;
    TypogenicText textHeroLevel;
    SpriteRenderer m_sprHero;
    SpriteRenderer m_sprElem;
    StarShow m_starShow;
    /// <summary>
    /// Image for an empty equipment slot, taken from the prefab's itemSlot_1.
    /// </summary>
    Sprite m_spBlank;

    FriendToBattleData m_friendToBattle;
    bool m_bEnable = true;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    void CBClick(GameObject go)
    {
        // Runs even on a disabled row. There m_friendToBattle is null, so null is stored.
        GamePlay.m_jsFriendUse = m_friendToBattle;
        if (m_CBClick != null)
        {
            m_CBClick.Invoke();
        }
    }
    public void InitData(JsonData jsDat){
        // Overlay shown for friends without a hero.
        Transform trDis = transform.Find("disable");
        if (textName == null)
        {
            textName = transform.Find("player_info/text_name").GetComponent<TextMesh>();
            textLevel = transform.Find("player_info/text_level").GetComponent<TypogenicText>();
            textHeroLevel = transform.Find("hero_info/text_level").GetComponent<TypogenicText>();
            m_sprHero = transform.Find("hero_info/icon").GetComponent<SpriteRenderer>();
            textClass = transform.Find("hero_info/text_class").GetComponent<TypogenicText>();
            m_sprElem = transform.Find("hero_info/element").GetComponent<SpriteRenderer>();
            m_starShow = transform.Find("hero_info/star").GetComponent<StarShow>();
            // Read during the first lookups, before the equipment loop below writes to itemSlot_1,
            // so it holds the prefab's own sprite.
            m_spBlank = transform.Find("hero_info/equipmentSlot/itemSlot_1").GetComponent<SpriteRenderer>().sprite;
        }
        m_friendToBattle = new FriendToBattleData(jsDat);
        UserAvatar avatar = transform.Find("player_info/icon").GetComponent<UserAvatar>();
        avatar.m_avatarId = m_friendToBattle.m_avatarID;
        avatar.strUrl = m_friendToBattle.m_strFbid;
        avatar.ShowPic();
        // The avatar and click handler are set up for every row. In the no-hero branch, name,
        // levels and the other fields are not written.
        transform.GetComponent<HudInput>().SetMouseUpCallback(CBClick);

        if (!m_friendToBattle.IsHaveHero)
        {
            m_friendToBattle = null;
            trDis.gameObject.SetActive(true);
            m_bEnable = false;
        }else{
            trDis.gameObject.SetActive(false);
            m_bEnable = true;
            m_starShow.ShowStar(m_friendToBattle.m_charSlotHff.Star);
            textName.text = m_friendToBattle.m_strDisplayName;
            textLevel.Text = GameUtil.TEXT("LEVEL") + " " + m_friendToBattle.m_PlayerLV;
            textHeroLevel.Text = GameUtil.TEXT("LEVEL") + " " + m_friendToBattle.m_charSlotHff.m_nLevel;
            // A positive class shows with a plus sign, for example 2 becomes "+2". Zero or less
            // shows nothing.
            if (m_friendToBattle.m_charSlotHff.CLASS > 0)
            {
                textClass.Text = "+" + m_friendToBattle.m_charSlotHff.CLASS;
            }
            else
            {
                textClass.Text = string.Empty;
            }
            m_sprHero.sprite = m_friendToBattle.m_charSlotHff.CharData.GetCharIcon();
            m_sprElem.sprite = m_friendToBattle.m_charSlotHff.GetElementSprite();

            GameSkill[] arySkill = m_friendToBattle.m_charSlotHff.Skill;
            // Skill index 0 is not shown. Child Skill_i shows arySkill[i] with sprite variant i-1,
            // so a hero with 4 skills fills Skill_1 to Skill_3.
            for (int i = 1; i < arySkill.Length; i++)
            {
                SpriteRenderer sprSkill = transform.Find("hero_info/iconSkill/Skill_" + i).GetComponent<SpriteRenderer>();
                TypogenicText textLv = transform.Find("hero_info/iconSkill/Skill_" + i + "/TextSkillLv").GetComponent<TypogenicText>();
                sprSkill.sprite = arySkill[i].GetSprite(i - 1);
                // A skill below level 1 is drawn at 30% alpha with its level text hidden. A
                // learned skill is drawn in full colour with "LV." plus its level.
                if ((int)arySkill[i].m_nCurrentLV < 1)
                {
                    textLv.gameObject.SetActive(false);
                    sprSkill.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
                }
                else
                {
                    textLv.gameObject.SetActive(true);
                    textLv.Text = GameUtil.TEXT("LV.") + arySkill[i].m_nCurrentLV;
                    sprSkill.color = Color.white;
                }
            }
            GameObject goEquip;
            GameItemData mdEquip;
            // Equipment slot i maps to child itemSlot_(i+1).
            for (int i = 0; i < m_friendToBattle.m_charSlotHff.GetEquipSlots().Length; i++)
            {
                // Looks up the item by the slot value's string form. A null result shows the blank
                // sprite, no text and no stars.
                mdEquip = HeroDataBase.Item(m_friendToBattle.m_charSlotHff.GetEquipSlot(i).ToString());
                goEquip = transform.Find("hero_info/equipmentSlot/itemSlot_" + (i + 1)).gameObject;
                if (mdEquip != null)
                {
                    goEquip.GetComponent<SpriteRenderer>().sprite = mdEquip.GetItemSprite();
                    goEquip.transform.Find("star").GetComponent<StarShow>().gameObject.SetActive(true);
                    goEquip.transform.Find("star").GetComponent<StarShow>().ShowStar(mdEquip.Star());
                    int nEnhance = m_friendToBattle.GetEnhanceLVEquipment(i);
                    // Enhance level 0 leaves the text empty. For example, 3 shows "+3".
                    if (nEnhance > 0)
                    {
                        goEquip.GetComponentInChildren<TypogenicText>().Text = "+" + nEnhance;
                    }
                    else
                    {
                        goEquip.GetComponentInChildren<TypogenicText>().Text = string.Empty;
                    }
                }
                else
                {
                    goEquip.GetComponent<SpriteRenderer>().sprite = m_spBlank;
                    goEquip.GetComponentInChildren<TypogenicText>().Text = string.Empty;
                    goEquip.transform.Find("star").GetComponent<StarShow>().gameObject.SetActive(false);
                }
            }
        }
    }
}
