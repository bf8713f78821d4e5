/*
 * Holds sort keys and comparers for inventory items, guild items, hero slots, battle-queue entries
 * and game characters. SortAble works through the generic CompareTo: the constructor it was built
 * with sets sortType, and CompareTo picks the compare method from that. Inside the chosen method,
 * the public sortByValue picks the field. SortAbleArrayList, SortAbleArrayListQueue and
 * SortAbleArrayListGameCharacter are non-generic IComparers that cast each argument to SortId,
 * QueueData or GameCharacter, so a list sorted with one must hold only that type. Callers set
 * their public strType and descending fields before sorting, and most keys put larger values first
 * by subtracting this value from the other.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Sort key whose meaning depends on the constructor: the int form sorts by compare, larger first,
/// while the ItemSlot and GuildItemSlot forms set sortType and a default sortByValue of "name" or
/// "index" that callers may overwrite before sorting.
/// </summary>
public class SortAble : IComparable<SortAble> {
	
	public int id;
	/// <summary>
	/// Also the fallback key for an unmatched sortByValue; item keys built by the object
	/// constructors leave it at 0, so such pairs tie.
	/// </summary>
	public int compare;
	public ItemSlot m_itmCmpr;
	public GuildItemSlot m_guildItmCmpr;
	/// <summary>
	/// Stays empty for the int constructor, so CompareTo falls through to the compare field.
	/// </summary>
	private string sortType = string.Empty;
	/// <summary>
	/// Matched without regard to case, because both compare methods lowercase it before testing.
	/// </summary>
	public string sortByValue = string.Empty;

    public SortAble(int nId, int nCompare)
    {
        id = nId;
        compare = nCompare;
    }

    public SortAble(int nId, ItemSlot itmCompare)
	{
		sortType = "item";
		sortByValue = "name";
		id = nId;
		m_itmCmpr = itmCompare;
	}
	
	public SortAble(int nId, GuildItemSlot guildItmCompare)
	{
		sortType = "GuildItem";
		sortByValue = "index";
		id = nId;
		m_guildItmCmpr = guildItmCompare;
	}

	/// <summary>
	/// Only this instance's sortType is read, so both sides must be built the same way; a null
	/// other returns 1, placing this after null.
	/// </summary>
	public int CompareTo(SortAble other)
	{	
		if (other == null)
			return 1;

		if(sortType.Equals("item") == true)
		{
			return CompareItem(other);
		}
		else if(sortType.Equals("GuildItem") == true)
		{
			return CompareGuildItem(other);
		}
		
		// Example: compare 5 against other 9 gives 4, a positive result, so the key holding 9
		// sorts first.
		return other.compare - compare;
	}
	
	/// <summary>
	/// Both instances must wrap a non-null ItemSlot.
	/// </summary>
	public int CompareItem(SortAble other)
	{
		// Lowercased in place, so the field keeps the lowered value after the first comparison.
		sortByValue = sortByValue.ToLower();
		
		if(sortByValue.Equals("index") == true)
		{
			// Index order is ItmId ascending; both ids must parse as unsigned numbers or
			// ulong.Parse throws.
			ulong nOther = ulong.Parse(other.m_itmCmpr.ItmId);
			ulong nThis = ulong.Parse(m_itmCmpr.ItmId);
						
			return (int)(nThis - nOther);
		}
		else if(sortByValue.Equals("new") == true)
		{
			// New order puts the larger InvId first.
			ulong nOther = ulong.Parse(other.m_itmCmpr.InvId);
			ulong nThis = ulong.Parse(m_itmCmpr.InvId);
						
			return (int)(nOther - nThis);
		}
		else if(sortByValue.Equals("name") == true)
		{
			// Negating other.CompareTo(this) gives the same sign as this.CompareTo(other), so
			// names sort ascending.
			return -(other.m_itmCmpr.ITEM.Name.CompareTo(m_itmCmpr.ITEM.Name));
		}
		else if(sortByValue.Equals("rank") == true)
		{
			// Higher star count first.
			return (other.m_itmCmpr.Star() - m_itmCmpr.Star());
		}
		else if(sortByValue.Equals("price") == true)
		{
			return other.m_itmCmpr.SellPrice - m_itmCmpr.SellPrice;
		}
		else if(sortByValue.Equals("hp") == true)
		{
			// If either item's stat is null, returning 0 treats the pair as equal.
			if(m_itmCmpr.ITEM.GetStat(0) == null || other.m_itmCmpr.ITEM.GetStat(0) == null)
				return 0;
			
			// Stats come from GetStat(0); the larger value sorts first, and atk, def, spd, acc,
			// evd and spirit below follow the same pattern.
			return other.m_itmCmpr.ITEM.GetStat(0).HP - m_itmCmpr.ITEM.GetStat(0).HP;
		}
		else if(sortByValue.Equals("atk") == true)
		{
			if(m_itmCmpr.ITEM.GetStat(0) == null || other.m_itmCmpr.ITEM.GetStat(0) == null)
				return 0;
			
			return other.m_itmCmpr.ITEM.GetStat(0).ATK - m_itmCmpr.ITEM.GetStat(0).ATK;
		}
		else if(sortByValue.Equals("def") == true)
		{
			if(m_itmCmpr.ITEM.GetStat(0) == null || other.m_itmCmpr.ITEM.GetStat(0) == null)
				return 0;
			
			return other.m_itmCmpr.ITEM.GetStat(0).DEF - m_itmCmpr.ITEM.GetStat(0).DEF;
		}
		else if(sortByValue.Equals("spd") == true)
		{
			if(m_itmCmpr.ITEM.GetStat(0) == null || other.m_itmCmpr.ITEM.GetStat(0) == null)
				return 0;
			
			return other.m_itmCmpr.ITEM.GetStat(0).SPEED - m_itmCmpr.ITEM.GetStat(0).SPEED;
		}
		else if(sortByValue.Equals("acc") == true)
		{
			if(m_itmCmpr.ITEM.GetStat(0) == null || other.m_itmCmpr.ITEM.GetStat(0) == null)
				return 0;
			
			return other.m_itmCmpr.ITEM.GetStat(0).ACC - m_itmCmpr.ITEM.GetStat(0).ACC;
		}
		else if(sortByValue.Equals("evd") == true)
		{
			if(m_itmCmpr.ITEM.GetStat(0) == null || other.m_itmCmpr.ITEM.GetStat(0) == null)
				return 0;
			
			return other.m_itmCmpr.ITEM.GetStat(0).EVD - m_itmCmpr.ITEM.GetStat(0).EVD;
		}
		else if(sortByValue.Equals("spirit") == true)
		{
			if(m_itmCmpr.ITEM.GetStat(0) == null || other.m_itmCmpr.ITEM.GetStat(0) == null)
				return 0;
			
			return other.m_itmCmpr.ITEM.GetStat(0).SPIRIT - m_itmCmpr.ITEM.GetStat(0).SPIRIT;
		}
		else if(sortByValue.Equals("equip") == true)
		{
			// Negation leaves this minus other, so the smaller Equiped value sorts first.
			return -(other.m_itmCmpr.Equiped - m_itmCmpr.Equiped);
		}
		else if(sortByValue.Equals("weapon") == true)
		{
			// Weapon order ranks weaponshield 1, armor 2 and accessory 3; any other type stays 0
			// and sorts ahead of all three. Items of the same rank put the higher star count
			// first, but they tie when this item has no stat 0.
			int nCmprInt = 0, nCmprMetInt = 0;
			
			if(m_itmCmpr.EQType.Equals("armor") == true)
				nCmprInt = 2;
			
			if(m_itmCmpr.EQType.Equals("accessory") == true)
				nCmprInt = 3;
			
			if(m_itmCmpr.EQType.Equals("weaponshield") == true)
				nCmprInt = 1;
			
			
			if(other.m_itmCmpr.EQType.Equals("armor") == true)
				nCmprMetInt = 2;
			
			if(other.m_itmCmpr.EQType.Equals("accessory") == true)
				nCmprMetInt = 3;
			
			if(other.m_itmCmpr.EQType.Equals("weaponshield") == true)
				nCmprMetInt = 1;
			
			if(nCmprInt == nCmprMetInt)
			{			
				if(m_itmCmpr.ITEM.GetStat(0) == null)
					return nCmprInt.CompareTo(nCmprMetInt);
				
				return other.m_itmCmpr.Star() - m_itmCmpr.Star();
			}
			
			return nCmprInt.CompareTo(nCmprMetInt);
		}
		else if(sortByValue.Equals("armor") == true)
		{
			// Same scheme as the weapon branch, with armor ranked 1, accessory 2 and weaponshield
			// 3.
			int nCmprInt = 0, nCmprMetInt = 0;
			
			if(m_itmCmpr.EQType.Equals("armor") == true)
				nCmprInt = 1;
			
			if(m_itmCmpr.EQType.Equals("accessory") == true)
				nCmprInt = 2;
			
			if(m_itmCmpr.EQType.Equals("weaponshield") == true)
				nCmprInt = 3;
			
			
			if(other.m_itmCmpr.EQType.Equals("armor") == true)
				nCmprMetInt = 1;
			
			if(other.m_itmCmpr.EQType.Equals("accessory") == true)
				nCmprMetInt = 2;
			
			if(other.m_itmCmpr.EQType.Equals("weaponshield") == true)
				nCmprMetInt = 3;
			
			if(nCmprInt == nCmprMetInt)
			{			
				if(m_itmCmpr.ITEM.GetStat(0) == null)
					return nCmprInt.CompareTo(nCmprMetInt);
				
				return other.m_itmCmpr.Star() - m_itmCmpr.Star();
			}
			
			return nCmprInt.CompareTo(nCmprMetInt);
		}
		else if(sortByValue.Equals("accessory") == true)
		{
			// Ranks accessory 1, armor 2 and weaponshield 3; the else-if chain gives the same
			// ranks as the separate ifs above, since a type matches only one string.
			int nCmprInt = 0, nCmprMetInt = 0;
			
			if(m_itmCmpr.EQType.Equals("armor") == true)
				nCmprInt = 2;
			else if(m_itmCmpr.EQType.Equals("accessory") == true)
				nCmprInt = 1;
			else if(m_itmCmpr.EQType.Equals("weaponshield") == true)
				nCmprInt = 3;
			
			
			if(other.m_itmCmpr.EQType.Equals("armor") == true)
				nCmprMetInt = 2;
			else if(other.m_itmCmpr.EQType.Equals("accessory") == true)
				nCmprMetInt = 1;
			else if(other.m_itmCmpr.EQType.Equals("weaponshield") == true)
				nCmprMetInt = 3;
			
			if(nCmprInt == nCmprMetInt)
			{			
				if(m_itmCmpr.ITEM.GetStat(0) == null)
					return nCmprInt.CompareTo(nCmprMetInt);
				
				return other.m_itmCmpr.Star() - m_itmCmpr.Star();
			}
			
			return nCmprInt.CompareTo(nCmprMetInt);
		}
		
		return other.compare - compare;
	}
	
	/// <summary>
	/// Follows the item comparisons for index, new and name. Rank and price break ties by ItmId
	/// ascending, so equal keys still get a fixed order.
	/// </summary>
	public int CompareGuildItem(SortAble other)
	{
		sortByValue = sortByValue.ToLower();
		
		if(sortByValue.Equals("index") == true)
		{
			ulong nOther = ulong.Parse(other.m_guildItmCmpr.ItmId);
			ulong nThis = ulong.Parse(m_guildItmCmpr.ItmId);
						
			return (int)(nThis - nOther);
		}
		else if(sortByValue.Equals("new") == true)
		{
			ulong nOther = ulong.Parse(other.m_guildItmCmpr.InvId);
			ulong nThis = ulong.Parse(m_guildItmCmpr.InvId);
						
			return (int)(nOther - nThis);
		}
		else if(sortByValue.Equals("name") == true)
		{
			return -(other.m_guildItmCmpr.Name.CompareTo(m_guildItmCmpr.Name));
		}
		else if(sortByValue.Equals("rank") == true)
		{
			// Example: this has 3 stars and other has 5, giving 2, so other sorts first; equal
			// stars fall through to the id test.
			if(other.m_guildItmCmpr.Star() - m_guildItmCmpr.Star() != 0)
				return (other.m_guildItmCmpr.Star() - m_guildItmCmpr.Star());
			
			ulong nOtherId = ulong.Parse(other.m_guildItmCmpr.ItmId);
			ulong nMyId = ulong.Parse(m_guildItmCmpr.ItmId);
			
			return (int)(nMyId - nOtherId);
		}
		else if(sortByValue.Equals("price") == true)
		{
			if((other.m_guildItmCmpr.SellPrice - m_guildItmCmpr.SellPrice) != 0)
				return other.m_guildItmCmpr.SellPrice - m_guildItmCmpr.SellPrice;
			
			ulong nOtherId = ulong.Parse(other.m_guildItmCmpr.ItmId);
			ulong nMyId = ulong.Parse(m_guildItmCmpr.ItmId);
			
			return (int)(nMyId - nOtherId);
		}
		
		return other.compare - compare;
	}
}

/// <summary>
/// Pairs a list index with a character slot; SortAbleArrayList reads id only when strType is
/// unmatched.
/// </summary>
public class SortId {
	
	public int id;
	private CharacterSlot m_charSlot;
	
	public SortId(int nId, CharacterSlot itmCompare)
	{
		id = nId;
		m_charSlot = itmCompare;
	}
	
	public CharacterSlot CSLOT
	{
		get {return m_charSlot;}
	}
}

public class SortStringMapInt {
	
	internal string m_strKey;
	internal int m_nVal;
	
	public SortStringMapInt(string strKey, int val)
	{
		m_strKey = strKey;
		m_nVal = val;
	}
}


/// <summary>
/// strType picks the key and can be set directly or through SortByElement; an unmatched strType
/// sorts by SortId.id.
/// </summary>
public class SortAbleArrayList : System.Collections.IComparer {
		
	public string strType = string.Empty;
	/// <summary>
	/// Read by the hp, lv, rank, limit and element keys and by the id fallback; name, race and atk
	/// type ignore it.
	/// </summary>
	public bool descending = true;
	private string strElmTarget = string.Empty;
	
	public SortAbleArrayList () {
	}
	
	/// <summary>
	/// With descending left true, slots of strElm come first, followed by Fire, Water, Thunder,
	/// Light, Dark and then any other element.
	/// </summary>
	public void SortByElement(string strElm)
	{
		strType = "element";
		strElmTarget = strElm;
	}
	
    int System.Collections.IComparer.Compare (object a, object b) 
	{
		
		CharacterSlot thisCslot = ((SortId)a).CSLOT;
		CharacterSlot otherCslot = ((SortId)b).CSLOT;
		
		// Names ascend; equal names then order by HeroID ascending, then higher CLASS, then higher
		// total max HP.
		if(strType.Equals("name") == true)
		{	
			int nComp = thisCslot.CharData.Name.CompareTo(otherCslot.CharData.Name);
			
			if(nComp == 0)
			{
				if(thisCslot.CharData.HeroID == otherCslot.CharData.HeroID)
				{
					if(thisCslot.CLASS == otherCslot.CLASS)
						return otherCslot.ChStat.GetAllHPMAX() - thisCslot.ChStat.GetAllHPMAX();						
					
					return otherCslot.CLASS - thisCslot.CLASS;
				}
				
				return thisCslot.CharData.HeroID - otherCslot.CharData.HeroID;
			}
			
			return (thisCslot.CharData.Name.CompareTo(otherCslot.CharData.Name));
		}
		else if(strType.Equals("hp") == true)
		{
			if(descending == true)
				return -(thisCslot.ChStat.GetAllHPMAX() - otherCslot.ChStat.GetAllHPMAX());
			
			return (thisCslot.ChStat.GetAllHPMAX() - otherCslot.ChStat.GetAllHPMAX());
		}
		else if(strType.Equals("lv") == true)
		{
			if(descending == true)
				return -(thisCslot.m_nLevel - otherCslot.m_nLevel);

			return (thisCslot.m_nLevel - otherCslot.m_nLevel);
		}
		else if(strType.Equals("rank") == true)
		{
			if(descending == true)
				return -(thisCslot.Star - otherCslot.Star);

			return (thisCslot.Star - otherCslot.Star);
		}
		else if(strType.Equals("limit") == true)
		{
			if(descending == true)
				return -(thisCslot.CLASS - otherCslot.CLASS);

			return (thisCslot.CLASS - otherCslot.CLASS);
		}
		else if(strType.Equals("element") == true)
		{
			// Example: target "Water" against a Fire slot ranks 6 versus 5; descending turns the
			// CompareTo result of 1 into -1, so the Water slot goes first.
			int nCmprInt = 0, nCmprMetInt = 0;
			
			if(thisCslot.Element.Equals(strElmTarget) == true)
				nCmprInt = 6;
			else if(thisCslot.Element.Equals("Fire") == true)
				nCmprInt = 5;
			else if(thisCslot.Element.Equals("Water") == true)
				nCmprInt = 4;
			else if(thisCslot.Element.Equals("Thunder") == true)
				nCmprInt = 3;
			else if(thisCslot.Element.Equals("Light") == true)
				nCmprInt = 2;
			else if(thisCslot.Element.Equals("Dark") == true)
				nCmprInt = 1;
			
			
			if(otherCslot.Element.Equals(strElmTarget) == true)
				nCmprMetInt = 6;
			else if(otherCslot.Element.Equals("Fire") == true)
				nCmprMetInt = 5;
			else if(otherCslot.Element.Equals("Water") == true)
				nCmprMetInt = 4;
			else if(otherCslot.Element.Equals("Thunder") == true)
				nCmprMetInt = 3;
			else if(otherCslot.Element.Equals("Light") == true)
				nCmprMetInt = 2;
			else if(otherCslot.Element.Equals("Dark") == true)
				nCmprMetInt = 1;
			
			// Equal element ranks are ordered by Star, lower first, whatever descending holds.
			if(nCmprInt == nCmprMetInt)			
				return thisCslot.Star - otherCslot.Star;		
		
			
			if(descending == true)
				return -(nCmprInt.CompareTo(nCmprMetInt));
			
			return (nCmprInt.CompareTo(nCmprMetInt));
		}
		else if(strType.Equals("race") == true)
		{
			// Race ascends; equal races then order by CharData.Stars ascending, then higher CLASS,
			// then higher total max HP. The atk type branch below uses the same tie chain.
			int nComp = thisCslot.CharData.Race.CompareTo(otherCslot.CharData.Race);
			
			if(nComp == 0)
			{
				if(thisCslot.CharData.Stars == otherCslot.CharData.Stars)
				{
					if(thisCslot.CLASS == otherCslot.CLASS)
						return otherCslot.ChStat.GetAllHPMAX() - thisCslot.ChStat.GetAllHPMAX();						
					
					return otherCslot.CLASS - thisCslot.CLASS;
				}

                return thisCslot.CharData.Stars - otherCslot.CharData.Stars;
			}
			
			return (thisCslot.CharData.Race.CompareTo(otherCslot.CharData.Race));
		}
		else if(strType.Equals("atk type") == true)
		{
			int nComp = thisCslot.CharData.AtkType.CompareTo(otherCslot.CharData.AtkType);
			
			if(nComp == 0)
			{
				if(thisCslot.CharData.Stars == otherCslot.CharData.Stars)
				{
					if(thisCslot.CLASS == otherCslot.CLASS)
						return otherCslot.ChStat.GetAllHPMAX() - thisCslot.ChStat.GetAllHPMAX();						
					
					return otherCslot.CLASS - thisCslot.CLASS;
				}

                return thisCslot.CharData.Stars - otherCslot.CharData.Stars;
            }
			
			return (thisCslot.CharData.AtkType.CompareTo(otherCslot.CharData.AtkType));
		}
		
		// Example: ids 2 and 7 give 5 when descending, so id 7 sorts first.
		if(descending == true)
			return -(((SortId)a).id - ((SortId)b).id);		
		
		return ((SortId)a).id - ((SortId)b).id;
	}
}

/// <summary>
/// Orders battle-queue entries by the sum of m_nTurnRun and m_nTurnOffset, earliest first; the
/// descending field is never read.
/// </summary>
public class SortAbleArrayListQueue : System.Collections.IComparer {

	public bool descending = true;

    public SortAbleArrayListQueue()
    {        
    }

    int System.Collections.IComparer.Compare(object a, object b)
    {
        QueueData QueueDataa = (QueueData)a;
        QueueData QueueDatab = (QueueData)b;

        // Example: run 3 with offset 1 gives 4, which sorts before an entry whose total is 5.
        int nCmprInt = QueueDataa.m_nTurnRun + QueueDataa.m_nTurnOffset;
        int nCmprMetInt = QueueDatab.m_nTurnRun + QueueDatab.m_nTurnOffset;

        if (nCmprInt == nCmprMetInt)
        {
            // A queue entry with id 100 loses every tie on turn value because it is pushed one
            // turn later. When both entries have id 100, neither is bumped and the pair ties.
            if (QueueDataa.m_nId == 100 && QueueDatab.m_nId != 100)
                nCmprInt++;
            else if (QueueDatab.m_nId == 100 && QueueDataa.m_nId != 100)
                nCmprMetInt++;
            else if (QueueDataa.m_nId == 100 || QueueDataa.CHAR.chStat.GetAllSpeed() == QueueDatab.CHAR.chStat.GetAllSpeed())
            {
                // Reached when both ids are 100 or when speeds are equal; adding each id to its
                // turn value makes the lower id go first. Unequal speeds skip this branch and put
                // the faster character first.
                nCmprInt += QueueDataa.m_nId;
                nCmprMetInt += QueueDatab.m_nId;
            }
            else
                return QueueDatab.CHAR.chStat.GetAllSpeed() - QueueDataa.CHAR.chStat.GetAllSpeed();

        }

        // A negative result means entry a acts first.
        return (nCmprInt - nCmprMetInt);
    }
}

/// <summary>
/// Orders game characters by current HP. strType "hp highest" swaps the operands to put higher HP
/// first, and descending is never read.
/// </summary>
public class SortAbleArrayListGameCharacter : System.Collections.IComparer {
		
	public bool descending = true;
	public string strType = string.Empty;

    public SortAbleArrayListGameCharacter()
    {        
    }
	
    int System.Collections.IComparer.Compare (object a, object b) 
	{
		GameCharacter gcarA = (GameCharacter)a;
		GameCharacter gcarB = (GameCharacter)b;
		
		// Starts as lowest-HP-first, so any strType other than "hp highest" sorts like "hp
		// lowest".
		int nCmprInt = gcarA.chStat.HP, nCmprMetInt = gcarB.chStat.HP;
		
		if(strType.Equals("hp lowest") == true)
		{
			nCmprInt = gcarA.chStat.HP;
			nCmprMetInt = gcarB.chStat.HP;
		}
		else if(strType.Equals("hp highest") == true)
		{
			nCmprMetInt = gcarA.chStat.HP;
			nCmprInt = gcarB.chStat.HP;
		}
		
		return (nCmprInt - nCmprMetInt);
	}
}
