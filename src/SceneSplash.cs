/*
 * Runs the splash screen: Start resets language, resolution, service and game data and clears the
 * cached avatar folder, then Update waits for a click or the end of the splash animation. On a
 * first run, detected by the missing NOT_FIRST preference, the language panel opens and OnGo
 * stores the choice before moving on; otherwise ToNextScene applies the stored language and fades
 * to SceneTitle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneSplash : MonoBehaviour
{	
	/// <summary>
	/// Preference key that marks a finished first run and also holds the chosen language index.
	/// </summary>
	private const string NOT_FIRST = "notfirst";

	/// <summary>
	/// 0 while waiting for input; any transition or the language panel sets it to 1, so Update acts
	/// only once.
	/// </summary>
	int m_nState = 0;
	float m_fTime = 0.0f;
	float m_TimeShowLogo = 1.0f;
	float m_SpeedFade = 1.8f;
	
	/// <summary>
	/// Enables the shortcuts to SceneAccount in Update; Start clears it.
	/// </summary>
	internal static bool s_bTest = false;

    private Animator m_anim;

    private GameObject m_SelectLang;

    private Toggle m_tgThai;

    private Toggle m_tgEnglish;

	Vector3 vPosTarget = Vector3.zero;

	// Use this for initialization
	void Start ()
	{
        GameUtil.SetDefaultLang();
		
		GameOption.ResetResolution();
		
		CallService.Use(null);
		m_nState = 0;
		
		Application.targetFrameRate = 60;

        m_anim = GameObject.Find("splash").GetComponent<Animator>();
        m_SelectLang = GameObject.Find("selectLang").gameObject;
        m_tgThai = GameObject.Find("selectLang/toggle_thai").GetComponent<Toggle>();
        m_tgEnglish = GameObject.Find("selectLang/toggle_english").GetComponent<Toggle>();

		s_bTest = false;

        m_SelectLang.SetActive(false);
        GameUtil.DeleteFolder("avatar_cached", true);

        GamePlay.ResetData();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Four touches or the K key forget the stored language, so the next run shows the language
		// panel again.
		if( Input.touchCount == 4 || Input.GetKeyUp(KeyCode.K) )
		{
			PlayerPrefs.DeleteKey("publisher_ref");
			PlayerPrefs.DeleteKey("notfirst");
		}

		if( m_nState == 0 )
		{
			if( Input.GetKeyUp(KeyCode.F) && s_bTest)
			{
				m_nState = 1;
				SceneManage.SetNextSceneNameFade("SceneAccount", false, false);
			}
			else if( Input.touchCount > 1 && s_bTest )
			{
				m_nState = 1;
				SceneManage.SetNextSceneNameFade("SceneAccount", false, false);
			}
			else if( Input.GetMouseButtonUp(0) )
			{
				m_nState = 1;
                if (!PlayerPrefs.HasKey("notfirst"))
                {
                    m_SelectLang.SetActive(true);
                }
                else
                {
                    ToNextScene();
                }
			}
			else if (m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98f)
            {
               m_nState = 1;
               
               if (!PlayerPrefs.HasKey(NOT_FIRST))
               {
                    m_SelectLang.SetActive(true);
               }
               else
               {
                    ToNextScene();
               }
			}
		}
	}

    private void ToNextScene()
    {
        // Reached only once the key exists, either from an earlier run or just written by OnGo.
        int iLang = PlayerPrefs.GetInt(NOT_FIRST);
        OptionSetting.SetLanguage(iLang);
        SceneManage.SetNextSceneNameFade("SceneTitle", false, false);
        m_nState = 1;
    }

    /// <summary>
    /// If both toggles are on, English wins because it is checked last; if neither is, the current
    /// language is stored unchanged.
    /// </summary>
    public void OnGo()
    {
        if (m_tgThai.isOn)
        {
            OptionSetting.SetLanguage(1);
        }
        if (m_tgEnglish.isOn)
        {
            OptionSetting.SetLanguage(0);
        }

        PlayerPrefs.SetInt(NOT_FIRST, OptionSetting.GetCurLanguage());

        ToNextScene();
    }
}
