/*
 * Turns JSON story steps into command objects. Each subclass of BaseStory reads its fields from a
 * LitJson object in its constructor and reports a fixed type tag through GetStoryType. Most
 * subclasses have a DoScript method that applies the step to shared static game state in GamePlay,
 * SceneBattle, SceneManage and related classes, often ending by queueing a faded scene change.
 * Optional keys are checked with GameUtil.JsonDataContainsKey and keep their field defaults when
 * absent, while int.Parse, float.Parse and bool.Parse throw on malformed values. TutorialScript,
 * ArrowScript and TalkScript have no DoScript and are read through their properties instead.
 */
using System;
using LitJson;
using UnityEngine;

/// <summary>
/// Changes entries of the player's GAMESWITCH table; switch_id and switch_value are index-aligned,
/// so entry i of one pairs with entry i of the other.
/// </summary>
public class SwitchChangeScript : BaseStory
{
    int[] switch_id;
    int[] switch_value;
    string m_strType;
    string m_strUpdate;
    /// <summary>
    /// True only when the optional update key is exactly "with passmap"; any other value, or no
    /// key, leaves it false.
    /// </summary>
    internal bool bUpdateWhilePassMap = false;

    public SwitchChangeScript(JsonData js)
    {
        m_strUpdate = string.Empty;
        m_strType = js["type"].ToString();
        if (GameUtil.JsonDataContainsKey(js, "update"))
        {
            m_strUpdate = js["update"].ToString();
        }
        bUpdateWhilePassMap = false;
        if (m_strUpdate.Equals("with passmap"))
        {
            bUpdateWhilePassMap = true;
        }

        JsonData switch_idcha = js["switch_id"];
        JsonData switch_valuecha = js["switch_value"];
        // Both arrays are sized from switch_id's count, so switch_value needs at least that many
        // entries for the loop below to index it.
        switch_id = new int[switch_idcha.Count];
        switch_value = new int[switch_idcha.Count];
        for (int i = 0; i < switch_idcha.Count; i++)
        {
            switch_id[i] = int.Parse(switch_idcha[i].ToString());
            switch_value[i] = int.Parse(switch_valuecha[i].ToString());
        }
    }

    public override string GetStoryType()
    {
        return "switch change";
    }

    /// <summary>
    /// With type "increase" each listed switch goes up by one and switch_value is ignored; with
    /// "set" it takes its paired value; any other type changes nothing. For example ids [3,5] and
    /// values [1,0] under "set" give GAMESWITCH[3]=1 and GAMESWITCH[5]=0.
    /// </summary>
    public void DoScript()
    {
        for (int i = 0; i < this.switch_id.Length; i++)
        {
            if (this.m_strType.Equals("increase"))
            {
                GamePlay.data.Player.GAMESWITCH[this.switch_id[i]]++;
            }
            else if (this.m_strType.Equals("set"))
            {
                GamePlay.data.Player.GAMESWITCH[this.switch_id[i]] = this.switch_value[i];
            }       
        }
    }
}

/// <summary>
/// Starts a battle on a given map, with victory telling SceneBattle whether to show its victory
/// display.
/// </summary>
public class GotoBattleScript : BaseStory
{
    private string strMapId;
    private string strZoneId;
    private string strCondition;
    private bool showVictory;

    public GotoBattleScript(JsonData js)
    {
        strZoneId = js["zone_id"].ToString();
        strMapId = js["map_id"].ToString();
        strCondition = js["next_script_condition"].ToString();
        showVictory = bool.Parse(js["victory"].ToString());
    }

    public override string GetStoryType()
    {
        return "to battle";
    }
    /// <summary>
    /// Resolves zone, map and stage from the numeric map id, resets the wave to 0, turns off auto
    /// and 2x modes and clears SceneBattle.s_saveStoryWhenPassmap before queueing the fade to
    /// SceneBattle; a non-numeric map_id throws here, not at load.
    /// </summary>
    public void DoScript()
    {
        int nCalMapId = int.Parse(strMapId);
        HeroDataBase.CalZoneIDMapIDStageIDFromMapID(nCalMapId);
        GamePlay.data.CurrentWaveId = 0;
        GamePlay.s_bAutomode = false;
        SceneBattle.s_bUse2xAndAuto = false;
        SceneBattle.s_saveStoryWhenPassmap = null;
        SceneManage.SetNextSceneNameFade("SceneBattle");
        SceneBattle.s_bShowVictory = showVictory;

    }
}


