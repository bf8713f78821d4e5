/*
 * Runs the character-list scene by linking a list page and a management panel through callbacks.
 * Choosing an entry in the list opens the panel for that character, and hiding the panel shows the
 * list again. If asset bundles are not ready, Start returns before any of this is set up.
 */
using System;
using UnityEngine;

public class SceneCharacter : SceneManage
{
	private CharacterListPage m_CharPage;

	private CharacterManage m_CharManage;

	private int m_nState = -1;

	public SceneCharacter()
	{
	}

	public override void Start()
	{
		base.Start();
		if (!ABLoader.IsReady())
		{
			return;
		}
		GameObject goCharManage = base.transform.Find("CharacterManage").gameObject;
		GameObject goCharPage = base.transform.Find("CharacterListPage").gameObject;
		this.m_CharPage = goCharPage.GetComponent<CharacterListPage>();
		this.m_CharManage = goCharManage.GetComponent<CharacterManage>();
		this.m_CharManage.m_cbHide = new Action(this.CBCharmanageHide);
		this.m_CharPage.SetCharSelectCallBabk(new Action<int>(this.CBCharSelectID));
		// A static ID above -1 opens the management panel for that character straight away. The
		// default of -1 hides the panel instead.
		if (SceneCharacter.m_currentCharManageID > -1)
		{
			this.m_CharPage.ShowCharManageFromTeamSelect(SceneCharacter.m_currentCharManageID);
		}
		else
		{
			this.m_CharManage.Hide();
		}
		StoryRuntime.Get().RunStory();
	}

	protected override void Update()
	{
		base.Update();
		if (!ABLoader.IsReady() || !SceneManage.IsReady())
		{
			return;
		}
		if (this.m_nState == -1)
		{
			this.m_nState = 0;
		}
		StoryRuntime.Get().Update();
	}

	private void CBCharmanageHide()
	{
		this.m_CharPage.Show();
	}

	private void CBCharSelectID(int nId)
	{
		// nId is used directly as an index into the game's character list, and the entry is cast
		// to CharacterSlot.
		CharacterSlot iListData = (CharacterSlot)GamePlay.data.CharList.CharacterList[nId];
		this.m_CharManage.Show(iListData, false, 0);
	}

	internal static int m_currentCharManageID = -1;
}
