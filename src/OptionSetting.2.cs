using UnityEngine;
using I2.Loc;

public partial class OptionSetting : MonoBehaviour {

	static string s_strFunSyncExisting = "http://dev-api.example/FunLogin/en/sync_old_account.php?user_id=";
	static string s_strFunSyncNew = "http://dev-api.example/FunLogin/en/sync_new_account.php?user_id=";

	static string s_strWebsite = "http://www.game-site.example/";
	static string	s_strCustomer = "http://www.game-site.example/customerservice";
	static string	s_strTerm = "http://www.game-site.example/term";
	static string	s_strPolicy = "http://www.game-site.example/policy";

	private partial class TabOption
	{
		public TabOption(Transform tf)
		{
			m_tf = tf;


		}

		internal void Hide()
		{
			m_tf.gameObject.SetActive(false);
		}

		internal void Show()
		{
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

			Vector3 scale = m_gMusicBar.transform.localScale;
			scale.x = GameOption.MUSIC_VOLUME;
			m_gMusicBar.transform.localScale = scale;

			scale = m_gSoundBar.transform.localScale;
			scale.x = GameOption.SOUND_VOLUME;
			m_gSoundBar.transform.localScale = scale;

			if (Application.platform != RuntimePlatform.Android)
			{
				m_tf.localPosition = Vector3.zero;
				m_tf.Find("resolution").gameObject.SetActive(false);
			}
		}

		void ShowResolutionSelected()
		{
			m_ResLowCheck.SELECTED = false;
			m_ResNormalCheck.SELECTED = false;
			m_ResHighCheck.SELECTED = false;

			if (GameOption.GF == 0)
				m_ResLowCheck.SELECTED = true;

			if (GameOption.GF == 1)
				m_ResNormalCheck.SELECTED = true;

			if (GameOption.GF == 2)
				m_ResHighCheck.SELECTED = true;
		}

		void OnBtPlusMinus(GameObject go)
		{
			if (go.name.Equals("bt_music_plus"))
			{
				GameOption.MUSIC_VOLUME += 0.1f;
				if (GameOption.MUSIC_VOLUME > 1.0f)
					GameOption.MUSIC_VOLUME = 1.0f;

				Vector3 scale = m_gMusicBar.transform.localScale;
				scale.x = GameOption.MUSIC_VOLUME;
				m_gMusicBar.transform.localScale = scale;

				SceneManage.UpdateVolumeBGMusic();
			}

			if (go.name.Equals("bt_music_minus"))
			{
				GameOption.MUSIC_VOLUME -= 0.1f;
				if (GameOption.MUSIC_VOLUME < 0.0f)
					GameOption.MUSIC_VOLUME = 0.0f;

				Vector3 scale = m_gMusicBar.transform.localScale;
				scale.x = GameOption.MUSIC_VOLUME;
				m_gMusicBar.transform.localScale = scale;

				SceneManage.UpdateVolumeBGMusic();
			}

			if (go.name.Equals("bt_sound_plus"))
			{
				GameOption.SOUND_VOLUME += 0.1f;
				if (GameOption.SOUND_VOLUME > 1.0f)
					GameOption.SOUND_VOLUME = 1.0f;

				Vector3 scale = m_gSoundBar.transform.localScale;
				scale.x = GameOption.SOUND_VOLUME;
				m_gSoundBar.transform.localScale = scale;
			}

			if (go.name.Equals("bt_sound_minus"))
			{
				GameOption.SOUND_VOLUME -= 0.1f;
				if (GameOption.SOUND_VOLUME < 0.0f)
					GameOption.SOUND_VOLUME = 0.0f;

				Vector3 scale = m_gSoundBar.transform.localScale;
				scale.x = GameOption.SOUND_VOLUME;
				m_gSoundBar.transform.localScale = scale;
			}
		}

