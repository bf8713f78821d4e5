// Engine stand-in: the events that the game's animation clips held, as the Player registers them with the
// animator stand-in (the tests, which start the game as the Player does, compile this file too).
static class ClipEvents
{
    // "Owner/State Point Method [Arg]": when the state that the code plays (or a trigger of that name leads to)
    // passes the point (0 to 1 of the state), the method is sent to the behaviours of the animator's object;
    // Owner is a behaviour there (or its base class) or the prefab's name. "Owner/[State]" is the state that
    // the controller starts in as the object wakes. Each is worked out from the code: the state a caller
    // plays, and the public method that nothing calls which ends or goes on with it.
    public static readonly string[] Events =
    {
        // dialogs: the opening clip makes the dialog ready (most send their first request then),
        // the closing one that their buttons play ends it
        "GameDialog/[dialogIn] 1 dlgReady", "GameDialog/dialogOut 1 EndDialog",
        "DialogAnimation/[dialogIn] 1 dlgReady", "DialogAnimation/dialogOut 1 EndDialog",
        "LogInEvent/dialogOut 1 EndDialog", "GiftBox/[dialogIn] 1 dlgReady", "GiftBox/dialogOut 1 EndDialog",
        "ArenaMatchingBox/[dialogIn] 1 dlgReady", "ArenaMatchingBox/dialogOut 1 EndDialog",
        "ArenaRankBox/[dialogIn] 1 dlgReady", "ArenaRankBox/dialogOut 1 EndDialog",
        "ArenaRewardBox/[dialogIn] 1 dlgReady", "ArenaRewardBox/dialogOut 1 EndDialog",
        "ArenaShopBox/[dialogIn] 1 dlgReady", "ArenaShopBox/dialogOut 1 EndDialog",
        "ArenaHallOfFameBox/[dialogIn] 1 dlgReady", "ArenaHallOfFameBox/dialogOut 1 EndDialog",
        "FriendListBox/[dialogIn] 1 dlgReady", "FriendListBox/dialogOut 1 EndDialog",
        "FriendRequestBox/[dialogIn] 1 dlgReady", "FriendRequestBox/dialogOut 1 EndDialog",
        "FriendInviteBox/[dialogIn] 1 dlgReady", "FriendInviteBox/dialogOut 1 EndDialog",
        "FriendSearchIDDialog/dialogOut 1 EndDialog", "InviteFriendAfterBattle/dialogOut 1 EndDialog",
        "GuildMemberInfoBox/[dialogIn] 1 dlgReady", "GuildMemberInfoBox/dialogOut 1 EndDialog",
        "GuildUpgradeDialog/dialogOut 1 EndDialog",
        "UnderWorldListBox/[dialogIn] 1 dlgReady", "UnderWorldListBox/dialogOut 1 EndDialog",
        "ZodiacStageListBox/[dialogIn] 1 dlgReady", "ZodiacStageListBox/dialogOut 1 EndDialog",
        // windows: in, then out and gone
        "CharacterListPage/IN 1 WindowsReady", "CharacterListPage/OUT 1 DestroyWindow",
        "CharacterListPageArena/IN 1 WindowsReady", "CharacterListPageArena/OUT 1 DestroyWindow",
        "PrepareBattleDialog/[IN] 1 WindowReady", "PrepareBattleDialog/OUT 1 DestroyWindow",
        // a battle model's clips (GameCharacter.VerifyFile): an attack hits and then ends, a group attack
        // hits every foe, a buff takes effect; a hurt model goes back to idle (or dies), a dead one fades;
        // a boss's entry ends ready
        "GameCharacter/Skill_0 0.5 DoAttack", "GameCharacter/Skill_0 1 EndAttack",
        "GameCharacter/Skill_1 0.5 DoAttackGroup", "GameCharacter/Skill_1 1 EndAttack",
        "GameCharacter/Skill_2 0.5 DoAttack", "GameCharacter/Skill_2 1 EndAttack",
        "GameCharacter/Skill_3 0.5 DoBuff", "GameCharacter/Skill_3 1 EndBuff",
        "GameCharacter/Hurt 1 ToIdle2", "GameCharacter/Die 1 StartFade", "GameCharacter/Start 1 Ready",
        // the battle's result and drops, the raid's items, the journey bar, an enhancement's gauge
        "ResultUI/victory 0.5 ShowFirework", "ResultUI/victory 1 ReadyClick",
        "ChestItem/chestOpen 1 ShowItem",
        "DialogRaidResult/raid_dialog_item_in 1 WaitForDialogItemInDone",
        "JourneyBar/journeybar 0.5 StartMove",
        "EnhanceResult/in 1 StartFillGuage",
        // the battle camera's cinematics (a boss's entry, a burst) hand back at their end; the arena
        // fight's opening camera calls its start, then ends
        "CameraAnimation/Announce 1 EndAnimation", "CameraAnimation/camBurst01_anim 1 EndBurstAnim",
        "CameraAnimation/camBurst02_anim 1 EndBurstAnim", "CameraAnimation/camBurst03_anim 1 EndBurstAnim",
        "CameraAnimation/camBurst04_anim 1 EndBurstAnim", "CameraAnimation/camBurst05_anim 1 EndBurstAnim",
        "arenaStart_cam/[arenaStart] 0.5 Trigger start", "arenaStart_cam/[arenaStart] 1 EndAnimation2",
        // scenes that end with their clip: the evolution, an arcane card's set effect, a cinematic, the summon's camera
        "SceneEvolution/in 0.4 FlashScreen", "SceneEvolution/in 0.5 ShowEvo", "SceneEvolution/in 1 EndEvo",
        "ArcaneSetEffect/[seteffect] 1 Done",
        "AnimationCallBack/[cinematic] 1 EndAnimation",
        "summonCam/camSummonStage 0.2 Flash", "summonCam/camSummonStage 0.5 ShowSommonedHeroes", "summonCam/camSummonStage 0.6 ShowAura",
        "summonCam/camSummonStage 0.7 SummonedAct", "summonCam/camSummonStage 0.8 FireWork", "summonCam/camSummonStage 1 ShowSummonedResult",
    };
}
