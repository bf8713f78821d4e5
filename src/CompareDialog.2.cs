/*
 * Shows a hero's stats next to an item comparison. Update checks every frame but redraws only when
 * the hero or one of the three item fields has changed. Cached copies remember what was last
 * shown, so assigning new values to m_CharSlot or the item fields is enough to trigger a redraw.
 * While the object is hidden through Hide, Update does not run and nothing refreshes.
 */
using UnityEngine;

public partial class CompareDialog : MonoBehaviour 
{
	
	// Use this for initialization
	void Start () 
	{
		// Char Stat
		Transform ValueGroup = transform.Find("infoStat/ValueGroup");
		Transform AdditionGroup = transform.Find("infoStat/AdditionGroup");
		m_Spr = new SpriteRenderer[3];
		// Both text arrays are sized from ValueGroup, so AdditionGroup needs at least as many
		// children. ChangeData writes index 7 and fills from 8-wide arrays, so exactly eight stat
		// rows are expected.
		m_TextValue = new TypogenicText[ValueGroup.childCount];
		m_TextAddition = new TypogenicText[ValueGroup.childCount];
		for(int i=0; i<ValueGroup.childCount; i++)
		{
			m_TextValue[i] = ValueGroup.GetChild(i).GetComponent<TypogenicText>();
			m_TextAddition[i] = AdditionGroup.GetChild(i).GetComponent<TypogenicText>();
		}
		
		m_Spr[0] = transform.Find("heroicon").GetComponent<SpriteRenderer>();
		m_Spr[1] = transform.Find("currentItem").GetComponent<SpriteRenderer>();
		m_Spr[2] = transform.Find("targetItem").GetComponent<SpriteRenderer>();
	}

	// Update is called once per frame
	void Update () 
	{
		ChangeData();

	}

	private void ChangeData()
	{
		if(m_CharSlot != null)
		{
			if(m_CharSlot != m_CurrentChar)
			{	
				m_CurrentChar = m_CharSlot;
				
				// The eighth value row always shows the fixed text "20".
				m_TextValue[0].Text = string.Empty + m_CharSlot.ChStat.HPMAX;
				m_TextValue[1].Text = string.Empty + m_CharSlot.ChStat.ATK;
				m_TextValue[2].Text = string.Empty + m_CharSlot.ChStat.DEF;
				m_TextValue[3].Text = string.Empty + m_CharSlot.ChStat.SPEED;
				m_TextValue[4].Text = string.Empty + m_CharSlot.ChStat.CRIRATE;
				m_TextValue[5].Text = string.Empty + m_CharSlot.ChStat.ACC;
				m_TextValue[6].Text = string.Empty + m_CharSlot.ChStat.EVD;
				m_TextValue[7].Text = "20";

				m_Spr[0].sprite = m_CharSlot.GetCharSprite();
			}
			
			if(m_CurrentItem != this._CurrentItem ||
		   		m_CompareItem != this._CurrentCompare || 
		   		m_RemoveItem != this._RemoveItem )
			{
				this._CurrentItem = m_CurrentItem;
				this._CurrentCompare = m_CompareItem;
				this._RemoveItem = m_RemoveItem;
				
				// Only seven item stats are filled in, so slot 7 stays zero.
				int[] iValue = new int[8];
				int[] iAdditionValue = new int[8];
				
				// m_CurrentItem must be set whenever a hero is set, because it is read here
				// without a null check.
				iValue[(int)ItemStatType.ITEMSTAT_HPMAX] 	= m_CurrentItem.HPMAX;
				iValue[(int)ItemStatType.ITEMSTAT_ATK] 	= m_CurrentItem.ATK;
				iValue[(int)ItemStatType.ITEMSTAT_DEF] 	= m_CurrentItem.DEF;
				iValue[(int)ItemStatType.ITEMSTAT_SPEED] 	= m_CurrentItem.SPEED;
				iValue[(int)ItemStatType.ITEMSTAT_CRI] 	= m_CurrentItem.CRIRATE;
				iValue[(int)ItemStatType.ITEMSTAT_ACC] 	= m_CurrentItem.ACC;
				iValue[(int)ItemStatType.ITEMSTAT_EVD] 	= m_CurrentItem.EVD;
				
				// In the removal preview, each row shows the hero's equipped value minus the
				// current item's stat, in red. With 50 equipped and an item ATK of 20, the ATK row
				// reads "+30".
				if(m_RemoveItem != null)
				{
					for(int i=0; i<m_TextAddition.Length; i++)
					{
						iAdditionValue[i] += m_CharSlot.GetEquipedValFromInvId(i, null, null);
						iAdditionValue[i] -= iValue[i];
					
						m_TextAddition[i].Text = "+" + iAdditionValue[i];
						m_TextAddition[i].ColorBottomLeft = Color.red;
					}
				}
				else
				{
					for(int i=0; i<m_TextAddition.Length; i++)
					{
						// Otherwise each row adds the equipped value for the current and compare
						// pair to the item's stat, and shows the sum in green.
						iValue[i] += m_CharSlot.GetEquipedValFromInvId(i, _CurrentItem, _CurrentCompare);

						m_TextAddition[i].Text = "+" + iValue[i];
						m_TextAddition[i].ColorBottomLeft = Color.green;
					}
				}

				m_Spr[1].sprite = m_CurrentItem.GetItemSprite();
				// With a compare item, each stat where the compare item is higher turns red; for
				// example, a current ATK of 10 against 15. Without a compare item, the target
				// sprite is cleared.
				if(_CurrentCompare != null)
				{	
					if(m_CurrentItem.HPMAX < m_CompareItem.HPMAX )
						m_TextAddition[(int)ItemStatType.ITEMSTAT_HPMAX].ColorBottomLeft = Color.red;
					if(m_CurrentItem.ATK < m_CompareItem.ATK )
						m_TextAddition[(int)ItemStatType.ITEMSTAT_ATK].ColorBottomLeft = Color.red;
					if(m_CurrentItem.DEF < m_CompareItem.DEF )
						m_TextAddition[(int)ItemStatType.ITEMSTAT_DEF].ColorBottomLeft = Color.red;
					if(m_CurrentItem.SPEED < m_CompareItem.SPEED )
						m_TextAddition[(int)ItemStatType.ITEMSTAT_SPEED].ColorBottomLeft = Color.red;
					if(m_CurrentItem.CRIRATE < m_CompareItem.CRIRATE )
						m_TextAddition[(int)ItemStatType.ITEMSTAT_CRI].ColorBottomLeft = Color.red;
					if(m_CurrentItem.ACC < m_CompareItem.ACC )
						m_TextAddition[(int)ItemStatType.ITEMSTAT_ACC].ColorBottomLeft = Color.red;
					if(m_CurrentItem.EVD < m_CompareItem.EVD )
						m_TextAddition[(int)ItemStatType.ITEMSTAT_EVD].ColorBottomLeft = Color.red;
					
					m_Spr[2].sprite = m_CompareItem.GetItemSprite();
				}
				else
				{
					m_Spr[2].sprite = null;
				}
			}
		}
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	public void Show()
	{
		gameObject.SetActive(true);
	}
}
