/*
 * Drives a tabbed settings dialog whose header buttons switch between account, option and misc
 * panels, each run by a nested helper class over its own child transform. Start must build all
 * three helpers before SetTab(0) runs, since SetTab calls their Show and Hide. Option changes go
 * straight into the static GameOption values, and closing the dialog saves them. If the
 * notification setting changed since Start and a notification id exists, the dialog waits for the
 * registration reply before destroying itself. Account linking and sync flows end in a success box
 * whose confirm forces a logout.
 */
using System;
using LitJson;
using UnityEngine;

public class OptionSetting : MonoBehaviour {
    private HudInput m_btAccount;
    private HudInput m_btOption;
    private HudInput m_btMisc;
    private HudInput m_btClose;

    private TabAccount m_TabAccount;
    private TabOption m_TabOption;
    private TabMisc m_TabMisc;

    /// <summary>
    /// Index of the visible tab: 0 account, 1 option, 2 misc; SetTab ignores any other value and
    /// changes nothing but this field.
    /// </summary>
    private int m_nTabId;
    /// <summary>
    /// Read once in Start and passed by value to TabAccount, so it must be assigned before Start
    /// runs; a later assignment never reaches the logout button.
    /// </summary>
    internal Action m_acLogOut;
    /// <summary>
    /// Read through the root reference at click time, so unlike the logout action it can be
    /// assigned at any point; a null value makes the credit button do nothing.
    /// </summary>
    internal Action m_acCredit;
    private TypogenicText m_textGameVersion;
    /// <summary>
    /// Snapshot of GameOption.NOTI taken in Start, compared on close to tell whether notification
    /// registration must be sent again.
    /// </summary>
    private bool bNotiUpdate = false;

    #region UI test false android
    private HudInput m_btVipBonus;
    private HudInput m_btCopy;
    private HudInput m_btChange;
    private HudInput m_btChangeNationality;

    /// <summary>
    /// Base addresses for the web-view sync pages; the account's user id and a tick stamp are
    /// appended when a page is opened.
    /// </summary>
    public static string s_strFunSyncExisting = "http://api-dev.sync-service.example/FunLogin/en/sync_old_account.php?user_id=";
    public static string s_strFunSyncNew = "http://api-dev.sync-service.example/FunLogin/en/sync_new_account.php?user_id=";
    #endregion

    /// <summary>
    /// Addresses opened in the device browser by the misc tab buttons.
    /// </summary>
    public static string s_strWebsite = "http://www.game-portal.example/";
    public static string s_strCustomer = "http://www.game-portal.example/customerservice";
    public static string s_strTerm = "http://www.game-portal.example/term";
    public static string s_strPolicy = "http://www.game-portal.example/policy";

    private AvatarDialogList m_avDialogList;

    /// <summary>
    /// Every child is found by a fixed hierarchy path, so renaming or moving a node in the prefab
    /// leaves a null that fails here. The account tab buttons are found under tab_account, which
    /// TabAccount also owns.
    /// </summary>
    private void Start() {
        m_btAccount = transform.Find("DLG/button_header/bt_account").GetComponent<HudInput>();
        m_btOption = transform.Find("DLG/button_header/bt_option").GetComponent<HudInput>();
        m_btMisc = transform.Find("DLG/button_header/bt_misc").GetComponent<HudInput>();
        m_btClose = transform.Find("DLG/button_header/bt_option_close").GetComponent<HudInput>();

        m_textGameVersion = transform.Find("DLG/text_game_version").GetComponent<TypogenicText>();

        // The tabs must exist before SetTab(0) below, which calls Show and Hide on all three.
        m_TabAccount = new TabAccount(transform.Find("DLG/tab_account"), this.m_acLogOut);
        m_TabOption = new TabOption(transform.Find("DLG/tab_option"));
        m_TabMisc = new TabMisc(transform.Find("DLG/tab_misc"), this);

        m_btVipBonus = transform.Find("DLG/tab_account/bt_vip").GetComponent<HudInput>();
        m_btCopy = transform.Find("DLG/tab_account/bt_copy").GetComponent<HudInput>();
        m_btChange = transform.Find("DLG/tab_account/bt_profile_change").GetComponent<HudInput>();
        m_btChangeNationality = transform.Find("DLG/tab_account/bt_change_nationality").GetComponent<HudInput>();

        m_btClose.SetMouseUpCallback(OnButtonClick);
        m_btChange.SetMouseUpCallback(OnButtonClick);
        m_btChangeNationality.SetMouseUpCallback(OnButtonClick);

        // Account tab is the default; SetTab also tints the header buttons, which are already
        // found above.
        SetTab(0);

        m_term = transform.Find("DLG/tab_account/term").gameObject;

        HudInput btTerm = transform.Find("DLG/tab_account/bt_term").GetComponent<HudInput>();

        m_btAccount.SetMouseUpCallback(OnButtonClick);
        m_btOption.SetMouseUpCallback(OnButtonClick);
        m_btMisc.SetMouseUpCallback(OnButtonClick);

        m_textGameVersion.Text = GameUtil.TEXT("game_version") + " " + SceneManage.strVersionNumOnly + " " + GameUtil.TEXT("contact") + " : info@studio.example";

        // Taken after the tab helpers exist; TabOption writes GameOption.NOTI only when its check
        // box is clicked.
        bNotiUpdate = GameOption.NOTI;

        m_btVipBonus.SetMouseUpCallback(OnButtonClick);
        m_btCopy.SetMouseUpCallback(OnButtonClick);

        // The language selector is looked up last; ShowLangSelector depends on it, so the misc
        // language button is usable only once Start has finished.
        m_avDialogList = transform.Find ("avatar_dialog_list").GetComponent<AvatarDialogList> ();

        m_lang_selector = transform.Find ("lang_selector").GetComponent<LanguageSelector> ();

    }

