/*
 * Debug panel with a toggle for the global skill cooldown flag and buttons that close the panel,
 * end the battle or return to the title screen. Toggle changes are saved to PlayerPrefs under
 * "cooldown" as 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class DebugOption : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		m_toggle = transform.Find("Toggle").GetComponent<Toggle>();
		
		if(GamePlay.m_bUseCoolDown)
			m_toggle.isOn = true;
		else
			m_toggle.isOn = false;
		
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
		// The toggle's current state is copied into the global flag on every frame.
		GamePlay.m_bUseCoolDown = transform.Find("Toggle").GetComponent<Toggle>().isOn;
	}
	
	public void OnCLick(string str)
	{
		if(str.Equals("Close"))
		{
			Destroy(gameObject);
		}
		
		if(str.Equals("EndBattle"))
		{
			if(m_acCBEndBattle != null)
				m_acCBEndBattle();
		}
		
		if(str.Equals("MainMenu"))
		{
			if(m_acCBMainMenu != null)
				m_acCBMainMenu();
			
			SceneManage.SetNextSceneNameFade("SceneTitle",false,false);
		}
			
	}
}
