/*
 * Runs a fusion cutscene that loads up to five character models: the base in index 0 and materials
 * in 1–4. Each model goes on marker "char_N", and the fusion animation plays once all have loaded.
 * A click jumps to the end, fades the materials and shows a stat comparison built from the
 * starting and received experience. Result data arrives through static setters before the scene
 * loads; if no base character is set, Start fills in data from character slots 0–5. FusionInFo
 * captures a slot's stats as text.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

public class SceneFusion : SceneManage
{
	private static CharacterSlot m_baseCharFusion;

	private static int m_nStartFusionExp;

	/// <summary>
	/// Index 0 is the base character and indices 1–4 are materials. Null entries are skipped when
	/// loading.
	/// </summary>
	private static GameCharacterData[] m_CharFusion;

	public static string s_strFusionCharID = string.Empty;

	private int nNumModelUse;

	/// <summary>
	/// Count of loads still pending: it goes up per started load and down in LoadDone, so zero
	/// means every model is placed.
	/// </summary>
	private int nCount;

	/// <summary>
	/// Holds only the material models, so fading and hiding leave the base character visible.
	/// </summary>
	private ArrayList m_attModel;

	private Animator amin;

	private Animator animStage;

	private GameObject goBeam1;

	private GameObject goBeam2;

	private GameObject goBeam3;

	private GameObject goBeam4;

	private GameObject goTouchScreenToSkip;

	private HudInput m_btBack;

	private FusionDetailDialog m_fusionDetail;

	private LimitbreakDialog m_goLimitBreak;

	private int nState;

	/// <summary>
	/// Experience after fusion, while m_nStartFusionExp is the value before. ShowResult turns both
	/// into stats.
	/// </summary>
	private static int m_nReceiveExp;

	/// <summary>
	/// Skill level increases parsed from the fusion result and passed to the detail dialog.
	/// </summary>
	private static int[] m_arrSkillUp;

	/// <summary>
	/// True when the result's class_lv_up equals "1". It delays the limit-break popup before the
	/// back button shows.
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
		// Fallback data: slots 1, 4, 3 and 2 fill indices 1–4 in that order, so slot 4 ends up on
		// marker "char_3".
		if (SceneFusion.m_baseCharFusion == null)
		{
			SceneFusion.m_CharFusion = new GameCharacterData[5];
			GamePlay.data.CharList.CharFromSlot(0).UpdateData(false);
			GamePlay.data.CharList.CharFromSlot(1).UpdateData(false);
			GamePlay.data.CharList.CharFromSlot(2).UpdateData(false);
			GamePlay.data.CharList.CharFromSlot(3).UpdateData(false);
			GamePlay.data.CharList.CharFromSlot(4).UpdateData(false);
			GamePlay.data.CharList.CharFromSlot(5).UpdateData(false);
			SceneFusion.m_baseCharFusion = GamePlay.data.CharList.CharFromSlot(0);
			SceneFusion.m_CharFusion[0] = SceneFusion.m_baseCharFusion.CharData;
			SceneFusion.m_CharFusion[1] = GamePlay.data.CharList.CharFromSlot(1).CharData;
			SceneFusion.m_CharFusion[2] = GamePlay.data.CharList.CharFromSlot(4).CharData;
			SceneFusion.m_CharFusion[3] = GamePlay.data.CharList.CharFromSlot(3).CharData;
			SceneFusion.m_CharFusion[4] = GamePlay.data.CharList.CharFromSlot(2).CharData;
			SceneFusion.m_nStartFusionExp = (int)SceneFusion.m_baseCharFusion.m_nExp;
			// Example: with 1000 experience in slot 0, the start value is 1000 and the received
			// value is 2750. The received value is also written back to the slot before
			// UpdateData.
			SceneFusion.m_nReceiveExp = (int)SceneFusion.m_baseCharFusion.m_nExp + 1750;
			SceneFusion.m_baseCharFusion.m_nExp = SceneFusion.m_nReceiveExp;
			SceneFusion.m_baseCharFusion.UpdateData(false);
		}
		this.amin = base.GetComponent<Animator>();
		this.animStage = GameObject.Find("fusionStage").GetComponent<Animator>();
		this.goTouchScreenToSkip = GameObject.Find("Touch to skip");
		this.goBeam1 = GameObject.Find("fusionStage/fusionStage_Effect/beam01");
		this.goBeam2 = GameObject.Find("fusionStage/fusionStage_Effect/beam02");
		this.goBeam3 = GameObject.Find("fusionStage/fusionStage_Effect/beam03");
		this.goBeam4 = GameObject.Find("fusionStage/fusionStage_Effect/beam04");
		this.goBeam1.SetActive(false);
		this.goBeam2.SetActive(false);
		this.goBeam3.SetActive(false);
		this.goBeam4.SetActive(false);
		this.m_attModel = new ArrayList();
		this.nCount = 0;
		for (int i = 0; i < SceneFusion.m_CharFusion.Length; i++)
		{
			if (SceneFusion.m_CharFusion[i] != null)
			{
				// The index is passed as the tag, so LoadDone picks the marker from the tag rather
				// than from the order in which loads arrive.
				StartCoroutine(ABLoader.InstFromAssetBundleAsync(SceneFusion.m_CharFusion[i].Prefab, SceneFusion.m_CharFusion[i].Prefab, new Action<GameObject, int>(this.LoadDone), i, null));
				this.nCount++;
			}
		}
		this.m_btBack = GameObject.Find("bt_back").GetComponent<HudInput>();
		this.m_btBack.Hide();
		this.m_btBack.SetMouseUpCallback(new Action<GameObject>(this.OnClick));
		this.m_fusionDetail = GameObject.Find("Canvas/img_bg").GetComponent<FusionDetailDialog>();
		SceneManage.m_bMainSceneInit = true;
		StoryRuntime.Get().RunStory();
		ScenePrepareS.ByPassToFusion(SceneFusion.m_baseCharFusion.CharID);
		SceneManage.PlayBGMusic("summon_evo_fusion_final", false, 0f);
	}

	protected override void Update()
	{
		base.Update();
		if (!ABLoader.IsReady())
		{
			return;
		}
		// nState 0 waits for all loads, 1 plays the animation until a click, and 2 shows the
		// result.
		if (this.nState == 0)
		{
			if (this.nCount == 0)
			{
				this.nState = 1;
				this.amin.Play("camFusion");
				this.animStage.Play("fusionStage_anim");
				SceneManage.PlaySound("sfx_fusion", false);
			}
		}
		else if (this.nState == 1)
		{
			if (Input.GetMouseButtonUp(0))
			{
				SceneManage.StopSound("sfx_fusion");
				this.nState = 2;
				this.amin.Play("camFusionEnd");
				this.animStage.Play("fusionStage_end");
				this.FadeOther();
				this.ShowResult();
				for (int i = 0; i < this.m_attModel.Count; i++)
				{
					GameCharacter gameCharacter = (GameCharacter)this.m_attModel[i];
					gameCharacter.gameObject.SetActive(false);
				}
				SceneManage.PlayBGMusic("summon_evo_fusion_final_loop", true, 0f);
			}
			// Restarts the loop track whenever no music is playing during the animation state.
			if (!SceneManage.IsMusicPlay())
			{
				SceneManage.PlayBGMusic("summon_evo_fusion_final_loop", true, 0f);
			}
		}
		else if (Input.GetKey(KeyCode.Escape))
		{
			StorySystem.SendGameMessage("bt_fusion_back");
		}
		StoryRuntime.Get().Update();
	}

	private void LoadDone(GameObject go, int nId)
	{
		// Marker names start at 1: nId 0 goes to "char_1" and nId 4 to "char_5".
		Transform tfMarker = GameObject.Find(string.Concat(new object[]
		{
			"char_",
			nId + 1
		})).transform;
		GameCharacter gameCharacter = go.GetComponent<GameCharacter>();
		gameCharacter.m_bModelOnly = true;
		// The base model is left out of m_attModel, so FadeOther and the skip-hide never touch it.
		if (nId != 0)
		{
			this.m_attModel.Add(gameCharacter);
		}
		gameCharacter.transform.position = tfMarker.position;
		gameCharacter.transform.rotation = tfMarker.rotation;
		gameCharacter.FadeIn();
		// Each material index 1–4 turns on its matching beam. The base character has no beam.
		if (nId == 1)
		{
			this.goBeam1.SetActive(true);
		}
		if (nId == 2)
		{
			this.goBeam2.SetActive(true);
		}
		if (nId == 3)
		{
			this.goBeam3.SetActive(true);
		}
		if (nId == 4)
		{
			this.goBeam4.SetActive(true);
		}
		this.nCount--;
	}

	public void FadeOther()
	{
		for (int i = 0; i < this.m_attModel.Count; i++)
		{
			GameCharacter gameCharacter = (GameCharacter)this.m_attModel[i];
			gameCharacter.FadeOut();
		}
	}

	public void ShowResult()
	{
		// Setting state 2 here stops the click check in Update.
		this.nState = 2;
		this.goTouchScreenToSkip.SetActive(false);
		Animator animBg = GameObject.Find("Canvas/img_bg").GetComponent<Animator>();
		this.m_fusionDetail = GameObject.Find("Canvas/img_bg").GetComponent<FusionDetailDialog>();
		// Both stat sets come from the base character's data, at the experience before and after
		// fusion.
		CharacterStat chStatBefore = SceneFusion.m_baseCharFusion.CharData.GetChStatFromExp(SceneFusion.m_nStartFusionExp);
		CharacterStat chStatAfter = SceneFusion.m_baseCharFusion.CharData.GetChStatFromExp(SceneFusion.m_nReceiveExp);
		this.m_fusionDetail.SetData(SceneFusion.m_baseCharFusion, chStatBefore, chStatAfter, SceneFusion.m_nStartFusionExp, SceneFusion.m_arrSkillUp);
		animBg.Play("in");
		if (SceneFusion.m_bLimitBreak)
		{
			// Invoke calls the method by its name, so this string must match ShowLimitBreak.
			base.Invoke("ShowLimitBreak", 2.5f);
		}
		else
		{
			this.m_btBack.Show();
		}
	}

	private void ShowLimitBreak()
	{
		GameObject goPopUp = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/popUp/popUp_limitBreak"));
		GameObject goCamera = GameObject.Find("UI_Camera_6");
		this.m_goLimitBreak = goPopUp.GetComponent<LimitbreakDialog>();
		this.m_goLimitBreak.SetData(goCamera.GetComponent<Camera>());
		this.m_btBack.Show();
	}

	public static void SetCharacterFusion(int charId, GameCharacterData chMain)
	{
		// Creates a five-entry array on first use, so charId must be 0–4.
		if (SceneFusion.m_CharFusion == null)
		{
			SceneFusion.m_CharFusion = new GameCharacterData[5];
		}
		SceneFusion.m_CharFusion[charId] = chMain;
	}

	public static void SetBeforeFusionMainCharData(CharacterSlot cSlot)
	{
		SceneFusion.m_nStartFusionExp = (int)cSlot.m_nExp;
	}

	public static void SetAfterFusionMainCharData(CharacterSlot cSlot, JsonData jsFuseInfo)
	{
		SceneFusion.m_baseCharFusion = cSlot;
		SceneFusion.m_baseCharFusion.UpdateData(false);
		// Reads keys "exp", "class_lv_up" and "skill_lv_up". For example, exp "2750", class_lv_up
		// "1" and skill_lv_up [0,1] give received experience 2750, a limit break and a skill array
		// of [0,1].
		SceneFusion.m_nReceiveExp = int.Parse(jsFuseInfo["exp"].ToString());
		JsonData jsClassLvUp = jsFuseInfo["class_lv_up"];
		JsonData jsSkillLvUp = jsFuseInfo["skill_lv_up"];
		SceneFusion.m_bLimitBreak = false;
		if (jsClassLvUp.ToString().Equals("1"))
		{
			SceneFusion.m_bLimitBreak = true;
		}
		SceneFusion.m_arrSkillUp = new int[jsSkillLvUp.Count];
		for (int i = 0; i < jsSkillLvUp.Count; i++)
		{
			SceneFusion.m_arrSkillUp[i] = int.Parse(jsSkillLvUp[i].ToString());
		}
	}

	public static void ClearCharacterFusion()
	{
		// Clears only m_CharFusion. The base character and both experience values are kept.
		SceneFusion.m_CharFusion = null;
	}

	public void OnClick(GameObject nBt)
	{
		StorySystem.SendGameMessage("bt_fusion_back");
		SceneManage.SetNextSceneNameFade("ScenePrepareS", false, false);
	}
}

/// <summary>
/// Takes a snapshot of a slot's experience and stats as strings after refreshing the slot with
/// UpdateData. The unit name is left empty.
/// </summary>
public class FusionInFo
{
	private int m_nExp;

	private string m_strUnitName;

	private string m_strHpMax;

	private string m_strATK;

	private string m_strDef;

	private string m_strSpeed;

	private string m_strACC;

	private string m_strEVD;

	private string m_strLuck;

	private string m_strMag;

	public FusionInFo(CharacterSlot cSlot)
	{
		this.m_strUnitName = string.Empty;
		cSlot.UpdateData(false);
		this.m_nExp = (int)cSlot.m_nExp;
		// Adding to an empty string turns each stat into text.
		this.m_strHpMax = string.Empty + cSlot.ChStat.HPMAX;
		this.m_strATK = string.Empty + cSlot.ChStat.ATK;
		this.m_strDef = string.Empty + cSlot.ChStat.DEF;
		this.m_strSpeed = string.Empty + cSlot.ChStat.SPEED;
		this.m_strACC = string.Empty + cSlot.ChStat.ACC;
		this.m_strEVD = string.Empty + cSlot.ChStat.EVD;
		this.m_strLuck = string.Empty + cSlot.ChStat.LUCK;
		this.m_strMag = string.Empty + cSlot.ChStat.MAG;
	}
}
