/*
 * Drives a skill preview scene for one character. Start loads the character's JSON data and
 * prefab, places the model on the hero marker and registers five monster markers as clickable
 * targets. ButtonAtk picks a skill slot and a target and sets nState to 1. Update then runs a
 * small state machine: state 1 approaches or plays the skill, state 2 waits for the animation to
 * end, state 3 runs back to the start point, and state 0 is idle and accepts new commands. The
 * chosen skill lives in static fields and is read through GetSkillEdit.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class SceneEditScript : MonoBehaviour
{
	public string strNameChar;

	public GameBattleMap gMap;

	private GameObject gChar;

	private GameObject gCursor;

	private GameCharacter gCharacter;

	private GameCharacter gTarget;

	private GameCharacter[] gTargets;

	private Camera cam;

	/// <summary>
	/// Index into gTargets, set by clicking a target; it starts at 0, which is pos_mon.
	/// </summary>
	private int m_nCurrentTarget;

	/// <summary>
	/// Hero marker position, captured before the marker is destroyed; moving skills run back to it.
	/// </summary>
	private Vector3 vStart;

	public static bool bEditMode;

	private Toggle tgle;

	/// <summary>
	/// Five slots filled in order from the JSON "skill" array; slots beyond the skill count stay
	/// null and ButtonAtk ignores them.
	/// </summary>
	private static SceneEditScript.SkillEdit[] skillEdit;

	/// <summary>
	/// Slot index chosen by ButtonAtk; GetSkillEdit reads it.
	/// </summary>
	private static int m_nCurrentCommand = 0;

	private GameCamera m_mainCamera;

	/// <summary>
	/// Character position when the current skill started; stationary skills snap back to it.
	/// </summary>
	private Vector3 vPos;

	/// <summary>
	/// 0 idle, 1 starting or approaching, 2 waiting for the animation to end, 3 returning to
	/// vStart.
	/// </summary>
	private int nState;

	/// <summary>
	/// Camera set index, cycled by button 5.
	/// </summary>
	private int nCamUse;

	internal static bool bShowCinematic = false;

	/// <summary>
	/// Returns the slot chosen by ButtonAtk, which is slot 0 before any choice; the array only
	/// exists after Start.
	/// </summary>
	public static SceneEditScript.SkillEdit GetSkillEdit()
	{
		return SceneEditScript.skillEdit[SceneEditScript.m_nCurrentCommand];
	}

	private void Start()
	{
		// Runs the whole scene 20% faster than real time.
		Time.timeScale = 1.2f;
		this.m_mainCamera = GameObject.Find("CenematicCam").GetComponent<GameCamera>();
		this.gCursor = (UnityEngine.Object.Instantiate(Resources.Load("arrow/ArrowCursor")) as GameObject);
		// The array is allocated here because ReadCharacter fills it.
		SceneEditScript.skillEdit = new SceneEditScript.SkillEdit[5];
		SceneEditScript.bEditMode = true;
		GameObject goHeroPos = GameObject.Find("pos_hero");
		this.vStart = goHeroPos.transform.position;
		this.gTarget = GameObject.Find("pos_mon").GetComponent<GameCharacter>();
		this.gTargets = new GameCharacter[5];
		this.gTargets[0] = this.gTarget;
		this.gTargets[1] = GameObject.Find("pos_mon_2").GetComponent<GameCharacter>();
		this.gTargets[2] = GameObject.Find("pos_mon_3").GetComponent<GameCharacter>();
		this.gTargets[3] = GameObject.Find("pos_mon_4").GetComponent<GameCharacter>();
		this.gTargets[4] = GameObject.Find("pos_mon_5").GetComponent<GameCharacter>();
		this.tgle = GameObject.Find("Toggle").GetComponent<Toggle>();
		// Creates gCharacter, so it must come before the lines that place and configure it.
		this.ReadCharacter();
		this.gCharacter.transform.position = goHeroPos.transform.position;
		this.gCharacter.transform.rotation = goHeroPos.transform.rotation;
		// The marker is removed after its pose is copied; vStart still holds its position.
		UnityEngine.Object.Destroy(goHeroPos);
		this.gCharacter.m_gBattleMap = this.gMap;
		this.gCharacter.m_gTargets = this.gTargets;
		this.gCharacter.m_gTarget = this.gTarget.gameObject;
		this.gCharacter.m_bShadow = true;
		for (int i = 0; i < this.gTargets.Length; i++)
		{
			// A click on any target calls IsClickTarget.
			this.gTargets[i].m_CBClick = new Action<GameCharacter>(this.IsClickTarget);
			this.gTargets[i].m_bShadow = true;
			if (this.m_nCurrentTarget == i)
			{
			}
		}
		Vector3 vCursorPos = this.gTargets[this.m_nCurrentTarget].transform.position;
		// The cursor height offset always comes from gTarget, which is the first monster at this
		// point.
		vCursorPos.y += this.gTarget.m_HpBaroffset;
		this.gCursor.transform.position = vCursorPos;
		this.cam = GameObject.Find("Main Camera").GetComponent<Camera>();
	}

	/// <summary>
	/// Only while idle, finds the clicked character in gTargets, makes it current and moves the
	/// cursor above it; characters not in the list are ignored.
	/// </summary>
	private void IsClickTarget(GameCharacter gc)
	{
		if (this.nState == 0)
		{
			for (int i = 0; i < this.gTargets.Length; i++)
			{
				if (this.gTargets[i] == gc)
				{
					this.m_nCurrentTarget = i;
					Vector3 vCursorPos = this.gTargets[this.m_nCurrentTarget].transform.position;
					vCursorPos.y += this.gTarget.m_HpBaroffset;
					this.gCursor.transform.position = vCursorPos;
				}
			}
		}
	}

	/// <summary>
	/// Loads the TextAsset "data/&lt;strNameChar&gt;" and expects a root "data" object holding a
	/// "prefabs" name and a "skill" array. It builds one SkillEdit per entry, then instantiates
	/// "Character/&lt;prefabs&gt;" as a model-only character.
	/// </summary>
	private void ReadCharacter()
	{
		TextAsset textAsset = Resources.Load("data/" + this.strNameChar) as TextAsset;
		JsonReader reader = new JsonReader(textAsset.ToString());
		JsonData jsRoot = JsonMapper.ToObject(reader);
		JsonData jsData = jsRoot["data"];
		string strPrefab = jsData["prefabs"].ToString();
		JsonData jsSkills = jsData["skill"];
		for (int i = 0; i < jsSkills.Count; i++)
		{
			JsonData jsSkill = jsSkills[i];
			SceneEditScript.skillEdit[i] = new SceneEditScript.SkillEdit(jsSkill);
		}
		GameObject goCharacter = UnityEngine.Object.Instantiate(Resources.Load("Character/" + strPrefab)) as GameObject;
		this.gCharacter = goCharacter.GetComponent<GameCharacter>();
		this.gCharacter.m_bModelOnly = true;
	}

	private void Update()
	{
		if (this.nState == 1)
		{
			// Horizontal offset to the target; y is zeroed so height differences do not count
			// toward the trigger distance.
			Vector3 a = this.gTarget.transform.position - this.gCharacter.transform.position;
			a.y = 0f;
			// Move 1 runs toward the target each frame and starts the skill animation and
			// cinematic camera once within distance.
			if (SceneEditScript.GetSkillEdit().move == 1)
			{
				this.gCharacter.Move();
				if (a.magnitude < SceneEditScript.GetSkillEdit().distance)
				{
					this.gCharacter.PlayAnimate(SceneEditScript.GetSkillEdit().anim_use, 0f);
					this.gCharacter.m_mainCam = this.m_mainCamera;
					this.gCharacter.UseCinematicCamera();
					this.nState = 2;
				}
			}
			else if (SceneEditScript.GetSkillEdit().move == 0)
			{
				// Move 0 undoes the MovetoTarget started in ButtonAtk by putting the character
				// back at vPos.
				this.gCharacter.transform.position = this.vPos;
				this.gCharacter.PlayAnimate(SceneEditScript.GetSkillEdit().anim_use, 0f);
				this.gCharacter.m_mainCam = this.m_mainCamera;
				this.gCharacter.UseCinematicCamera();
				this.nState = 2;
			}
			else if (SceneEditScript.GetSkillEdit().move == 2 && this.gCharacter.m_bRunToTarget)
			{
				this.gCharacter.Move();
				if (a.magnitude < SceneEditScript.GetSkillEdit().distance)
				{
					this.gCharacter.m_bRunToTarget = false;
					this.gCharacter.GetComponent<Animator>().SetTrigger("Attacking");
					this.gCharacter.m_mainCam = this.m_mainCamera;
					this.gCharacter.UseCinematicCamera();
					this.nState = 2;
				}
			}
		}
		else if (this.nState == 2)
		{
			// ButtonAtk cleared this flag, so the state waits for this skill's animation.
			if (this.gCharacter.bAnimateEnd)
			{
				if (SceneEditScript.GetSkillEdit().move == 1 || SceneEditScript.GetSkillEdit().move == 2)
				{
					this.gCharacter.PlayAnimate("Run", 0f);
					Vector3 vToStart = this.vStart - this.gCharacter.transform.position;
					vToStart.y = 0f;
					this.gCharacter.TurnTo(this.vStart);
					// Moving skills head back to vStart at speed 9.7; state 3 finishes the trip.
					this.gCharacter.MovetoTarget(this.vStart, 9.7f, string.Empty);
					this.nState = 3;
				}
				else if (SceneEditScript.GetSkillEdit().move == 0)
				{
					// Stationary skills snap back to vPos and face the target unless the skill
					// targets "self".
					this.gCharacter.transform.position = this.vPos;
					if (!SceneEditScript.GetSkillEdit().target.Equals("self"))
					{
						this.gCharacter.TurnTo(this.gTarget.transform.position);
					}
					this.nState = 0;
				}
			}
		}
		else if (this.nState == 3)
		{
			this.gCharacter.Move();
			Vector3 vToStart = this.vStart - this.gCharacter.transform.position;
			vToStart.y = 0f;
			// Arrival counts once within 0.1 units horizontally; the character then idles and
			// faces the target.
			if (vToStart.magnitude < 0.1f)
			{

				this.gCharacter.CrossFadeAnimate("Idle");
				if (!SceneEditScript.GetSkillEdit().target.Equals("self"))
				{
					this.gCharacter.TurnTo(this.gTarget.transform.position);
				}
				this.nState = 0;
			}
		}
	}

	/// <summary>
	/// A value of 5 cycles camera sets, e.g. with three sets nCamUse goes 0, 1, 2, 0. Values 0 to 4
	/// select a skill slot and start it unless a skill is running, the slot is empty or the skill
	/// is passive.
	/// </summary>
	public void ButtonAtk(int a)
	{
		if (a == 5)
		{
			this.nCamUse++;
			if (this.nCamUse > this.m_mainCamera.nNumCameraSet - 1)
			{
				this.nCamUse = 0;
			}
			this.m_mainCamera.ChangeCamUse(this.nCamUse, false);
		}
		else
		{
			if (this.nState > 0)
			{
				return;
			}
			if (SceneEditScript.skillEdit[a] == null)
			{
				return;
			}
			SceneEditScript.m_nCurrentCommand = a;
			// The toggle state is copied on each command.
			SceneEditScript.bShowCinematic = this.tgle.isOn;
			// A passive skill still becomes the current command but nothing plays.
			if (SceneEditScript.GetSkillEdit().type == "passive")
			{
				return;
			}
			if (SceneEditScript.GetSkillEdit().move == 1)
			{
				this.gCharacter.PlayAnimate("Run", 0f);
			}
			// group_foe skills always aim at gTargets[0], whichever target was clicked.
			this.gTarget = this.gTargets[this.m_nCurrentTarget];
			if (SceneEditScript.GetSkillEdit().target.Equals("group_foe"))
			{
				this.gTarget = this.gTargets[0];
			}
			this.gCharacter.m_gTarget = this.gTarget.gameObject;
			// Cleared so state 2 waits for this skill's own animation end.
			this.gCharacter.bAnimateEnd = false;
			this.vPos = this.gCharacter.transform.position;
			// Every non-self skill turns and starts moving toward the target at 9.7; for move 0
			// the next Update resets the position to vPos.
			if (!SceneEditScript.GetSkillEdit().target.Equals("self"))
			{
				Vector3 vToTarget = this.gTarget.transform.position - this.gCharacter.transform.position;
				vToTarget.y = 0f;
				this.gCharacter.TurnTo(this.gCharacter.m_gTarget.transform.position);
				this.gCharacter.MovetoTarget(this.gCharacter.m_gTarget, 9.7f, string.Empty);
			}
			// Move 2 starts its animation and cinematic camera at once rather than on arrival.
			if (SceneEditScript.GetSkillEdit().move == 2)
			{
				this.gCharacter.TurnTo(this.gTarget.transform.position);
				this.gCharacter.PlayAnimate(SceneEditScript.GetSkillEdit().anim_use, 0f);
				this.gCharacter.UseCinematicCamera();
			}
			this.nState = 1;
		}
	}

	/// <summary>
	/// One skill entry read from JSON. Every key is read, so each must be present. "move" maps
	/// case-insensitively "true" to 1, "false" to 0 and "by script" to 2; any other text leaves it
	/// at 0. distance and disable_map go through float.Parse and bool.Parse.
	/// </summary>
	public class SkillEdit
	{
		public string anim_use;

		public string effect;

		public string shoot;

		public string cinematic_cam;

		public string target;

		public string type;

		public float distance;

		public int move;

		public bool disable_map;

		public SkillEdit(LitJson.JsonData jsSkill)
		{
			this.anim_use = jsSkill["anim_use"].ToString();
			this.effect = jsSkill["effect"].ToString();
			this.shoot = jsSkill["shoot"].ToString();
			this.cinematic_cam = jsSkill["cinematic_cam"].ToString();
			this.target = jsSkill["target"].ToString();
			this.type = jsSkill["type"].ToString();
			this.distance = float.Parse(jsSkill["distance"].ToString());
			if (jsSkill["move"].ToString().ToLower().Equals("true"))
			{
				this.move = 1;
			}
			if (jsSkill["move"].ToString().ToLower().Equals("false"))
			{
				this.move = 0;
			}
			if (jsSkill["move"].ToString().ToLower().Equals("by script"))
			{
				this.move = 2;
			}
			this.disable_map = bool.Parse(jsSkill["disable_map"].ToString());
		}
	}
}
