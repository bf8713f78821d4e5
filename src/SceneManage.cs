/*
 * Base scene controller: Start registers the instance as the static current scene, and per-frame
 * code drives timing, fades, a loading overlay, a debug overlay and automatic enabling of UI
 * buttons. Sound effects go through PlaySound, which caches clips by lowercase file name and
 * spawns a short-lived object per shot, while background music stays on one persistent object
 * across scenes. A faded scene change sets the target name and fade flag, then Update raises the
 * black overlay until alpha reaches 1 and loads the scene, and the next scene's OnGUI fades in
 * over 0.2 seconds. Pausing schedules stamina-refill notifications, and resuming feeds the paused
 * time into the next Update. The Show* dialog methods share static dialog fields and open a new
 * dialog only when none of those fields holds a live object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine.UI;
using LocalNotification = UTNotifications.Manager;

public class SceneManage : MonoBehaviour {
    public static string strVersionNumOnly = "1.1.7 ";
    private string strVersion = " UnityPro 5.3.8f2";
    /// <summary>
    /// Builds the display string shown in the debug overlay, for example "1.1.7 Server " followed
    /// by the server and publisher values held in CallService.
    /// </summary>
    public static string strVersionNum() {
        return strVersionNumOnly + "Server " + CallService.m_strServer + " " + CallService.m_strPublisher;
    }

    public static string s_StrPathResoure;
    public static string s_sServer;

    /// <summary>
    /// Fade-in length in seconds; OnGUI compares the previous frame's scene time against it.
    /// </summary>
    private const float m_FadeInTime = 0.2f;
    /// <summary>
    /// Alpha gained per second while fading out, so 4.2 takes about 0.24 s to go from 0 to 1. Both
    /// scene-change paths reset it to 4.5.
    /// </summary>
    public static float s_FadeOutSpeed = 4.2f;
    private static Texture2D m_BlackTexture = null;
    public static Texture2D BlackTexture { get { return m_BlackTexture; } }
    private static Texture2D m_WhiteTexture = null;
    /// <summary>
    /// Static, so the cheat detector is started only once per process, even though every scene runs
    /// Start.
    /// </summary>
    private static bool m_bInitCheatingDetector = false;

    public static string m_strDBGServiceTime = string.Empty;

    public static SceneManage curScene { get { return m_CurScene; } }
    /// <summary>
    /// Cleared on every scene change. IsCanUseUIButton needs it true before buttons are re-enabled.
    /// </summary>
    public static bool m_bMainSceneInit = false;
    /// <summary>
    /// Shows the loading overlay fully opaque. The request-driven case below takes precedence over
    /// it.
    /// </summary>
    public static bool m_bLoadResource = false;
    public static bool m_bAllowDebug = false;
    /// <summary>
    /// Shows the loading overlay at a near-transparent alpha.
    /// </summary>
    public static bool m_bShowLoaing = false;
    /// <summary>
    /// Assigned in Start; every static method that touches instance state goes through it.
    /// </summary>
    public static SceneManage m_CurScene = null;

    public string m_SceneName;
    private GUIStyle guiStyleS = new GUIStyle();
    private GUIStyle guiStyleN = new GUIStyle();
    private GUIStyle guiStyle3 = new GUIStyle();
    private GUIStyle guiStyle2 = new GUIStyle();
    /// <summary>
    /// Frames per second, recomputed about once per second from m_FrameCount and m_TimeForFPS.
    /// </summary>
    public int m_FPS;
    private float m_TimeForFPS;
    private int m_FrameCount;

    /// <summary>
    /// Countdown that limits the multi-touch debug toggle to once per 0.5 s while the fingers stay
    /// down.
    /// </summary>
    private float fCheckTouchTime;
    /// <summary>
    /// Scene time as of the previous frame; the fade-in uses it, so the first drawn frame starts
    /// fully black.
    /// </summary>
    private float m_OldSceneTime;
    private float m_SceneTime;
    private bool m_bFadeOut;
    private float m_fAlpha;
    /// <summary>
    /// Flash state machine: 1 means alpha is rising, 2 means it is falling, and 0 means idle.
    /// </summary>
    private bool m_bFlash;
    private int m_flashState;
    private float m_fFlash;
    private float m_nMemUse;

    public static bool m_bShowDebug = false;
    public static bool m_bShowFadeIn = false;
    private static bool s_bClearScene = false;
    private static string strResumeScene = string.Empty;
    /// <summary>
    /// Notifications are scheduled on pause only after this is set.
    /// </summary>
    internal static bool s_bInitialNoti = false;

    /// <summary>
    /// Any of these dialog references being non-null blocks the Show* methods and UI button
    /// re-enabling.
    /// </summary>
    public static GameObject m_QuestComplete = null;
    public static GameObject m_OfferDlg = null;
    public static GameObject m_DailyBonusDlg = null;
    public static GameObject m_NationalitySelectorDlg = null;

    public static GameObject m_Music;
    public static string s_strCurrentMusic = string.Empty;
    public static GameObject m_AudioListener = null;

    /// <summary>
    /// Clip cache keyed by the lowercase last path segment. PlaySound creates it lazily, and
    /// ClearStatic drops it.
    /// </summary>
    private static Dictionary<string, AudioClip> s_listSound = null;

    /// <summary>
    /// Tries the "sound_effect" asset bundle first when the loader is ready, then falls back to
    /// Resources under sound/SFX/ using the full original path. For example, "ui/Click" is looked
    /// up as "click" in the bundle and as "sound/SFX/ui/Click" locally. Requires s_listSound to be
    /// non-null, which PlaySound ensures.
    /// </summary>
    private static void PlaySoundC(string strSoundName, string strSoundLocal) {
        AudioClip Clip = null;
        if (ABLoader.IsReady()) {
            if (s_listSound.ContainsKey(strSoundName)) {
                Clip = s_listSound[strSoundName];
            } else {
                Clip = (AudioClip)ABLoader.Load("sound_effect", strSoundName, typeof(AudioClip));
                // A null bundle result is cached too, so later calls go straight to the Resources
                // fallback below.
                s_listSound.Add(strSoundName, Clip);
            }
        }

        if (Clip == null) {
            Clip = Resources.Load<AudioClip>("sound/SFX/" + strSoundLocal);
            // Uses the indexer rather than Add because the key may already have been added just
            // above.
            s_listSound[strSoundName] = Clip;
        }

        if (Clip != null) {
            // Each shot gets its own object, named after the sound so that Find-based checks can
            // see it, and tagged "sfx" so StopSound can destroy all shots. DontDestroyOnLoad keeps
            // it alive across a scene load.
            GameObject c = new GameObject();
            UnityEngine.Object.DontDestroyOnLoad(c);
            AudioSource source = c.AddComponent<AudioSource>();
            c.name = strSoundName;
            c.AddComponent<AutoDestroySound>();
            source.dopplerLevel = 0;
            source.volume = GameOption.SOUND_VOLUME;
            c.tag = "sfx";
            if (GameOption.SOUND_MUTE) {
                source.volume = 0.0f;
            }
            source.PlayOneShot(Clip);
        }
    }

    /// <summary>
    /// Requesting the track already recorded as current returns at once, so it is not restarted. An
    /// empty name destroys the music object and records the empty name. A positive fForceVol
    /// overrides the option volume, and mute always wins last.
    /// </summary>
    public static void PlayBGMusic(string strMusic, bool bLoop = true, float fForceVol = 0.0f) {
        if (s_strCurrentMusic.Equals(strMusic)) {
            return;
        }
        // One persistent AudioListener is created on the first call and reused afterwards.
        if(m_AudioListener == null) {
            m_AudioListener = new GameObject();
            m_AudioListener.AddComponent<AudioListener>();
            m_AudioListener.name = "AudioListenner";
            DontDestroyOnLoad(m_AudioListener);
        }
        if (strMusic.Equals(string.Empty)) {
            if (m_Music != null)
                UnityEngine.Object.Destroy(m_Music);
            s_strCurrentMusic = strMusic;
            return;
        }
        if (m_Music == null) {
            m_Music = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("MusicSource"));
            UnityEngine.Object.DontDestroyOnLoad(m_Music);
        }
        s_strCurrentMusic = strMusic;
        AudioSource asp = m_Music.GetComponent<AudioSource>();
        // The clip is loaded from Resources on every track change and is not cached.
        asp.clip = Resources.Load<AudioClip>("sound/Music/" + strMusic);
        asp.Play();
        asp.loop = bLoop;
        if (fForceVol > 0) {
            asp.volume = fForceVol;
        } else {
            asp.volume = GameOption.MUSIC_VOLUME;
        }
        if (GameOption.MUSIC_MUTE) {
            asp.volume = 0;
        }
    }

    /// <summary>
    /// Does nothing when no music object exists; the mute option still overrides the given volume.
    /// </summary>
    public static void SetMusicVolume(float fMusic) {
        if (m_Music == null) {
            return;
        }
        m_Music.GetComponent<AudioSource>().volume = fMusic;
        if (GameOption.MUSIC_MUTE) {
            m_Music.GetComponent<AudioSource>().volume = 0;
        }
    }

    /// <summary>
    /// Reapplies the option volume and mute, for example after the settings change.
    /// </summary>
    public static void UpdateVolumeBGMusic() {
        if (m_Music != null) {
            m_Music.GetComponent<AudioSource>().volume = GameOption.MUSIC_VOLUME;
            if (GameOption.MUSIC_MUTE) {
                m_Music.GetComponent<AudioSource>().volume = 0;
            }
        }
    }

    /// <summary>
    /// Unloads and clears the cached clips, then drops the cache; the next PlaySound builds a new
    /// one.
    /// </summary>
    public static void ClearStatic() {
        ClearAllSound();
        s_listSound = null;
    }

    /// <summary>
    /// When bJustOne is set and an object with exactly this name already exists, nothing plays.
    /// </summary>
    public static void PlaySound(string strSound, bool bJustOne = false) {
        if (GameOption.SOUND_MUTE)
            return;
        if (bJustOne && GameObject.Find(strSound) != null)
            return;
        if (s_listSound == null) {
            s_listSound = new Dictionary<string, AudioClip>();
        }
        // A UnityException from loading or playing is caught and dropped, so the caller continues
        // without sound.
        try {
            // Plays only while AutoDestroySound.nNum is below 15. Otherwise the request is skipped
            // silently.
            if (AutoDestroySound.nNum < 15) {
                string[] PathArray = strSound.Split('/');
                string strSoundName = PathArray[PathArray.Length - 1].ToLower();
                PlaySoundC(strSoundName, strSound);
            }
        } catch (UnityException) {
        }
    }

    /// <summary>
    /// Explicitly unloads each cached clip, empties the cache, then runs a full asset unload and
    /// garbage collection.
    /// </summary>
    public static void ClearAllSound() {
        if (s_listSound != null) {
            foreach (string key in s_listSound.Keys) {
                Resources.UnloadAsset(s_listSound[key]);
            }
            s_listSound.Clear();
        }
        UnUsed();
    }

    /// <summary>
    /// Unloads unreferenced assets, then forces a blocking GC that waits for finalizers.
    /// </summary>
    private static void UnUsed() {
        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    public static void StopSound() {
        GameObject[] sounds = GameObject.FindGameObjectsWithTag("sfx");
        foreach (GameObject t in sounds) {
            UnityEngine.Object.Destroy(t);
        }
    }

    public static void StopSound(string strSound) {
        UnityEngine.Object.Destroy(GameObject.Find(strSound));
    }

    public static bool IsMusicPlay() {
        if (m_Music == null)
            return false;
        return m_Music.GetComponent<AudioSource>().isPlaying;
    }

    /// <summary>
    /// False before any scene has started and while a fade-out is in progress.
    /// </summary>
    public static bool IsReady() {
        if (curScene == null) {
            return false;
        }
        return (!curScene.m_bFadeOut);
    }

    /// <summary>
    /// Real seconds spent paused. It is set on resume, added to one Update's timers, then reset to
    /// zero.
    /// </summary>
    static internal float m_fAdditionPauseTime = 0;

    public virtual void Start() {
        m_OldSceneTime = 0;
        m_SceneTime = 0;
        m_CurScene = this;
        m_SceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        m_bFadeOut = false;
        // Alpha starts at 1 but does not fade out. The incoming fade-in is drawn separately when
        // m_bShowFadeIn is set.
        m_fAlpha = 1;

        Time.timeScale = 1.0f;

        if (m_BlackTexture == null) {
            m_BlackTexture = (Texture2D)Resources.Load("black", typeof(Texture2D));
        }
        if (m_WhiteTexture == null) {
            m_WhiteTexture = (Texture2D)Resources.Load("white", typeof(Texture2D));
        }

        if (m_BlackTexture == null) {

        }
        if (m_WhiteTexture == null) {

        }

        int Width = Screen.width;
        guiStyleS.normal.textColor = Color.white;
        // Font size scales with screen width, so a 1400-pixel-wide screen gives size 20.
        guiStyleS.fontSize = Screen.width / 70;

        guiStyleN.normal.textColor = Color.white;
        guiStyleN.fontSize = Screen.width / 70;

        guiStyle3.normal.textColor = Color.black;
        guiStyle3.fontSize = Screen.width / 70;

        guiStyle2.normal.textColor = Color.white;
        guiStyle2.fontSize = Screen.width / 70;

        // Adds click sounds only to buttons that exist when Start runs. Names containing "back"
        // get the close sound, and each listener stays silent while GameUtil.gd is non-null or
        // StoryRuntime locks that button name.
        Button[] btList = FindObjectsOfType<Button>();
        foreach (Button bt in btList) {
            if (bt.gameObject.name.Contains("back")) {
                bt.onClick.AddListener(() => {
                    if (GameUtil.gd != null) return;
                    if (!StoryRuntime.Get().IsLock(bt.name)) {
                        PlaySound("button_close");
                    }
                });
            } else {
                bt.onClick.AddListener(() => {
                    if (GameUtil.gd != null) return;
                    if (!StoryRuntime.Get().IsLock(bt.name)) {
                        PlaySound("button_click");
                    }
                });
            }
        }

        // The loading overlay is static, so it is instantiated only while the field is null and
        // hidden until OnGUI needs it.
        if (m_loadingGO == null) {
            m_loadingGO = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/loading/loadingA/loadingA"))).GetComponent<NowLoading>();
            m_loadingGO.gameObject.SetActive(false);
        }

        if (!m_bInitCheatingDetector) {
            CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.StartDetection(OnCheaterDetected);
            m_bInitCheatingDetector = true;
        }
    }

    /// <summary>
    /// Shows a message box whose confirm action forces a logout.
    /// </summary>
    void OnCheaterDetected() {
        string title = GameUtil.TEXT(string.Empty);
        string desc = GameUtil.TEXT(string.Empty);

        GameUtil.ShowMessageBox(title, desc, () => {
            CallService.Use(null).ForceLogOut();
        }, "UI_12");
    }

    /// <summary>
    /// Affects every active Button found. Buttons tagged "alway" are always left interactable.
    /// </summary>
    public static void EnableUIButton(bool bEnable = true) {
        Button[] btArr = FindObjectsOfType<Button>();
        foreach (Button bt in btArr) {
            if (!bt.tag.Equals("alway")) {
                bt.interactable = (bEnable);
            } else {
                bt.interactable = (true);
            }
        }
    }

    public static bool ResumeScene(System.Action<bool, string> cbHandle = null) {
        return false;
    }

    float timeNow;
    /// <summary>
    /// On pause, records the real time and schedules "stamina full" notifications. On resume, it
    /// computes the paused duration and ends the session after more than an hour away outside
    /// SceneTitle.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            timeNow = Time.realtimeSinceStartup;
            if (s_bInitialNoti) {
                if (GamePlay.data.Player.Stamina < GamePlay.data.Player.MaxStamina) {
                    int Noti_With_Id = 5;
                    // Delay equals the missing points times the regen seconds, with regen
                    // truncated to int first. For example, 30 of 50 stamina with a 300 s regen
                    // gives 20 × 300 = 6000 s. The fixed id lets the earlier notification be
                    // cancelled before rescheduling.
                    int time = ((GamePlay.data.Player.MaxStamina - GamePlay.data.Player.Stamina) * (int)GamePlay.s_fEnRegenTime);
                    LocalNotification.Instance.CancelNotification(Noti_With_Id);
                    string title = GameUtil.TEXT("noti_full_en_header");
                    string desc = GameUtil.TEXT("noti_full_en_desc");
                    LocalNotification.Instance.ScheduleNotification(time, title, desc, Noti_With_Id);
                }
                if (GamePlay.data.Player.ArenaStamina < GamePlay.data.Player.MaxArenaStamina) {
                    int Noti_With_Id = 6;
                    int time = ((GamePlay.data.Player.MaxArenaStamina - GamePlay.data.Player.ArenaStamina) * (int)GamePlay.s_fArEnRegenTime);
                    LocalNotification.Instance.CancelNotification(Noti_With_Id);
                    string title = GameUtil.TEXT("noti_full_aren_header");
                    string desc = GameUtil.TEXT("noti_full_aren_desc");
                    LocalNotification.Instance.ScheduleNotification(time, title, desc, Noti_With_Id);
                }
            }
        } else {
            // Real seconds between pause and resume; the next Update applies them to the stamina
            // and draw timers.
            m_fAdditionPauseTime = (Time.realtimeSinceStartup - timeNow);
            if(m_fAdditionPauseTime > 3600 && !m_SceneName.Equals("SceneTitle")) {
                string title = GameUtil.TEXT("session_expire_h");
                string message = GameUtil.TEXT("session_expire_d");
                GameUtil.ShowMessageBox(title, message, () => {
                    CallService.Use(null).ForceLogOut();
                }, "UI_12");
            } 
        }
    }
    /// <summary>
    /// Advances scene time, FPS, the stamina and free-draw timers, the debug toggle, a pending
    /// fade-out and the UI button state.
    /// </summary>
    protected virtual void Update() {
        m_OldSceneTime = m_SceneTime;
        m_SceneTime += Time.deltaTime;
        m_FrameCount++;
        m_TimeForFPS += Time.deltaTime;
        // Adding the paused time lets these timers catch up for time spent in the background; it
        // is reset to zero so it applies once.
        GamePlay.data.Player.m_fFreeDrawTime -= (Time.deltaTime + m_fAdditionPauseTime);
        GamePlay.data.Player.ProcessStamina(Time.deltaTime + m_fAdditionPauseTime);
        m_fAdditionPauseTime = 0;
        // Example: 58 frames over 1.01 s gives (int)57.4 = 57 FPS.
        if (m_TimeForFPS >= 1f) {
            m_FPS = (int)(m_FrameCount / m_TimeForFPS);
            m_FrameCount = 0;
            m_TimeForFPS = 0f;
        }
        // The D key toggles on release. With more than three touches, the first frame toggles at
        // once, because the countdown is reset to 0 whenever no touches remain, and holding then
        // toggles again every 0.5 s.
        if (m_bAllowDebug) {
            if (Input.touchCount > 3 || Input.GetKeyUp(KeyCode.D)) {
                if (Input.touchCount > 3) {
                    fCheckTouchTime = fCheckTouchTime - Time.deltaTime;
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

        // Alpha rises until clamped at 1. At that point memory is freed and m_strNextScene is
        // loaded.
        if (curScene.m_bFadeOut) {
            m_fAlpha = m_fAlpha + (Time.deltaTime * SceneManage.s_FadeOutSpeed);
            if (m_fAlpha > 1.0f) {
                m_fAlpha = 1.0f;
            }
            if (m_fAlpha >= 1.0f) {
                s_FadeOutSpeed = 4.5f;
                m_bMainSceneInit = false;
                Resources.UnloadUnusedAssets();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                UnityEngine.SceneManagement.SceneManager.LoadScene(m_strNextScene);
            }
        }
        // UI button control waits until the asset bundle loader is ready.
        if (!ABLoader.IsReady()) return;

        //update ui button status
        if (m_bEnableUIButtonControl) {
            // EnableUIButton runs only when the allowed state flips, so the button search does not
            // happen every frame.
            if (IsCanUseUIButton()) {
                if (!m_CurrentUIBTShow) {
                    m_CurrentUIBTShow = true;
                    EnableUIButton(true);
                }
            } else {
                if (m_CurrentUIBTShow) {
                    m_CurrentUIBTShow = false;
                    EnableUIButton(false);
                }
            }
        }
    }
    /// <summary>
    /// Buttons are usable only when no dialog, network load, purchase, story talk or story wait is
    /// active, the main scene is initialised, and no fade-in is running.
    /// </summary>
    private bool IsCanUseUIButton() {
        if (GameUtil.gd == null
          && !CallService.Use(this).IsLoading()
          && !Purchase.IsPurchaseWorking()
          && !StoryRuntime.Get().IsTalking()
          && !StoryRuntime.Get().IsWaitTime()
          && m_QuestComplete == null
          && m_OfferDlg == null
          && m_bMainSceneInit
          && !m_bShowFadeIn
          && m_DailyBonusDlg == null)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Requires curScene to be non-null. The alpha is restarted from 0 so the black overlay fades
    /// in over the old scene.
    /// </summary>
    public static void FadeOut() {
        curScene.m_bFadeOut = true;
        curScene.m_fAlpha = 0f;
    }
    /// <summary>
    /// Loads the scene immediately without a fade. The buttons are disabled first, and the next
    /// scene shows no fade-in.
    /// </summary>
    public static void SetNextSceneName(string strName) {
        m_bMainSceneInit = false;
        m_bShowFadeIn = false;
        curScene.m_strNextScene = strName;
        SceneManage.s_FadeOutSpeed = 4.5f;
        curScene.m_CurrentUIBTShow = false;
        EnableUIButton(false);
        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        UnityEngine.SceneManagement.SceneManager.LoadScene(curScene.m_strNextScene);
    }

    /// <summary>
    /// A move to SceneBattle forces bClear true unless the call comes from a clear-scene path.
    /// m_bShowFadeIn makes the next scene fade in from black.
    /// </summary>
    public static void SetNextSceneNameFade(string strName, bool bClear = false, bool bFromClearScene = false) {
        if (!bFromClearScene && strName.Equals("SceneBattle")) {
            bClear = true;
        }
        m_bMainSceneInit = false;
        m_bShowFadeIn = true;
        curScene.m_CurrentUIBTShow = false;
        EnableUIButton(false);
        curScene.m_strNextScene = strName;
        s_bClearScene = bClear;
        SceneManage.FadeOut();
    }

    public static void PlayClick() {
        PlaySound("button_click");
    }

    public static void PlayClose() {
        PlaySound("button_close");
    }

    public void DrawFadeBlack(float fAlpha) {
        GUI.color = new Color(1, 1, 1, fAlpha);
        // The rectangle starts 50 pixels above and left of the screen. GUI.color is restored
        // afterwards so later GUI drawing is not tinted.
        GUI.DrawTextureWithTexCoords(new Rect(-50, -50, Screen.width + 50, Screen.height + 50), BlackTexture, new Rect(0, 0, 1, 1), true);
        GUI.color = new Color(1, 1, 1, 1);
    }

    public void DrawFadeWhite(float fAlpha) {
        if (m_WhiteTexture != null) {
            GUI.color = new Color(1, 1, 1, fAlpha);
            GUI.DrawTextureWithTexCoords(new Rect(-50, -50, Screen.width + 50, Screen.height + 50), m_WhiteTexture, new Rect(0, 0, 1, 1), true);
            GUI.color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Half of fDuration rises to full white and half falls back. For example, 1 s gives 0.5 s up
    /// and 0.5 s down.
    /// </summary>
    public void Flash(float fDuration) {
        m_bFlash = true;
        m_flashState = 1;
        m_fFlash = 0f;
        m_fFlashDuration = fDuration;
    }

    public bool m_bEnableUIButtonControl = true;
    private bool m_CurrentUIBTShow = true;
    string m_strNextScene = string.Empty;
    private float m_timeSinceLevelLoad;
    private static NowLoading m_loadingGO;
    public static GameObject m_adLoading;
    float m_fFlashDuration = 1.0f;
    protected virtual void OnGUI() {
        if (curScene == null) {
            return;
        }
        if (m_bFlash) {
            if (m_flashState == 1) {
                // Each frame adds deltaTime divided by half the duration, so the rise finishes
                // after that half.
                m_fFlash = m_fFlash + Time.deltaTime / (m_fFlashDuration * 0.5f);
                if (m_fFlash > 1f) {
                    m_fFlash = 1f;
                    m_flashState = 2;
                }
            } else if (m_flashState == 2) {
                m_fFlash = m_fFlash - Time.deltaTime / (m_fFlashDuration * 0.5f);
                if (m_fFlash < 0f) {
                    m_fFlash = 0f;
                    m_flashState = 0;
                    m_bFlash = false;
                }
            }
            m_CurScene.DrawFadeWhite(m_fFlash);
        }

        if (curScene.m_bFadeOut) {
            m_CurScene.DrawFadeBlack(m_fAlpha);
        } else {
            if (m_bShowFadeIn) {
                // Alpha is 1 minus the elapsed fraction, so at 0.1 s it is 1 - 0.1/0.2 = 0.5. Once
                // 0.2 s has passed, the flag is cleared and buttons may re-enable.
                if (m_OldSceneTime < m_FadeInTime) {
                    m_CurScene.DrawFadeBlack(1 - m_OldSceneTime / m_FadeInTime);
                } else {
                    m_bShowFadeIn = false;
                }
            }
        }

        // Network loading, the m_bShowLoaing flag or purchasing shows a nearly transparent
        // overlay. m_bLoadResource alone shows an opaque one, and otherwise the overlay is hidden.
        if (CallService.Use(m_CurScene).IsLoading() || m_bShowLoaing || Purchase.bIsPurchasing) {
            m_loadingGO.SetFadeAlpha(0.02f);
            m_loadingGO.gameObject.SetActive(true);
        } else if (m_bLoadResource) {
            m_loadingGO.SetFadeAlpha(1f);
            m_loadingGO.gameObject.SetActive(true);
        } else {
            m_loadingGO.gameObject.SetActive(false);
        }
        
        // The text is drawn twice, black offset by one pixel and then white, to give it a shadow.
        // The shared builder is emptied afterwards so lines do not accumulate between frames.
        if (m_bShowDebug) {
            foreach (string strDBG in strDBGList) {
                m_strBDBG.Append(strDBG + "\n");
            }

            string strDBG2 = Application.persistentDataPath + "  " + m_SceneName + "  " + m_FPS + " FPS \n" + m_strBDBG
                + "\n Retry = " + SceneAreaMap.s_bRetry
                + "\n" + GamePlay.data.Player.StrToken + "\n" + m_strDBGServiceTime;
            GUI.Label(new Rect(1, 1, Screen.width - 200, 20), strDBG2, guiStyle3);
            GUI.Label(new Rect(0, 0, Screen.width - 200, 20), strDBG2, guiStyle2);
            guiStyleS.alignment = TextAnchor.UpperRight;
            GUI.Label(new Rect(Screen.width - 300, 30, 300, 50), strVersion + strVersionNum() + " " + SceneManage.s_sServer + "\n" + SceneManage.s_StrPathResoure, guiStyleS);

            m_strBDBG.Length = 0;
            guiStyleS.alignment = TextAnchor.MiddleCenter;
            guiStyleS.fontSize = Screen.width / 70;
            GUI.Label(new Rect(Screen.width / 2 - 300, 10, 600, 50), CallService.m_strCurrentUrl, guiStyleS);
        }
        guiStyleS.alignment = TextAnchor.UpperRight;
        // The server name is shown in the corner only for those two server values.
        if (CallService.m_strServer.Equals("thaidev") || CallService.m_strServer.Equals("global_dev")) {
            GUI.Label(new Rect(Screen.width - 300, Screen.height - 120, 300, 50), CallService.m_strServer, guiStyleS);
        }
    }

    /// <summary>
    /// Skips a message equal to the last one and keeps only the newest 10.
    /// </summary>
    public static void SetDebug(string strDBG) {
        if (strDBGList.Count > 0) {
            if (!strDBGList[strDBGList.Count - 1].Equals(strDBG)) {
                strDBGList.Add(strDBG);
            }
        } else {
            strDBGList.Add(strDBG);
        }
        if (strDBGList.Count > 10) {
            strDBGList.RemoveAt(0);
        }
    }

    static List<string> strDBGList = new List<string>();
    static StringBuilder m_strBDBG = new StringBuilder();

    
    /// <summary>
    /// True only when none of the five tracked dialog fields holds a live object.
    /// </summary>
    public static bool IsNoSystemDialog() {
        if (m_OfferDlg == null && m_QuestComplete == null && GameUtil.gd == null && m_DailyBonusDlg == null && m_NationalitySelectorDlg == null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when a dialog opened, and also when it is blocked by another dialog or the
    /// pending type is above 4. Returns false only when nothing is open and the type is 0 or less.
    /// Types 1 to 4 pick the quest, player level, VIP level and hero level-max prefabs.
    /// </summary>
    public static bool ShowQuestCompleteDlg() {
        if (IsNoSystemDialog()) {
            int t = ActivityResult.Obj.GetNotiDlgType();
            if (t > 0) {
                if (t == 1) {
                    m_QuestComplete = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/popUp/popUp_quest"));
                    GameObject UI_Camera = GameObject.Find("UI_Camera_6");
                    string q_title = ActivityResult.Obj.GetQuestName();
                    SendAnalytic.SendQuestComplete(q_title);
                    m_QuestComplete.GetComponent<QuestCompleteDLG>().SetData(q_title, UI_Camera.GetComponent<Camera>());
                } else if (t == 2) {
                    m_QuestComplete = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/popUp/popUp_player"));
                    GameObject UI_Camera = GameObject.Find("UI_Camera_6");
                    string lvup = "" + ActivityResult.Obj.LEVELUP;
                    // For example, reaching level 10 sends the comma-joined level-up info through
                    // socketmanager, while level 11 does not.
                    if ((ActivityResult.Obj.LEVELUP % 5) == 0) { //player levelup ได้ทุก ๆ 5 เลเวล
                        string strLevelUpInfo = UserDetails.get().Feed + "," + GamePlay.data.Player.AVATARID + "," + GamePlay.data.Player.LEVEL + ",-1";
                        socketmanager.Obj.say_player_level_up(lvup, strLevelUpInfo, string.Empty);
                    }
                    SendAnalytic.SendPlayerLevelUp();
                    m_QuestComplete.GetComponent<PlayerLevelUpDLG>().SetData(lvup, UI_Camera.GetComponent<Camera>());
                } else if (t == 3) {
                    m_QuestComplete = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/popUp/popUp_vip"));
                    GameObject UI_Camera = GameObject.Find("UI_Camera_6");
                    string lvup = "" + ActivityResult.Obj.VIPLEVELUP;
                    m_QuestComplete.GetComponent<PlayerLevelUpDLG>().SetData(lvup, UI_Camera.GetComponent<Camera>());
                } else if (t == 4) {
                    m_QuestComplete = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/popUp/popUp_herolevelmax"));
                    GameObject UI_Camera = GameObject.Find("UI_Camera_6");
                    m_QuestComplete.GetComponent<HeroLVMaxDialog>().SetData(ActivityResult.Obj.HEROLVMAX, UI_Camera.GetComponent<Camera>());
                }
                return true;
            } else {
                return false;
            }
        }
        return true;
    }

    public static bool ShowNationalitySelectorDialog() {
        // Opens only when the player's nationality id is negative.
        if(IsNoSystemDialog() && GamePlay.data.Player.NATIONALITYID < 0) {
            m_NationalitySelectorDlg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/optionSetting/NationalitySelectorBox"));
            return true;
        }
        return false;
    }

    public static bool ShowOfferDialog() {
        if (IsNoSystemDialog() && PackageOffer.Obj.IsHasPackage()) {
            m_OfferDlg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/offer/offerPopup"));
            return true;
        }
        return false;
    }

    public static bool ShowDailyBonus() {
        if (IsNoSystemDialog() && ActivityResult.Obj.m_jsDailyBonus != null) {
            m_DailyBonusDlg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/event/DailyBonus"));
            m_DailyBonusDlg.GetComponent<DialogDailyBonus>().InitData(ActivityResult.Obj.m_jsDailyBonus);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs a non-empty reward array. It shares m_DailyBonusDlg with the daily bonus dialog, so
    /// both count as the same slot.
    /// </summary>
    public static bool ShowVipDailyReward() {
        if (IsNoSystemDialog() && ActivityResult.Obj.m_jsVipDailyReward != null && ActivityResult.Obj.m_jsVipDailyReward.Count > 0) {
            m_DailyBonusDlg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/event/VipAllItemShow"));
            m_DailyBonusDlg.GetComponent<GiftAllItemShow>().InitDataArray(ActivityResult.Obj.m_jsVipDailyReward);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gated on the same daily-bonus data as ShowDailyBonus, but fills the dialog from jsDat.
    /// </summary>
    public static bool ShowSpinRewardBonus(JsonData jsDat) {
        if (IsNoSystemDialog() && ActivityResult.Obj.m_jsDailyBonus != null) {
            m_DailyBonusDlg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/event/SpinRewardShow"));
            m_DailyBonusDlg.GetComponent<DialogDailyBonus>().InitDataWitJson(jsDat);
            return true;
        }
        return false;
    }
}
