/*
 * Runs an evolution cutscene by loading the base character and its upgraded form from asset
 * bundles. Both are placed on the "char_1" marker, and the intro animations start once both have
 * loaded. A click skips to the end and swaps the base model for the evolved one. The base
 * character comes from a static field set by SetCharacterEvo; if it is unset, slot 0 is used.
 */
using System;
using LitJson;
using UnityEngine;

public class SceneEvolution : SceneManage
{
	/// <summary>
	/// Static, so the character chosen by SetCharacterEvo is still there when this scene starts.
	/// </summary>
	private static CharacterSlot m_baseCharFusion;

	private Animator amin;

	private Animator animStage;

	private GameObject goTouchScreenToSkip;

	private HudInput m_btBack;

	private GameObject m_goEffect;

	private LimitbreakDialog m_goEvo;

	private int nState;

	private int nLoadCount;

	private GameCharacter m_gEvo;

	private GameCharacter m_gBase;

	public SceneEvolution()
	{
	}

	public override void Start()
	{
		base.Start();
		if (!ABLoader.IsReady())
		{
			return;
		}
		// Fallback when no character was set: slot 0 of the character list.
		if (SceneEvolution.m_baseCharFusion == null)
		{
			SceneEvolution.m_baseCharFusion = GamePlay.data.CharList.CharFromSlot(0);
			SceneEvolution.m_baseCharFusion.UpdateData(false);
		}
		this.amin = base.GetComponent<Animator>();
		this.animStage = GameObject.Find("evolveStage").GetComponent<Animator>();
		this.goTouchScreenToSkip = GameObject.Find("Touch to skip");
		this.m_btBack = GameObject.Find("bt_back").GetComponent<HudInput>();
		this.m_btBack.Hide();
		this.m_btBack.SetMouseUpCallback(new Action<GameObject>(this.OnClick));
		string prefab = SceneEvolution.m_baseCharFusion.CharData.Prefab;
		StartCoroutine(ABLoader.InstFromAssetBundleAsync(prefab, prefab, new Action<GameObject, int>(this.LoadDone), 0, null));
		// The second load uses the prefab of the character's UpgradeID. Tag 1 marks it as the
		// evolved model in LoadDone.
		prefab = HeroDataBase.CharData(SceneEvolution.m_baseCharFusion.CharData.UpgradeID).Prefab;
		StartCoroutine(ABLoader.InstFromAssetBundleAsync(prefab, prefab, new Action<GameObject, int>(this.LoadDone), 1, null));
		this.m_goEffect = base.transform.root.Find("evolveStage/effectGrp/eerieLights").gameObject;
		SceneManage.PlaySound("sfx_evo", false);
		SceneManage.PlayBGMusic("summon_evo_fusion_final", false, 0f);
		StoryRuntime.Get().RunStory();
		SceneManage.m_bMainSceneInit = true;
	}

	protected override void Update()
	{
		base.Update();
		if (!ABLoader.IsReady())
		{
			return;
		}
		// nState 0 waits for both models, 1 plays the intro and waits for a skip click, and 2
		// keeps the looping music going.
		if (this.nState == 0)
		{
			// nLoadCount goes up once per LoadDone call, so 2 means both models have arrived.
			if (this.nLoadCount >= 2)
			{
				this.nState = 1;
				this.amin.Play("in");
				this.animStage.Play("in");
			}
		}
		else if (this.nState == 1)
		{
			if (Input.GetMouseButtonUp(0))
			{
				this.nState = 2;
				// Playing "in" at normalized time 1 jumps both animators to the last frame of the
				// clip.
				this.amin.Play("in", -1, 1f);
				this.animStage.Play("in", -1, 1f);
				this.m_goEffect.SetActive(false);
				this.goTouchScreenToSkip.SetActive(false);
				this.m_gEvo.gameObject.SetActive(true);
				this.m_gBase.gameObject.SetActive(false);
			}
		}
		else if (this.nState == 2 && !SceneManage.IsMusicPlay())
		{
			SceneManage.PlayBGMusic("summon_evo_fusion_final_loop", true, 0f);
		}
		StoryRuntime.Get().Update();
	}

	private void LoadDone(GameObject go, int nTag)
	{
		// Both models sit on the same marker. Only one is active at a time.
		Transform tfMarker = GameObject.Find("char_1").transform;
		if (nTag == 0)
		{
			this.m_gBase = go.GetComponent<GameCharacter>();
			this.m_gBase.transform.position = tfMarker.position;
			this.m_gBase.transform.rotation = tfMarker.rotation;
			this.m_gBase.m_bModelOnly = true;
			this.m_gBase.StartFade();
		}
		else if (nTag == 1)
		{
			this.m_gEvo = go.GetComponent<GameCharacter>();
			this.m_gEvo.transform.position = tfMarker.position;
			this.m_gEvo.transform.rotation = tfMarker.rotation;
			// The evolved model stays inactive until ShowEvo or a skip click turns it on.
			this.m_gEvo.gameObject.SetActive(false);
		}
		this.nLoadCount++;
	}

	public void EndEvo()
	{
		this.goTouchScreenToSkip.SetActive(false);
		this.m_btBack.Show();
		this.ShowEvoSuccess();
		// State 2 stops the click check and hands music over to the loop-track check in Update.
		this.nState = 2;
	}

	public void ShowEvo()
	{
		this.m_gEvo.gameObject.SetActive(true);
		this.m_gEvo.StartFade();
		this.m_gBase.gameObject.SetActive(false);
	}

	public void FlashScreen()
	{
		SceneManage.curScene.Flash(4f);
	}

	public static void SetCharacterEvo(CharacterSlot chMain, string strNewCharEvoId)
	{
		SceneEvolution.m_baseCharFusion = chMain;
		// Stores the base character first, then passes the new evolution id to ScenePrepareS.
		ScenePrepareS.ByPassToEvolution(strNewCharEvoId);
	}

	public void OnClick(GameObject nBt)
	{
		this.m_gBase.gameObject.SetActive(false);
		this.m_gEvo.gameObject.SetActive(false);
		SceneManage.SetNextSceneNameFade("ScenePrepareS", false, false);
	}

	private void OnDestroy()
	{
		ScenePrepareS.ClearCacheChar();
	}

	private void ShowEvoSuccess()
	{
		GameObject goPopUp = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/popUp/popUp_evo"));
		GameObject goCamera = GameObject.Find("cam_UI6");
		this.m_goEvo = goPopUp.GetComponent<LimitbreakDialog>();
		this.m_goEvo.SetData(goCamera.GetComponent<Camera>());
		this.m_btBack.Show();
		// Only results above 4 stars are sent through the socket manager. The star count goes as a
		// string, together with the UpgradeID and SkillLVFeed.
		if (SceneEvolution.m_baseCharFusion.Star > 4)
		{
			socketmanager.Obj.say_evolve(string.Concat(new object[]
			{
				string.Empty,
				SceneEvolution.m_baseCharFusion.Star
			}), SceneEvolution.m_baseCharFusion.CharData.UpgradeID, SceneEvolution.m_baseCharFusion.SkillLVFeed());
		}
	}
}
