/*
 * Shows a popup for a single reward and destroys itself when the OK button is pressed. Content
 * arrives in one of two ways. In the first, SetGameItemData stores a GameItemData before Start,
 * and Start fills the panel from it. In the second, SetItemData fills the panel straight away for
 * a typed reward and sets bSetOtherItm, so Start leaves the content alone. Both ways play the same
 * two sounds. ChangeLayers moves the whole popup, children included, onto one layer.
 */
using UnityEngine;

public partial class CraftItemDisplay : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		
	}
	
	// Use this for initialization
	void Start ()
	{
		btOK = transform.Find("item_detail/bt_yes").GetComponent<HudInput>();
		mItemName = transform.Find("item_detail/text_name").GetComponent<TypogenicText>();
		mTextDetail = transform.Find("item_detail/text_detail").GetComponent<TypogenicText>();
		mSprRIcon = transform.Find("item_detail/item_sprite").GetComponent<SpriteRenderer>();
		mStarShow = transform.Find("item_detail/item_sprite/star").GetComponent<StarShow>();
		// On the SetGameItemData path, mItmData must already be set here, because it is read
		// without a null check.
		if(!bSetOtherItm)
		{
			mSprRIcon.sprite = mItmData.GetItemSprite();
			mItemName.Text = mItmData.Title.ToUpper();
			mStarShow.ShowStar(mItmData.Star());
			mTextDetail.Text = GameUtil.TEXT("got_new_item").ToUpper();
		}
		
		
		btOK.SetMouseUpCallback(OnBtOK);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnBtOK(GameObject go)
	{
		// The optional OK callback runs before the popup is destroyed.
		if(m_cbOK != null)
		{
			m_cbOK();
		}
		Destroy(this.gameObject);
	}
	
	public void SetGameItemData(GameItemData gIData)
	{
		mItmData = gIData;
		SceneManage.PlaySound("firework",false);
		SceneManage.PlaySound("gift_item",false);
	}
	
	/// <summary>
	/// Looks up its own child references instead of waiting for Start, because it can be called
	/// before Start runs. The star and count labels start hidden, and only the branch that matches
	/// strType shows them.
	/// </summary>
	public void SetItemData(string strType, string strID,int nNum = 0)
	{
		bSetOtherItm = true;
		mItemName = transform.Find("item_detail/text_name").GetComponent<TypogenicText>();
		mTextDetail = transform.Find("item_detail/text_detail").GetComponent<TypogenicText>();
		mSprRIcon = transform.Find("item_detail/item_sprite").GetComponent<SpriteRenderer>();
		mStarShow = transform.Find("item_detail/item_sprite/star").GetComponent<StarShow>();
		mTextNum = transform.Find("item_detail/item_sprite/text_num").GetComponent<TypogenicText>();
		
		mStarShow.gameObject.SetActive(false);
		mTextNum.gameObject.SetActive(false);
		
		// Every check below is a separate if, so at most one matches. An unknown strType leaves
		// the texts and sprite untouched, but the sounds at the end still play.
		if(strType.Equals("item"))
		{
			GameItemData gItemnew = HeroDataBase.Item(strID);
			
			mSprRIcon.sprite = gItemnew.GetItemSprite();
			mItemName.Text = gItemnew.Title.ToUpper();
			mStarShow.ShowStar(gItemnew.Star());
			mStarShow.gameObject.SetActive(true);
			mTextDetail.Text = GameUtil.TEXT("got_new_item").ToUpper();
			
			// A positive nNum shows a count such as "X 5". A zero or negative nNum leaves the
			// count hidden.
			if(nNum > 0)
			{
				mTextNum.Text = "X "+nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("hero"))
		{
			// Character IDs are stored with a "he" prefix, so ID "12" is looked up as "he12".
			string strHeroID = "he"+strID;
			GameCharacterData gCharData = HeroDataBase.CharData(strHeroID);
			
			mSprRIcon.sprite = gCharData.GetCharIcon();
			mItemName.Text = gCharData.Title.ToUpper();
			mTextDetail.Text = GameUtil.TEXT("got_new_hero").ToUpper();
		}
		
		if(strType.Equals("gems"))
		{
			mItemName.Text = GameUtil.TEXT("DIAMONDS").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME DIAMONDS").ToUpper();
			// Currency icons are copied from scene objects under "special_item", so those objects
			// must exist in the loaded scene.
			mSprRIcon.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
			if(nNum > 0)
			{
				mTextNum.Text = "X "+nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("money"))
		{
			mItemName.Text = GameUtil.TEXT("GOLD").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME GOLD").ToUpper();
			mSprRIcon.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
			
			if(nNum > 0)
			{
				mTextNum.Text = "X "+nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("player_en"))
		{
			mItemName.Text = GameUtil.TEXT("ENERGY").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME ENERGY").ToUpper();
			mSprRIcon.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
			if(nNum > 0)
			{
				mTextNum.Text = "X "+nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("arena_en"))
		{
			mItemName.Text = GameUtil.TEXT("ARENA ENERGY").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME ARENA ENERGIES").ToUpper();
			mSprRIcon.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
			
			if(nNum > 0)
			{
				mTextNum.Text = "X "+nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("social"))
		{
			mItemName.Text = GameUtil.TEXT("SOCIAL POINT").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME SOCIAL POINTS").ToUpper();
			mSprRIcon.sprite = GameObject.Find("special_item/social").GetComponent<SpriteRenderer>().sprite;
			if(nNum > 0)
			{
				mTextNum.Text = "X "+nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		
		if(strType.Equals("arena_point"))
		{
			mItemName.Text = GameUtil.TEXT("ARENA POINT").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("you_got_some_arena_point").ToUpper();
			mSprRIcon.sprite = GameObject.Find("special_item/arenap").GetComponent<SpriteRenderer>().sprite;
			if(nNum > 0)
			{
				mTextNum.Text = "X "+nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("guild_point"))
		{
			mItemName.Text = GameUtil.TEXT("guild_info_guild_point").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("you_got_some_guild_point").ToUpper();
			mSprRIcon.sprite = GameObject.Find("special_item/guild_point").GetComponent<SpriteRenderer>().sprite;
			if(nNum > 0)
			{
				mTextNum.Text = "X "+nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("my_guild_point"))
		{
			mItemName.Text = GameUtil.TEXT("guild_info_my_guild_point").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("you_got_some_personal_guild_point").ToUpper();
			mSprRIcon.sprite = GameObject.Find("special_item/my_guild_point").GetComponent<SpriteRenderer>().sprite;
			if(nNum > 0)
			{
				mTextNum.Text = "X "+nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		SceneManage.PlaySound("firework",false);
		SceneManage.PlaySound("gift_item",false);
		
	}

	public void ChangeLayers(int nLayer)
	{
		ChangeLayersRecursively(transform,nLayer);
	}
	
	/// <summary>
	/// Sets the layer on trans, then recurses into each child, so every descendant ends up on
	/// nLayer.
	/// </summary>
	public void ChangeLayersRecursively(Transform trans, int nLayer)
	{
		trans.gameObject.layer = nLayer;
		
		foreach(Transform t in trans)
			ChangeLayersRecursively(t,nLayer);
	}
	
}
