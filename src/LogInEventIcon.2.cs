/*
 * One day's cell in the log-in calendar. Init fills its day label, count, cleared label and item
 * sprite from that day's JSON. The owning dialog then reads IsClearAlready and Bottom for layout
 * and calls ShowClearAnimation.
 */
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class LogInEventIcon : MonoBehaviour
{
    internal bool IsClearAlready()
    {
        return m_bCleared;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init(JsonData js, string strDay)
    {
        TypogenicText text_item;
        text_item = transform.Find("text_day").GetComponent<TypogenicText>();
        txtClear = transform.Find("text_clear").GetComponent<TypogenicText>();
        TypogenicText text_num;
        text_num = transform.Find("text_num").GetComponent<TypogenicText>();
        SpriteRenderer icon_item = transform.Find("item").GetComponent<SpriteRenderer>();

        text_item.Text = strDay;

        // rt picks the sprite source: itm and he look up the item or hero database, while d, m, en
        // and aen copy a sprite from scene objects under special_item. Any other type leaves the
        // sprite unchanged.
        string tp = js["rt"].ToString();

        if (tp.Equals("itm"))
        {
            string id = js["itid"].ToString();

            icon_item.sprite = HeroDataBase.Item(id).GetItemSprite();
        }

        if (tp.Equals("he"))
        {
            // Hero ids are built by putting "he" in front of the hid value.
            string id = "he" + js["hid"].ToString();
            icon_item.sprite = HeroDataBase.CharData(id).GetCharIcon();
        }

        if (tp.Equals("d"))
        {
            icon_item.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
        }

        if (tp.Equals("m"))
        {
            icon_item.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
        }

        if (tp.Equals("en"))
        {
            icon_item.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
        }

        if (tp.Equals("aen"))
        {
            icon_item.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
        }

        // Only status 0 and 1 are handled; any other value leaves the cleared text and flag as
        // they were.
        int nStatus = int.Parse(js["status"].ToString());

        if (nStatus == 0)
        {
            txtClear.Text = string.Empty;
            m_bCleared = false;
        }
        else if (nStatus == 1)
        {
            txtClear.Text = GameUtil.TEXT("daily_login_clear").ToUpper();
            m_bCleared = true;
        }

        text_num.Text = js["n"].ToString();
    }

    internal void ShowClearAnimation()
    {
        // Needs Init to have run first, since txtClear is set there.
        txtClear.GetComponent<Animator>().Play("clear");
    }

    internal float Bottom()
    {
        // Returns the height of the bg sprite's bounds, not a coordinate; the dialog uses it to
        // size the scroll range.
        m_splUse = transform.Find("bg").GetComponent<SpriteRenderer>();

        return m_splUse.bounds.size.y;
    }
}
