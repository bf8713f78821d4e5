/*
 * Container that shows one of three child panels for a feed message: heroes for type 1, items for
 * type 2, and the player card for types 3 and 4. Show hides all three panels, activates the
 * container and the matching panel, and leaves the drawing to the hero or item data or to
 * DialogFeedPlayer. Every panel's close button hides the whole container.
 */
using System;
using UnityEngine;
using LitJson;

public class DialogFeedShow : MonoBehaviour
{
    private GameObject m_feedPlayer;
    private GameObject m_feedHero;
    private GameObject m_feedItem;
    internal Action m_CBGotoFriend;

    // Use this for initialization
    private void Start()
    {
        // Start gives all three close buttons the same OnClose handler.
        HudInput btclose1 = null;
        HudInput btclose2 = null;
        HudInput btclose3 = null;

        m_feedPlayer = transform.Find("dlg_feed_player").gameObject;
        m_feedHero = transform.Find("dlg_feed_heroes").gameObject;
        m_feedItem = transform.Find("dlg_feed_item").gameObject;

        btclose1 = m_feedPlayer.transform.Find("DLG/bt_close").GetComponent<HudInput>();
        btclose2 = m_feedHero.transform.Find("DLG/bt_close").GetComponent<HudInput>();
        btclose3 = m_feedItem.transform.Find("DLG/bt_close").GetComponent<HudInput>();

        btclose1.SetMouseUpCallback(OnClose);
        btclose2.SetMouseUpCallback(OnClose);
        btclose3.SetMouseUpCallback(OnClose);
    }

    private void Update()
    {
    }

    private void OnClose(GameObject go)
    {
        // This leaves the item panel active inside the hidden container; the next Show hides all
        // three panels again before picking one.
        gameObject.SetActive(false);
        m_feedItem.SetActive(true);
    }

    internal void Show(int nType, Smsg msg)
    {
        // Show can run before Start has ever run, for example while the container is still
        // inactive, so the panels are looked up here as well.
        m_feedPlayer = transform.Find("dlg_feed_player").gameObject;
        m_feedHero = transform.Find("dlg_feed_heroes").gameObject;
        m_feedItem = transform.Find("dlg_feed_item").gameObject;

        m_feedPlayer.SetActive(false);
        m_feedHero.SetActive(false);
        m_feedItem.SetActive(false);
        // Any other nType leaves all three panels hidden and does not change whether the container
        // is active.
        if (nType == 1)
        {
            gameObject.SetActive(true);
            m_feedHero.SetActive(true);
            // Only these hero actions are drawn; info2 is the hero's number ("12"), or for
            // evolution the full key ("he12"), as ChatUIListItem reads it: both give "he12".
            if (msg.content.verb.action.Equals("Summon")
                || msg.content.verb.action.Equals("limit_break")
                || msg.content.verb.action.Equals("skill_levelup")
                || msg.content.verb.action.Equals("herolevelup")
                || msg.content.verb.action.Equals("evolution")
                )
            {
                int nSummonHero = int.Parse(msg.content.verb.info2.Replace("he", ""));
                GameCharacterData cdata = HeroDataBase.CharData("he" + nSummonHero);
                // info3 is passed to DrawFeedHero unchanged. Actions not listed leave the hero
                // panel shown without drawing anything new.
                cdata.DrawFeedHero(m_feedHero.transform, msg.content.verb.info3);
            }
        }
        else if (nType == 2)
        {
            gameObject.SetActive(true);
            m_feedItem.SetActive(true);
            if (msg.content.verb.action == "upgradeweapon")
            {
                GameItemData itm = HeroDataBase.Item(msg.content.verb.info1);
                // For weapon upgrades, info3 holds URL-escaped JSON that is unescaped, parsed and
                // wrapped in ItemAttr for the drawing.
                string s = System.Uri.UnescapeDataString(msg.content.verb.info3);
                JsonReader reader = new JsonReader(s);
                JsonData tj = JsonMapper.ToObject(reader);
                ItemAttr ia = new ItemAttr(tj);
                itm.DrawFeedItem(m_feedItem.transform, ia);
            }
            else if (msg.content.verb.action == "equipment" || msg.content.verb.action == "goditem")
            {
                // Equipment and god items are drawn without any attributes.
                GameItemData itm = HeroDataBase.Item(msg.content.verb.info1);
                itm.DrawFeedItem(m_feedItem.transform, null);
            }
        }
        else if (nType == 3 || nType == 4)
        {
            gameObject.SetActive(true);
            m_feedPlayer.SetActive(true);
            m_feedPlayer.GetComponent<DialogFeedPlayer>().Show(msg, nType);
            // The callback is attached after Show; Show itself never calls it, so this order is
            // enough.
            m_feedPlayer.GetComponent<DialogFeedPlayer>().m_CBGotoFriend = this.m_CBGotoFriend;
        }
    }
}
