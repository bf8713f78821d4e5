/*
 * Runs an orbiting game camera rig. At start it records the initial pose, loads a prefab of camera
 * anchor objects (arena, wave, stage or default) and turns each child, plus one scene object, into
 * a preset of look-at point, yaw, pitch and radius. Each Update, when edit mode is on or the asset
 * loader is ready, cinematic mode pins the rig to a target and applies shake. Otherwise
 * ProcessNormalCamera2 eases the current yaw, pitch, radius and look-at toward target values set
 * by ChangeCamUse, ChangeCameraView, ResetCam and ResetToOriginal. Enable/DisableCinematicCam
 * switch to animator-driven shots, saving and restoring the pose, turning the child cameras 180
 * degrees and back, and changing FOV.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class GameCamera : MonoBehaviour
{
	public bool CinematicMode
	{
		get
		{
			return m_bCinematicMode;
		}
	}

	public int NumCamCanUse
	{
		get
		{
			// The last slot of m_CamSet holds the item preset, so it is left out of the count;
			// with the four slots InitCamset creates this returns 3.
			return m_CamSet.Length - 1;
		}
	}

	public int CURCAM
	{
		get
		{
			return m_nCurrentCam;
		}
	}

	private void Start()
	{
		StartCamera();
	}

	internal void StartCamera()
	{
		// Current and target values start equal, so the first normal frame does not move the rig.
		m_vPosCam = base.transform.position;
		m_vFw = base.transform.forward;
		m_camAnimate = GetComponentInChildren<Animator>();
		m_camAnimate.speed = GamePlay.s_staticSpeed;
		m_fRoll = base.transform.rotation.eulerAngles.x;
		m_vOrbitAndRadius.x = base.transform.rotation.eulerAngles.y;
		m_vOrbitAndRadius.y = base.transform.position.magnitude;
		m_vOrbitAndRadiusTarget = m_vOrbitAndRadius;
		m_fRollTarget = m_fRoll;
		Vector2 vector = new Vector2(base.transform.position.x, base.transform.position.y);
		float magnitude = vector.magnitude;
		// The look-at point is the camera position pushed one radius forward along yaw and pitch.
		// For example, at (0,0,-10) with yaw 0 and pitch 0 the radius is 10, giving (0,0,0).
		// ProcessNormalCamera2 inverts this to rebuild the position.
		m_vLookAtTarget.x = base.transform.position.x + Mathf.Sin(m_vOrbitAndRadius.x * ((float)Math.PI / 180f)) * m_vOrbitAndRadius.y;
		m_vLookAtTarget.y = base.transform.position.y - Mathf.Sin(m_fRoll * ((float)Math.PI / 180f)) * m_vOrbitAndRadius.y;
		m_vLookAtTarget.z = base.transform.position.z + Mathf.Cos(m_vOrbitAndRadius.x * ((float)Math.PI / 180f)) * m_vOrbitAndRadius.y;
		m_fOrbitLookAt = m_vLookAtTarget;
		// Snapshot of the start pose, restored when ResetToOriginal raises m_bResetCam.
		m_OriginalCamSet = new Cameraset();
		m_OriginalCamSet.m_vPos = m_vPosCam;
		m_OriginalCamSet.m_vFw = m_vFw;
		m_OriginalCamSet.m_fAngle = base.transform.rotation.eulerAngles.y;
		m_OriginalCamSet.m_fRadius = base.transform.position.magnitude;
		m_OriginalCamSet.m_vLookAt = m_vLookAtTarget;
		m_OriginalCamSet.m_fRoll = m_fRoll;
		InitCamset();
		Camera[] componentsInChildren = GetComponentsInChildren<Camera>();
		if (componentsInChildren[0] != null)
		{
			componentsInChildren[0].transparencySortMode = TransparencySortMode.Perspective;
		}
		// Aspect is rounded to two decimals as text, so 4:3 reads "1.33" and 3:2 reads "1.50". Any
		// other aspect keeps the existing fFOV.
		string text = Camera.main.aspect.ToString("F2");
		if (text.Equals("1.33"))
		{
			fFOV = 42f;
		}
		else if (text.Equals("1.50"))
		{
			fFOV = 42f;
		}
		Camera.main.fieldOfView = fFOV;
		// The 3DText camera is looked up across the whole scene, while the Stage camera is looked
		// up under this rig.
		GameObject.Find("camLock/3DText Camera").GetComponent<Camera>().fieldOfView = fFOV;
		base.transform.Find("camLock/Stage Camera").GetComponent<Camera>().fieldOfView = fFOV;
		m_sprDim = base.transform.Find("camLock/Stage Camera/dim").GetComponent<SpriteRenderer>();
		// The dim overlay starts fully transparent, and SetDimColor later changes only its alpha.
		m_sprDim.color = new Color(1f, 1f, 1f, 0f);
	}

	internal void SetDimColor(float fDim)
	{
		if (m_sprDim == null)
		{
			// This fallback reads the SpriteRenderer on the Stage Camera object itself rather than
			// on its dim child.
			m_sprDim = base.transform.Find("camLock/Stage Camera").GetComponent<SpriteRenderer>();
		}
		// Only alpha is replaced, and the sprite's RGB is kept.
		Color color = m_sprDim.color;
		color.a = fDim;
		m_sprDim.color = color;
	}

	private void InitCamset()
	{
		if (!m_bInitCamset)
		{
			return;
		}
		// The previous preset prefab is destroyed so that repeated calls leave only one instance.
		if (CamSetDefaultEdit != null)
		{
			UnityEngine.Object.Destroy(CamSetDefaultEdit);
		}
		GameStage currentStage = GamePlay.GetCurrentStage();
		// Source priority: a rival set means the arena set; otherwise the current wave's
		// CameraSet, then the stage's CamUse, then the default.
		if (GamePlay.m_jsRival != null)
		{
			CamSetDefaultEdit = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Camera/CameraSet_Arena"), Vector3.zero, Quaternion.identity);
		}
		else if (currentStage != null)
		{
			string text = currentStage.GetCurrentWave().CameraSet;
			if (text.Equals(string.Empty))
			{
				text = currentStage.CamUse;
			}
			if (!text.Equals(string.Empty))
			{
				CamSetDefaultEdit = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Camera/" + text), Vector3.zero, Quaternion.identity);
			}
			else
			{
				CamSetDefaultEdit = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Camera/CameraSet_default"), Vector3.zero, Quaternion.identity);
			}
		}
		else
		{
			CamSetDefaultEdit = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Camera/CameraSet_default"), Vector3.zero, Quaternion.identity);
		}
		// Four presets are built. Slots 0 to 2 come from the prefab's first three children, and
		// slot 3 from the scene object CamAngle_item_self.
		nNumCameraSet = 3;
		m_CamSet = new Cameraset[4];
		for (int i = 0; i < m_CamSet.Length; i++)
		{
			m_CamSet[i] = new Cameraset();
			GameObject gameObject = null;
			if (i == m_CamSet.Length - 1)
			{
				gameObject = GameObject.Find("CamAngle_item_self");
			}
			else
			{
				gameObject = CamSetDefaultEdit.transform.GetChild(i).gameObject;
			}
			m_CamSet[i].m_vPos = gameObject.transform.position;
			m_CamSet[i].m_vFw = gameObject.transform.forward;
			m_CamSet[i].m_fAngle = gameObject.transform.rotation.eulerAngles.y;
			m_CamSet[i].m_fRoll = gameObject.transform.rotation.eulerAngles.x;
			m_CamSet[i].m_fRadius = gameObject.transform.position.magnitude;
			Vector3 zero = Vector3.zero;
			// Same look-at derivation as StartCamera, applied to each anchor.
			float num = Mathf.Sin(m_CamSet[i].m_fAngle * ((float)Math.PI / 180f));
			float num2 = Mathf.Sin(m_CamSet[i].m_fRoll * ((float)Math.PI / 180f));
			float num3 = Mathf.Cos(m_CamSet[i].m_fAngle * ((float)Math.PI / 180f));
			zero.x = gameObject.transform.position.x + num * m_CamSet[i].m_fRadius;
			zero.y = gameObject.transform.position.y - num2 * m_CamSet[i].m_fRadius;
			zero.z = gameObject.transform.position.z + num3 * m_CamSet[i].m_fRadius;
			m_CamSet[i].m_vLookAt = zero;
		}
		// ResetCam may already switch presets. The following ChangeCamUse then returns early if it
		// picks the preset already current.
		ResetCam();
		ChangeCamUse(GetChangeCam(), false);
	}

	private int GetChangeCam()
	{
		int result = 0;
		if (m_nLockCam == 0)
		{
			// The integer Random.Range excludes its upper bound, so with four slots this yields 0
			// to 2 and never the item preset.
			result = UnityEngine.Random.Range(0, m_CamSet.Length - 1);
		}
		else
		{
			// The lock is 1-based and 0 means random; for example, SetLockCam(2) selects preset 1.
			result = m_nLockCam - 1;
		}
		return result;
	}

	public void SetLockCam(int nCam)
	{
		m_nLockCam = nCam;
	}

	public void ChangeCam(string camName)
	{
		if (!m_bCinematicMode)
		{
			if (SceneEditScript.bEditMode)
			{
				// Edit mode loads by full resource path. Otherwise only the last path segment is
				// used as the asset name in the "skill_cam" bundle, so "a/b/atk01" loads "atk01".
				m_camAnimate.runtimeAnimatorController = Resources.Load(camName) as RuntimeAnimatorController;
			}
			else
			{
				string[] array = camName.Split('/');
				m_camAnimate.runtimeAnimatorController = (RuntimeAnimatorController)ABLoader.Load("skill_cam", array[array.Length - 1], typeof(RuntimeAnimatorController));
			}
		}
	}

	public void ChangeCamByResources(string camName, bool bForce = false)
	{
		// bForce allows the controller to be swapped even during a cinematic shot.
		if (!m_bCinematicMode || bForce)
		{
			m_camAnimate.runtimeAnimatorController = Resources.Load(camName) as RuntimeAnimatorController;
		}
	}

	public void DisableCinematicCam(bool bFromBurst = false)
	{
		if (m_bCinematicMode)
		{
			m_bCinematicMode = false;
			// Restores the pose backed up on entry to cinematic mode.
			base.transform.position = vBackUpPos;
			base.transform.rotation = vBackUpQua;
			// A burst exit leaves the animator in its current state instead of returning to
			// "camnormal".
			if (!bFromBurst)
			{
				m_camAnimate = GetComponentInChildren<Animator>();
				m_camAnimate.speed = GamePlay.s_staticSpeed;
				m_camAnimate.Play("camnormal");
			}
			GameObject gameObject = base.transform.Find("camLock/Main Camera").gameObject;
			// Undoes the +180 yaw from EnableCinematicCam. The two calls must stay paired, or
			// these cameras end up facing backwards.
			gameObject.transform.Rotate(new Vector3(0f, -180f, 0f));
			gameObject.GetComponent<Camera>().fieldOfView = fFOV;
			GameObject gameObject2 = base.transform.Find("camLock/3DText Camera").gameObject;
			gameObject2.transform.Rotate(new Vector3(0f, -180f, 0f));
			gameObject2.GetComponent<Camera>().fieldOfView = fFOV;
			GameObject gameObject3 = base.transform.Find("camLock/Stage Camera").gameObject;
			gameObject3.transform.Rotate(new Vector3(0f, -180f, 0f));
			gameObject3.GetComponent<Camera>().fieldOfView = fFOV;
			// Clearing the target stops ProcessCinematicCamera from pinning the rig, and ResetCam
			// then gives the normal orbit a preset target again.
			m_gLookAtTarget = null;
			ResetCam();
		}
	}

	public void EnableCinematicCam(string camUse, Vector3 vPos, float fAngle, GameCharacter gTarget = null, bool bBurst = false)
	{
		// The target is updated even when already in cinematic mode, so a repeat call retargets
		// without overwriting the backed-up pose.
		m_gLookAtTarget = gTarget;
		if (!m_bCinematicMode)
		{
			m_bCinematicMode = true;
			vCinematicPos = vPos;
			vBackUpPos = base.transform.position;
			vBackUpQua = base.transform.rotation;
			base.transform.position = vCinematicPos;
			base.transform.rotation = Quaternion.identity;
			base.transform.Rotate(new Vector3(0f, fAngle, 0f));
			GameObject gameObject = base.transform.Find("camLock/Main Camera").gameObject;
			gameObject.transform.Rotate(new Vector3(0f, 180f, 0f));
			gameObject.GetComponent<Camera>().fieldOfView = fFOVCinematic;
			// Burst FOV overrides the cinematic FOV just set.
			if (bBurst)
			{
				gameObject.GetComponent<Camera>().fieldOfView = fFOVBurst;
			}
			GameObject gameObject2 = base.transform.Find("camLock/3DText Camera").gameObject;
			gameObject2.transform.Rotate(new Vector3(0f, 180f, 0f));
			gameObject2.GetComponent<Camera>().fieldOfView = fFOVCinematic;
			if (bBurst)
			{
				gameObject2.GetComponent<Camera>().fieldOfView = fFOVBurst;
			}
			GameObject gameObject3 = base.transform.Find("camLock/Stage Camera").gameObject;
			gameObject3.transform.Rotate(new Vector3(0f, 180f, 0f));
			gameObject3.GetComponent<Camera>().fieldOfView = fFOVCinematic;
			if (bBurst)
			{
				gameObject3.GetComponent<Camera>().fieldOfView = fFOVBurst;
			}
			m_camAnimate = GetComponentInChildren<Animator>();
			m_camAnimate.speed = GamePlay.s_staticSpeed;
			m_camAnimate.Play(camUse);
		}
	}

	public void PlayCam(string camUse, Vector3 vPos, float fAngle, GameCharacter gTarget = null)
	{
		// Plays a shot without changing mode, pose backup or FOV.
		m_gLookAtTarget = gTarget;
		m_camAnimate = GetComponentInChildren<Animator>();
		m_camAnimate.speed = GamePlay.s_staticSpeed;
		m_camAnimate.Play(camUse);
	}

	private void Update()
	{
		if (SceneEditScript.bEditMode || ABLoader.IsReady())
		{
			ProcessCinematicCamera();
			// Outside cinematic mode, edit mode first re-reads the presets from the edited
			// anchors, then the orbit is eased.
			if (!m_bCinematicMode)
			{
				if (SceneEditScript.bEditMode)
				{
					ProcessEditCam();
				}
				ProcessNormalCamera2();
			}
			// The critical flag is consumed here, so each hit starts one shake.
			if (m_ScBat != null && m_ScBat.bCritical)
			{
				m_ScBat.bCritical = false;
				StartCoroutine("ShakeCam");
			}
		}
	}

	private void ProcessEditCam()
	{
		if (CamSetDefaultEdit == null)
		{
			CamSetDefaultEdit = GameObject.Find("CameraSet_default");
		}
		// Skips the item slot, refreshes presets 0 to 2 from the live anchors, then retargets the
		// current preset.
		for (int i = 0; i < m_CamSet.Length - 1; i++)
		{
			GameObject gameObject = CamSetDefaultEdit.transform.GetChild(i).gameObject;
			m_CamSet[i].m_vPos = gameObject.transform.position;
			m_CamSet[i].m_vFw = gameObject.transform.forward;
			m_CamSet[i].m_fAngle = gameObject.transform.rotation.eulerAngles.y;
			m_CamSet[i].m_fRoll = gameObject.transform.rotation.eulerAngles.x;
			m_CamSet[i].m_fRadius = gameObject.transform.position.magnitude;
			Vector3 zero = Vector3.zero;
			float num = Mathf.Sin(m_CamSet[i].m_fAngle * ((float)Math.PI / 180f));
			float num2 = Mathf.Sin(m_CamSet[i].m_fRoll * ((float)Math.PI / 180f));
			float num3 = Mathf.Cos(m_CamSet[i].m_fAngle * ((float)Math.PI / 180f));
			zero.x = gameObject.transform.position.x + num * m_CamSet[i].m_fRadius;
			zero.y = gameObject.transform.position.y - num2 * m_CamSet[i].m_fRadius;
			zero.z = gameObject.transform.position.z + num3 * m_CamSet[i].m_fRadius;
			m_CamSet[i].m_vLookAt = zero;
		}
		m_vLookAtTarget = m_CamSet[m_nCurrentCam].m_vLookAt;
		m_vOrbitAndRadiusTarget.x = m_CamSet[m_nCurrentCam].m_fAngle;
		m_vOrbitAndRadiusTarget.y = m_CamSet[m_nCurrentCam].m_fRadius;
		m_fRollTarget = m_CamSet[m_nCurrentCam].m_fRoll;
		m_vOrbitAndRadiusTarget.z = 0f;
	}

	private IEnumerator ShakeCam()
	{
		int nFrame = 0;
		while (nFrame < 15)
		{
			// The integer is passed to Mathf.Sin as radians, giving each axis an offset within
			// ±0.2. The coroutine yields once per frame, so the shake lasts 15 frames and then
			// clears.
			vecShake.x = Mathf.Sin(UnityEngine.Random.Range(0, 360)) * 0.2f;
			vecShake.y = Mathf.Sin(UnityEngine.Random.Range(0, 360)) * 0.2f;
			nFrame++;
			yield return null;
		}
		vecShake = Vector3.zero;
	}

	private void ProcessCinematicCamera()
	{
		if (m_bCinematicMode)
		{
			GameObject gameObject = base.transform.Find("camLock/Main Camera").gameObject;
			GameObject gameObject2 = base.transform.Find("camLock/Stage Camera").gameObject;
			// In cinematic mode the shake is a local offset on these two cameras; in normal mode
			// it is added to the rig position instead.
			gameObject.transform.localPosition = vecShake;
			gameObject2.transform.localPosition = vecShake;
		}
		if (m_gLookAtTarget != null)
		{
			// This also runs outside cinematic mode, but ProcessNormalCamera2 overwrites the
			// position later in the same Update.
			base.transform.position = m_gLookAtTarget.transform.position;
		}
	}

	private void ProcessNormalCamera2()
	{
		if (m_bResetCam)
		{
			// A reset is a one-shot request consumed on this frame.
			m_bResetCam = false;
			m_fCameraMoveSpeed = 1f;
			m_vLookAtTarget = m_OriginalCamSet.m_vLookAt;
			m_vOrbitAndRadiusTarget.x = m_OriginalCamSet.m_fAngle;
			m_vOrbitAndRadiusTarget.y = m_OriginalCamSet.m_fRadius;
			m_fRollTarget = m_OriginalCamSet.m_fRoll;
			m_vOrbitAndRadiusTarget.z = 0f;
		}
		Vector3 p_vPos = Vector3.zero;
		Quaternion rotation = base.transform.rotation;
		// The look-at point trails its target with a 0.05 s smoothing time.
		m_fOrbitLookAt = Vector3.SmoothDamp(m_fOrbitLookAt, m_vLookAtTarget, ref m_CamMoveVelo, 0.05f);
		// The sign of the difference returned by GameUtil.CalAngleNear picks the direction. Each
		// step is that difference × deltaTime × 2.5, so 40 degrees at 0.02 s moves 2 degrees,
		// clamped once the target is passed.
		float num = GameUtil.CalAngleNear(m_vOrbitAndRadius.x, m_vOrbitAndRadiusTarget.x);
		float num2 = GameUtil.CalAngleNear(m_fRoll, m_fRollTarget);
		if (num < 0f)
		{
			m_vOrbitAndRadius.x += num * Time.deltaTime * 2.5f;
			if (m_vOrbitAndRadius.x <= m_vOrbitAndRadiusTarget.x)
			{
				m_vOrbitAndRadius.x = m_vOrbitAndRadiusTarget.x;
			}
		}
		else if (num > 0f)
		{
			m_vOrbitAndRadius.x += num * Time.deltaTime * 2.5f;
			if (m_vOrbitAndRadius.x >= m_vOrbitAndRadiusTarget.x)
			{
				m_vOrbitAndRadius.x = m_vOrbitAndRadiusTarget.x;
			}
		}
		if (num2 < 0f)
		{
			m_fRoll += num2 * Time.deltaTime * 2.5f;
			if (m_fRoll <= m_fRollTarget)
			{
				m_fRoll = m_fRollTarget;
			}
		}
		else if (num2 > 0f)
		{
			m_fRoll += num2 * Time.deltaTime * 2.5f;
			if (m_fRoll >= m_fRollTarget)
			{
				m_fRoll = m_fRollTarget;
			}
		}
		float num3 = m_vOrbitAndRadius.x * ((float)Math.PI / 180f);
		float num4 = m_fRoll * ((float)Math.PI / 180f);
		MoveToLimit(ref m_vOrbitAndRadius.y, ref m_vOrbitAndRadiusTarget.y);
		// This inverts the look-at derivation: with yaw 90, pitch 0, radius 10 and look-at at the
		// origin, the position is (-10,0,0).
		p_vPos.x = m_fOrbitLookAt.x - Mathf.Sin(num3) * m_vOrbitAndRadius.y;
		p_vPos.y = m_fOrbitLookAt.y + Mathf.Sin(num4) * m_vOrbitAndRadius.y;
		p_vPos.z = m_fOrbitLookAt.z - Mathf.Cos(num3) * m_vOrbitAndRadius.y;
		// Wrapped after use. C# % keeps the sign, so negative angles stay negative.
		m_vOrbitAndRadius.x %= 360f;
		m_fRoll %= 360f;
		rotation.eulerAngles = new Vector3(m_fRoll, m_vOrbitAndRadius.x, 0f);
		base.transform.position = p_vPos + vecShake;
		base.transform.rotation = rotation;
	}

	private void MoveToLimit(ref float fPos, ref float fTarget)
	{
		if (fPos > fTarget)
		{
			// Step proportional to the remaining gap: from 20 toward 10 at speed 1 and deltaTime
			// 0.1 moves to 19. The clamp stops an overshoot when speed × deltaTime exceeds 1.
			float num = (fPos - fTarget) * m_fCameraMoveSpeed;
			fPos -= num * Time.deltaTime;
			if (fPos < fTarget)
			{
				fPos = fTarget;
			}
		}
		else if (fPos < fTarget)
		{
			float num2 = (fTarget - fPos) * m_fCameraMoveSpeed;
			fPos += num2 * Time.deltaTime;
			if (fPos > fTarget)
			{
				fPos = fTarget;
			}
		}
	}

	public void LookAt(Vector3 vTarget)
	{
		// The direction is measured from the start position stored in m_vPosCam, not from the
		// current transform.
		Vector3 vector = vTarget - m_vPosCam;
		Vector3 normalized = vector.normalized;
		m_vFwdTarget = normalized;
	}

	public void ChangeCameraView(Vector3 vLookAt, float fAngle, float fRoll, float fRadius, float fSpeed = 1f)
	{
		if (!m_bCinematicMode)
		{
			bool flag = false;
			m_vLookAtTarget = vLookAt;
			m_vOrbitAndRadiusTarget.x = fAngle;
			m_vOrbitAndRadiusTarget.y = fRadius;
			m_vOrbitAndRadiusTarget.z = 0f;
			m_fCameraMoveSpeed = fSpeed;
			m_fRollTarget = fRoll;
			// Marks a manual view, so a later ChangeCamUse with the same id is not skipped.
			bCameraFromCoding = true;
			if (flag)
			{
				m_vOrbitAndRadius = m_vOrbitAndRadiusTarget;
				m_fRoll = m_fRollTarget;
			}
		}
	}

	public void ChangeCamUseItem(bool bCutIn = false)
	{
		ChangeCamUse(m_CamSet.Length - 1, bCutIn);
	}

	public void ChangeCamUse(int nId, bool bCutIn = false)
	{
		// Skips re-targeting the same preset unless ChangeCameraView has overridden it.
		if (m_nCurrentCam == nId && !bCameraFromCoding)
		{
			return;
		}
		// 100 is a sentinel meaning choose through GetChangeCam, which honours the lock.
		if (nId == 100)
		{
			nId = GetChangeCam();
		}
		bCameraFromCoding = false;
		m_fCameraMoveSpeed = 1f;
		m_vLookAtTarget = m_CamSet[nId].m_vLookAt;
		m_vOrbitAndRadiusTarget.x = m_CamSet[nId].m_fAngle;
		m_vOrbitAndRadiusTarget.y = m_CamSet[nId].m_fRadius;
		m_fRollTarget = m_CamSet[nId].m_fRoll;
		m_vOrbitAndRadiusTarget.z = 0f;
		m_nCurrentCam = nId;
		if (bCutIn)
		{
			// A cut-in snaps current values to the target; otherwise ProcessNormalCamera2 eases
			// toward it.
			m_vOrbitAndRadius = m_vOrbitAndRadiusTarget;
			m_fOrbitLookAt = m_vLookAtTarget;
			m_fRoll = m_fRollTarget;
		}
	}

	public void ResetToOriginal(bool bCutIn = false)
	{
		// Only raises the request; the next normal-camera frame applies the original pose.
		m_bResetCam = true;
	}

	public void ResetCam()
	{
		// Range(0,100) yields 0 to 99, so about 89% of calls pass the random check. The counter
		// must exceed 3, so a change happens at the earliest on the fourth call after the previous
		// one.
		if (UnityEngine.Random.Range(0, 100) > 10 && nTurnCountToChangeCam > 3)
		{
			nTurnCountToChangeCam = 0;
			m_fCameraMoveSpeed = 1f;
			ChangeCamUse(GetChangeCam(), false);
		}
		else if (!m_bCinematicMode)
		{
			// Re-applies the current preset; ChangeCamUse returns early unless a manual view is
			// active.
			ChangeCamUse(m_nCurrentCam, false);
		}
		nTurnCountToChangeCam++;
	}

	public void FollowTarget(GameObject gTarget, float fDistance)
	{
		Vector3 vector = gTarget.transform.position;
		if (gCurrentTarget != gTarget)
		{
			// The direction is picked once per new target: its forward with x and z jittered by up
			// to ±0.6, then normalised.
			vCamLockDir = gTarget.transform.forward;
			gCurrentTarget = gTarget;
			vCamLockDir.x += UnityEngine.Random.Range(-0.6f, 0.6f);
			vCamLockDir.z += UnityEngine.Random.Range(-0.6f, 0.6f);
			vCamLockDir.Normalize();
		}
		// The desired spot is the target plus the direction times the distance, raised 2.4. The
		// forward vector points back at the target, and only target fields are stored, so the
		// transform itself is not moved here.
		vector += vCamLockDir * fDistance;
		vector.y += 2.4f;
		Vector3 vector2 = gCurrentTarget.transform.position - vector;
		Vector3 vFwdTarget = vector2.normalized;
		m_vPosTarget = vector;
		m_vFwdTarget = vFwdTarget;
	}
}
