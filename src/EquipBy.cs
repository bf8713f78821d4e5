/*
 * Fills an "equipped by" panel for one character. SetData finds its labels and sprite by child
 * name and lets the character slot draw its own icon under iconHero. It then writes the name, the
 * localized level prefix with the level, the localized caption and the element sprite.
 */
using UnityEngine;
using LitJson;

public class EquipBy : MonoBehaviour
{
	TypogenicText m_textEquiper;
	TypogenicText m_textName;
	TypogenicText m_textLevel;
	SpriteRenderer m_sprElm;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData(CharacterSlot cSlot)
	{
		m_textEquiper = transform.Find("text_equiper").GetComponent<TypogenicText>();
		m_textName = transform.Find("text_name").GetComponent<TypogenicText>();
		m_textLevel = transform.Find("text_level").GetComponent<TypogenicText>();
		m_sprElm = transform.Find("element").GetComponent<SpriteRenderer>();

		
		cSlot.ShowDataToUI(transform.Find("iconHero"));
		m_textName.Text = cSlot.UnitName;
		m_textLevel.Text = GameUtil.TEXT("LV.") + cSlot.m_nLevel;
		m_textEquiper.Text = GameUtil.TEXT("item_detail_equip_by");

		m_sprElm.sprite = cSlot.GetElementSprite();
	}
}