/// <summary>
/// Holds a tutorial dialog's text, position and optional target. Only text, pos_x and pos_y are
/// required; the rest keep the field defaults: prefab TutorialDialog, camera ui_cam, no follow and
/// an empty target.
/// </summary>
public class TutorialScript : BaseStory
{
    private float fPosX;
    private float fPosY;
    private string strText = string.Empty;
    private string strTextHead = string.Empty;
    private string strTutorialImgName = "TutorialDialog";
    private bool bFollow;
    private string strGameObject = string.Empty;
    private string strCam = "ui_cam";

    public TutorialScript(JsonData js)
    {
        strText = js["text"].ToString();
        if (GameUtil.JsonDataContainsKey(js, "text_head"))
        {
            strTextHead = js["text_head"].ToString();
        }
        if (GameUtil.JsonDataContainsKey(js, "prefab_name"))
        {
            strTutorialImgName = js["prefab_name"].ToString();
        }
		if (GameUtil.JsonDataContainsKey(js, "obj_target"))
        {
            strGameObject = js["obj_target"].ToString();
        }
        fPosX = float.Parse(js["pos_x"].ToString());
        fPosY = float.Parse(js["pos_y"].ToString());
		if (GameUtil.JsonDataContainsKey(js, "follow"))
        {
            bFollow = bool.Parse(js["follow"].ToString());
        }
		if (GameUtil.JsonDataContainsKey(js, "cam"))
        {
            strCam = js["cam"].ToString();
        }
    }
	
    public string TEXT
    {
        get { return strText; }
    }

    public string TEXTHEAD
    {
        get { return strTextHead; }
    }

    public float POS_X
    {
        get { return fPosX; }
    }

    public float POS_Y
    {
        get { return fPosY; }
    }
	
    public bool FOLLOW
    {
        get { return bFollow; }
    }
	
    public string POS_OBJ
    {
        get { return strGameObject; }
    }
	
    public string CAM
    {
        get { return strCam; }
    }

    public override string GetStoryType()
    {
        return "tutorial";
    }

    /// <summary>
    /// Loads the prefab named by prefab_name from the tutorial asset bundle and returns a new
    /// instance; the cast assumes the loaded asset is a GameObject.
    /// </summary>
    public GameObject GetPrefabItem()
    {
        GameObject pre = GameObject.Instantiate(
            (GameObject)ABLoader.Load("tutorial", strTutorialImgName, typeof(GameObject)));
        return pre;
    }
}

/// <summary>
/// Describes a pointing arrow. Unlike TutorialScript, obj_target is required here; an empty string
/// means the fixed pos_x and pos_y placement used by TutorialArrow.SetArrowScript.
/// </summary>
public class ArrowScript : BaseStory
{
    private float fPosX;
    private float fPosY;
    string strType = string.Empty;
    string strGameObject;
    private bool bFollow;
    private string strText = string.Empty;
	private string strCam = "ui_cam";

    public ArrowScript(JsonData js)
    {
        strText = js["text"].ToString();
        // Names the arrow child TutorialArrow shows, or "none" to show nothing.
        strType = js["type"].ToString();
        strGameObject = js["obj_target"].ToString();
        fPosX = float.Parse(js["pos_x"].ToString());
        fPosY = float.Parse(js["pos_y"].ToString());

		if (GameUtil.JsonDataContainsKey(js, "follow"))
        {
            bFollow = bool.Parse(js["follow"].ToString());
        }
		if (GameUtil.JsonDataContainsKey(js, "cam"))
        {
            strCam = js["cam"].ToString();
        }
    }
	
    public string TEXT
    {
        get { return strText; }
    }

    public float POS_X
    {
        get { return fPosX; }
    }

