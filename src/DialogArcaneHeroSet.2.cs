/*
 * Lists, in a grid of four columns, the heroes that an arcane card's condition can yield.
 * SetArcaneData must be called before SubStart. Without it, only the close button is wired and no
 * list is built. SubStart turns the card's hero IDs into character data, and UpdateListItem fills
 * each icon with portrait, stars and name.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class DialogArcaneHeroSet : GameListView {

	internal void SetArcaneData (ArcaneCardData arcData)
	{
		m_arcData = arcData;
	}
	
	protected override void SubStart()
	{
		m_btClose = transform.Find("bt_close").GetComponent<HudInput>();
		
		m_btClose.SetMouseUpCallback(delegate(GameObject go){	Destroy(this.gameObject);	});
		
		// With no card data, the dialog can only be closed.
		if(m_arcData == null)
			return;
		
		m_ListChar = new List<GameCharacterData>();
		//get list hero thatwillcome
		
		m_listHeroID = m_arcData.GetHeroIDFromCondition();
		
		m_fOffsetY = 0.3f;
		
		m_nDataCount = m_listHeroID.Length;
		
		m_nNumColInRow = 4;
		
		for (int ii = 0; ii < m_nDataCount; ii++)
		{
			// Hero IDs are stored with a "he" prefix. IDs that return no character data are left
			// out of m_ListChar.
			GameCharacterData gChardata = HeroDataBase.CharData("he"+m_listHeroID[ii]);
			
			if(gChardata != null)
				m_ListChar.Add(gChardata);
		}
		
		InitItem(true);
	}
	
	public override void UpdateListItem(GameListItem goList)
	{
		
		// Rows whose ItemId falls outside 0 to m_nDataCount - 1 are hidden.
		if( goList.ItemId >= m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
			return;
		}
		
		
		
		goList.gameObject.SetActive(true);
		
		
		goList.GetComponent<SpriteRenderer>().sprite = m_ListChar[goList.ItemId].GetCharIcon();
		goList.GetComponentInChildren<StarShow>().ShowStar( m_ListChar[goList.ItemId].Stars);
		goList.transform.Find("text_name").GetComponent<TypogenicText>().Text = m_ListChar[goList.ItemId].Title;
	
	}
	
	public override GameObject GetListItem()
	{
		GameObject go = Instantiate(Resources.Load("UI/library/iconHero_set") as GameObject) as GameObject;
		
		return go;
	}
	
	public override void SetLayer(int nLayer)
	{
		GameUtil.ChangeLayers(nLayer,this.gameObject);
		// The list, mask and close button go one layer number above the dialog root.
		GameUtil.ChangeLayers(nLayer+1,transform.Find("list").gameObject);
		GameUtil.ChangeLayers(nLayer+1,transform.Find("bgFrameMask").gameObject);
		GameUtil.ChangeLayers(nLayer+1,transform.Find("bt_close").gameObject);
	}
	
}