		void OnCheckBox(GameObject go)
		{
			if (go.name.Equals("check_box_vibrate"))
			{
				GameOption.VIBRATE = m_VibrateCheck.SELECTED;
				GameUtil.PlayVibrate();
			}

			if (go.name.Equals("check_box_noti"))
			{
				GameOption.NOTI = m_NotiCheck.SELECTED;
			}

			if (go.name.Equals("mute_music_box"))
			{
				GameOption.MUSIC_MUTE = m_MusicMuteCheck.SELECTED;
				SceneManage.UpdateVolumeBGMusic();
			}

			if (go.name.Equals("mute_sound_box"))
			{
				GameOption.SOUND_MUTE = m_SoundMuteCheck.SELECTED;
			}

			if (go.name.Equals("check_box_gf_low"))
			{
				GameOption.GF = 0;
				GameOption.ChangeResolution();

				ShowResolutionSelected();
			}

			if (go.name.Equals("check_box_gf_mid"))
			{
				GameOption.GF = 1;
				GameOption.ChangeResolution();

				ShowResolutionSelected();
			}

			if (go.name.Equals("check_box_gf_hight"))
			{
				GameOption.GF = 2;
				GameOption.ChangeResolution();

				ShowResolutionSelected();
			}
		}
	}


	private partial class TabAccount
    {
        public TabAccount(Transform tf, System.Action acLogOut)
        {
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

            bool bConnectedFun = false;

            if (UserDetails.get().fbid != string.Empty)
            {
				m_btFacebook.m_bEnable = false;
				GameUtil.UpdateBtnSelected(m_btFacebook.gameObject, Color.gray, false);

				TextMesh textMesh = m_btFacebook.GetComponentInChildren<TextMesh>();
                textMesh.text = GameUtil.TEXT("facebook_connected");

                m_btBrivania.m_bEnable = false;
				GameUtil.UpdateBtnSelected(m_btBrivania.gameObject, Color.gray, false);

                textMesh = m_btBrivania.GetComponentInChildren<TextMesh>();
                textMesh.text = GameUtil.TEXT("fun_disable");
            }
            else if (UserDetails.get().IsFun > 0)
            {
                m_btFacebook.m_bEnable = false;
				GameUtil.UpdateBtnSelected(m_btFacebook.gameObject, Color.gray, false);

				TextMesh textMesh = m_btFacebook.GetComponentInChildren<TextMesh>();
                textMesh.text = GameUtil.TEXT("facebook_disable");

                m_btBrivania.m_bEnable = false;
				GameUtil.UpdateBtnSelected(m_btBrivania.gameObject, Color.gray, false);

                textMesh = m_btBrivania.GetComponentInChildren<TextMesh>();
                textMesh.text = GameUtil.TEXT("fun_connected");
            }
            else
            {
                m_btFacebook.m_bEnable = true;
				GameUtil.UpdateBtnSelected(m_btFacebook, Color.white);

				TextMesh textMesh = m_btFacebook.GetComponentInChildren<TextMesh>();
                textMesh.text = GameUtil.TEXT("facebook_connect");

                m_btBrivania.m_bEnable = true;
				GameUtil.UpdateBtnSelected(m_btBrivania, Color.white);

                textMesh = m_btBrivania.GetComponentInChildren<TextMesh>();
                textMesh.text = GameUtil.TEXT("fun_connect");
            }

            m_btLogOut.SetMouseUpCallback(OnLogOut);
            m_btBrivania.SetMouseUpCallback(OnBtConnectBelvoRio);
            m_btFacebook.SetMouseUpCallback(OnBtConnectFacebook);
        }

        public void UpdateFlagText()
        {
            m_textNationality.text = GamePlay.data.Player.NationalityText.ToUpper();
            if (m_textNationality.text.Length > 19)
            {
                m_textNationality.fontSize = 12;
                m_textNationality.text = m_textNationality.text.Substring(0, 20).Trim() + "...";
            }
            else if (m_textNationality.text.Length > 14)
                m_textNationality.fontSize = 16;
            else if (m_textNationality.text.Length > 9)
                m_textNationality.fontSize = 20;
            else
                m_textNationality.fontSize = 24;
        }

