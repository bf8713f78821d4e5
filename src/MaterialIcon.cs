/*
 * Shows an item's sprite with its owned and required counts. It hides the icon when no item is
 * given and colours the count red when the player owns fewer than needed.
 */
using UnityEngine;

public class MaterialIcon : MonoBehaviour {
	SpriteRenderer m_sprItem;
	TypogenicText m_textNum;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetItem(GameItemData itm, int nUse)
	{
		if (itm == null)
		{
			gameObject.SetActive(false);
			return;
		}
		else
		{
			gameObject.SetActive(true);
		}
		int iHave = GamePlay.data.Player.GetItemCountFromGameItemData(itm);
		m_sprItem = GetComponent<SpriteRenderer>();
		// Components are looked up on each call, and a child named "text" must exist.
		m_textNum = transform.Find("text").GetComponent<TypogenicText>();
		m_textNum.Text = string.Empty + iHave + " / " + nUse;
		m_sprItem.sprite = itm.GetItemSprite();
		if (iHave < nUse)
		{
			m_textNum.ColorBottomLeft = Color.red;
		}
		else
		{
			m_textNum.ColorBottomLeft = Color.white;
		}
	}
}
