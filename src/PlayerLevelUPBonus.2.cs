/*
 * Sets up the level-up bonus dialog. When m_bProcess is set, Start compares five per-level slot
 * tables between the previous and the current player level, and fills a row of old value, change
 * sign and new value for each. The OK button plays the dialogOut animation, and only a press on
 * the OK button itself sets bOnOK. SetOnOK keeps the handler in m_cbHandle.
 */
using System;
using UnityEngine;

public partial class PlayerLevelUpBonus : GameDialog
{
    private void Start()
    {
        if (m_bProcess == false)
            return;

        m_BtOK = transform.Find("DLG/button/buttonOK").GetComponent<HudInput>();
        m_BtOK.SetMouseUpCallback(ButtonUp);

        m_textOldValue = new TypogenicText[5];
        m_textNewValue = new TypogenicText[5];
        m_objSign = new GameObject[5];

        // idx is the previous level's index, clamped to 0, and ridx is the current one. At LEVEL 5
        // they are 3 and 4, while at LEVEL 1 both are 0, so every row shows no change.
        int idx = GamePlay.data.Player.LEVEL -2;
        int ridx = GamePlay.data.Player.LEVEL - 1;
        if (idx < 0)
            idx = 0;

        for (int i = 0; i < m_textNewValue.Length; i++)
        {
            // Rows i = 0 to 4 map to child objects named 1 to 5 under each column, and to the
            // item, hero, friend, EN and AEN slot tables in that order.
            m_textOldValue[i] = transform.Find("DLG/dialog/attribute_value/"+(i+1)).GetComponent<TypogenicText>();
            m_textNewValue[i] = transform.Find("DLG/dialog/attribute_next_value/"+(i+1)).GetComponent<TypogenicText>();
            m_objSign[i] = transform.Find("DLG/dialog/attribute_sign/"+(i+1)).gameObject;

            int oldValue = 0;
            int newValue = 0;
            if (i == 0)
            {
                oldValue = PlayerLevel.CurrentSlotItemTable[idx];
                newValue = PlayerLevel.CurrentSlotItemTable[ridx];
            }
            else if (i == 1)
            {
                oldValue = PlayerLevel.CurrentSlotHeroTable[idx];
                newValue = PlayerLevel.CurrentSlotHeroTable[ridx];
            }
            else if (i == 2)
            {
                oldValue = PlayerLevel.CurrentSlotFriendTable[idx];
                newValue = PlayerLevel.CurrentSlotFriendTable[ridx];
            }
            else if (i == 3)
            {
                oldValue = PlayerLevel.CurrentSlotENTable[idx];
                newValue = PlayerLevel.CurrentSlotENTable[ridx];
            }
            else if (i == 4)
            {
                oldValue = PlayerLevel.CurrentSlotAENTable[idx];
                newValue = PlayerLevel.CurrentSlotAENTable[ridx];
            }

            m_textOldValue[i].Text = string.Empty + oldValue;
            // A changed row shows its sign and the new value with a green bottom-left colour. An
            // unchanged row hides the sign and leaves the new value blank.
            if (oldValue!=newValue)
            {
                m_objSign[i].SetActive(true);
                m_textNewValue[i].ColorBottomLeft = Color.green;
                m_textNewValue[i].Text = string.Empty + newValue;
            }
            else
            {
                m_objSign[i].SetActive(false);
                m_textNewValue[i].Text = string.Empty;
            }            
        }
    }

    private void Update()
    {
        if (m_bProcess == false)
            return;
    }

    void ButtonUp(GameObject go)
    {        
        // bOnOK is set only when the OK button is the source, but any button routed here still
        // starts the exit animation.
        if (go == m_BtOK.gameObject)
        {
            bOnOK = true;
        }

        GetComponent<Animator>().Play("dialogOut");
    }

    public void SetOnOK( Action cbHandle )
    {
        m_cbHandle = cbHandle;
    }
}