    /// <summary>
    /// Exactly one tab is shown and its header button tinted white while the other two are grayed
    /// and hidden.
    /// </summary>
    private void SetTab(int nTabId) {
        m_nTabId = nTabId;

        if (m_nTabId == 0) {
            GameUtil.UpdateBtnSelected(m_btAccount, Color.white);
            GameUtil.UpdateBtnSelected(m_btOption, Color.gray);
            GameUtil.UpdateBtnSelected(m_btMisc, Color.gray);

            m_TabAccount.Show();
            m_TabOption.Hide();
            m_TabMisc.Hide();
        } else if (m_nTabId == 1) {
            GameUtil.UpdateBtnSelected(m_btAccount, Color.gray);
            GameUtil.UpdateBtnSelected(m_btOption, Color.white);
            GameUtil.UpdateBtnSelected(m_btMisc, Color.gray);

            m_TabMisc.Hide();
            m_TabAccount.Hide();
            m_TabOption.Show();
        } else if (m_nTabId == 2) {
            GameUtil.UpdateBtnSelected(m_btAccount, Color.gray);
            GameUtil.UpdateBtnSelected(m_btOption, Color.gray);
            GameUtil.UpdateBtnSelected(m_btMisc, Color.white);

            m_TabAccount.Hide();
            m_TabOption.Hide();
            m_TabMisc.Show();
        }
    }

    /// <summary>
    /// Matches the two languages that SetLanguage and GetCurLanguage handle, index 0 and 1.
    /// </summary>
    public static int numLang() {
        return 2;
    }

    /// <summary>
    /// Maps 0 to English and 1 to Thai; any other value keeps the English default before the
    /// localization manager's current language is set.
    /// </summary>
    public static void SetLanguage(int nType = 0) {
        string lang = "English";
        if (nType == 0) lang = "English";
        if (nType == 1) lang = "Thai";
        string i = I2.Loc.LocalizationManager.CurrentLanguage;
        I2.Loc.LocalizationManager.CurrentLanguage = lang;
    }

    /// <summary>
    /// Inverse of SetLanguage; a language that is neither name falls back to index 0.
    /// </summary>
    public static int GetCurLanguage() {
        if (I2.Loc.LocalizationManager.CurrentLanguage.Equals("English")) return 0;
        if (I2.Loc.LocalizationManager.CurrentLanguage.Equals("Thai")) return 1;
        return 0;
    }

    /// <summary>
    /// Same fallback as GetCurLanguage: any language other than the two known names yields "en".
    /// </summary>
    public static string GetCurLanguageCodeName() {
        if (I2.Loc.LocalizationManager.CurrentLanguage.Equals("English")) return "en";
        if (I2.Loc.LocalizationManager.CurrentLanguage.Equals("Thai")) return "th";
        return "en";
    }

