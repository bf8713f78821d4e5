/*
 * Runs the splash screen. Start resets the language, resolution, call service, cached avatars and
 * game data. Update then waits for a tap or for the splash animation to nearly finish. On first
 * launch, when no "notfirst" preference exists, it shows the language picker, and OnGo saves the
 * chosen language there. Later launches read that saved value and fade to the title scene.
 * m_nState 0 means waiting and 1 means a transition has started, so each trigger fires only once.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class SceneSplash : MonoBehaviour
{
	private void Start()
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

	private void Update()
	{
		// Four simultaneous touches or the K key delete the stored preferences, so the next check
		// treats the run as a first launch again.
		if (Input.touchCount == 4 || Input.GetKeyUp(KeyCode.K))
		{
			PlayerPrefs.DeleteKey("publisher_ref");
			PlayerPrefs.DeleteKey("notfirst");
		}
		if (m_nState == 0)
		{
			// These shortcuts to the account scene run only if s_bTest is changed after Start sets
			// it to false.
			if (Input.GetKeyUp(KeyCode.F) && s_bTest)
			{
				m_nState = 1;
				SceneManage.SetNextSceneNameFade("SceneAccount", false, false);
			}
			else if (Input.touchCount > 1 && s_bTest)
			{
				m_nState = 1;
				SceneManage.SetNextSceneNameFade("SceneAccount", false, false);
			}
			else if (Input.GetMouseButtonUp(0))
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
				if (!PlayerPrefs.HasKey("notfirst"))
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
		// The "notfirst" value is also the saved language index, since OnGo writes the current
		// language into it.
		int @int = PlayerPrefs.GetInt("notfirst");
		OptionSetting.SetLanguage(@int);
		SceneManage.SetNextSceneNameFade("SceneTitle", false, false);
		m_nState = 1;
	}

	public void OnGo()
	{
		// If neither toggle is on, the language already set is kept. If both are on, English wins
		// because it is applied last.
		if (m_tgThai.isOn)
		{
			OptionSetting.SetLanguage(1);
		}
		if (m_tgEnglish.isOn)
		{
			OptionSetting.SetLanguage(0);
		}
		PlayerPrefs.SetInt("notfirst", OptionSetting.GetCurLanguage());
		ToNextScene();
	}

	static SceneSplash()
	{
	}
}
