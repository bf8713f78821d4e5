/*
 * Runs the fusion sequence: it loads up to five character models (index 0 is the base character, 1
 * to 4 are the material characters), plays the fusion animation, then shows the stat change.
 * Static setters store the server result before the scene loads: the material data, the starting
 * exp, the received exp, the skill level-ups and the limit-break flag. nState runs 0 (waiting for
 * the loads), then 1 (animating, skippable by a click), then 2 and above (result shown, where
 * Escape sends the back message).
 */
using System.Collections;
using UnityEngine;

public partial class SceneFusion : SceneManage
{
	public static string s_strFusionCharID = string.Empty;

	/// <summary>
	/// Exp before fusion; ShowResult uses it for the "before" stats.
	/// </summary>
	private static int m_nStartFusionExp;

	/// <summary>
	/// Exp after fusion; ShowResult uses it for the "after" stats.
	/// </summary>
	private static int m_nReceiveExp;

	/// <summary>
	/// One entry per element of the server's skill_lv_up array, passed on to the detail dialog.
	/// </summary>
	private static int[] m_arrSkillUp;

	/// <summary>
	/// When true, ShowResult opens the limit-break popup 2.5 s later instead of showing the back
	/// button at once.
	/// </summary>
	private static bool m_bLimitBreak;

