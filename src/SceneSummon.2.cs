/*
 * Drives the summon screen through m_nState. In state 0 the player scrolls or picks one of six
 * stone buttons; state 1 waits for the chosen stone prefab to load asynchronously and then spawns
 * it. State 201 plays the summon animation after a successful server reply, and state 202 shows
 * the results. Every summon request goes through CallService with CBSummon as its callback, which
 * applies the returned save data. The static m_nCurrentStone keeps the selected stone across scene
 * loads, so Start can reload it.
 */
using System;
using LitJson;
using UnityEngine;

public partial class SceneSummon : MonoBehaviour
{
	static SceneSummon()
	{
		// -1 means no stone has been chosen yet. Because the field is static, the choice persists
		// after the scene is left.
		m_nCurrentStone = -1;
	}

	private void Start()
	{
		// All setup is skipped until asset bundles are ready.
		if (!ABLoader.IsReady())
		{
			return;
		}
		m_SummonStoneBtn = new SummonStoneBt[6];
		m_SummonBtn = transform.Find("SummonUI/Button Summon/bt_summon").GetComponent<SummonBt>();
		m_SummonBtn10X = transform.Find("SummonUI/Button Summon/bt_summon_10").GetComponent<SummonBt>();
		m_summonUI = transform.Find("SummonUI").GetComponent<SummonUI>();
		m_summonResultUI = transform.Find("SummonResultUI").GetComponent<SummonResultUI>();
		m_btLegenDrary = transform.Find("SummonUI/summon_legendrary/bt_summon_legendrary").GetComponent<ButtonSummonLegendrary>();
		m_btLegenDrary.m_acOnSummon = OnSummonLegendrary;
		m_btFreeDraw = transform.Find("SummonUI/summon_freedraw/bt_summon_freedraw").GetComponent<ButtonSummonFreeDraw>();
		m_btFreeDraw.SetMouseUpCallback(OnSummonFreeDraw);
		m_summonResultUI.Hide();
		m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
		m_buttonStoneGroup = transform.Find("SummonUI/Button Stone").gameObject;
		// Tiers are indexed 0 to 5, matching the buttons bt_stone_1 to bt_stone_6.
		m_summonTier = GamePlay.data.Player.SUMMONTIER;
		for (int num = 0; num < 6; num++)
		{
			m_SummonStoneBtn[num] = m_buttonStoneGroup.transform.Find("bt_stone_" + (num + 1)).GetComponent<SummonStoneBt>();
			m_SummonStoneBtn[num].SetTier(m_summonTier[num]);
		}
		m_stage = transform.Find("summonStage").GetComponent<SummonStage>();
		m_stage.m_pScene = this;
		// The summonStone placeholder only supplies the spawn position and rotation for loaded
		// stone prefabs, after which it is destroyed.
		vSummonStonePos = transform.Find("summonStone").transform.position;
		vSummonStoneRot = transform.Find("summonStone").transform.rotation;
		UnityEngine.Object.Destroy(transform.Find("summonStone").gameObject);
		StoryRuntime.Get().RunStory();
		SceneManage.m_bMainSceneInit = true;
		SceneManage.PlayBGMusic("prepareMenu_final", true, 0f);
		m_SummonBtn.GetComponent<HudInput>().SetMouseUpCallback(OnBtClick);
		m_SummonBtn10X.GetComponent<HudInput>().SetMouseUpCallback(OnBtClick);
		m_summonResultUI.m_acOnChangeCharSelect = OnChangeCharSelected;
		// Re-entering with a stone already selected goes straight to loading it in state 1.
		if (m_nCurrentStone > -1)
		{
			m_nState = 1;
			m_rQ = null;
			m_SummonBtn.SetTier(m_summonTier[m_nCurrentStone], 1);
			m_SummonBtn10X.SetTier(m_summonTier[m_nCurrentStone], 10);
			LoadSummonStone(m_nCurrentStone);
		}
		m_summonResultUI.m_summonStage = m_stage;
	}