    public float POS_Y
    {
        get { return fPosY; }
    }
	
    public bool FOLLOW
    {
        get { return bFollow; }
    }
	
    public string POS_OBJ
    {
        get { return strGameObject; }
    }
	
    public string TYPE
    {
        get { return strType; }
    }
	
    public string CAM
    {
        get { return strCam; }
    }

    public override string GetStoryType()
    {
        return "arrow";
    }
}

/// <summary>
/// One line of dialogue; TEXT holds a numeric text id, not the text itself, and TalkScreen looks it
/// up.
/// </summary>
public class TalkScript : BaseStory
{
    private int nCurrentTalkerSide = 0;
	private string strTalkerL = string.Empty;
    private string strTalkerR = string.Empty;
    private string strTextTalk = string.Empty;

    public TalkScript(JsonData js)
    {
        strTextTalk = js["text_id"].ToString();
        strTalkerL = js["talker_left"].ToString();
        strTalkerR = js["talker_right"].ToString();
        // 0 marks the left talker as speaking; any other value marks the right one.
        nCurrentTalkerSide = int.Parse(js["current_talk_side"].ToString());
    }
    /// <summary>
    /// Builds a talk step directly in code, without JSON.
    /// </summary>
    public TalkScript(string strText, string strTalkerLeft, string strTalkerRight, int nCurTalkSide)
    {
        strTalkerL = strTalkerLeft;
        strTalkerR = strTalkerRight;
        strTextTalk = strText;
        nCurrentTalkerSide = nCurTalkSide;
    }

    public string TEXT
    {
        get { return strTextTalk; }
    }

    public string TALKERLEFT
    {
        get { return strTalkerL; }
    }

    public string TALKERRIGHT
    {
        get { return strTalkerR; }
    }

    public int CURRENTTALKERSIDE
    {
        get { return nCurrentTalkerSide; }
    }

    public override string GetStoryType()
    {
        return "talk";
    }

    public override string DumbDebug()
    {
        return "talk " + strTalkerL + " " + strTalkerR;
    }
}

/// <summary>
/// Switches to the scene named by the scene key.
/// </summary>
public class ChangeSceneScript : BaseStory
{
	private string m_strSceneName;

	public ChangeSceneScript(JsonData js)
	{
        m_strSceneName = js["scene"].ToString();
	}
    public override string GetStoryType()
    {
        return "change scene";
    }
    /// <summary>
    /// Does nothing when the target is already the current scene. Otherwise it resets adventure
    /// mode when leaving ScenePrepareS, clears battle statics when leaving SceneBattle, then resets
    /// the summon stone to -1 and the cached characters of ScenePrepareS before queueing the fade.
    /// </summary>
    public void DoScript()
    {
        if (!this.m_strSceneName.Equals(SceneManage.curScene.m_SceneName))
        {
            if (SceneManage.curScene.m_SceneName.Equals("ScenePrepareS"))
            {
                GamePlay.m_nCurrentAdventureMode = SelectAdventureMode.MODE_NORMAL;
            }
            else if (SceneManage.curScene.m_SceneName.Equals("SceneBattle"))
            {
                SceneBattle.ClearStatic();
            }
            SceneSummon.m_nCurrentStone = -1;
            ScenePrepareS.ClearCacheChar();
            SceneManage.SetNextSceneNameFade(this.m_strSceneName);
        }
    }
}

/// <summary>
/// Places characters into slots; slot_id, char_id and exp are parallel arrays, all sized by
/// slot_id's count.
/// </summary>
public class CharacterScript : BaseStory
{
    int[] m_nSlotId;
    int[] m_nCharId;
    int[] m_nCharExp;
    string m_strType;

	public CharacterScript(JsonData js)
	{
        m_strType = js["type"].ToString();

        JsonData slotIdch = js["slot_id"];
        m_nSlotId = new int[slotIdch.Count];
        JsonData CharIdch = js["char_id"];
        m_nCharId = new int[slotIdch.Count];
        JsonData expch = js["exp"];
        m_nCharExp = new int[slotIdch.Count];
        for (int i = 0; i < slotIdch.Count; i++)
        {
            m_nSlotId[i]   = int.Parse(slotIdch[i].ToString());
            m_nCharId[i]   = int.Parse(CharIdch[i].ToString());
            m_nCharExp[i] = int.Parse(expch[i].ToString());
        }
	}