    /// <summary>
    /// Dispatches by the clicked object's name, so each button's GameObject name must match one of
    /// these strings exactly; an unknown name does nothing.
    /// </summary>
    private void OnButtonClick(GameObject go) {
        if (go.name.Equals("bt_account")) {
            SetTab(0);
        }  else if (go.name.Equals("bt_option")) {
            SetTab(1);
        } else if (go.name.Equals("bt_misc")) {
            SetTab(2);
        }
        else if (go.name.Equals("bt_option_close")) {
            // Options are saved before any destroy path, so a failed or slow registration reply
            // does not lose them.
            GameOption.SaveOption();
            // The dialog is destroyed straight away unless notifications changed and a
            // notification id exists. In that case the registration call runs, and its reply
            // destroys the dialog.
            if (bNotiUpdate != GameOption.NOTI) {
                if (GameOption.STRNOTI_ID != string.Empty) {
                    CallService.Use(this).RegisNoti(CBRegisNoti, UserDetails.get().init_id);
                }
                else
                {
                   Destroy(this.gameObject);
                }
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
        else if (go.name.Equals("bt_vip")) {
            // Each click creates a new instance of the dialog; nothing here keeps a reference to
            // it.
            Instantiate(Resources.Load("UI/optionSetting/vip_dialog_list"));
        } else if (go.name.Equals("bt_copy")) {
            // The player id is turned into a string by concatenation with an empty string before
            // being copied.
            UniPasteBoard.SetClipBoardString(string.Empty + GamePlay.data.Player.MYID);
        } else if (go.name.Equals("bt_profile_change")) {
            m_avDialogList.gameObject.SetActive(true);
        } else if (go.name.Equals("bt_change_nationality")) {
            // The nationality box is created once and then reused by reactivating it; its close
            // callback refreshes the flag text on the account tab.
            if (m_nationality_SelectorBox == null) {
                GameObject nationalityBox = (GameObject)Instantiate(Resources.Load("UI/optionSetting/NationalitySelectorBox"));
                m_nationality_SelectorBox = nationalityBox.GetComponent<NationalitySelectorBox>();
                m_nationality_SelectorBox.SetCloseCB(m_TabAccount.UpdateFlagText);
            }
            m_nationality_SelectorBox.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Both the access flag and the result are ignored; any reply destroys the dialog.
    /// </summary>
    private void CBRegisNoti(bool bAccess, string strResult) {
        Destroy(this.gameObject);
    }

    private void Update() {
    }

    /// <summary>
    /// Controls the option panel; its children are looked up on every Show, so nothing here can be
    /// touched before the first Show.
    /// </summary>
    private class TabOption {
        private Transform m_tf;
        private HudInput m_musicPlus;
        private HudInput m_musicMinus;
        private HudInput m_soundPlus;
        private HudInput m_soundMinus;

        private GameCheckBox m_MusicMuteCheck;
        private GameCheckBox m_SoundMuteCheck;
        private GameCheckBox m_NotiCheck;
        private GameCheckBox m_VibrateCheck;

        private GameCheckBox m_ResLowCheck;
        private GameCheckBox m_ResNormalCheck;
        private GameCheckBox m_ResHighCheck;

        private GameObject m_gMusicBar;
        private GameObject m_gSoundBar;



        /// <summary>
        /// Only stores the transform; lookups and callbacks wait for Show.
        /// </summary>
        public TabOption(Transform tf) {
            m_tf = tf;
        }

        internal void Hide() {
            m_tf.gameObject.SetActive(false);
        }

        /// <summary>
        /// Check boxes and volume bars are refreshed from GameOption each time the tab opens, so
        /// they reflect values changed elsewhere.
        /// </summary>
        internal void Show() {
            m_tf.gameObject.SetActive(true);

            m_gMusicBar = m_tf.Find("music_bar/bar_scale").gameObject;
            m_gSoundBar = m_tf.Find("sound_bar/bar_scale").gameObject;
            m_musicPlus = m_tf.Find("music_bar/bt_music_plus").GetComponent<HudInput>();
            m_musicMinus = m_tf.Find("music_bar/bt_music_minus").GetComponent<HudInput>();
            m_soundPlus = m_tf.Find("sound_bar/bt_sound_plus").GetComponent<HudInput>();
            m_soundMinus = m_tf.Find("sound_bar/bt_sound_minus").GetComponent<HudInput>();

            m_MusicMuteCheck = m_tf.Find("music_bar/mute_music_box").GetComponent<GameCheckBox>();

            m_SoundMuteCheck = m_tf.Find("sound_bar/mute_sound_box").GetComponent<GameCheckBox>();

            m_NotiCheck = m_tf.Find("check_box_noti").GetComponent<GameCheckBox>();

            m_VibrateCheck = m_tf.Find("check_box_vibrate").GetComponent<GameCheckBox>();

            m_ResLowCheck = m_tf.Find("resolution/check_box_gf_low").GetComponent<GameCheckBox>();
            m_ResNormalCheck = m_tf.Find("resolution/check_box_gf_mid").GetComponent<GameCheckBox>();
            m_ResHighCheck = m_tf.Find("resolution/check_box_gf_hight").GetComponent<GameCheckBox>();

            // Must follow the lookups above, since it writes to the three resolution boxes.
            ShowResolutionSelected();

            m_MusicMuteCheck.SELECTED = GameOption.MUSIC_MUTE;
            m_SoundMuteCheck.SELECTED = GameOption.SOUND_MUTE;
            m_NotiCheck.SELECTED = GameOption.NOTI;
            m_VibrateCheck.SELECTED = GameOption.VIBRATE;

            m_MusicMuteCheck.SetACOnClick(OnCheckBox);
            m_SoundMuteCheck.SetACOnClick(OnCheckBox);
            m_NotiCheck.SetACOnClick(OnCheckBox);
            m_VibrateCheck.SetACOnClick(OnCheckBox);
            m_ResLowCheck.SetACOnClick(OnCheckBox);
            m_ResNormalCheck.SetACOnClick(OnCheckBox);
            m_ResHighCheck.SetACOnClick(OnCheckBox);

            m_musicPlus.SetMouseUpCallback(OnBtPlusMinus);
            m_musicMinus.SetMouseUpCallback(OnBtPlusMinus);
            m_soundPlus.SetMouseUpCallback(OnBtPlusMinus);
            m_soundMinus.SetMouseUpCallback(OnBtPlusMinus);

            // Bar length is the volume itself on the x scale, for example volume 0.7 gives a bar
            // scaled to 0.7 of full width.
            Vector3 vBarScale = m_gMusicBar.transform.localScale;
            vBarScale.x = GameOption.MUSIC_VOLUME;
            m_gMusicBar.transform.localScale = vBarScale;

            vBarScale = m_gSoundBar.transform.localScale;
            vBarScale.x = GameOption.SOUND_VOLUME;
            m_gSoundBar.transform.localScale = vBarScale;

            // Off Android the panel is moved to the local origin and the resolution row is hidden.
            if (Application.platform != RuntimePlatform.Android) {
                m_tf.localPosition = Vector3.zero;
                m_tf.Find("resolution").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// All three boxes are cleared first so that at most one stays selected; GameOption.GF
        /// values 0, 1 and 2 tick low, mid and high, any other value leaves all clear.
        /// </summary>
        private void ShowResolutionSelected() {
            m_ResLowCheck.SELECTED = false;
            m_ResNormalCheck.SELECTED = false;
            m_ResHighCheck.SELECTED = false;

            if (GameOption.GF == 0) {
                m_ResLowCheck.SELECTED = true;
            } if (GameOption.GF == 1) {
                m_ResNormalCheck.SELECTED = true;
            } if (GameOption.GF == 2) {
                m_ResHighCheck.SELECTED = true;
            }
        }

        /// <summary>
        /// Each press moves the volume by 0.1 and clamps it to the range 0 to 1, for example 0.95
        /// plus 0.1 becomes 1.05 and is clamped to 1. The bar is rescaled to match.
        /// </summary>
        private void OnBtPlusMinus(GameObject go) {
            if (go.name.Equals("bt_music_plus")) {
                // Music changes also call SceneManage.UpdateVolumeBGMusic so the playing track
                // follows; sound changes only update the stored value and bar.
                GameOption.MUSIC_VOLUME += 0.1f;
                if (GameOption.MUSIC_VOLUME > 1) {
                    GameOption.MUSIC_VOLUME = 1;
                }
                Vector3 vBarScale = m_gMusicBar.transform.localScale;
                vBarScale.x = GameOption.MUSIC_VOLUME;
                m_gMusicBar.transform.localScale = vBarScale;

                SceneManage.UpdateVolumeBGMusic();
            } if (go.name.Equals("bt_music_minus")) {
                GameOption.MUSIC_VOLUME -= 0.1f;
                if (GameOption.MUSIC_VOLUME < 0) {
                    GameOption.MUSIC_VOLUME = 0;
                }
                Vector3 vBarScale = m_gMusicBar.transform.localScale;
                vBarScale.x = GameOption.MUSIC_VOLUME;
                m_gMusicBar.transform.localScale = vBarScale;

                SceneManage.UpdateVolumeBGMusic();
            }

            if (go.name.Equals("bt_sound_plus")) {
                GameOption.SOUND_VOLUME += 0.1f;
                if (GameOption.SOUND_VOLUME > 1) {
                    GameOption.SOUND_VOLUME = 1;
                }
                Vector3 vBarScale = m_gSoundBar.transform.localScale;
                vBarScale.x = GameOption.SOUND_VOLUME;
                m_gSoundBar.transform.localScale = vBarScale;
            } if (go.name.Equals("bt_sound_minus")) {
                GameOption.SOUND_VOLUME -= 0.1f;
                if (GameOption.SOUND_VOLUME < 0) {
                    GameOption.SOUND_VOLUME = 0;
                }
                Vector3 vBarScale = m_gSoundBar.transform.localScale;
                vBarScale.x = GameOption.SOUND_VOLUME;
                m_gSoundBar.transform.localScale = vBarScale;
            }
        }

        /// <summary>
        /// Copies the clicked box's new state into GameOption, matching by GameObject name.
        /// </summary>
        private void OnCheckBox(GameObject go) {
            if (go.name.Equals("check_box_vibrate")) {
                // Playing a vibration right after the change gives feedback using the new setting.
                GameOption.VIBRATE = m_VibrateCheck.SELECTED;
                GameUtil.PlayVibrate();
            } if (go.name.Equals("check_box_noti")) {
                GameOption.NOTI = m_NotiCheck.SELECTED;
            }

            if (go.name.Equals("mute_music_box")) {
                GameOption.MUSIC_MUTE = m_MusicMuteCheck.SELECTED;
                SceneManage.UpdateVolumeBGMusic();
            } if (go.name.Equals("mute_sound_box"))
                GameOption.SOUND_MUTE = m_SoundMuteCheck.SELECTED;

            // After a resolution choice, the GF value is set, ChangeResolution applies it, and the
            // boxes are redrawn so only the chosen one stays ticked.
            if (go.name.Equals("check_box_gf_low")) {
                GameOption.GF = 0;
                GameOption.ChangeResolution();
                ShowResolutionSelected();
            } if (go.name.Equals("check_box_gf_mid")) {
                GameOption.GF = 1;
                GameOption.ChangeResolution();
                ShowResolutionSelected();
            } if (go.name.Equals("check_box_gf_hight")) {
                GameOption.GF = 2;
                GameOption.ChangeResolution();
                ShowResolutionSelected();
            }
        }
    }

    /// <summary>
    /// Shows account details and offers logout plus linking to Facebook or the Brivania account,
    /// both of which end by forcing a logout.
    /// </summary>
    private class TabAccount {
        HudInput m_btFacebook;
        HudInput m_btBrivania;
        HudInput m_btLogOut;

        TextMesh m_textGameID;
        TextMesh m_textVIP;
        TextMesh m_textGameServer;
        TextMesh m_textPlayerName;
        TextMesh m_textNationality;

        Transform m_tf;

        Color m_textStartColor;
        Action m_acOnLogOut;

        #region fb variable
        string strFBID;
        string strFirstname;
        string strLastname;
        string strGender;
        string strEmail;
        #endregion

        #region FunConnect
        UniWebView m_WebView;
        #endregion

        /// <summary>
        /// Unlike the other tabs, all lookups and text fills happen once here, so the shown id,
        /// server, VIP level and link state are those at dialog start.
        /// </summary>
        public TabAccount(Transform tf, Action acLogOut) {
            m_tf = tf;

            m_acOnLogOut = acLogOut;

            m_btLogOut = m_tf.Find("bt_logout").GetComponent<HudInput>();
            m_btFacebook = m_tf.Find("bt_facebook").GetComponent<HudInput>();
            m_btBrivania = m_tf.Find("bt_fun_connect").GetComponent<HudInput>();

            m_textGameID = m_tf.Find("text_game_id_show").GetComponent<TextMesh>();
            m_textVIP = m_tf.Find("text_vip_show").GetComponent<TextMesh>();
            m_textPlayerName = m_tf.Find("text_user_name_show").GetComponent<TextMesh>();
            m_textGameServer = m_tf.Find("text_server_show").GetComponent<TextMesh>();
            m_textNationality = m_tf.Find("text_flag_show_group/text_flag_show").GetComponent<TextMesh>();

            m_textGameID.text = GamePlay.data.Player.MYID;
            m_textGameServer.text = CallService.m_strServer;
            m_textVIP.text = string.Empty + GamePlay.data.Player.VIPLEVEL;

            UpdateFlagText();

            // A Facebook id takes precedence: with one, both link buttons are disabled and
            // Facebook reads connected. Otherwise IsFun above zero disables both with the fun
            // button reading connected. Only when neither holds are both enabled.
            bool isEnable = false;
            if (UserDetails.get().fbid != string.Empty) {
                // Disable the connect button
                m_btFacebook.m_bEnable = false;
                GameUtil.UpdateBtnSelected(m_btFacebook.gameObject, Color.gray, false);
                TextMesh ttt = m_btFacebook.GetComponentInChildren<TextMesh>();
                ttt.text = GameUtil.TEXT("facebook_connected");

                // Disable the fun connect button
                m_btBrivania.m_bEnable = false;
                GameUtil.UpdateBtnSelected(m_btBrivania.gameObject, Color.gray, false);
                ttt = m_btBrivania.GetComponentInChildren<TextMesh>();
                ttt.text = GameUtil.TEXT("fun_disable");
            } else if (UserDetails.get().IsFun > 0) {
                // Disable the connect button
                m_btFacebook.m_bEnable = false;
                GameUtil.UpdateBtnSelected(m_btFacebook.gameObject, Color.gray, false);
                TextMesh ttt = m_btFacebook.GetComponentInChildren<TextMesh>();
                ttt.text = GameUtil.TEXT("facebook_disable");

                // Show connected in fun connect button

                m_btBrivania.m_bEnable = false;
                GameUtil.UpdateBtnSelected(m_btBrivania.gameObject, Color.gray, false);
                ttt = m_btBrivania.GetComponentInChildren<TextMesh>();
                ttt.text = GameUtil.TEXT("fun_connected");
            } else {
                // Enable both button
                m_btFacebook.m_bEnable = true;
                GameUtil.UpdateBtnSelected(m_btFacebook, Color.white);
                TextMesh ttt = m_btFacebook.GetComponentInChildren<TextMesh>();
                ttt.text = GameUtil.TEXT("facebook_connect");

                m_btBrivania.m_bEnable = true;
                GameUtil.UpdateBtnSelected(m_btBrivania, Color.white);
                ttt = m_btBrivania.GetComponentInChildren<TextMesh>();
                ttt.text = GameUtil.TEXT("fun_connect");
            }

            m_btLogOut.SetMouseUpCallback(OnLogOut);
            m_btBrivania.SetMouseUpCallback(OnBtConnectBelvoRio);
            m_btFacebook.SetMouseUpCallback(OnBtConnectFacebook);
        }

        /// <summary>
        /// Font size shrinks as the upper-cased name grows: 9 characters keeps 24, 12 gives 20, 15
        /// gives 16, and 25 gives 12 with the first 20 characters trimmed and followed by "...".
        /// </summary>
        public void UpdateFlagText () {
            m_textNationality.text = GamePlay.data.Player.NationalityText.ToUpper();
            if (m_textNationality.text.Length > 19) {
                m_textNationality.fontSize = 12;
                m_textNationality.text = m_textNationality.text.Substring(0, 20).Trim() + "...";
            } else if (m_textNationality.text.Length > 14) {
                m_textNationality.fontSize = 16;
            } else if (m_textNationality.text.Length > 9) {
                m_textNationality.fontSize = 20;
            } else {
                m_textNationality.fontSize = 24;
            }
        }

        /// <summary>
        /// The logout action passed at construction runs only if the user confirms; cancel does
        /// nothing.
        /// </summary>
        private void OnLogOut(GameObject go) {
            string strHeader = GameUtil.TEXT("setting_logout_header");
            string strContent = GameUtil.TEXT("setting_logout_desc");

            GameUtil.ShowMessageBoxCANCEL(strHeader, strContent, m_acOnLogOut, null);
        }

        /// <summary>
        /// The two answer buttons lead to linking an existing account or registering a new one.
        /// </summary>
        private void OnBtConnectBelvoRio(GameObject go) {
            string strHeader = GameUtil.TEXT("fun_sync_header");
            string strContent = GameUtil.TEXT("fun_sync_ask");
            string strExisting = GameUtil.TEXT("fun_existing").ToUpper();
            string strNew = GameUtil.TEXT("fun_new_account").ToUpper();
            GameUtil.ShowMessageBoxFreeBTName(strHeader, strContent, strExisting, strNew, ShowFunSyncExisting, ShowFunSyncNew);
        }

        /// <summary>
        /// Opens the native login dialog in sync mode; a successful submit logs an analytics event,
        /// shows the success box, and its confirm forces a logout.
        /// </summary>
        private void ShowFunSyncExisting() {
            GameObject dlgNativeLogIn = Instantiate(Resources.Load<GameObject>("UI/dialog/CanvasDlgNativeLogin"));
            NativeLogIn m_nativeLogIn = dlgNativeLogIn.GetComponent<NativeLogIn>();
            m_nativeLogIn.m_bSyncMode = true;
            // Closing the dialog without submitting does nothing further.
            m_nativeLogIn.m_acClose = () => {

            };
            m_nativeLogIn.m_acSubmitDone = () => {
                SendAnalytic.SendEvent("Sync With Exiting BrivaNia");
                GameUtil.ShowMessageBox(GameUtil.TEXT("sync_success_header"), GameUtil.TEXT("sync_success_detail"), () => {

                    CallService.Use(null).ForceLogOut();

                });
            };
        }

        /// <summary>
        /// Same flow as linking an existing account, but with the native registration dialog.
        /// </summary>
        private void ShowFunSyncNew() {
            GameObject dlgNativeLogIn = Instantiate(Resources.Load<GameObject>("UI/dialog/CanvasDlgNativeRegisSync"));
            NativeRegis m_nativeRegis = dlgNativeLogIn.GetComponent<NativeRegis>();
            m_nativeRegis.m_bSyncMode = true;
            m_nativeRegis.m_acClose = () => {

            };
            m_nativeRegis.m_acSubmitDone = () => {
                SendAnalytic.SendEvent("Sync With New BrivaNia");
                GameUtil.ShowMessageBox(GameUtil.TEXT("sync_success_header"), GameUtil.TEXT("sync_success_detail"), () => {

                    CallService.Use(null).ForceLogOut();

                });
            };
        }

        /// <summary>
        /// Attaches a web view to the object tagged web_view and loads the sync page for this user;
        /// messages from the page are handled in OnWebViewReceivedMessage.
        /// </summary>
        private void ShowFunSyncExistingWeb() {
            m_WebView = GameObject.FindGameObjectWithTag("web_view").AddComponent<UniWebView>();
            m_WebView.SetSpinnerLabelText("Please Wait");
            // Appending the current tick count gives each load a different URL.
            m_WebView.url = OptionSetting.s_strFunSyncExisting + UserDetails.get().user_id + "&timestame=" + DateTime.Now.Ticks;
            m_WebView.insets = new UniWebViewEdgeInsets(10, 10, 10, 10);
            m_WebView.Load();
            m_WebView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            m_WebView.OnWebViewShouldClose += OnWebViewShouldClose;
            m_WebView.OnReceivedMessage += OnWebViewReceivedMessage;
        }

        private void ShowFunSyncNewWeb() {
            m_WebView = GameObject.FindGameObjectWithTag("web_view").AddComponent<UniWebView>();
            m_WebView.SetSpinnerLabelText("Please Wait");
            m_WebView.url = OptionSetting.s_strFunSyncNew + UserDetails.get().user_id + "&timestame=" + DateTime.Now.Ticks;
            m_WebView.insets = new UniWebViewEdgeInsets(10, 10, 10, 10);
            m_WebView.Load();
            m_WebView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            m_WebView.OnWebViewShouldClose += OnWebViewShouldClose;
            m_WebView.OnReceivedMessage += OnWebViewReceivedMessage;
        }

        /// <summary>
        /// Only the web view this tab opened may close itself.
        /// </summary>
        private bool OnWebViewShouldClose(UniWebView webView) {
            if (webView == m_WebView) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Messages "move" and "add" are accepted with no effect. A path containing init_id means
        /// the sync finished: the view is torn down and the success box leads to a forced logout.
        /// "close" tears the view down with no message.
        /// </summary>
        private void OnWebViewReceivedMessage(UniWebView webView, UniWebViewMessage message) {

            if (string.Equals(message.path, "move")) {

            } else if (string.Equals(message.path, "add")) {

            } else if (message.path.Contains("init_id")) {
                // The init_id check uses Contains, so it is tested before the exact "close" match.
                webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
                UnityEngine.Object.Destroy(webView);

                webView.OnReceivedMessage -= OnWebViewReceivedMessage;
                webView.OnWebViewShouldClose -= OnWebViewShouldClose;
                m_WebView = null;
                GameUtil.ShowMessageBox(GameUtil.TEXT("sync_success_header"), GameUtil.TEXT("sync_success_detail"), () => {

                    CallService.Use(null).ForceLogOut();

                });
            } else if (string.Equals(message.path, "close")) {
                // Handlers are removed and the field cleared so a later sync page starts from a
                // fresh view.
                webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
                UnityEngine.Object.Destroy(webView);

                webView.OnReceivedMessage -= OnWebViewReceivedMessage;
                webView.OnWebViewShouldClose -= OnWebViewShouldClose;
                m_WebView = null;
            }
        }

        /// <summary>
        /// Connecting only starts after the user confirms this prompt.
        /// </summary>
        private void OnBtConnectFacebook(GameObject go) {
            string strHeader = GameUtil.TEXT("facebook_connect_header");
            string strContent = GameUtil.TEXT("facebook_connect_confirm");
            GameUtil.ShowMessageBoxCANCEL(strHeader, strContent, OnConfirmConnectFacebook, null);
        }

        private void OnConfirmConnectFacebook() {
            CallService.Use(null).FacebookLogIn(OnFacebookLogIn);
        }

        /// <summary>
        /// A null reply from the Facebook login is ignored, leaving the dialog unchanged. The
        /// profile fields are kept in the fields so a duplicate-account retry can resend them.
        /// </summary>
        void OnFacebookLogIn(JsonData jsDat) {
            if (jsDat != null) {
                strFBID = jsDat["id"].ToString();
                strFirstname = jsDat["first_name"].ToString();
                strLastname = jsDat["last_name"].ToString();
                // Email is optional in the reply; when absent an empty string is sent.
                strEmail = string.Empty;
                if (GameUtil.JsonDataContainsKey(jsDat, "email")) {
                    strEmail = jsDat["email"].ToString();
                }

                // The last argument is "0" on the first attempt; OnConfirmDupplicateFB resends the
                // same data with "1".
                CallService.Use (null).UserConnectFacebook (CBConnectFacebook, GamePlay.data.Player.StrToken, strFBID, strEmail, strFirstname, strLastname, strGender, "0");
            }
        }

        /// <summary>
        /// When access is false an error box is shown. A status other than "1" does nothing.
        /// </summary>
        void CBConnectFacebook(bool access, string result) {
            MonoBehaviour.print("Callback Connect facebook");

            if (access) {
                MonoBehaviour.print("access to serv. ok");
                JsonReader reader = new JsonReader(result);
                JsonData jsonResult = JsonMapper.ToObject(reader);
                string status = jsonResult["status"].ToString();
                if (status.Equals ("1")) {
                    JsonData jsOnData = jsonResult["data"];
                    string strGameError = jsOnData["game_error"].ToString();
                    string strFriendlyMsg = jsonResult["friendly_msg_en"].ToString();
                    // The server reports an already linked Facebook account through game_error;
                    // its English friendly message is shown, and confirming retries with the
                    // duplicate flag.
                    if (strGameError.Equals("facebook_account_already_exist")) {
                        GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("WARNING"), strFriendlyMsg, () => {
                            OnConfirmDupplicateFB();
                        }, null);
                    } else {
                        // Any other game_error counts as success: the returned data updates the
                        // save before the success box, whose confirm forces a logout.
                        GamePlay.data.UpdateGameSave(jsOnData, true);
                        GameUtil.ShowMessageBox(GameUtil.TEXT("sync_success_header"), GameUtil.TEXT("sync_success_detail"), () => {

                            CallService.Use(null).ForceLogOut();

                        });
                    }
                }
            } else {
                GameUtil.ShowMessageBox("Error", "Access server failed", null);
            }
        }

        /// <summary>
        /// Resends the stored profile from the last Facebook login with "1" in place of "0".
        /// </summary>
        void OnConfirmDupplicateFB() {
            CallService.Use (null).UserConnectFacebook (CBConnectFacebook, GamePlay.data.Player.StrToken, strFBID, strEmail, strFirstname, strLastname, strGender, "1");
        }

        internal void Hide() {
            m_tf.gameObject.SetActive(false);
        }

        internal void Show() {
            m_tf.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Holds the misc buttons: credits, language, and four buttons that open web pages in the
    /// device browser.
    /// </summary>
    private class TabMisc {
        Transform m_tf;
        HudInput m_btLang;
        HudInput m_btCustomer;
        HudInput m_btWebsite;
        HudInput m_btCredit;
        HudInput m_btTerms;
        HudInput m_btPrivacy;

		/// <summary>
		/// Lets the misc buttons reach the dialog's credit action and language selector.
		/// </summary>
		OptionSetting m_rootClass;

        public TabMisc(Transform tf, OptionSetting rootClass) {
            m_tf = tf;
			m_rootClass = rootClass;

            m_btLang = m_tf.Find("bt_lang").GetComponent<HudInput>();
            m_btCustomer = m_tf.Find("bt_customer").GetComponent<HudInput>();
            m_btWebsite = m_tf.Find("bt_web").GetComponent<HudInput>();
            m_btCredit = m_tf.Find("bt_credit").GetComponent<HudInput>();
            m_btTerms = m_tf.Find("bt_terms").GetComponent<HudInput>();
            m_btPrivacy = m_tf.Find("bt_privacy").GetComponent<HudInput>();

            m_btLang.SetMouseUpCallback(OnButton);
            m_btCredit.SetMouseUpCallback(OnButton);
            m_btCustomer.SetMouseUpCallback(OnButton);
            m_btWebsite.SetMouseUpCallback(OnButton);
            m_btTerms.SetMouseUpCallback(OnButton);
            m_btPrivacy.SetMouseUpCallback(OnButton);
        }

        internal void Hide() {
            m_tf.gameObject.SetActive(false);
        }

        internal void Show() {
            m_tf.gameObject.SetActive(true);
        }

        /// <summary>
        /// Matches the clicked object by reference against the stored buttons rather than by name.
        /// </summary>
        private void OnButton(GameObject go) {
            if (go == m_btCredit.gameObject) {
                if (m_rootClass.m_acCredit != null) {
                    m_rootClass.m_acCredit();
                }
			} else if (go == m_btLang.gameObject) {
                m_rootClass.ShowLangSelector();
            } else if (go == m_btWebsite.gameObject) {
                Application.OpenURL(s_strWebsite);
            } else if (go == m_btCustomer.gameObject) {
                Application.OpenURL(s_strCustomer);
            } else if (go == m_btTerms.gameObject) {
                Application.OpenURL(s_strTerm);
            } else if (go == m_btPrivacy.gameObject) {
                Application.OpenURL(s_strPolicy);
            }
        }
    }

	// Language 
    private LanguageSelector m_lang_selector;
	/// <summary>
	/// Only works after Start has found the selector.
	/// </summary>
	internal void ShowLangSelector() {
       m_lang_selector.Show ();
	}

    #region nationality
    /// <summary>
    /// Created on the first nationality button press and reused afterwards.
    /// </summary>
    NationalitySelectorBox m_nationality_SelectorBox;
    #endregion

    #region test term
    /// <summary>
    /// Found under the account tab in Start.
    /// </summary>
    private GameObject m_term;

    #endregion

}
