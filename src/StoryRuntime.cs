/*
 * Drives the active story one step at a time from a per-frame Update, through a singleton reached
 * with Get. m_nProcessState holds the phase: 0 picks the next step in CheckNextStory, 1 runs or
 * waits on the current step, and 2 waits for the talk screen. Steps that finish at once set the
 * phase back to 0, while talk, tutorial, wait and server-saved switch steps keep it at 1 until a
 * callback or poll releases it. Other game code asks IsLock, IsCanDoBattle and similar queries
 * what the current step allows.
 */
using LitJson;
using UnityEngine.UI;
using UnityEngine;
using System;

public class StoryRuntime
{
	
	private StoryManage m_Story = null;
	
	private LockScript m_currentLock = null;
	
	private TutorialArrow m_tutorialArrow = null;
	private TalkScreen m_talkScreen = null;
	private TutorialDialog m_tutorialDialog = null;
	
	private StorySystem m_GameCurrentStory = null;
	private BaseStory m_CurrentSubStory = null;
	
	/// <summary>
	/// Drops the singleton so the next Get builds a fresh runtime with no story loaded.
	/// </summary>
	public static void ClearStory(){
		s_Instance = null;
	}
	
	private bool bRunStory = false;
	
	private static StoryRuntime s_Instance = null;
	public static StoryRuntime Get()
	{
		if(s_Instance == null){
			s_Instance 	= new StoryRuntime();
		}
		return s_Instance;
	}
	
	public StoryRuntime()
	{
	}

	public static bool s_SkipStory = false;
	public static bool s_Pause = false;

	/// <summary>
	/// When Story.json is missing m_Story stays null, while ForceUpdateCurrentStory and
	/// CheckNextStory read it and expect it set.
	/// </summary>
	public void LoadStory(){
		m_Story = new StoryManage();
		if(m_Story.Load(null) == false){
			m_Story = null;
		}
	}

	public void SetCurrentLock(LockScript lockS){
		m_currentLock = lockS;
	}

	/// <summary>
	/// Returns true only while a lock step is installed and strCheck is not among its exceptions;
	/// with no lock everything is allowed.
	/// </summary>
	public bool IsLock(string strCheck){
		if(m_currentLock == null){
			return false;
		}
		if(m_currentLock.IsExcept(strCheck) == true){
			return false;
		}
		return true;
	}

	public bool IsLockMode(){
		if(m_currentLock == null){
			return false;
		}
		return true;
	}

