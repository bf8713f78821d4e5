/*
 * Container for three feed detail panels: player, hero and item. Show hides all three panels,
 * activates the container and the panel that matches nType, then has that panel draw the message.
 * Type 1 draws a hero from info2 and info3, type 2 draws an item, and types 3 and 4 pass the
 * message and m_CBGotoFriend to DialogFeedPlayer. Start wires each panel's close button to
 * OnClose, which hides the container.
 */
using UnityEngine;

using System;
using LitJson;

public partial class DialogFeedShow : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The three close buttons share one handler, since any of them closes the whole container.
        HudInput bt_close_feedplayer = null;
        HudInput bt_close_feedhero = null;
        HudInput bt_close_feeditem = null;

        m_feedPlayer = transform.Find("dlg_feed_player").gameObject;
        m_feedHero = transform.Find("dlg_feed_heroes").gameObject;
        m_feedItem = transform.Find("dlg_feed_item").gameObject;

        bt_close_feedplayer = m_feedPlayer.transform.Find("DLG/bt_close").GetComponent<HudInput>();
        bt_close_feedhero = m_feedHero.transform.Find("DLG/bt_close").GetComponent<HudInput>();
        bt_close_feeditem = m_feedItem.transform.Find("DLG/bt_close").GetComponent<HudInput>();

        bt_close_feedplayer.SetMouseUpCallback(OnClose);
        bt_close_feedhero.SetMouseUpCallback(OnClose);
        bt_close_feeditem.SetMouseUpCallback(OnClose);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnClose(GameObject go)
    {
        gameObject.SetActive(false);
        m_feedItem.SetActive(true);
    }

    internal void Show(int nType, Smsg msg)
    {
        // The panels are looked up again here because Show may be called while the object is still
        // inactive, before Start has run.
        m_feedPlayer = transform.Find("dlg_feed_player").gameObject;
        m_feedHero = transform.Find("dlg_feed_heroes").gameObject;
        m_feedItem = transform.Find("dlg_feed_item").gameObject;

        m_feedPlayer.SetActive(false);
        m_feedHero.SetActive(false);
        m_feedItem.SetActive(false);

        // An nType outside 1 to 4 hides all panels and leaves the container's own active state as
        // it was.
        if (nType == 1)
        {
            gameObject.SetActive(true);
            m_feedHero.SetActive(true);
            // For any other hero action the hero panel is shown but nothing is drawn into it.
            if ((msg.content.verb.action.Equals("Summon")) || (msg.content.verb.action.Equals("limit_break"))
                || (msg.content.verb.action.Equals("skill_levelup")) || (msg.content.verb.action.Equals("herolevelup"))||
                (msg.content.verb.action.Equals("evolution")))
            {
                // info2 is a plain hero number, e.g. "12" gives "he12", or for evolution the full
                // key "he12" itself.
                var numIndex = Int32.Parse(msg.content.verb.info2.Replace("he", ""));
                GameCharacterData charData = HeroDataBase.CharData("he" + numIndex);
                charData.DrawFeedHero(m_feedHero.transform, msg.content.verb.info3);
            }
        }
        else if (nType == 2)
        {
            gameObject.SetActive(true);
            m_feedItem.SetActive(true);
            if (msg.content.verb.action == "upgradeweapon")
            {
                GameItemData item = HeroDataBase.Item(msg.content.verb.info1);
                // info3 is URL-escaped; once unescaped it is JSON that ItemAttr reads to show the
                // upgraded weapon's attributes.
                string decode = Uri.UnescapeDataString(msg.content.verb.info3);

                var r = new JsonReader(decode);
                JsonData js = JsonMapper.ToObject(r);

                ItemAttr attr = new ItemAttr(js);
                item.DrawFeedItem(m_feedItem.transform, attr);
            }
            else if (msg.content.verb.action == "equipment" || msg.content.verb.action == "goditem")
            {
                GameItemData item = HeroDataBase.Item(msg.content.verb.info1);
                // Equipment and god items are drawn without attribute data; any other item action
                // leaves the item panel undrawn.
                item.DrawFeedItem(m_feedItem.transform, null);
            }

        }
        else if (nType == 3 || nType == 4)
        {
            gameObject.SetActive(true);
            m_feedPlayer.SetActive(true);
            m_feedPlayer.GetComponent<DialogFeedPlayer>().Show(msg, nType);
            // The callback is copied after Show has run; the player panel reads it only later,
            // when a visit succeeds.
            m_feedPlayer.GetComponent<DialogFeedPlayer>().m_CBGotoFriend = this.m_CBGotoFriend;
        }
    }
}
