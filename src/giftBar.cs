/*
 * One row of the gift list. Init reads a gift's JSON into labels, an icon sprite, an amount and an
 * expiry time. Update then redraws the countdown each frame and watches the accept button. While
 * no reward popup is open (GiftBox.m_ItmShow is null), a released button sends a claim through
 * CallService. CBClaimReward saves the returned data, opens the reward display and passes the
 * server's new gift_box list to the claim-done callback. GiftJsonData is a small parsed gift
 * record that builds a GiftAllItem and draws it into a given transform.
 */
using System;
using UnityEngine;

/// <summary>
/// Row objects are recycled by the list view, so Init can run many times on one instance: child
/// lookups are cached on the first call, and every other field is overwritten for each gift.
/// </summary>
public class GiftBar :  GameListItem
{
    SpriteRenderer m_splUse;
    HudInput m_btAccept;
    Action m_acClick;
    /// <summary>
    /// Receives the gift_box JSON after a successful claim so the owner can rebuild its list; when
    /// null, the call is skipped.
    /// </summary>
    Action<LitJson.JsonData> m_acClaimDone;

    string m_giftID;
    string m_strItemId;
    string m_strType;

    Color startCl;

    /// <summary>
    /// Server status of the gift: 5 hides the timer and stops Update from counting, and 2 shows the
    /// gift as expired with no accept button.
    /// </summary>
    int m_nStatus;
    /// <summary>
    /// Amount from the con field; it is left at 0 when that text is not an integer, because
    /// TryParse writes 0 on failure.
    /// </summary>
    int m_nNumItm;

    /// <summary>
    /// Expiry instant in UTC, built from expire_on read as seconds since the Unix epoch.
    /// </summary>
    DateTime m_refreshDate;
    TypogenicText txtTimeLeft, txtTag, textName, txtNum, txtTimeHeader;
    SpriteRenderer sprRender;

	void Start ()
    {
        m_btAccept = transform.Find("bt_quest").GetComponent<HudInput>();
    }

	void Update ()
    {
        // While the reward popup from a claim is open, neither claims nor the countdown run in any
        // row; the button is still cleared every frame.
        if(GiftBox.m_ItmShow == null)
        {
            // IsLoading keeps a second claim from being sent while a request is still pending.
            if (m_btAccept.Up && !CallService.Use(this).IsLoading())
            {
                CallService.Use(this).ClaimReward(m_giftID, "gift_box", CBClaimReward);
            }
            if(m_nStatus != 5)
            {
                CountTime();
            }
        }
        m_btAccept.ClearBtn();
    }

