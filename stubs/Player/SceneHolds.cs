// Engine stand-in: what the game's scene files held beside each scene's controller, as the Player
// registers it (the tests, which start the game as the Player does, compile this file too).
static class SceneHolds
{
    // every scene of the game holds a SceneManage (fades, sound, loading) beside its controller;
    // "Scene/Behaviour": what one scene holds beside it ("Scene/path/Behaviour": on an object in it)
    public static readonly string[] Paths =
    {
        "SceneManage",
        "SceneInventory/InventoryDialog", "SceneLibrary/LibraryDlg", "SceneLibrary/library_heroes/LibHeroListView",
        "SceneLibrary/library_item/LibItemListView", "SceneLibrary/library_arcane/LibArcaneListView",
        "SceneLibrary/library_story/LibStoryListView", "SceneAreaMap/PrepareBattleWindow/PrepareBattleDialog/PrepareBattleDialog",
        "SceneBattle/UI_Money/UIBattleMoney", "SceneRaidResult/DialogRaidResult", "SceneMap/bt_zodiac/MenuButtonZodiac",
        "SceneAreaMap/Canvas/adjust/TreasureBar/guage_1/Guage", "SceneAreaMap/Canvas/adjust/TreasureBar/guage_2/Guage",
        "SceneAreaMap/Canvas/adjust/TreasureBar/guage_3/Guage",
    };
}
