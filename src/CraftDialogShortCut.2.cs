/*
 * Shows a craft item's header and one row per stage that can drop it, and sends the player to that
 * stage's scene when its go button is pressed. UpdateData reads the item, fills the stage array
 * and a matching array of difficulty codes, and sets the row count. The list view asks for rows
 * through GetListItem and fills each one in UpdateListItem by its ItemId. Each row gets
 * OnBtGoClick as its callback, and the row's ItemId is used again as an index into the same stage
 * array.
 */
using UnityEngine;

public partial class CraftDialogShortCut : GameListView {

	protected override void SubStart()
	{
		m_btClose = transform.Find("bt_close").GetComponent<HudInput>();
		
		m_btClose.SetMouseUpCallback(delegate(GameObject go){	Destroy(this.gameObject);	});
		
		InitItem(true);
	}
	
	public override void UpdateListItem(GameListItem goList)
	{
		// A row whose ItemId falls outside 0 to m_nDataCount - 1 is hidden rather than filled,
		// because the list can hold more rows than there are stages.
		if(goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
			return;
		}
		
		goList.gameObject.SetActive(true);
		
		CraftDialogShortcutItem cs = goList.GetComponent<CraftDialogShortcutItem>();
		// Both arrays come from UpdateData and share one index, so row i gets stage i together
		// with the difficulty codes for stage i.
		cs.SetData(m_allStageDrop[goList.ItemId], m_allDiffStageDrop[goList.ItemId], OnBtGoClick);
	}
	
	public override GameObject GetListItem()
	{
		GameObject go = Instantiate(Resources.Load("Prepare/craft_dlg_shortcut_item") as GameObject) as GameObject;
		
		return go;
	}
	
	public override void SetLayer(int nLayer)
	{
		// The root keeps nLayer, and the list, mask and close button are moved to nLayer + 1.
		GameUtil.ChangeLayers(nLayer,this.gameObject);
		GameUtil.ChangeLayers(nLayer+1,transform.Find("list").gameObject);
		GameUtil.ChangeLayers(nLayer+1,transform.Find("bgFrameMask").gameObject);
		GameUtil.ChangeLayers(nLayer+1,transform.Find("bgFrameMask").gameObject);
		GameUtil.ChangeLayers(nLayer+1,transform.Find("bt_close").gameObject);
	}
	
	private void OnBtGoClick(int nId)
	{
		// Adventure-zone stages open the area map once the current map and stage are set from the
		// stage's map ID. Any other zone goes straight to the underworld scene.
		if(m_allStageDrop[nId].m_ownerMap.m_ownerZone.NAME.Contains("Adventure"))
		{
			ScenePrepareS.ClearCacheChar();
			HeroDataBase.CalZoneIDMapIDStageIDFromMapID(int.Parse(m_allStageDrop[nId].MapID));
			GamePlay.data.SetLastStageInMap(GamePlay.data.CurrentMapId,GamePlay.data.CurrentStageId);
			
			
			// s_bRetry is true only when the stage has at least one star at its map's current
			// difficulty.
			if( m_allStageDrop[nId].GetStarEachDiff( m_allStageDrop[nId].m_ownerMap.m_nCurrentDifficult) > 0)
				SceneAreaMap.s_bRetry = true;
			else
				SceneAreaMap.s_bRetry = false;
			
			SceneManage.SetNextSceneNameFade("SceneAreaMap",false,false);
		}
		else
			SceneManage.SetNextSceneNameFade("SceneUnderworld",false,false);
	}
	
	public void UpdateData(GameItemData gameItem)
	{
		m_gameItem = gameItem;
		
		m_allStageDrop = gameItem.GetAllStageDrop();
		
		// When GetAllStageDrop returns null, the count and both arrays keep their earlier values,
		// but the header below is still filled.
		if(m_allStageDrop != null)
		{
			m_nDataCount = m_allStageDrop.Length;
			
			m_nNumColInRow = 1;
			
			m_fOffsetY = 0.1f;
			
			m_allDiffStageDrop = new string[m_nDataCount];
			
			for(int ii = 0;ii < m_allStageDrop.Length;ii++)
			{
				// Each entry holds the difficulty codes for the item at that stage, which
				// CraftDialogShortcutItem.SetData splits on '_'.
				m_allDiffStageDrop[ii] = m_allStageDrop[ii].GetDiffThatItemDroped(m_gameItem);
			}
			
		}
		
		TypogenicText title = transform.Find("craft_header/text_name").GetComponent<TypogenicText>();
		TypogenicText detail = transform.Find("craft_header/text_detail").GetComponent<TypogenicText>();
		
		SpriteRenderer sprRIcon = transform.Find("craft_header/img_pic").GetComponent<SpriteRenderer>();
		StarShow star = transform.Find("craft_header/img_pic/star").GetComponent<StarShow>();
		
		star.ShowStar(gameItem.Star());
		
		sprRIcon.sprite = m_gameItem.GetItemSprite();
		
		title.Text = m_gameItem.Title.ToUpper();
		
		detail.Text = m_gameItem.Desc;
	}
}
