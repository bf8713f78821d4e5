/*
 * Fills an item icon with its name, a count shown as "X n", its sprite and its stars. Both the
 * name and the count can be blanked out.
 */
using UnityEngine;

public partial class IconGameItemData : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetGameItemData(GameItemData gItem, int nNum, bool bShowName=true, bool bShowNum=true)
	{
		// The child components are looked up again on every call.
		m_text_name = transform.Find("text_name").GetComponent<TypogenicText>();
		m_text_num = transform.Find("text_num").GetComponent<TypogenicText>();
		m_icon = transform.Find("Icon").GetComponent<SpriteRenderer>();
		m_star = transform.Find("star").GetComponent<StarShow>();
		
		if(bShowNum)
		{
			m_text_num.Text="X "+nNum;
		}
		else
		{
			m_text_num.Text= string.Empty;
		}
		
		if(bShowName)
		{
			// The name is shown in upper case.
			m_text_name.Text=gItem.Title.ToUpper();
		}
		else
		{
			m_text_name.Text = string.Empty;
		}
		
		m_icon.sprite=gItem.GetItemSprite();
		m_star.ShowStar(gItem.Star());
	}	
}