    public override string GetStoryType()
    {
        return "character";
    }

    public void DoScript()
    {
        for (int i = 0; i < this.m_nSlotId.Length; i++)
        {
            // Each slot gets the id as a string, a name made of "he" plus the id, -1 and the exp;
            // for char_id 12 that is "12" and "he12".
            GamePlay.data.CharList.SetCharater(m_nSlotId[i], string.Empty + m_nCharId[i], "he" + m_nCharId[i], -1, m_nCharExp[i]);
        }
    }

}

/// <summary>
/// Battle control step; next_scene is read but DoScript only acts on the end-battle case.
/// </summary>
public class BattleScript : BaseStory
{
    string m_strType;
    string m_strSceneTogo;
    string strZoneId;
    string strMapId;

    public BattleScript(JsonData js)
    {
        m_strType = js["type"].ToString();
        m_strSceneTogo = js["next_scene"].ToString();
        strZoneId = js["zone_id"].ToString();
        strMapId = js["map_area_id"].ToString();
    }

    public override string GetStoryType()
    {
        return "battle";
    }

    /// <summary>
    /// Only a type containing "end battle" acts: it resets the wave, sets zone and map from zone_id
    /// and map_area_id, and raises SceneBattle.s_bEndBattle; other types do nothing.
    /// </summary>
    public void DoScript() 
    {
        if (m_strType.Contains("end battle"))
        {
            GamePlay.data.CurrentWaveId = 0;
            GamePlay.data.CurrentZoneId = int.Parse(strZoneId);
            GamePlay.data.CurrentMapId = int.Parse(strMapId);
            SceneBattle.s_bEndBattle = true;
        }
    }
}

/// <summary>
/// Sets the current zone and map without starting a battle.
/// </summary>
public class SetZoneMap : BaseStory
{
    string m_strType;
    string strZoneId;
    string strMapId;

    public SetZoneMap(JsonData js)
    {
        m_strType = js["type"].ToString();
        strZoneId = js["zone_id"].ToString();
        strMapId = js["map_area_id"].ToString();
    }

    public override string GetStoryType()
    {
        return "set zone map";
    }

    /// <summary>
    /// Any type containing "set" updates both ids; the strings are parsed here, so a bad id throws
    /// when the step runs, not at load.
    /// </summary>
    public void DoScript()
    {
        if (m_strType.Contains("set"))
        {
            GamePlay.data.CurrentZoneId = int.Parse(strZoneId);
            GamePlay.data.CurrentMapId = int.Parse(strMapId);
        }
    }
}

/// <summary>
/// Battle tweaks chosen by the type string; team_slot and enemy_slot are optional and stay 0 when
/// absent.
/// </summary>
public class BattleCharScript : BaseStory
{
    string m_strType;
    int m_nTeamSlot;
    int m_enemySlot;

    public BattleCharScript(JsonData js)
    {
        m_strType = js["type"].ToString();
        if (GameUtil.JsonDataContainsKey(js, "team_slot"))
        {
            m_nTeamSlot = int.Parse(js["team_slot"].ToString());
        }
        if (GameUtil.JsonDataContainsKey(js, "enemy_slot"))
        {
            m_enemySlot = int.Parse(js["enemy_slot"].ToString());
        }
    }

    public override string GetStoryType()
    {
        return "battle char";
    }

