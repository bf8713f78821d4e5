/*
 * Detail panel for one hero on the fusion screen, filled from a CharacterSlot with header, nine
 * stat values with equipment bonuses, four skill icons and five equipment slots. Show stores the
 * mode and activates the panel, then ChangeData caches every child component through
 * PrepareComponent before writing any text. Update reads the back and select buttons each frame,
 * reports 0 for back, or 1 for select in mode 0 and 2 in mode 1, and hides the panel. The mode
 * also picks the select button's label, select or remove.
 */
using UnityEngine;
using System;
using LitJson;

public partial class FusionCharDetail : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Finds and caches all child components once; the m_bPrepared guard makes repeat calls from
    /// ChangeData cheap, and Update does nothing until this has run.
    /// </summary>
    void PrepareComponent()
    {
        if (m_bPrepared)
        {
            return;
        }


        m_TextHeroName = transform.Find("characterHeader/TextHeroName").GetComponent<TypogenicText>();
        m_TextRank = transform.Find("characterHeader/TextRank").GetComponent<TypogenicText>();
        m_TextMax = transform.Find("characterHeader/TextMax").GetComponent<TypogenicText>();
        m_TextLimit = transform.Find("characterHeader/TextLimit").GetComponent<TypogenicText>();
        m_TextLevel = transform.Find("characterHeader/TextLevel").GetComponent<TypogenicText>();
        m_TextType = transform.Find("characterHeader/iconType/Text").GetComponent<TypogenicText>();
        m_IconHero = transform.Find("characterHeader/iconHero").GetComponent<SpriteRenderer>();
        m_IconType = transform.Find("characterHeader/iconType").GetComponent<SpriteRenderer>();

        m_BackInput = transform.Find("bt_back").GetComponent<HudInput>();
        m_SelectInput = transform.Find("bt_select").GetComponent<HudInput>();

        // Both arrays follow the same stat order (HP, attack, defence, magic, spirit, accuracy,
        // evade, speed, critical), so a value and its bonus share index i.
        m_TextValue = new TypogenicText[9];
        m_TextAddValue = new TypogenicText[9];
        m_TextValue[0] = transform.Find("infoGroup/infoStat/ValueGroup/TextHP").GetComponent<TypogenicText>();
        m_TextValue[1] = transform.Find("infoGroup/infoStat/ValueGroup/TextAtk").GetComponent<TypogenicText>();
        m_TextValue[2] = transform.Find("infoGroup/infoStat/ValueGroup/TextDef").GetComponent<TypogenicText>();
        m_TextValue[3] = transform.Find("infoGroup/infoStat/ValueGroup/TextMag").GetComponent<TypogenicText>();
        m_TextValue[4] = transform.Find("infoGroup/infoStat/ValueGroup/TextSpirit").GetComponent<TypogenicText>();
        m_TextValue[5] = transform.Find("infoGroup/infoStat/ValueGroup/TextAccuracy").GetComponent<TypogenicText>();
        m_TextValue[6] = transform.Find("infoGroup/infoStat/ValueGroup/TextEvade").GetComponent<TypogenicText>();
        m_TextValue[7] = transform.Find("infoGroup/infoStat/ValueGroup/TextSpd").GetComponent<TypogenicText>();
        m_TextValue[8] = transform.Find("infoGroup/infoStat/ValueGroup/TextCri").GetComponent<TypogenicText>();


        m_TextAddValue[0] = transform.Find("infoGroup/infoStat/AdditionGroup/TextHP").GetComponent<TypogenicText>();
        m_TextAddValue[1] = transform.Find("infoGroup/infoStat/AdditionGroup/TextAtk").GetComponent<TypogenicText>();
        m_TextAddValue[2] = transform.Find("infoGroup/infoStat/AdditionGroup/TextDef").GetComponent<TypogenicText>();
        m_TextAddValue[3] = transform.Find("infoGroup/infoStat/AdditionGroup/TextMag").GetComponent<TypogenicText>();
        m_TextAddValue[4] = transform.Find("infoGroup/infoStat/AdditionGroup/TextSpirit").GetComponent<TypogenicText>();
        m_TextAddValue[5] = transform.Find("infoGroup/infoStat/AdditionGroup/TextAccuracy").GetComponent<TypogenicText>();
        m_TextAddValue[6] = transform.Find("infoGroup/infoStat/AdditionGroup/TextEvade").GetComponent<TypogenicText>();
        m_TextAddValue[7] = transform.Find("infoGroup/infoStat/AdditionGroup/TextSpd").GetComponent<TypogenicText>();
        m_TextAddValue[8] = transform.Find("infoGroup/infoStat/AdditionGroup/TextCri").GetComponent<TypogenicText>();

        m_ExpBar = transform.Find("characterHeader/expBG").GetComponent<Guage>();

        // Name and stat texts start blank until ChangeData fills them.
        m_TextHeroName.Text = string.Empty;
        for (int i = 0; i < m_TextValue.Length; i++)
        {
            m_TextValue[i].Text = string.Empty;
            m_TextAddValue[i].Text = string.Empty;
        }

        m_bPrepared = true;
    }
    void Update()
    {
        if (m_bPrepared == false)
            return;

        // Back reports 0 whatever the mode, and the callback runs before the panel is deactivated.
        if (m_BackInput.Up == true)
        {
            if (cbCallBack != null)
                cbCallBack(0);
            gameObject.SetActive(false);
        }
        if (m_SelectInput.Up == true)
        {
            if (cbCallBack != null)
            {
                // Select reports 1 in mode 0 and 2 in mode 1; any other mode hides the panel
                // without calling back.
                if(m_nMode == 0)
                    cbCallBack(1);
                else if (m_nMode == 1)
                    cbCallBack(2);
            }
            gameObject.SetActive(false);
        }

        m_BackInput.ClearBtn();
        m_SelectInput.ClearBtn();
    }

    public void SetCallBack(Action<int> action)
    {
        cbCallBack = action;
    }
    public void ChangeData(CharacterSlot cSlot)
    {
        // Preparing first lets ChangeData be called before Show; a null slot returns right after
        // caching and leaves the previous values on screen.
        PrepareComponent();
        if (cSlot == null)
            return;

        m_CharSlot = cSlot;
        // The slot's data is refreshed before any of its stats are read.
        m_CharSlot.UpdateData(false);
        m_TextValue[0].Text = string.Empty + m_CharSlot.ChStat.HPMAX;
        m_TextValue[1].Text = string.Empty + m_CharSlot.ChStat.ATK;
        m_TextValue[2].Text = string.Empty + m_CharSlot.ChStat.DEF;
        m_TextValue[3].Text = string.Empty + m_CharSlot.ChStat.MAG;
        m_TextValue[4].Text = string.Empty + m_CharSlot.ChStat.SPIRIT;
        m_TextValue[5].Text = string.Empty + m_CharSlot.ChStat.ACC;
        m_TextValue[6].Text = string.Empty + m_CharSlot.ChStat.EVD;
        m_TextValue[7].Text = string.Empty + m_CharSlot.ChStat.SPEED;
        m_TextValue[8].Text = string.Empty + m_CharSlot.ChStat.CRIRATE;

        m_TextHeroName.Text = m_CharSlot.UnitName.ToUpper();
        m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_CharSlot.m_nLevel;
        m_TextRank.Text = m_CharSlot.RankName;
        m_IconHero.sprite = m_CharSlot.GetCharSprite();
        m_IconHero.transform.Find("star").GetComponent<StarShow>().UpdateChar(m_CharSlot);
        // At max level the bar is drawn full by giving value and maximum the same total
        // experience, and the level reads max/max.
        if (m_CharSlot.IsMaxLevel(false))
        {
            m_ExpBar.m_fValue = (int)m_CharSlot.m_nExp;
            m_ExpBar.m_fMaxValue = (int)m_CharSlot.m_nExp;
            m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_CharSlot.m_nLevelMax
                + "/" + m_CharSlot.m_nLevelMax;
            m_TextMax.gameObject.SetActive(true);
        }
        else
        {
            // Below max level the bar shows progress inside the current level: with StartLVExp
            // 100, NextExp 250 and 160 experience it is 60 of 150, and the level reads level/max.
            m_ExpBar.m_fValue = (int)cSlot.m_nExp - cSlot.StartLVExp();
            m_ExpBar.m_fMaxValue = cSlot.NextExp() - cSlot.StartLVExp();
            m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " " + m_CharSlot.m_nLevel
                + "/" + m_CharSlot.m_nLevelMax;
            m_TextMax.gameObject.SetActive(false);
        }
        // A positive CLASS shows as a badge, e.g. 2 gives "+2"; zero or less hides it.
        if (m_CharSlot.CLASS > 0)
        {
            m_TextLimit.Text = "+" + m_CharSlot.CLASS;
            m_TextLimit.gameObject.SetActive(true);
        }
        else
        {
            m_TextLimit.Text = string.Empty;
            m_TextLimit.gameObject.SetActive(false);
        }
        m_ExpBar.ShowImidiate();

        m_IconType.sprite = m_CharSlot.GetElementSprite();

        // Nine bonus texts line up with the stat texts; a zero bonus leaves its text blank rather
        // than showing "+ 0".
        for (int i = 0; i < 9; i++)
        {
            int nVal = m_CharSlot.GetEquipedValFromInvId(i);
            if (nVal != 0)
            {
                m_TextAddValue[i].Text = "+ " + nVal;
            }
            else
            {
                m_TextAddValue[i].Text = string.Empty;
            }
        }

        // Mode 0 labels the button select; every other mode labels it remove.
        if (m_nMode == 0)
            m_SelectInput.transform.Find("Text").GetComponent<TypogenicText>().Text = GameUtil.TEXT("heroes_detail_fusion_select").ToUpper();
        else
            m_SelectInput.transform.Find("Text").GetComponent<TypogenicText>().Text = GameUtil.TEXT("heroes_detail_fusion_remove").ToUpper();
        // Skill icons are numbered 1 to 4 both in the scene and in the slot's Skill array; a skill
        // at level 0 is drawn grey and translucent with no level text.
        for (int i = 0; i < 4; i++)
        {
            SpriteRenderer sprItem = transform.Find("infoGroup/IconSkill/Skill_" + (i + 1)).GetComponent<SpriteRenderer>();
            TypogenicText textSkillLv = sprItem.transform.GetComponentInChildren<TypogenicText>();
            if (cSlot.SkillLV(i + 1) > 0)
            {
                sprItem.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                textSkillLv.Text = GameUtil.TEXT("LV.") + m_CharSlot.SkillLV(i + 1);
            }
            else
            {
                sprItem.color = new Color(0.7f, 0.7f, 0.7f, 0.3f);
                textSkillLv.Text = string.Empty;
            }
            // The sprite is set for learned and unlearned skills alike.
            sprItem.sprite = cSlot.Skill[i + 1].GetSprite(i);
        }
        // The sprite for an empty equipment slot is taken from the panel's itemSlot_empty object.
        Sprite sprEmpty = transform.Find("infoGroup/equip_slot/itemSlot_empty").GetComponent<SpriteRenderer>().sprite;
        for (int i = 0; i < 5; i++)
        {
            SpriteRenderer sprSlot = transform.Find("infoGroup/equip_slot/itemSlot_" + (i + 1)).GetComponent<SpriteRenderer>();
            string strEquip = cSlot.GetEquipSlot(i);
            // An equipment id of "0" marks an empty slot; any other id is looked up in the
            // player's inventory for its item sprite.
            if (!strEquip.Equals("0"))
            {
                ItemSlot itm = GamePlay.data.Player.GetItemSlotFromInvId(strEquip);
                sprSlot.sprite = itm.GetItemSprite();
            }
            else
            {
                sprSlot.sprite = sprEmpty;
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show(CharacterSlot cSlot, int nMode = 0)
    {
        // The mode is stored before ChangeData so the select label and the code Update reports
        // both follow the requested mode.
        m_nMode = nMode;
        gameObject.SetActive(true);
        ChangeData(cSlot);
    }

}
