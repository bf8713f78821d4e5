/*
 * Drives a battle camera rig that orbits a smoothed look-at point, easing yaw, pitch and distance
 * toward a chosen preset view, and switches into Animator-driven cinematic shots and back.
 * InitCamset fills an array of Cameraset presets from the children of an instantiated preset
 * prefab plus one scene object. ChangeCamUse, ChangeCameraView and ResetCam only set target
 * values; Update then moves the live values toward those targets each frame through
 * ProcessNormalCamera2. EnableCinematicCam and DisableCinematicCam work as a pair: one saves the
 * rig pose and turns the child cameras by 180 degrees, and the other restores the pose and undoes
 * the turn. A shake coroutine writes an offset that both update paths add to the cameras, and a
 * few static helpers for Android toasts and Base64 text sit alongside.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
 using UnityEngine;

     /// <summary>
     /// One preset camera view as read from a placed object: its world position and forward, yaw
     /// (m_fAngle, Euler y) and pitch (m_fRoll, Euler x) in degrees, its distance from the world
     /// origin (m_fRadius) and the look-at point derived from them.
     /// </summary>
     public class Cameraset
     {
         public Vector3 m_vPos;
         public Vector3 m_vFw;
         public Vector3 m_vLookAt;

         public float m_fAngle;
         /// <summary>
         /// Magnitude of the position, so the distance from the world origin rather than from the
         /// look-at point.
         /// </summary>
         public float m_fRadius;

         public float m_fRoll;
         public float m_fYaw;
      
     
		 
}

public class GameCamera : MonoBehaviour {
    private Vector3 m_vPosCam;              // 카메라의 위치.
    public Vector3 m_CamMoveVelo = Vector3.zero;    // 카메라가 움직일 때의 보간 속도.
    private float m_fMoveTime = 0.05f;
    Vector3 m_vFw;              // 카메라의 보는 방향.
    public float m_fDistaceTarget = 0.0f;

    private Animator m_camAnimate;
    /// <summary>
    /// While true the orbit update is skipped and most view-changing calls do nothing; only
    /// EnableCinematicCam sets it and only DisableCinematicCam clears it.
    /// </summary>
    private bool m_bCinematicMode = false;

    public bool CinematicMode
    {
        get { return m_bCinematicMode; }
    }

    /// <summary>
    /// Entries 0 to Length-2 come from the preset prefab and the last entry is the item view. Null
    /// until InitCamset runs, so NumCamCanUse and the preset calls need StartCamera first.
    /// </summary>
    Cameraset[] m_CamSet;
    /// <summary>
    /// x is the current yaw in degrees and y the current orbit radius; z is kept at 0.
    /// </summary>
    Vector3 vOrbitAndRadius = new Vector3();
    Vector3 vOrbitAndRadiusTarget = new Vector3();
    /// <summary>
    /// vOrbitLookAt is the smoothed point the camera orbits, and vLookAtTarget is where that point
    /// is heading.
    /// </summary>
    Vector3 vOrbitLookAt = Vector3.zero;
    Vector3 vLookAtTarget = Vector3.zero;

    /// <summary>
    /// Current pitch in degrees and its target, used as the Euler x angle of the rig.
    /// </summary>
    float fRoll = 6.6f;
    float fRollTarget = 6.6f;

    public int NumCamCanUse
    {
        // Counts only the prefab presets and leaves out the item view in the last slot; reading it
        // before InitCamset has built the array throws.
        get { return m_CamSet.Length - 1; }
    }
    public int CURCAM
    {
        get { return m_nCurrentCam; }
    }
    /// <summary>
    /// Starts at 3, which is the item slot once InitCamset builds four entries.
    /// </summary>
    private int m_nCurrentCam = 3;

    

	// Use this for initialization
	void Start () {

        StartCamera();

    }
    internal SceneBattle m_ScBat;
    internal System.Collections.ArrayList m_BillBoardList = new System.Collections.ArrayList();


   /// <summary>
   /// Reads the rig's current pose as both the current and the target orbit state, so the first
   /// update does not move it. It also keeps that pose as m_OriginalCamSet for ResetToOriginal.
   /// </summary>
   internal void StartCamera()
    {
      

        m_vPosCam = transform.position;
        m_vFw = transform.forward;
        
        m_camAnimate = GetComponentInChildren<Animator>();
        m_camAnimate.speed = GamePlay.s_staticSpeed;
        fRoll = transform.rotation.eulerAngles.x;
        vOrbitAndRadius.x = transform.rotation.eulerAngles.y;
        // The radius is the distance from the world origin, the same measure InitCamset uses for
        // presets.
        vOrbitAndRadius.y = transform.position.magnitude;
        vOrbitAndRadiusTarget = vOrbitAndRadius;
        fRollTarget = fRoll;

        float fDistance = new Vector2(transform.position.x, transform.position.y).magnitude;

        // Inverse of the placement in ProcessNormalCamera2: for yaw 0, pitch 30 and radius 10 at
        // (0, 5, -8.66) this gives look-at (0, 0, 1.34), and the update puts the camera back at
        // (0, 5, -8.66).
        vLookAtTarget.x = (transform.position.x + Mathf.Sin(vOrbitAndRadius.x* Mathf.Deg2Rad) * vOrbitAndRadius.y);
        vLookAtTarget.y = (transform.position.y - Mathf.Sin(fRoll *Mathf.Deg2Rad) * vOrbitAndRadius.y);
        vLookAtTarget.z = (transform.position.z + Mathf.Cos(vOrbitAndRadius.x * Mathf.Deg2Rad) * vOrbitAndRadius.y);
        vOrbitLookAt = vLookAtTarget;

        
        m_OriginalCamSet = new Cameraset();
        m_OriginalCamSet.m_vPos = m_vPosCam;
        m_OriginalCamSet.m_vFw = m_vFw;
        m_OriginalCamSet.m_fAngle = transform.rotation.eulerAngles.y;
        m_OriginalCamSet.m_fRadius = transform.position.magnitude;
        m_OriginalCamSet.m_vLookAt = vLookAtTarget;
        m_OriginalCamSet.m_fRoll = fRoll;

        // InitCamset builds m_CamSet when m_bInitCamset is set (as it is by default).
        InitCamset();

        Camera[] ca = GetComponentsInChildren<Camera>();
        // Perspective mode sorts transparent objects by distance from the camera position; it is
        // set on the first child camera only.
        if (ca[0] != null) { ca[0].transparencySortMode = TransparencySortMode.Perspective; }

        // Aspect is compared as a two-decimal string, so 4:3 gives "1.33" and 3:2 gives "1.50".
        // Both raise the field of view to 42, and any other aspect keeps 31.
        var aspect = Camera.main.aspect.ToString("F2");
        if (aspect.Equals("1.33"))
		{
            fFOV = 42;
        }
        else if (aspect.Equals("1.50"))
        {
            fFOV = 42;
        }
        // fFOV is also the value DisableCinematicCam puts back after a cinematic shot.
        Camera.main.fieldOfView = fFOV;
        GameObject.Find("camLock/3DText Camera").GetComponent<Camera>().fieldOfView = fFOV;
        transform.Find("camLock/Stage Camera").GetComponent<Camera>().fieldOfView = fFOV;

        // Starts the dim overlay fully transparent; SetDimColor later changes only its alpha.
        m_sprDim = transform.Find("camLock/Stage Camera/dim").GetComponent<SpriteRenderer>();
        m_sprDim.color = new Color(1, 1, 1, 0);
    }

    SpriteRenderer m_sprDim;

    /// <summary>
    /// Keeps the overlay's RGB and sets alpha to fDim, from 0 for clear to 1 for opaque. If
    /// StartCamera has not cached the renderer yet, it is looked up on the Stage Camera object
    /// itself.
    /// </summary>
    internal void SetDimColor(float fDim)
    {
        if (m_sprDim == null)
        {
            m_sprDim = transform.Find("camLock/Stage Camera").GetComponent<SpriteRenderer>();
        }
        Color cTemp = m_sprDim.color;
        m_sprDim.color = new Color(cTemp.r,
            cTemp.g,
            cTemp.b,
            fDim);
    }



   /// <summary>
   /// Number of prefab presets. InitCamset sets it to 3 and makes m_CamSet one larger to hold the
   /// item view.
   /// </summary>
   public int nNumCameraSet = 0;
    /// <summary>
    /// When false, InitCamset returns at once and leaves m_CamSet as it was.
    /// </summary>
    public bool m_bInitCamset = true;
    /// <summary>
    /// The pose the rig had when StartCamera ran; ProcessNormalCamera2 eases back to it after
    /// ResetToOriginal.
    /// </summary>
    Cameraset m_OriginalCamSet;
   
    /// <summary>
    /// The instantiated preset prefab, whose first three children are read as presets 0 to 2.
    /// </summary>
    GameObject CamSetDefaultEdit;
    void InitCamset() {
        if (!m_bInitCamset)
        {
            return;
        }

        // Destroying the previous instance means a repeated call leaves only one preset prefab in
        // the scene.
        if (CamSetDefaultEdit != null)
        {
            
            Destroy(CamSetDefaultEdit);
        }
        GameStage stage = GamePlay.GetCurrentStage();
        // Prefab choice: the arena set when a rival is present, else the current wave's set, else
        // the stage's set, else the default. An empty name at each step falls through to the next.
        if (GamePlay.m_jsRival != null)
        {
            CamSetDefaultEdit = (GameObject)Instantiate(Resources.Load("Camera/CameraSet_Arena"), Vector3.zero, Quaternion.identity);
        }
        else if (stage != null)
        {
            string sCS = stage.GetCurrentWave().CameraSet;
            if (sCS.Equals(string.Empty))
            {
                sCS = stage.CamUse;
            
            }
            if (!sCS.Equals(string.Empty))
            {
                CamSetDefaultEdit = (GameObject)Instantiate(Resources.Load("Camera/" + sCS), Vector3.zero, Quaternion.identity);

            }
            else
            {
                CamSetDefaultEdit = (GameObject)Instantiate(Resources.Load("Camera/CameraSet_default"), Vector3.zero, Quaternion.identity);
            }
        }
        else
        {
            
            CamSetDefaultEdit = (GameObject)Instantiate(Resources.Load("Camera/CameraSet_default"), Vector3.zero, Quaternion.identity);
        }
        

        // Entries 0 to 2 come from prefab children and index 3 from the scene object
        // CamAngle_item_self, so the prefab needs at least three children and that object must
        // exist.
        nNumCameraSet = 3;
        m_CamSet = new Cameraset[nNumCameraSet + 1];
        for (int i = 0; i < m_CamSet.Length; ++i)
        {
            m_CamSet[i] = new Cameraset();
            
            GameObject gCamSet = null;
            if (i == m_CamSet.Length - 1)
            {
                gCamSet = GameObject.Find("CamAngle_item_self");
            }
            else
            {
                gCamSet = CamSetDefaultEdit.transform.GetChild(i).gameObject;
            }
            
            m_CamSet[i].m_vPos = gCamSet.transform.position;
            m_CamSet[i].m_vFw = gCamSet.transform.forward;
            m_CamSet[i].m_fAngle = gCamSet.transform.rotation.eulerAngles.y;
            m_CamSet[i].m_fRoll = gCamSet.transform.rotation.eulerAngles.x;
            
                
            m_CamSet[i].m_fRadius = gCamSet.transform.position.magnitude;

            // Same look-at derivation as StartCamera, so ProcessNormalCamera2 reproduces the
            // preset's position once the orbit reaches it.
            Vector3 vLookAt = Vector3.zero;
            float fTempSin = Mathf.Sin(m_CamSet[i].m_fAngle * Mathf.Deg2Rad);
            float fTempSin2 = Mathf.Sin(m_CamSet[i].m_fRoll * Mathf.Deg2Rad);
            float fTempCos = Mathf.Cos(m_CamSet[i].m_fAngle * Mathf.Deg2Rad);

            
          
            vLookAt.x = gCamSet.transform.position.x + (fTempSin * m_CamSet[i].m_fRadius);
            vLookAt.y = gCamSet.transform.position.y - (fTempSin2 * m_CamSet[i].m_fRadius);
            vLookAt.z = gCamSet.transform.position.z + (fTempCos * m_CamSet[i].m_fRadius);

            m_CamSet[i].m_vLookAt = vLookAt;
        }
        // ResetCam may itself switch presets once its counter passes 3. The GetChangeCam pick
        // follows, and neither is a cut, so the camera eases there.
        ResetCam();

        ChangeCamUse(GetChangeCam(), false);
    }

    /// <summary>
    /// With no lock, picks uniformly among prefab presets 0 to Length-2; the int Random.Range
    /// excludes its upper bound, so the item slot is never chosen. A lock is 1-based, so m_nLockCam
    /// 2 gives preset 1.
    /// </summary>
    int GetChangeCam()
    {
        int nCam = 0;
        if (m_nLockCam == 0)
        {
           nCam = UnityEngine.Random.Range(0, m_CamSet.Length - 1);
        }
        else
        {
            nCam = m_nLockCam -1;
        }
        return nCam;
    }

    /// <summary>
    /// Static, so a lock set through any instance applies to every instance; 0 means no lock.
    /// </summary>
    internal static int m_nLockCam = 0;
    public void SetLockCam(int nCam)
    {
        m_nLockCam = nCam;
    }
    /// <summary>
    /// Swaps the controller on the child Animator unless a cinematic shot is running. In edit mode
    /// camName is a Resources path. Otherwise only its last '/' segment is used as the asset name
    /// in the "skill_cam" bundle, so "Camera/Skill/a" loads "a".
    /// </summary>
    public void ChangeCam(string camName)
    {
        if (!m_bCinematicMode)
        {
            if (SceneEditScript.bEditMode)
            {
                m_camAnimate.runtimeAnimatorController = Resources.Load(camName) as RuntimeAnimatorController;
            }
            else
            {
                string[] temp = camName.Split('/');
                m_camAnimate.runtimeAnimatorController = (RuntimeAnimatorController)ABLoader.Load("skill_cam", temp[temp.Length - 1], typeof(RuntimeAnimatorController));
            }
        }

    }

    /// <summary>
    /// Same swap, but always from Resources; bForce applies it even during a cinematic shot.
    /// </summary>
    public void ChangeCamByResources(string camName, bool bForce = false)
    {
        if (!m_bCinematicMode || bForce)
        {
            m_camAnimate.runtimeAnimatorController = Resources.Load(camName) as RuntimeAnimatorController;
        }

    }
    Vector3 vBackUpPos;
    Quaternion vBackUpQua;
    /// <summary>
    /// Undoes EnableCinematicCam by restoring the saved rig pose, turning the three child cameras
    /// back by -180 degrees of yaw and putting fFOV back. It does nothing outside cinematic mode,
    /// which keeps the 180 degree turns balanced.
    /// </summary>
    public void DisableCinematicCam(bool bFromBurst = false)
    {
        if (m_bCinematicMode)
        {
            m_bCinematicMode = false;
            transform.position = vBackUpPos;
            transform.rotation = vBackUpQua;
            // Coming from a burst, the Animator is left as it is. Otherwise it is reacquired and
            // sent to the "camnormal" state at the game speed.
            if (!bFromBurst)
            {
                m_camAnimate = GetComponentInChildren<Animator>();
                m_camAnimate.speed = GamePlay.s_staticSpeed;
                m_camAnimate.Play("camnormal");
            }
            


            GameObject gMainCam = transform.Find("camLock/Main Camera").gameObject;
            gMainCam.transform.Rotate(new Vector3(0, -180, 0));
            gMainCam.GetComponent<Camera>().fieldOfView = fFOV;
            GameObject g3DTextCam = transform.Find("camLock/3DText Camera").gameObject;
            g3DTextCam.transform.Rotate(new Vector3(0, -180, 0));
            g3DTextCam.GetComponent<Camera>().fieldOfView = fFOV;
            GameObject gStageCam = transform.Find("camLock/Stage Camera").gameObject;
            gStageCam.transform.Rotate(new Vector3(0, -180, 0));
            gStageCam.GetComponent<Camera>().fieldOfView = fFOV;

            // Clearing the target stops ProcessCinematicCamera from pinning the rig to a
            // character; ResetCam then retargets the normal view.
            m_gLookAtTarget = null;
            ResetCam();
        }
    }
    /// <summary>
    /// Field of view for normal play, chosen by aspect in StartCamera; cinematic shots use 29, or
    /// 40 for a burst.
    /// </summary>
    float fFOV = 31;
    float fFOVCinematic = 29;
    float fFOVBurst = 40;
    GameCharacter m_gLookAtTarget = null;
    Vector3 vCinematicPos;
	bool bDisableCinematic = false;
	/// <summary>
	/// The look-at target is replaced on every call. The pose backup, move and camera turn happen
	/// only when entering cinematic mode, so a second call during a shot neither overwrites the
	/// backup nor turns the cameras again.
	/// </summary>
	public void EnableCinematicCam(string camUse, Vector3 vPos, float fAngle, GameCharacter gTarget = null, bool bBurst=false)
    {
        m_gLookAtTarget = gTarget;
        
        if (!m_bCinematicMode)
        {
            m_bCinematicMode = true;
            vCinematicPos = vPos;
            vBackUpPos = transform.position;
            vBackUpQua = transform.rotation;


            // The rig is placed at vPos with a pure yaw of fAngle, and the Animator drives the
            // shot from there.
            transform.position = vCinematicPos;
            transform.rotation = Quaternion.identity;
            transform.Rotate(new Vector3(0, fAngle, 0));


            
            GameObject gMainCam = transform.Find("camLock/Main Camera").gameObject;
            // Each child camera is turned 180 degrees within the rig, and DisableCinematicCam
            // turns it back by the same amount.
            gMainCam.transform.Rotate(new Vector3(0,180, 0));
            gMainCam.GetComponent<Camera>().fieldOfView = fFOVCinematic;
			if (bBurst) {
				gMainCam.GetComponent<Camera> ().fieldOfView = fFOVBurst;
			}
            GameObject g3DTextCam = transform.Find("camLock/3DText Camera").gameObject;
            g3DTextCam.transform.Rotate(new Vector3(0, 180, 0));
            g3DTextCam.GetComponent<Camera>().fieldOfView = fFOVCinematic;
			if (bBurst) {
				g3DTextCam.GetComponent<Camera> ().fieldOfView = fFOVBurst;
			}
            GameObject gStageCam = transform.Find("camLock/Stage Camera").gameObject;
            gStageCam.transform.Rotate(new Vector3(0, 180, 0));
            gStageCam.GetComponent<Camera>().fieldOfView = fFOVCinematic;
			if (bBurst) {
				gStageCam.GetComponent<Camera> ().fieldOfView = fFOVBurst;
			}

            m_camAnimate = GetComponentInChildren<Animator>();
            m_camAnimate.speed = GamePlay.s_staticSpeed;
            m_camAnimate.Play(camUse);

            
        }
    }

    /// <summary>
    /// Plays an Animator state and sets the follow target without entering cinematic mode, backing
    /// up the pose or touching the field of view.
    /// </summary>
    public void PlayCam(string camUse, Vector3 vPos, float fAngle, GameCharacter gTarget = null)
    {
        
        m_gLookAtTarget = gTarget;
      
        
            m_camAnimate = GetComponentInChildren<Animator>();
            m_camAnimate.speed = GamePlay.s_staticSpeed;
            m_camAnimate.Play(camUse);
       

    }

    /// <summary>
    /// Outside edit mode nothing runs until the asset bundle loader reports ready. The cinematic
    /// step runs first each frame; when not in cinematic mode, the orbit step then overwrites any
    /// follow position it set.
    /// </summary>
    void Update()
    {
        if (!SceneEditScript.bEditMode)
        {
            if (!ABLoader.IsReady())
            {
                return;
            }
        }
        ProcessCinematicCamera();
        if (!m_bCinematicMode)
        {
            
            // In edit mode, preset values are reread from the prefab children every frame, so
            // moving those objects in the scene changes the views live.
            if (SceneEditScript.bEditMode)
            {
                ProcessEditCam();
            }
            ProcessNormalCamera2();
            

            
        }

         if (m_ScBat != null)
        {
            // The flag is consumed here, so one critical hit starts one shake.
            if (m_ScBat.bCritical)
            {
                m_ScBat.bCritical = false;
                StartCoroutine("ShakeCam");
            }
        }



    }
    /// <summary>
    /// Rereads presets 0 to Length-2 from the preset prefab, or from a scene object named
    /// CameraSet_default, and retargets the current preset. The item slot is not reread.
    /// </summary>
    void ProcessEditCam()
    {
        if (CamSetDefaultEdit == null)
        {
            CamSetDefaultEdit = GameObject.Find("CameraSet_default");
        }
        for (int i = 0; i < m_CamSet.Length - 1; ++i)
        {
            GameObject gCamSet = CamSetDefaultEdit.transform.GetChild(i).gameObject;

            m_CamSet[i].m_vPos = gCamSet.transform.position;
            m_CamSet[i].m_vFw = gCamSet.transform.forward;
            m_CamSet[i].m_fAngle = gCamSet.transform.rotation.eulerAngles.y;
            m_CamSet[i].m_fRoll = gCamSet.transform.rotation.eulerAngles.x;


            m_CamSet[i].m_fRadius = gCamSet.transform.position.magnitude;

            Vector3 vLookAt = Vector3.zero;
            float fTempSin = Mathf.Sin(m_CamSet[i].m_fAngle * Mathf.Deg2Rad);
            float fTempSin2 = Mathf.Sin(m_CamSet[i].m_fRoll * Mathf.Deg2Rad);
            float fTempCos = Mathf.Cos(m_CamSet[i].m_fAngle * Mathf.Deg2Rad);

  

            vLookAt.x = gCamSet.transform.position.x + (fTempSin * m_CamSet[i].m_fRadius);
            vLookAt.y = gCamSet.transform.position.y - (fTempSin2 * m_CamSet[i].m_fRadius);
            vLookAt.z = gCamSet.transform.position.z + (fTempCos * m_CamSet[i].m_fRadius);

            m_CamSet[i].m_vLookAt = vLookAt;
        }

        vLookAtTarget = m_CamSet[m_nCurrentCam].m_vLookAt;

        vOrbitAndRadiusTarget.x = m_CamSet[m_nCurrentCam].m_fAngle;
        vOrbitAndRadiusTarget.y = m_CamSet[m_nCurrentCam].m_fRadius;


        fRollTarget = m_CamSet[m_nCurrentCam].m_fRoll;





        vOrbitAndRadiusTarget.z = 0;
    }
    internal bool m_bEndBurst = false;

    float fAngleTest;

    Vector3 vecShake = Vector3.zero;
    bool bCameraFromCoding = false;
    /// <summary>
    /// For 15 frames writes a random offset into vecShake, then clears it. The sine of a random
    /// integer lies in [-1, 1], so each axis moves at most 0.2 units; z stays 0.
    /// </summary>
    IEnumerator ShakeCam()
    {
        int nFrame = 0;
        while (nFrame < 15)
        {
            vecShake.x = Mathf.Sin(UnityEngine.Random.Range(0, 360)) * 0.2f;
            vecShake.y = Mathf.Sin(UnityEngine.Random.Range(0, 360)) * 0.2f;

            nFrame++;
            yield return null;
        }
        vecShake = Vector3.zero;
    }

    /// <summary>
    /// During a shot, applies the shake offset as the local position of the main and stage cameras;
    /// the 3DText camera is not shaken. Whenever a target is set, the rig is moved to that
    /// character's position, whatever the mode.
    /// </summary>
    void ProcessCinematicCamera()
    {
        if (m_bCinematicMode)
        {
            GameObject gMainCam = transform.Find("camLock/Main Camera").gameObject;
            GameObject gStageCam = transform.Find("camLock/Stage Camera").gameObject;
            gMainCam.transform.localPosition = vecShake;
            gStageCam.transform.localPosition = vecShake;
        }
        if (m_gLookAtTarget != null)
        {
            transform.position = m_gLookAtTarget.transform.position;
        }
    }

	/// <summary>
	/// Eases the current orbit toward its targets and places the rig. The look-at uses SmoothDamp
	/// with a 0.05 s smooth time and m_CamMoveVelo as its velocity state. Yaw and pitch step by
	/// their difference times 2.5 per second, and the radius goes through MoveToLimit.
	/// </summary>
	void ProcessNormalCamera2()
	{

        // A pending ResetToOriginal is applied here, retargeting to the pose saved by StartCamera
        // at normal speed.
        if (m_bResetCam)
        {
            m_bResetCam = false;
            m_fCameraMoveSpeed = 1f;
            vLookAtTarget = m_OriginalCamSet.m_vLookAt;
            vOrbitAndRadiusTarget.x = m_OriginalCamSet.m_fAngle;
            vOrbitAndRadiusTarget.y = m_OriginalCamSet.m_fRadius;
            fRollTarget = m_OriginalCamSet.m_fRoll;
            vOrbitAndRadiusTarget.z = 0;
        }

		Vector3 vTempOrbitLookAt = Vector3.zero;
		Quaternion rotCamera = transform.rotation;


        vOrbitLookAt = Vector3.SmoothDamp(vOrbitLookAt, vLookAtTarget, ref m_CamMoveVelo, 0.05f);
        // Example for yaw: a difference of 40 degrees at 0.02 s per frame gives a 2 degree step.
        // The checks below stop the value at the target instead of letting it pass.
        float fAngleDiff = GameUtil.CalAngleNear(vOrbitAndRadius.x, vOrbitAndRadiusTarget.x);
        float fRollDiff = GameUtil.CalAngleNear(fRoll, fRollTarget);
        if (fAngleDiff < 0)
        {
            vOrbitAndRadius.x += fAngleDiff * Time.deltaTime * 2.5f;
            if (vOrbitAndRadius.x <= vOrbitAndRadiusTarget.x)
            {
                vOrbitAndRadius.x = vOrbitAndRadiusTarget.x;
            }
        }
        else if (fAngleDiff > 0)
        {
            vOrbitAndRadius.x += fAngleDiff * Time.deltaTime * 2.5f;
            if (vOrbitAndRadius.x >= vOrbitAndRadiusTarget.x)
            {
                vOrbitAndRadius.x = vOrbitAndRadiusTarget.x;
            }
        }

        if (fRollDiff < 0)
        {
            fRoll += fRollDiff * Time.deltaTime * 2.5f;
            if (fRoll <= fRollTarget)
            {
                fRoll = fRollTarget;
            }
        }
        else if (fRollDiff > 0)
        {
            fRoll += fRollDiff * Time.deltaTime * 2.5f;
            if (fRoll >= fRollTarget)
            {
                fRoll = fRollTarget;
            }
        }

        float fAngle = vOrbitAndRadius.x * Mathf.Deg2Rad;
        float fRad = fRoll * Mathf.Deg2Rad;

		MoveToLimit (ref vOrbitAndRadius.y, ref vOrbitAndRadiusTarget.y);

        // The camera sits radius units behind the look-at along the yaw and is raised by
        // sin(pitch) times radius, mirroring StartCamera.
        vTempOrbitLookAt.x = vOrbitLookAt.x - Mathf.Sin(fAngle) * vOrbitAndRadius.y;
        vTempOrbitLookAt.y = vOrbitLookAt.y + Mathf.Sin(fRad) * vOrbitAndRadius.y;
        vTempOrbitLookAt.z = vOrbitLookAt.z - Mathf.Cos(fAngle) * vOrbitAndRadius.y;

        // Keeps the angles from growing without bound once the position is computed; a negative
        // value stays negative under %.
        vOrbitAndRadius.x %= 360.0f;
        fRoll %= 360.0f;

        rotCamera.eulerAngles = new Vector3(fRoll, vOrbitAndRadius.x, 0.0f);

        // In normal mode the shake offset moves the whole rig.
        transform.position = vTempOrbitLookAt + vecShake;
        transform.rotation = rotCamera;
	}

    private float m_fCameraMoveSpeed = 1.0f;
    /// <summary>
    /// Moves fPos toward fTarget by the gap times m_fCameraMoveSpeed per second, so it slows as it
    /// nears. Example: 20 toward 10 at speed 1 and 0.02 s gives 19.8. The clamp stops it at the
    /// target when speed times deltaTime exceeds 1, and fTarget is only read.
    /// </summary>
    private void MoveToLimit(ref float fPos, ref float fTarget)
    {
        if (fPos > fTarget)
        {
            float fAngleDiff = (fPos - fTarget) * m_fCameraMoveSpeed;
            fPos -= fAngleDiff * Time.deltaTime;
            if (fPos < fTarget) { fPos = fTarget; }
        }
        else if (fPos < fTarget)
        {
            float fAngleDiff = (fTarget - fPos) * m_fCameraMoveSpeed;
            fPos += fAngleDiff * Time.deltaTime;
            if (fPos > fTarget) { fPos = fTarget; }
        }
    }

    public Vector3 m_vFwdTarget = Vector3.zero;
    public Vector3 m_vPosTarget = Vector3.zero;

    /// <summary>
    /// Stores the unit direction from the position captured in StartCamera to vTarget without
    /// moving the rig. A target at that same position gives a zero vector.
    /// </summary>
    public void LookAt(Vector3 vTarget)
    {
        Vector3 vFwdTarget = vTarget - m_vPosCam;
        Vector3 vFwdNormalTarget = vFwdTarget.normalized;
        m_vFwdTarget = vFwdNormalTarget;
    }

    /// <summary>
    /// Sets an arbitrary orbit target; the call is ignored during a cinematic shot. fSpeed scales
    /// only the radius easing in MoveToLimit. Setting bCameraFromCoding lets the next ChangeCamUse
    /// to the current preset id run instead of returning early.
    /// </summary>
    public void ChangeCameraView(Vector3 vLookAt, float fAngle, float fRoll, float fRadius, float fSpeed = 1)
    {
        if (!m_bCinematicMode)
        {
            bool bCutIn = false;
            vLookAtTarget = vLookAt;
            vOrbitAndRadiusTarget.x = fAngle;
            vOrbitAndRadiusTarget.y = fRadius;
            vOrbitAndRadiusTarget.z = 0;
            m_fCameraMoveSpeed = fSpeed;
            fRollTarget = fRoll;
            bCameraFromCoding = true;
            if (bCutIn)
            {
                vOrbitAndRadius = vOrbitAndRadiusTarget;
                this.fRoll = fRollTarget;
            }
        }
    }


    /// <summary>
    /// Eases, or cuts with bCutIn, to the item view in the last slot.
    /// </summary>
    public void ChangeCamUseItem(bool bCutIn = false)
    {
        ChangeCamUse(m_CamSet.Length - 1, bCutIn);
    }
    /// <summary>
    /// nId must be 0 to Length-1, or 100 for a GetChangeCam pick. Only targets change; with bCutIn
    /// the current yaw, radius, look-at and pitch snap to them, and the SmoothDamp velocity is left
    /// as it was.
    /// </summary>
    public void ChangeCamUse(int nId, bool bCutIn = false)
    {

        // Returns early for the current preset unless ChangeCameraView has set a view since. The
        // check runs before 100 is resolved, and m_nCurrentCam never holds 100.
        if (m_nCurrentCam == nId && !bCameraFromCoding)
        {
            return;
        }

        if (nId == 100)
        {
            nId = GetChangeCam();
        }


        bCameraFromCoding = false;
        m_fCameraMoveSpeed = 1;
        vLookAtTarget = m_CamSet[nId].m_vLookAt;

        vOrbitAndRadiusTarget.x = m_CamSet[nId].m_fAngle;
        vOrbitAndRadiusTarget.y = m_CamSet[nId].m_fRadius;


        fRollTarget = m_CamSet[nId].m_fRoll;



        vOrbitAndRadiusTarget.z = 0;


        m_nCurrentCam = nId;

        if (bCutIn)
        {
            vOrbitAndRadius = vOrbitAndRadiusTarget;
            vOrbitLookAt = vLookAtTarget;
            fRoll = fRollTarget;
        }
    }

    /// <summary>
    /// Only sets a flag. The next normal-mode update retargets to the StartCamera pose, so nothing
    /// happens while a cinematic shot runs.
    /// </summary>
    public void ResetToOriginal(bool bCutIn = false)
    {
        m_bResetCam = true;
    }
    bool m_bResetCam = false;
    int nTurnCountToChangeCam = 0;
    /// <summary>
    /// Counts calls. While the count is above 3, each call has an 89 in 100 chance (values 11 to
    /// 99) of switching to a GetChangeCam preset and zeroing the count, and that branch runs even
    /// during a shot. Otherwise, outside cinematic mode, it reapplies the current preset, which
    /// drops a ChangeCameraView view. The count rises after either branch, so a switch leaves it at
    /// 1 and the next three calls cannot switch.
    /// </summary>
    public void ResetCam()
    {
        

        int nRan = UnityEngine.Random.Range(0, 100);

        if (nRan > 10 && nTurnCountToChangeCam > 3)
        {
            nTurnCountToChangeCam = 0;

            m_fCameraMoveSpeed = 1;
            ChangeCamUse(GetChangeCam(), false);
        }
        else if(!m_bCinematicMode)
        {
            ChangeCamUse(m_nCurrentCam, false);
        }

        nTurnCountToChangeCam++;
    }

    public GameObject gCurrentTarget = null;
    /// <summary>
    /// Computes a chase point and view direction for gTarget and stores them in m_vPosTarget and
    /// m_vFwdTarget without moving the rig. A side direction is picked only when the target
    /// changes: the target's forward, jittered by up to 0.6 on x and z, then normalized. Repeated
    /// calls for the same target therefore keep the same angle.
    /// </summary>
    public void FollowTarget(GameObject gTarget, float fDistance)
    {
        Vector3 lookAt = gTarget.transform.position;

        if (gCurrentTarget != gTarget)
        {
            vCamLockDir = gTarget.transform.forward;
            gCurrentTarget = gTarget;
            vCamLockDir.x += UnityEngine.Random.Range(-0.6f, 0.6f);
            
            vCamLockDir.z += UnityEngine.Random.Range(-0.6f, 0.6f);
            
            vCamLockDir.Normalize();
        }
   

        // Example: with fDistance 0 the point is 2.4 units above the target and the direction is
        // straight down, (0, -1, 0).
        lookAt += (vCamLockDir * fDistance);
        lookAt.y += 2.4f;




        Vector3 distance = gCurrentTarget.transform.position - lookAt;
        Vector3 donDistance = distance.normalized;

        m_vPosTarget = lookAt;
        m_vFwdTarget = donDistance;
       
    }

    public Vector3 vCamLockDir = Vector3.zero;

    /// <summary>
    /// Shows a long Android toast through JNI calls into the Unity player activity; the toast is
    /// created and shown on the UI thread via runOnUiThread.
    /// </summary>
    public static void ShowToastMessage(string message)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = unityActivity.Call<AndroidJavaObject>("getApplicationContext");
    
        AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");

        unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            toastClass.CallStatic<AndroidJavaObject>("makeText", context, message, toastClass.GetStatic<int>("LENGTH_LONG")).Call("show");
        }));
        
    }
    /// <summary>
    /// Turns Base64 into UTF-8 text; invalid Base64 throws FormatException.
    /// </summary>
    public static string Base64Decode(string base64EncodedData)
    {
        var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }

    /// <summary>
    /// Inverse of Base64Decode, so "hi" becomes "aGk=".
    /// </summary>
    public static string Base64Encode(string plainText)
    {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }
}