    public void DoScript()
    {
        // This test must come before the plain "immortal" one because "enemy immortal" also
        // contains "immortal". The percentage is the last space-separated token with % removed:
        // "enemy immortal 30%" gives 30 for m_enemySlot. A one-word type leaves it 0.
        if (m_strType.Contains("enemy immortal"))
        {
            string[] strCutType = m_strType.Split(' ');
            int nImmortal = 0;
            if (strCutType.Length > 1)
            {
                strCutType[strCutType.Length - 1] = strCutType[strCutType.Length - 1].Replace("%", string.Empty);
                nImmortal = int.Parse(strCutType[strCutType.Length - 1]);
            }

            SceneBattle.m_enemyImortal[m_enemySlot] = nImmortal;
        }
        else if (m_strType.Contains("immortal"))
        {
            // Here the percentage is the second token: "immortal 50%" gives 50 for the team
            // character in m_nTeamSlot, and an empty slot is skipped.
            string[] strCutType = m_strType.Split(' ');
            int nImmortal = 0;
            if (strCutType.Length > 1)
            {
                strCutType[1] = strCutType[1].Replace("%",string.Empty);
                nImmortal = int.Parse(strCutType[1]);
            }
            CharacterSlot cs = GamePlay.GetCurrentTeam().Character(m_nTeamSlot);
            if (cs != null)
            {
                cs.SetImmortal(nImmortal);
            }
        }
        else if (m_strType.Contains("remove all belt"))
        {
            // "remove all belt" empties the player's item bag.
            GamePlay.data.Player.ItemBag.RemoveAllItem();
        }
    }
}

/// <summary>
/// Plays a cinematic or movie scene and may chain a battle on map_id afterwards.
/// </summary>
public class Cinematic : BaseStory
{
    string m_strType;
    string m_strCinematicName;
    string m_strNextScene;
    string m_strMusic;
    string m_strCinematicType = "cinematic";
    /// <summary>
    /// A map id of "0" or empty means no battle follows; NextScene, DoScript and PlayCinematic all
    /// use this same test.
    /// </summary>
    string m_strMapId = string.Empty;
    bool m_bPrepareBattle = false;

    public Cinematic(JsonData js)
    {
        m_strType = js["type"].ToString();
        m_strCinematicName = js["cinematic_name"].ToString();
        m_strNextScene = js["next_scene"].ToString();
        m_strMusic = js["music"].ToString();
        if (GameUtil.JsonDataContainsKey(js, "cinematic_type"))
        {
            m_strCinematicType = js["cinematic_type"].ToString();
        }
        if (GameUtil.JsonDataContainsKey(js, "map_id"))
        {
            m_strMapId = js["map_id"].ToString();
        }
		if (GameUtil.JsonDataContainsKey(js, "prepare_battle"))
        {
            m_bPrepareBattle = bool.Parse(js["prepare_battle"].ToString());
        }
    }

    public override string GetStoryType()
    {
        return "cinematic";
    }

    public override string DumbDebug()
    {
        return "cinematic" + this.m_strType;
    }

    /// <summary>
    /// With a map id it prepares that battle: resolves zone, map and stage, clears battle statics,
    /// sets wave 0 and turns auto off. With prepare_battle it sets SceneAreaMap.s_bRetry. In every
    /// case it then fades to next_scene.
    /// </summary>
    public void NextScene()
    {
        if (!m_strMapId.Equals("0") && !m_strMapId.Equals(string.Empty))
        {
            int nCalMapId = int.Parse(m_strMapId);
            HeroDataBase.CalZoneIDMapIDStageIDFromMapID(nCalMapId);
            SceneBattle.ClearStatic();
            GamePlay.data.CurrentWaveId = 0;
            GamePlay.s_bAutomode = false;
        }
        if (m_bPrepareBattle)
        {
            SceneAreaMap.s_bRetry = true;
        }
        SceneManage.SetNextSceneNameFade(this.m_strNextScene);
    }

    /// <summary>
    /// Registers this step on the cinematic or movie scene only when it carries a map id, clearing
    /// it otherwise. A type containing "after battle win" hands the step to SceneBattle instead of
    /// playing it now.
    /// </summary>
    public void DoScript()
    {
        if (this.m_strCinematicType.Equals("cinematic"))
        {
            if (!m_strMapId.Equals("0") && !m_strMapId.Equals(string.Empty))
            {
                SceneCinematic.m_CinematicScript = this;
            }
            else
            {
                SceneCinematic.m_CinematicScript = null;
            }
        }
        else if(this.m_strCinematicType.Equals("movie"))
        {
            if (!m_strMapId.Equals("0") && !m_strMapId.Equals(string.Empty))
            {
                SceneMovie.m_CinematicScript = this;
            }
            else
            {
                SceneMovie.m_CinematicScript = null;
            }
        }
        

        if (m_strType.Contains("after battle win"))
        {
            SceneBattle.s_CinematicScript = this;
        }
        else
        {
            PlayCinematic();
        }
    }

