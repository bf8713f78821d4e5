/*
 * Shows a reward popup in one of two ways. SetGameItemData stores an item, plays the reward
 * sounds, and leaves Start to fill the name, icon, stars and text from it. SetItemData looks up
 * the children itself and fills them at once for a reward type string, and sets bSetOtherItm so
 * Start skips the item fill. The OK button runs the optional m_cbOK and then destroys the popup.
 */
using UnityEngine;

public class CraftItemDisplay : MonoBehaviour
{
     
    HudInput btOK;
    SpriteRenderer mSprRIcon;
    TypogenicText mItemName;
    TypogenicText mTextDetail;
    TypogenicText mTextNum;
    GameItemData mItmData = null;
    StarShow mStarShow;

    /// <summary>
    /// Set by SetItemData so that Start does not overwrite its fields with mItmData.
    /// </summary>
    bool bSetOtherItm = false;

    /// <summary>
    /// Optional, and invoked just before the popup is destroyed.
    /// </summary>
    public System.Action m_cbOK;
	// Use this for initialization
    void Awake()
    {
    }
	void Start () {
        btOK = transform.Find("item_detail/bt_yes").GetComponent<HudInput>();
        mItemName = transform.Find("item_detail/text_name").GetComponent<TypogenicText>();
        mTextDetail = transform.Find("item_detail/text_detail").GetComponent<TypogenicText>();
        mSprRIcon = transform.Find("item_detail/item_sprite").GetComponent<SpriteRenderer>();
        mStarShow = transform.Find("item_detail/item_sprite/star").GetComponent<StarShow>();
        // On this path mItmData must already be set through SetGameItemData before Start runs.
        if (!bSetOtherItm)
        {
            mSprRIcon.sprite = mItmData.GetItemSprite();
            mItemName.Text = mItmData.Title.ToUpper();
            mStarShow.ShowStar(mItmData.Star());
            mTextDetail.Text = GameUtil.TEXT("got_new_item").ToUpper();
        }
        
        btOK.SetMouseUpCallback(OnBtOK);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    private void OnBtOK(GameObject go)
    {
        if (m_cbOK != null)
            m_cbOK();
        Destroy(gameObject);
    }
    /// <summary>
    /// The sounds play when the data is set, not when Start fills the fields.
    /// </summary>
    public void SetGameItemData(GameItemData gIData)
    {
        mItmData = gIData;
        SceneManage.PlaySound("firework",false);
        SceneManage.PlaySound("gift_item",false);
    }
    /// <summary>
    /// strType selects the reward kind. An unknown type only hides the star and count and still
    /// plays the sounds, leaving the prefab's texts and icon. A count shows as "X n" only when nNum
    /// &gt; 0, so 5 gives "X 5" and the default 0 shows no count.
    /// </summary>
    public void SetItemData(string strType, string strID, int nNum=0)
    {
        bSetOtherItm = true;

        // Children are looked up here because this can run before Start does.
        mItemName = transform.Find("item_detail/text_name").GetComponent<TypogenicText>();
        mTextDetail = transform.Find("item_detail/text_detail").GetComponent<TypogenicText>();
        mSprRIcon = transform.Find("item_detail/item_sprite").GetComponent<SpriteRenderer>();
        mStarShow = transform.Find("item_detail/item_sprite/star").GetComponent<StarShow>();
        mTextNum = transform.Find("item_detail/item_sprite/text_num").GetComponent<TypogenicText>(); 
        // Both are hidden up front, and only the branch matched below shows them again.
        mStarShow.gameObject.SetActive(false);
        mTextNum.gameObject.SetActive(false);
        if (strType.Equals("item"))
        {
            GameItemData m_gio = HeroDataBase.Item(strID);
            mSprRIcon.sprite = m_gio.GetItemSprite();
            mItemName.Text = m_gio.Title.ToUpper();

            mStarShow.ShowStar(m_gio.Star());
            mStarShow.gameObject.SetActive(true);

            mTextDetail.Text = GameUtil.TEXT("got_new_item").ToUpper();

            if (nNum > 0)
            {
                mTextNum.Text = "X "+nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }
        if (strType.Equals("hero"))
        {
            // Hero ids get the "he" prefix, so "12" looks up "he12".
            string strIDUse = "he" + strID;
            mSprRIcon.sprite = HeroDataBase.CharData(strIDUse).GetCharIcon();
            mItemName.Text = HeroDataBase.CharData(strIDUse).Title.ToUpper();
            mTextDetail.Text = GameUtil.TEXT("got_new_hero").ToUpper();
        }
        if(strType.Equals("gems"))
        {
            mItemName.Text = GameUtil.TEXT("DIAMONDS").ToUpper();
            mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME DIAMONDS").ToUpper();
            // GameObject.Find returns only active objects, so an active "special_item/diamond"
            // must exist in the scene. The other currency branches below rely on their own
            // special_item children in the same way.
            mSprRIcon.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;

            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }
        if (strType.Equals("money"))
        {
            mItemName.Text = GameUtil.TEXT("GOLD").ToUpper();
            mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME GOLD").ToUpper();
            mSprRIcon.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;

            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }
        if (strType.Equals("player_en"))
        {
            mItemName.Text = GameUtil.TEXT("ENERGY").ToUpper();
            mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME ENERGY").ToUpper();
            mSprRIcon.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;

            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }

        if (strType.Equals("arena_en"))
        {
            mItemName.Text = GameUtil.TEXT("ARENA ENERGY").ToUpper();
            mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME ARENA ENERGIES").ToUpper();
            mSprRIcon.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;

            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }
        if (strType.Equals("social"))
        {
            mItemName.Text = GameUtil.TEXT("SOCIAL POINT").ToUpper();
            mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME SOCIAL POINTS").ToUpper();
            mSprRIcon.sprite = GameObject.Find("special_item/social").GetComponent<SpriteRenderer>().sprite;

            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }
        if (strType.Equals("arena_point"))
        {
            mItemName.Text = GameUtil.TEXT("ARENA POINT").ToUpper();
            mTextDetail.Text = GameUtil.TEXT("you_got_some_arena_point").ToUpper();
            mSprRIcon.sprite = GameObject.Find("special_item/arenap").GetComponent<SpriteRenderer>().sprite;

            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }
        if (strType.Equals("guild_point"))
        {
            mItemName.Text = GameUtil.TEXT("guild_info_guild_point").ToUpper();
            mTextDetail.Text = GameUtil.TEXT("you_got_some_guild_point").ToUpper();
            mSprRIcon.sprite = GameObject.Find("special_item/guild_point").GetComponent<SpriteRenderer>().sprite;

            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }
        if (strType.Equals("my_guild_point"))
        {
            mItemName.Text = GameUtil.TEXT("guild_info_my_guild_point").ToUpper();
            mTextDetail.Text = GameUtil.TEXT("you_got_some_personal_guild_point").ToUpper();
            mSprRIcon.sprite = GameObject.Find("special_item/my_guild_point").GetComponent<SpriteRenderer>().sprite;

            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }
        
        
        // These sounds play for every type, known or not.
        SceneManage.PlaySound("firework", false);
        SceneManage.PlaySound("gift_item", false);
    }
    public void ChangeLayers(int nLayer)
    {
        ChangeLayersRecursively(transform, nLayer);
    }
    /// <summary>
    /// This sets the layer on trans and then on every descendant, depth first.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, int nLayer)
    {
        trans.gameObject.layer = nLayer;
        foreach (Transform chTrans in trans)
        {
            ChangeLayersRecursively(chTrans, nLayer);
        }
    }
}
