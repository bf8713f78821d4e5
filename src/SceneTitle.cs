/*
 * Runs the title screen as a state machine that Update advances once per frame, using the major
 * state in m_nState and the step inside it in m_nSubState. The flow first checks that the network
 * is reachable and that the server version is current. It then fetches remote config and loads six
 * static data tables, each either from the server or from a cached JSON file. After that it
 * downloads asset bundles, logs the player in as a guest, a Facebook user or a BrivaNia account,
 * and preloads bundles and images before fading to the next scene. Network callbacks and
 * coroutines move the flow forward by writing m_nState, m_nSubState and m_NextSubState.
 * ChangeState always resets the step to 0. When a request fails, the message box that reports it
 * usually writes the failed step back into m_nSubState, so Update runs that step again.
 */
using CI.HttpClient;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using I2.Loc;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class SceneTitle : SceneManage
{
    /// <summary>
    /// Base URL for static-data requests. InitServer replaces it according to the server name, and
    /// every value set there ends with a slash because a table name such as "item" or "maps" is
    /// appended to build each request.
    /// </summary>
    private string strStaticURL = "http://cdn.example/static-a/staticdata/heroesst";
    /// <summary>
    /// Base URL of the asset-bundle list. CheckUpdateResList appends a platform folder ("android/"
    /// or "ios/") to it.
    /// </summary>
    private string strRestListURL = "http://cdn.example/static-a/bin/";
    /// <summary>
    /// Display label of the selected server, used in debug text. NewPlayer compares it with "THAI"
    /// to decide whether to disable the guest and Facebook buttons.
    /// </summary>
    private string serverPlace = "JAPAN";

    /// <summary>
    /// Major steps of the title flow. In practice PREPARE_ASSETBUNDLE runs after LOGIN, not in enum
    /// order. STATE_WAIT has an empty handler in Update and is left only when a login callback
    /// calls ChangeState.
    /// </summary>
    public enum GAME_STATE
    {
        STATE_CHECKCONNECTION = 0,
        STATE_CHECKVERSION,
        STATE_LOADSTATIC,
        STATE_LOADASSET,
        STATE_LOGIN,
        STATE_PREPARE_ASSETBUNDLE,
        STATE_WAIT
    }

    public enum Update_Status
    {
        UPDATEING,
        CHECKING,
        WAITING
    }

    private GameObject m_ObjTouchToStart = null;
    /// <summary>
    /// Progress bars shown during the bundle download. OnGUI scales the first child of each on x to
    /// match ABLoader progress.
    /// </summary>
    private GameObject m_UpdateBar0 = null;

    private GameObject m_UpdateBar1 = null;

    private GameObject m_goLoginDialog = null;
    private GameObject m_goGuestNameInput = null;

    /// <summary>
    /// Status sprites for "check update", "updating" and "please wait". ShowSpriteStatus shows at
    /// most one of them.
    /// </summary>
    private SpriteRenderer m_SprStatusUpdating = null;
    private SpriteRenderer m_SprStatusCheckUpdate = null;
    private SpriteRenderer m_SprStatusPleaseWait = null;

    private GAME_STATE m_nState = GAME_STATE.STATE_CHECKCONNECTION;

    /// <summary>
    /// When this is non-null, the A-key logout in STATE_LOGIN is skipped. OnDestroy also blanks its
    /// Text and hides its parent.
    /// </summary>
    private GameObject m_goZalrizoVersion = null;

    /// <summary>
    /// Guest, Facebook and BrivaNia buttons found by NewPlayer in the login dialog. STATE_LOGIN
    /// step 1 polls their Up flags and calls ClearBtn so that one press is handled only once.
    /// </summary>
    private HudInput m_HudInputGuest = null;

    private HudInput m_HudInputFacebook = null;

    private HudInput m_HudInputBrivaNia = null;

    /// <summary>
    /// Name typed into the guest dialog. SubmitName stores it and RegisGuest sends it.
    /// </summary>
    private string m_DispName = null;

    /// <summary>
    /// Holds the text of the last Facebook login error.
    /// </summary>
    private string lastResponse = string.Empty;

    /// <summary>
    /// Facebook profile fields filled by FBCallbackProfileInfo. Gender and email stay null when the
    /// profile omits them. CBRegGuest forwards these values to UserConnectFacebook when
    /// m_nRegisMode is 1.
    /// </summary>
    private string m_Firstname = null;
    private string m_Lastname = null;
    private string m_Gender = null;
    private string m_Email = null;

    /// <summary>
    /// When non-empty, replaces the token returned by the server in CBConnectFacebook before
    /// UserLoginToken is called.
    /// </summary>
    private string m_strTokenTest = string.Empty;

    /// <summary>
    /// Set by InitializeNoti, which subscribes three handlers. OnDestroy removes those handlers
    /// only if this is non-null.
    /// </summary>
    private UTNotifications.Manager m_notificationsManager = null;

    /// <summary>
    /// Copied from the "brivania_login" field of the static version response.
    /// </summary>
    private string m_strBrivaNiaLogIn = string.Empty;

    private delegate void LoadPictureCallback(Texture texture);

    /// <summary>
    /// Current step inside m_nState, reset to 0 by ChangeState. Values such as 15, 100 and 105 mark
    /// waits. Update has no branch for 15, and in most states none for 100, so those steps idle
    /// until a callback overwrites the value.
    /// </summary>
    private int m_nSubState = 0;
    /// <summary>
    /// Seconds counted while waiting for the second reachability request. It is reset to zero only
    /// after it passes 200.
    /// </summary>
    private float m_fTimeOut = 0.0f;
    /// <summary>
    /// Delay timer. The connection check waits until it is above 0, which is true on the first
    /// ready frame with a positive delta. PREPARE step 105 waits until it is above 3 seconds.
    /// </summary>
    private float m_fTime = 0.0f;
    /// <summary>
    /// Completion counter shared by two phases, and reset to 0 before each. Bundle preparation
    /// finishes at 8 callbacks; image preloading moves forward at 1, 2 and 3.
    /// </summary>
    private int numAssetPrepare = 0;

    /// <summary>
    /// Graph API query for the profile, including up to 100 friends. FBCallbackProfileInfo reads
    /// only the id, the names, gender and email.
    /// </summary>
    private string meQueryString = "me?fields=id,first_name,last_name,gender,email,friends.limit(100).fields(first_name,id)";

    /// <summary>
    /// When set, PREPARE step 2 skips the story and first-time checks and fades straight to
    /// strResumeScene.
    /// </summary>
    private bool bLogInImidiate = false;
    private string strResumeScene = string.Empty;

    private string FBID = string.Empty;

    /// <summary>
    /// LOADSTATIC step to run next. The wait step (100) copies it into m_nSubState once
    /// HeroDataBase reports bLoadDone. The value 6 means all tables are loaded.
    /// </summary>
    private int m_NextSubState = 0;
    /// <summary>
    /// Maps each static table id to the server's last_update stamp. After the comparison with the
    /// cached Version.json, only ids whose stamp changed or were never cached remain. Each
    /// remaining id makes its table download from the network instead of being read from the cached
    /// file.
    /// </summary>
    private Dictionary<string, int> m_dicStaticUpdate;
    /// <summary>
    /// Raw version response, written to Version.json only once all six tables have loaded. If a run
    /// stops midway, the next run still compares against the previous file, so tables not yet
    /// refreshed are downloaded again.
    /// </summary>
    private string m_strVersionData = null;
    /// <summary>
    /// Parsed copy of the "UserDetails" preference. It is filled on first use by the two getters,
    /// and nothing here clears it.
    /// </summary>
    private JsonData JsonUserDetailTemp = null;

    /// <summary>
    /// Set to 0 for a plain guest registration. CBLoginFacebook sets it to 1 when the Facebook
    /// account is unknown, so the new guest account is then connected to Facebook in CBRegGuest.
    /// </summary>
    private int m_nRegisMode = 0;

    /// <summary>
    /// Set by OnToggleStory and cleared at the end of every Update. A tap in the same frame as the
    /// toggle therefore does not start the login.
    /// </summary>
    private bool bOnToggle = false;

    /// <summary>
    /// Maps CallService.m_strServer to the static-data URL, the bundle-list URL and the display
    /// label. A name that matches no branch keeps the field defaults, and several names share the
    /// same hosts. Start calls this first so the URLs are set before any request is built.
    /// </summary>
    void InitServer()
    {
        if(CallService.m_strServer.Equals("jap"))
        {
            strStaticURL = "http://cdn.example/static-a/staticdata/";
            strRestListURL = "http://cdn.example/static-a/bin/";
            serverPlace = "JAPAN";
        }
        else if (CallService.m_strServer.Equals("thaidev"))
        {
            strStaticURL = "http://dev-unity.example/staticdata/";
            strRestListURL = "http://dev-bin.example/bin/";
            serverPlace = "THAI DEV";
        }
        else if(CallService.m_strServer.Equals("sea"))
        {
            strStaticURL = "http://sea-static.example/staticdata/";
            strRestListURL = "http://sea-static.example/bin/";
            serverPlace = "LAUNCH SEA";
        }
        else if(CallService.m_strServer.Equals("thai"))
        {
            strStaticURL = "http://th-static.example/staticdata/";
            strRestListURL = "http://th-static.example/bin/";
            serverPlace = "LAUNCH THAI";
        }
        else if (CallService.m_strServer.Equals("usa"))
        {
            strStaticURL = "http://cdn.example/static-a/staticdata/";
            strRestListURL = "http://cdn.example/static-a/bin/";
            serverPlace = "USA";
        }
        else if (CallService.m_strServer.Equals("gdc"))
        {
            strStaticURL = "http://cdn.example/static-gc/staticdata/";
            strRestListURL = "http://cdn.example/static-gc/bin/";
            serverPlace = "GDC";
        }
        else if (CallService.m_strServer.Equals("us_1"))
        {
            strStaticURL = "http://cdn.example/static-us1/staticdata/";
            strRestListURL = "http://cdn.example/static-us1/bin/";
            serverPlace = "US_1";
        }
        else if (CallService.m_strServer.Equals("asia"))
        {
            strStaticURL = "http://cdn.example/static-dev/staticdata/";
            strRestListURL = "http://cdn.example/static-dev/bin/";
            serverPlace = "ASIA";
        }
        else if (CallService.m_strServer.Equals("america"))
        {
            strStaticURL = "http://cdn.example/static-dev/staticdata/";
            strRestListURL = "http://cdn.example/static-dev/bin/";
            serverPlace = "AMERICA";
        }
        else if (CallService.m_strServer.Equals("launch_thai"))
        {
            strStaticURL = "http://cdn.example/static-beta/staticdata/";
            strRestListURL = "http://cdn.example/static-beta/bin/";
            serverPlace = "LAUNCH THAI";
        }
        else if(CallService.m_strServer.Equals("chinese_dev"))
        {
            strStaticURL = "http://203.0.113.10:2239/staticdata/";
            strRestListURL = "http://203.0.113.10:2239/bin/";
            serverPlace = "CHINESE DEV";
        }
        else if (CallService.m_strServer.Equals("global"))
        {
            strStaticURL = "http://203.0.113.10:3239/staticdata/";
            strRestListURL = "http://203.0.113.10:3239/bin/";
            serverPlace = "Global";
        }
        else if (CallService.m_strServer.Equals("global_dev"))
        {
            strStaticURL = "http://global-dev-static.example/staticdata/";
            strRestListURL = "http://global-dev-static.example/bin/";
            serverPlace = "Global DEV";
        }

        // Keeps the native text field shown above the on-screen keyboard, which the guest name
        // dialog relies on.
        TouchScreenKeyboard.hideInput = false;
    }

    /// <summary>
    /// Falls back to English when no language is set yet, so the localized texts used from Start
    /// onward resolve.
    /// </summary>
    private void Awake()
    {
        if (LocalizationManager.CurrentLanguage == null)
        { 
            OptionSetting.SetLanguage((int)LANG.ENG);
        }
    }

    /// <summary>
    /// Maps 0 to "check update", 1 to "updating" and 2 to "please wait". Any other value, such as
    /// -1, hides all three.
    /// </summary>
    private void ShowSpriteStatus(int nStatus)
    {
        m_SprStatusCheckUpdate.gameObject.SetActive(nStatus == 0 ? true : false);
        m_SprStatusUpdating.gameObject.SetActive(nStatus == 1 ? true : false);
        m_SprStatusPleaseWait.gameObject.SetActive(nStatus == 2 ? true : false);
    }

    /// <summary>
    /// Sets the server URLs first, then resets the game speed and time scale to 1, stops any
    /// running story and looks up scene objects by name. Each of those names must exist in the
    /// scene, or the following GetComponent or SetActive call throws. It finishes with the progress
    /// bars and the touch prompt hidden and the "check update" sprite shown.
    /// </summary>
    public override void Start()
    {
        InitServer();
        base.Start();
        ActivityResult.ClearActivityResult();
        UserAvatar.m_bInitAvatar = false;

        GamePlay.data.GameSpeed = 1.0f;
        Time.timeScale = GamePlay.data.GameSpeed;

        m_nState = GAME_STATE.STATE_CHECKCONNECTION;

        SendAnalytic.InitAnalytic();

        StoryRuntime.Get().StopStory();

        GameUtil.CalScale(Screen.width, Screen.height);
        m_ObjTouchToStart = GameObject.Find("Touch To Start");

        GameObject.Find("version").GetComponent<TypogenicText>().Text = "V."+strVersionNumOnly;

        GameObject useSprite = GameObject.Find("sprite_use");

        m_SprStatusCheckUpdate = useSprite.transform.Find("spr_check_update").GetComponent<SpriteRenderer>();
        m_SprStatusUpdating = useSprite.transform.Find("spr_updating").GetComponent<SpriteRenderer>();
        m_SprStatusPleaseWait = useSprite.transform.Find("spr_pleasewait").GetComponent<SpriteRenderer>();

        string strCameraScale = Camera.main.aspect.ToString("F2");

        m_UpdateBar0 = GameObject.Find("Updatebar0"); m_UpdateBar1 = GameObject.Find("Updatebar1");

        m_UpdateBar0.SetActive(false); m_UpdateBar1.SetActive(false);

        m_ObjTouchToStart.SetActive(false);

        ShowSpriteStatus(0);

        GameOption.ReadOption();

        PlayBGMusic("Title", true);

        m_bMainSceneInit = true;
    }

    /// <summary>
    /// Detaches the notification handlers so the notification manager's events stop reaching this
    /// destroyed scene object. It also flags ScenePrepareS to show its special bundle and applies
    /// the saved resolution.
    /// </summary>
    private void OnDestroy()
    {
        ScenePrepareS.m_bShowSpecialBundle = true;
        GameOption.ChangeResolution();

        if (m_notificationsManager != null)
        {
            m_notificationsManager.OnSendRegistrationId -= SendRegistrationId;
            m_notificationsManager.OnNotificationClicked -= OnNotificationClicked;
            m_notificationsManager.OnNotificationsReceived -= OnNotificationsReceived;
        }

        if (m_goZalrizoVersion != null)
        {
            m_goZalrizoVersion.GetComponent<Text>().text = string.Empty;
            m_goZalrizoVersion.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The only routine that changes m_nState together with the step. Because it resets the step to
    /// 0, any code that needs a different step must set it after this call.
    /// </summary>
    private void ChangeState(GAME_STATE state)
    {
        m_nState = state;
        m_nSubState = 0;
    }

    /// <summary>
    /// Builds the bundle-list URL from the platform folder. Every platform other than iOS,
    /// including the editor, uses "android/". The URL passes through StaticDataConfig.AssetsUse,
    /// and the reply goes to CBUpdateResourceList.
    /// </summary>
    private void CheckUpdateResList()
    {
        string strZipStr = "android/";

        if (Application.platform == RuntimePlatform.Android)
        {
            strZipStr = "android/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            strZipStr = "ios/";
        }

        HeroDataBase.MuskcehcChar();

        string strURLFull = strRestListURL + strZipStr;

        // The list request is sent once; LOADASSET then idles in step 15 until
        // PrepareCurrentFileList sets step 1.
        StartCoroutine(CallService.Use(this).WaitRequestDirectly(CBUpdateResourceList, StaticDataConfig.sConfig.AssetsUse(strURLFull)));
    }

    /// <summary>
    /// Tests reachability in up to three attempts. It first sends an HttpClient GET to
    /// CheckInternetUrl, and a transport exception goes straight to the retry message. If the reply
    /// lacks "true", it fetches the same URL again with WWW, giving up after 200 seconds. Finally
    /// it fetches the Google front page and accepts it only if the page contains a known marker
    /// text. Any success calls ChangeState(CHECKVERSION). A failure shows a message whose button
    /// sets the step back to 0, and Update then starts this coroutine again.
    /// </summary>
    private IEnumerator CheckConnection()
    {
        string HtmlText = string.Empty;
        bool bFinish = false;
        HttpClient client = new HttpClient();
        HttpResponseMessage<string> hRes = null;
        client.GetString(new System.Uri(CallService.CheckInternetUrl()),
            (r) => { HtmlText = r.Data; hRes = r; r = null; bFinish = true; return; });

        // The HttpClient reply arrives through the callback, so this coroutine polls the bFinish
        // flag once per frame until the callback sets it.
        while (!bFinish)
        {
            yield return new WaitForEndOfFrame();
        }

        client.Abort();

        if (hRes.Exception != null)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("title_header_internet"), GameUtil.TEXT("title_alert_no_internet"), () =>
            { m_nSubState = 0; }, "UI_12");
            yield break;
        }
        else
        {
            hRes = null;
        }

        // Any reply body containing the substring "true" passes, for example {"ok":true}.
        if (HtmlText.Contains("true"))
        {
            ChangeState(GAME_STATE.STATE_CHECKVERSION);
        }
        else
        {
            //retry ref url checkinternet files
            WWW wwwCIF = new WWW(CallService.CheckInternetUrl());

            bool bTimeOut = false;

            // Waits for the second reply. m_fTimeOut grows by the frame time, so about 200 seconds
            // of frames pass before the request is disposed and the timeout path is taken.
            while (!wwwCIF.isDone)
            {
                m_fTimeOut += Time.deltaTime;
                if (m_fTimeOut > 200.0f)
                {
                    m_fTimeOut = 0.0f;
                    wwwCIF.Dispose(); wwwCIF = null;
                    bTimeOut = true;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            if (!bTimeOut)
            {
                // If this request errors, HtmlText keeps the first reply, which already failed the
                // "true" test, so the flow moves on to the Google check.
                if (wwwCIF.error != null)
                {
                }
                else
                {
                    HtmlText = wwwCIF.text;
                }

                if (HtmlText.Contains("true"))
                {
                    ChangeState(GAME_STATE.STATE_CHECKVERSION);
                    yield break;
                }
            }

            HtmlText = string.Empty;

            //retry ref url google
            WWW wwwGoogle = new WWW("http://www.google.com/");

            while (!wwwGoogle.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            if (wwwGoogle.error != null)
            {
            }
            else
            {
                HtmlText = wwwGoogle.text;
            }

            wwwGoogle.Dispose(); wwwGoogle = null;

            // Both an empty result and a page without the expected marker text count as no
            // connection and show the same retry message.
            if (HtmlText == string.Empty)
            {

                GameUtil.ShowMessageBox(GameUtil.TEXT("title_header_internet"), GameUtil.TEXT("title_alert_no_internet"), () =>
                { m_nSubState = 0; }, "UI_12");
            }
            else if (!HtmlText.Contains("schema.org/WebPage"))
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("title_header_internet"), GameUtil.TEXT("title_alert_no_internet"), () =>
                { m_nSubState = 0; }, "UI_12");
            }
            else
            {
                ChangeState(GAME_STATE.STATE_CHECKVERSION);
            }
        }
    }

    private void ProcessGyro()
    {        
    }

    /// <summary>
    /// Both this and ToTestAsset mark an immediate login, so PREPARE step 2 fades to the named
    /// scene instead of following the normal first-time and story logic.
    /// </summary>
    private void ToShadowCheck()
    {
        strResumeScene = "SceneShadowCheck";
        bLogInImidiate = true;
    }

    private void ToTestAsset()
    {
        strResumeScene = "SceneSelectHeroForTest";
        bLogInImidiate = true;
    }

    /// <summary>
    /// Runs base.Update, returns while IsReady is false, and then runs the handler for the current
    /// state. The A-key wipe and the clearing of bOnToggle run after the state handler on every
    /// ready frame.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (!IsReady()) return;

        if (m_nState == GAME_STATE.STATE_CHECKCONNECTION)
        {
            if (m_nSubState == 0)
            {
                m_fTime += Time.smoothDeltaTime;
                if (m_fTime > 0f)
                {
                    m_fTime = 0.0f;
                    // Step 1 has no branch here, so the connection check waits until
                    // CheckConnection either changes the state or has its message box reset the
                    // step to 0.
                    m_nSubState = 1;
                    StartCoroutine(CheckConnection());
                }
            }
        }
        else if (m_nState == GAME_STATE.STATE_CHECKVERSION)
        {
            if (m_nSubState == 0)
            {
                //Request Server List
                m_nSubState = 100;
                // Parks in step 100 until CBCheckVersion sets step 1, or its error box sets step
                // 0.
                CallService.Use(this).CheckVersion(CBCheckVersion);
            }
            else if (m_nSubState == 1)
            {
                // For "thaidev", "thai" and "sea", a default StaticDataConfig is used directly.
                // Every other server downloads the config first, and CBGetConfig then sets step 2.
                if (CallService.m_strServer.Equals("thaidev") || 
                    CallService.m_strServer.Equals("thai")||
                    CallService.m_strServer.Equals("sea"))
                {
                    StaticDataConfig.sConfig = new StaticDataConfig();
                    m_nSubState = 2;
                }
                else
                {
                    m_nSubState = 100;
                    string strCodeUrl = "https://configs.example/assets/configs";
                    CallService.Use(this).RequestStatic(CBGetConfig, strCodeUrl, true);
                }
            }
            else if (m_nSubState == 2)
            {
                //Request Static from Server
                m_nSubState = 100;
                string strStaticUrl = strStaticURL + "check_update_static";
                // CBCheckStaticDataVersion builds m_dicStaticUpdate and calls
                // ChangeState(LOADSTATIC), so LOADSTATIC begins at step 0.
                CallService.Use(this).RequestStatic(CBCheckStaticDataVersion, StaticDataConfig.sConfig.CheckUpdateStatic(strStaticUrl), false);
            }
        }
        else if (m_nState == GAME_STATE.STATE_LOADSTATIC)
        {
            // The wait step between tables. Once bLoadDone is true it jumps to m_NextSubState. For
            // example, after the hero callback sets it to 1, step 1 loads the skills. Reaching 6
            // saves Version.json and moves to LOADASSET. Nothing in this class raises bLoadDone
            // for the hero, skill, item and map tables, so those steps depend on the HeroDataBase
            // coroutines their callbacks start.
            if (m_nSubState == 100)
            {
                if (HeroDataBase.get().bLoadDone)
                {
                    m_nSubState = m_NextSubState;
                    if(m_nSubState == 6) //Finish load static
                    {
                        GameUtil.SaveToFile(m_strVersionData, "Version.json");
                        m_strVersionData = null;
                        ChangeState(GAME_STATE.STATE_LOADASSET);
                    }
                }
            }
            else if (m_nSubState == 0)
            {
                // Each table step waits until no CallService request is in flight, clears
                // bLoadDone so the wait step cannot pass early, and then loads one table.
                if (!CallService.Use(this).IsLoading())
                {
                    m_nSubState = 100;
                    HeroDataBase.get().bLoadDone = false;
                    //Load Static Heroes
                    string pathHeroFile = System.IO.Path.Combine(Application.persistentDataPath, "Character.json");
                    // The hero table is the only one that also downloads when its cached file is
                    // missing. The other tables rely only on m_dicStaticUpdate.
                    if (!GameUtil.IsHaveFile(pathHeroFile) || m_dicStaticUpdate.ContainsKey("heroesst"))
                    {//Load Static Hero from Net
                        SetDebug("Load Static Hero from Net " + serverPlace);
                        string strStaticUrl = strStaticURL + "heroesst";
                        CallService.Use(this).RequestStatic(CBLoadStaticHeroesData, StaticDataConfig.sConfig.HeroesSt(strStaticUrl), false);
                        strStaticUrl = null;
                    }
                    else
                    {//Load Static Hero from file
                        SetDebug("Load Static Hero from File " );
                        System.IO.FileInfo file = new System.IO.FileInfo(pathHeroFile);
                        // Reading from the file reports through the same callback as the network
                        // path, so the callback saves the file again and parses it in the same
                        // way.
                        StartCoroutine(ReadStaticFile(CBLoadStaticHeroesData, file));
                    }
                }
            }
            else if (m_nSubState == 1)
            {
                if (!CallService.Use(this).IsLoading())
                {
                    m_nSubState = 100;
                    HeroDataBase.get().bLoadDone = false;
                    //Load Static Skill ลำดับ 2
                    if (m_dicStaticUpdate.ContainsKey("skilldetail"))
                    {//Load Static Skill from Net
                        SetDebug("Load Static Skill from Net " + serverPlace);
                        string strStaticUrl = strStaticURL+"skilldetail";
                        CallService.Use(this).RequestStatic(CBLoadStaticSkillData, StaticDataConfig.sConfig.SkillDetail(strStaticUrl), false);
                        strStaticUrl = null;
                    }
                    else
                    {//Load Static Skill from File
                        SetDebug("Load Static Skill from File ");
                        string pathSkillFile = System.IO.Path.Combine(Application.persistentDataPath, "Skill.json");
                        System.IO.FileInfo file = new System.IO.FileInfo(pathSkillFile);
                        StartCoroutine(ReadStaticFile(CBLoadStaticSkillData, file));
                    }
                }
            }
            else if (m_nSubState == 2)
            {
                if (!CallService.Use(this).IsLoading())
                {
                    m_nSubState = 100;
                    HeroDataBase.get().bLoadDone = false;
                    //Load Static Item ลำดับ 3
                    if (m_dicStaticUpdate.ContainsKey("item"))
                    {//Load Static Item from Net
                        SetDebug("Load Static Item from Net " + serverPlace);
                        string strStaticUrl = strStaticURL + "item";
                        CallService.Use(this).RequestStatic(CBLoadStaticItemData, StaticDataConfig.sConfig.Items(strStaticUrl), false);
                        strStaticUrl = null;
                    }
                    else
                    {//Load Static Item from file
                        SetDebug("Load Static Item from file ");
                        string pathItemFile = System.IO.Path.Combine(Application.persistentDataPath, "Item.json");
                        System.IO.FileInfo file = new System.IO.FileInfo(pathItemFile);
                        StartCoroutine(ReadStaticFile(CBLoadStaticItemData, file));
                    }
                }
            }
            else if (m_nSubState == 3)
            {
                if (!CallService.Use(this).IsLoading())
                {
                    m_nSubState = 100;
                    HeroDataBase.get().bLoadDone = false;
                    //Load static map ลำดับ4
                    if (m_dicStaticUpdate.ContainsKey("maps"))
                    {
                        SetDebug("Load Static Map from Net " + serverPlace);
                        string pathStaticMapUrl = strStaticURL + "maps";
                        CallService.Use(this).RequestStatic(CBLoadStaticMapData, StaticDataConfig.sConfig.Maps(pathStaticMapUrl), false);
                        pathStaticMapUrl = null;
                    }
                    else
                    {
                        SetDebug("Load Static Map from File ");
                        string pathStaticMapFile = System.IO.Path.Combine(Application.persistentDataPath, "Map.json");
                        System.IO.FileInfo file = new System.IO.FileInfo(pathStaticMapFile);
                        StartCoroutine(ReadStaticFile(CBLoadStaticMapData, file));
                    }
                }
            }
            else if (m_nSubState == 4)
            {
                if (!CallService.Use(this).IsLoading())
                {
                    HeroDataBase.get().bLoadDone = false;
                    m_nSubState = 100;
                    if (m_dicStaticUpdate.ContainsKey("player_lv"))
                    {
                        SetDebug("Load Static Player LV. from Net " + serverPlace);
                        string pathPlayerLVUrl = strStaticURL + "player_lv";
                        CallService.Use(this).RequestStatic(CBLoadStaticPlayerData, StaticDataConfig.sConfig.PlayerLV(pathPlayerLVUrl), false);
                        pathPlayerLVUrl = null;
                    }
                    else
                    {
                        SetDebug("Load Static Player LV. from Files ");
                        string pathPlayerLVFile = System.IO.Path.Combine(Application.persistentDataPath, "player_lv.json");
                        System.IO.FileInfo file = new System.IO.FileInfo(pathPlayerLVFile);
                        StartCoroutine(ReadStaticFile(CBLoadStaticPlayerData, file));
                    }
                }
            }
            else if (m_nSubState == 5)
            {
                if (!CallService.Use(this).IsLoading())
                {
                    m_nSubState = 100;
                    HeroDataBase.get().bLoadDone = false;
                    //Load static story ลำดับ 6
                    if (m_dicStaticUpdate.ContainsKey("stories"))
                    {
                        SetDebug("Load Static Story from Net " + serverPlace);
                        // The story table is requested from the "static_stories/en" path and
                        // cached as Story.json.
                        string pathStaticStoryUrl = strStaticURL + "static_stories/en";
                        CallService.Use(this).RequestStatic(CBLoadStaticStoryData, StaticDataConfig.sConfig.StaticStories(pathStaticStoryUrl), false);
                        pathStaticStoryUrl = null;
                    }
                    else
                    {
                        SetDebug("Load Static Story. from Files ");
                        string pathPlayerLVFile = System.IO.Path.Combine(Application.persistentDataPath, "Story.json");
                        System.IO.FileInfo file = new System.IO.FileInfo(pathPlayerLVFile);
                        StartCoroutine(ReadStaticFile(CBLoadStaticStoryData, file));
                    }
                }
            }
        }
        else if (m_nState == GAME_STATE.STATE_LOADASSET)
        {
            // Keeps the screen awake on every frame of this state while bundles download.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            if (m_nSubState == 0)
            {
                if (!CallService.Use(this).IsLoading())
                {
                    // Two or more touches, or holding E, at the moment this step runs clears
                    // Unity's download cache. The bundles are then fetched again.
                    if (Input.touchCount > 1 || Input.GetKey(KeyCode.E))
                        Caching.ClearCache();
                    m_nSubState = 15;     //清除Cache會沒時間.

                    CheckUpdateResList();
                }

            }
            else if (m_nSubState == 1)
            {
                SetDebug("Load ASSET");
                // Step 1 polls ABLoader until the bundles are ready. ResumeScene returns true when
                // it starts a resume through CBLogInImidiate. Otherwise the title waits for a tap
                // in STATE_LOGIN.
                if (ABLoader.IsReady())
                {
                    m_UpdateBar0.gameObject.SetActive(false); m_UpdateBar1.gameObject.SetActive(false);
                    m_ObjTouchToStart.SetActive(true);
                    ShowSpriteStatus(-1);//-1为不显示
                    if (!SceneManage.ResumeScene(CBLogInImidiate))
                    {
                        ChangeState(GAME_STATE.STATE_LOGIN);
                    }
                }
            }
        }
        else if (m_nState == GAME_STATE.STATE_LOGIN)
        {
            if (m_nSubState == 0)
            {
                m_ObjTouchToStart.SetActive(true);
                // Holding A on the touch-to-start screen clears the saved login preferences and
                // logs out of Facebook. If Facebook is not initialized yet, LogOut is passed as
                // its init callback.
                if (m_goZalrizoVersion == null && Input.GetKey(KeyCode.A))
                {
                    PlayerPrefs.DeleteKey("UserDetails");
                    PlayerPrefs.DeleteKey("server");
                    PlayerPrefs.DeleteKey("publisher");

                    if (!FB.IsInitialized)
                    {
                        FB.Init(FB.LogOut, new HideUnityDelegate(this.OnHideUnity));
                    }
                    else
                    {
                        FB.LogOut();
                    }
                }
                // A tap is accepted only when no request is in flight and GameUtil.gd is null.
                if (!CallService.Use(null).IsLoading() && GameUtil.gd == null)
                {
                    if (Input.GetMouseButtonUp(0))
                    {
                        PlaySound("start");

                        if (!bOnToggle)
                        {
                            // IsNeverLogin also starts the login request for a returning player,
                            // whose callback later leaves STATE_WAIT. A first-time player gets the
                            // login dialog instead, and step 1 polls its buttons.
                            if (IsNeverLogin())
                            {
                                NewPlayer();
                                m_nSubState = 1;
                            }
                            else
                            {
                                ChangeState(GAME_STATE.STATE_WAIT);
                            }
                        }
                    }
                }
            }
            else if (m_nSubState == 1)
            {
                // The guest and BrivaNia choices park in STATE_WAIT. Their dialogs and callbacks
                // call ChangeState later, or set the login state again if the player closes the
                // dialog.
                if (m_HudInputGuest.Up)
                {
                    OnClickGuestButton();
                    m_HudInputGuest.ClearBtn();
                    ChangeState(GAME_STATE.STATE_WAIT);
                }

                if(m_HudInputBrivaNia.Up)
                {
                    ShowBrivaNiaLogIn();
                    m_HudInputBrivaNia.ClearBtn();
                    ChangeState(GAME_STATE.STATE_WAIT);
                }

                if (m_HudInputFacebook.Up)
                {
                    // Facebook asks for confirmation first. Confirm starts the Facebook login;
                    // cancel returns to step 0 of STATE_LOGIN, where the next tap reuses the
                    // existing dialog.
                    GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("facebook_login_header"), GameUtil.TEXT("facebook_login_info"),
                    () =>
                    {
                        OnClickFacebookButton();
                    },
                    () =>
                    {
                        ChangeState(GAME_STATE.STATE_LOGIN);
                    }, "UI_12");
                    m_HudInputFacebook.ClearBtn();
                }
            }

        }
        else if (m_nState == GAME_STATE.STATE_WAIT)
        {
        }
        else if (m_nState == GAME_STATE.STATE_PREPARE_ASSETBUNDLE)
        {
            // Preparation order: step 0 initializes notifications, step 105 waits 3 seconds, step
            // 5 initializes purchases, and step 1 waits for the product list before loading eight
            // bundles. LoadAssetBundleDone then sets step 6, which preloads images, and
            // PreLoadSpirtImageDone sets step 2, which chooses the next scene.
            m_ObjTouchToStart.SetActive(false);
            ShowSpriteStatus(2);
            if (m_nSubState == 0)
            {
                if (!CallService.Use(this).IsLoading())
                {
                    m_nSubState = 105;
                    InitializeNoti();
                    m_fTime = 0.0f;
                }
            }
            else if (m_nSubState == 105)
            {
                m_fTime += Time.smoothDeltaTime;
                if (m_fTime > 3f)
                {
                    m_fTime = 0.0f;
                    m_nSubState = 5;
                }
            }
            else if (m_nSubState == 1)
            {
                // Purchase.m_arrProduct must be set before bundle loading starts. Eight bundles
                // are requested, and the count of 8 in LoadAssetBundleDone must match that number.
                if(Purchase.m_arrProduct != null)
                {
                    m_nSubState = 100;
                    numAssetPrepare = 0;
                    StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("skill_effect", LoadAssetBundleDone));
                    StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("characterlist", LoadAssetBundleDone));
                    StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("skill_icon", LoadAssetBundleDone));
                    StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("item_icon", LoadAssetBundleDone));
                    StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("skill_cam", LoadAssetBundleDone));
                    StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("queue_icon", LoadAssetBundleDone));
                    StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("tutorial", LoadAssetBundleDone));
                    StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("sound_effect", LoadAssetBundleDone));
                }
            }
            else if (m_nSubState == 6)
            {
                m_nSubState = 100;
                numAssetPrepare = 0;
                StartCoroutine(GuildEmblem.PreloadGuildIconPic(PreLoadSpirtImageDone));
            }
            else if (m_nSubState == 5)
            {
                if (!CallService.Use(this).IsLoading())
                {
                    m_nSubState = 1;
                    Purchase.InitializePurchase();
                }
            }
            else if (m_nSubState == 2)
            {
                if (!CallService.Use(this).IsLoading())
                {
                    // Step 2 sets up the current character slot and the difficulty data before any
                    // scene change.
                    GamePlay.data.Player.m_gameSave.PrepareCurrentCharSlot();
                    HeroDataBase.get().LoadDifficultly();

                    if (bLogInImidiate)
                    {
                        m_nSubState = 3;
                        SceneManage.SetNextSceneNameFade(strResumeScene);
                    }
                    else
                    {
                        // For a first-time player, skipping the story goes to ScenePrepareS. A
                        // game switch of 0 plays the intro movie. Otherwise the story runs here in
                        // step 4, which calls the story Update every frame. A returning player
                        // goes to ScenePrepareS.
                        if (GamePlay.data.Player.IsFirstTime())
                        {
                            if (StoryRuntime.s_SkipStory)
                            {
                                m_nSubState = 3;
                                SceneManage.SetNextSceneNameFade("ScenePrepareS");
                            }
                            else
                            {
                                if (GamePlay.data.Player.GetGameSwitch() == 0)
                                {
                                    SceneMovie.m_strCinematicName = "intro.mp4";
                                    PlayBGMusic(string.Empty, true);
                                    SceneManage.SetNextSceneNameFade("SceneMovie");
                                }
                                else
                                {
                                    StoryRuntime.Get().RunStory();
                                    m_nSubState = 4;
                                }
                            }
                        }
                        else
                        {
                            m_nSubState = 3;
                            SceneManage.SetNextSceneNameFade("ScenePrepareS", true);
                        }
                    }
                }
            }
            else if (m_nSubState == 4)
            {
                StoryRuntime.Get().Update();
            }
        }

        // Releasing A on the touch-to-start screen wipes all PlayerPrefs, not only the login keys
        // that holding A removed.
        if (m_nState == GAME_STATE.STATE_LOGIN && m_nSubState == 0 && Input.GetKeyUp(KeyCode.A))
        {
            PlayerPrefs.DeleteAll();
        }
       
        bOnToggle = false;
    }

    /// <summary>
    /// Scales the first child of each bar on x to match ABLoader progress, so that 0.5 gives half
    /// of the full width. Bar 0 shows the current file and bar 1 the total.
    /// </summary>
    protected override void OnGUI()
    {

        if (m_UpdateBar0 != null)
        {
            m_UpdateBar0.transform.GetChild(0).localScale = new Vector3(ABLoader.CurrentProgress(), 1f, 1f);
        }
        if (m_UpdateBar1 != null)
        {
            m_UpdateBar1.transform.GetChild(0).localScale = new Vector3(ABLoader.TotalProgress(), 1f, 1f);
        }

        base.OnGUI();
    }

    #region private method
    /// <summary>
    /// Called once by each of the eight bundle coroutines. Only the eighth call collects garbage
    /// and releases step 100 by setting step 6. If a bundle never reports back, the flow stays in
    /// step 100.
    /// </summary>
    private void LoadAssetBundleDone()
    {
        numAssetPrepare++;

        if (numAssetPrepare == 8)
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            m_nSubState = 6; 
        }
    }

    /// <summary>
    /// Chains three preloads one after another through this same callback. The guild icons
    /// finishing (count 1) starts the avatars, count 2 starts the flags, and count 3 collects
    /// garbage and sets step 2. Step 6 resets the counter to 0 before the chain starts.
    /// </summary>
    private void PreLoadSpirtImageDone()
    {
        numAssetPrepare++;
        if (numAssetPrepare == 1)
        {
            StartCoroutine(UserAvatar.PreloadSummonerPic(PreLoadSpirtImageDone));
        }
        if (numAssetPrepare == 2)
        {
            StartCoroutine(NationalityFlag.PreloadFlagPic(PreLoadSpirtImageDone));
        }
        if (numAssetPrepare == 3)
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            m_nSubState = 2;
        }
    }

    /// <summary>
    /// Resume path: bAccess is not checked. It logs in with the saved user id, which is empty when
    /// nothing is saved, and remembers strData as the scene to fade to once preparation finishes.
    /// </summary>
    private void CBLogInImidiate(bool bAccess, string strData)
    {
        string strUserID = GetUserIDFromSave();
        CallService.Use(this).UserLoginUserID(CBLoginUserID, strUserID);
        bLogInImidiate = true;
        strResumeScene = strData;

    }

    /// <summary>
    /// A status of "1" moves to step 1, which loads the config. Any other status, or a transport
    /// failure, shows an error whose button resets the step to 0 and repeats the version request.
    /// </summary>
    private void CBCheckVersion(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);

            JsonData jsonData = JsonMapper.ToObject(reader); reader.Close();

            if (jsonData["status"].ToString() == "1")
            {
                JsonData Data = jsonData["data"];

                m_nSubState = 1;
            }
            else
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () =>
                { m_nSubState = 0; }, "UI_12");
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () =>
            { m_nSubState = 0; }, "UI_12");
        }
    }

    /// <summary>
    /// Replaces the global StaticDataConfig with the whole response. On failure the raw response
    /// text is shown, and the message's button resets the step to 0.
    /// </summary>
    private void CBGetConfig(bool bAccess, string strData)
    {
        if (!bAccess)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, () =>
            { m_nSubState = 0; }, "UI_12");
            return;
        }

        JsonReader reader = new JsonReader(strData);

        StaticDataConfig.sConfig = JsonMapper.ToObject<StaticDataConfig>(reader);
        reader.Close();

        m_nSubState = 2;
    }

    /// <summary>
    /// Creates an empty m_dicStaticUpdate and keeps the raw response in every case. If the client
    /// version is outdated, a forced-update message quits the app. Otherwise it copies service URLs
    /// and energy regeneration times, converting minutes to seconds so that an "enr" of 5 becomes
    /// 300. It then lists each table stamp and removes tables whose stamp matches the cached
    /// Version.json.
    /// </summary>
    private void CBCheckStaticDataVersion(bool bAccess, string strData)
    {
        m_dicStaticUpdate = new Dictionary<string, int>();
        m_strVersionData = strData;

        if (!bAccess)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, () =>
            { m_nSubState = 0; }, "UI_12");
        }
        else
        {
            JsonReader reader = new JsonReader(strData);

            JsonData jsonData = JsonMapper.ToObject(reader);
            reader.Close();

            GameVersion.version = JsonMapper.ToObject<GameVersion>(jsonData["version"].ToJson());
            if (!GameVersion.version.IsCurrentVersion())
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("version_update_header"), GameUtil.TEXT("version_update_detail"),
                () =>
                {
                    GameVersion.version.ForceUpdate();
                    m_nSubState = 0;
                    Application.Quit();
                }, "UI_12");
                return;
            }

            JsonData arrSInfo = jsonData["check_update"];

            m_strBrivaNiaLogIn = jsonData["brivania_login"].ToString();
            OptionSetting.s_strFunSyncExisting = jsonData["fun_sync_exist"].ToString();
            OptionSetting.s_strFunSyncNew = jsonData["fun_sync_new"].ToString();
            OptionSetting.s_strWebsite = jsonData["website"].ToString();
            OptionSetting.s_strTerm = jsonData["website"].ToString();
            OptionSetting.s_strPolicy = jsonData["website"].ToString();
            OptionSetting.s_strCustomer = jsonData["customerservice"].ToString();
            // "aenr" is optional, while "enr" and the URL fields must be present.
            GamePlay.s_fEnRegenTime = (float.Parse(jsonData["enr"].ToString())) * 60.0f;

            if (GameUtil.JsonDataContainsKey(jsonData, "aenr"))
            {
                GamePlay.s_fArEnRegenTime = (float.Parse(jsonData["aenr"].ToString())) * 60.0f;
            }

            // Adding uses Dictionary.Add, so a duplicate "_id" in "check_update" throws.
            for (int i = 0; i < arrSInfo.Count; i++)
            {
                JsonData Info = arrSInfo[i];
                m_dicStaticUpdate.Add(Info["_id"].ToString(), (int)Info["last_update"]);
            }

            string versionFile = System.IO.Path.Combine
                (Application.persistentDataPath, "Version.json");
            System.IO.FileInfo fileInfo =
                new System.IO.FileInfo(versionFile);
            // Example: if the server has skilldetail at 20 and the cached file also has 20, the
            // entry is removed and skills load from Skill.json. If item is 31 on the server and 30
            // in the cache, it stays and downloads. Any exception while reading the cache is
            // swallowed, and the entries handled so far stay as they are.
            if (fileInfo.Exists && fileInfo.Length > 0)
            {
                try
                {
                    using (StreamReader sr = fileInfo.OpenText())
                    {
                        string strVersionInfo = sr.ReadToEnd(); sr.Close();

                        JsonReader readVer = new JsonReader(strVersionInfo);
                        JsonData jsonDataVer = JsonMapper.ToObject(readVer);
                        readVer.Close();

                        JsonData arrSVer = jsonDataVer["check_update"];
                        for (int i = 0; i < arrSVer.Count; i++)
                        {
                            JsonData Info = arrSVer[i];
                            string strKey = Info["_id"].ToString();
                            if (m_dicStaticUpdate.ContainsKey(strKey))
                            {
                                bool bCheck = (int)Info["last_update"] == m_dicStaticUpdate[strKey];
                                if (bCheck)
                                {
                                    m_dicStaticUpdate.Remove(strKey);
                                }
                            }
                        }
                    }

                }
                catch (Exception)
                {
                }
            }
            ChangeState(GAME_STATE.STATE_LOADSTATIC);
        }
    }

    /// <summary>
    /// Shared pattern of the table callbacks: on failure, show the error and set the step back to
    /// this table's own step so it loads again; on success, save the cache file, parse it, and set
    /// m_NextSubState to the following table. The hero table retries step 0 and continues to step
    /// 1.
    /// </summary>
    private void CBLoadStaticHeroesData(bool bAccess, string strData)
    {
        if (!bAccess)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, () =>
            { m_nSubState = 0; }, "UI_12");
        }
        else
        {
            GameUtil.SaveToFile(strData, "Character.json");
            Coroutine staticHero = StartCoroutine(HeroDataBase.get().InitStaticHeroData(strData)); strData = null;

            m_NextSubState = 1;
        }
    }

    /// <summary>
    /// Reads the file in 16384-character blocks and yields a frame after each full block, so a
    /// large file is spread over frames. It shows the loading indicator meanwhile and always
    /// reports success to the callback.
    /// </summary>
    private IEnumerator ReadStaticFile(Action<bool, string> cbAction, System.IO.FileInfo f)
    {
        SceneManage.m_bShowLoaing = true;
        using (StreamReader r = f.OpenText())
        {
            int nBlockSize = 16384;
            string strInfo = string.Empty;
            char[] buffer = new char[nBlockSize]; int len = 0;
            // The loop ends at the first short read. For example, 40000 characters give two full
            // blocks over two frames, and then a read of 7232 characters is appended after the
            // loop. A length that is an exact multiple ends with a read of 0 and appends nothing.
            while ((len = r.ReadBlock(buffer, 0, nBlockSize)) == nBlockSize)
            {
                string bs = new string(buffer);
                strInfo += bs.ToString();

                buffer = null; buffer = new char[nBlockSize];
                yield return null;
            }

            char[] remainBuffer = new char[len];
            for (int n = 0; n < len; n++) { remainBuffer[n] = buffer[n]; }

            string remString = new string(remainBuffer); strInfo += remString.ToString();

            remainBuffer = null; buffer = null;

            r.Close();

            // Collects garbage after building the string and waits one frame before hiding the
            // loading indicator and calling back.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            yield return new WaitForEndOfFrame();
            SceneManage.m_bShowLoaing = false;

            if (cbAction != null) { cbAction(true, strInfo); }
        }
    }

    /// <summary>
    /// Skill table: retries step 1 and continues to step 2.
    /// </summary>
    private void CBLoadStaticSkillData(bool bAcces, string strData)
    {
        if (!bAcces)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, () =>
            { m_nSubState = 1; }, "UI_12");
        }
        else
        {
            GameUtil.SaveToFile(strData, "Skill.json");
            Coroutine staticSkill = StartCoroutine(HeroDataBase.get().InitStaticSkillData(strData)); strData = null;

            m_NextSubState = 2;
        }
    }

    /// <summary>
    /// Item table: retries step 2 and continues to step 3.
    /// </summary>
    private void CBLoadStaticItemData(bool bAcces, string strData)
    {
        if (!bAcces)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, () =>
            { m_nSubState = 2; }, "UI_12");
            return;
        }
        else
        {
            GameUtil.SaveToFile(strData, "Item.json");
            Coroutine staticItem = StartCoroutine(HeroDataBase.get().InitStaticItemData(strData)); strData = null;

            m_NextSubState = 3;
        }
    }

    /// <summary>
    /// Map table: retries step 3 and continues to step 4.
    /// </summary>
    private void CBLoadStaticMapData(bool bAcces, string strData)
    {
        if (!bAcces)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, () =>
            { m_nSubState = 3; }, "UI_12");
        }
        else
        {
            GameUtil.SaveToFile(strData, "Map.json");
            Coroutine staticMap = StartCoroutine(HeroDataBase.get().InitStaticMapData(strData)); strData = null;

            m_NextSubState = 4;
        }
    }

    /// <summary>
    /// The player level table is parsed at once here, so this callback raises bLoadDone itself. It
    /// retries step 4 and continues to step 5.
    /// </summary>
    private void CBLoadStaticPlayerData(bool bAcces, string strData)
    {
        if (!bAcces)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, () =>
            { m_nSubState = 4; }, "UI_12");
        }
        else
        {
            GameUtil.SaveToFile(strData, "player_lv.json");
            GamePlay.data.Player.LoadStaticEXPTable(strData);

            strData = null;

            HeroDataBase.get().bLoadDone = true;
            m_NextSubState = 5;
        }
    }

    /// <summary>
    /// An empty story response is not written to disk, so the cached Story.json stays in place
    /// before LoadStory. Setting next step 6 lets the wait step save Version.json and leave
    /// LOADSTATIC.
    /// </summary>
    private void CBLoadStaticStoryData(bool bAcces, string strData)
    {
        if (!bAcces)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), strData, () =>
            { m_nSubState = 5; }, "UI_12");
        }
        else
        {
            if (!strData.Equals(string.Empty))
                GameUtil.SaveToFile(strData, "Story.json");
            StoryRuntime.Get().LoadStory();
            HeroDataBase.get().bLoadDone = true;
            m_NextSubState = 6;
        }
    }

