/*
 * Emblem picker dialog: a grid of 49 cells, 7 per row, in which each cell is a GuildEmblem showing
 * emblem ItemId + 1, plus a preview emblem that changes on each tap. SetStartUp has to run before
 * SubStart, which copies the starting id into the current selection. The back button passes the
 * chosen id and a changed flag to the callback and then destroys the dialog.
 */
using UnityEngine;

public class GuildIconDialogList : GameListView 
{
	private HudInput m_btBack;
	private GuildEmblem m_currentGuildIcon;
	private int m_nOldPicId;
	private int m_nCurrentPicId;
	System.Action<int,bool> m_actDoneCallBack;
	
	override protected void SubStart()
	{  
		m_nDataCount = 49;
		m_nNumColInRow = 7;
		m_fOffsetX = 0.1f;
		m_fOffsetY = 0.3f;
		
		m_nCurrentPicId = m_nOldPicId;
		
		transform.Find("guild_back").GetComponent<HudInput>().SetMouseUpCallback(OnBack);
		m_currentGuildIcon = transform.Find("guild_pic").GetComponent<GuildEmblem>();
		
		InitItem(true);
	}
	
	public void SetStartUp(int PicId , System.Action<int,bool> doneCallBack)
	{
		m_nOldPicId = PicId;
		m_actDoneCallBack = doneCallBack;
	}
	
	public override void UpdateListItem(GameListItem goList)
   	{
		// Extra item in list will be remove when out of range
		if(goList.ItemId >= m_nDataCount  || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);
			goList.GetComponent<HudInput>().m_Drag = m_Drag;
			goList.GetComponent<HudInput>().SetMouseUpCallback(OnIconClick);
			GuildEmblem guildIcon = goList.GetComponent<GuildEmblem>();
			
			
			// List items are 0-based and emblem ids are 1-based, so ItemId 0 shows emblem 1 and
			// ItemId 48 shows emblem 49.
			guildIcon.m_guildIconId = goList.ItemId + 1;
			
			guildIcon.ShowGuildIconPic();
		}
	}
	
	void OnBack(GameObject go)
	{
		// Compares only the first and last ids: picking emblem 5 and then going back to the
		// starting emblem 3 reports false.
		bool bChangedPicId = ! (m_nOldPicId == m_nCurrentPicId);
		if(m_actDoneCallBack != null)
		{
			m_actDoneCallBack(m_nCurrentPicId,bChangedPicId);
		}
		
		GameObject.Destroy(gameObject);
	}
	
	void OnIconClick(GameObject go)
	{
		GameListItem goList = go.GetComponent<GameListItem>();
		
		// Uses the same +1 mapping as UpdateListItem, so the preview matches the tapped cell.
		m_nCurrentPicId =  goList.ItemId + 1;

		m_currentGuildIcon.m_guildIconId = m_nCurrentPicId;
		
		m_currentGuildIcon.ShowGuildIconPic();
	}
	
	public override GameObject GetListItem()
	{
		GameObject result = (GameObject) Instantiate(Resources.Load("icon/playerIcon/guild_pic_icon")) ;
		result.transform.localScale = m_Drag.ItemStartScale();
		return result;
	}
	
	override public void SetLayer(int nLayer)
	{
		// Set Layer default mask reset stencil for all child item.
		GameUtil.ChangeLayers(nLayer,gameObject);

		// After the whole tree is set to nLayer, these four named subtrees move up one layer to
		// nLayer + 1.
		GameUtil.ChangeLayers(nLayer+1,transform.Find("list").gameObject);
		GameUtil.ChangeLayers(nLayer+1,transform.Find("bgFrameMask").gameObject);
		GameUtil.ChangeLayers(nLayer+1,transform.Find("guild_back").gameObject);
		GameUtil.ChangeLayers(nLayer+1,transform.Find("guild_pic").gameObject);
	}
}
