/*
 * Raid result screen: it shows up to six dropped items, the stage title, the player's EXP gain on
 * a gauge that steps through each level gained, the gold gained and an EXP bar for each hero. Its
 * input comes from static fields set before the scene opens; when m_jsRaid is null, placeholder
 * numbers are shown instead. Setup waits until ABLoader is ready, and then Update advances one
 * level each time the gauge fills. Clicks step through m_nState: in state 0 a click plays the item
 * animation, and in state 1 a click schedules EndDialog, which unloads the scene and calls
 * s_acBackFromRaidResult.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;

public class DialogRaidResult : MonoBehaviour
{

    /// <summary>
    /// Invoked at the end of Start, once every field of the dialog is filled.
    /// </summary>
    internal static Action s_acAfterRaidResultLoadDone;
    /// <summary>
    /// Invoked by EndDialog right after the scene is unloaded.
    /// </summary>
    internal static Action s_acBackFromRaidResult;
    /// <summary>
    /// Server result read by Start, with the keys "item_drop" (an array of objects with "item_id"
    /// and "amount"), "exp_hero", "exp" and "gold".
    /// </summary>
    internal static JsonData m_jsRaid;
    private Guage PlayerExpGauge;
    private TypogenicText PlayerLVText;
    private int m_nCurrentExp;
    private int m_nOldPlayerLevel;
    /// <summary>
    /// Number of level-ups still to animate; Update lowers it by one each time the gauge fills.
    /// </summary>
    private int m_nPlayerLevelUpCount;
    private Animator m_anim;
    /// <summary>
    /// 0 while the EXP is shown, 1 once the item animation is done, and 2 once closing has been
    /// scheduled.
    /// </summary>
    private int m_nState;
    private float m_fTime;
    /// <summary>
    /// Stops Update from running Start more than once.
    /// </summary>
    private bool m_bStarted;

    void Start()
    {
        // Does nothing until asset bundles are ready; Update makes the same check and runs Start
        // once they are.
        if (ABLoader.IsReady() == false)
        {
            return;
        }
        m_bStarted = true;
        m_anim = GetComponent<Animator>();
        m_nState = 0;
        // These starting values remain only when m_jsRaid is null.
        m_nCurrentExp = 1292000;

        JsonData js_drop = null;
        int expHero = 1292000;
        int expPlayer = 300;
        string strExpHero = string.Empty + expHero;
        string goldPlayer = "700";
        int itemnum = 0;
        if (m_jsRaid != null)
        {
            js_drop = m_jsRaid["item_drop"];
            expHero = int.Parse(m_jsRaid["exp_hero"].ToString());
            expPlayer = int.Parse(m_jsRaid["exp"].ToString());
            goldPlayer = m_jsRaid["gold"].ToString();
            itemnum = js_drop.Count;
            // With real data, the player's EXP already includes this raid's gain, which is why the
            // pre-raid EXP is computed below as current minus expPlayer.
            m_nCurrentExp = GamePlay.data.Player.EXP;
        }

        // The text shown is the player's gain, for example "+300 EXP", even though the variable
        // first held hero EXP.
        strExpHero = "+" + expPlayer + " " + GameUtil.TEXT("EXP").ToUpper();

        Transform ttIcon = transform.Find("itemdlg/items");
        // There are six fixed slots, item_icon_0 to item_icon_5. Drops beyond six are not shown,
        // and unused slots are hidden.
        for (int i = 0; i < 6; i++)
        {
            ttIcon = transform.Find("itemdlg/items/item_icon_" + i);
            if (i < itemnum)
            {
                JsonData js = js_drop[i];
                string itemID = js["item_id"].ToString();
                string itemAmount = js["amount"].ToString();
                ttIcon.gameObject.SetActive(true);
                SpriteRenderer itemIcon_sprite = ttIcon.Find("Icon").GetComponent<SpriteRenderer>();
                StarShow itemStar = ttIcon.Find("star").GetComponent<StarShow>();
                TypogenicText itemNum_text = ttIcon.Find("text_num").GetComponent<TypogenicText>();
                TypogenicText itemText = ttIcon.Find("text_name").GetComponent<TypogenicText>();

                GameItemData ugi2 = HeroDataBase.Item(itemID);
                itemStar.ShowStar(ugi2.Star());
                itemIcon_sprite.sprite = ugi2.GetItemSprite();
                itemNum_text.Text = "X " + itemAmount;
                itemText.Text = ugi2.Title.ToUpper();
                itemText.gameObject.SetActive(true);
            }
            else
            {
                ttIcon.gameObject.SetActive(false);
            }
        }

        TypogenicText text_chapter = transform.Find("text_chapter").GetComponent<TypogenicText>();

        text_chapter.Text = GamePlay.GetCurrentStage().Title;
        PlayerLVText = transform.Find("platyerIcon/expIcon/lvtext").GetComponent<TypogenicText>();
        PlayerExpGauge = transform.Find("platyerIcon/expIcon/expBG").GetComponent<Guage>();
        // Example with zero-based levels: current EXP 1050 and a gain of 100 give a pre-raid EXP
        // of 950. If the old level runs from 900 to 1000, the gauge starts at an offset of 50 with
        // a span of 100. Its target offset of 150 goes past full, and Update carries the rest into
        // the next level.
        int previousPlayerExp = m_nCurrentExp - expPlayer;
        m_nOldPlayerLevel = GamePlay.data.Player.GetLevelFromExp(previousPlayerExp);
        int currPlayerLevel = GamePlay.data.Player.GetLevelFromExp(m_nCurrentExp);
        m_nPlayerLevelUpCount = currPlayerLevel - m_nOldPlayerLevel;
        int previousExpOffset = previousPlayerExp - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
        int levelExpDelta = GamePlay.data.Player.FinishExpInLv(m_nOldPlayerLevel) - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
        // Both offsets are measured from the start of the old level and share that level's span.
        PlayerExpGauge.SetValue(previousExpOffset, levelExpDelta, 1);
        int currentExpOffset = m_nCurrentExp - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
        PlayerExpGauge.SetValue(currentExpOffset, levelExpDelta, 0);
        // At or beyond the last index of ExpTable, the text shows the max label, the level shows
        // as ExpTable.Length and the gauge is set full.
        if (m_nOldPlayerLevel >= GamePlay.data.Player.ExpTable.Length - 1)
        {
            transform.Find("platyerIcon/exptext").GetComponent<TypogenicText>().Text = GameUtil.TEXT("level_max").ToUpper();
            PlayerLVText.Text = GameUtil.TEXT("LV.") + GamePlay.data.Player.ExpTable.Length;
            PlayerExpGauge.SetValue(1, 1, 1);
        }
        else
        {
            PlayerLVText.Text = GameUtil.TEXT("LV.") + (m_nOldPlayerLevel + 1);
            transform.Find("platyerIcon/exptext").GetComponent<TypogenicText>().Text = strExpHero;
        }
        transform.Find("platyerIcon/goldIcon/goldtext").GetComponent<TypogenicText>().Text = goldPlayer;

        PrepareHero(expHero);

        if (s_acAfterRaidResultLoadDone != null)
            s_acAfterRaidResultLoadDone();
        m_nState = 0;

        SceneManage.PlaySound("firework", false);
    }

    private void PrepareHero(int nExpReceive)
    {
        TeamSlot tslot = GamePlay.GetCurrentTeam();
        {
            // Team index i maps to the child "charIcon_" + (i + 1). Empty team slots hide their
            // icon, and children without HeroLevelSummaryShow are skipped.
            for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; i++)
            {
                int nIndex = i + 1;
                CharacterSlot cslot = tslot.Character(i);
                HeroLevelSummaryShow show = transform.Find("heroBarBg/charIcon_" + nIndex).GetComponent<HeroLevelSummaryShow>();
                if (show == null) continue;
                if (cslot != null)
                {
                    show.SetCharSlot(cslot, nExpReceive);
                }
                else
                {
                    show.gameObject.SetActive(false);
                }
            }
        }
    }

    void Update()
    {
        if (ABLoader.IsReady() == false)
            return;
        // If Start returned early because assets weren't ready, it runs here once they are, and
        // that frame does no other work.
        if (!m_bStarted)
        {
            Start();
            return;
        }
        if (m_nState == 0)
        {
            // Each time the gauge fills while level-ups remain, the level goes up by one and the
            // gauge is aimed at the same current EXP measured from the new level's start. Two
            // level-ups therefore take two fills.
            if (PlayerExpGauge.IsFullFill() == true)
            {
                if (m_nPlayerLevelUpCount > 0)
                {
                    m_nPlayerLevelUpCount--;
                    m_nOldPlayerLevel++;
                    if (m_nOldPlayerLevel >= GamePlay.data.Player.ExpTable.Length - 1)
                    {
                        PlayerLVText.Text = GameUtil.TEXT("LV.") + GamePlay.data.Player.ExpTable.Length;
                        PlayerExpGauge.SetValue(1, 1, 1);
                    }
                    else
                    {
                        int currentExpOffset = m_nCurrentExp - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
                        int levelExpDelta = GamePlay.data.Player.FinishExpInLv(m_nOldPlayerLevel) - GamePlay.data.Player.StartExpInLv(m_nOldPlayerLevel);
                        PlayerExpGauge.SetValue(currentExpOffset, levelExpDelta, 2);
                        PlayerLVText.Text = GameUtil.TEXT("LV.") + (m_nOldPlayerLevel + 1);
                    }
                }
            }
            // In state 0 a click only plays the item animation; the change to state 1 happens in
            // WaitForDialogItemInDone.
            if (Input.GetMouseButtonUp(0))
            {
                m_anim.Play("raid_dialog_item_in");
            }
        }
        else if (m_nState == 1)
        {
            if (Input.GetMouseButtonUp(0))
            {
                // Moving to state 2 makes later clicks do nothing, so EndDialog is scheduled only
                // once.
                Invoke("EndDialog", 0.2f);
                m_nState = 2;

            }
        }
    }


    public void dlgReady()
    {
    }

    public void EndDialog()
    {
        Application.UnloadLevel("SceneRaidResult");
        if (s_acBackFromRaidResult != null)
        {
            s_acBackFromRaidResult();
        }
    }

    private void OnButtonClick(GameObject go)
    {
        // Closes with the same 0.2-second delay that a state-1 click uses.
        Invoke("EndDialog", 0.2f);
    }

    /// <summary>
    /// Loads the "overHeadGage" sprites on the first call and keeps them in spritesElm. It returns
    /// the sprite named "lv" plus the slot's element, or null if there is no such sprite.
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

    private Sprite[] spritesElm;

    IEnumerator WaitForDialogItemInDone()
    {
        yield return new WaitForEndOfFrame();
        // Moves to state 1 at the end of the frame in which the coroutine runs.
        m_nState = 1;
    }
}
