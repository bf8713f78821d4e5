/*
 * A debug panel that turns skill cooldowns on and off and runs end-battle and main-menu commands.
 * The toggle writes GamePlay.m_bUseCoolDown and stores it in PlayerPrefs "cooldown" as 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugOption : MonoBehaviour {
    internal System.Action m_acCBEndBattle;
    internal System.Action m_acCBMainMenu;
    // Use this for initialization
    private Toggle  m_toggle;
	void Start () {
	    m_toggle = transform.Find("Toggle").GetComponent<Toggle>();
        m_toggle.isOn = GamePlay.m_bUseCoolDown;
	    m_toggle.onValueChanged.AddListener(OnToggle);
	}
    void OnToggle(bool bVal)
    {
        GamePlay.m_bUseCoolDown = bVal;

        if(GamePlay.m_bUseCoolDown)
            PlayerPrefs.SetInt("cooldown",1);
        else
            PlayerPrefs.SetInt("cooldown",0);
    }
	// Update is called once per frame
	void Update () {
        // The flag is copied from the toggle every frame, but it is saved to PlayerPrefs only in
        // OnToggle.
        GamePlay.m_bUseCoolDown = transform.Find("Toggle").GetComponent<Toggle>().isOn;
	}
    /// <summary>
    /// Commands are matched case-sensitively, and unknown ones are ignored. MainMenu runs its
    /// callback before the scene fade starts.
    /// </summary>
    public void OnCLick(string strCommand)
    {
        if(strCommand.Equals("Close"))
        {
            Destroy(gameObject);
        }
        if (strCommand.Equals("EndBattle"))
        {
            if (m_acCBEndBattle != null)
                m_acCBEndBattle();            
        }
        if (strCommand.Equals("MainMenu"))
        {
            if (m_acCBMainMenu != null)
                m_acCBMainMenu();
            SceneManage.SetNextSceneNameFade("SceneTitle");
        }
    }
}
