/*
 * Runs the friend-list scene and disables the back button while a service call is loading or the
 * dialog does not allow going back. Visiting a friend loads a page additively and hides this scene
 * until a callback brings it back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SceneFriend : SceneManage
{
	private FriendDialog m_dlgFriend;

	public SceneFriend()
	{
	}

	public override void Start()
	{
		base.Start();
		StoryRuntime.Get().RunStory();
		this.m_dlgFriend = GameObject.Find("friend_dialog").GetComponent<FriendDialog>();
		SceneManage.m_bMainSceneInit = true;
		this.m_dlgFriend.m_acOnVisitFriend = new Action(this.OnVisitFriend);
	}

	protected override void Update()
	{
		base.Update();
		// Checked every frame, and the button is looked up by path each time.
		if (CallService.Use(this).IsLoading() || !this.m_dlgFriend.IsCanBack())
		{
			GameObject.Find("UI/bt_back").GetComponent<Button>().enabled = false;
		}
		else
		{
			GameObject.Find("UI/bt_back").GetComponent<Button>().enabled = true;
		}
		StoryRuntime.Get().Update();
	}

	public void OnBTClick(string strMsg)
	{
		if (strMsg.Equals("back"))
		{
			SceneManage.SetNextSceneNameFade("ScenePrepareS", false, false);
		}
	}

	public void OnVisitFriend()
	{
		// Loaded additively so this scene stays in memory while its GameObject is deactivated.
		Application.LoadLevelAdditiveAsync("ScenePrepareF");
		ScenePrepareF.m_acBackFromPrepareFriend = new Action(this.OnClosePrepareFriend);
		base.gameObject.SetActive(false);
	}

	private void OnClosePrepareFriend()
	{
		ScenePrepareS.ClearCacheChar();
		// Makes this scene SceneManage.m_CurScene again before reactivating it.
		SceneManage.m_CurScene = this;
		base.gameObject.SetActive(true);
	}
}
