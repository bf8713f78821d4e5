/*
 * Holds one story: an enable condition on game switches and an ordered list of steps built from
 * its JSON "script". A cursor starting at -1 is moved by NextStory and read by GetCurrentStory,
 * and a substory step mark can record an id to rewind to. A static message set lets game code post
 * named events that wait steps poll; StoryRuntime clears it after each processed frame. Also
 * defines the condition checker and the lock, wait and step mark step types.
 */
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class StorySystem
{
	
	static Dictionary<string, int> s_strGameMessage = null;
	/// <summary>
	/// Adds the message once; duplicates are ignored and only the key is checked.
	/// </summary>
	static public void SendGameMessage(string strGameMessage)
	{
		if(s_strGameMessage == null){
			s_strGameMessage = new Dictionary<string, int>();
		}
		if(s_strGameMessage.ContainsKey(strGameMessage) == false){
			s_strGameMessage.Add(strGameMessage, 0);
		}
	}
	
	static public bool CheckMessage(string strChk)
	{
		if(s_strGameMessage == null){
			return false;
		}
		return s_strGameMessage.ContainsKey(strChk);
	}
	
	static public void ClearAllMessage()
	{
		
		if(s_strGameMessage == null){
			return;
		}
		s_strGameMessage.Clear();
	}
	
	static public void RemoveMessage(string strMsg)
	{
		if(s_strGameMessage == null){
			return;
		}
		s_strGameMessage.Remove(strMsg);
	}
	
	
	
	ArrayList m_arrStory;
	private StoryEnableCondition m_Condition;
	
	public StorySystem()
	{
		m_arrStory 			= new ArrayList();
	}
	internal int m_nCurrentStoryId = -1;
	internal int m_nMarkSubStoryId = -1;

	public int CURSUB{
		get{

			return m_nCurrentStoryId;
		}
	}
	
	/// <summary>
	/// Each entry's "command" picks the step class; the list keeps the JSON order, so step ids
	/// equal array positions.
	/// </summary>
	public void Load(JsonData js)
	{
		m_arrStory 	= new ArrayList();
		JsonData jsScript = js["script"];
		
		m_Condition = new StoryEnableCondition(js["condition"]);
		for(int i = 0;i < jsScript.Count;i++)
		{
			JsonData jds = jsScript[i];
			BaseStory newScript = null;
			string strST = jds["command"].ToString();
			//Original Commands
			if(strST.Equals("to battle"))
			{
				newScript = new GotoBattleScript(jsScript[i]);
			}else if(strST.Equals("battle script")){
				newScript = new BattleScript(jsScript[i]);
			}else if(strST.Equals("talk")){
				newScript = new TalkScript(jsScript[i]);
			}else if(strST.Equals("wait")){
				newScript = new WaitScript(jsScript[i]);
			}else if(strST.Equals("tutorial")){
				newScript = new TutorialScript(jsScript[i]);
			}else if(strST.Equals("lock")){
				newScript = new LockScript(jsScript[i]);
			}else if(strST.Equals("change scene")){
				newScript = new ChangeSceneScript(jsScript[i]);
			}else if(strST.Equals("switch change")){
				newScript = new SwitchChangeScript(jsScript[i]);
			}else if(strST.Equals("arrow")){
				newScript = new ArrowScript(jsScript[i]);
			}else if(strST.Equals("character")){
				newScript = new CharacterScript(jsScript[i]);
			}else if(strST.Equals("battle char")){
				newScript = new BattleCharScript(jsScript[i]);
			}else if(strST.Equals("team")){
				newScript = new TeamScript(jsScript[i]);
			}else if(strST.Equals("cinematic")){
				newScript = new Cinematic(jsScript[i]);
			}else if(strST.Equals("set zone map")){
				newScript = new SetZoneMap(jsScript[i]);
			}else if(strST.Equals("substory step mark")){
				newScript = new SubstoryStepMark(jsScript[i]);
			}
			
			//setting script
			m_arrStory.Add(newScript);
		}
	}
	
	
	public bool NextStory()
	{
		if(m_arrStory == null)
			return false;
		
		// The cursor is increased even when it passes the end, so after the last step it stays at
		// Count and later calls keep returning false. A step of an unknown command is stored as
		// null, so that step ids keep their place, and is passed over.
		do
			m_nCurrentStoryId ++;
		while(m_nCurrentStoryId < m_arrStory.Count && m_arrStory[m_nCurrentStoryId] == null);
		
		if(m_nCurrentStoryId >= m_arrStory.Count)
			return false;
		
		return true;
	}

	/// <summary>
	/// Peeks at the step after the cursor without moving it; false past the end or on a null step.
	/// </summary>
	public bool CheckNextStory(string strStory)
	{
		if(m_arrStory == null)
			return false;

		int nextStoryId = m_nCurrentStoryId + 1;

		if(nextStoryId >= m_arrStory.Count)
			return false;
		
		BaseStory storyArr = (BaseStory)(m_arrStory[nextStoryId]);
		return storyArr != null && storyArr.GetStoryType().Equals(strStory);
	}

	public bool SetSubStoryToMark()
	{
		// The mark is reset to -1, so each recorded mark rewinds only once.
		if (m_nMarkSubStoryId > -1) {
			m_nCurrentStoryId = m_nMarkSubStoryId;
			m_nMarkSubStoryId = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Valid only after NextStory returned true; at -1 or past the end the ArrayList indexer
	/// throws.
	/// </summary>
	public BaseStory GetCurrentStory()
	{
		return (BaseStory)(m_arrStory[m_nCurrentStoryId]);
	}

	public BaseStory GetStory(int nStory)
	{
		return (BaseStory)(m_arrStory[nStory]);
	}
	
	public bool IsEnable()
	{
		return m_Condition.IsConditionOK();
	}
	
	public int CurrentStorySwitchId()
	{
		return m_Condition.GetStorySwitchId();
	}
}

/// <summary>
/// Evaluates a list of switch tests that must all pass, read from the "switch" array, each with an
/// id, a value and an operator.
/// </summary>
public class StoryEnableCondition
{
	
	private int[] gameSwitchId;
	private string[] gameOperator;
	private int[] gameSwitchVal;
	
	public StoryEnableCondition(JsonData jDat)
	{
		JsonData jds = jDat["switch"];
		
		gameSwitchId 	= new int[jds.Count];
		gameOperator 	= new string[jds.Count];
		gameSwitchVal 	= new int[jds.Count];
		
		for(int i = 0;i < jds.Count;i++)
		{
			JsonData jsScript = jds[i];
			// int.Parse throws if id or value is not an integer.
			gameSwitchId[i] = int.Parse(jsScript["id"].ToString());
			gameSwitchVal[i] = int.Parse(jsScript["value"].ToString());
			gameOperator[i] = jsScript["operator"].ToString();
		}
	}
	
	/// <summary>
	/// Returns the id of the last "==" test that currently holds, or 0 when none does.
	/// </summary>
	public int GetStorySwitchId()
	{
		int nReturnId = 0;
		for(int i = 0;i < gameSwitchId.Length;i++)
		{
			int nSwitchId = gameSwitchId[i];
			if(gameOperator[i] == "==" && gameSwitchVal[i] == GamePlay.data.Player.GAMESWITCH[nSwitchId])
			{
				nReturnId = nSwitchId;
			}
		}
		return nReturnId;
	}
	
	/// <summary>
	/// The stored value is the left operand: "&lt;" passes when value &lt; switch, so {id 5, value
	/// 3, "&lt;"} needs switch 5 to be 4 or more. An empty list passes and an unknown operator is
	/// ignored.
	/// </summary>
	public bool IsConditionOK()
	{
		bool bIsPass = true;
		for(int i = 0;i < gameSwitchId.Length;i++)
		{
			int nSwitchId = gameSwitchId[i];
			if(gameOperator[i] == "==" )
			{
				if(gameSwitchVal[i] != GamePlay.data.Player.GAMESWITCH[nSwitchId])
				{
					bIsPass = false;
					break;
				}
			}else if(gameOperator[i] == "<" )
			{
				if(gameSwitchVal[i] >= GamePlay.data.Player.GAMESWITCH[nSwitchId])
				{
					bIsPass = false;
					break;
				}
			}else if(gameOperator[i] == "<=" )
			{
				if(gameSwitchVal[i] > GamePlay.data.Player.GAMESWITCH[nSwitchId])
				{
					bIsPass = false;
					break;
				}
			}
			if(gameOperator[i] == ">" )
			{
				if(gameSwitchVal[i] <= GamePlay.data.Player.GAMESWITCH[nSwitchId])
				{
					bIsPass = false;
					break;
				}
			}
			if(gameOperator[i] == ">=" )
			{
				if(gameSwitchVal[i] < GamePlay.data.Player.GAMESWITCH[nSwitchId])
				{
					bIsPass = false;
					break;
				}
			}
		}
		return bIsPass;
	}
	
	
}

/// <summary>
/// Step that restricts the game: type "lock none" clears the current lock, any other type installs
/// this step, and the "except" list names the checks it still allows.
/// </summary>
public class LockScript : BaseStory
{
	private Dictionary<string, int> m_arrExcept;
	private string m_strLockType;
	
	public LockScript(JsonData js)
	{
		m_arrExcept = new Dictionary<string, int>();
		
		m_strLockType = js["type"].ToString();
		
		JsonData jsScript = null;
		// A missing or unreadable "except" entry leaves the exception list empty; duplicate names
		// are kept once.
		try{
			jsScript = js["except"];
		}catch(System.Exception e){
			int k = 0;
			k++;
		}
		if(jsScript != null)
		{
			for(int i = 0;i < jsScript.Count;i++)
			{
				string strExcept = jsScript[i].ToString();
				if(m_arrExcept.ContainsKey(strExcept) == false){
					m_arrExcept.Add(strExcept, i);
				}
			}
		}
	}
	
	
	public override string GetStoryType()
	{
		return "lock";
	}
	
	public bool IsExcept(string strChk)
	{
		if(m_arrExcept.ContainsKey(strChk)){
			return true;
		}
		return false;
	}
	
	public void DoScript()
	{
		if(m_strLockType.Equals("lock none")){
			StoryRuntime.Get().SetCurrentLock(null);
		}else{
			StoryRuntime.Get().SetCurrentLock(this);
		}
	}

	public override string DumbDebug()
	{
		string strdebug = string.Empty;
		foreach(string key in m_arrExcept.Keys){
			strdebug += "     " +key;
		}
		return strdebug;
	}
	
}

/// <summary>
/// Step that holds the story until a time passes or one of several game messages is posted.
/// </summary>
public class WaitScript : BaseStory
{
	public enum WAIT_TYPE
	{
		WAIT_TIME = 0,
		WAIT_GAME_MESSAGE = 1
	}
	
	
	private WAIT_TYPE m_waitType;
	
	private float fTimeWait;
	private ArrayList strMessage;
	
	public WaitScript(JsonData js)
	{
		strMessage 						= new ArrayList();
		string jsonData 				= js["type"].ToString();
		// Any other type keeps the default WAIT_TIME; "wait_time" and "wait_game_message" are read
		// for both types, so both must be present.
		if(jsonData.Equals("time")){
			m_waitType 					= WAIT_TYPE.WAIT_TIME;
		}else if(jsonData.Equals("game message")){
			m_waitType 					= WAIT_TYPE.WAIT_GAME_MESSAGE;
		}
		fTimeWait 						= float.Parse(js["wait_time"].ToString());
		string strMessageu 				= js["wait_game_message"].ToString();
		string[] strSpar = {" or "};
		// "a or b" gives two messages, either of which ends the wait.
		string[] strParts = strMessageu.Split(strSpar, System.StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0;i < strParts.Length;i++)
		{
			strMessage.Add(strParts[i]);
		}
		
	}
	
	
	public override string GetStoryType()
	{
		return "wait";
	}
	
	public override string DumbDebug()
	{
		string stradd = " wait ";
		if(m_waitType == WAIT_TYPE.WAIT_TIME){
			stradd += "time " + fTimeWait;
		}else if(m_waitType == WAIT_TYPE.WAIT_GAME_MESSAGE){
			stradd += "game message ";
			for(int i = 0; i < strMessage.Count; i++)
			{
				stradd += (string)strMessage[i];
				if(i < strMessage.Count - 1)
				{
					stradd += " OR ";
				}
			}
			
		}
		
		return stradd;
	}
	
	/// <summary>
	/// The elapsed time lives on the instance and is never reset, so returning to this step keeps
	/// the time already counted.
	/// </summary>
	private float m_fTime = 0;
	public bool IsMessage()
	{
		return m_waitType == WAIT_TYPE.WAIT_GAME_MESSAGE;
	}

	public bool IsWaitDone()
	{
		if(m_waitType == WAIT_TYPE.WAIT_TIME){
			// Counts per call: a wait_time of 1.5 at 60 frames a second is done after about 90
			// calls.
			m_fTime += Time.deltaTime;
			if(m_fTime >= fTimeWait){
				return true;
			}
		}
		
		if(m_waitType == WAIT_TYPE.WAIT_GAME_MESSAGE){
			for(int i = 0; i < strMessage.Count; i++)
			{
				if(StorySystem.CheckMessage((string)strMessage[i])){
					return true;
				}
			}
			
		}
		return false;
	}
}

public class SubstoryStepMark : BaseStory
{
	private string m_strType;
	internal int m_nMarkId;
	// when load story mark the substep id
	public SubstoryStepMark(JsonData js)
	{
		m_strType = js["type"].ToString();
		string strID = js["step_id"].ToString();
		// A non-integer step_id makes int.Parse throw.
		m_nMarkId = int.Parse(strID);
	}
	
	public override string GetStoryType()
	{
		return "substory step mark";
	}

	/// <summary>
	/// Does nothing; StoryRuntime copies m_nMarkId into the story when the step is selected.
	/// </summary>
	public void DoScript()
	{
	}
}