	/// <summary>
	/// Uses a three-step drag state: 0 waits for a press on any stone button, 1 tells a tap from a
	/// drag, and 2 scrolls the button group until release.
	/// </summary>
	private void ProcessStoneButton()
	{
		if (nDragState == 0)
		{
			for (int num = 0; num < 6; num++)
			{
				m_SummonStoneBtn[num].GetComponent<HudInput>().m_bEnable = true;
				if (m_SummonStoneBtn[num].GetComponent<HudInput>().Down)
				{
					vOldMouse = Input.mousePosition;
					nDragState = 1;
					nCurrentBtSel = num;
					break;
				}
			}
			return;
		}
		if (nDragState == 1)
		{
			// A release before moving more than 5 pixels vertically counts as a tap. It selects
			// that stone unless the story runtime locks the button.
			if (!GameUtil.IsTouchDown())
			{
				if (!StoryRuntime.Get().IsLock("bt_stone_" + (nCurrentBtSel + 1)))
				{
					StorySystem.SendGameMessage("bt_stone_" + (nCurrentBtSel + 1));
					m_nCurrentStone = nCurrentBtSel;
					m_nState = 1;
					m_rQ = null;
					m_SummonBtn.SetTier(m_summonTier[m_nCurrentStone], 1);
					m_SummonBtn10X.SetTier(m_summonTier[m_nCurrentStone], 10);
					LoadSummonStone(m_nCurrentStone);
				}
				nDragState = 0;
				return;
			}
			// Buttons stay disabled while scrolling so the drag is not also taken as a press;
			// state 0 re-enables them.
			if (Mathf.Abs(Input.mousePosition.y - vOldMouse.y) > 5f)
			{
				for (int j = 0; j < 6; j++)
				{
					m_SummonStoneBtn[j].GetComponent<HudInput>().m_bEnable = false;
				}
				vOldMouse = Input.mousePosition;
				nDragState = 2;
				return;
			}
		}
		else if (nDragState == 2)
		{
			if (!GameUtil.IsTouchDown())
			{
				nDragState = 0;
				return;
			}
			if (!StoryRuntime.Get().IsLockMode())
			{
				// The pointer delta is converted to world units through the UI camera. For
				// example, a 0.3-unit upward move raises the group's y by 0.3, clamped to the
				// range -0.74 to 2.5.
				Vector2 vector = (Vector2)m_uiCam.ScreenToWorldPoint(Input.mousePosition) - (Vector2)m_uiCam.ScreenToWorldPoint(vOldMouse);
				Vector3 position = m_buttonStoneGroup.transform.position;
				position.y += vector.y;
				if (position.y > 2.5f)
				{
					position.y = 2.5f;
				}
				if (position.y < -0.74f)
				{
					position.y = -0.74f;
				}
				m_buttonStoneGroup.transform.position = position;
				// The reference point resets each frame, so only the incremental movement is
				// applied.
				vOldMouse = Input.mousePosition;
			}
		}
	}

	/// <summary>
	/// The legendary and free-draw paths destroy the displayed stone and request one summon. The
	/// last Summon argument is 1 for legendary, 2 for free, 0 for single and 3 for ten.
	/// </summary>
	private void OnSummonLegendrary()
	{
		if (!CallService.Use(this).IsLoading())
		{
			if (m_summonStone != null)
			{
				UnityEngine.Object.Destroy(m_summonStone.gameObject);
			}
			StorySystem.SendGameMessage("summon");
			m_nNumSummon = 1;
			StorySystem.SendGameMessage("summon legend");
			CallService.Use(this).Summon(CBSummon, "legen", 1);
		}
	}

	private void OnSummonFreeDraw(GameObject go)
	{
		// Free draw also requires IS_CAN_FREE.
		if (m_btFreeDraw.IS_CAN_FREE && !CallService.Use(this).IsLoading())
		{
			if (m_summonStone != null)
			{
				UnityEngine.Object.Destroy(m_summonStone.gameObject);
			}
			StorySystem.SendGameMessage("summon");
			m_nNumSummon = 1;
			StorySystem.SendGameMessage("summon free");
			CallService.Use(this).Summon(CBSummon, "free", 2);
		}
	}

