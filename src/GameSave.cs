/*
 * Keeps each player's sort choices for several inventory screens in PlayerPrefs and tracks which
 * character IDs have been seen, so new heroes can be flagged. Every PlayerPrefs key is prefixed
 * with GamePlay.data.Player.PLAYERID, so that ID must be set before LoadSave or Save.
 * PrepareCurrentCharSlot compares the current slots with the IDs recorded so far and sets each
 * character's m_bNew flag.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameSave
{
    string[] m_arrLastPositionMap;
    /// <summary>
    /// Every sort field starts as "new" and keeps that value unless a stored preference or a setter
    /// replaces it.
    /// </summary>
    string m_sortCharacter = "new";

    string m_sortFusion = "new";
    string m_sortUsable = "new";
    string m_sortEquipment = "new";
    string m_sortMaterial = "new";

    List<string> m_listCurrentCharacter;
    string m_strNewItem;

	public GameSave() 
    {

	}
    public string CHAR_SORT
    {
        get { return m_sortCharacter; }
    }
    public string USABLE_SORT
    {
        get { return m_sortUsable; }
    }
    public string EQUIP_SORT
    {
        get { return m_sortEquipment; }
    }
    public string MATERIAL_SORT
    {
        get { return m_sortMaterial; }
    }
    /// <summary>
    /// Keys take the form player ID plus suffix, so PLAYERID "p1" reads "p1_sortChar". A missing
    /// key leaves whatever value the field already holds.
    /// </summary>
    internal void LoadSave()
    {
        string strPlayerID = GamePlay.data.Player.PLAYERID;
        if (PlayerPrefs.HasKey(strPlayerID + "_sortChar"))
        {
            m_sortCharacter = PlayerPrefs.GetString(strPlayerID + "_sortChar");
        }
        if (PlayerPrefs.HasKey(strPlayerID + "_sortFus"))
        {
            m_sortFusion = PlayerPrefs.GetString(strPlayerID + "_sortFus");
        }
        if (PlayerPrefs.HasKey(strPlayerID + "_sortUsable"))
        {
            m_sortUsable = PlayerPrefs.GetString(strPlayerID + "_sortUsable");
        }
        if (PlayerPrefs.HasKey(strPlayerID + "_sortEq"))
        {
            m_sortEquipment = PlayerPrefs.GetString(strPlayerID + "_sortEq");
        }
        if (PlayerPrefs.HasKey(strPlayerID + "_sortMat"))
        {
            m_sortMaterial = PlayerPrefs.GetString(strPlayerID + "_sortMat");
        }
       
    }
    /// <summary>
    /// Writes all five values unconditionally, overwriting any stored ones for this player ID.
    /// </summary>
    internal void Save()
    {
        string strPlayerID = GamePlay.data.Player.PLAYERID;
        PlayerPrefs.SetString(strPlayerID + "_sortChar", m_sortCharacter);
        PlayerPrefs.SetString(strPlayerID + "_sortFus", m_sortFusion);
        PlayerPrefs.SetString(strPlayerID + "_sortUsable", m_sortUsable);
        PlayerPrefs.SetString(strPlayerID + "_sortEq", m_sortEquipment);
        PlayerPrefs.SetString(strPlayerID + "_sortMat", m_sortMaterial);
    }
    /// <summary>
    /// Changes only the in-memory value; it persists only after Save.
    /// </summary>
    internal void SetCharacterSort(string strSort)
    {
        m_sortCharacter = strSort;
    }

    /// <summary>
    /// On the first call, records every slot's ID and clears all flags, so the starting roster is
    /// not shown as new. On later calls, only IDs not yet recorded are flagged and added. Example:
    /// first call with A and B leaves both unflagged; a call with A, B and C flags C; the next call
    /// clears C.
    /// </summary>
    internal void PrepareCurrentCharSlot()
    {
        CharacterListManager charList = GamePlay.data.CharList;
        if (m_listCurrentCharacter == null)
        {
            m_listCurrentCharacter = new List<string>();
            for (int i = 0; i < charList.NumHero; i++)
            {
                string strCharID = charList.CharFromSlot(i).CharID;
                m_listCurrentCharacter.Add(strCharID);
                charList.CharFromSlot(i).m_bNew = false;
            }
        }
        else
        {
            for (int i = 0; i < charList.NumHero; i++)
            {
                string strCharID = charList.CharFromSlot(i).CharID;
                if (!m_listCurrentCharacter.Contains(strCharID))
                {
                    m_listCurrentCharacter.Add(strCharID);
                    charList.CharFromSlot(i).m_bNew = true;
                }
                else
                {
                    charList.CharFromSlot(i).m_bNew = false;
                }
            }
        }

    }
}
