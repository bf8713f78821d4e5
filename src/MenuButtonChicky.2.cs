/*
 * A menu button that starts a random battle. After a confirm box, it asks the FestRandChick
 * service for a map, then requests a battle on that map and loads the battle scene, or a boss
 * cinematic first. Each step runs only on a reachable server reply with status 1. The two calls
 * must happen in this order, since the second uses the map id from the first.
 */
using UnityEngine;

using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public partial class MenuButtonChicky : MonoBehaviour
{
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
        return this.transform.position;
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
        if (m_bIsTouch)
        {
            m_bIsTouch = false;
            return true;
        }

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

        // The story runtime can lock this button by the object's name, and the same name is sent
        // as the story message.
        if (!StoryRuntime.Get().IsLock(name))
        {
            StorySystem.SendGameMessage(name);
            SceneManage.PlayClick();

            string desc = GameUtil.TEXT("chicky_battle_dialog") + "\n" +
                GameUtil.TEXT("chicky_battle_en_dialog", 5 );

            GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("chicky_battle_dialog_header"), desc, OnClickBattleChicky, null, "UI_12");

        }
    }

    void OnClickBattleChicky()
    {
        // The service is called only when the current team has a hero; otherwise an alert is
        // shown.
        if (!GamePlay.IsNoCharInCurrentTeam())
        {
            CallService.Use(this).FestRandChick(CBGotoBattle);
        }
        else
        {
            GameUtil.ShowMessageBox(
            GameUtil.TEXT("alert_no_hero_inteam_header"),
            GameUtil.TEXT("alert_no_hero_inteam_desc")
            , null, "UI_12");
        }
    }

    void CBGotoBattle(bool access, string result)
    {
        print("Callback CBBattleUnderWorld");
        // A failed connection or any status other than 1 does nothing here and shows no message.
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jdata = JsonMapper.ToObject(reader);
            if (jdata["status"].ToString() == "1")
            {
                JsonData JSDATA = jdata["data"];

                // Without a map_id key, nRandMapId keeps its earlier value.
                if (GameUtil.JsonDataContainsKey(JSDATA, "map_id"))
                {
                    nRandMapId = int.Parse(JSDATA["map_id"].ToString());
                }

                // Before the battle call, the burst gauge is set to a random value from 0 to 40,
                // the wave is reset to 0, and the team's battle power is kept as an ObscuredInt.
                PlayerData.m_fBurstGuage = UnityEngine.Random.Range(0, 40f);
                GamePlay.data.CurrentWaveId = 0;
                SceneBattle.s_bShowVictory = true;
                ObscuredInt force = (ObscuredInt)GamePlay.GetCurrentTeam().GetBattlePower();

                HeroDataBase.CalZoneIDMapIDStageIDFromMapID(nRandMapId);

                SceneBattle.s_strFromScene = "SceneMap";
                CallService.Use(this).Battle("" + nRandMapId, force, string.Empty, CBBattleUnderWorld);
            }
        }
    }

    void CBBattleUnderWorld(bool access, string result)
    {
        print("Callback CBBattleUnderWorld");
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jdata = JsonMapper.ToObject(reader);
            if (jdata["status"].ToString() == "1")
            {
                JsonData JSDATA = jdata["data"];
                // The save is updated before the story message and the stage lookup that follow.
                GamePlay.data.UpdateGameSave(JSDATA, true);

                StorySystem.SendGameMessage("stage_" + GamePlay.data.CurrentStageId);
                GameStage stage = GamePlay.GetCurrentStage();

                GuildBuffData.CheckGuildBonus(JSDATA);

                // A wave with an empty BossCinematic goes straight to SceneBattle. Otherwise
                // SceneCinematic plays that clip with SceneBattle as the next scene. Both paths
                // call ABLoader.UnloadAll first.
                if (stage.GetCurrentWave().BossCinematic.Equals(string.Empty))
                {
                    ABLoader.UnloadAll(false);
                    UIBattleMoney.ResetGoldGet();

                    SceneBattle.s_saveStoryWhenPassmap = null;
                    SceneManage.SetNextSceneNameFade("SceneBattle", false, false);
                }
                else
                {
                    ABLoader.UnloadAll(false);
                    SceneCinematic.m_strCinematicName = stage.GetCurrentWave().BossCinematic;
                    SceneCinematic.m_strNextScene = "SceneBattle";
                    SceneManage.SetNextSceneNameFade("SceneCinematic", false, false);
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
}
