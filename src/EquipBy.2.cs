/*
 * Fills a small label showing which character has an item equipped: hero icon through
 * ShowDataToUI, name, localized level prefix plus level number, the "equipped by" caption and
 * element sprite, each looked up by child name on every SetData call.
 */
using UnityEngine;

public partial class EquipBy : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
	{
		
	}
	
	// Update is called once per frame
	private void Update ()
	{
		
	}

	public void SetData (CharacterSlot cSlot)
	{
		m_textEquiper = transform.Find ("text_equiper").GetComponent<TypogenicText> ();
		m_textName = transform.Find ("text_name").GetComponent<TypogenicText> ();
		m_textLevel = transform.Find ("text_level").GetComponent<TypogenicText> ();
		m_sprElm = transform.Find ("element").GetComponent<SpriteRenderer> ();

		cSlot.ShowDataToUI (transform.Find ("iconHero"));

		m_textName.Text = cSlot.UnitName;
		m_textLevel.Text = GameUtil.TEXT ("LV.") + cSlot.m_nLevel ;
		m_textEquiper.Text = GameUtil.TEXT ("item_detail_equip_by");

		m_sprElm.sprite = cSlot.GetElementSprite ();

	}
}
