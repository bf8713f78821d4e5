/*
 * Shows the items won from a battle and lets the player leave the result screen. Start reads the
 * static jsItmDrop list into numbered item slots on one of two panels, chosen by
 * m_bBattleUnderWorld. It then hides that panel and wires the exit buttons. Update reveals the
 * result object once loading and the fade have finished, and after half a second a click plays the
 * chest animation. ShowItem then shows the filled panel, with one delayed sound for each item. The
 * chest's ChestItem component is handed this scene as pScene, and OnClick sends the player to
 * another scene based on the button's name.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class SceneItemDrop : MonoBehaviour
{
    /// <summary>
    /// Progress of the result screen: 0 until the result object is shown, then 1, then 2 once the
    /// chest animation has started. Update starts the chest animation on a click in state 1 or in
    /// state 2.
    /// </summary>
    private int m_nState;
    /// <summary>
    /// Static list read once in Start. Every entry needs an "item_id" field, and entry i fills the
    /// slot named item_(i+1). So the open panel must have a slot for every entry, or Find returns
    /// null and GetComponent throws.
    /// </summary>
    public static LitJson.JsonData jsItmDrop;
    private string[] strItemId;
    private GameObject objResultItem;
    private GameObject objOpenItem;
    private Animator mAnimateChest;
    private Animator mAnimateItem;
    private HudInput m_btReplay;
    private HudInput m_btNext;
    private HudInput m_btHome;
    private GameObject gFireWork;

    /// <summary>
    /// When true, the underworld panel is used and no replay button is wired.
    /// </summary>
    internal static bool m_bBattleUnderWorld = false;

    /// <summary>
    /// Counts from the first Update, including frames spent waiting for loading, and guards the
    /// chest click until 0.5 s have passed.
    /// </summary>
    private float m_fTime = 0f;
    /// <summary>
    /// Stays 1 when jsItmDrop is null, so ShowItem plays "chestOpen_1" and one delayed sound.
    /// </summary>
    private int nNumItem = 1;

    private void Start()
    {
        // Leaves every field null when loading is not finished. Update checks the same condition
        // before touching them.
        if (!ABLoader.IsReady()) return;

        objResultItem = GameObject.Find("resultItem");
        // Both panels are found while still active, because GameObject.Find does not return
        // inactive objects. The unused panel is then switched off.
        if( !m_bBattleUnderWorld)
        {
            objOpenItem = GameObject.Find("openItem");
            GameObject.Find("openItem_underworld").SetActive(false);
        }
        else
        {
            objOpenItem = GameObject.Find("openItem_underworld");
            GameObject.Find("openItem").SetActive(false);
        }

        gFireWork = GameObject.Find("fireWorkEffect");
        gFireWork.SetActive(false);

        if (jsItmDrop != null)
        {
            nNumItem = jsItmDrop.Count;
            strItemId = new string[nNumItem];
            for (int i = 0; i < nNumItem; i++)
            {
                LitJson.JsonData itm = jsItmDrop[i];
                strItemId[i] = itm["item_id"].ToString();

                // Slot paths are 1-based: entry 0 fills item_1/item, item_1/item/star,
                // item_1/itemtext and item_1/attributetext.
                SpriteRenderer spriteRenderItem = objOpenItem.transform.Find("item_" + ( i+1) +"/item").GetComponent<SpriteRenderer>();
                StarShow starItem = objOpenItem.transform.Find("item_" + (i + 1) + "/item/star").GetComponent<StarShow>();

                TypogenicText textItemName = objOpenItem.transform.Find("item_" + (i + 1) + "/itemtext").GetComponent<TypogenicText>();
                TypogenicText textItemAttributeValue = objOpenItem.transform.Find("item_" + (i + 1) + "/attributetext").GetComponent<TypogenicText>();

                // Star count, sprite, title and attribute text all come from the database record
                // for the dropped item id. Both texts are shown in upper case.
                GameItemData itemInfo = HeroDataBase.Item(strItemId[i]);
                starItem.ShowStar(itemInfo.Star());
                spriteRenderItem.sprite = itemInfo.GetItemSprite();

                textItemName.Text = itemInfo.Title.ToUpper();
                textItemAttributeValue.Text = itemInfo.GetAttributeShowValue(false,true).ToUpper();
            }
        }

        // Hidden only after filling. Transform.Find still reaches children of an inactive object,
        // so the lookups below keep working.
        objOpenItem.SetActive(false);
        mAnimateChest = objResultItem.transform.Find("chestAll/chest").GetComponent<Animator>();
        // Gives the chest's ChestItem component a reference back to this scene.
        mAnimateChest.GetComponent<ChestItem>().pScene = this;

        mAnimateItem = objOpenItem.GetComponent<Animator>();

        if (!m_bBattleUnderWorld)
        {
            m_btReplay = objOpenItem.transform.Find("ReplayButton/ReplayButton").GetComponent<HudInput>();
            m_btReplay.SetMouseUpCallback(OnClick);
        }

        m_btNext = objOpenItem.transform.Find("NextButton/NextButton").GetComponent<HudInput>();
        m_btHome = objOpenItem.transform.Find("HomeButton/HomeButton").GetComponent<HudInput>();

        m_btNext.SetMouseUpCallback(OnClick);
        m_btHome.SetMouseUpCallback(OnClick);

        // Marks the scene as initialised and starts any pending story before the first Update.
        SceneManage.m_bMainSceneInit = true;
        StoryRuntime.Get().RunStory();
        m_nState = 0;
    }
    
    void Update()
    {
        m_fTime += Time.deltaTime;
        if ( !ABLoader.IsReady() || SceneManage.m_bShowFadeIn) return;
        // The first ready frame only activates the result object, so the chest click can happen no
        // earlier than the next frame.
        if( m_nState == 0)
        {
            objResultItem.SetActive(true);
            m_nState = 1;
        }
        else if (m_fTime > 0.5f && Input.GetMouseButtonDown(0))
        {
            mAnimateChest.Play("chestOpen");

            // Tells the story system the chest was opened.
            StorySystem.SendGameMessage("open_chest");

            m_nState = 2;
        }

        // Runs after the state step on every ready frame, so story dialogue advances on this
        // screen too.
        StoryRuntime.Get().Update();

    }

    /// <summary>
    /// Dispatch is by the clicked object's name, which is the inner object of each button path
    /// wired in Start. All three branches send "battle_item_result_end" before the scene change.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go.name.Equals("ReplayButton"))
        {
            StorySystem.SendGameMessage("battle_item_result_end");
            // An empty s_strFromScene means the battle came from the area map. Replay then sets
            // SceneAreaMap.s_bRetry; otherwise it returns to the recorded scene.
            if (!SceneBattle.s_strFromScene.Equals(string.Empty))
            {
                SceneManage.SetNextSceneNameFade(SceneBattle.s_strFromScene, true);
            }
            else
            {
                SceneAreaMap.s_bRetry = true;
                SceneManage.SetNextSceneNameFade("SceneAreaMap", true);
            }
        }

        if (go.name.Equals("NextButton"))
        {
            StorySystem.SendGameMessage("battle_item_result_end");
            if (!SceneBattle.s_strFromScene.Equals(string.Empty))
            {
                SceneManage.SetNextSceneNameFade(SceneBattle.s_strFromScene, true);
            }
            else
            {
                SceneManage.SetNextSceneNameFade("SceneAreaMap", true);
            }
        }

        if (go.name.Equals("HomeButton"))
        {
            StorySystem.SendGameMessage("battle_item_result_end");
            // Home ignores where the battle came from.
            SceneManage.SetNextSceneNameFade("ScenePrepareS", true);
        }
    }

    /// <summary>
    /// On leaving, all sounds are cleared, every loaded bundle is unloaded with false, and a full
    /// garbage collection is forced.
    /// </summary>
    private void OnDestroy()
    {
        SceneManage.ClearAllSound();
        ABLoader.UnloadAll(false);
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }

    /// <summary>
    /// Public; it reveals the item panel and the firework effect together.
    /// </summary>
    public void ShowItem()
    {
        objOpenItem.SetActive(true);
        gFireWork.SetActive(true);
        // The clip name carries the item count, e.g. two items play "chestOpen_2".
        mAnimateItem.Play("chestOpen_" + nNumItem);
        SceneManage.PlaySound("gift_item");
        // One "item" sound per item, 0.3 s apart starting at 0.2 s. Counts above 3 get only the
        // "gift_item" sound.
        if (nNumItem == 1)
        {
            Invoke("PlayGiftSound",0.2f);
        }
        else if (nNumItem == 2)
        {
            Invoke("PlayGiftSound", 0.2f);
            Invoke("PlayGiftSound", 0.5f);
        }
        else if (nNumItem == 3)
        {
            Invoke("PlayGiftSound", 0.2f);
            Invoke("PlayGiftSound", 0.5f);
            Invoke("PlayGiftSound", 0.8f);
        }
        
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it silently stops the delayed sounds.
    /// </summary>
    private void PlayGiftSound()
    {
        SceneManage.PlaySound("item");
    }
}