#endregion

#region login
    /// <summary>
    /// Hides the touch prompt, creates the login dialog once and reuses it, and looks up its three
    /// buttons again on every call. When the server label is exactly "THAI", the guest and Facebook
    /// buttons are disabled and greyed, leaving only BrivaNia.
    /// </summary>
    private void NewPlayer()
    {
        m_ObjTouchToStart.SetActive(false);
        if (m_goLoginDialog == null)
            m_goLoginDialog = Instantiate(Resources.Load("UI/dialog/LoginDialog")) as GameObject;

        m_HudInputGuest = m_goLoginDialog.transform.Find("GuestButton").GetComponent<HudInput>();
        m_HudInputBrivaNia = m_goLoginDialog.transform.Find("BrivaNiaButton").GetComponent<HudInput>();
        m_HudInputFacebook = m_goLoginDialog.transform.Find("FacebookButton").GetComponent<HudInput>();

        if (serverPlace.Equals("THAI"))
        {
            m_HudInputGuest.m_bEnable = false;
            m_HudInputFacebook.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_HudInputGuest, GameUtil.colorDisable);
            GameUtil.UpdateBtnSelected(m_HudInputFacebook, GameUtil.colorDisable);
        }
    }

    /// <summary>
    /// Parses the "UserDetails" preference on first use and caches it. Returns an empty string when
    /// the preference or its "init_id" is missing.
    /// </summary>
    private string GetUserIDFromSave()
    {
        if (JsonUserDetailTemp == null)
        {
            if (PlayerPrefs.HasKey("UserDetails"))
            {
                string temJson = PlayerPrefs.GetString("UserDetails");
                JsonReader reader = new JsonReader(temJson);
                JsonUserDetailTemp = JsonMapper.ToObject(reader); reader.Close();
            }
            else
            {
                return string.Empty;
            }
        }

        if (!GameUtil.JsonDataContainsKey(JsonUserDetailTemp, "init_id")) { return string.Empty; }
        return JsonUserDetailTemp["init_id"].ToString();
    }

    /// <summary>
    /// Uses the same lazy parse as GetUserIDFromSave, but reads "fbid" without first checking that
    /// the key exists.
    /// </summary>
    private string GetFBIDFromSave()
    {
        if (JsonUserDetailTemp == null)
        {
            if (PlayerPrefs.HasKey("UserDetails"))
            {
                string temJson = PlayerPrefs.GetString("UserDetails");
                JsonReader reader = new JsonReader(temJson);
                JsonUserDetailTemp = JsonMapper.ToObject(reader); reader.Close();
            }
            else
            {
                return string.Empty;
            }
        }

        return JsonUserDetailTemp["fbid"].ToString();
    }

    /// <summary>
    /// Returns true only when no "UserDetails" preference exists. Otherwise it logs the event and
    /// starts a login by saved user id, whose result arrives in CBLoginUserID. Guest and Facebook
    /// saves take the same call.
    /// </summary>
    private bool IsNeverLogin()
    {
        bool bNoUserDetail = true;

        if (PlayerPrefs.HasKey("UserDetails"))
        {
            string strUserID = GetUserIDFromSave();
            SendAnalytic.SetUserID(strUserID);
            SendAnalytic.SendEvent("LogIn With LastUserID");

            if (GetFBIDFromSave().Equals(string.Empty))//Guest
            {
                CallService.Use(this).UserLoginUserID(CBLoginUserID, strUserID);
            }
            else
            {
                CallService.Use(this).UserLoginUserID(CBLoginUserID, strUserID);
            }
            bNoUserDetail = false;
        }

        return bNoUserDetail;
    }

    /// <summary>
    /// Destroys the login dialog and opens the guest name dialog, with focus in its input field.
    /// CBLoginFacebook also reaches this with m_nRegisMode set to 1, so the name entered here
    /// creates the account that is then connected to Facebook.
    /// </summary>
    private void OnClickGuestButton()
    {
        SendAnalytic.SendEvent("Guest LogIn");
        Destroy(m_goLoginDialog);
        GameObject goDialogGuest = null;
        if (m_goGuestNameInput == null)
        {
            m_goGuestNameInput = Instantiate(Resources.Load("UI/dialog/CanvasDlgGuest")) as GameObject;
            goDialogGuest = m_goGuestNameInput.transform.Find("DialogGuest").gameObject;
            goDialogGuest.SetActive(true);
        }

        InputField guestName = goDialogGuest.transform.Find("InputField").GetComponent<InputField>();
        // onEndEdit fires whenever editing ends, so leaving the field also submits the current
        // text.
        guestName.onEndEdit.AddListener(SubmitName);

        guestName.ActivateInputField();
        guestName.Select();
    }

    private void SubmitName(string ip)
    {
        m_DispName = ip;
        RegisGuest();
    }

    /// <summary>
    /// Registers with the typed name and the device's unique id. Latitude and longitude stay "0" if
    /// reading the last location throws.
    /// </summary>
    private void RegisGuest()
    {
        string strName = m_DispName;
        string strDeviceID = SystemInfo.deviceUniqueIdentifier;
        string strLat = "0";
        string strLong = "0";
        try
        {
            strLat = Input.location.lastData.latitude.ToString();
            strLong = Input.location.lastData.longitude.ToString();
        }
        catch (Exception)
        {

        }

        CallService.Use(this).UserRegisterGuest(CBRegGuest, strName, strDeviceID, strLat, strLong);
    }

    /// <summary>
    /// Always destroys the name dialog first. In mode 0 a successful registration updates the save
    /// and moves to asset preparation. In mode 1 the token of the new account is used to connect
    /// Facebook. A status other than "1", or a transport error, reopens the login dialog through
    /// CBGameDialogDone.
    /// </summary>
    private void CBRegGuest(bool access, string result)
    {
        Destroy(m_goGuestNameInput); m_goGuestNameInput = null;

        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsonData = JsonMapper.ToObject(reader); reader.Close();

            if (jsonData["status"].ToString() == "1")
            {
                JsonData Data = jsonData["data"];
                if (m_nRegisMode == 0)
                {
                    GamePlay.data.UpdateGameSave(Data);

                    ChangeState(GAME_STATE.STATE_PREPARE_ASSETBUNDLE);
                }
                else if (m_nRegisMode == 1)
                {
                    string strFBID = FBID;
                    string strEmail = m_Email;
                    string strFirstName = m_Firstname;
                    string strLastName = m_Lastname;
                    string strDisplayName = m_Firstname;
                    string strDeviceName = SystemInfo.deviceName;
                    string strTokenFB = Data["token"].ToString();

                    CallService.Use(this).UserConnectFacebook(CBConnectFacebook, strTokenFB,
                         strFBID, strEmail, strFirstName, strLastName, "0", "0");
                }
            }
            else
            {
                CBGameDialogDone();
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), result, CBGameDialogDone, "UI_12");
        }
    }

    /// <summary>
    /// Destroys the login dialog, drops the stale button references, and builds a fresh dialog in
    /// STATE_LOGIN. Step 1 is set after ChangeState, which would otherwise reset it to 0, so the
    /// new buttons are polled at once without a tap.
    /// </summary>
    private void CBGameDialogDone()
    {
        if (m_goLoginDialog != null)
        {
            Destroy(m_goLoginDialog);
            m_goLoginDialog = null;
        }
        m_HudInputGuest = null;
        m_HudInputBrivaNia = null;
        m_HudInputFacebook = null;
        m_ObjTouchToStart.SetActive(false);

        ChangeState(GAME_STATE.STATE_LOGIN);
        NewPlayer();
        m_nSubState = 1;
    }

    /// <summary>
    /// Both paths end in InitCallback. When the SDK is not yet initialized, it gets there through
    /// FB.Init.
    /// </summary>
    private void OnClickFacebookButton()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(this.InitCallback, this.OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
            InitCallback();
        }
    }
  /// <summary>
  /// Removes the login dialog before the Facebook login UI appears.
  /// </summary>
  void InitCallback()
    {

        if (m_goLoginDialog != null)
        {
            Destroy(m_goLoginDialog, 0.0f);
        }
        FacebookLogIn();
    }

    /// <summary>
    /// Stops game time while the Facebook UI covers the game and sets it back to 1 when the game is
    /// shown again.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Asks only for the public profile and email read permissions. AuthCallback handles the
    /// result.
    /// </summary>
    private void FacebookLogIn()
    {
        var perms = new List<string>() { "public_profile", "email" };
        FB.LogInWithReadPermissions(perms, this.AuthCallback);
    }

    /// <summary>
    /// On an error, or when the user is not logged in, it clears the buttons and returns to the
    /// login dialog polling in step 1. A successful login requests the profile with meQueryString.
    /// </summary>
    void AuthCallback(ILoginResult result)
    {
        if (result.Error != null)
        {
            if (m_HudInputFacebook != null)
            {
                m_HudInputFacebook.ClearBtn();
            }

            if (m_HudInputBrivaNia != null)
            {
                m_HudInputBrivaNia.ClearBtn();
            }

            if (m_HudInputGuest != null)
            {
                m_HudInputGuest.ClearBtn();
            }
            NewPlayer();
            ChangeState(GAME_STATE.STATE_LOGIN);
            m_nSubState = 1;

            lastResponse = "Error Response:\n" + result.Error;
        }

        if (FB.IsLoggedIn)
        {
            FB.API(meQueryString, HttpMethod.GET, FBCallbackProfileInfo);
        }
        else
        {
            if (m_HudInputFacebook != null)
            {
                m_HudInputFacebook.ClearBtn();
            }

            if (m_HudInputBrivaNia != null)
            {
                m_HudInputBrivaNia.ClearBtn();
            }

            if (m_HudInputGuest != null)
            {
                m_HudInputGuest.ClearBtn();
            }
            NewPlayer();
            ChangeState(GAME_STATE.STATE_LOGIN);
            m_nSubState = 1;
        }
    }
    /// <summary>
    /// Returns without changing state when the profile request fails. Otherwise it stores the
    /// names, the optional gender and email, and the Facebook id, then logs in with that id and the
    /// device id. CBLoginFacebook receives the result.
    /// </summary>
    void FBCallbackProfileInfo(IResult result)
    {
        if (result.Error != null)
            return;

        #region GetInfo
        Debug.Log("result.RawResult " + result.RawResult);
        JsonReader reader = new JsonReader(result.RawResult);

        JsonData jsonData = JsonMapper.ToObject(reader); reader.Close();

        m_Firstname = jsonData["first_name"].ToString(); m_Lastname = jsonData["last_name"].ToString();
        if (GameUtil.JsonDataContainsKey(jsonData, "gender")) { m_Gender = jsonData["gender"].ToString(); }

        if (GameUtil.JsonDataContainsKey(jsonData, "email")) { m_Email = jsonData["email"].ToString(); }

        FBID = jsonData["id"].ToString();

        string macA = SystemInfo.deviceUniqueIdentifier;
        CallService.Use(this).UserLoginFacebook(CBLoginFacebook, FBID, macA);
        #endregion

    }
    void MyPictureCallback(Texture texture)
    {
        if (texture == null)
            return;
    }

    /// <summary>
    /// Returns the signed turn toward 0 degrees: 90 gives -90, and 270 gives 90.
    /// </summary>
    float GetToCenter(float angle)
    {
        return (angle < 180) ? -angle : 360 - angle;
    }

    /// <summary>
    /// Opens the file read-only while allowing other readers, and returns its MD5 as 32 lowercase
    /// hex characters.
    /// </summary>
    string HashFile(string filePath)
    {
        using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            return HashStream(stream);
        }
    }

    /// <summary>
    /// Rewinds the stream before and after hashing and then closes it, so the caller cannot reuse
    /// it. A null stream gives an empty string.
    /// </summary>
    string HashStream(FileStream stream)
    {
        StringBuilder builder = new StringBuilder();

        if (null != stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            MD5 crypto = MD5.Create();
            byte[] hash = crypto.ComputeHash(stream);
            foreach (var b in hash)
            {
                builder.Append(b.ToString("x2"));
            }
            stream.Seek(0, SeekOrigin.Begin);
            stream.Close();
        }
        return builder.ToString();
    }

    /// <summary>
    /// Parses the list in a coroutine. On failure the error box sets the step back to 0, and
    /// LOADASSET requests the list again.
    /// </summary>
    private void CBUpdateResourceList(bool access, string result)
    {
        if (access)
        {
            StartCoroutine(PrepareCurrentFileList(result));
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () =>
            { m_nSubState = 0; }, "UI_12");
        }
    }

    /// <summary>
    /// Reads the "files" object and the "path" base, waits for ABLoader to prepare its current
    /// list, and queues every file that AddLoadURL accepts. Each entry needs "name", "crc",
    /// "updated" and "size". The sizes of the accepted files are summed for the download warning.
    /// </summary>
    private IEnumerator PrepareCurrentFileList(string result)
    {
        int nNewLoad = 0;
        JsonReader jR = new JsonReader(result);
        JsonData jsDat = JsonMapper.ToObject(jR);
        jR.Close();

        JsonData jsFiles = jsDat["files"];
        string strPathFile = jsDat["path"].ToString();
        SceneManage.s_StrPathResoure = strPathFile;
        int nCount = jsFiles.Count;

        yield return ABLoader.PrepareCurrentFileList();
        float fFileSize = 0.0f;
        if (nCount > 0)
        {
            // "files" is walked as a dictionary, so the server sends it as an object keyed by
            // entry, not as an array.
            foreach (DictionaryEntry de in (IDictionary)jsFiles)
            {
                JsonData jV = de.Value as JsonData;
                string strFullURL = strPathFile + jV["name"].ToString();
                uint nCRC = UInt32.Parse(jV["crc"].ToString());

                if (ABLoader.AddLoadURL(strFullURL, (int)jV["updated"], nCRC))
                {
                    nNewLoad++;
                    fFileSize += float.Parse(jV["size"].ToString());
                }

            }

        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("File List 0"), result, null, "UI_12");
        }

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        if (nNewLoad > 0)
        {
            m_UpdateBar0.gameObject.SetActive(true); m_UpdateBar1.gameObject.SetActive(true);
            // Bytes are converted to megabytes, so 5242880 bytes shows as "5.00 MB". Anything
            // under 0.01 MB shows as "< 0.01 MB".
            float fSize = fFileSize / (1024.0f * 1024.0f);
            string s = string.Empty;
            if (fSize < 0.01f)
            {
                s = "\n< 0.01 MB";
            }
            else
            {
                s = "\n" + fSize.ToString("#.00") + " MB";
            }

            // New files start downloading only after the player confirms this warning. With
            // nothing new to fetch, loading starts at once.
            GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), GameUtil.TEXT("title_alert_load_wifi") + s,
            () =>
            {
                StartLoadAB();
            }, "UI_12");
        }
        else
        {
            m_UpdateBar0.gameObject.SetActive(false); m_UpdateBar1.gameObject.SetActive(false);
            StartLoadAB();
        }
        // Step 1 is set even while the warning is open, so LOADASSET then polls ABLoader.IsReady
        // until the bundles finish.
        m_nSubState = 1;

        yield return null;
    }

    /// <summary>
    /// Shows the "updating" sprite and starts ABLoader's download.
    /// </summary>
    private void StartLoadAB()
    {
        ShowSpriteStatus(1);
        ABLoader.StartLoadZip(this);
    }

    /// <summary>
    /// Records the server name when one is present. A status of "1" updates the save, updates or
    /// resets the guild info and moves to asset preparation. Any other status removes the saved
    /// login and returns to STATE_LOGIN. A transport failure only shows a message.
    /// </summary>
    private void CBLoginToken(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsonData = JsonMapper.ToObject(reader); reader.Close();

            if (GameUtil.JsonDataContainsKey(jsonData, "server"))
            {
                SceneManage.s_sServer = jsonData["server"].ToString();
            }


            if (jsonData["status"].ToString() == "1")
            {
                JsonData Data = jsonData["data"];
                GamePlay.data.UpdateGameSave(Data);

                
                if (GameUtil.JsonDataContainsKey(Data,"myinfo") == true)
                {
                    JsonData myInfo = Data["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(myInfo);
                }
                else GamePlay.data.Player.ResetMyGuildInfo();
                ChangeState(GAME_STATE.STATE_PREPARE_ASSETBUNDLE);
            }
            else
            {
                PlayerPrefs.DeleteKey("UserDetails");
                ChangeState(GAME_STATE.STATE_LOGIN);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    /// <summary>
    /// Same handling as CBLoginToken, except that the transport-failure message's button also
    /// returns to STATE_LOGIN.
    /// </summary>
    private void CBLoginUserID(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);

            JsonData jsonData = JsonMapper.ToObject(reader); reader.Close();

            if (GameUtil.JsonDataContainsKey(jsonData, "server"))
            {
                SceneManage.s_sServer = jsonData["server"].ToString();
            }


            if (jsonData["status"].ToString() == "1")
            {
                JsonData Data = jsonData["data"];
                GamePlay.data.UpdateGameSave(Data);

                if (GameUtil.JsonDataContainsKey(Data, "myinfo") == true)
                {
                    JsonData myInfo = Data["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(myInfo);
                }
                else GamePlay.data.Player.ResetMyGuildInfo();

                ChangeState(GAME_STATE.STATE_PREPARE_ASSETBUNDLE);
            }
            else
            {
                PlayerPrefs.DeleteKey("UserDetails");
                ChangeState(GAME_STATE.STATE_LOGIN);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () =>
            {
                ChangeState(GAME_STATE.STATE_LOGIN);
            }, "UI_12");
        }
    }

    /// <summary>
    /// Takes the token from the connect response, or m_strTokenTest when that is non-empty, and
    /// logs in with it. CBLoginToken receives the result.
    /// </summary>
    private void CBConnectFacebook(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsonData = JsonMapper.ToObject(reader); reader.Close();

            string status = jsonData["status"].ToString();

            if (status.Equals("1"))
            {
                JsonData Data = jsonData["data"];

                string strTokenFB = Data["token"].ToString();

                if (!m_strTokenTest.Equals(string.Empty))
                    strTokenFB = m_strTokenTest;

                CallService.Use(this).UserLoginToken(CBLoginToken, strTokenFB);
            }
            else
            {
                GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), CBGameDialogDone, "UI_12");
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    /// <summary>
    /// A known Facebook account saves "user_details" when present and logs in by its init_id, with
    /// the result going to CBLoginToken. An unknown account clears the saved login, switches to
    /// mode 1 and opens the guest name dialog, so a new account is registered and then connected.
    /// </summary>
    private void CBLoginFacebook(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsonData = JsonMapper.ToObject(reader); reader.Close();
            if (jsonData["status"].ToString() == "1")
            {
                JsonData Data = jsonData["data"];
                if (GameUtil.JsonDataContainsKey(Data, "user_details"))
                {
                    PlayerPrefs.SetString("UserDetails", Data["user_details"].ToJson());
                    UserDetails.Init(Data["user_details"]);
                }
                SendAnalytic.SetUserID(UserDetails.get().init_id);
                SendAnalytic.SendEvent("LogIn With Facebook");
                CallService.Use(this).UserLoginUserID(CBLoginToken, UserDetails.get().init_id);
            }
            else
            {
                PlayerPrefs.DeleteKey("UserDetails");

                m_nRegisMode = 1;
                OnClickGuestButton();
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }

    }
    /// <summary>
    /// On status "1", saves the returned user details and the game save and moves to asset
    /// preparation. Any other status changes nothing.
    /// </summary>
    private void CBRegisterFacebook(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jsonData = JsonMapper.ToObject(reader); reader.Close();

            if (jsonData["status"].ToString() == "1")
            {
                JsonData Data = jsonData["data"];
                PlayerPrefs.SetString("UserDetails", Data["user_details"].ToJson());
                UserDetails.Init(Data["user_details"]);

                GamePlay.data.UpdateGameSave(Data);
                ChangeState(GAME_STATE.STATE_PREPARE_ASSETBUNDLE);
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }

    }

    /// <summary>
    /// Sends a blocking request with no proxy and treats a status from 200 to 298 as success. Any
    /// exception, or a status outside that range, returns an empty string.
    /// </summary>
    public string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
        req.Proxy = null;
        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        //We are limiting the array to 80 so we don't have
                        //to parse the entire html document feel free to 
                        //adjust (probably stay under 300)
                        char[] cs = new char[80];
                        reader.Read(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {

                            // Every slot of the 80-character buffer is appended, including slots
                            // the read did not fill, so a successful call always returns 80
                            // characters.
                            html += ch;
                        }
                        reader.Close();
                    }

                }
            }
        }
        catch
        {
            return string.Empty;
        }
        return html;
    }


    /// <summary>
    /// Waits for the download and passes the texture to the callback whether or not the request
    /// succeeded.
    /// </summary>
    private IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
    {
        WWW www = new WWW(url);
        yield return www;
        callback(www.texture);
    }

    /// <summary>
    /// The raw Graph API result is used directly as the picture URL. An error result is dropped
    /// without calling back.
    /// </summary>
    private void LoadPictureAPI(string url, LoadPictureCallback callback)
    {
        FB.API(url, HttpMethod.GET, delegate (IGraphResult result)
        {
            if (result.Error != null)
            {
                return;
            }

            StartCoroutine(LoadPictureEnumerator(result.RawResult, callback));
        }
        );
    }
    private void LoadPictureURL(string url, LoadPictureCallback callback)
    {
        StartCoroutine(LoadPictureEnumerator(url, callback));
    }

    /// <summary>
    /// Flags the current frame so that the same tap does not also start the login.
    /// </summary>
    public void OnToggleStory()
    {
        bOnToggle = true;
    }

    /// <summary>
    /// Replaces the login dialog with the BrivaNia login dialog. Closing it rebuilds the login
    /// dialog. Finishing it logs in with the init_id from UserDetails, and CBLoginUserID receives
    /// the result.
    /// </summary>
    private void ShowBrivaNiaLogIn()
    {
        Destroy(m_goLoginDialog);
        GameObject prefab = Instantiate(Resources.Load("UI/dialog/CanvasDlgNativeLogin")) as GameObject;
        NativeLogIn nativeLogIn = prefab.GetComponent<NativeLogIn>();
        nativeLogIn.m_acClose = () =>
        {
            // The step is set to 1 and the state is written directly rather than through
            // ChangeState, which would reset the step to 0 and bring back the tap-to-start wait.
            m_nSubState = 1;
            NewPlayer();
            m_nState = GAME_STATE.STATE_LOGIN;
        };
        nativeLogIn.m_acSubmitDone = () =>
        {
            SendAnalytic.SetUserID(UserDetails.get().init_id);
            SendAnalytic.SendEvent("LogIn With BrivaNia");
            CallService.Use(this).UserLoginUserID(CBLoginUserID, UserDetails.get().init_id);
        };
    }

    /// <summary>
    /// Subscribes the handlers before Initialize so that a registration id raised during
    /// initialization is received. It then marks notifications as initialized for other scenes.
    /// </summary>
    private void InitializeNoti()
    { 
        m_notificationsManager = UTNotifications.Manager.Instance;

        m_notificationsManager.OnSendRegistrationId += SendRegistrationId;
        m_notificationsManager.OnNotificationClicked += OnNotificationClicked;
        m_notificationsManager.OnNotificationsReceived += OnNotificationsReceived;

        bool activationResult = m_notificationsManager.Initialize(true, 0, false);
        bool bEn = m_notificationsManager.NotificationsEnabled();
        SceneManage.s_bInitialNoti = true;
    }

    /// <summary>
    /// Stores the push registration id in GameOption before sending the registration request with
    /// the saved user id.
    /// </summary>
    protected void SendRegistrationId(string providerName, string registrationId)
    {
        string strDeviceId = SystemInfo.deviceUniqueIdentifier;
        GameOption.STRNOTI_ID = registrationId;
        CallService.Use(this).RegisNoti(CBRegisNoti, GetUserIDFromSave());
    }

    private void CBRegisNoti(bool bAccess, string strResult)
    {
    }

    protected void OnNotificationClicked(UTNotifications.ReceivedNotification notification)
    {
    }

    protected void OnNotificationsReceived(IList<UTNotifications.ReceivedNotification> receivedNotifications)
    {
    }
    #endregion //login
}
