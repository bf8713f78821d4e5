/*
 * Shows a reward popup for an item, hero or currency pack laid out under a fixed child hierarchy,
 * and closes it through an OK button. A caller fills it in one of two ways: SetGameItemData stores
 * an item that Start then displays, or SetItemData looks up the child components itself and fills
 * them at once, setting a flag so that Start leaves them alone. Both paths play the same two
 * sounds, and pressing OK runs the optional callback from SetOkCB and then destroys the popup.
 */
using UnityEngine;

public class ChestItemDisplay : MonoBehaviour
{

	// Use this for initialization
	void Awake()
	{

	}

	/// <summary>
	/// Child lookups use fixed paths, so renaming any node under item_detail breaks them. Start
	/// runs before the first frame, after any SetItemData call made right after instantiation,
	/// which is why the bSetOtherItm check below is needed.
	/// </summary>
	void Start()
	{
		btOK = transform.Find("item_detail/bt_yes").GetComponent<HudInput>();

		mItemName = transform.Find("item_detail/text_name").GetComponent<TypogenicText>();
		mTextDetail = transform.Find("item_detail/text_detail").GetComponent<TypogenicText>();
		mSprRIcon = transform.Find("item_detail/item_sprite").GetComponent<SpriteRenderer>();
		mStarShow = transform.Find("item_detail/item_sprite/star").GetComponent<StarShow>();
		
		GameObject baoxiangMove = transform.Find("all_chestMove").gameObject;
		if(baoxiangMove != null) {
			baoxiangMove.SetActive(false);
		}
		
		// On this path mItmData must already have been set by SetGameItemData, or there is nothing
		// to read.
		if(!bSetOtherItm) {
			mSprRIcon.sprite = mItmData.GetItemSprite();
			mItemName.Text = mItmData.Title.ToUpper();
			mStarShow.ShowStar(mItmData.Star());
			mTextDetail.Text = GameUtil.TEXT("got_new_item").ToUpper();
		}

		btOK.SetMouseUpCallback(OnBtOK);
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// The callback runs before Destroy, so it still sees this popup alive; Unity carries out the
	/// Destroy at the end of the frame.
	/// </summary>
	void OnBtOK(GameObject go)
	{
		if(m_cbOK != null) {
			m_cbOK();
		}
		Destroy(gameObject);
	}

	public void SetOkCB(System.Action CBOK)
	{
		m_cbOK = CBOK;
	}

	public void SetGameItemData(GameItemData gIData)
	{
		mItmData = gIData;
		SceneManage.PlaySound("firework");
		SceneManage.PlaySound("gift_item");
	}
	
	/// <summary>
	/// Finds its own components instead of relying on Start, because it is normally called before
	/// Start has run. strType picks a branch by exact match, and an unknown type leaves the text
	/// and icon unchanged. Only positive values of nNum show as "X n".
	/// </summary>
	public void SetItemData(string strType,string strID,string strChestId,int nNum = 0)
	{
		bSetOtherItm = true;

		mItemName = transform.Find("item_detail/text_name").GetComponent<TypogenicText>();
		mTextDetail = transform.Find("item_detail/text_detail").GetComponent<TypogenicText>();
		mSprRIcon = transform.Find("item_detail/item_sprite").GetComponent<SpriteRenderer>();
		mStarShow = transform.Find("item_detail/item_sprite/star").GetComponent<StarShow>();
		mTextNum = transform.Find("item_detail/item_sprite/text_num").GetComponent<TypogenicText>();
		
		GameObject baoxiangMove = transform.Find("all_chestMove").gameObject;
		if(baoxiangMove != null) {
			baoxiangMove.SetActive(false);
		}

		// Both are hidden first so that only the branches that use them turn them back on; hero
		// and currency rewards never show stars.
		mStarShow.gameObject.SetActive(false);
		mTextNum.gameObject.SetActive(false);
		
		if(strType.Equals("item")) {
			var item = HeroDataBase.Item(strID);
			mSprRIcon.sprite = item.GetItemSprite();
			mItemName.Text = item.Title.ToUpper();
			mStarShow.ShowStar(item.Star());
			mStarShow.gameObject.SetActive(true);
			mTextDetail.Text = GameUtil.TEXT("got_new_item").ToUpper();

			if(nNum > 0) {
				mTextNum.Text = "X " + nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("hero")) {
			// Hero IDs carry a "he" prefix, so strID "12" looks up character "he12".
			string strCharID = "he" + strID;
			mSprRIcon.sprite = HeroDataBase.CharData(strCharID).GetCharIcon();
			mItemName.Text = HeroDataBase.CharData(strCharID).Title.ToUpper();
			mTextDetail.Text = GameUtil.TEXT("got_new_hero").ToUpper();
		}
		
		if(strType.Equals("gems")) {
			mItemName.Text = GameUtil.TEXT("DIAMONDS").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME DIAMONDS").ToUpper();

			// Currency icons are copied from sprites of objects under special_item found anywhere
			// in the scene, so those objects must exist when this runs.
			mSprRIcon.sprite = GameObject.Find("special_item/diamond").GetComponent<SpriteRenderer>().sprite;
			
			if(nNum > 0) {
				mTextNum.Text = "X " + nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("money")) {
			mItemName.Text = GameUtil.TEXT("GOLD").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME GOLD").ToUpper();

			mSprRIcon.sprite = GameObject.Find("special_item/money").GetComponent<SpriteRenderer>().sprite;
			
			if(nNum > 0) {
				mTextNum.Text = "X " + nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("player_en")) {
			mItemName.Text = GameUtil.TEXT("ENERGY").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME ENERGY").ToUpper();

			mSprRIcon.sprite = GameObject.Find("special_item/energy").GetComponent<SpriteRenderer>().sprite;
			
			if(nNum > 0) {
				mTextNum.Text = "X " + nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}

		if(strType.Equals("arena_en")) {
			mItemName.Text = GameUtil.TEXT("ARENA ENERGY").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME ARENA ENERGIES").ToUpper();

			mSprRIcon.sprite = GameObject.Find("special_item/arena").GetComponent<SpriteRenderer>().sprite;
			
			if(nNum > 0) {
				mTextNum.Text = "X " + nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}
		
		if(strType.Equals("social")) {
			mItemName.Text = GameUtil.TEXT("SOCIAL POINT").ToUpper();
			mTextDetail.Text = GameUtil.TEXT("YOU GOT SOME SOCIAL POINTS").ToUpper();

			mSprRIcon.sprite = GameObject.Find("special_item/social").GetComponent<SpriteRenderer>().sprite;
			
			if(nNum > 0) {
				mTextNum.Text = "X " + nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}

		if(strType.Equals("arena_point")) {
			mItemName.Text = GameUtil.TEXT("ARENA POINT").ToUpper();

			// Here strID holds the point amount, not an ID: it is parsed as an integer for
			// GameUtil.COMMA_NUM, and the detail text is drawn at twice its size to show the
			// number.
			mTextDetail.Text = GameUtil.COMMA_NUM(int.Parse(strID));
			mTextDetail.Size = mTextDetail.Size*2f;

			mSprRIcon.sprite = GameObject.Find("special_item/arenap").GetComponent<SpriteRenderer>().sprite;
			
			if(nNum > 0) {
				mTextNum.Text = "X " + nNum;
				mTextNum.gameObject.SetActive(true);
			}
		}

		SceneManage.PlaySound("firework");
		SceneManage.PlaySound("gift_item");
	}

	public void ChangeLayers(int nLayer)
	{
		ChangeLayersRecursively(transform, nLayer);
	}

	/// <summary>
	/// Sets the layer on trans and then on every descendant, depth first, so the whole popup
	/// renders through the camera that draws nLayer.
	/// </summary>
	public void ChangeLayersRecursively(Transform trans, int nLayer)
	{
		trans.gameObject.layer = nLayer;
		foreach(Transform child in trans)
			ChangeLayersRecursively(child, nLayer);
	}

	HudInput btOK;
	SpriteRenderer mSprRIcon;
	TypogenicText mItemName;
	TypogenicText mTextDetail;
	TypogenicText mTextNum;
	GameItemData mItmData;
	StarShow mStarShow;
	/// <summary>
	/// Set only by SetItemData; it tells Start not to overwrite the display from mItmData.
	/// </summary>
	bool bSetOtherItm = false;
	public System.Action m_cbOK;
}
