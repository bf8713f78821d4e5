/*
 * Lists every stage that drops a given item, one row per stage, and sends the player to a scene
 * for the stage picked. UpdateData fills two parallel arrays, one of stages and one of difficulty
 * codes with the same index, and sets the row count and the item header. UpdateListItem binds each
 * pooled row by its ItemId into those arrays. A row's go button calls OnBtGoClick with that index,
 * and the stage's zone name then decides the target scene.
 */
using UnityEngine;

public class CraftDialogShortCut : GameListView {
    GameStage[] m_allStageDrop;
    private string[] m_allDiffStageDrop;
    private HudInput m_btClose;
    private GameItemData    m_gameItem;
	protected override void SubStart () 
	{
        m_btClose = transform.Find("bt_close").GetComponent<HudInput>();
        m_btClose.SetMouseUpCallback((go) =>
        {
            Destroy(gameObject);            
        });
        InitItem(true);
	}
    public override void UpdateListItem( GameListItem goList)
    {
        // Slots whose ItemId falls outside 0 to m_nDataCount - 1 are hidden. For example, with 3
        // drops, slot 3 is hidden. When the drop list was null, UpdateData leaves m_nDataCount
        // unchanged.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        goList.gameObject.SetActive(true);
        CraftDialogShortcutItem goYour = goList.GetComponent<CraftDialogShortcutItem>();
        // The same ItemId indexes both arrays, because UpdateData builds them at equal length.
        goYour.SetData(m_allStageDrop[goList.ItemId],m_allDiffStageDrop[goList.ItemId], OnBtGoClick);
        
    }
    public override GameObject GetListItem()
    {
        GameObject goYour = (GameObject)Instantiate(Resources.Load("Prepare/craft_dlg_shortcut_item"));
        return goYour;
    }
    public override void SetLayer(int nLayer)
    {
        GameUtil.ChangeLayers(nLayer, gameObject);
        // The root takes nLayer, while the list, mask and close button take nLayer + 1.
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("list").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bt_close").gameObject);      
    }

    private void OnBtGoClick(int nId)
    {
        // Zone names are matched with case-sensitive Contains. "Adventure" is tested first, then
        // "ZODIAC", and any other zone goes to the underworld scene.
        if (m_allStageDrop[nId].m_ownerMap.m_ownerZone.NAME.Contains("Adventure"))
        {
            ScenePrepareS.ClearCacheChar();
            // MapID is a string here, and int.Parse throws FormatException if it is not numeric.
            HeroDataBase.CalZoneIDMapIDStageIDFromMapID(int.Parse(m_allStageDrop[nId].MapID));
            // This reads GamePlay.data's current map and stage ids as they stand after the call
            // above.
            GamePlay.data.SetLastStageInMap(GamePlay.data.CurrentMapId, GamePlay.data.CurrentStageId);
			// Retry is on only when the stage already has stars at its map's current difficulty.
			if(m_allStageDrop[nId].GetStarEachDiff(m_allStageDrop[nId].m_ownerMap.m_nCurrentDifficult)>0)
			{
				SceneAreaMap.s_bRetry = true;
			}
			else
			{
				SceneAreaMap.s_bRetry = false;
			}
            SceneManage.SetNextSceneNameFade("SceneAreaMap");
        }
        else if (m_allStageDrop[nId].m_ownerMap.m_ownerZone.NAME.Contains("ZODIAC"))
        {
            SceneManage.SetNextSceneNameFade("SceneZodiac");
        }
        else 
        {
            SceneManage.SetNextSceneNameFade("SceneUnderworld");
        }
    }
    public void UpdateData(GameItemData gameItem)
    {
        m_gameItem = gameItem;
        m_allStageDrop = gameItem.GetAllStageDrop();
        // A null drop list skips the row setup, but the header below is still filled.
        if (m_allStageDrop != null)
        {
            m_nDataCount = m_allStageDrop.Length;
            // The list is laid out as a single column with a 0.1 vertical offset between rows.
            m_nNumColInRow = 1;
            m_fOffsetY = 0.1f;
            m_allDiffStageDrop = new string[m_nDataCount];
            for (int i = 0; i < m_allStageDrop.Length; i++)
            {
                m_allDiffStageDrop[i] = m_allStageDrop[i].GetDiffThatItemDroped(m_gameItem);
            }
        }

        TypogenicText tTitle = transform.Find("craft_header/text_name").GetComponent<TypogenicText>();
        TypogenicText tPickup = transform.Find("craft_header/text_detail").GetComponent<TypogenicText>();
        SpriteRenderer mSprRIcon = transform.Find("craft_header/img_pic").GetComponent<SpriteRenderer>();
        transform.Find("craft_header/img_pic/star").GetComponent<StarShow>().ShowStar(gameItem.Star());
        mSprRIcon.sprite = m_gameItem.GetItemSprite();

       tTitle.Text = m_gameItem.Title.ToUpper();
       tPickup.Text =  m_gameItem.Desc;
    }
}
