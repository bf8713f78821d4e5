/*
 * Menu button that starts a battle on a server-chosen map. A click opens a confirm box; confirming
 * with a non-empty team requests a random map. CBGotoBattle then prepares battle state and
 * requests the battle, and CBBattleUnderWorld loads the returned save and switches scene.
 */
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class MenuButtonChicky : MonoBehaviour
{
    public bool m_bEnable = true;

    private bool m_bIsTouch;

    internal Action<int> m_CBOnClick;
    /// <summary>
    /// Map used for the battle; the random-map reply replaces it only when that reply contains
    /// map_id.
    /// </summary>
    ObscuredInt nRandMapId = 297;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
    public Vector3 GetPos()
    {
        Vector3 pos = transform.position;
        return pos;
    }
    public bool IsMouseDown()
    {
        return false;
    }
    public void ClearButtonState()
    {
    }
    public bool IsTouch()
    {
        if (m_bIsTouch) { m_bIsTouch = false; return true; }
        return false;

    }
    void OnEnable()
    {
        m_bIsTouch = false;
    }

    void OnMouseUpAsButton()
    {
        if (!m_bEnable)
            return;
        if (!StoryRuntime.Get().IsLock(name))
        {
            StorySystem.SendGameMessage(name);
            SceneManage.PlayClick();
            string strDesc = GameUtil.TEXT("chicky_battle_dialog") +
                             "\n" +
                             GameUtil.TEXT("chicky_battle_en_dialog", 5);
            GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("chicky_battle_dialog_header"),
                                          strDesc,
                                          OnClickBattleChicky
                                          );
        }
    }
    void OnClickBattleChicky()
    {
        if (!GamePlay.IsNoCharInCurrentTeam())
        {
            // The map request is sent only when the current team has a character; otherwise an
            // alert is shown.
            CallService.Use(this).FestRandChick(CBGotoBattle);
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("alert_no_hero_inteam_header"),
                                   GameUtil.TEXT("alert_no_hero_inteam_desc"), null);
        }
    }
    void CBGotoBattle(bool access, string result)
    {
        print("Callback CBBattleUnderWorld");
        // A failed request, or a status other than "1", ends here without any message.
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData data = JsonMapper.ToObject(reader);
            if (data["status"].ToString() == "1")
            {
                JsonData jsData = data["data"];

                if (GameUtil.JsonDataContainsKey(jsData, "map_id"))
                {
                    nRandMapId = int.Parse(jsData["map_id"].ToString());
                }

                // Battle setup: the burst gauge starts at a random value from 0 to 40, the wave
                // resets to 0, and zone, map and stage ids are derived from the map id before the
                // battle request.
                PlayerData.m_fBurstGuage = UnityEngine.Random.Range(0f, 40f);
                GamePlay.data.CurrentWaveId = 0;
                SceneBattle.s_bShowVictory = true;

                ObscuredInt nTeamPower = GamePlay.GetCurrentTeam().GetBattlePower();
                HeroDataBase.CalZoneIDMapIDStageIDFromMapID(nRandMapId);

                SceneBattle.s_strFromScene = "SceneMap";

                // The map id is sent as a string, together with the current team's battle power.
                CallService.Use(this).Battle("" + nRandMapId, nTeamPower, "", CBBattleUnderWorld);
            }
        }
    }
    void CBBattleUnderWorld(bool access, string result)
    {
        print("Callback CBBattleUnderWorld");
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData data = JsonMapper.ToObject(reader);
            if (data["status"].ToString() == "1")
            {
                JsonData jsData = data["data"];
                GamePlay.data.UpdateGameSave(jsData);
                // The stage message is sent after the save update, so it uses the stage id from
                // the new save.
                StorySystem.SendGameMessage("stage_" + GamePlay.data.CurrentStageId);
                GameStage stage = GamePlay.GetCurrentStage();
                GuildBuffData.CheckGuildBonus(jsData);
                // An empty boss cinematic goes straight to SceneBattle; otherwise the cinematic
                // scene plays first with SceneBattle as its next scene. Both paths unload all
                // asset bundles before switching.
                if (stage.GetCurrentWave().BossCinematic.Equals(""))
                {
                    ABLoader.UnloadAll();
                    UIBattleMoney.ResetGoldGet();
                    SceneBattle.s_saveStoryWhenPassmap = null;
                    SceneManage.SetNextSceneNameFade("SceneBattle");
                }
                else
                {
                    ABLoader.UnloadAll();
                    SceneCinematic.m_strCinematicName = stage.GetCurrentWave().BossCinematic;
                    SceneCinematic.m_strNextScene = "SceneBattle";
                    SceneManage.SetNextSceneNameFade("SceneCinematic");
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),
                                    GameUtil.TEXT("alert_access_server_fail"), null
                                    );
        }
    }
}
