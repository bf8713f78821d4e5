/*
 * Raid result screen. Start fills up to six drop slots, the chapter title, the player's level, EXP
 * gauge and gold from m_jsRaid, using fixed defaults when it is null, then passes hero EXP to the
 * team icons. Update runs a flow held in m_nState. In state 0, each time the gauge fills while
 * level-ups remain, the level advances and the gauge is refilled, and a click plays the item-in
 * animation. WaitForDialogItemInDone moves the flow to state 1, where a click schedules EndDialog
 * after 0.2 s and sets state 2. EndDialog unloads SceneRaidResult and calls
 * s_acBackFromRaidResult.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System;

public partial class DialogRaidResult : MonoBehaviour
{
    private int m_nState; // 0:IN Animation .. 1:WAIT .. 2:OUT Animation
	void Start ()
    {
        if (!ABLoader.IsReady()) return;

        m_anim = GetComponent<Animator>();

        m_nState = 0;
        m_nCurrentExp = 1292000;
       
        JsonData jsItemDrop = null;
        int nExpHero = 1292000;
        int nExpPlayer = 300;
        string strGold = "700";
        int nItemCount = 0;
        // m_nCurrentExp becomes the player's total EXP after the raid; the pre-raid value is found
        // below by subtracting the gained amount.
        if (m_jsRaid != null)
        {
            jsItemDrop = m_jsRaid["item_drop"];
            nExpHero = int.Parse(m_jsRaid["exp_hero"].ToString());
            nExpPlayer = int.Parse(m_jsRaid["exp"].ToString());
            strGold = m_jsRaid["gold"].ToString();

            nItemCount = jsItemDrop.Count;

            m_nCurrentExp = GamePlay.data.Player.EXP;
        }

        string strExpText = "+" + nExpPlayer + " " + GameUtil.TEXT("EXP").ToUpper();

        //아이템;;
        Transform tr = transform.Find("itemdlg/items");

        // There are exactly six slots, item_icon_0 to item_icon_5, so drops after the sixth are
        // not shown and unused slots are hidden.
        for (int i = 0; i < 6; i++)
        {
            tr = transform.Find("itemdlg/items/item_icon_" + i);

            if (i < nItemCount)
            {
                //아이템이 있는 슬롯만큼만 배치
                JsonData js = jsItemDrop[i];

                string strItemId = js["item_id"].ToString();
                string strAmount = js["amount"].ToString();

                tr.gameObject.SetActive(true);
                SpriteRenderer srIcon = tr.Find("Icon").GetComponent<SpriteRenderer>();
                StarShow stShow = tr.Find("star").GetComponent<StarShow>();
                TypogenicText tgText = tr.Find("text_num").GetComponent<TypogenicText>();
                TypogenicText tgName = tr.Find("text_name").GetComponent<TypogenicText>();

                GameItemData itmGame = HeroDataBase.Item(strItemId);

                stShow.ShowStar(itmGame.Star());
                srIcon.sprite = itmGame.GetItemSprite();
                tgText.Text = "X " + strAmount;
                tgName.Text = itmGame.Title.ToUpper();
                tgName.gameObject.SetActive(true);
            }
            else
            {
                //아이템이 없으면 슬롯을 야간다.
                tr.gameObject.SetActive(false);
            }
        }

        //챕터명
        TypogenicText tgTitle = transform.Find("text_chapter").GetComponent<TypogenicText>();
        tgTitle.Text = GamePlay.GetCurrentStage().Title;

        //캐릭터 정보
        this.PlayerLVText = transform.Find("platyerIcon/expIcon/lvtext").GetComponent<TypogenicText>();
        this.PlayerExpGauge = transform.Find("platyerIcon/expIcon/expBG").GetComponent<Guage>();
        // Example: a total of 1500 after gaining 300 gives 1200 before the raid. If that level
        // spans 1000 to 1400, the gauge is first set to 200 of 400, then to 500 of 400.
        int nCurrentExpPlayer = m_nCurrentExp - nExpPlayer;
        m_nOldPlayerLevel = GamePlay.data.Player.GetLevelFromExp(nCurrentExpPlayer);
        int nNewLevelPlayer = GamePlay.data.Player.GetLevelFromExp(m_nCurrentExp);

        // Example: a move from level index 4 to 6 queues 2 level-ups, and Update uses them up one
        // gauge fill at a time.
        m_nPlayerLevelUpCount = nNewLevelPlayer - m_nOldPlayerLevel;

        int nCurrentExpInLevelPlayer = nCurrentExpPlayer - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
        int nExpTableLengthInLevelPlayer = GamePlay.data.Player.FinishExpInLv(m_nOldPlayerLevel) - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
        PlayerExpGauge.SetValue(nCurrentExpInLevelPlayer, nExpTableLengthInLevelPlayer, 1);
        nCurrentExpInLevelPlayer = m_nCurrentExp - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
        PlayerExpGauge.SetValue(nCurrentExpInLevelPlayer, nExpTableLengthInLevelPlayer, 0);

        // Levels are indexes into ExpTable, and the label shows index + 1. At or past the last
        // index, the label shows ExpTable.Length and the gauge is pinned full.
        if (m_nOldPlayerLevel >= GamePlay.data.Player.ExpTable.Length - 1)
        {
            //최대레벨
            transform.Find("platyerIcon/exptext").GetComponent<TypogenicText>().Text = GameUtil.TEXT("level_max").ToUpper();

            this.PlayerLVText.Text = GameUtil.TEXT("LV.") + GamePlay.data.Player.ExpTable.Length;
            PlayerExpGauge.SetValue(1f, 1f, 1);
        }
        else
        {
            this.PlayerLVText.Text = GameUtil.TEXT("LV.") + (m_nOldPlayerLevel + 1);
            transform.Find("platyerIcon/exptext").GetComponent<TypogenicText>().Text = strExpText;
        }

        transform.Find("platyerIcon/goldIcon/goldtext").GetComponent<TypogenicText>().Text = strGold;
 
        PrepareHero(nExpHero);

        // The listener is notified only after every field of the screen has been filled.
        if (s_acAfterRaidResultLoadDone != null)
        {
            s_acAfterRaidResultLoadDone();
        }

        m_nState = 0;

        SceneManage.PlaySound("firework");
    }

    /// <summary>
    /// The four team positions map to heroBarBg/charIcon_1 to charIcon_4. A child without a
    /// HeroLevelSummaryShow is skipped, an empty position hides its icon, and every filled position
    /// gets the same EXP amount.
    /// </summary>
    private void PrepareHero(int nExpReceive)
    {
        TeamSlot tGameTeam = GamePlay.GetCurrentTeam();

        {
            CharacterSlot charSlot = null;
            for (int i = 0; i < 4; i++)
            {
                int num = i + 1;
                charSlot = tGameTeam.Character(i);
                HeroLevelSummaryShow pro;
                pro = transform.Find("heroBarBg/charIcon_" + num).GetComponent<HeroLevelSummaryShow>();
                if (pro == null) continue;

                if (charSlot != null)
                    pro.SetCharSlot(charSlot, nExpReceive);
                else
                    pro.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Moves to the waiting state at the end of the current frame, so the click that led here is
    /// not also read as the closing click.
    /// </summary>
    IEnumerator WaitForDialogItemInDone()
    {
        yield return new WaitForEndOfFrame();
        m_nState = 1;
    }

    // Update is called once per frame
    void Update ()
    {
        if (!ABLoader.IsReady()) return;

        if(m_nState == 0)
        {
            // Each full gauge uses up one pending level-up. The level advances and the gauge is
            // retargeted within the new level's range, or pinned full once the maximum level is
            // reached.
            if (this.PlayerExpGauge.IsFullFill() && m_nPlayerLevelUpCount > 0)
            {
                m_nPlayerLevelUpCount--;
                m_nOldPlayerLevel++;

                if (m_nOldPlayerLevel >= GamePlay.data.Player.ExpTable.Length - 1)
                {
                    this.PlayerLVText.Text = GameUtil.TEXT("LV.") + GamePlay.data.Player.ExpTable.Length;
                    PlayerExpGauge.SetValue(1f, 1f, 1);
                }
                else
                {
                    int nCurrentExpInLevel = m_nCurrentExp - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
                    int nExpTableLengthInLevel = GamePlay.data.Player.FinishExpInLv(m_nOldPlayerLevel) - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
                    PlayerExpGauge.SetValue(nCurrentExpInLevel, nExpTableLengthInLevel, 2);

                    this.PlayerLVText.Text = GameUtil.TEXT("LV.") + (m_nOldPlayerLevel + 1);
                }
            }

            // In state 0 a click only plays the item-in animation; the state itself is not changed
            // here.
            if(Input.GetMouseButtonUp(0))
            {
                m_anim.Play("raid_dialog_item_in");
            }
        }
        else if(m_nState == 1)
        {
            if(Input.GetMouseButtonUp(0))
            {
                this.Invoke("EndDialog", 0.2f);
                // Setting state 2 at once makes further clicks do nothing while EndDialog waits
                // its 0.2 s.
                m_nState = 2;

                
            }
        }
    }

    //anim
    public void dlgReady()
    {

    }

    public void EndDialog()
    {
        // The result scene is unloaded before the listener is told, so the listener runs without
        // this screen.
        Application.UnloadLevel("SceneRaidResult");

        if (s_acBackFromRaidResult != null)
        {
            s_acBackFromRaidResult();
        }
    }

    private void OnButtonClick(GameObject go)
    {
        this.Invoke("EndDialog", 0.2f);

    }

    /// <summary>
    /// The element sprites under Battle_UI/hp/hero/overHeadGage are loaded once and cached in
    /// spritesElm. The match is by name "lv" plus the element, so element 2 finds "lv2"; if no
    /// sprite matches, the result is null.
    /// </summary>
    public Sprite GetElmSprite(CharacterSlot cslot)
    {
        if (spritesElm == null)
        {
            spritesElm = Resources.LoadAll<Sprite>("Battle_UI/hp/hero/overHeadGage");
        }
        foreach (Sprite s in spritesElm)
        {
            if (s.name == "lv" + cslot.Element)
            {
                return s;
            }
        }
        return null;
    }
}
