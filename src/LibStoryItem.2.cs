/*
 * Fills one story entry's act text, section text and picture from its index. The entry stays
 * hidden and disabled until game switch 0 passes that entry's threshold.
 */
using System;
using UnityEngine;

public class LibStoryItem : GameListItem
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetDataShow(int nId)
    {
        // The text keys are built from the index and upper-cased; for example, index 1 gives
        // lib_story_act_name_1 and lib_story_sec_name_1.
        string strTextActName = GameUtil.TEXT("lib_story_act_name_" + nId).ToUpper();
        string strTextSectionName = GameUtil.TEXT("lib_story_sec_name_" + nId).ToUpper();

        TypogenicText testActText = transform.Find("bar/text_act").GetComponent<TypogenicText>();
        TypogenicText testSecText = transform.Find("bar/text_act_name").GetComponent<TypogenicText>();

        testActText.Text = strTextActName;
        testSecText.Text = strTextSectionName;

        // show pic config
        transform.Find("bar/pic_0").gameObject.SetActive(false);
        transform.Find("bar/pic_1").gameObject.SetActive(false);
        transform.Find("bar/pic_2").gameObject.SetActive(false);
        // All three pictures are hidden before pic_nId is shown, so nId must be 0 to 2. Any other
        // value finds no child, and the gameObject access throws.
        transform.Find("bar/pic_" + nId).gameObject.SetActive(true);

        // Entry 0 is always unlocked. Entries 1 and 2 need game switch 0 to be above 39 and above
        // 51 respectively.
        bool bIsUnlock = true;

        if (nId == 1)
        {
            bIsUnlock = (GamePlay.data.Player.GetGameSwitch(0) > 39);
        }
        else if (nId == 2)
        {
            bIsUnlock = (GamePlay.data.Player.GetGameSwitch(0) > 51);
        }

        if ( bIsUnlock )
        {
            this.gameObject.SetActive(true);
            this.GetComponent<HudInput>().m_bEnable = true;
            GameUtil.UpdateBtnSelected(this.gameObject, GameUtil.colorEnable, true);
        }
        else
        {
            this.gameObject.SetActive(false);
            this.GetComponent<HudInput>().m_bEnable = false;
            GameUtil.UpdateBtnSelected(this.gameObject, GameUtil.colorDisable, true);
        }
    }
}