        void OnLogOut(GameObject go)
        {
			GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("setting_logout_header"), GameUtil.TEXT("setting_logout_desc"), m_acOnLogOut, null, "UI_12");
        }

        private void OnBtConnectBelvoRio(GameObject go)
        {
            string title = GameUtil.TEXT("fun_sync_header");
            string detail = GameUtil.TEXT("fun_sync_ask");
            string confirmText1 = GameUtil.TEXT("fun_existing").ToUpper();
            string confirmText2 = GameUtil.TEXT("fun_new_account").ToUpper();

            GameUtil.ShowMessageBoxFreeBTName(title, detail, confirmText1, confirmText2, ShowFunSyncExisting, ShowFunSyncNew, "UI_12");
        }
        
        void ShowFunSyncExisting()
        {
            GameObject objDialog = Instantiate<GameObject>(Resources.Load<GameObject>("UI/dialog/CanvasDlgNativeLogin"));
            NativeLogIn login = objDialog.GetComponent<NativeLogIn>();
            login.m_bSyncMode = true;
            login.m_acClose = () => { };
            login.m_acSubmitDone = () =>
            {
                SendAnalytic.SendEvent("Sync With Exiting BrivaNia");
                GameUtil.ShowMessageBox(GameUtil.TEXT("sync_success_header"), GameUtil.TEXT("sync_success_detail"), () =>
                {
                    CallService.Use(null).ForceLogOut();
                }, "UI_12");
            };
        }

        void ShowFunSyncNew()
        {
            GameObject objDialog = Instantiate<GameObject>(Resources.Load<GameObject>("UI/dialog/CanvasDlgNativeRegisSync"));
            NativeRegis login = objDialog.GetComponent<NativeRegis>();
            login.m_bSyncMode = true;
            login.m_acClose = () => { };
            login.m_acSubmitDone = () =>
            {
                SendAnalytic.SendEvent("Sync With New BrivaNia");
                GameUtil.ShowMessageBox(GameUtil.TEXT("sync_success_header"), GameUtil.TEXT("sync_success_detail"), () =>
                {
                    CallService.Use(null).ForceLogOut();
                }, "UI_12");
            };
        }

        void ShowFunSyncExistingWeb()
        {
            m_WebView = GameObject.FindGameObjectWithTag("web_view").AddComponent<UniWebView>();
            m_WebView.SetSpinnerLabelText("Please Wait");
            m_WebView.url = s_strFunSyncExisting + UserDetails.get().user_id;
#if UNITY_ANDROID
            m_WebView.url += "&timestame=" + System.DateTime.Now.Ticks;
#endif
            m_WebView.insets = new UniWebViewEdgeInsets(10, 10, 10, 10);
            m_WebView.Load();
            m_WebView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            m_WebView.OnWebViewShouldClose += OnWebViewShouldClose;
            m_WebView.OnReceivedMessage += OnWebViewReceivedMessage;
        }

        void ShowFunSyncNewWeb()
        {
            m_WebView = GameObject.FindGameObjectWithTag("web_view").AddComponent<UniWebView>();
            m_WebView.SetSpinnerLabelText("Please Wait");
            m_WebView.url = s_strFunSyncNew + UserDetails.get().user_id;
#if UNITY_ANDROID
            m_WebView.url += "&timestame=" + System.DateTime.Now.Ticks;
#endif
            m_WebView.insets = new UniWebViewEdgeInsets(10, 10, 10, 10);
            m_WebView.Load();
            m_WebView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            m_WebView.OnWebViewShouldClose += OnWebViewShouldClose;
            m_WebView.OnReceivedMessage += OnWebViewReceivedMessage;
        }

