/*
 * Represents one inventory stack: an inventory id, an item code name, a count and optional
 * enchantment bonuses, backed by the item definition looked up in HeroDataBase. A slot is filled
 * either by AddItem or by SetJSON. Both resolve the definition and then clamp the count through
 * SetNum. Most other members read through that definition, so they fail if called before either
 * method has run. Each stat getter adds the definition's stat entry at index 0 to the enchantment.
 * OpenChest passes chest items to RandomChestSystem, choosing the path by stack size, guild type
 * and item slot numbers.
 */
using UnityEngine;
using System;
using LitJson;

public class ItemSlot
{
    private string m_strCodeName = string.Empty;
    private string m_strInventoryId = string.Empty;
    private int m_nNum;
    private int m_nEnhanceLV;
    /// <summary>
    /// Defaults to -1, and only the Equiped setter changes it.
    /// </summary>
    private int m_nEquiped = -1;
    private bool m_bLock;
    /// <summary>
    /// Item definition resolved from m_strCodeName. It stays null until AddItem or SetJSON runs.
    /// Name and Title check for null, but the other forwarding members do not.
    /// </summary>
    private GameItemData itmUse;
    /// <summary>
    /// Optional enchantment bonuses. It is set only when AddItem receives one or SetJSON finds
    /// "enh". Every stat getter and both attribute text methods check it for null.
    /// </summary>
    private ItemAttr m_enchacne;


    /// <summary>
    /// Created on the first OpenChest call for a chest item and reused on later calls.
    /// </summary>
    private RandomChestSystem m_randomChest = null;

    public string Name
    {
        get { return itmUse == null ? string.Empty : itmUse.Name; }
    }

    public string Title
    {
        get { return itmUse == null ? string.Empty : itmUse.Title; }
    }

    public string InvId
    {
        get { return m_strInventoryId; }
    }

    public string ItmId
    {
        get { return itmUse.ID.ToString(); }
    }

    public string Desc
    {
        get { return itmUse.Desc; }
    }

    public string Effect { get { return itmUse.Effect; } }

    public string Type { get { return itmUse.Type; } }

    public string EQType { get { return itmUse.EQType; } }

    public string Target { get { return itmUse.Target; } }

    public string CodeName
    {
        get { return m_strCodeName; }
    }

    public int Count
    {
        get { return m_nNum; }
    }

    public int ELV
    {
        get { return m_nEnhanceLV; }
    }

    public int MaxInBelt
    {
        get { return (int)itmUse.MaxInBelt; }
    }

    public bool IsLock { get { return m_bLock; } }

    public int Equiped
    {
        set { m_nEquiped = value; }
        get { return m_nEquiped; }
    }


    public int BuyPrice { get { return (int)itmUse.BuyPrice; } }

    /// <summary>
    /// Adds 5% of the base sell price per enhancement level, truncated to int. Base 200 at level 3
    /// gives 200 + (int)(0.05 * 3 * 200) = 230.
    /// </summary>
    public int SellPrice { get { return (int)itmUse.SellPrice + (int)(0.05f * m_nEnhanceLV * (int)itmUse.SellPrice); } }

    public GameItemData ITEM { get { return itmUse; } }

    /// <summary>
    /// Base HPMAX from the definition's stat at index 0, plus the enchantment's HP when present.
    /// The stat getters below follow the same pattern, each with its matching field.
    /// </summary>
    internal int HPMAX
    {
        get
        {
            int nresult = 0;
            CharacterStat stat = itmUse.GetStat(0);
            if (stat != null)
            {
                nresult += (int)stat.HPMAX;
            }
            if (m_enchacne != null)
            {
                nresult += m_enchacne.HP;
            }
            return nresult;
        }
    }

    internal int ATK
    {
        get
        {
            int nresult = 0;
            CharacterStat stat = itmUse.GetStat(0);
            if (stat != null)
            {
                nresult += (int)stat.ATK;
            }
            if (m_enchacne != null)
            {
                nresult += m_enchacne.ATK;
            }
            return nresult;
        }
    }

    internal int DEF
    {
        get
        {
            int nresult = 0;
            CharacterStat stat = itmUse.GetStat(0);
            if (stat != null)
            {
                nresult += (int)stat.DEF;
            }
            if (m_enchacne != null)
            {
                nresult += m_enchacne.DEF;
            }
            return nresult;
        }
    }

