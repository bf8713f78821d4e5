/*
 * Shows a received-reward popup: an icon, a title, detail text, an optional row of stars and a
 * count, and one chest graphic, closed with an OK button. There are two setup paths.
 * SetGameItemData stores an item for Start to show. SetItemData sets bSetOtherItm and fills the
 * view itself, so Start skips its own fill. Either setter has to run before Start, because Start
 * reads mItmData and bSetOtherItm when it runs. Pressing OK runs the callback given to SetOkCB, if
 * there is one, and then destroys the popup.
 */
using UnityEngine;

public partial class ChestItemDisplay : MonoBehaviour
{
	// Use this for initialization
	void Awake()
    {
    }
	void Start () 
    {
		// These lookups repeat the ones in SetItemData, which may run before Start and needs the
		// references sooner. Each path must exist under this object; a missing child makes Find
		// return null, and the following access throws.
		btOK 		= transform.Find("item_detail/bt_yes").GetComponent<HudInput>();
		mItemName 	= transform.Find("item_detail/text_name").GetComponent<TypogenicText>();
		mTextDetail = transform.Find("item_detail/text_detail").GetComponent<TypogenicText>();
		mSprRIcon 	= transform.Find("item_detail/item_sprite").GetComponent<SpriteRenderer>();
        mStarShow   = transform.Find("item_detail/item_sprite/star").GetComponent<StarShow>();
        m_gCraftChest = transform.Find("all_chestMove/allChest/craftChest").gameObject;
        m_gUltimateCraftChest = transform.Find("all_chestMove/allChest/ultimateCraftChest").gameObject;
        m_gitemChestA = transform.Find("all_chestMove/allChest/itemChestA").gameObject;
        m_gitemChestB = transform.Find("all_chestMove/allChest/itemChestB").gameObject;
        m_gitemChestC = transform.Find("all_chestMove/allChest/itemChestC").gameObject;
        m_gitemChestD = transform.Find("all_chestMove/allChest/itemChestD").gameObject;
        m_gUltimateEquipmentChest = transform.Find("all_chestMove/allChest/ultimateEquipmentChest").gameObject;
        m_gGuildChest = transform.Find("all_chestMove/allChest/guildChest").gameObject;

        // On this path mItmData must already hold an item from SetGameItemData, or the dereference
        // fails.
        if (!bSetOtherItm)
        {
            mSprRIcon.sprite = mItmData.GetItemSprite();
            mItemName.Text = mItmData.Title.ToUpper();
            mStarShow.ShowStar(mItmData.Star());

            mTextDetail.Text = GameUtil.TEXT("got_new_item").ToUpper();
        }


		// The callback is registered only here, so the button has no handler until Start has run.
		btOK.SetMouseUpCallback(OnBtOK);

	}
    void Update () 
    {
        
	}
	void OnBtOK(GameObject go)
	{      
        // The callback runs before the object is destroyed, so it can still read this popup's
        // state. With no callback set, the popup just closes.
        if (m_cbOK != null)
        {
            m_cbOK();
        }
        Destroy(gameObject);
	}

    public void SetOkCB(System.Action CBOK)
    {
        m_cbOK = CBOK;
    }
    /// <summary>
    /// Only stores the item for Start to show and plays the sounds. Start runs once, so calling
    /// this after Start leaves the display unchanged.
    /// </summary>
    public void SetGameItemData(GameItemData gIData)
    {
        mItmData = gIData;
        SceneManage.PlaySound("firework");
        SceneManage.PlaySound("gift_item");
    }

