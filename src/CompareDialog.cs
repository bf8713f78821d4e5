/*
 * Shows a character's base stats next to per-stat additions from equipment, comparing the equipped
 * item with an optional candidate. Callers assign the four internal slot fields. Update calls
 * ChangeData every frame, which keeps private copies of the last references it saw and rebuilds
 * the text only when one of them changes. Hide and Show only toggle the whole object.
 */
using UnityEngine;

public class CompareDialog : MonoBehaviour
{
	void Start()
	{
		Transform transValue = transform.Find ("infoStat/ValueGroup");
		Transform transAddition = transform.Find ("infoStat/AdditionGroup");

		// AdditionGroup must have at least as many children as ValueGroup, and ChangeData fills at
		// most eight rows.
		m_Spr = new SpriteRenderer[3];
		m_TextValue = new TypogenicText[transValue.childCount];
		m_TextAddition = new TypogenicText[transValue.childCount];

		for (int i = 0; i < transValue.childCount; i++) {
			m_TextValue [i] = transValue.GetChild (i).GetComponent<TypogenicText> ();
			m_TextAddition [i] = transAddition.GetChild (i).GetComponent<TypogenicText> ();
		}

		m_Spr [0] = transform.Find ("heroicon").GetComponent<SpriteRenderer> ();
		m_Spr [1] = transform.Find ("currentItem").GetComponent<SpriteRenderer> ();
		m_Spr [2] = transform.Find ("targetItem").GetComponent<SpriteRenderer> ();
	}
	void Update()
	{
		ChangeData ();
	}

	TypogenicText[] m_TextValue;
	TypogenicText[] m_TextAddition;
	
	internal CharacterSlot m_CharSlot;
	internal ItemSlot m_CurrentItem;
	internal ItemSlot m_CompareItem;
	internal ItemSlot m_RemoveItem;

	CharacterSlot m_CurrentChar;
	ItemSlot _CurrentItem;
	ItemSlot _CurrentCompare;
	ItemSlot _RemoveItem;
	SpriteRenderer[] m_Spr;
	
	void ChangeData()
	{
		// Nothing is drawn until m_CharSlot is set. The comparison also reads m_CurrentItem, so
		// that must be set by then as well.
		if (m_CharSlot != null) {
			if (m_CharSlot != m_CurrentChar) {
				m_CurrentChar = m_CharSlot;
				m_TextValue [0].Text = string.Empty + m_CharSlot.ChStat.HPMAX;
				m_TextValue [1].Text = string.Empty + m_CharSlot.ChStat.ATK;
				m_TextValue [2].Text = string.Empty + m_CharSlot.ChStat.DEF;
				m_TextValue [3].Text = string.Empty + m_CharSlot.ChStat.SPEED;
				m_TextValue [4].Text = string.Empty + m_CharSlot.ChStat.CRIRATE;
				m_TextValue [5].Text = string.Empty + m_CharSlot.ChStat.ACC;
				m_TextValue [6].Text = string.Empty + m_CharSlot.ChStat.EVD;
				// The eighth value is a fixed "20"; no stat feeds it.
				m_TextValue [7].Text = "20";
				
				m_Spr [0].sprite = m_CharSlot.GetCharSprite ();
			}
			
			if (m_CurrentItem != _CurrentItem || m_CompareItem != _CurrentCompare || m_RemoveItem != _RemoveItem) {
				_CurrentItem = m_CurrentItem;
				_CurrentCompare = m_CompareItem;
				_RemoveItem = m_RemoveItem;

				// Both arrays have eight slots, and no item stat is copied into index 7, so it
				// starts at 0.
				int[] arrCurV = new int[8];
				int[] arrIntV = new int[8];

				arrCurV [0] = m_CurrentItem.HPMAX;
				arrCurV [1] = m_CurrentItem.ATK;
				arrCurV [2] = m_CurrentItem.DEF;
				arrCurV [3] = m_CurrentItem.SPEED;
				arrCurV [4] = m_CurrentItem.CRIRATE;
				arrCurV [5] = m_CurrentItem.ACC;
				arrCurV [6] = m_CurrentItem.EVD;

				// With an item to remove, each row shows GetEquipedValFromInvId called with no
				// items, minus the current item's stat, in red: 30 minus an ATK of 10 shows "+20".
				// The "+" is added even when the difference is negative.
				if(m_RemoveItem != null) {
					for(int i = 0; i < m_TextAddition.Length; i++) {
						arrIntV[i] += m_CharSlot.GetEquipedValFromInvId(i, null, null);
						arrIntV[i] -= arrCurV[i];
						m_TextAddition [i].Text = "+" + arrIntV [i];
						m_TextAddition [i].ColorBottomLeft = Color.red;
					}
				} else {
					// Otherwise each row shows the current item's stat plus GetEquipedValFromInvId
					// for the current and compare items, in green: an ATK of 10 plus 5 shows
					// "+15".
					for(int i = 0; i < m_TextAddition.Length; i++) {
						arrCurV[i] += m_CharSlot.GetEquipedValFromInvId(i, _CurrentItem, _CurrentCompare);
						m_TextAddition [i].Text = "+" + arrCurV [i];
						m_TextAddition [i].ColorBottomLeft = Color.green;
					}
				}

				m_Spr [1].sprite = m_CurrentItem.GetItemSprite ();
				// Rows where the candidate's stat is higher than the current item's are recoloured
				// red, overriding the colour set above.
				if (_CurrentCompare != null) {
					if (m_CurrentItem.HPMAX < m_CompareItem.HPMAX) {
						m_TextAddition [0].ColorBottomLeft = Color.red;
					}
					if (m_CurrentItem.ATK < m_CompareItem.ATK) {
						m_TextAddition [1].ColorBottomLeft = Color.red;
					}
					if (m_CurrentItem.DEF < m_CompareItem.DEF) {
						m_TextAddition [2].ColorBottomLeft = Color.red;
					}
					if (m_CurrentItem.SPEED < m_CompareItem.SPEED) {
						m_TextAddition [3].ColorBottomLeft = Color.red;
					}
					if (m_CurrentItem.CRIRATE < m_CompareItem.CRIRATE) {
						m_TextAddition [4].ColorBottomLeft = Color.red;
					}
					if (m_CurrentItem.ACC < m_CompareItem.ACC) {
						m_TextAddition [5].ColorBottomLeft = Color.red;
					}		
					if (m_CurrentItem.EVD < m_CompareItem.EVD) {
						m_TextAddition [6].ColorBottomLeft = Color.red;
					}
					
					m_Spr [2].sprite = m_CompareItem.GetItemSprite ();
				} else {
					m_Spr [2].sprite = null;
				}
			}
		}
	}

	public void Hide()
	{
		this.gameObject.SetActive (false);
	}
	public void Show()
	{
		this.gameObject.SetActive (true);
	}
}