	private void OnBtClick(GameObject go)
	{
		if (go == m_SummonBtn.gameObject)
		{
			// Stone summons need a spawned stone and no pending request. The summon ID comes from
			// the selected stone's button.
			if (!StoryRuntime.Get().IsLock("bt_summon") && !(m_summonStone == null) && !CallService.Use(this).IsLoading())
			{
				m_nNumSummon = 1;
				StorySystem.SendGameMessage("summon");
				CallService.Use(this).Summon(CBSummon, m_SummonStoneBtn[m_nCurrentStone].SUMMON_ID, 0);
			}
		}
		else if (go == m_SummonBtn10X.gameObject && !StoryRuntime.Get().IsLock("bt_summon_10") && !(m_summonStone == null) && !CallService.Use(this).IsLoading())
		{
			m_nNumSummon = 10;
			StorySystem.SendGameMessage("summon 10");
			CallService.Use(this).Summon(CBSummon, m_SummonStoneBtn[m_nCurrentStone].SUMMON_ID, 3);
		}
	}

	private void Update()
	{
		if (!ABLoader.IsReady() || !SceneManage.IsReady())
		{
			return;
		}
		if (m_nState == 0)
		{
			ProcessStoneButton();
		}
		else if (m_nState == 1)
		{
			// LoadSummonStone sets m_rQ before state 1 is entered; the stone is spawned once the
			// asynchronous load completes.
			if (m_rQ.isDone)
			{
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(m_rQ.asset, vSummonStonePos, vSummonStoneRot);
				m_summonStone = gameObject.GetComponent<SummonStone>();
				m_nState = 0;
			}
		}
		else if (m_nState == 201)
		{
			// A click only skips the animation if m_stage.Skip() returns true. The stone is then
			// hidden and the music switches to the loop.
			if (Input.GetMouseButtonDown(0) && m_stage.Skip())
			{
				if (m_summonStone != null)
				{
					m_summonStone.gameObject.SetActive(false);
				}
				m_nState = 202;
				SceneManage.StopSound("sfx_summon");
				SceneManage.PlaySound("firework", false);
				SceneManage.PlayBGMusic("summon_evo_fusion_final_loop", true, 0f);
			}
			// When the one-shot summon track ends, a firework is scheduled 5 seconds later and the
			// looping track starts. That loop keeps the check from repeating.
			if (!SceneManage.IsMusicPlay())
			{
				Invoke("PlayFirework", 5f);
				SceneManage.PlayBGMusic("summon_evo_fusion_final_loop", true, 0f);
			}
		}
		// Each stone button's input state is cleared every frame, whatever the current state.
		for (int i = 0; i < 6; i++)
		{
			m_SummonStoneBtn[i].GetComponent<HudInput>().ClearBtn();
		}
		StoryRuntime.Get().Update();
	}

	private void PlayFirework()
	{
		SceneManage.PlaySound("firework", false);
	}

	/// <summary>
	/// If access is false, an error box is shown and the state is left unchanged. A JSON status of
	/// "1" applies the data to the save and enters state 201; any other status returns to state 0.
	/// </summary>
	private void CBSummon(bool access, string result)
	{
		print("Callback Summon");
		if (access)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			if (jsonData["status"].ToString() == "1")
			{
				JsonData gameSave = jsonData["data"];
				GamePlay.data.UpdateGameSave(gameSave, true);
				m_stage.PlaySummon();
				if (m_summonStone != null)
				{
					m_summonStone.PlaySummon();
				}
				m_summonUI.Hide();
				SceneManage.PlaySound("sfx_summon", false);
				SceneManage.PlayBGMusic("summon_evo_fusion_final", false, 0f);
				m_nState = 201;
			}
			else
			{
				m_nState = 0;
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	private void CBCloseMSGBox()
	{
		// Returns to stone selection.
		m_nState = 0;
	}

	/// <summary>
	/// Destroys the current stone and starts an asynchronous Resources load of the tier's StoneUse
	/// path, which Update spawns when done.
	/// </summary>
	private void LoadSummonStone(int id)
	{
		if (m_summonStone != null)
		{
			UnityEngine.Object.Destroy(m_summonStone.gameObject);
		}
		m_rQ = Resources.LoadAsync(m_summonTier[id].StoneUse);
	}

	internal void ShowSummonedResult()
	{
		// Update does no state-specific work in state 202. m_nNumSummon is 1 or 10, depending on
		// the summon button used.
		m_nState = 202;
		StorySystem.SendGameMessage("summon_result");
		m_summonResultUI.Show(m_nNumSummon);
	}

	private void OnChangeCharSelected(CharacterSlot cSlot)
	{
		// Each result selection reloads the stage model for that character slot.
		m_stage.LoadModel(cSlot, false);
	}
}