    // strID : item id, pow id, etc...
    // strChestId : 상자의 아이템 id
    public void SetItemData(string strType,string strID, string strChestId, int nNum = 0)
    {
        // item, hero, gems, money, player_en, arena_en, social, arena_point

        bSetOtherItm = true;
        // Finds every child itself because this can run before Start. bSetOtherItm is already set,
        // so Start will not overwrite what is filled here.
        mItemName = transform.Find("item_detail/text_name").GetComponent<TypogenicText>();
		mTextDetail = transform.Find("item_detail/text_detail").GetComponent<TypogenicText>();
		mSprRIcon = transform.Find("item_detail/item_sprite").GetComponent<SpriteRenderer>();
        mStarShow   = transform.Find("item_detail/item_sprite/star").GetComponent<StarShow>();
        mTextNum    = transform.Find("item_detail/item_sprite/text_num").GetComponent<TypogenicText>();
        m_gCraftChest = transform.Find("all_chestMove/allChest/craftChest").gameObject;
        m_gUltimateCraftChest = transform.Find("all_chestMove/allChest/ultimateCraftChest").gameObject;
        m_gitemChestA = transform.Find("all_chestMove/allChest/itemChestA").gameObject;
        m_gitemChestB = transform.Find("all_chestMove/allChest/itemChestB").gameObject;
        m_gitemChestC = transform.Find("all_chestMove/allChest/itemChestC").gameObject;
        m_gitemChestD = transform.Find("all_chestMove/allChest/itemChestD").gameObject;
        m_gUltimateEquipmentChest = transform.Find("all_chestMove/allChest/ultimateEquipmentChest").gameObject;
        m_gGuildChest = transform.Find("all_chestMove/allChest/guildChest").gameObject;

        // All chest graphics, the stars and the count start hidden, so only the parts the matching
        // type turns on stay visible. An unrecognised strType leaves the icon and the texts as
        // they were.
        m_gCraftChest.SetActive(false);
        m_gUltimateCraftChest.SetActive(false);
        m_gitemChestA.SetActive(false);
        m_gitemChestB.SetActive(false);
        m_gitemChestC.SetActive(false);
        m_gitemChestD.SetActive(false);
        m_gUltimateEquipmentChest.SetActive(false);
        m_gGuildChest.SetActive(false);
        mStarShow.gameObject.SetActive(false);
        mTextNum.gameObject.SetActive(false);

        // The type checks are separate ifs, not an else-if chain, but the strings differ, so at
        // most one branch runs. Only "item" shows stars.
        if (strType.Equals("item"))
        {
            GameItemData gIData = HeroDataBase.Item(strID);
            mSprRIcon.sprite = gIData.GetItemSprite();
            mItemName.Text = gIData.Title.ToUpper();
            mStarShow.ShowStar(gIData.Star());
            mStarShow.gameObject.SetActive(true);
            mTextDetail.Text = GameUtil.TEXT("got_new_item").ToUpper();
            // A count of zero or less keeps the count hidden. For nNum 5 the label reads "X 5".
            // Each branch below follows the same rule.
            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }        
        if (strType.Equals("hero"))
        {
            // Hero ids are looked up with a "he" prefix, so strID "12" becomes "he12".
            string charid = "he" + strID;
            mSprRIcon.sprite = HeroDataBase.CharData(charid).GetCharIcon();
            mItemName.Text = HeroDataBase.CharData(charid).Title.ToUpper();
            mTextDetail.Text = GameUtil.TEXT("got_new_hero").ToUpper();
        }
        if (strType.Equals("gems"))
        {
            mItemName.Text = GameUtil.TEXT("DIAMONDS").ToUpper();
            mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME DIAMONDS").ToUpper();
            // Currency icons are copied from sprites under an object named "special_item", found
            // anywhere in the scene, and it must exist when this runs.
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
            // Here strID carries the point amount, not an id. It is parsed as an int, so
            // non-numeric text throws, then formatted by GameUtil.COMMA_NUM. The detail text size
            // is doubled to show the number large.
            mTextDetail.Text = GameUtil.COMMA_NUM(int.Parse(strID));
            mTextDetail.Size = mTextDetail.Size * 2;
            mSprRIcon.sprite = GameObject.Find("special_item/arenap").GetComponent<SpriteRenderer>().sprite;

            if (nNum > 0)
            {
                mTextNum.Text = "X " + nNum;
                mTextNum.gameObject.SetActive(true);
            }
        }


        // strChestId is looked up as an item for every type. Its sprite name picks which one of
        // the eight chest graphics to show; a name that matches none leaves all chests hidden.
        string strSptName = HeroDataBase.Item(strChestId).SpriteName;
        if (strSptName.Equals("it0011CCT"))
        {
            m_gCraftChest.SetActive(true);
        }
        else if(strSptName.Equals("it0012UCT"))
        {
            m_gUltimateCraftChest.SetActive(true);
        }
        else if (strSptName.Equals("it0013ICD"))
        {
            m_gitemChestA.SetActive(true);
        }
        else if (strSptName.Equals("it0013ICC"))
        {
            m_gitemChestB.SetActive(true);
        }
        else if (strSptName.Equals("it0013ICB"))
        {
            m_gitemChestC.SetActive(true);
        }
        else if (strSptName.Equals("it0013ICA"))
        {
            m_gitemChestD.SetActive(true);
        }
        else if (strSptName.Equals("it0017UEC"))
        {
            m_gUltimateEquipmentChest.SetActive(true);
        }
        else if (strSptName.Equals("it0018GUC"))
        {
            m_gGuildChest.SetActive(true);
        }

        SceneManage.PlaySound("firework");
        SceneManage.PlaySound("gift_item");
    }

    public void ChangeLayers( int nLayer )
    {
        ChangeLayersRecursively(transform,nLayer);
    }
    /// <summary>
    /// Sets the layer on trans and then recurses into each child, depth first, so the whole subtree
    /// ends up on nLayer.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, int nLayer )
    {
        trans.gameObject.layer = nLayer; 
        foreach ( Transform child in trans )
        {
            ChangeLayersRecursively(child, nLayer);
        }
    }

}