        bool OnWebViewShouldClose(UniWebView webView)
        {
            if (webView == m_WebView)
            {
                return true;
            }
            return false;
        }

        void OnWebViewReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
            if (string.Equals(message.path, "move"))
            {
            }
            else if (string.Equals(message.path, "add"))
            {
            }
            else if (message.path.Contains("init_id"))
            {
                webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
                Destroy(webView);

                webView.OnReceivedMessage -= OnWebViewReceivedMessage;
                webView.OnWebViewShouldClose -= OnWebViewShouldClose;
                m_WebView = null;

                GameUtil.ShowMessageBox(GameUtil.TEXT("sync_success_header"), GameUtil.TEXT("sync_success_detail"), () =>
                {
                    CallService.Use(null).ForceLogOut();
                }, "UI_12");
            }
            else if (string.Equals(message.path, "close"))
			{
                webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
                Destroy(webView);

                webView.OnReceivedMessage -= OnWebViewReceivedMessage;
                webView.OnWebViewShouldClose -= OnWebViewShouldClose;
                m_WebView = null;
            }
        }

        private void OnBtConnectFacebook(GameObject go)
        {
            string title = GameUtil.TEXT("facebook_connect_header");
            string detail = GameUtil.TEXT("facebook_connect_confirm");

            GameUtil.ShowMessageBoxCANCEL(title, detail, OnConfirmConnectFacebook, null, "UI_12");
        }

        private void OnConfirmConnectFacebook()
        {
            CallService.Use(null).FacebookLogIn(OnFacebookLogIn);
        }

        private void OnFacebookLogIn(LitJson.JsonData jsDat)
        {
            if (jsDat != null)
            {
                strFBID = jsDat["id"].ToString();
                strFirstname = jsDat["first_name"].ToString();
                strLastname = jsDat["last_name"].ToString();

                strEmail = string.Empty;
                if (GameUtil.JsonDataContainsKey(jsDat, "email"))
                    strEmail = jsDat["email"].ToString();

                CallService.Use(null).UserConnectFacebook(CBConnectFacebook, GamePlay.data.Player.StrToken, strFBID, strEmail, strFirstname, strLastname, strGender, "0");
            }
        }

        private void CBConnectFacebook(bool access, string result)
        {
            print("Callback Connect facebook");
            if (access)
            {
                print("access to serv. ok");
                LitJson.JsonReader jsonReader = new LitJson.JsonReader(result);
                LitJson.JsonData mainGameDataSet = LitJson.JsonMapper.ToObject(jsonReader);
                string status = mainGameDataSet["status"].ToString();

                if (status.Equals("1"))
                {
                    LitJson.JsonData data = mainGameDataSet["data"];

                    string game_error = data["game_error"].ToString();
                    string friendlyMsg = mainGameDataSet["friendly_msg_en"].ToString();

                    if (game_error.Equals("facebook_account_already_exist"))
                    {
                        GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("WARNING"), friendlyMsg, () =>
                        {
                            OnConfirmDupplicateFB();
                        }, null, "UI_12");
                    }
                    else
                    {
                        GamePlay.data.UpdateGameSave(data, true);
                        GameUtil.ShowMessageBox(GameUtil.TEXT("sync_success_header"), GameUtil.TEXT("sync_success_detail"), () =>
                        {
                            CallService.Use(null).ForceLogOut();
                        }, "UI_12");
                    }

                }
            }
            else
            {
                GameUtil.ShowMessageBox("Error", "Access server failed", null, "UI_12");
            }
        }

        private void OnConfirmDupplicateFB()
        {
            CallService.Use(null).UserConnectFacebook(CBConnectFacebook, GamePlay.data.Player.StrToken, strFBID, strEmail, strFirstname, strLastname, strGender, "1");
        }

        internal void Hide()
        {
            m_tf.gameObject.SetActive(false);
        }

        internal void Show()
        {
            m_tf.gameObject.SetActive(true);
        }
    }


	private partial class TabMisc
	{


		public TabMisc(Transform tf, OptionSetting rootClass)
		{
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

		internal void Hide()
		{
			m_tf.gameObject.SetActive(false);
		}


		internal void Show()
		{
			m_tf.gameObject.SetActive(true);
		}


		void OnButton(GameObject go)
		{
			if (go == m_btCredit.gameObject)
			{
				if (m_rootClass.m_acCredit != null)
				{
					m_rootClass.m_acCredit();
				}
			}
			if (go == m_btLang.gameObject)
			{
				m_rootClass.ShowLangSelector();
			}
			if (go == m_btWebsite.gameObject)
			{
				Application.OpenURL(s_strWebsite);
			}
			
			if (go == m_btCustomer.gameObject)
			{
				Application.OpenURL(s_strCustomer);
			}
			
			if (go == m_btTerms.gameObject)
			{
				Application.OpenURL(s_strTerm);
			}
			
			if (go == m_btPrivacy.gameObject)
			{
				Application.OpenURL(s_strPolicy);
			}
		}
	}





	void Start () 
	{
		m_btAccount = transform.Find("DLG/button_header/bt_account").GetComponent<HudInput>();
		m_btOption = transform.Find("DLG/button_header/bt_option").GetComponent<HudInput>();
		m_btMisc = transform.Find("DLG/button_header/bt_misc").GetComponent<HudInput>();
		m_btClose = transform.Find("DLG/button_header/bt_option_close").GetComponent<HudInput>();

		m_textGameVersion = transform.Find("DLG/text_game_version").GetComponent<TypogenicText>();

		m_TabAccount = new TabAccount(transform.Find("DLG/tab_account"), m_acLogOut);
		m_TabOption = new TabOption(transform.Find("DLG/tab_option"));
		m_TabMisc = new TabMisc(transform.Find("DLG/tab_misc"), this);

		m_btVipBonus = transform.Find ("DLG/tab_account/bt_vip").GetComponent<HudInput> ();
		m_btCopy = transform.Find ("DLG/tab_account/bt_copy").GetComponent<HudInput> ();
		m_btChange = transform.Find ("DLG/tab_account/bt_profile_change").GetComponent<HudInput> ();
        m_btChangeNationality = transform.Find("DLG/tab_account/bt_change_nationality").GetComponent<HudInput>();
				
		m_btClose.SetMouseUpCallback(OnButtonClick);
		m_btChange.SetMouseUpCallback(OnButtonClick);
        m_btChangeNationality.SetMouseUpCallback(OnButtonClick);

		SetTab(0);

		m_term = transform.Find("DLG/tab_account/term").gameObject;
        
        HudInput m_btTerm = transform.Find("DLG/tab_account/bt_term").GetComponent<HudInput>();

		m_btAccount.SetMouseUpCallback(OnButtonClick);
		m_btOption.SetMouseUpCallback(OnButtonClick);
		m_btMisc.SetMouseUpCallback(OnButtonClick);

		m_textGameVersion.Text = GameUtil.TEXT("game_version") + " " + SceneManage.strVersionNumOnly + " " +
			GameUtil.TEXT("contact") + " : info@studio.example";

		bNotiUpdate = GameOption.NOTI;


		m_btVipBonus.SetMouseUpCallback(OnButtonClick);
		m_btCopy.SetMouseUpCallback(OnButtonClick);

		m_avDialogList = transform.Find("avatar_dialog_list").GetComponent<AvatarDialogList>();
		m_lang_selector = transform.Find("lang_selector").GetComponent<LanguageSelector>();
	}

	void SetTab(int nTabId)
	{
		m_nTabId = nTabId;

		if (m_nTabId == 0)
		{
			GameUtil.UpdateBtnSelected(m_btAccount, Color.white);
			GameUtil.UpdateBtnSelected(m_btOption, Color.gray);
			GameUtil.UpdateBtnSelected(m_btMisc, Color.gray);

			m_TabAccount.Show();
			m_TabOption.Hide();
			m_TabMisc.Hide();
		}
		else if (m_nTabId == 1)
		{
			GameUtil.UpdateBtnSelected(m_btAccount, Color.gray);
			GameUtil.UpdateBtnSelected(m_btOption, Color.white);
			GameUtil.UpdateBtnSelected(m_btMisc, Color.gray);

			m_TabMisc.Hide();
			m_TabAccount.Hide();
			m_TabOption.Show();
		}
		else if (m_nTabId == 2)
		{
			GameUtil.UpdateBtnSelected(m_btAccount, Color.gray);
			GameUtil.UpdateBtnSelected(m_btOption, Color.gray);
			GameUtil.UpdateBtnSelected(m_btMisc, Color.white);

			m_TabAccount.Hide();
			m_TabOption.Hide();
			m_TabMisc.Show();
		}
	}

	void OnButtonClick(GameObject go)
	{
		if (go.name.Equals("bt_account"))
		{
			SetTab(0);
		}

		if (go.name.Equals("bt_option"))
		{
			SetTab(1);
		}

		if (go.name.Equals("bt_misc"))
		{
			SetTab(2);
		}
			
		if(go.name.Equals("bt_option_close"))
		{
			GameOption.SaveOption();

			if (bNotiUpdate != GameOption.NOTI && !GameOption.STRNOTI_ID.Equals(string.Empty))
			{
				CallService.Use(this).RegisNoti(CBRegisNoti, UserDetails.get().init_id);
			}
			else
			{
				Destroy(gameObject);
			}
		}
		
		if (go.name.Equals("bt_vip"))
		{
			Instantiate( Resources.Load("UI/optionSetting/vip_dialog_list") );
		}
		
		if (go.name.Equals("bt_copy"))
		{
			UniPasteBoard.SetClipBoardString(string.Empty + GamePlay.data.Player.MYID);
		}
		
		if (go.name.Equals("bt_profile_change"))
		{
			m_avDialogList.gameObject.SetActive(true);
		}

        if (go.name.Equals("bt_change_nationality"))
        {
            if (m_nationality_SelectorBox == null)
            {
                GameObject gObj = (GameObject)Instantiate(Resources.Load("UI/optionSetting/NationalitySelectorBox"));
                m_nationality_SelectorBox = gObj.GetComponent<NationalitySelectorBox>();
                m_nationality_SelectorBox.SetCloseCB(m_TabAccount.UpdateFlagText);
            }

            m_nationality_SelectorBox.gameObject.SetActive(true);
        }
	}
	
	void CBRegisNoti(bool bAccess, string strResult)
	{
		Destroy(gameObject);
	}

	void Update () 
	{
	
	}

	public static int numLang()
	{
		return 2;
	}

	public static void SetLanguage(int nType = 0)
	{
		string lang = "English";
		
		if (nType == 0)
			lang = "English";
		
		if (nType == 1)
			lang = "Thai";
		
		string currentLang_ = LocalizationManager.CurrentLanguage;
		LocalizationManager.CurrentLanguage = lang;
	}

	public static int GetCurLanguage()
	{
		if (LocalizationManager.CurrentLanguage.Equals("English"))
		{
			return 0;
		}
		else if (LocalizationManager.CurrentLanguage.Equals("Thai"))
		{
			return 1;
		}

		return 0;
	}

	public static string GetCurLanguageCodeName()
	{
		if (LocalizationManager.CurrentLanguage.Equals("English"))
		{
			return "en";
		}
		else if (LocalizationManager.CurrentLanguage.Equals("Thai"))
		{
			return "th";
		}
		
		return "en";
	}

	internal void ShowLangSelector()
	{
		m_lang_selector.Show();
	}
}
