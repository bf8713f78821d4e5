/*
 * Post-battle chest screen: it fills the item slots from the static drop list, waits for a click
 * to open the chest, then reveals the items and offers replay, next and home buttons. A static
 * flag picks the underworld chest layout, which has no replay button. The chest's ChestItem gets a
 * reference to this scene so it can call ShowItem.
 */
using System;
using UnityEngine;

public partial class SceneItemDrop : MonoBehaviour
{
	private GameObject objOpenItem;

	private GameObject objResultItem;

	private GameObject gFireWork;

	private int nNumItem;

	private string[] strItemId;

	private HudInput m_btReplay;

	private HudInput m_btNext;

	private HudInput m_btHome;

	private Animator mAnimateChest;

	private Animator mAnimateItem;

	private void Start()
	{
		if (!ABLoader.IsReady())
		{
			return;
		}
		objResultItem = GameObject.Find("resultItem");
		// The layout not chosen is deactivated, so only one chest group can be found or shown.
		if (!m_bBattleUnderWorld)
		{
			objOpenItem = GameObject.Find("openItem");
			GameObject.Find("openItem_underworld").SetActive(false);
		}
		else
		{
			objOpenItem = GameObject.Find("openItem_underworld");
			GameObject.Find("openItem").SetActive(false);
		}
		gFireWork = GameObject.Find("fireWorkEffect");
		gFireWork.SetActive(false);
		if (jsItmDrop != null)
		{
			// Item i fills the slot named "item_(i+1)", so the first drop goes into item_1, and
			// the layout needs at least as many slots as there are drops.
			nNumItem = jsItmDrop.Count;
			strItemId = new string[nNumItem];
			for (int i = 0; i < nNumItem; i++)
			{
				LitJson.JsonData jsonData = jsItmDrop[i];
				strItemId[i] = jsonData["item_id"].ToString();
				SpriteRenderer srItem = objOpenItem.transform.Find("item_" + (i + 1) + "/item").GetComponent<SpriteRenderer>();
				StarShow starShow = objOpenItem.transform.Find("item_" + (i + 1) + "/item/star").GetComponent<StarShow>();
				TypogenicText txtTitle = objOpenItem.transform.Find("item_" + (i + 1) + "/itemtext").GetComponent<TypogenicText>();
				TypogenicText txtAttribute = objOpenItem.transform.Find("item_" + (i + 1) + "/attributetext").GetComponent<TypogenicText>();
				GameItemData gameItemData = HeroDataBase.Item(strItemId[i]);
				starShow.ShowStar(gameItemData.Star());
				srItem.sprite = gameItemData.GetItemSprite();
				txtTitle.Text = gameItemData.Title.ToUpper();
				txtAttribute.Text = gameItemData.GetAttributeShowValue(false, true).ToUpper();
			}
		}
		// Deactivated only after its children have been looked up, because GameObject.Find skips
		// inactive objects but Transform.Find does not.
		objOpenItem.SetActive(false);
		mAnimateChest = objResultItem.transform.Find("chestAll/chest").GetComponent<Animator>();
		mAnimateChest.GetComponent<ChestItem>().pScene = this;
		mAnimateItem = objOpenItem.GetComponent<Animator>();
		if (!m_bBattleUnderWorld)
		{
			m_btReplay = objOpenItem.transform.Find("ReplayButton/ReplayButton").GetComponent<HudInput>();
			m_btReplay.SetMouseUpCallback(OnClick);
		}
		m_btNext = objOpenItem.transform.Find("NextButton/NextButton").GetComponent<HudInput>();
		m_btHome = objOpenItem.transform.Find("HomeButton/HomeButton").GetComponent<HudInput>();
		m_btNext.SetMouseUpCallback(OnClick);
		m_btHome.SetMouseUpCallback(OnClick);
		SceneManage.m_bMainSceneInit = true;
		StoryRuntime.Get().RunStory();
		m_nState = 0;
	}

	private void Update()
	{
		// Counts time even while the screen is fading in, so the 0.5 s click guard can already
		// have passed when the result appears.
		m_fTime += Time.deltaTime;
		if (!ABLoader.IsReady() || SceneManage.m_bShowFadeIn)
		{
			return;
		}
		// State 0 lasts exactly one ready frame, the one that shows the chest.
		if (m_nState == 0)
		{
			objResultItem.SetActive(true);
			m_nState = 1;
		}
		else if (m_fTime > 0.5f && Input.GetMouseButtonDown(0))
		{
			mAnimateChest.Play("chestOpen");
			StorySystem.SendGameMessage("open_chest");
			m_nState = 2;
		}
		StoryRuntime.Get().Update();
	}

	private void OnClick(GameObject go)
	{
		if (go.name.Equals("ReplayButton"))
		{
			StorySystem.SendGameMessage("battle_item_result_end");
			// A non-empty origin scene wins; otherwise Replay sets the retry flag before going to
			// the area map, which Next does not do.
			if (!SceneBattle.s_strFromScene.Equals(string.Empty))
			{
				SceneManage.SetNextSceneNameFade(SceneBattle.s_strFromScene, true);
			}
			else
			{
				SceneAreaMap.s_bRetry = true;
				SceneManage.SetNextSceneNameFade("SceneAreaMap", true);
			}
		}
		if (go.name.Equals("NextButton"))
		{
			StorySystem.SendGameMessage("battle_item_result_end");
			if (!SceneBattle.s_strFromScene.Equals(string.Empty))
			{
				SceneManage.SetNextSceneNameFade(SceneBattle.s_strFromScene, true);
			}
			else
			{
				SceneManage.SetNextSceneNameFade("SceneAreaMap", true);
			}
		}
		if (go.name.Equals("HomeButton"))
		{
			StorySystem.SendGameMessage("battle_item_result_end");
			SceneManage.SetNextSceneNameFade("ScenePrepareS", true);
		}
	}

	private void OnDestroy()
	{
		// Leaving this scene clears all sounds, unloads every asset bundle and runs a full garbage
		// collection.
		SceneManage.ClearAllSound();
		ABLoader.UnloadAll();
		GC.Collect();
		GC.WaitForPendingFinalizers();
	}

	public void ShowItem()
	{
		objOpenItem.SetActive(true);
		gFireWork.SetActive(true);
		// The animation name carries the item count, for example "chestOpen_3" for three items.
		mAnimateItem.Play("chestOpen_" + nNumItem);
		SceneManage.PlaySound("gift_item");
		// Plays one "item" sound per item, up to three, at 0.2, 0.5 and 0.8 s; any other count
		// gets only the opening "gift_item" sound.
		if (nNumItem == 1)
		{
			Invoke("PlayGiftSound", 0.2f);
		}
		else if (nNumItem == 2)
		{
			Invoke("PlayGiftSound", 0.2f);
			Invoke("PlayGiftSound", 0.5f);
		}
		else if (nNumItem == 3)
		{
			Invoke("PlayGiftSound", 0.2f);
			Invoke("PlayGiftSound", 0.5f);
			Invoke("PlayGiftSound", 0.8f);
		}
	}

	private void PlayGiftSound()
	{
		SceneManage.PlaySound("item");
	}
}
