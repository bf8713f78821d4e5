/*
 * Holds the player's character slots as an ArrayList of CharacterSlot, sized to at least the
 * hero-slot capacity. Load builds the list from JSON and records which hero types are owned;
 * InitCharacterSlot instead creates sixteen empty slots. Lookups search by character id or by
 * index, and -1 means not found. Counting, last-slot and equipment queries scan only the first
 * NumHero entries, so they assume that filled slots come before empty ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class CharacterListManager 
{
	int					m_nNumHeroSlot;
	ArrayList			m_CharacterSlot;
	List<int>			m_HaveCharId;
	
	public					CharacterListManager()
	{
		
	}

	public  ArrayList			CharacterList
	{
		get{
			return m_CharacterSlot;
		}
	}
	
	public int					NumHeroSlot
	{
		get{
			return m_nNumHeroSlot;
		}
	}
	
	/// <summary>
	/// Counts filled slots anywhere in the list, not only at the front.
	/// </summary>
	public int 					NumHero
	{
		get{
			int nNum = 0;
			for( int i = 0 ; i < m_CharacterSlot.Count ; ++i )
			{
				CharacterSlot slot = (CharacterSlot)m_CharacterSlot[i];
				
				if( slot.IsHaveChar() == true )
				{
					nNum++;
				}
			}
			
			return nNum;
		}
	}
	
	public bool IsCharacterFull()
	{
		return NumHero >= NumHeroSlot;
	}
	
	public void Load ( JsonData js )
	{
		m_CharacterSlot = new ArrayList();
		m_HaveCharId = new List<int>();

		int nLen = js.Count;
		
		m_nNumHeroSlot = GamePlay.data.Player.NUMHEROSLOT;
		int nMaxList = m_nNumHeroSlot;
		
		// The list length is the larger of capacity and JSON count. With 16 slots and 20 heroes
		// there are 20 entries; with 16 slots and 5 heroes there are 16, 11 of them empty.
		if( nLen > m_nNumHeroSlot ) nMaxList = nLen;
		
		for( int i = 0 ; i < nMaxList ; ++i )
		{
			CharacterSlot slot = new CharacterSlot();
			m_CharacterSlot.Add( slot );
		}
		
		for( int i = 0 ; i < nLen ; ++i )
		{
			if( i >= m_CharacterSlot.Count ) break;
			
			JsonData jsSlot = js[i];
			CharacterSlot slot = (CharacterSlot)m_CharacterSlot[i];
			slot.SetJSON( jsSlot );
			// Each HeroID is stored once even if several slots hold the same hero type;
			// IsHaveCharacter reads this list.
			if( !m_HaveCharId.Contains( slot.CharData.HeroID ) )
					m_HaveCharId.Add( slot.CharData.HeroID );
		}
	}
	
	public void InitCharacterSlot()
	{
		m_CharacterSlot = new ArrayList();
		// Sets a fixed capacity of sixteen empty slots and leaves m_HaveCharId as it was.
		m_nNumHeroSlot =  16;

		for( int i = 0 ; i < m_nNumHeroSlot ; ++i )
		{
			CharacterSlot slot = new CharacterSlot();
			m_CharacterSlot.Add( slot );
		}
	}
	
	public CharacterSlot CharSlotFromCharID( string strID )
	{
		if( strID == null ) return null;
		
		for( int i = 0 ; i < m_CharacterSlot.Count ; ++i )
		{
			CharacterSlot slot = (CharacterSlot)m_CharacterSlot[i];
			
			if( slot.CharID.Equals( strID ) == true )
			{
				return slot;
			}
		}
		
		return null;
	}
	
	public int SlotIDFromCharSlot( CharacterSlot cSlotCheck )
	{
		if( cSlotCheck == null ) return -1;

		for( int i = 0 ; i < m_CharacterSlot.Count ; ++i )
		{
			CharacterSlot slot = (CharacterSlot)m_CharacterSlot[i];
			
			if( slot.CharID.Equals( cSlotCheck.CharID ) == true )
			{
				return i;
			}
		}
		
		return -1;
	}
	
	public int SlotIDFromCharId( string charID )
	{
		// An empty id returns -1 rather than matching a slot whose CharID is empty.
		if( charID.Equals(string.Empty) )
		{
			return -1;
		}
		
		for( int i = 0 ; i < m_CharacterSlot.Count ; ++i )
		{
			CharacterSlot slot = (CharacterSlot)m_CharacterSlot[i];
			
			if( slot.CharID.Equals( charID ) == true )
			{
				return i;
			}
		}
		
		return -1;
	}
	
	public CharacterSlot CharFromSlot( int nSlotId )
	{
		// Maps the -1 sentinel from the SlotID lookups to null. Any other index must be within the
		// list, or the ArrayList indexer throws.
		if( nSlotId == -1 ) return null;
		
		return (CharacterSlot)m_CharacterSlot[nSlotId];
	}
	
	public CharacterSlot CharFromLastSlot()
	{
		// With no heroes this index is -1, which the ArrayList indexer rejects.
		int nSlot = NumHero-1;
		
		return (CharacterSlot)m_CharacterSlot[nSlot];
	}
	
	public void SetCharater( int nSlotId, string strCharId, string strCharname, int nLevel, int nExp )
	{
		CharacterSlot slot = (CharacterSlot)m_CharacterSlot[nSlotId];

		slot.m_strCharId = strCharId;
		slot.m_strCharName = strCharname;
		
		slot.m_nExp = nExp;
		slot.m_nLevel = nLevel;
		// Every slot set here gets a level cap of 150 and its start skill before UpdateData
		// recomputes it.
		slot.m_nLevelMax = 150;
		slot.SetStartSkill();

		slot.UpdateData(true);
	}
	
	public GameCharacter GetModel( int nId )
	{
		return CharFromSlot( nId ).GetModel();
	}
	
	public GameCharacter GetLastModel()
	{
		int nCnt = NumHero;		
		return CharFromSlot( nCnt - 1 ).GetModel();
	}
	
	/// <summary>
	/// character_id 가 내가 가지고 있는 캐릭터 id인지 판별
	/// </summary>
	/// <param name="character_id">Character identifier.</param>
	public bool IsHaveCharacter( int character_id )
	{	
		return m_HaveCharId.Contains( character_id );
	}
	
	/// <summary>
	/// sInvId가 내꺼 전체 슬롯중에 있는지
	/// </summary>
	public bool IsItemEquiped( string sInvId )
	{
		// Only the first NumHero slots are checked, so a filled slot placed after an empty one is
		// missed.
		for( int i = 0 ; i < NumHero ; ++i ) {
			CharacterSlot charSlot = (CharacterSlot)m_CharacterSlot[i];
			if( charSlot.IsEqipedItem( sInvId ) )
				return true;
		}
		
		return false;
	}
	
	public CharacterSlot[] GetCharSlotsEquipedItem( string sInvId )
	{
		List< CharacterSlot > list = new List<CharacterSlot>();
		
		for( int i = 0 ; i < NumHero ; ++i ) {
			CharacterSlot charSlot = (CharacterSlot)m_CharacterSlot[i];
			if( charSlot.IsEqipedItem( sInvId) )
			{
				list.Add(charSlot);
			}
		}
		return list.ToArray();
	}
}