	public SceneFusion()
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
			// With no base character set, fills the scene from save slots: the base is slot 0 with
			// 1750 exp added, and the materials at indexes 1, 2, 3, 4 come from slots 1, 4, 3, 2.
			m_CharFusion = new GameCharacterData[5];
			GamePlay.data.CharList.CharFromSlot(0).UpdateData();
			GamePlay.data.CharList.CharFromSlot(1).UpdateData();
			GamePlay.data.CharList.CharFromSlot(2).UpdateData();
			GamePlay.data.CharList.CharFromSlot(3).UpdateData();
			GamePlay.data.CharList.CharFromSlot(4).UpdateData();
			GamePlay.data.CharList.CharFromSlot(5).UpdateData();
			m_baseCharFusion = GamePlay.data.CharList.CharFromSlot(0);
			m_CharFusion[0] = m_baseCharFusion.CharData;
			m_CharFusion[1] = GamePlay.data.CharList.CharFromSlot(1).CharData;
			m_CharFusion[2] = GamePlay.data.CharList.CharFromSlot(4).CharData;
			m_CharFusion[3] = GamePlay.data.CharList.CharFromSlot(3).CharData;
			m_CharFusion[4] = GamePlay.data.CharList.CharFromSlot(2).CharData;
			m_nStartFusionExp = m_baseCharFusion.m_nExp;
			m_nReceiveExp = m_baseCharFusion.m_nExp + 1750;
			m_baseCharFusion.m_nExp = m_nReceiveExp;
			m_baseCharFusion.UpdateData();
		}
		amin = GetComponent<Animator>();
		animStage = GameObject.Find("fusionStage").GetComponent<Animator>();
		goTouchScreenToSkip = GameObject.Find("Touch to skip");
		go1 = GameObject.Find("fusionStage/fusionStage_Effect/beam01");
		go2 = GameObject.Find("fusionStage/fusionStage_Effect/beam02");
		go3 = GameObject.Find("fusionStage/fusionStage_Effect/beam03");
		go4 = GameObject.Find("fusionStage/fusionStage_Effect/beam04");
		go1.SetActive(false);
		go2.SetActive(false);
		go3.SetActive(false);
		go4.SetActive(false);
		m_attModel = new ArrayList();
		nCount = 0;
		// Null entries are skipped, and nCount counts the loads still pending, which LoadDone
		// counts back down to zero.
		for (int i = 0; i < m_CharFusion.Length; i++)
		{
			if (m_CharFusion[i] != null)
			{
				StartCoroutine(ABLoader.InstFromAssetBundleAsync(m_CharFusion[i].Prefab, m_CharFusion[i].Prefab, LoadDone, i));
				nCount++;
			}
		}
		m_btBack = GameObject.Find("bt_back").GetComponent<HudInput>();
		m_btBack.Hide();
		m_btBack.SetMouseUpCallback(OnClick);
		m_fusionDetail = GameObject.Find("Canvas/img_bg").GetComponent<FusionDetailDialog>();
		SceneManage.m_bMainSceneInit = true;
		StoryRuntime.Get().RunStory();
		ScenePrepareS.ByPassToFusion(m_baseCharFusion.CharID);
		SceneManage.PlayBGMusic("summon_evo_fusion_final", false);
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
			// Zero pending loads starts the animation; with no entries at all this happens on the
			// first ready frame.
			if (nCount == 0)
			{
				nState = 1;
				amin.Play("camFusion");
				animStage.Play("fusionStage_anim");
				SceneManage.PlaySound("sfx_fusion");
			}
			break;
		case 1:
			if (Input.GetMouseButtonUp(0))
			{
				SceneManage.StopSound("sfx_fusion");
				nState = 2;
				amin.Play("camFusionEnd");
				animStage.Play("fusionStage_end");
				FadeOther();
				ShowResult();
				// Hides the material models right after FadeOther; the base model at index 0 is
				// never in m_attModel, so it stays visible.
				for (int i = 0; i < m_attModel.Count; i++)
				{
					GameCharacter gameCharacter = (GameCharacter)m_attModel[i];
					gameCharacter.gameObject.SetActive(false);
				}
				SceneManage.PlayBGMusic("summon_evo_fusion_final_loop");
			}
			if (!SceneManage.IsMusicPlay())
			{
				SceneManage.PlayBGMusic("summon_evo_fusion_final_loop");
			}
			break;
		default:
			if (Input.GetKey(KeyCode.Escape))
			{
				StorySystem.SendGameMessage("bt_fusion_back");
			}
			break;
		}
		StoryRuntime.Get().Update();
	}

	private void LoadDone(GameObject go, int nId)
	{
		// The tag maps to a stage marker one higher: tag 2 goes to "char_3" and turns on beam03,
		// and tag 0 (the base) gets no beam.
		Transform transform = GameObject.Find("char_" + (nId + 1)).transform;
		GameCharacter gameCharacter = go.GetComponent<GameCharacter>();
		gameCharacter.m_bModelOnly = true;
		if (nId != 0)
		{
			m_attModel.Add(gameCharacter);
		}
		gameCharacter.transform.position = transform.position;
		gameCharacter.transform.rotation = transform.rotation;
		gameCharacter.FadeIn();
		switch (nId)
		{
		case 1:
			go1.SetActive(true);
			break;
		case 2:
			go2.SetActive(true);
			break;
		case 3:
			go3.SetActive(true);
			break;
		case 4:
			go4.SetActive(true);
			break;
		}
		nCount--;
	}

	public void FadeOther()
	{
		for (int i = 0; i < m_attModel.Count; i++)
		{
			GameCharacter gameCharacter = (GameCharacter)m_attModel[i];
			gameCharacter.FadeOut();
		}
	}

	public void ShowResult()
	{
		nState = 2;
		goTouchScreenToSkip.SetActive(false);
		Animator animDetail = GameObject.Find("Canvas/img_bg").GetComponent<Animator>();
		m_fusionDetail = GameObject.Find("Canvas/img_bg").GetComponent<FusionDetailDialog>();
		// Both stat sets come from the base character's data and differ only by the exp they are
		// computed from.
		CharacterStat stat = m_baseCharFusion.CharData.GetChStatFromExp(m_nStartFusionExp);
		CharacterStat nextStat = m_baseCharFusion.CharData.GetChStatFromExp(m_nReceiveExp);
		m_fusionDetail.SetData(m_baseCharFusion, stat, nextStat, m_nStartFusionExp, m_arrSkillUp);
		animDetail.Play("in");
		if (m_bLimitBreak)
		{
			Invoke("ShowLimitBreak", 2.5f);
		}
		else
		{
			m_btBack.Show();
		}
	}

	private void ShowLimitBreak()
	{
		GameObject goPopUp = (GameObject)Object.Instantiate(Resources.Load("UI/popUp/popUp_limitBreak"));
		GameObject goCamera = GameObject.Find("UI_Camera_6");
		m_goLimitBreak = goPopUp.GetComponent<LimitbreakDialog>();
		m_goLimitBreak.SetData(goCamera.GetComponent<Camera>());
		m_btBack.Show();
	}

	public static void SetCharacterFusion(int charId, GameCharacterData chMain)
	{
		// The array is created on first use with five entries, so charId must be 0 to 4.
		if (m_CharFusion == null)
		{
			m_CharFusion = new GameCharacterData[5];
		}
		m_CharFusion[charId] = chMain;
	}

	public static void SetBeforeFusionMainCharData(CharacterSlot cSlot)
	{
		m_nStartFusionExp = cSlot.m_nExp;
	}

	public static void SetAfterFusionMainCharData(CharacterSlot cSlot, LitJson.JsonData jsFuseInfo)
	{
		m_baseCharFusion = cSlot;
		m_baseCharFusion.UpdateData();
		// The fields read are "exp" as an integer, "class_lv_up" compared as text with "1", and
		// "skill_lv_up" as an array of integers; for example [0,2] gives {0,2}.
		m_nReceiveExp = int.Parse(jsFuseInfo["exp"].ToString());
		LitJson.JsonData jsClassLvUp = jsFuseInfo["class_lv_up"];
		LitJson.JsonData jsSkillLvUp = jsFuseInfo["skill_lv_up"];
		// Reset here so a limit break from an earlier fusion does not carry over.
		m_bLimitBreak = false;
		if (jsClassLvUp.ToString().Equals("1"))
		{
			m_bLimitBreak = true;
		}
		m_arrSkillUp = new int[jsSkillLvUp.Count];
		for (int i = 0; i < jsSkillLvUp.Count; i++)
		{
			m_arrSkillUp[i] = int.Parse(jsSkillLvUp[i].ToString());
		}
	}

	public static void ClearCharacterFusion()
	{
		m_CharFusion = null;
	}

	public void OnClick(GameObject nBt)
	{
		StorySystem.SendGameMessage("bt_fusion_back");
		SceneManage.SetNextSceneNameFade("ScenePrepareS");
	}
}
