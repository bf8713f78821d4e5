// Engine stand-in: what the game's scene and prefab files held beside each scene's controller, as the
// Player registers it (the tests, which start the game as the Player does, compile this file too).
static class SceneHolds
{
    // every scene of the game holds a SceneManage (fades, sound, loading) beside its controller;
    // "Scene/Behaviour": what one scene holds beside it ("Scene/path/Behaviour": on an object in it,
    // made there, so that its parent counts it); "Prefab/Behaviour" and "Prefab/path/Behaviour": what
    // a prefab held, by the path Resources.Load takes (or its asset name in a bundle); an entry ending in
    // "Behaviour.field=value" holds the behaviour with a value that the file gave it, one ending in
    // "tag=value" gives the object the file's tag, one ending in "position=x,y" its place, "size=w,h" its rect's size, "active=false" holds it off,
    // one ending in "Component.event=[path/]Behaviour.Method" wires the event to that method of a behaviour in the file
    // ("ExecutionOrder/Behaviour=N": the project's script execution order, in which the starts of a frame run)
    public static readonly string[] Paths =
    {
        "SceneManage",
        // the home's player bar shows the gold and diamonds held
        "ScenePrepareS/main_obj/PlayerConsole/playerConsole/text_gold/ShowGameDataText.strType=money",
        "ScenePrepareS/main_obj/PlayerConsole/playerConsole/text_diamond/ShowGameDataText.strType=diamond",
        "SceneInventory/InventoryDialog", "ScenePrepareS/main_obj/PlayerConsole/bt_chat/ChatButtonBar", "SceneLibrary/LibraryDlg", "SceneLibrary/library_heroes/LibHeroListView",
        "SceneLibrary/library_item/LibItemListView", "SceneLibrary/library_arcane/LibArcaneListView",
        "SceneLibrary/library_story/LibStoryListView", "SceneAreaMap/PrepareBattleWindow/PrepareBattleDialog/PrepareBattleDialog",
        "SceneBattle/UI_Money/UIBattleMoney", "SceneRaidResult/DialogRaidResult", "SceneMap/bt_zodiac/MenuButtonZodiac",
        "SceneMap/Place_2/MenuButton.m_nButton=1", "SceneMap/Place_3/MenuButton.m_nButton=2", "SceneMap/Place_4/MenuButton.m_nButton=3",
        "SceneMap/Place_5/MenuButton.m_nButton=4", "SceneMap/Place_6/MenuButton.m_nButton=5", "SceneMap/Place_7/MenuButton.m_nButton=6",
        "SceneMap/Place_8/MenuButton.m_nButton=7", "SceneMap/Place_9/MenuButton.m_nButton=8", "SceneMap/Place_10/MenuButton.m_nButton=9",
        "SceneAreaMap/Canvas/adjust/TreasureBar/guage_1/Guage", "SceneAreaMap/Canvas/adjust/TreasureBar/guage_2/Guage",
        "SceneAreaMap/Canvas/adjust/TreasureBar/guage_3/Guage",
        // a chest's claim dialog: its row of three reward slots, each with its stars
        "UI/areaMap/TreasureClaimDialog/DLG/items_3/item_1/star/StarShow", "UI/areaMap/TreasureClaimDialog/DLG/items_3/item_2/star/StarShow",
        "UI/areaMap/TreasureClaimDialog/DLG/items_3/item_3/star/StarShow",
        "SceneShop/ShopDialog", "SceneShop/bottom_bar/bt_usable/HudInput", "SceneShop/bottom_bar/bt_equipment/HudInput",
        "SceneShop/bottom_bar/bt_material/HudInput", "SceneShop/bottom_bar/bt_gam_and_coin/HudInput", "SceneShop/bottom_bar/bt_extra/HudInput",
        "SceneSelectHeroForTest/char_select/CharSelectionForTest",
        // the test account scene's options, each a toggle on its canvas
        "SceneAccount/Canvas/Toggle_Eng/Toggle", "SceneAccount/Canvas/Toggle_Thai/Toggle", "SceneAccount/Canvas/Toggle/Toggle",
        "SceneAccount/Canvas/Toggle_AllowDebug/Toggle", "SceneAccount/Canvas/Toggle_res_low/Toggle", "SceneAccount/Canvas/Toggle_res_med/Toggle",
        "SceneAccount/Canvas/Toggle_res_hi/Toggle", "SceneAccount/Canvas/Toggle_res_ultra/Toggle",
        "SceneGuild/GuildLandingSelector/dialog_guild_not_join/bottom_bar/bt_join/HudInput",
        "SceneGuild/GuildLandingSelector/dialog_guild_not_join/bottom_bar/bt_create/HudInput",
        "SceneGuild/GuildLandingSelector/dialog_guild_not_join/dlg_create/GuildCreate",
        "SceneGuild/GuildLandingSelector/dialog_guild_joined/bottom_bar/bt_info/HudInput",
        "SceneGuild/GuildLandingSelector/dialog_guild_joined/bottom_bar/bt_member/HudInput",
        "SceneGuild/GuildLandingSelector/dialog_guild_joined/bottom_bar/bt_request/HudInput",
        "SceneGuild/GuildLandingSelector/dialog_guild_joined/bottom_bar/bt_quest/HudInput",
        "SceneGuild/GuildLandingSelector/dialog_guild_joined/bottom_bar/bt_shop/HudInput",
        "SceneGuild/GuildLandingSelector/dialog_guild_joined/dlg_guild_quest/bottom_bar/bt_guild_daily/HudInput",
        "SceneGuild/GuildLandingSelector/dialog_guild_joined/dlg_guild_quest/bottom_bar/bt_guild_weekly/HudInput",
        // the options window's avatar list and language selector are off until their buttons show them
        "UI/optionSetting/option_setting/avatar_dialog_list/active=false", "UI/optionSetting/option_setting/lang_selector/active=false",
        // its account tab's name label shows the player's name
        "UI/optionSetting/option_setting/DLG/tab_account/text_user_name_show/ShowGameDataText.strType=player_name",
        "UI/optionSetting/vip_dialog_list/VipListBox", "UI/dialog/GameDialogPlayerLevelUp/PlayerLevelUpBonus",
        // an item icon's stars sit on its picture, as on every other icon
        "Prepare/itemIcon/Icon/star/StarShow",
        "Prepare/craft_dialog/PrepareCraftDialog", "Prepare/craft_dialog/craft_dlg/InventoryCraftDialog",
        "Prepare/craft_dialog/craft_detail/InventoryCraftDetail", "UI/inventory/craft_box/InventoryCraftItem",
        "UI/inventory/crafting_box/InventoryCraftingItem", "Prepare/craft_dlg_shortcut_item/CraftDialogShortcutItem",
        "UI/underworld/UnderWorldBar/UnderWorldListItem", "UI/zodiac/ZodiacStageBar/ZodiacStageListItem", "UI/SummonItem/summon_bar/ZodiacStoneBar",
        "UI/chat/ChatBox/DLG/bottom_bar/bt_tab_normal/HudInput", "UI/chat/ChatBox/DLG/bottom_bar/bt_tab_guild/HudInput",
        "UI/chat/chat_item_list/ChatUIListItem",
        // the chat's scroll view is six rows tall: its rows start at its top, where its content rests (the origin, as
        // limit_top and list_item stand), and wrap a row past its top or a row below its foot (limit_bottom)
        "UI/chat/ChatBox/DLG/Scroll View/size=100,600", "UI/chat/ChatBox/DLG/Scroll View/Viewport/size=100,600",
        "UI/chat/ChatBox/DLG/Scroll View/limit_bottom/position=0,-700",
        "UI/guild/dialog_guild_upgrade/DLG/bottom_bar/bt_buff/HudInput", "UI/guild/dialog_guild_upgrade/DLG/bottom_bar/bt_material/HudInput",
        "UI/guild/dialog_guild_upgrade/DLG/bottom_bar/bt_upkeep/HudInput",
        "UI/guild/dialog_guild_upgrade/DLG/dialog_buff/buffSlot/BuffSlotBtGroup/bt_buffSlot_1/HudInput",
        "UI/guild/dialog_guild_upgrade/DLG/dialog_buff/buffSlot/BuffSlotBtGroup/bt_buffSlot_2/HudInput",
        "UI/guild/dialog_guild_upgrade/DLG/dialog_buff/buffSlot/BuffSlotBtGroup/bt_buffSlot_3/HudInput",
        "UI/guild/dialog_guild_upgrade/DLG/dialog_buff/buffSlot/BuffSlotBtGroup/bt_buffSlot_4/HudInput",
        "UI/guild/dialog_guild_upgrade/DLG/dialog_buff/dialog_change_buff/buff_type/bt_buffSlot_1/HudInput",
        "UI/guild/dialog_guild_upgrade/DLG/dialog_buff/dialog_change_buff/buff_type/bt_buffSlot_2/HudInput",
        // the upgrade dialog opens on its buff tab: the material tab is off until it is chosen
        "UI/guild/dialog_guild_upgrade/DLG/dialog_material/active=false",
        "Camera/arenaStart_cam/CameraAnimation", "SceneBattle/CenematicCam/camLock/CameraAnimation", "SceneBattleS/CenematicCam/camLock/CameraAnimation",
        "area_field/areaPos/areaSpot_1/HudInput", "area_field/areaPos/areaSpot_2/HudInput", "area_field/areaPos/areaSpot_3/HudInput",
        "SceneZodiac/ZodiacPrepareBattleWindows/PrepareBattleDialog/PrepareBattleDialog.m_bZodiacMode=true",
        "SceneUnderWorld/UnderWorldPrepareBattleWindows/PrepareBattleDialog/PrepareBattleDialog.m_bUnderWorldMode=true",
        "SceneAreaMap/PrepareBattleWindow/PrepareBattleDialog/TeamList/PrepareTeamList.m_bPrepareBattleMode=true",
        "Prepare/CharacterManage/CharacterEquipment/EquipmentBox_Remove/EquipmentDetailWindows.m_bForRemove=true",
        "UI/popUp/popUp_arena_defeat/ArenaVictoryDLG.m_nMode=1", "SceneEditScript/SceneEditScript.strNameChar=he001_arin",
        // the script editor's dummy stands six units off the character, for a skill to run to
        "SceneEditScript/pos_mon/position=6,0",
        "Prepare/Enhance_result/EnhanceResult.m_Effect=effect_0,effect_1,effect_2,effect_3,effect_4,effect_5",
        "UI/popUp/popUp_player/popup/popUp_playerLV/bt_ok/bt_ok/tag=alway", "UI/popUp/popUp_quest/popup/popUp_quest/bt_ok/bt_ok/tag=alway",
        "UI/popUp/popUp_herolevelmax/popup/popUp_herolevelmax/bt_ok/bt_ok/tag=alway",
        "UI/offer/offerPopup/OfferDialog", "UI/offer/offerPopup/popup/popUp_offerDialog/bt_close/bt_close/tag=alway",
        "UI/offer/offerPopup/popup/popUp_offerDialog/offerImages_1/bt_buy/tag=alway",
        "UI/offer/offerPopup/popup/popUp_offerDialog/offerImages_2/bt_buy/tag=alway",
        "UI/offer/offerPopup/popup/popUp_offerDialog/offerImages_3/bt_buy/tag=alway",
        "SceneLibrary/library_heroes/sort_box/sort_rank/HudInput", "SceneLibrary/library_heroes/sort_box/sort_name/HudInput",
        "SceneLibrary/library_heroes/sort_box/sort_race/HudInput", "SceneLibrary/library_heroes/sort_box/sort_atk type/HudInput",
        // the hero list's and the fusion list's sort boxes: a button for each sort that the heroes' comparer
        // takes (SortAbleArrayList; "elm" goes round the elements), each named by its sort
        "Prepare/CharacterListPage/HeroList/sort_box/new/HudInput", "Prepare/CharacterListPage/HeroList/sort_box/lv/HudInput", "Prepare/CharacterListPage/HeroList/sort_box/rank/HudInput",
        "Prepare/CharacterListPage/HeroList/sort_box/name/HudInput", "Prepare/CharacterListPage/HeroList/sort_box/hp/HudInput", "Prepare/CharacterListPage/HeroList/sort_box/elm/HudInput",
        "Prepare/CharacterListPage/HeroList/sort_box/limit/HudInput", "Prepare/CharacterListPage/HeroList/sort_box/race/HudInput", "Prepare/CharacterListPage/HeroList/sort_box/atk type/HudInput",
        "Prepare/CharacterManage/TabFusion/fusionlist/sort_box/new/HudInput", "Prepare/CharacterManage/TabFusion/fusionlist/sort_box/lv/HudInput", "Prepare/CharacterManage/TabFusion/fusionlist/sort_box/rank/HudInput",
        "Prepare/CharacterManage/TabFusion/fusionlist/sort_box/name/HudInput", "Prepare/CharacterManage/TabFusion/fusionlist/sort_box/hp/HudInput", "Prepare/CharacterManage/TabFusion/fusionlist/sort_box/elm/HudInput",
        "Prepare/CharacterManage/TabFusion/fusionlist/sort_box/limit/HudInput", "Prepare/CharacterManage/TabFusion/fusionlist/sort_box/race/HudInput", "Prepare/CharacterManage/TabFusion/fusionlist/sort_box/atk type/HudInput",
        "SceneInventory/main_dlg/bt_multi_sell/VisittFriendControll",
        // the inventory's sort menu of usable items and materials, its rank button (InventoryDialog takes the
        // sort from the last part of the name)
        "SceneInventory/main_dlg/sort_list_usable_material/sort_list_RANK/HudInput",
        // the library's item detail: four and five material slots, and a slot for each of the three
        // equipment types of an item set; the rows are off until an item's materials call for one
        "UI/library/libItemDetail/craft_show/show_4/active=false", "UI/library/libItemDetail/craft_show/show_5/active=false",
        "UI/library/libItemDetail/craft_show/show_4/item_1/IconGameItemData", "UI/library/libItemDetail/craft_show/show_4/item_2/IconGameItemData",
        "UI/library/libItemDetail/craft_show/show_4/item_3/IconGameItemData", "UI/library/libItemDetail/craft_show/show_4/item_4/IconGameItemData",
        "UI/library/libItemDetail/craft_show/show_5/item_1/IconGameItemData", "UI/library/libItemDetail/craft_show/show_5/item_2/IconGameItemData",
        "UI/library/libItemDetail/craft_show/show_5/item_3/IconGameItemData", "UI/library/libItemDetail/craft_show/show_5/item_4/IconGameItemData",
        "UI/library/libItemDetail/craft_show/show_5/item_5/IconGameItemData",
        "UI/library/libItemDetail/item_set_show/item_set_item_icon/item_1/IconGameItemData",
        "UI/library/libItemDetail/item_set_show/item_set_item_icon/item_2/IconGameItemData",
        "UI/library/libItemDetail/item_set_show/item_set_item_icon/item_3/IconGameItemData", "SceneBattle/action_time/ShowGameDataText.strType=action_time_countdown",
        "UI/arena/ArenaMatchingBox/DLG/bt_refresh/text_time/ShowGameDataText.strType=arena_refresh_countdown",
        "UI/arena/ArenaRankBarWeek/ArenaRankBar", "UI/arena/ArenaRankBarLegend/ArenaRankBar", "UI/arena/ArenaRankGuildBarWeek/ArenaRankGuildBar",
        "UI/arena/ArenaRankGuildBarLegend/ArenaRankGuildBar", "UI/guild/ArenaGuildRewardBar/GuildArenaRewardBar",
        "UI/popUp/popUp_arena_victory/popUp_playerLV/bt_ok/text_time/ShowGameDataText.strType=arena_popup_countdown",
        "UI/popUp/popUp_arena_defeat/popUp_playerLV/bt_ok/text_time/ShowGameDataText.strType=arena_popup_countdown",
        // the battle's skill bar at the screen's foot, below the line under which a touch is the bar's, its
        // buttons side by side (the hover picks the nearest)
        "SceneBattle/Skill_Interface/position=0,-4", "SceneBattle/ui_skill_lock/position=0,-3",
        "SceneBattle/Skill_Interface/skill3D_1/position=-3,0", "SceneBattle/Skill_Interface/skill3D_2/position=-1.5,0",
        "SceneBattle/Skill_Interface/skill3D_4/position=1.5,0",
        "SceneBattle/Skill_Interface/skill3D_5/position=3,0", "SceneBattle/Skill_Interface/skill3D_guard/position=-4.5,0",
        "SceneBattle/Skill_Interface/skill3D_item/position=4.5,0", "SceneBattle/Skill_Interface/skill_burst/position=6,0",
        // the nationality list scrolls in a frame that shows a row and a bit of it
        "UI/optionSetting/NationalitySelectorBox/m_listDrag/Drag.m_startPos=drag_start",
        "UI/optionSetting/NationalitySelectorBox/m_listDrag/Drag.m_areaDragRef1=drag_top",
        "UI/optionSetting/NationalitySelectorBox/m_listDrag/Drag.m_areaDragRef2=drag_bottom",
        "UI/optionSetting/NationalitySelectorBox/drag_top/position=-2,0.1", "UI/optionSetting/NationalitySelectorBox/drag_bottom/position=2,-1.1",
        // the fusion slots take a tap by their rect, so a filled one (its backdrop made clear under the hero's icon) opens its material
        "Prepare/CharacterManage/TabFusion/FusionSlot/Slot_1/HudInput.m_bIsRectOnly=true", "Prepare/CharacterManage/TabFusion/FusionSlot/Slot_2/HudInput.m_bIsRectOnly=true",
        "Prepare/CharacterManage/TabFusion/FusionSlot/Slot_3/HudInput.m_bIsRectOnly=true", "Prepare/CharacterManage/TabFusion/FusionSlot/Slot_4/HudInput.m_bIsRectOnly=true",
        // the inventory scene holds its belt dialog, which the project's script execution order starts before the
        // inventory dialog (whose start greys the belt out on a friend's visit)
        "SceneInventory/belt_dlg/InventoryBeltDialog", "ExecutionOrder/InventoryBeltDialog=-1",
        // the guild's introduction field ends its edit into the info dialog, which offers to save a changed one
        "SceneGuild/GuildLandingSelector/dialog_guild_joined/dlg_guild_info/input_field/Dialog/input_FieldIntroduction/InputField.onEndEdit=GuildLandingSelector/dialog_guild_joined/dlg_guild_info/GuildInfoDialog.CBDoneEdit",
    };
}
