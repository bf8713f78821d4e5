/*
 * Plays the evolution sequence: it loads a base model and its upgraded model, animates the camera
 * and the stage, then shows a success popup. nState runs 0 (loading), then 1 (playing, skippable
 * by a click), then 2 (finished, with looping music). The base character is static and is set by
 * SetCharacterEvo before the scene loads.
 */
using UnityEngine;

public partial class SceneEvolution : SceneManage
{
	/// <summary>
	/// When nothing has been set, Start falls back to save slot 0.
	/// </summary>
	public static CharacterSlot m_baseCharFusion;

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
		if (m_baseCharFusion == null)
		{
			m_baseCharFusion = GamePlay.data.CharList.CharFromSlot(0);
			m_baseCharFusion.UpdateData();
		}
		amin = GetComponent<Animator>();
		animStage = GameObject.Find("evolveStage").GetComponent<Animator>();
		goTouchScreenToSkip = GameObject.Find("Touch to skip");
		m_btBack = GameObject.Find("bt_back").GetComponent<HudInput>();
		m_btBack.Hide();
		m_btBack.SetMouseUpCallback(OnClick);
		string strPrefabBaseCharacter = m_baseCharFusion.CharData.Prefab;
		// Tag 0 is the current model, and tag 1, loaded next, is the model for the character's
		// UpgradeID; LoadDone tells them apart by tag.
		StartCoroutine(ABLoader.InstFromAssetBundleAsync(strPrefabBaseCharacter, strPrefabBaseCharacter, LoadDone));
		strPrefabBaseCharacter = HeroDataBase.CharData(m_baseCharFusion.CharData.UpgradeID).Prefab;
		StartCoroutine(ABLoader.InstFromAssetBundleAsync(strPrefabBaseCharacter, strPrefabBaseCharacter, LoadDone, 1));
		m_goEffect = transform.root.Find("evolveStage/effectGrp/eerieLights").gameObject;
		SceneManage.PlaySound("sfx_evo");
		SceneManage.PlayBGMusic("summon_evo_fusion_final", false);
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
		switch (nState)
		{
		case 0:
			// Both loads must be done; each LoadDone call adds one to nLoadCount.
			if (nLoadCount >= 2)
			{
				nState = 1;
				amin.Play("in");
				animStage.Play("in");
			}
			break;
		case 1:
			if (Input.GetMouseButtonUp(0))
			{
				nState = 2;
				// Playing "in" at normalized time 1 jumps both animations to their last frame,
				// which skips the sequence; the models are then swapped by hand.
				amin.Play("in", -1, 1f);
				animStage.Play("in", -1, 1f);
				m_goEffect.SetActive(false);
				goTouchScreenToSkip.SetActive(false);
				m_gEvo.gameObject.SetActive(true);
				m_gBase.gameObject.SetActive(false);
			}
			break;
		case 2:
			// Restarts the loop track whenever the one-shot final track has stopped.
			if (!SceneManage.IsMusicPlay())
			{
				SceneManage.PlayBGMusic("summon_evo_fusion_final_loop");
			}
			break;
		}
		StoryRuntime.Get().Update();
	}

	private void LoadDone(GameObject go, int nTag)
	{
		// Both models are placed on the same "char_1" marker; the upgraded one stays hidden until
		// it is swapped in.
		Transform transform = GameObject.Find("char_1").transform;
		if (nTag == 0)
		{
			m_gBase = go.GetComponent<GameCharacter>();
			m_gBase.transform.position = transform.position;
			m_gBase.transform.rotation = transform.rotation;
			m_gBase.m_bModelOnly = true;
			m_gBase.StartFade();
		}
		else if (nTag == 1)
		{
			m_gEvo = go.GetComponent<GameCharacter>();
			m_gEvo.transform.position = transform.position;
			m_gEvo.transform.rotation = transform.rotation;
			m_gEvo.gameObject.SetActive(false);
		}
		nLoadCount++;
	}

	/// <summary>
	/// Sets state 2, so a later click no longer goes through the skip path.
	/// </summary>
	public void EndEvo()
	{
		goTouchScreenToSkip.SetActive(false);
		m_btBack.Show();
		ShowEvoSuccess();
		nState = 2;
	}

	/// <summary>
	/// Swaps the visible model from base to upgraded and fades the new one in.
	/// </summary>
	public void ShowEvo()
	{
		m_gEvo.gameObject.SetActive(true);
		m_gEvo.StartFade();
		m_gBase.gameObject.SetActive(false);
	}

	public void FlashScreen()
	{
		SceneManage.curScene.Flash(4f);
	}

	public static void SetCharacterEvo(CharacterSlot chMain, string strNewCharEvoId)
	{
		m_baseCharFusion = chMain;
		// Stores the character statically so Start uses it instead of the slot-0 fallback.
		ScenePrepareS.ByPassToEvolution(strNewCharEvoId);
	}

	public void OnClick(GameObject nBt)
	{
		m_gBase.gameObject.SetActive(false);
		m_gEvo.gameObject.SetActive(false);
		SceneManage.SetNextSceneNameFade("ScenePrepareS");
	}

	private void OnDestroy()
	{
		ScenePrepareS.ClearCacheChar();
	}

	private void ShowEvoSuccess()
	{
		GameObject goPopUp = (GameObject)Object.Instantiate(Resources.Load("UI/popUp/popUp_evo"));
		GameObject goCamera = GameObject.Find("cam_UI6");
		m_goEvo = goPopUp.GetComponent<LimitbreakDialog>();
		m_goEvo.SetData(goCamera.GetComponent<Camera>());
		m_btBack.Show();
		// Only characters with more than 4 stars are announced; for example, a Star of 5 is sent
		// as the string "5".
		if (m_baseCharFusion.Star > 4)
		{
			string strStar = string.Empty + m_baseCharFusion.Star;
			socketmanager.Obj.say_evolve(strStar, m_baseCharFusion.CharData.UpgradeID, m_baseCharFusion.SkillLVFeed());
		}
	}
}