    /// <summary>
    /// Copies the name and next scene into the chosen scene's static fields, plus music for the
    /// cinematic type only, then fades to that scene; a cinematic_type other than "cinematic" or
    /// "movie" does nothing.
    /// </summary>
    public void PlayCinematic()
    {
        if (this.m_strCinematicType.Equals("cinematic"))
        {
            SceneCinematic.m_strCinematicName = m_strCinematicName;
            SceneCinematic.m_strNextScene = m_strNextScene;
            SceneCinematic.m_strMusic = m_strMusic;
            if (!m_strMapId.Equals("0") && !m_strMapId.Equals(string.Empty))
            {
                SceneCinematic.m_CinematicScript = this;
            }
            else
            {
                SceneCinematic.m_CinematicScript = null;
            }

            SceneManage.SetNextSceneNameFade("SceneCinematic");

        }
        else if (this.m_strCinematicType.Equals("movie"))
        {
            SceneMovie.m_strCinematicName = m_strCinematicName;
            SceneMovie.m_strNextScene = m_strNextScene;
            
            if (!m_strMapId.Equals("0") && !m_strMapId.Equals(string.Empty))
            {
                SceneMovie.m_CinematicScript = this;
            }
            else
            {
                SceneMovie.m_CinematicScript = null;
            }
            SceneManage.SetNextSceneNameFade("SceneMovie");
        }
    }
}

/// <summary>
/// Edits a team's members. A "set" step reads member ids and any other type reads team_slot; only
/// the array for its type is built, and the other stays null.
/// </summary>
public class TeamScript : BaseStory
{
    string m_strType;
    int m_TeamId;
    int[] m_memeber;
    int[] m_teamSlotId;

    public TeamScript(JsonData js)
    {
        m_strType = js["type"].ToString();
        int i = 0;
        m_TeamId = int.Parse(js["team_id"].ToString());
        if (m_strType.Equals("set"))
        {
            i = js["member"].Count;
            m_memeber = new int[i];
            for (int j = 0; j < i; j++)
            {
                JsonData memberch = js["member"];
                m_memeber[j] = int.Parse(memberch[j].ToString());
            }
        }
        else
        {
            i = js["team_slot"].Count;
            m_teamSlotId = new int[i];
            for (int j = 0; j < i; j++)
            {
                JsonData teamSlotch = js["team_slot"];
                m_teamSlotId[j] = int.Parse(teamSlotch[j].ToString());
            }
        }
    }

    public override string GetStoryType()
    {
        return "team";
    }

    public override string DumbDebug()
    {
        return "team" + this.m_strType;
    }

    /// <summary>
    /// "set" adds each member with -1, "remove" removes each listed slot, and other types do
    /// nothing.
    /// </summary>
    public void DoScript()
    {
        if (m_strType.Equals("set"))
        {
            for (int i = 0; i < this.m_memeber.Length; i++)
            {
                GamePlay.GetTeam(m_TeamId).AddCharater(m_memeber[i], -1);
            }
        }
        else if (m_strType.Equals("remove"))
        {
            for (int i = 0; i < this.m_teamSlotId.Length; i++)
            {
                GamePlay.GetTeam(m_TeamId).RemoveCharInTeam(m_teamSlotId[i]);
            }
        }
    }
}

/// <summary>
/// Root of all story steps; subclasses override GetStoryType with a fixed tag and may override
/// DumbDebug with a short debug string.
/// </summary>
public class BaseStory
{
    public BaseStory() { }
    public virtual string GetStoryType()
    {
        return "base";
    }

    public virtual string DumbDebug()
    {
        return "base";
    }
}
