/*
 * Level-up bonus dialog that shows five player attributes before and after the latest level. In
 * Start it reads the PlayerLevel tables for the previous and current level rows, fills a pair of
 * labels for each attribute, and shows the sign and a green new value only for attributes that
 * changed. The OK button plays the closing animation, and SetOnOK stores the handler in the
 * inherited m_cbHandle.
 */
using UnityEngine;
using System;

public class PlayerLevelUpBonus : GameDialog
{
    private HudInput m_BtOK;

    private TypogenicText[] m_textOldValue;
    private TypogenicText[] m_textNewValue;
    private GameObject[] m_objSign;

    bool bOnOK = false;

    void Start()
    {
        if (!m_bProcess)
            return;

        m_BtOK = transform.Find("DLG/button/buttonOK").GetComponent<HudInput>();
        m_BtOK.SetMouseUpCallback(ButtonUp);

        m_textOldValue = new TypogenicText[5];
        m_textNewValue = new TypogenicText[5];
        m_objSign = new GameObject[5];

        // The tables are zero-based with one row per level, so a player now at level 5 compares
        // rows 3 and 4. At level 1 the old row clamps to 0, the same as the new row, so every
        // attribute shows as unchanged.
        int nOldLevel = GamePlay.data.Player.LEVEL - 2;
        int nNewLevel = GamePlay.data.Player.LEVEL - 1;
        if (nOldLevel < 0)
            nOldLevel = 0;

        // Index i also names the child objects "1" to "5", and the switch maps it to the item,
        // hero, friend, energy and arena energy tables in that order.
        for (int i = 0; i < m_textNewValue.Length; ++i)
        {
            m_textOldValue[i] = transform.Find("DLG/dialog/attribute_value/" + (i + 1)).GetComponent<TypogenicText>();
            m_textNewValue[i] = transform.Find("DLG/dialog/attribute_next_value/" + (i + 1)).GetComponent<TypogenicText>();
            m_objSign[i] = transform.Find("DLG/dialog/attribute_sign/" + (i + 1)).gameObject;

            int nOldSlot = 0;
            int nNewSlot = 0;

            switch (i)
            {
                case 0:
                    {
                        nOldSlot = PlayerLevel.CurrentSlotItemTable[nOldLevel];
                        nNewSlot = PlayerLevel.CurrentSlotItemTable[nNewLevel];
                    }
                    break;
                case 1:
                    {
                        nOldSlot = PlayerLevel.CurrentSlotHeroTable[nOldLevel];
                        nNewSlot = PlayerLevel.CurrentSlotHeroTable[nNewLevel];
                    }
                    break;
                case 2:
                    {
                        nOldSlot = PlayerLevel.CurrentSlotFriendTable[nOldLevel];
                        nNewSlot = PlayerLevel.CurrentSlotFriendTable[nNewLevel];
                    }
                    break;
                case 3:
                    {
                        nOldSlot = PlayerLevel.CurrentSlotENTable[nOldLevel];
                        nNewSlot = PlayerLevel.CurrentSlotENTable[nNewLevel];
                    }
                    break;
                case 4:
                    {
                        nOldSlot = PlayerLevel.CurrentSlotAENTable[nOldLevel];
                        nNewSlot = PlayerLevel.CurrentSlotAENTable[nNewLevel];
                    }
                    break;
            }

            this.m_textOldValue[i].Text = "" + nOldSlot;

            if (nOldSlot != nNewSlot)
            {
                m_objSign[i].SetActive(true);
                m_textNewValue[i].ColorBottomLeft = Color.green;
                m_textNewValue[i].Text = "" + nNewSlot;
            }
            else
            {
                m_objSign[i].SetActive(false);
                m_textNewValue[i].Text = string.Empty;
            }
        }
    }

    void Update()
    {
        if (!m_bProcess)
            return;
    }

    /// <summary>
    /// Only the OK button sets bOnOK, but a release on any registered object starts the "dialogOut"
    /// animation.
    /// </summary>
    private void ButtonUp(GameObject go)
    {
        if (go == m_BtOK.gameObject)
        {
            bOnOK = true;
        }

        GetComponent<Animator>().Play("dialogOut");
    }

    public void SetOnOK(System.Action cbHandle)
    {
        this.m_cbHandle = cbHandle;
    }
}