    /// <summary>
    /// Handles the single-gift claim reply. A failed request (bAccess false) shows a server error
    /// box, and a reply whose status is not "1" is ignored.
    /// </summary>
    void CBClaimReward(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            LitJson.JsonReader reader = new LitJson.JsonReader(strResult);
            LitJson.JsonData jsData = LitJson.JsonMapper.ToObject(reader);
            if (jsData["status"].ToString() == "1")
            {
                LitJson.JsonData jsResult = jsData["data"];
                // The returned data is saved before the popup opens, so game state already holds
                // the reward when it is shown.
                GamePlay.data.UpdateGameSave(jsResult,true);

                // Storing the popup in the static GiftBox.m_ItmShow pauses Update in every GiftBar
                // for as long as it stays set.
                GiftBox.m_ItmShow = (GameObject)Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"), new Vector3(0, 0, -6), Quaternion.identity);
                CraftItemDisplay cid = GiftBox.m_ItmShow.GetComponent<CraftItemDisplay>();
                cid.SetItemData(m_strType, m_strItemId, m_nNumItm);
                // m_acClick is whatever the list view passed to SetAcceptCallBack; it becomes the
                // popup's OK handler.
                cid.m_cbOK =  m_acClick;
                if(m_acClaimDone != null)
                {
                    // Hands the updated gift list to the owner; in GiftBox this rebuilds all rows
                    // from it.
                    m_acClaimDone(jsResult["gift_box"]);
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    /// <summary>
    /// Formats the time left until m_refreshDate. Under one day it shows hours, minutes and
    /// seconds, so 1 h 5 min 9 s gives "1 : 05 : 09". Once the time has passed, it shows the
    /// expired text in red. From one day upward, %d in gift_box_time_num is replaced by whole days,
    /// so 2 days 3 hours shows 2.
    /// </summary>
    void CountTime()
    {
        // Both sides are compared as UTC ticks because m_refreshDate is UTC.
        DateTime nowUtc = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
        long num = m_refreshDate.Ticks - nowUtc.Ticks;
        TimeSpan timeLeft = new TimeSpan(num);

        string str = string.Empty;
        if (timeLeft.Days < 1)
        {
            // A negative span has Days of 0 or less, so an expired gift always reaches this check
            // rather than the day branch.
            if(timeLeft.TotalSeconds < 0)
            {
                txtTimeLeft.ColorBottomLeft = Color.red;
                str =  GameUtil.TEXT("gift_box_expire");
            }
            else
            {
                // TotalHours is truncated to whole hours; under one day it is at most 23.
                str += (int)timeLeft.TotalHours + " : ";
                str += timeLeft.Minutes.ToString("00") + " : ";
                str += timeLeft.Seconds.ToString("00");
            }
        }
        else
        {
            str = GameUtil.TEXT("gift_box_time_num").Replace("%d", string.Empty + timeLeft.Days);
        }
        txtTimeLeft.Text = str;
    }

    public void Init(LitJson.JsonData js)
    {
        // txtTimeLeft doubles as the flag that the child lookups have already been done.
        if(txtTimeLeft == null)
        {
            txtTimeHeader = transform.Find("text_time_left").GetComponent<TypogenicText>();
            txtTimeLeft = transform.Find("text_time_count").GetComponent<TypogenicText>();
            txtTag = transform.Find("text_tag").GetComponent<TypogenicText>();
            textName = transform.Find("text_name").GetComponent<TypogenicText>();
            startCl = txtTimeLeft.ColorBottomLeft;
            txtNum = transform.Find("text_num").GetComponent<TypogenicText>();
            sprRender = transform.Find("item").GetComponent<SpriteRenderer>();
            m_btAccept = transform.Find("bt_quest").GetComponent<HudInput>();
        }

        m_giftID = js["gift_id"].ToString();
        m_strType = js["name"].ToString();
        string descKey = string.Empty;
        if (GameUtil.JsonDataContainsKey(js, "desc_key"))
        {
            descKey = js["desc_key"].ToString();
            // Hero max-level keys carry the hero id as a suffix: giftbox_from_herolvmax_12 gives
            // hero id 12, the record he12, and the text key giftbox_from_herolvmax, formatted with
            // that hero's title.
            if (descKey.Contains("giftbox_from_herolvmax"))
            {
                string heroId = descKey.Replace("giftbox_from_herolvmax_", string.Empty);
                GameCharacterData gcd = HeroDataBase.CharData("he" +heroId);
                descKey = descKey.Replace("_"+heroId, string.Empty);
                txtTag.Text =GameUtil.TEXT(descKey, gcd.Title);
            }
            else
            {
                txtTag.Text = GameUtil.TEXT(descKey);
            }
        }
        // The default scale is reset on every call because slot and social types change it and
        // rows are reused.
        sprRender.gameObject.transform.localScale = new Vector3(.4f, .4f, .4f);
        if (m_strType.Equals("item"))
        {
            // Item ids are upper-cased before the HeroDataBase lookup and are kept for the reward
            // popup.
            m_strItemId = js["item_id"].ToString().ToUpper();
            sprRender.sprite = HeroDataBase.Item(m_strItemId).GetItemSprite();
        }
        if (m_strType.Equals("i_slot"))
        {
            textName.Text = GameUtil.TEXT("item_slot").ToUpper();
            sprRender.gameObject.transform.localScale = new Vector3(.35f, .35f, .35f);
            sprRender.sprite = GameObject.Find("special_item/i_slot").GetComponent<SpriteRenderer>().sprite;
        }
        if (m_strType.Equals("h_slot"))
        {
            textName.Text = GameUtil.TEXT("hero_slot"); ;
            sprRender.gameObject.transform.localScale = new Vector3(.35f, .35f, .35f);
            sprRender.sprite = GameObject.Find("special_item/h_slot").GetComponent<SpriteRenderer>().sprite;
        }
        if (m_strType.Equals("hero"))
        {
            m_strItemId = js["hero_id"].ToString();
            string strIdHero = "he" + m_strItemId;
            sprRender.sprite = HeroDataBase.CharData(strIdHero).GetCharIcon();
        }
        if (m_strType.Equals("gems"))
        {
            sprRender.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
        }
        if (m_strType.Equals("money"))
        {
            sprRender.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
        }
        if (m_strType.Equals("player_en"))
        {
            sprRender.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
        }
        if (m_strType.Equals("arena_en"))
        {
            sprRender.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
        }
        if (m_strType.Equals("arn_point"))
        {
            sprRender.sprite = GameObject.Find("special_item/arenap").GetComponent<SpriteRenderer>().sprite;
        }
        // This chain sets the header for every type: social gets the friend header, and any other
        // type gets the invite or event header, replacing any name set above.
        if (m_strType.Equals("social"))
        {
            textName.Text = GameUtil.TEXT("gift_box_item_header_friend"); ;
            sprRender.gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            sprRender.sprite = GameObject.Find("special_item/social").GetComponent<SpriteRenderer>().sprite;
        }
        else if(descKey == "giftbox_from_invite")
        {
            textName.Text = GameUtil.TEXT("gift_box_item_header_invite"); ;
        }
        else
        {
            textName.Text = GameUtil.TEXT("gift_box_item_header_event"); ;
        }

        // expire_on is read as a count of seconds added to the Unix epoch in UTC.
        DateTime startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        Double time = Double.Parse(js["expire_on"].ToString());
        m_refreshDate = startDate.AddSeconds(time);
        m_nStatus = int.Parse(js["status"].ToString());
        // The button is shown again on every call because a reused row may have hidden it for an
        // expired gift.
        m_btAccept.gameObject.SetActive(true);
        // Status 5 shows no timer text and Update never counts. A negative expire_on or status 2
        // shows fixed expired text and hides the accept button. Otherwise the countdown is drawn
        // at once.
        if (m_nStatus == 5)
        {
            txtTimeHeader.Text = string.Empty;
            txtTimeLeft.Text = string.Empty;
        }
        else if (time < 0 || m_nStatus == 2)
        {
            txtTimeLeft.Text = " " + GameUtil.TEXT("gift_box_expire");
            m_btAccept.gameObject.SetActive(false);
        }
        else
        {
            CountTime();
        }

        string unit = js["con"].ToString();
        // con is shown as raw text even when it does not parse as a number.
        txtNum.Text = "X " + unit;
        int.TryParse(unit, out m_nNumItm);
    }

    public void SetAcceptCallBack(Action cb)
    {
        m_acClick = cb;
    }

    public void SetClaimDoneCallBack(Action<LitJson.JsonData> cb)
    {
        m_acClaimDone = cb;
    }
    /// <summary>
    /// Returns the vertical size of the bg child's sprite bounds, looking the child up again on
    /// each call.
    /// </summary>
    internal float Bottom()
    {
        m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();
        return m_splUse.bounds.size.y;
    }
}


/// <summary>
/// Parsed gift record. All four keys con, name, item_id and hero_id are read, and con must parse as
/// an integer.
/// </summary>
public class GiftJsonData
{
    internal string m_strType;
    internal string m_strItemId;
    internal string m_strHeroId;
    internal int m_nNum;

    public GiftJsonData(LitJson.JsonData js)
    {
        m_nNum = int.Parse(js["con"].ToString());
        m_strType = js["name"].ToString();
        m_strItemId = js["item_id"].ToString();
        m_strHeroId = js["hero_id"].ToString();
    }

    public GiftAllItem Item()
    {
        GiftAllItem noIt = new GiftAllItem(this);
        return noIt;
    }

    /// <summary>
    /// Draws this gift into tf with a fresh icon helper through NormalInit, which looks up the
    /// child parts on every call.
    /// </summary>
    public void ShowData(Transform tf)
    {
        GiftAllItemIcon noGii = new GiftAllItemIcon();
        noGii.NormalInit(tf,Item());
    }
}
