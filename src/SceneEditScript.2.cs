/*
 * Previews a character's skills in an editor scene. Start loads the character JSON from Resources
 * into static SkillEdit entries, spawns the model at the pos_hero marker and wires up five target
 * characters. ButtonAtk picks a skill and sets nState to 1. Update then steps through a state
 * machine: approach or start (1), wait for the animation to end (2), run back to the start point
 * (3), and idle (0). The static skillEdit array and m_nCurrentCommand are read through
 * GetSkillEdit. Clicking a target moves the cursor only while idle.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneEditScript : MonoBehaviour
{
	private void Start()
	{
		// Scales game time to 1.2 for the whole scene.
		Time.timeScale = 1.2f;
		m_mainCamera = GameObject.Find("CenematicCam").GetComponent<GameCamera>();
		gCursor = (GameObject)Instantiate(Resources.Load("arrow/ArrowCursor"));
		// There are five slots, and ReadCharacter fills one per skill entry, so the data must list
		// at most five skills.
		skillEdit = new SkillEdit[5];
		bEditMode = true;
		GameObject gameObject = GameObject.Find("pos_hero");
		vStart = gameObject.transform.position;
		gTarget = GameObject.Find("pos_mon").GetComponent<GameCharacter>();
		gTargets = new GameCharacter[5];
		gTargets[0] = gTarget;
		gTargets[1] = GameObject.Find("pos_mon_2").GetComponent<GameCharacter>();
		gTargets[2] = GameObject.Find("pos_mon_3").GetComponent<GameCharacter>();
		gTargets[3] = GameObject.Find("pos_mon_4").GetComponent<GameCharacter>();
		gTargets[4] = GameObject.Find("pos_mon_5").GetComponent<GameCharacter>();
		tgle = GameObject.Find("Toggle").GetComponent<Toggle>();
		ReadCharacter();
		gCharacter.transform.position = gameObject.transform.position;
		gCharacter.transform.rotation = gameObject.transform.rotation;
		// The marker is destroyed after its pose is copied. vStart keeps its position as the point
		// the character returns to.
		UnityEngine.Object.Destroy(gameObject);
		gCharacter.m_gBattleMap = gMap;
		gCharacter.m_gTargets = gTargets;
		gCharacter.m_gTarget = gTarget.gameObject;
		gCharacter.m_bShadow = true;
		for (int i = 0; i < gTargets.Length; i++)
		{
			gTargets[i].m_CBClick = IsClickTarget;
			gTargets[i].m_bShadow = true;
		}
		// The cursor sits above the chosen target, offset by the first target's HP bar height.
		Vector3 position = gTargets[m_nCurrentTarget].transform.position;
		position.y += gTarget.m_HpBaroffset;
		gCursor.transform.position = position;
		cam = GameObject.Find("Main Camera").GetComponent<Camera>();
	}

	/// <summary>
	/// Target clicks are ignored while a skill is playing, when nState is not 0.
	/// </summary>
	private void IsClickTarget(GameCharacter gc)
	{
		if (nState == 0)
		{
			for (int i = 0; i < gTargets.Length; i++)
			{
				if (gTargets[i] == gc)
				{
					m_nCurrentTarget = i;
					Vector3 position = gTargets[m_nCurrentTarget].transform.position;
					position.y += gTarget.m_HpBaroffset;
					gCursor.transform.position = position;
				}
			}
		}
	}

	/// <summary>
	/// Returns null if the current command's slot was never filled.
	/// </summary>
	public static SkillEdit GetSkillEdit()
	{
		return skillEdit[m_nCurrentCommand];
	}

	private void ReadCharacter()
	{
		// Expects a TextAsset at "data/" plus strNameChar, with data.prefabs naming the character
		// prefab and data.skill holding the skill list.
		TextAsset textAsset = Resources.Load("data/" + strNameChar) as TextAsset;
		JsonReader reader = new JsonReader(textAsset.ToString());
		JsonData jsonData = JsonMapper.ToObject(reader);
		JsonData jsonData2 = jsonData["data"];
		string prefabs = jsonData2["prefabs"].ToString();
		JsonData jsonData3 = jsonData2["skill"];
		for (int i = 0; i < jsonData3.Count; i++)
		{
			JsonData jsSkill = jsonData3[i];
			skillEdit[i] = new SkillEdit(jsSkill);
		}
		GameObject gameObject = (GameObject)Instantiate(Resources.Load("Character/" + prefabs));
		gCharacter = gameObject.GetComponent<GameCharacter>();
		gCharacter.m_bModelOnly = true;
	}

	private void Update()
	{
		// Move mode 1 runs until within the skill distance, then plays anim_use with the cinematic
		// camera. Mode 0 snaps back to vPos and plays at once. Mode 2 moves only while
		// m_bRunToTarget is set, then fires the "Attacking" trigger.
		if (nState == 1)
		{
			Vector3 vector = gTarget.transform.position - gCharacter.transform.position;
			// Height is zeroed so the distance check is horizontal only.
			vector.y = 0f;
			if (GetSkillEdit().move == 1)
			{
				gCharacter.Move();
				if (vector.magnitude < GetSkillEdit().distance)
				{
					gCharacter.PlayAnimate(GetSkillEdit().anim_use, 0f);
					gCharacter.m_mainCam = m_mainCamera;
					gCharacter.UseCinematicCamera();
					nState = 2;
				}
			}
			else if (GetSkillEdit().move == 0)
			{
				gCharacter.transform.position = vPos;
				gCharacter.PlayAnimate(GetSkillEdit().anim_use, 0f);
				gCharacter.m_mainCam = m_mainCamera;
				gCharacter.UseCinematicCamera();
				nState = 2;
			}
			else if (GetSkillEdit().move == 2 && gCharacter.m_bRunToTarget)
			{
				gCharacter.Move();
				if (vector.magnitude < GetSkillEdit().distance)
				{
					gCharacter.m_bRunToTarget = false;
					gCharacter.GetComponent<Animator>().SetTrigger("Attacking");
					gCharacter.m_mainCam = m_mainCamera;
					gCharacter.UseCinematicCamera();
					nState = 2;
				}
			}
		}
		else if (nState == 2)
		{
			// Waits for bAnimateEnd, which ButtonAtk cleared before the skill started.
			if (gCharacter.bAnimateEnd)
			{
				if (GetSkillEdit().move == 1 || GetSkillEdit().move == 2)
				{
					gCharacter.PlayAnimate("Run", 0f);
					gCharacter.TurnTo(vStart);
					gCharacter.MovetoTarget(vStart, 9.7f);
					nState = 3;
				}
				else if (GetSkillEdit().move == 0)
				{
					gCharacter.transform.position = vPos;
					if (!GetSkillEdit().target.Equals("self"))
					{
						gCharacter.TurnTo(gTarget.transform.position);
					}
					nState = 0;
				}
			}
		}
		else if (nState == 3)
		{
			gCharacter.Move();
			Vector3 vector2 = vStart - gCharacter.transform.position;
			vector2.y = 0f;
			// The character counts as back at the start once within 0.1 units horizontally.
			if (vector2.magnitude < 0.1f)
			{
				gCharacter.CrossFadeAnimate("Idle");
				if (!GetSkillEdit().target.Equals("self"))
				{
					gCharacter.TurnTo(gTarget.transform.position);
				}
				nState = 0;
			}
		}
	}

	public void ButtonAtk(int iAtk)
	{
		// Button 5 cycles the camera set and wraps around. With three sets, the order is 0, 1, 2,
		// 0. This works even while a skill is playing.
		if (iAtk == 5)
		{
			nCamUse++;
			if (nCamUse > m_mainCamera.nNumCameraSet - 1)
			{
				nCamUse = 0;
			}
			m_mainCamera.ChangeCamUse(nCamUse);
		}
		else
		{
			// Skill buttons are ignored unless the state machine is idle.
			if (nState > 0)
			{
				return;
			}
			m_nCurrentCommand = iAtk;
			bShowCinematic = tgle.isOn;
			// Passive skills are not played, but m_nCurrentCommand has already switched to them.
			if (GetSkillEdit().type == "passive")
			{
				return;
			}
			if (GetSkillEdit().move == 1)
			{
				gCharacter.PlayAnimate("Run", 0f);
			}
			gTarget = gTargets[m_nCurrentTarget];
			// Group skills always aim at the first target, whatever the cursor selects.
			if (GetSkillEdit().target.Equals("group_foe"))
			{
				gTarget = gTargets[0];
			}
			gCharacter.m_gTarget = gTarget.gameObject;
			gCharacter.bAnimateEnd = false;
			vPos = gCharacter.transform.position;
			// Self-targeted skills neither turn nor move toward a target.
			if (!GetSkillEdit().target.Equals("self"))
			{
				gCharacter.TurnTo(gCharacter.m_gTarget.transform.position);
				gCharacter.MovetoTarget(gCharacter.m_gTarget, 9.7f);
			}
			// Mode 2 starts its animation right away, while the approach runs in state 1.
			if (GetSkillEdit().move == 2)
			{
				gCharacter.TurnTo(gTarget.transform.position);
				gCharacter.PlayAnimate(GetSkillEdit().anim_use, 0f);
				gCharacter.UseCinematicCamera();
			}
			nState = 1;
		}
	}

	public partial class SkillEdit
	{
		/// <summary>
		/// The move value is matched case-insensitively: "true" gives 1, "false" gives 0 and "by
		/// script" gives 2. Any other text leaves move unchanged. float.Parse and bool.Parse throw
		/// on malformed values.
		/// </summary>
		public SkillEdit(JsonData jsSkill)
		{
			anim_use = jsSkill["anim_use"].ToString();
			effect = jsSkill["effect"].ToString();
			shoot = jsSkill["shoot"].ToString();
			cinematic_cam = jsSkill["cinematic_cam"].ToString();
			target = jsSkill["target"].ToString();
			type = jsSkill["type"].ToString();
			distance = float.Parse(jsSkill["distance"].ToString());
			if (jsSkill["move"].ToString().ToLower().Equals("true"))
			{
				move = 1;
			}
			if (jsSkill["move"].ToString().ToLower().Equals("false"))
			{
				move = 0;
			}
			if (jsSkill["move"].ToString().ToLower().Equals("by script"))
			{
				move = 2;
			}
			disable_map = bool.Parse(jsSkill["disable_map"].ToString());
		}
	}
}