	/// <summary>
	/// The story advances only while RunStory has been called, skipping is off, assets and the main
	/// scene are ready, and none of the other listed blockers is active.
	/// </summary>
	bool IsCanProcess()
	{
		if( 
			!ABLoader.IsReady()
			|| !bRunStory
			|| s_SkipStory
			|| GameUtil.gd != null
			|| Purchase.IsPurchaseWorking()
			|| CallService.Use(SceneManage.curScene).IsLoading()
			|| !SceneManage.m_bMainSceneInit
			|| SceneManage.m_bLoadResource
			|| SceneManage.m_OfferDlg != null
			|| SceneManage.m_QuestComplete != null
			|| SceneManage.m_DailyBonusDlg != null)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Update does nothing in phase 2; only EndPrepareTalkScreen moves it on.
	/// </summary>
	private int m_nProcessState = 0;
	public void Update()
	{
		// When processing is blocked this returns before ClearAllMessage, so game messages posted
		// meanwhile are kept until a frame is processed.
		if (IsCanProcess() == false) 
			return;

		//State Chages
		if (m_nProcessState == 0){
			// The phase is set to 1 first because CheckNextStory leaves it untouched for wait,
			// tutorial and server-saved switch steps, which then run in phase 1.
			m_nProcessState = 1;
			CheckNextStory();
		}
		else if(m_nProcessState == 1){
			if (m_CurrentSubStory == null)
				return;
			
			if(m_CurrentSubStory.GetStoryType().Equals("talk"))
			{
				ProcessTalkScript();
			}else if(m_CurrentSubStory.GetStoryType().Equals("wait"))
			{
				ProcessWaitScript();
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("battle char"))
			{
				// These step types are not handled when selected, so they run one frame later here
				// and set the phase back to 0 to select the step after them.
				m_nProcessState = 0;
				BattleCharScript charScript = (BattleCharScript)(m_CurrentSubStory);
				charScript.DoScript();
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("battle"))
			{
				m_nProcessState = 0;
				BattleScript battleScript = (BattleScript)(m_CurrentSubStory);
				battleScript.DoScript();
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("tutorial"))
			{
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("arrow"))
			{
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("lock"))
			{
				m_nProcessState = 0;
				LockScript lockScript = (LockScript)(m_CurrentSubStory);
				lockScript.DoScript();
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("set zone map"))
			{
				m_nProcessState = 0;
				SetZoneMap zoneScript = (SetZoneMap)(m_CurrentSubStory);
				zoneScript.DoScript();
			}
		}

		// Debug text is refreshed and all game messages are cleared every processed frame, so a
		// message can complete a wait only in the processed Update that follows its sending.
		Get ().DumbDebug ();

		StorySystem.ClearAllMessage();
	}

	/// <summary>
	/// Rewinds the cursor to the step recorded by the last substory step mark; phase 0 makes the
	/// next Update advance past it, so a mark of 3 resumes at step 4.
	/// </summary>
	public void SetSubStoryToMark()
	{
		if (m_GameCurrentStory != null) {
			bool bMarked = m_GameCurrentStory.SetSubStoryToMark();
			if(bMarked == true)
			{
				m_CurrentSubStory = m_GameCurrentStory.GetCurrentStory();
				m_nProcessState = 0;
			}
		}
	}

	public bool IsTalking()
	{
		if (m_talkScreen == null && m_tutorialDialog == null)
			return false;
		return true;
	}

	public bool IsWait()
	{
		if (m_CurrentSubStory == null)
			return false;
		
		if(m_CurrentSubStory.GetStoryType().Equals("wait"))
			return true;
		return false;
	}
	
	/// <summary>
	/// True only for a timed wait; a wait on game messages returns false.
	/// </summary>
	public bool IsWaitTime()
	{
		if (m_CurrentSubStory == null)
			return false;
		
		if(m_CurrentSubStory.GetStoryType().Equals("wait")){
			WaitScript waitS = (WaitScript)(m_CurrentSubStory);
			if( waitS.IsMessage() == false ){
				return true;
			}
		}
		return false;
	}
	
	public bool IsBattleChar()
	{
		if (m_CurrentSubStory == null)
			return false;
		
		if(m_CurrentSubStory.GetStoryType().Equals("battle char"))
			return true;
		return false;
	}

	public bool IsLock()
	{
		if (m_CurrentSubStory == null)
			return false;
		
		if(m_CurrentSubStory.GetStoryType().Equals("lock"))
			return true;
		return false;
	}

	/// <summary>
	/// With no current step battles are allowed; they are refused during a lock, a battle char
	/// step, a timed wait, or while a talk screen or tutorial dialog is open.
	/// </summary>
	public bool IsCanDoBattle()
	{
		if (m_CurrentSubStory == null)
			return true;
		
		string story = m_CurrentSubStory.GetStoryType();
		if(
		    story.Equals("lock") || 
		    story.Equals("battle char") || 
		    IsWaitTime() || 
		    IsTalking()
		    )
			return false;
		return true;
	}
	
	/// <summary>
	/// The end of a talk is signalled by CBTalkEnd from the talk screen, which resets the phase.
	/// </summary>
	private void ProcessTalkScript()
	{
		if(m_talkScreen == null)
		{
			return;
		}
		
		if(m_talkScreen.IsTalkEnd())
		{
		}
	}
	
	/// <summary>
	/// IsWaitDone advances the timer itself, so a timed wait only counts frames where processing is
	/// allowed.
	/// </summary>
	private void ProcessWaitScript()
	{
		WaitScript waitScript = (WaitScript)(m_CurrentSubStory);
		if( waitScript.IsWaitDone() )
		{
			m_nProcessState = 0;
			if( waitScript.IsMessage() == true )
			{
				if(m_tutorialArrow != null)
				{
					UnityEngine.Object.Destroy(m_tutorialArrow.gameObject);
				}
				// When a lock follows a message wait, Update runs again at once so the lock step
				// becomes current in the same frame and IsLock reports it; its DoScript still runs
				// on the next processed frame.
				if(m_GameCurrentStory.CheckNextStory("lock"))
				{
					Update();
				}
			}
		}
	}
	
	private void CBTalkEnd()
	{
		m_nProcessState = 0;
	}
	
	private void CBTutorialEnd()
	{
		m_nProcessState = 0;
	}

	/// <summary>
	/// Called by the talk screen once it is ready; it loads the talk text and moves from phase 2 to
	/// 1.
	/// </summary>
	private void EndPrepareTalkScreen()
	{
		m_talkScreen.SetTextToTalk((TalkScript)m_CurrentSubStory);
		m_nProcessState = 1;
	}

	/// <summary>
	/// When the enabled story has changed, the old story's cursor is stepped back one so that
	/// NextStory, which increments first, later resumes it on the same step: cursor 4 becomes 3 and
	/// the next advance returns step 4 again. Then the new story is selected and advanced.
	/// </summary>
	public void ForceUpdateCurrentStory()
	{
		StorySystem tryStory = m_Story.GetCurrentStory();
		if (tryStory != m_GameCurrentStory) {
			if (m_GameCurrentStory != null && m_GameCurrentStory.m_nCurrentStoryId > -1)
			{
				m_GameCurrentStory.m_nCurrentStoryId--;
			}
			m_GameCurrentStory = null;
			CheckNextStory ();
		}
	}

	/// <summary>
	/// Picks the enabled story if none is held, advances its cursor and starts the new step; the
	/// step's type decides the next phase.
	/// </summary>
	private void CheckNextStory()
	{
		if (m_GameCurrentStory == null)
		{
			m_GameCurrentStory = m_Story.GetCurrentStory();
		}
		
		// With no enabled story the phase is set to 1, where Update does nothing while no step is
		// current.
		if (m_GameCurrentStory == null)
		{
			// Story End
			m_nProcessState = 1;
			return;
		}
		
		// check if next story is available
		if(m_GameCurrentStory.NextStory())
		{			
			// set from current story (ID)
			m_CurrentSubStory = m_GameCurrentStory.GetCurrentStory();
			
			if(m_CurrentSubStory.GetStoryType().Equals("talk"))
			{
				if(m_tutorialDialog != null)
				{
					UnityEngine.Object.Destroy(m_tutorialDialog.gameObject);
				}
				if(m_tutorialArrow != null)
				{
					UnityEngine.Object.Destroy(m_tutorialArrow.gameObject);
				}

				// talk
				m_nProcessState = 2;
				// The talk screen is instantiated from Resources once and reused; each talk step
				// prepares it again and waits in phase 2.
				if(m_talkScreen == null)
				{
					GameObject obj = (GameObject)(GameObject.Instantiate(Resources.Load("UI/story/TalkScreen")));
					m_talkScreen = obj.GetComponent<TalkScreen>();
					m_talkScreen.PrepareTalkScreen(EndPrepareTalkScreen);
					m_talkScreen.cbTalkEndCallback = CBTalkEnd;
				}
				else
				{
					m_talkScreen.PrepareTalkScreen(EndPrepareTalkScreen);
					m_talkScreen.cbTalkEndCallback = CBTalkEnd;
				}
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("cinematic"))
			{
				// move camera
				Cinematic cinematicScript = (Cinematic) (m_CurrentSubStory);
				cinematicScript.DoScript();
				m_nProcessState = 0;
				
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("to battle"))
			{
				GotoBattleScript gotoBattleScript = (GotoBattleScript)(m_CurrentSubStory);
				gotoBattleScript.DoScript();
				m_nProcessState = 0;
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("change scene"))
			{
				ChangeSceneScript changeSceneScript = (ChangeSceneScript)(m_CurrentSubStory);
				changeSceneScript.DoScript();
				m_nProcessState = 0;
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("switch change"))
			{
				SwitchChangeScript switchScript = (SwitchChangeScript)(m_CurrentSubStory);

				// A switch step either applies and saves now, keeping phase 1 until
				// CBSaveGameSwitch succeeds, or is stored in SceneBattle.s_saveStoryWhenPassmap
				// while the story moves on.
				if (switchScript.bUpdateWhilePassMap == false) {
						
						switchScript.DoScript ();
						CallService.Use(SceneManage.curScene).StorySave (GamePlay.data.Player.SaveGameSwitch (), CBSaveGameSwitch);

				} else {
						SceneBattle.s_saveStoryWhenPassmap = switchScript;
						m_nProcessState = 0; 
				}
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("substory step mark"))
			{
				SubstoryStepMark stepMark = (SubstoryStepMark)(m_CurrentSubStory);
				// Records the resume point that SetSubStoryToMark later jumps back to.
				m_GameCurrentStory.m_nMarkSubStoryId = stepMark.m_nMarkId;
				m_nProcessState = 0;
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("character"))
			{
				CharacterScript characterScript = (CharacterScript)(m_CurrentSubStory);
				characterScript.DoScript();
				m_nProcessState = 0;
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("team"))
			{
				TeamScript teamScript = (TeamScript)(m_CurrentSubStory);
				teamScript.DoScript();
				m_nProcessState = 0;
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("wait"))
			{
				// The phase stays 1, so ProcessWaitScript polls this step each processed frame.
				if(m_talkScreen != null)
				{
					UnityEngine.Object.Destroy(m_talkScreen.gameObject);
				}
				if(m_tutorialDialog != null)
				{
					UnityEngine.Object.Destroy(m_tutorialDialog.gameObject);
				}
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("tutorial"))
			{
				if(m_talkScreen != null)
				{
					UnityEngine.Object.Destroy(m_talkScreen.gameObject);
				}
				if(m_tutorialDialog != null)
				{
					UnityEngine.Object.Destroy(m_tutorialDialog.gameObject);
				}
				
				// The phase stays 1 until the tutorial dialog calls CBTutorialEnd.
				TutorialScript tutorialS = (TutorialScript)m_CurrentSubStory;
				GameObject obj = tutorialS.GetPrefabItem();
				
				m_tutorialDialog = obj.GetComponent<TutorialDialog>();
				
				m_tutorialDialog.cbEndCallback = CBTutorialEnd;
				m_tutorialDialog.SetTutorialScript(tutorialS);
			}
			else if(m_CurrentSubStory.GetStoryType().Equals("arrow"))
			{
				if(m_talkScreen != null)
				{
					UnityEngine.Object.Destroy(m_talkScreen.gameObject);
				}
				if(m_tutorialDialog != null)
				{
					UnityEngine.Object.Destroy(m_tutorialDialog.gameObject);
				}
				// The arrow is created once and kept across steps; it is destroyed when a talk
				// starts or a message wait completes.
				if(m_tutorialArrow == null)
				{
					GameObject obj = (GameObject)(GameObject.Instantiate(Resources.Load("UI/story/TutorialArrow")));
					m_tutorialArrow = obj.GetComponent<TutorialArrow>();
				}
				
				m_tutorialArrow.SetArrowScript((ArrowScript)m_CurrentSubStory);
				// Phase 0 lets later steps run while the arrow stays shown.
				m_nProcessState = 0;
				
			}
		}
		else 
		{
			// The story has no steps left. The next Update selects again, and a finished story
			// whose condition still holds is chosen each time and reports no next step, so the
			// runtime idles until switches change.
			m_GameCurrentStory = null;
			m_CurrentSubStory = null;
			m_nProcessState = 0;
		}
	}

	private void CBSaveGameSwitch( bool bAccess, string result )
	{
		if (bAccess) {
			JsonReader reader = new JsonReader (result);
			JsonData jd = JsonMapper.ToObject (reader);
			// Any status other than "1" leaves the phase at 1, so the story stays on this step.
			if (jd ["status"].ToString () == "1") {

				JsonData data = jd ["data"];
				GamePlay.data.UpdateGameSave (data, true);

				m_nProcessState = 0;
			}
		} else {
			// Closing the message sends the save again; the state stays 1 until a save succeeds.
			GameDialog dlg = GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), () => CallService.Use(SceneManage.curScene).StorySave (GamePlay.data.Player.SaveGameSwitch (), CBSaveGameSwitch), "UI_12");
		}
	}
	
	private void ProcessState()
	{
	}

	/// <summary>
	/// RunStory and StopStory gate IsCanProcess, which pauses Update without changing the current
	/// step.
	/// </summary>
	public void RunStory()
	{
		bRunStory = true;
	}
	
	public void StopStory()
	{
		bRunStory = false;
	}
	
	public bool IsStoryRunning()
	{
		return false;
	}

	/// <summary>
	/// Builds debug text from the current step and lock, plus the switch matched by the story's
	/// "==" test (0 with no story) and the cursor.
	/// </summary>
	public void DumbDebug()
	{
		string storyS = string.Empty;
		int switchId = 0;
		int curSub = 0;
		if (m_GameCurrentStory == null) {
			storyS = "Current Story = null";
		} else {
			switchId = m_GameCurrentStory.CurrentStorySwitchId ();
						
			curSub = m_GameCurrentStory.CURSUB;
			storyS = "Current Story  = " + m_CurrentSubStory.DumbDebug (); 
		}

		if (m_currentLock != null)
			storyS += "\n" + m_currentLock.DumbDebug (); 

		SceneManage.SetDebug (storyS);
		SceneManage.SetDebug ("\nswitch["+switchId+"] : "+GamePlay.data.Player.GAMESWITCH[switchId]+" SubState : "+curSub);
	}
}
