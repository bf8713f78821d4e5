using UnityEngine;
using Xunit;

// Friends, guild and chat, reached from the home screen as the player reaches them, against the
// server stand-in.
public class SocialTests
{
	// from the world map back home, where the friend, guild and chat buttons are
	static void Home()
	{
		GameRun.ToMap();
		Assert.True(EngineLoop.Send("SceneMap", "OnButtonBack"));
		GameRun.Until(() => EngineLoop.SceneName == "ScenePrepareS" && !SceneManage.m_bShowFadeIn);
	}

	static void Send(string strPath, string strMethod, string strArg = null) => Assert.True(EngineLoop.Send(strPath, strMethod, strArg), "nothing at " + strPath + " has " + strMethod);

	static string Text(string strPath) => EngineLoop.Find(strPath)?.GetComponent<TypogenicText>()?.Text;

	static void ToFriends()
	{
		Home();
		Send("ScenePrepareS/main_obj/PlayerConsole", "OnBTClick", "bt_friend");
		GameRun.Until(() => EngineLoop.SceneName == "SceneFriend" && !SceneManage.m_bShowFadeIn);
	}

	[Fact]
	public void FriendListSendsAPointAndVisitsAFriend()
	{
		ToFriends();
		GameRun.Tap("friend_dialog/DLG/page_friend/bt_friend_list");
		GameRun.Until("friend_list_box(Clone)");
		// the box's opening animation ends by asking for the list
		Send("friend_list_box(Clone)", "dlgReady");
		GameRun.Until("list_0/player_info/text_name");
		Assert.Equal("Rook Vale", EngineLoop.Find("list_0/player_info/text_name").GetComponent<TextMesh>().text);
		Assert.Equal("1/20", Text("friend_list_box(Clone)/DLG/bg/text_friendslot"));

		// a point a day: once sent, the reply turns the friend's send button off
		GameRun.Tap("list_0/bt_send");
		GameRun.Until("GameDialog(Clone)");
		Assert.Equal("SUCCESS", Text("GameDialog(Clone)/DLG/dialog/header"));
		EngineLoop.Wait(0.1f);
		Assert.False(EngineLoop.Find("list_0/bt_send").GetComponent<Collider2D>().enabled);
		GameRun.Ok("GameDialog(Clone)");

		// the friend's home opens over the friends scene, which waits hidden until it is left
		GameRun.Tap("list_0/bt_visit");
		GameRun.Until("ScenePrepareF/main_obj/PlayerConsole/playerConsole/PlayerName");
		Assert.Null(EngineLoop.Find("SceneFriend"));
		Assert.Equal("Rook Vale", EngineLoop.Find("ScenePrepareF/main_obj/PlayerConsole/playerConsole/PlayerName").GetComponent<TextMesh>().text);
		Assert.True(GamePlay.s_bVisitFriendMode);
		// the friend's team (here the player's own, as the visit reply sends none) stands first
		GameRun.Until(() => Text("ScenePrepareF/main_obj/star_3") != null);
		EngineLoop.Wait(0.1f);
		Send("ScenePrepareF", "OnButtonClick", "bt_back");
		GameRun.Until("SceneFriend");
		Assert.Null(EngineLoop.Find("ScenePrepareF"));
		Assert.False(GamePlay.s_bVisitFriendMode);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ChatJoinsTheFirstRoomAndShowsWhatIsSaid()
	{
		GameRun.ToMap();
		// what the chat's prefabs hold: the box's two room tabs and the message row's behaviour
		GameObject.Find("SceneMap/ChatBox/DLG/bottom_bar/bt_tab_normal");
		GameObject.Find("SceneMap/ChatBox/DLG/bottom_bar/bt_tab_guild");
		((GameObject)Resources.Load("UI/chat/chat_item_list")).AddComponent<ChatUIListItem>();

		GameRun.Until(() => !SceneManage.m_bShowFadeIn);
		GameRun.Tap("SceneMap/PlayerConsole/bt_chat");
		// log-in, the room list, the first room joined and its welcome
		GameRun.Until(() => socketmanager.getLatedMsg()?.text == "Welcome to the chat room");
		Assert.True(EngineLoop.Type("ChatBox/DLG/InputField", "hello there"));
		Assert.Equal("", EngineLoop.Find("ChatBox/DLG/InputField").GetComponent<UnityEngine.UI.InputField>().text);
		// the room hands the line back to everyone in it, the sayer too; the list scrolls to it
		GameRun.Until(() => EngineLoop.Dump("ChatBox/DLG/Scroll View").Contains("[Mira Stone]</color> : hello there\""));
		Assert.Equal("hello there", socketmanager.getLatedMsg().text);

		GameRun.Tap("ChatBox/DLG/bt_close");
		GameRun.Until(() => EngineLoop.Find("ChatBox") == null);
		Assert.Empty(EngineLoop.Errors);
	}
}