    internal int MAG
    {
        get
        {
            int nresult = 0;
            CharacterStat stat = itmUse.GetStat(0);
            if (stat != null)
            {
                nresult += (int)stat.MAG;
            }
            if (m_enchacne != null)
            {
                nresult += m_enchacne.MAG;
            }
            return nresult;
        }
    }

    internal int SPIRIT
    {
        get
        {
            int nresult = 0;
            CharacterStat stat = itmUse.GetStat(0);
            if (stat != null)
            {
                nresult += (int)stat.SPIRIT;
            }
            if (m_enchacne != null)
            {
                nresult += m_enchacne.SPIRIT;
            }
            return nresult;
        }
    }

    internal int ACC
    {
        get
        {
            int nresult = 0;
            CharacterStat stat = itmUse.GetStat(0);
            if (stat != null)
            {
                nresult += (int)stat.ACC;
            }
            if (m_enchacne != null)
            {
                nresult += m_enchacne.ACC;
            }
            return nresult;
        }
    }

    internal int EVD
    {
        get
        {
            int nresult = 0;
            CharacterStat stat = itmUse.GetStat(0);
            if (stat != null)
            {
                nresult += (int)stat.EVD;
            }
            if (m_enchacne != null)
            {
                nresult += m_enchacne.EVD;
            }
            return nresult;
        }
    }

    internal int SPEED
    {
        get
        {
            int nresult = 0;
            CharacterStat stat = itmUse.GetStat(0);
            if (stat != null)
            {
                nresult += (int)stat.SPEED;
            }
            if (m_enchacne != null)
            {
                nresult += m_enchacne.SPEED;
            }
            return nresult;
        }
    }

    internal int CRIRATE
    {
        get
        {
            int nresult = 0;
            CharacterStat stat = itmUse.GetStat(0);
            if (stat != null)
            {
                nresult += (int)stat.CRIRATE;
            }
            if (m_enchacne != null)
            {
                nresult += m_enchacne.CRIRATE;
            }
            return nresult;
        }
    }

    internal int Star() { return itmUse.Star(); }

    internal Sprite GetItemSprite() { return itmUse.GetItemSprite(); }

    internal Sprite GetItemCraftSprite(int nId) { return itmUse.GetItemCraftSprite(nId); }

    internal GameItemData GetItemCraft(int nId) { return itmUse.GetItemCraft(nId); }

    internal int GetNumItemToCraft() { return itmUse.GetNumItemToCraft(); }

    internal bool IsCanCraft() { return itmUse.IsCanCraft(); }

    internal bool IsEQType(string strEQ) { return itmUse.IsEqType(strEQ); }

    /// <summary>
    /// Passing null for enchAtrr keeps whatever enchantment the slot already had rather than
    /// clearing it.
    /// </summary>
    internal void AddItem(string strInventoryId, string strCodeName, int nNum = 1, ItemAttr enchAtrr = null)
    {
        m_strInventoryId = strInventoryId;
        m_strCodeName = strCodeName;
        // Must be resolved before SetNum below, because SetNum reads MaxNum from it.
        itmUse = HeroDataBase.Item(m_strCodeName);
        if (enchAtrr != null)
        {
            m_enchacne = enchAtrr;
        }
        SetNum(nNum);
    }

    /// <summary>
    /// Floors the count at 0. For example, 2 held and Decrease(5) leaves 0.
    /// </summary>
    internal void Decrease(int nNum = 1)
    {
        m_nNum -= nNum;
        if (m_nNum < 0)
        {
            m_nNum = 0;
        }
    }

    /// <summary>
    /// Caps the count at MaxNum. For example, 8 held with MaxNum 10, then Increase(5), leaves 10.
    /// </summary>
    internal void Increase(int nNum = 1)
    {
        m_nNum += nNum;
        if (m_nNum > (int)itmUse.MaxNum)
        {
            m_nNum = (int)itmUse.MaxNum;
        }
    }

    /// <summary>
    /// Clamps to the item's MaxNum, so SetNum(15) with MaxNum 10 stores 10. It needs itmUse
    /// resolved first.
    /// </summary>
    internal void SetNum(int nNum)
    {
        if (nNum > (int)itmUse.MaxNum)
        {
            nNum = (int)itmUse.MaxNum;
        }
        m_nNum = nNum;
    }

