/*
 * One day tile in the login calendar. Init fills its day label, reward sprite, amount and cleared
 * state from that day's JSON entry. LogInEvent then reads its cleared state and height and can
 * trigger its clear animation.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class LogInEventIcon : MonoBehaviour 
{
    private SpriteRenderer m_splUse;
    private bool m_bCleared;
    TypogenicText txtClear;

    // Use this for initialization
    void Start () 
    {
    }
	
    // Update is called once per frame
    
    void Update () 
    {
    
    }

    internal bool IsClearAlready()
    {
        return m_bCleared;
    }

    public void Init(JsonData js, string strDay)
    {
        TypogenicText txtDay = transform.Find ("text_day").GetComponent<TypogenicText>();
        txtClear = transform.Find ("text_clear").GetComponent<TypogenicText>();
        TypogenicText txtEa = transform.Find ("text_num").GetComponent<TypogenicText>();
        SpriteRenderer spl = transform.Find ("item").GetComponent<SpriteRenderer>();
        txtDay.Text = strDay;
        // "rt" picks the sprite source. "itm" and "he" go through HeroDataBase, while "d", "m",
        // "en" and "aen" copy the sprite from a scene object under special_item. Any other value
        // leaves the prefab's sprite.
        string key = js ["rt"].ToString ();
        if (key.Equals ("itm")) {
            string s = js ["itid"].ToString();
            spl.sprite = HeroDataBase.Item(s).GetItemSprite();
        }
        if (key.Equals ("he")) {
            string s = "he" + js ["hid"].ToString();
            spl.sprite = HeroDataBase.CharData(s).GetCharIcon();
        }
        if (key.Equals ("d")) {
            spl.sprite = GameObject.Find ("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
        }
        if (key.Equals ("m")) {
            spl.sprite = GameObject.Find ("special_item/money").GetComponent<SpriteRenderer>().sprite;
        }
        if (key.Equals ("en")) {
            spl.sprite = GameObject.Find ("special_item/energy").GetComponent<SpriteRenderer>().sprite;
        }
        if (key.Equals ("aen")) {
            spl.sprite = GameObject.Find ("special_item/arena").GetComponent<SpriteRenderer>().sprite;
        }
        // Status 0 clears the text and flag, and 1 marks the tile cleared with upper-case text.
        // Any other value leaves both as they were.
        int nStatus = int.Parse (js ["status"].ToString ());
        if (nStatus == 0) {
            txtClear.Text = string.Empty;
            m_bCleared = false;
        } else if (nStatus == 1) {
            txtClear.Text = GameUtil.TEXT("daily_login_clear").ToUpper();
            m_bCleared = true;
        }
        txtEa.Text = js ["n"].ToString ();

    }

    /// <summary>
    /// Uses txtClear from Init, so Init must run first.
    /// </summary>
    internal void ShowClearAnimation()
    {
        txtClear.GetComponent<Animator> ().Play ("clear");
    }

    /// <summary>
    /// Returns the full world height of the bg sprite's bounds, not a bottom coordinate.
    /// </summary>
    internal float Bottom()
    {
        m_splUse = transform.Find ("bg").GetComponent<SpriteRenderer>();
        return m_splUse.bounds.size.y;
    }
}
