/*
 * Friend screen that enables the back button only when allowed and opens a friend's prepare scene
 * on top of itself. While that scene is loaded additively this scene's root is disabled. The
 * registered close callback re-enables the root and makes this scene current again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneFriend : SceneManage
{
	public SceneFriend()
	{
	}

	public override void Start()
	{
		base.Start();
		StoryRuntime.Get().RunStory();
		m_dlgFriend = GameObject.Find("friend_dialog").GetComponent<FriendDialog>();
		SceneManage.m_bMainSceneInit = true;
		m_dlgFriend.m_acOnVisitFriend = OnVisitFriend;
	}

	protected override void Update()
	{
		base.Update();
		// The back button stays disabled while a CallService request is loading or while the
		// dialog refuses going back, and this is re-checked every frame.
		if (CallService.Use(this).IsLoading() || !m_dlgFriend.IsCanBack())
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
			SceneManage.SetNextSceneNameFade("ScenePrepareS");
		}
	}

	public void OnVisitFriend()
	{
		Application.LoadLevelAdditiveAsync("ScenePrepareF");
		// The callback is static on ScenePrepareF, so only the most recently registered scene gets
		// control back.
		ScenePrepareF.m_acBackFromPrepareFriend = OnClosePrepareFriend;
		base.gameObject.SetActive(false);
	}

	private void OnClosePrepareFriend()
	{
		ScenePrepareS.ClearCacheChar();
		SceneManage.m_CurScene = this;
		base.gameObject.SetActive(true);
	}
}