    internal string GetSpecialEffectName()
    {
        return itmUse.GetSpecialEffectName();
    }

    /// <summary>
    /// Uses the definition's plain header, or the variant that takes the enchantment when one is
    /// attached. GetAttributeValue makes the same choice, so header and value text stay paired.
    /// </summary>
    internal string GetAttributeHeader()
    {
        if (m_enchacne == null)
        {
            return (itmUse.GetAttributeHeader());
        }
        else
        {
            return (itmUse.GetAttributeHeaderWithItemAttr(m_enchacne));
        }
    }

    internal string GetAttributeValue()
    {
        if (m_enchacne == null)
        {
            return (itmUse.GetAttributeValue());
        }
        else
        {
            return (itmUse.GetAttributeValueWithItemAttr(m_enchacne));
        }
    }

    /// <summary>
    /// A slot counts as filled only when a code name has been set, whatever its count.
    /// </summary>
    internal bool IsHaveItem()
    {
        return (m_strCodeName != string.Empty);
    }

    /// <summary>
    /// Restores the slot from saved data, and a missing required key throws. "l" is cast straight
    /// to bool, so it must be a JSON boolean. A missing "enh" leaves any earlier enchantment in
    /// place. The count is parsed first but applied last, after itmUse is looked up, because SetNum
    /// needs MaxNum.
    /// </summary>
    public void SetJSON(JsonData jsDat)
    {
        int n = int.Parse(jsDat["n"].ToString());
        this.m_strInventoryId = jsDat["ivid"].ToString();
        this.m_strCodeName = jsDat["itid"].ToString();
        this.m_bLock = (bool)jsDat["l"];
        this.m_nEnhanceLV = int.Parse(jsDat["elv"].ToString());
        if (GameUtil.JsonDataContainsKey(jsDat, "enh"))
        {
            this.m_enchacne = new ItemAttr(jsDat["enh"]);
        }
        this.itmUse = HeroDataBase.Item(m_strCodeName);
        SetNum(n);
    }

    /// <summary>
    /// Substring test on the item type, so any type containing "chest" counts, guild chests
    /// included.
    /// </summary>
    public bool IsChest()
    {
        return (itmUse.Type.Contains("chest"));
    }


    public bool IsGuildChest()
    {
        return itmUse.Type.Contains("guild") && itmUse.Type.Contains("chest");
    }

    /// <summary>
    /// A stack of more than one item goes through the open-all paths in OpenChest.
    /// </summary>
    public bool IsMultipalChest()
    {
        return (m_nNum > 1);
    }

    /// <summary>
    /// Does nothing for non-chest items, and then the callback is never passed on. Guild chests
    /// open without a slot check. Other chests first check whether NUMITEMSLOT is greater than
    /// MAXITEMSLOT. If it is, they show a warning whose button opens the item slot purchase screen,
    /// and they do not open.
    /// </summary>
    public void OpenChest(Action cbOpenChest)
    {
        if (IsChest())
        {
            if (m_randomChest == null)
                m_randomChest = new RandomChestSystem();
            // Item id and callback are set again on every call because the same RandomChestSystem
            // instance is reused.
            m_randomChest.ItemId = itmUse.ID.ToString();
            m_randomChest.SetOpenChestCallback(cbOpenChest);

            if (IsMultipalChest())
            {
                if (IsGuildChest())
                {
                    m_randomChest.OpenAllGuildChest();
                }
                else
                {
                    if (GamePlay.data.Player.NUMITEMSLOT > GamePlay.data.Player.MAXITEMSLOT)
                    {
                        GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), GameUtil.TEXT("item_slot_not_enough"), () =>
                        {
                            Purchase.ShowPurchaseItemSlot();
                        }, "UI_12");
                    }
                    else
                    {
                        m_randomChest.OpenAllChest();
                    }
                }
            }
            else
            {
                if (IsGuildChest())
                {
                    m_randomChest.OpenGuildChest();
                }
                else
                {
                    if (GamePlay.data.Player.NUMITEMSLOT > GamePlay.data.Player.MAXITEMSLOT)
                    {
                        GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), GameUtil.TEXT("item_slot_not_enough"), () =>
                        {
                            Purchase.ShowPurchaseItemSlot();
                        }, "UI_12");
                    }
                    else
                    {
                        m_randomChest.OpenChest();
                    }
                }
            }
        }
    }
}
