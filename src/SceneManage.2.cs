/*
 * Serves as the shared base for every scene behaviour, and its static state outlives scene loads.
 * Background music plays from one persistent object. Each sound effect gets its own tagged object,
 * with clips cached by name. Start registers the running instance in m_CurScene, and the static
 * helpers (FadeOut, SetNextSceneName, the dialog openers) act through it, so they need a scene to
 * have started first. Each frame, Update advances timers and stamina (adding any time spent
 * paused), drives the fade-out that ends in SceneManager.LoadScene, and enables or disables all UI
 * buttons depending on whether a dialog, loading or story step is blocking input. OnGUI draws the
 * fade and flash overlays, the loading indicator and the debug text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CallBackHandle = System.Action<bool, string>;
using LitJson;
using UTNotifications;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class SceneManage : MonoBehaviour {
	/// <summary>
	/// The trailing space separates the number from the "Server" text that strVersionNum appends,
	/// followed by the server and publisher from CallService.
	/// </summary>
	public static string strVersionNumOnly = "1.0.6 ";
    public static string strVersionNum() {
		return strVersionNumOnly + "Server " + CallService.m_strServer + " " + CallService.m_strPublisher;												 
    }
	
	/// <summary>
	/// Alpha units added per second during a fade-out, so at 4.2 the overlay goes from 0 to 1 in
	/// about 0.24 s. Completed fades and SetNextSceneName set it to 4.5, so 4.2 holds only until
	/// the first transition.
	/// </summary>
	public static float s_FadeOutSpeed = 4.2f;
    public static Texture2D BlackTexture {
        get{ return m_BlackTexture;}
    }
   

    /// <summary>
    /// Loaded once by the first Start and shared by all later scenes. DrawFadeBlack uses it without
    /// a null check.
    /// </summary>
    public static Texture2D m_BlackTexture = null;
	public static Texture2D m_WhiteTexture = null;
    public static SceneManage curScene {
        get { return m_CurScene; }
    }
	
	/// <summary>
	/// Start runs for every scene, so this flag keeps the cheating detector from being started more
	/// than once per process.
	/// </summary>
	static bool m_bInitCheatingDetector = false;
    /// <summary>
    /// Volume precedence is mute, then fForceVol when above zero, then GameOption.MUSIC_VOLUME. For
    /// example, fForceVol 0.5 with MUSIC_MUTE set still gives 0.
    /// </summary>
    public static void PlayBGMusic(string strMusic,bool bLoop = true,float fForceVol = 0)
    {
        // Asking again for the track that is already current returns before touching the source,
        // so a scene that requests the same music does not restart it.
        if (s_strCurrentMusic.Equals(strMusic))
            return;

        // An AudioListener object is created lazily here and kept across scene loads.
        if (m_AudioListener == null)
         {
            m_AudioListener = new GameObject();
            m_AudioListener.AddComponent<AudioListener>();
            m_AudioListener.name = "AudioListenner";
            GameObject.DontDestroyOnLoad(m_AudioListener);
        }

        // An empty name stops music by destroying the music object. The next non-empty request
        // instantiates a fresh one from the prefab.
        if (strMusic.Equals(string.Empty))
        {
                if (m_Music != null)
                   GameObject.Destroy( m_Music);

            s_strCurrentMusic = strMusic;
            return;
        }

            // The music source comes from the "MusicSource" prefab once and then persists across
            // scene loads.
            if (m_Music == null) {
                m_Music = GameObject.Instantiate(Resources.Load("MusicSource")) as GameObject;
                GameObject.DontDestroyOnLoad(m_Music);
            }

            s_strCurrentMusic = strMusic;

            AudioSource aus = m_Music.GetComponent<AudioSource>();
            aus.clip = Resources.Load<AudioClip>("sound/Music/" + strMusic);
            aus.Play();
            aus.loop = bLoop;

            if (fForceVol > 0)
                aus.volume = fForceVol;
            else
                aus.volume = GameOption.MUSIC_VOLUME;

            if (GameOption.MUSIC_MUTE)
                aus.volume = 0;

    }
    /// <summary>
    /// Applies the given volume to the current music, but mute still forces 0. Does nothing when no
    /// music object exists.
    /// </summary>
    public static void SetMusicVolume(float fMusic)
    {
        if (m_Music == null) return;
        m_Music.GetComponent<AudioSource>().volume = fMusic;
        if (GameOption.MUSIC_MUTE)
            m_Music.GetComponent<AudioSource>().volume = 0;
    }
    public static void UpdateVolumeBGMusic()
    {
        if (m_Music != null)
        {
            m_Music.GetComponent<AudioSource>().volume = GameOption.MUSIC_VOLUME;
            if (GameOption.MUSIC_MUTE)
                m_Music.GetComponent<AudioSource>().volume = 0;
        }
    }
    /// <summary>
    /// Unloads every cached clip, then drops the dictionary. PlaySound rebuilds it on its next
    /// call.
    /// </summary>
    public static void ClearStatic()
    {
        ClearAllSound();
        s_listSound = null;
    }
    /// <summary>
    /// With bJustOne, GameObject.Find looks for an object named exactly strSound. Sound objects are
    /// named by PlaySoundC with the lowercase last path segment, so the check matches only when the
    /// two names agree.
    /// </summary>
    public static void PlaySound(string strSound, bool bJustOne = false)
    {
        if (GameOption.SOUND_MUTE)
            return;
        if (bJustOne)
        {
            if (GameObject.Find(strSound) != null)
                return;
        }

        if (s_listSound == null)           
                    s_listSound = new Dictionary<string, AudioClip>();

        try
        {
            // New sounds are silently dropped while AutoDestroySound.nNum is 15 or more.
            if (AutoDestroySound.nNum < 15)
            {
                // For "UI/Button_Click" the key is "button_click". The key serves as the cache
                // entry and the bundle asset name, while the full path is kept for the Resources
                // fallback.
                string[] arrStr = strSound.Split('/');
                string strSoundNoTable = arrStr[arrStr.Length - 1].ToLower();
                PlaySoundC(strSoundNoTable, strSound);
            }
        }
        catch (UnityException)
        {
            
        }
    }
    /// <summary>
    /// Unloads each cached clip, empties the cache, then runs the same unused-asset unload and
    /// blocking garbage collection as scene changes.
    /// </summary>
    public static void ClearAllSound()
    {
        if (s_listSound != null)
        {
            foreach (string strKey in s_listSound.Keys)
            {
                Resources.UnloadAsset(s_listSound[strKey]);
            }
            s_listSound.Clear();
        }
        UnUsed();
    }
  
    static void UnUsed()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }
    /// <summary>
    /// Lookup order is the cache, then the "sound_effect" bundle (both only once ABLoader is
    /// ready), then Resources under "sound/SFX/". When the bundle is not ready, the cache is never
    /// read, so each call reloads from Resources.
    /// </summary>
    static void PlaySoundC(string strSoundName,string strSoundLocal)
    {
        AudioClip audioClip = null;
        if (ABLoader.IsReady())
        {
            if (s_listSound.ContainsKey(strSoundName))
            {
                audioClip = s_listSound[strSoundName];
            }
            else
            {
                audioClip = ABLoader.Load("sound_effect", strSoundName, typeof(AudioClip)) as AudioClip;
                // A missing bundle asset is cached here as null, and the fallback below then
                // overwrites that entry.
                s_listSound.Add(strSoundName, audioClip);
            }           
        }

        if (audioClip == null)
        {
            audioClip = Resources.Load<AudioClip>("sound/SFX/" + strSoundLocal);
            s_listSound[strSoundName] = audioClip;
        }


        if (audioClip != null)
        {          

            // Each effect gets its own persistent object named by the key and tagged "sfx", which
            // is how both StopSound overloads find it.
            GameObject go = new GameObject();
            DontDestroyOnLoad(go);
            AudioSource audioSource = go.AddComponent<AudioSource>();
            go.name = strSoundName;
            go.AddComponent<AutoDestroySound>();
            audioSource.dopplerLevel = 0;
           
            audioSource.volume = GameOption.SOUND_VOLUME;
            go.tag = "sfx";

            if (GameOption.SOUND_MUTE)
                audioSource.volume = 0;
            audioSource.PlayOneShot(audioClip);
        }
    }

   
    /// <summary>
    /// Destroys every object tagged "sfx", which includes every object PlaySoundC creates.
    /// </summary>
    public static void StopSound()
    {

        GameObject[] arrSound = GameObject.FindGameObjectsWithTag("sfx");
        foreach (GameObject go in arrSound)
        {
            GameObject.Destroy(go);
        }
    }
    /// <summary>
    /// Pass the lowercase key, not the resource path, since that is the object's name. Only the
    /// first match is destroyed.
    /// </summary>
    public static void StopSound(string strSound)
    {
        GameObject go = GameObject.Find(strSound);
        
        GameObject.Destroy(go);
    }
    public static bool IsMusicPlay()
    {
        if (m_Music == null) return false;

        return m_Music.GetComponent<AudioSource>().isPlaying;
    }
    /// <summary>
    /// False before any scene has started and for the whole fade-out.
    /// </summary>
    public static bool IsReady()
    {
        if (curScene == null)
            return false;

        return !curScene.m_bFadeOut;
    }

    /// <summary>
    /// Registers this instance as the current scene and resets its timers and fade state. Font
    /// sizes scale with width: a 1400 px screen gives 20.
    /// </summary>
    public virtual void Start()
    {
        m_OldSceneTime = 0.0f;
        m_SceneTime = 0.0f;
        
        m_CurScene = this;
        m_bFadeOut = false;
        m_fAlpha = 1.0f;
        Time.timeScale = 1.0f;

        if (m_BlackTexture == null)
            m_BlackTexture = (Texture2D)Resources.Load("black", typeof(Texture2D));
		if (m_WhiteTexture == null)
			m_WhiteTexture = (Texture2D)Resources.Load("white", typeof(Texture2D));

        guiStyleS.normal.textColor = Color.white;
        guiStyleS.fontSize = Screen.width / 70;

        guiStyleN.normal.textColor = Color.white;
        guiStyleN.fontSize = Screen.width / 70;

        guiStyle3.normal.textColor = Color.black;
        guiStyle3.fontSize = Screen.width / 70;
        guiStyle2.normal.textColor = Color.white;
        guiStyle2.fontSize = Screen.width / 70;

        // Click sounds are attached only to buttons found now. Buttons named with "back" get the
        // close sound and all others the click sound, and buttons created later get neither.
        Button[] arrButton = FindObjectsOfType<Button>();

        foreach (Button bt in arrButton)
        {
            if (bt.gameObject.name.Contains("back"))
            {
      
                bt.onClick.AddListener(
                    delegate
                    {
                        // No sound plays while GameUtil.gd is set, which is the same condition
                        // under which IsCanUseUIButton keeps buttons disabled.
                        if (GameUtil.gd != null)
                            return;



                        if (!StoryRuntime.Get().IsLock(bt.name))
                        {
                            SceneManage.PlaySound("button_close");
                        }
                    }
     
                );
            }
            else
            {
                bt.onClick.AddListener(

                   delegate
                   {
                       if (GameUtil.gd != null)
                           return;

                       if (!StoryRuntime.Get().IsLock(bt.name))
                       {
                           SceneManage.PlaySound("button_click");
                       }
                   }
               );
            }
        }

        // The loading overlay is instantiated only while m_loadingGO is null and starts hidden.
        // OnGUI shows or hides it every call.
        if (m_loadingGO == null)
        {
           
                m_loadingGO = (NowLoading)((GameObject)Instantiate(Resources.Load("UI/loading/loadingA/loadingA"))).GetComponent<NowLoading>();
                m_loadingGO.gameObject.SetActive(false);
        }

        if (!m_bInitCheatingDetector)
        {
            CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.StartDetection(OnCheaterDetected);
            m_bInitCheatingDetector = true;
        }
    }

    /// <summary>
    /// The message box's only callback forces a logout.
    /// </summary>
    void OnCheaterDetected()
    {
        string strTitle = GameUtil.TEXT(string.Empty);
        string strMsg = GameUtil.TEXT(string.Empty);
        GameUtil.ShowMessageBox(strTitle, strMsg, delegate
        {
            CallService.Use(null).ForceLogOut();
        }, "UI_12");
    }

    /// <summary>
    /// Buttons tagged "alway" are set interactable even when bEnable is false.
    /// </summary>
    public static void EnableUIButton(bool bEnable = true)
    {
        Button[] arrButton = GameObject.FindObjectsOfType<Button>();

        foreach (Button bt in arrButton)
        {
            if (!bt.tag.Equals("alway"))
                bt.interactable = bEnable;
            else
                bt.interactable = true;
        }
    }

    public static bool ResumeScene(CallBackHandle cbHandle = null)
    {       
        return false;
    }
	/// <summary>
	/// Countdown for the multi-touch debug toggle. It is reset to 0 whenever no touches are down.
	/// </summary>
	static float fCheckTouchTime = 0.0f;
    float timeNow = 0.0f;
    /// <summary>
    /// On pause, schedules local notifications for when stamina and arena stamina would be full. On
    /// resume, stores the time away for Update to apply and forces a logout after more than an hour
    /// outside SceneTitle.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            timeNow = Time.realtimeSinceStartup;

            if (s_bInitialNoti)
            {
                if (GamePlay.data.Player.Stamina < GamePlay.data.Player.MaxStamina)
                {
                    int id = 5; //Notification Id

                    // With Stamina 7 of MaxStamina 10 and a regen time of 300, the notification
                    // fires in 3 × 300 = 900 s. The regen time is truncated to int before
                    // multiplying.
                    int second = (GamePlay.data.Player.MaxStamina - GamePlay.data.Player.Stamina) * (int)GamePlay.s_fEnRegenTime;
                    // Cancelling the same id first leaves only one pending notification per kind.
                    UTNotifications.Manager.Instance.CancelNotification(5);

                    string strMessage = GameUtil.TEXT("noti_full_en_header");
                    string strDesc = GameUtil.TEXT("noti_full_en_desc");
                    Manager.Instance.ScheduleNotification(second, strMessage, strDesc, id);
                }

                if (GamePlay.data.Player.ArenaStamina < GamePlay.data.Player.MaxArenaStamina)
                {
                    int id = 6; //Notification Id

                    int second = (GamePlay.data.Player.MaxArenaStamina - GamePlay.data.Player.ArenaStamina) * (int)GamePlay.s_fArEnRegenTime;
                    UTNotifications.Manager.Instance.CancelNotification(6);

                    string strMessage = GameUtil.TEXT("noti_full_aren_header");
                    string strDesc = GameUtil.TEXT("noti_full_aren_desc");
                    Manager.Instance.ScheduleNotification(second, strMessage, strDesc, id);
                }
            }
        }
        else
        {
            // Uses real time, because Time.deltaTime does not cover the time the app was paused.
            m_fAdditionPauseTime = Time.realtimeSinceStartup - timeNow;

            // 60 × 60 = 3600 seconds, one hour.
            if (m_fAdditionPauseTime > 60 * 60 && !m_SceneName.Equals("SceneTitle"))
            {
                string strTitle = GameUtil.TEXT("session_expire_h");
                string strMsg = GameUtil.TEXT("session_expire_d");

                GameUtil.ShowMessageBox(strTitle, strMsg, delegate
                {
                    CallService.Use(null).ForceLogOut();
                }, "UI_12");
            }
        }  
    }
    /// <summary>
    /// Consumed and reset to zero by the next Update, so pause time is counted once.
    /// </summary>
    static float m_fAdditionPauseTime = 0.0f;
    /// <summary>
    /// Notifications are scheduled only once this flag is true.
    /// </summary>
    public static bool s_bInitialNoti = false;
    protected virtual void Update()
    {

        // OnGUI's fade-in reads m_OldSceneTime, the value from before this frame's advance.
        m_OldSceneTime = m_SceneTime;
        m_SceneTime += Time.deltaTime;

        ++m_FrameCount;
        m_TimeForFPS += Time.deltaTime;

        // The free-draw timer and stamina advance by the frame time plus any pause time. A 120 s
        // pause followed by a 0.016 s frame gives 120.016.
        GamePlay.data.Player.m_fFreeDrawTime -= Time.deltaTime + m_fAdditionPauseTime;
        GamePlay.data.Player.ProcessStamina(Time.deltaTime + m_fAdditionPauseTime);
        m_fAdditionPauseTime = 0.0f;
        // FPS is averaged over a window of at least one second: 58 frames in 1.01 s gives 57.
        if (m_TimeForFPS >= 1)
        {
            m_FPS = (int)((float)m_FrameCount / m_TimeForFPS);
            m_FrameCount = 0;
            m_TimeForFPS = 0f;
        }
		// Holding more than three touches toggles the overlay on the first frame, since the
		// countdown starts at 0, then again every 0.5 s while held. The D key toggles once per
		// release.
		if (m_bAllowDebug) {
			if (Input.touchCount > 3 || Input.GetKeyUp (KeyCode.D)) {
				if (Input.touchCount > 3) {
					fCheckTouchTime -= 1 * Time.deltaTime;
					if (fCheckTouchTime < 0) {
						fCheckTouchTime = 0.5f;
						m_bShowDebug = !m_bShowDebug;
					}
				} else {
					m_bShowDebug = !m_bShowDebug;
				}
			}
		} 
		if (Input.touchCount == 0) {
			fCheckTouchTime = 0;
		}

        // Once alpha reaches 1, the screen is fully black, so assets are unloaded, garbage is
        // collected and m_strNextScene is loaded.
        if (curScene.m_bFadeOut)
        {
            m_fAlpha += Time.deltaTime * s_FadeOutSpeed;
            
            if (m_fAlpha > 1)
                m_fAlpha = 1;

            if (m_fAlpha >= 1.0f)
            {
                s_FadeOutSpeed = 4.5f;
                m_bMainSceneInit = false;
                    Resources.UnloadUnusedAssets();
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                SceneManager.LoadScene(m_strNextScene);
            }
        }

        // Button gating waits until the asset bundles are ready.
        if (!ABLoader.IsReady())
            return;

        // m_CurrentUIBTShow records the last applied state, so the scan over every button in
        // EnableUIButton runs only when the state changes.
        if (m_bEnableUIButtonControl)
        {
            if (IsCanUseUIButton())
            {
                if (!m_CurrentUIBTShow)
                {
                    m_CurrentUIBTShow = true;
                    EnableUIButton(true);
                }
            }
            else
            {
                if (m_CurrentUIBTShow)
                {
                    m_CurrentUIBTShow = false;
                    EnableUIButton(false);
                }
            }
        }
    }

    /// <summary>
    /// Buttons are usable only when every blocker is clear: no dialog, network load, purchase,
    /// story talk or wait, or system popup, and the main scene is initialised with its fade-in
    /// finished.
    /// </summary>
    bool IsCanUseUIButton() {
        if (GameUtil.gd == null && 
            !CallService.Use(this).IsLoading()&& 
            !Purchase.IsPurchaseWorking() &&
            !StoryRuntime.Get().IsTalking() &&
            !StoryRuntime.Get().IsWaitTime() &&
            m_QuestComplete == null &&
            m_OfferDlg == null &&
            m_bMainSceneInit && !m_bShowFadeIn
            && m_DailyBonusDlg == null)
            return true;

        return false;
    }

    /// <summary>
    /// Starts from alpha 0, and Update loads m_strNextScene when alpha reaches 1, so the scene name
    /// must already be set. Needs curScene to be non-null.
    /// </summary>
    public static void FadeOut()
    {
        curScene.m_bFadeOut = true;
        curScene.m_fAlpha = 0.0f;
    }

    /// <summary>
    /// Loads immediately with no fade-out. Clearing m_bShowFadeIn means the next scene also starts
    /// without a fade-in.
    /// </summary>
    public static void SetNextSceneName(string strName)
    {
        m_bMainSceneInit = false;
        m_bShowFadeIn = false;
        curScene.m_strNextScene = strName;
        s_FadeOutSpeed = 4.5f;

        curScene.m_CurrentUIBTShow = false;
        EnableUIButton(false);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        SceneManager.LoadScene(curScene.m_strNextScene);
    }


    /// <summary>
    /// Going to "SceneBattle" forces bClear true unless the call comes with bFromClearScene. The
    /// next scene gets a fade-in, and buttons stay disabled until it initialises.
    /// </summary>
    public static void SetNextSceneNameFade(string strName, bool bClear = false, bool bFromClearScene = false)
    {
        if (!bFromClearScene)
        {
            if (strName.Equals("SceneBattle"))
            {
                bClear = true;
            }
        }

        m_bMainSceneInit = false;
        m_bShowFadeIn = true;
        curScene.m_CurrentUIBTShow = false;
        EnableUIButton(false);
        curScene.m_strNextScene = strName;
        s_bClearScene = bClear;
        FadeOut();
    }

    public static void PlayClick()
    {
        PlaySound("button_click");
    }
    public static void PlayClose()
    {
        PlaySound("button_close");
    }

    /// <summary>
    /// The rectangle runs from −50 to the screen's width and height, so the overlay covers the
    /// whole screen. GUI.color is restored to opaque so later GUI draws are not tinted.
    /// </summary>
    public void DrawFadeBlack(float fAlpha)
    {
        GUI.color = new Color(1, 1, 1, fAlpha);
        GUI.DrawTextureWithTexCoords(new Rect(-50, -50, Screen.width + 50, Screen.height + 50), m_BlackTexture, new Rect(0.0f, 0.0f, 1.0f, 1.0f), true);
        GUI.color = new Color(1, 1, 1, 1);
    }
    public void DrawFadeWhite(float fAlpha)
    {
        if (m_WhiteTexture != null)
        {
            GUI.color = new Color(1, 1, 1, fAlpha);
            GUI.DrawTextureWithTexCoords(new Rect(-50, -50, Screen.width + 50, Screen.height + 50), m_WhiteTexture, new Rect(0.0f, 0.0f, 1.0f, 1.0f), true);
            GUI.color = new Color(1, 1, 1, 1);
        }
    }
    /// <summary>
    /// State 1 rises to white and state 2 fades back, and each half takes half of fDuration: 0.4 s
    /// gives 0.2 s up and 0.2 s down.
    /// </summary>
    public void Flash(float fDuration)
    {
        m_bFlash = true;
        m_flashState = 1;
        m_fFlash = 0;
        m_fFlashDuration = fDuration;
    }
    protected virtual void OnGUI()
    {
        if (curScene == null)
            return;

        if (m_bFlash)
        {
            if (m_flashState == 1)
            {  //Increasing to White
                // With fDuration 0 the float division yields infinity, so the flash jumps straight
                // to full white and clears on the next call.
                m_fFlash += Time.deltaTime / (m_fFlashDuration * 0.5f);
                if (m_fFlash > 1)
                {
                    m_fFlash = 1;
                    m_flashState = 2;
                }
            }
            else if (m_flashState == 2)
            { //White to transparent
                m_fFlash -= Time.deltaTime / (m_fFlashDuration * 0.5f);
                if (m_fFlash < 0)
                {
                    m_fFlash = 0;
                    m_flashState = 0;
                    m_bFlash = false;
                }
            }
            m_CurScene.DrawFadeWhite(m_fFlash);
        }

        // The fade-out draws at m_fAlpha. Otherwise the fade-in alpha is 1 − t/m_FadeInTime, so
        // with 0.5 s and t = 0.25 it is 0.5, and the flag clears once t passes m_FadeInTime.
        if (curScene.m_bFadeOut)
        {
            m_CurScene.DrawFadeBlack(m_fAlpha);
        }
        else if (m_bShowFadeIn)
        {
            if (m_OldSceneTime < m_FadeInTime)
            {
                m_CurScene.DrawFadeBlack(1.0f - (m_OldSceneTime / m_FadeInTime));
            }
            else
            {
                m_bShowFadeIn = false;
            }
        }

        // Network loading, explicit loading and purchases show the overlay nearly transparent
        // (0.02). Resource loading shows it opaque.
        if (CallService.Use(m_CurScene).IsLoading() || m_bShowLoaing || Purchase.bIsPurchasing)
        {
            m_loadingGO.SetFadeAlpha(0.02f);
            m_loadingGO.gameObject.SetActive(true);
        }
        else if (m_bLoadResource)
        {
            m_loadingGO.SetFadeAlpha(1.0f);
            m_loadingGO.gameObject.SetActive(true);
        }
        else
            m_loadingGO.gameObject.SetActive(false);

        if (m_bShowDebug)
        {
            // Joins the rolling debug log into m_strBDBG, which is emptied after drawing so lines
            // are not repeated on the next call.
            foreach (string str in strDBGList)
            {
                m_strBDBG.Append(str + "\n");
            }
            string str2 = Application.persistentDataPath + "  " + m_SceneName
               + "  " + m_FPS + " FPS"
               + " \n" + m_strBDBG.ToString() +"\n Retry = "+SceneAreaMap.s_bRetry.ToString()
               + "\n"+ GamePlay.data.Player.StrToken+"\n"+m_strDBGServiceTime;


            // The same text is drawn black one pixel offset, then white on top, to give it a
            // shadow.
            GUI.Label(new Rect(1,1, Screen.width-200,20), str2, guiStyle3);
            GUI.Label(new Rect(0, 0, Screen.width - 200, 20), str2, guiStyle2);

            guiStyleS.alignment = TextAnchor.UpperRight;
            GUI.Label(new Rect(Screen.width - 300, 30, 300, 50), strVersion + strVersionNum() +" "+ s_sServer +"\n" + s_StrPathResoure, guiStyleS);
            m_strBDBG.Length = 0;

            guiStyleS.alignment = TextAnchor.MiddleCenter;
            guiStyleS.fontSize= Screen.width /70;
            GUI.Label(new Rect(Screen.width /2 - 300, 10, 600, 50), CallService.m_strCurrentUrl, guiStyleS);
        }

        guiStyleS.alignment = TextAnchor.UpperRight;
        // This server label shows on those two server names even with debug off.
        if (CallService.m_strServer.Equals("thaidev") || CallService.m_strServer.Equals("global_dev"))
        {
            GUI.Label(new Rect(Screen.width - 300, Screen.height - 120, 300, 50), CallService.m_strServer, guiStyleS);
        }
    }
    /// <summary>
    /// Skips a message equal to the last one and keeps at most 10, so adding an eleventh drops the
    /// oldest.
    /// </summary>
    public static void SetDebug(string strDBG)
    {
        if (strDBGList.Count > 0)
        {
            if (!strDBGList[strDBGList.Count - 1].Equals(strDBG))
            {
                strDBGList.Add(strDBG);
            }
        }
        else
        {
            strDBGList.Add(strDBG);
        }

        if (strDBGList.Count > 10)
        {
            strDBGList.RemoveAt(0);
        }
    }
    /// <summary>
    /// Cleared on every scene change. IsCanUseUIButton requires it to be true before buttons are
    /// enabled.
    /// </summary>
    public static bool m_bMainSceneInit = false;
    public static bool m_bLoadResource = false;
    public static bool m_bAllowDebug = false;
    public static bool m_bShowLoaing = false;
    public static string m_strDBGServiceTime = string.Empty;


    /// <summary>
    /// The most recently started scene, which all static helpers act on.
    /// </summary>
    public static SceneManage m_CurScene = null;
    public static bool m_bShowDebug = false;
    public static bool m_bShowFadeIn = false;
    public static bool s_bClearScene = false;

	public static GameObject m_QuestComplete = null;

    public static GameObject m_OfferDlg = null;
    public static GameObject m_DailyBonusDlg = null;
    public static GameObject m_NationalitySelectorDlg = null;

    /// <summary>
    /// True only when none of the tracked popups and no GameUtil.gd dialog is open.
    /// </summary>
    public static bool IsNoSystemDialog()
    {
        if (m_OfferDlg == null && m_QuestComplete == null && GameUtil.gd == null && m_DailyBonusDlg == null && m_NationalitySelectorDlg == null)
            return true;
        return false;
    }
    /// <summary>
    /// Returns true when another dialog is already open or when it opened one, and false only when
    /// there is nothing to show. A type above 4 returns true without opening a dialog.
    /// </summary>
    public static bool ShowQuestCompleteDlg()
    {
        if (IsNoSystemDialog())
        {
			// Types 1 to 4 open the quest, player level, VIP level and hero max-level popups, all
			// stored in the one m_QuestComplete slot.
			int nNotiDlgType = ActivityResult.Obj.GetNotiDlgType();
			if (nNotiDlgType > 0)
			{
                if (nNotiDlgType == 1)
				{
					m_QuestComplete = (GameObject)Instantiate(Resources.Load("UI/popUp/popUp_quest"));

					GameObject goCamera = GameObject.Find("UI_Camera_6");
					string strQuestName = ActivityResult.Obj.GetQuestName();
                    SendAnalytic.SendQuestComplete(strQuestName);
                    m_QuestComplete.GetComponent<QuestCompleteDLG>().SetData(strQuestName, goCamera.GetComponent<Camera>());
                }
                else if (nNotiDlgType == 2)
				{
					m_QuestComplete = (GameObject)Instantiate(Resources.Load("UI/popUp/popUp_player"));

					GameObject goCamera = GameObject.Find("UI_Camera_6");
					string strLv =  string.Empty + ActivityResult.Obj.LEVELUP;
					
					// Level 10 posts a feed message through the socket, and level 12 does not. The
					// feed line is comma-joined and ends in "-1".
					if ((ActivityResult.Obj.LEVELUP % 5) == 0)                    
                    {
                        string strFeedData = UserDetails.get().Feed + "," +
                        GamePlay.data.Player.AVATARID + "," + GamePlay.data.Player.LEVEL + "," + "-1";
                        socketmanager.Obj.say_player_level_up(strLv, strFeedData, string.Empty);   
                    }
      
					SendAnalytic.SendPlayerLevelUp();
					m_QuestComplete.GetComponent<PlayerLevelUpDLG>().SetData(strLv, goCamera.GetComponent<Camera>());
                }
                else if (nNotiDlgType == 3)
                {
                    m_QuestComplete = (GameObject)Instantiate(Resources.Load("UI/popUp/popUp_vip"));

                    GameObject goCamera = GameObject.Find("UI_Camera_6");
                    string strLv = string.Empty + ActivityResult.Obj.VIPLEVELUP;
             
                    m_QuestComplete.GetComponent<PlayerLevelUpDLG>().SetData(strLv, goCamera.GetComponent<Camera>());
                }
                else if (nNotiDlgType == 4)
                {
                    m_QuestComplete = (GameObject)Instantiate(Resources.Load("UI/popUp/popUp_herolevelmax"));

                    GameObject goCamera = GameObject.Find("UI_Camera_6");
                  
                    m_QuestComplete.GetComponent<HeroLVMaxDialog>().SetData(ActivityResult.Obj.HEROLVMAX, goCamera.GetComponent<Camera>());
                }
                return true;
            }

            return false;
		}
		return true;
	}

    /// <summary>
    /// Opens the selector only while the player's NATIONALITYID is negative.
    /// </summary>
    public static bool ShowNationalitySelectorDialog()
    {
        if(IsNoSystemDialog() && GamePlay.data.Player.NATIONALITYID < 0)
        {
            m_NationalitySelectorDlg = (GameObject)Instantiate(Resources.Load("UI/optionSetting/NationalitySelectorBox"));
            return true;
        }
        
        return false;
    }

    public static bool ShowOfferDialog()
    {
        if (IsNoSystemDialog() && PackageOffer.Obj.IsHasPackage())
        {
            m_OfferDlg = (GameObject)Instantiate(Resources.Load("UI/offer/offerPopup"));
            return true;
        }
        return false;
    }



    public static bool ShowDailyBonus()
    {
        if (IsNoSystemDialog() && ActivityResult.Obj.m_jsDailyBonus!=null)
        {
            m_DailyBonusDlg = (GameObject)Instantiate(Resources.Load("UI/event/DailyBonus"));
            m_DailyBonusDlg.GetComponent<DialogDailyBonus>().InitData(ActivityResult.Obj.m_jsDailyBonus);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reuses the m_DailyBonusDlg slot, so the daily bonus and VIP reward dialogs are never open
    /// together.
    /// </summary>
    public static bool ShowVipDailyReward()
    {
        if (IsNoSystemDialog() && ActivityResult.Obj.m_jsVipDailyReward != null && ActivityResult.Obj.m_jsVipDailyReward.Count>0)
        {
            m_DailyBonusDlg = (GameObject)Instantiate(Resources.Load("UI/event/VipAllItemShow"));

            m_DailyBonusDlg.GetComponent<GiftAllItemShow>().InitDataArray(ActivityResult.Obj.m_jsVipDailyReward);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The dialog opens only when ActivityResult holds daily-bonus data, but it is filled from
    /// jsDat.
    /// </summary>
    public static bool ShowSpinRewardBonus(JsonData jsDat)
    {
        if (IsNoSystemDialog() && ActivityResult.Obj.m_jsDailyBonus != null)
        {
            m_DailyBonusDlg = (GameObject)Instantiate(Resources.Load("UI/event/SpinRewardShow"));
            m_DailyBonusDlg.GetComponent<DialogDailyBonus>().InitDataWitJson(jsDat);
            return true;
        }
        return false;
    }
    

    /// <summary>
    /// The current track name, empty when none. PlayBGMusic compares against it to skip repeats.
    /// </summary>
    static string s_strCurrentMusic = string.Empty;
    public static string strResumeScene = string.Empty;
    /// <summary>
    /// Rolling debug log of at most 10 lines, shown in the debug overlay.
    /// </summary>
    static List<string> strDBGList = new List<string>();
    /// <summary>
    /// Reused for each debug draw and cleared after use.
    /// </summary>
    static StringBuilder m_strBDBG = new StringBuilder();
}
