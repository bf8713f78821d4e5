/*
 * Summary dialog for rewards claimed together, shown four at a time over pages. InitData turns a
 * claim's result object into GiftAllItem entries, and InitDataArray does the same from an array of
 * gift objects. UpdatePage fills the four icon slots for the current page. The next button moves
 * forward and, past the last page, plays the close animation. GiftAllItem holds one reward's type,
 * id and amount. GiftAllItemIcon draws one reward into a slot transform: Init caches lookups for
 * reuse, while NormalInit looks them up each time.
 */
using UnityEngine;
using System.Collections;
using System;

public class GiftAllItemShow : GameDialog
{
    int m_nCurrentPage = 0;
    int m_nNumAllPage = 0;
    int m_nNumAllItem = 0;

    HudInput m_btNext = null;
    TypogenicText m_textPage = null;

    /// <summary>
    /// Filled from index 0 up to m_nNumAllItem and sized to the JSON element count.
    /// </summary>
    GiftAllItem[] m_giftAll;
    GiftAllItemIcon[] m_Icons;
    /// <summary>
    /// An empty name skips the opening sound.
    /// </summary>
    public string m_strSoudName = "stars1";
    // Use this for initialization
    void Start()
    {
        if (!ABLoader.IsReady())
            return;
        if (!m_strSoudName.Equals(""))
            SceneManage.PlaySound(m_strSoudName, false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Array form: each element is a whole gift object read through GiftJsonData, so ids come from
    /// item_id or hero_id rather than from a key.
    /// </summary>
    internal void InitDataArray(LitJson.JsonData JsDat)
    {
        m_textPage = transform.Find("DLG/text_page").GetComponent<TypogenicText>();
        m_btNext = transform.Find("DLG/bt_next").GetComponent<HudInput>();
        m_btNext.SetMouseUpCallback(OnButtonClick);
        //parametri
        System.Collections.IDictionary dictGrp = JsDat;
        // Page count is the element count divided by 4, rounded up: 9 rewards give 9 / 4 = 2, and
        // the remainder 1 raises it to 3.
        m_nNumAllPage = dictGrp.Count / 4;
        if (dictGrp.Count % 4 != 0)
            m_nNumAllPage++;
        m_giftAll = new GiftAllItem[dictGrp.Count];
        m_nNumAllItem = 0;
        for (int i = 0; i < JsDat.Count; i++)
        {
            // Each element has to carry con, name, item_id and hero_id, since GiftJsonData reads
            // all four.
            GiftJsonData jd = new GiftJsonData(JsDat[i]);
            m_giftAll[m_nNumAllItem] = jd.Item();
            m_nNumAllItem++;
        }
        m_Icons = new GiftAllItemIcon[4];
        UpdatePage();
    }

    /// <summary>
    /// Object form: each key names a reward and its value gives the amount. Keys are split on '_':
    /// item_12 gives type item and id 12, money gives type money and id 0, and player_en,
    /// player_exp and arena_en keep both parts as the type with id 0.
    /// </summary>
    internal void InitData(LitJson.JsonData JsDat)
    {
        m_textPage = transform.Find("DLG/text_page").GetComponent<TypogenicText>();
        m_btNext = transform.Find("DLG/bt_next").GetComponent<HudInput>();
        m_btNext.SetMouseUpCallback(OnButtonClick);
        //parametri
        System.Collections.IDictionary dictGrp = JsDat;
        m_nNumAllPage = dictGrp.Count / 4;
        if (dictGrp.Count % 4 != 0)
            m_nNumAllPage++;
        m_giftAll = new GiftAllItem[dictGrp.Count];
        m_nNumAllItem = 0;
        foreach (System.Collections.DictionaryEntry element in dictGrp)
        {
            string[] hasil = element.Key.ToString().Split('_');
            string strType = hasil[0];
            string strItemId = "0";
            if (element.Key.Equals("player_en") || element.Key.Equals("player_exp") || element.Key.Equals("arena_en"))
            {
                strType = hasil[0] + "_" + hasil[1];
            }
            else if(hasil.Length>1)
            {
                strItemId = hasil[1];
            }
            m_giftAll[m_nNumAllItem] = new GiftAllItem();
            m_giftAll[m_nNumAllItem].strType = strType;
            // The id part and the value must both be integers, or int.Parse throws a
            // FormatException.
            m_giftAll[m_nNumAllItem].nId = int.Parse(strItemId);
            m_giftAll[m_nNumAllItem].num = int.Parse(element.Value.ToString());
            m_nNumAllItem++;
        }
        m_Icons = new GiftAllItemIcon[4];
        UpdatePage();
    }

    /// <summary>
    /// Slot i shows entry page*4+i, and slots past the end are hidden by passing null. With 6
    /// rewards, page 1 fills slots 0 and 1 with entries 4 and 5 and hides slots 2 and 3.
    /// </summary>
    void UpdatePage()
    {
        int nIdx = m_nCurrentPage * 4;
        for (int i = 0; i < 4; i++)
        {
            // Icon helpers are created once per slot and then reused on later pages, so their
            // cached lookups stay tied to the same slot transform.
            if (m_Icons[i] == null)
                m_Icons[i] = new GiftAllItemIcon();
            if (nIdx < m_nNumAllItem)
                m_Icons[i].Init(transform.Find("DLG/item_icon_" + i), m_giftAll[nIdx]);
            else
                m_Icons[i].Init(transform.Find("DLG/item_icon_" + i), null);
            nIdx++;
        }
        // On the last page the next button is relabelled with the close text.
        if (m_nCurrentPage == m_nNumAllPage - 1)
            m_btNext.GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("bt_close");
        // system_page contains %d1 for the current page (counted from 1) and %d2 for the total, so
        // index 1 of 3 pages reads 2 and 3.
        string strDbgPageMission = GameUtil.TEXT("system_page").Replace("%d1", "" + (m_nCurrentPage + 1));
        strDbgPageMission = strDbgPageMission.Replace("%d2", "" + m_nNumAllPage);
        m_textPage.Text = strDbgPageMission;
    }

    /// <summary>
    /// Moves one page forward. Going past the last page plays dialogOut and clears the button's
    /// handler instead of drawing a page.
    /// </summary>
    void OnButtonClick(GameObject go)
    {
        m_nCurrentPage++;
        if (m_nCurrentPage > m_nNumAllPage - 1)
        {
            GetComponent<Animator>().Play("dialogOut");
            m_btNext.SetMouseUpCallback(null);
        }
        else
        {
            UpdatePage();
        }
    }

    #region dialog
    public void dlgReady()
    {
    }
    public void EndDialog()
    {
        Destroy(gameObject);
    }
    #endregion
}
#region Gift Item Show
/// <summary>
/// One reward: a type string, a numeric id (an item number, a hero number or 0), and an amount.
/// </summary>
public class GiftAllItem
{
    internal int nId;
    internal int num;
    internal string strType = string.Empty;
    public GiftAllItem()
    {
    }

    /// <summary>
    /// Only item and hero types get an id, parsed from the matching string; other types keep 0.
    /// </summary>
    public GiftAllItem(GiftJsonData gsD)
    {
        strType = gsD.m_strType;
        if (strType.Equals("item"))
        {
            nId = int.Parse(gsD.m_strItemId);
        }
        else if (strType.Equals("hero"))
        {
            nId = int.Parse(gsD.m_strHeroId);
        }
        num = gsD.m_nNum;
    }

    /// <summary>
    /// Looks up the item by its id as text; ITEM and HERO both query HeroDataBase again on every
    /// access.
    /// </summary>
    internal GameItemData ITEM
    {
        get
        {
            return HeroDataBase.Item("" + nId);
        }
    }

    internal GameCharacterData HERO
    {
        get
        {
            return HeroDataBase.CharData("he" + nId);
        }
    }

    internal int GetNumGems()
    {
        if (strType.Equals("gems"))
        {

        }
        return -1;
    }
    /// <summary>
    /// Sends a wishcraft message for gem amounts of exactly 500 or at least 1000, and for items
    /// with ID 217 or 303; any other reward sends nothing.
    /// </summary>
    internal void SendFeedWishing()
    {
        if (strType.Equals("gems"))
        {
            if (num == 500 || num >= 1000)
                socketmanager.Obj.say_wishcraft("DIAMONDS", "" + num, "");
        }
        else if (strType.Equals("item"))
        {
            if (ITEM.ID == 217 || ITEM.ID == 303)
                socketmanager.Obj.say_wishcraft("" + ITEM.ID, "" + num, "itm");
        }
    }
}
/// <summary>
/// Draws one reward into a slot transform that has text_name, text_num, Icon and star children.
/// </summary>
public class GiftAllItemIcon
{
    Transform m_tf;
    TypogenicText m_text_name;
    TypogenicText m_text_num;
    SpriteRenderer m_icon;
    StarShow m_star;

    /// <summary>
    /// Sprites cached by Init from the special_item object, in this order: diamond, money, energy,
    /// arena, freedraw and social.
    /// </summary>
    Sprite[] m_spIcon = new Sprite[6];
    // Use this for initialization
    public GiftAllItemIcon()
    {

    }

    /// <summary>
    /// Slot setup meant for reuse. A null gift hides the slot. Child and sprite lookups run only on
    /// the first visible call, while m_text_name is still null, so the cached parts belong to the
    /// first transform shown. Each instance should stay tied to one slot, as UpdatePage does.
    /// </summary>
    internal void Init(Transform tf, GiftAllItem gift,bool bShowName =true)
    {
        m_tf = tf;
        if (gift == null)
        {
            m_tf.gameObject.SetActive(false);
            return;
        }
        m_tf.gameObject.SetActive(true);

        if (m_text_name == null)
        {
            GameObject goSpIp = GameObject.Find("special_item");
            m_text_name = m_tf.Find("text_name").GetComponent<TypogenicText>();
            m_text_num = m_tf.Find("text_num").GetComponent<TypogenicText>();
            m_icon = m_tf.Find("Icon").GetComponent<SpriteRenderer>();
            m_star = m_tf.Find("star").GetComponent<StarShow>();
             
            //sprite
            m_spIcon[0] = goSpIp.transform.Find("diamond").GetComponent<SpriteRenderer>().sprite; 
            m_spIcon[1] = goSpIp.transform.Find("money").GetComponent<SpriteRenderer>().sprite; 
            m_spIcon[2] = goSpIp.transform.Find("energy").GetComponent<SpriteRenderer>().sprite; 
            m_spIcon[3] = goSpIp.transform.Find("arena").GetComponent<SpriteRenderer>().sprite; 
            m_spIcon[4] = goSpIp.transform.Find("freedraw").GetComponent<SpriteRenderer>().sprite; 
            m_spIcon[5] = goSpIp.transform.Find("social").GetComponent<SpriteRenderer>().sprite; 
        }
        m_text_num.Text = "X " + gift.num;
        // Star and name start hidden and the scale is reset, so a reused slot does not keep the
        // previous reward's look; each branch turns on only what it needs.
        m_star.gameObject.SetActive(false);
        m_text_name.gameObject.SetActive(false);
        m_icon.gameObject.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
        m_text_name.Size = 1.3f;
        if (gift.strType.Equals("item"))
        {
            if (bShowName)
                m_text_name.Text = gift.ITEM.Title.ToUpper();
            else
                m_text_name.Text = string.Empty;
            // Names longer than 13 characters get text size 1 instead of 1.3.
            if(m_text_name.Text.Length>13)
                m_text_name.Size = 1f;
            m_icon.sprite = gift.ITEM.GetItemSprite();
            m_star.ShowStar(gift.ITEM.Star());
            m_star.gameObject.SetActive(true); 
            m_text_name.gameObject.SetActive(true);
        }
        else if (gift.strType.Equals("i_slot"))
        {
            m_text_name.gameObject.SetActive(true);
            m_text_name.Text = GameUtil.TEXT("item_slot").ToUpper();
            m_icon.gameObject.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
            m_icon.sprite = GameObject.Find("special_item/i_slot").GetComponent<SpriteRenderer>().sprite;
        }
        else if (gift.strType.Equals("h_slot"))
        {
            m_text_name.gameObject.SetActive(true);
            m_text_name.Text = GameUtil.TEXT("hero_slot").ToUpper(); ;
            m_icon.gameObject.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
            m_icon.sprite = GameObject.Find("special_item/h_slot").GetComponent<SpriteRenderer>().sprite;
        }
        else if (gift.strType.Equals("hero"))
        {
            m_icon.gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            m_text_name.Text = gift.HERO.Title.ToUpper();
            m_icon.sprite = gift.HERO.GetCharIcon();
            m_text_name.gameObject.SetActive(true);
        }
        else if (gift.strType.Equals("gems"))
        {
            m_icon.sprite =m_spIcon[0];
        }
        else if (gift.strType.Equals("money"))
        {
            m_icon.sprite = m_spIcon[1]; ;
        }
        else if (gift.strType.Equals("player_en"))
        {
            m_icon.sprite = m_spIcon[2]; ;
        }
        else if (gift.strType.Equals("arena_en"))
        {
            m_icon.sprite = m_spIcon[3]; ;
        }
        else if (gift.strType.Equals("free_draw"))
        {
            // Free draw shows a text in place of the amount.
            m_text_num.Text = GameUtil.TEXT("FREE DRAW");
            m_icon.sprite = m_spIcon[4];
        }
        else if (gift.strType.Equals("social"))
        {
            m_icon.gameObject.transform.localScale=new Vector3(0.6f,0.6f,0.6f);
            m_icon.sprite = m_spIcon[5];
        }
    }

    /// <summary>
    /// Like Init, but with no cache: it looks up the children on every call and loads sprites
    /// straight from special_item, which suits one-off drawing such as GiftJsonData.ShowData.
    /// Unlike Init, it leaves the icon scale as found except in the slot, hero and social branches,
    /// and gems get a name label here.
    /// </summary>
    internal void NormalInit(Transform tf, GiftAllItem gift, bool bShowName = true)
    {
        m_tf = tf;
        if (gift == null)
        {
            m_tf.gameObject.SetActive(false);
            return;
        }
        m_tf.gameObject.SetActive(true);

        m_text_name = m_tf.Find("text_name").GetComponent<TypogenicText>();
        m_text_num = m_tf.Find("text_num").GetComponent<TypogenicText>();
        m_icon = m_tf.Find("Icon").GetComponent<SpriteRenderer>();
        m_star = m_tf.Find("star").GetComponent<StarShow>();

        // The amount is set before the type branches; only the free draw branch replaces it.
        m_text_num.Text = "X " + gift.num;
        m_star.gameObject.SetActive(false);
        m_text_name.gameObject.SetActive(false);
        if (gift.strType.Equals("item"))
        {
            if (bShowName)
                m_text_name.Text = gift.ITEM.Title.ToUpper();
            else
                m_text_name.Text = string.Empty;
            m_icon.sprite = gift.ITEM.GetItemSprite();
            m_star.ShowStar(gift.ITEM.Star());
            m_star.gameObject.SetActive(true);
            m_text_name.gameObject.SetActive(true);
        }
        else if (gift.strType.Equals("i_slot"))
        {
            m_text_name.Text = GameUtil.TEXT("item_slot").ToUpper();
            m_icon.gameObject.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
            m_icon.sprite = GameObject.Find("special_item/i_slot").GetComponent<SpriteRenderer>().sprite;
        }
        else if (gift.strType.Equals("h_slot"))
        {
            m_text_name.Text = GameUtil.TEXT("hero_slot").ToUpper(); ;
            m_icon.gameObject.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
            m_icon.sprite = GameObject.Find("special_item/h_slot").GetComponent<SpriteRenderer>().sprite;
        }
        else if (gift.strType.Equals("hero"))
        {
            m_icon.gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            m_text_name.Text = gift.HERO.Title.ToUpper();
            m_icon.sprite = gift.HERO.GetCharIcon();
            m_text_name.gameObject.SetActive(true);
        }
        else if (gift.strType.Equals("gems"))
        {
            m_text_name.Text = GameUtil.TEXT("DIAMONDS").ToUpper();
            m_text_name.gameObject.SetActive(true);
            m_icon.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
        }
        else if (gift.strType.Equals("money"))
        {
            m_icon.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
        }
        else if (gift.strType.Equals("player_en"))
        {
            m_icon.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
        }
        else if (gift.strType.Equals("arena_en"))
        {
            m_icon.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
        }
        else if (gift.strType.Equals("free_draw"))
        {
            m_text_num.Text = GameUtil.TEXT("FREE DRAW");
            m_icon.sprite = GameObject.Find("special_item/freedraw").GetComponent<SpriteRenderer>().sprite;
        }
        else if (gift.strType.Equals("social"))
        {
            m_icon.gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            m_icon.sprite = GameObject.Find("special_item/social").GetComponent<SpriteRenderer>().sprite;
        }
    }

}
#endregion
