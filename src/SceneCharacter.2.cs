/*
 * Sets up the character screen by wiring the character list page and the management panel so each
 * opens the other. Selecting an id in the list opens the panel, and closing the panel shows the
 * list again. A static id carried across scene loads decides whether the panel opens straight
 * away.
 */
using UnityEngine;

public partial class SceneCharacter : SceneManage
{
	/// <summary>
	/// Static, so it survives scene reloads; any value above -1 makes Start open the management
	/// panel for that id instead of hiding it.
	/// </summary>
	private static int m_currentCharManageID = -1;
	public SceneCharacter()
	{
		m_nState = -1;
	}
	public override void Start()
	{
		base.Start();
		if (!ABLoader.IsReady())
		{
			return;
		}
		GameObject goCharManage = transform.Find("CharacterManage").gameObject;
		GameObject goCharListPage = transform.Find("CharacterListPage").gameObject;
		m_CharPage = goCharListPage.GetComponent<CharacterListPage>();
		m_CharManage = goCharManage.GetComponent<CharacterManage>();
		m_CharManage.m_cbHide = CBCharmanageHide;
		m_CharPage.SetCharSelectCallBabk(CBCharSelectID);
		if (m_currentCharManageID > -1)
		{
			m_CharPage.ShowCharManageFromTeamSelect(m_currentCharManageID);
		}
		else
		{
			m_CharManage.Hide();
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
		// Moves from -1 to 0 only on the first frame where both loaders report ready.
		if (m_nState == -1)
		{
			m_nState = 0;
		}
		StoryRuntime.Get().Update();
	}

	private void CBCharmanageHide()
	{
		m_CharPage.Show();
	}

	private void CBCharSelectID(int nId)
	{
		// nId indexes the save's character list directly and is cast to CharacterSlot.
		CharacterSlot chSlot = (CharacterSlot)GamePlay.data.CharList.CharacterList[nId];
		m_CharManage.Show(chSlot, false, 0);
	}
}
