/*
 * Holds the six-slot battle belt and its on-screen buttons. BattleItemBag keeps, per slot, an
 * inventory id string, where "0" marks an empty slot, and a count; SetItem moves counts out of the
 * player's inventory stacks into a slot, and RemoveItem or RemoveAllItem hand them back. Init must
 * run before any other member, since it creates the slot array, and Load then fills slots from
 * saved JSON. BattleItemButton reads the player's bag in Start, draws item_1 to item_6, tracks one
 * selected slot and reports selection, done and cancel through action fields that other code
 * assigns.
 */
using UnityEngine;

public class BattleItemBag
{    
    /// <summary>What RemoveItem returns when it finds the id (0 when it does not).</summary>
    internal enum RemoveReturnCode { REMOVED = 1, NEED_REFILL = 2 }

    private BattleItemSlot[] m_Slot;

    public BattleItemBag()
    {
    }
     

    // ใช้กับ UI ให้รับข้อมูลแสดงผล
    internal int numItm
    {
        get { return m_Slot.Length; }
    }
    /// <summary>
    /// Returns null for a disabled slot or one holding "0"; otherwise resolves the stored inventory
    /// id through the player's inventory.
    /// </summary>
    internal ItemSlot Item(int nId)
    {
        if (m_Slot[nId].bEnable == false)
        {
            return null;
        }
        if (m_Slot[nId].sInvId.Equals("0"))
        {
            return null;
        }
        ItemSlot itm = GamePlay.data.Player.GetItemSlotFromInvId(m_Slot[nId].sInvId);
        return itm;
    }

    internal void UseItem(int nItmId)
    {
        // Takes one charge and clamps at zero, so using an empty slot leaves 0.
        m_Slot[nItmId].nNum--;
        if (m_Slot[nItmId].nNum < 0) m_Slot[nItmId].nNum = 0;
    }

    internal void UseAutoPhoenix()
    {
        // Every qualifying slot overwrites iId, so when several slots hold an auto-resurrect item
        // the last one in slot order is used; -1 means none was found and nothing is consumed.
        int iId = -1;
        for (int i = 0; i < m_Slot.Length; i++)
        {
            if (m_Slot[i].sInvId.Equals("0") == false && m_Slot[i].nNum > 0)
            {
                ItemSlot itm = GamePlay.data.Player.GetItemSlotFromInvId(m_Slot[i].sInvId);
                 for (int j = 0; itm != null && j < itm.ITEM.NumSkill(); j++)
                {
                    if (itm.ITEM.Skill(j).IsAutoResurrect())
                    {
                        iId = i;
                    }
                }
            }
        }
        if(iId > -1) UseItem(iId);
        
    }

    internal int Num(int nId)
    {
        return m_Slot[nId].nNum;
    }

    public void Init()
    {
        // Always six slots; each new slot starts with an empty-string id and count 0 until Load
        // writes one.
        m_Slot = new BattleItemSlot[6];
        for (int i = 0; i < m_Slot.Length; i++)
        {
            m_Slot[i] = new BattleItemSlot();
        }
    }
    /// <summary>
    /// jsBelt must hold at least six entries, read by index 0 to 5 in slot order.
    /// </summary>
    public void Load(LitJson.JsonData jsBelt)
    {
        for (int i = 0; i < m_Slot.Length; i++)
        {
            m_Slot[i].Load(jsBelt[i]);
        }
    }



       internal void SetItem(int nSlotId ,string sInvId)
       {
           if (m_Slot[nSlotId].bEnable)
           {
               ItemSlot[] arrStack = GamePlay.data.Player.GetSameItemSlotsFromInvId(sInvId);

               // The slot count restarts at 0, so whatever the slot held before is replaced, not
               // added to.
               m_Slot[nSlotId].nNum = 0;

               ItemSlot itmStack;

               // Fills the slot up to arrStack[0].MaxInBelt, drawing from the last stack backwards
               // and decreasing each stack as it goes. Example: MaxInBelt 5 with stack counts [3,
               // 4] takes 4 from index 1, then 1 from index 0, ending with nNum 5 and the sInvId
               // of index 0. If the stacks run out first, nNum is their total. arrStack must be
               // non-empty, since index 0 is read.
               int nLeft = arrStack[0].MaxInBelt;
                for (int j = arrStack.Length - 1; j > -1; j--)
                {
                    itmStack = arrStack[j];
                    m_Slot[nSlotId].sInvId = itmStack.InvId;

                    if (itmStack.Count >= nLeft)
                    {
                        itmStack.Decrease(nLeft);
                        m_Slot[nSlotId].nNum += nLeft;
                        nLeft = 0;
                        break;
                    }
                    else
                    {
                        m_Slot[nSlotId].nNum += itmStack.Count;
                        nLeft -= itmStack.Count;
                        itmStack.Decrease(itmStack.Count);
                    }
                }
            }
        }
       internal bool SetItemToEmptySlot(string sInvId)
       {
           for (int i = 0; i < m_Slot.Length; i++)
           {
               // Only slots whose id is exactly "0" count as empty; a slot still holding the empty
               // string from Init does not.
               if (m_Slot[i].sInvId.Equals("0"))
               {
                   SetItem(i, sInvId);

                   return true;
               }
           }
           return false;

       } 

       internal bool IsHasItem()
       {
           for (int i = 0; i < m_Slot.Length; i++)
           {
               if (m_Slot[i].sInvId.Equals("0") == false && m_Slot[i].nNum > 0)
               {
                   return true;
               }
           }
           return false;

       }

       internal bool IsHaveAutoPhoenix()
       {
           for (int i = 0; i < m_Slot.Length; i++)
           {
               if (m_Slot[i].sInvId.Equals("0") == false && m_Slot[i].nNum > 0)
               {
                   ItemSlot itm =  GamePlay.data.Player.GetItemSlotFromInvId(m_Slot[i].sInvId);
                   if (itm != null)
                   {
                       for (int j = 0 ; j < itm.ITEM.NumSkill(); j++)
                       {
                           if (itm.ITEM.Skill(j).IsAutoResurrect())
                           {
                               return true; 
                           }                     
                       }
                   }
               }
           }
           return false;

       }
        internal bool IsItemInBag(string sInvId)
       {
           ItemSlot itm = GamePlay.data.Player.GetItemSlotFromInvId(sInvId);
           // Matching is by item type ID, not inventory id, so a different stack of the same item
           // already in a slot also returns true.
           int nItemId = (int)itm.ITEM.ID;
           for (int i = 0; i < m_Slot.Length; i++)
           {
               if (m_Slot[i].sInvId.Equals("0") == false)
               {
                   ItemSlot itm2 = GamePlay.data.Player.GetItemSlotFromInvId(m_Slot[i].sInvId);
                   if (itm2 != null)
                   {
                       if ((int)itm2.ITEM.ID == nItemId)
                       {
                           return true;
                       }
                   }
               }
           }
           return false;

       }
        internal void RemoveAllItem()
       {
           for (int i = 0; i < m_Slot.Length; i++)
           {
               // Each slot's count goes back to its inventory stack when the id still resolves;
               // the slot id becomes "0" either way.
               ItemSlot itm = GamePlay.data.Player.GetItemSlotFromInvId(m_Slot[i].sInvId);
               m_Slot[i].sInvId = "0";
               if (itm != null)
               {
                   itm.Increase(m_Slot[i].nNum);
                   m_Slot[i].sInvId = "0";
               }

           }

       }

       internal int RemoveItem(string sInvId)
       {

           ItemSlot[] arrStack = GamePlay.data.Player.GetSameItemSlotsFromInvId(sInvId);

           // With more than one inventory stack of this item, the first slot holding sInvId is
           // cleared without returning its count, and NEED_REFILL (2) is returned.
           if (arrStack.Length > 1)
           {
               for (int i = 0; i < m_Slot.Length; i++)
               {
                   if (m_Slot[i].sInvId.Equals(sInvId))
                   {
                       m_Slot[i].sInvId = "0";
                       m_Slot[i].nNum = 0;
                       return (int)RemoveReturnCode.NEED_REFILL;
                   }
               }
           }

           for (int i = 0; i < m_Slot.Length; i++)
           {
               if (m_Slot[i].sInvId.Equals(sInvId))
               {
                   ItemSlot itm = GamePlay.data.Player.GetItemSlotFromInvId(sInvId);


                   // If returning the count would overflow the stack, the slot is cleared without
                   // returning it. Example: Count 8 plus nNum 5 against MaxNum 10 gives 13 > 10,
                   // so NEED_REFILL; with MaxNum 15 the 5 go back and REMOVED (1) is returned.
                   if (itm.Count + m_Slot[i].nNum > (int)itm.ITEM.MaxNum)
                   { 
                       m_Slot[i].sInvId = "0";
                       m_Slot[i].nNum = 0;
                       return (int)RemoveReturnCode.NEED_REFILL;
                   }
                   itm.Increase(m_Slot[i].nNum);
                   m_Slot[i].sInvId = "0";

                   return (int)RemoveReturnCode.REMOVED;
               }
           }
           // 0 means no slot held sInvId.
           return 0;

       }



        /// <summary>
        /// Serialises the slots in order as a JSON array, one object per slot.
        /// </summary>
        internal LitJson.JsonData JSON()
       {
           LitJson.JsonData tmp = new LitJson.JsonData();
           for (int i = 0; i < m_Slot.Length; i++)
           {
               tmp.Add(m_Slot[i].JSON());
           }
           return tmp;

       }
}
/// <summary>
/// One belt slot: inventory id, count and enabled flag; Item and SetItem skip slots whose bEnable
/// is false.
/// </summary>
public class BattleItemSlot
{ 
    public int nNum = 0;
    public string sInvId = string.Empty;
    public bool bEnable = true;
    public BattleItemSlot()
    {

    }

    internal LitJson.JsonData JSON()
    {


        LitJson.JsonData tmp = new LitJson.JsonData();
        // Both values are written as strings.
        tmp["invenitem_id"] = this.sInvId.ToString();
        tmp["amount"] = this.nNum.ToString();
        return tmp;

    }

    internal void Load(LitJson.JsonData jsDat)
    {
        // Load reads the keys ivid and n; n must parse as an int or int.Parse throws.
        this.sInvId = jsDat["ivid"].ToString();

        this.nNum = int.Parse(jsDat["n"].ToString());

    }
}
public class BattleItemButton : MonoBehaviour
{
    GameObject[] m_gItem;

    GameObject m_Cursor;
    HudInput[] m_BtnInput;
    HudInput m_BtnDone;
    HudInput m_BtCancel;
    BattleItemBag m_BattleBag;
    Animator m_anim;

    /// <summary>
    /// 100 marks the panel hidden (set by Start and Hide); Show resets the selection only when
    /// coming from 100, and then sets 0.
    /// </summary>
    int m_nState = -1;
    /// <summary>
    /// -1 means nothing is selected; otherwise it is the slot index 0 to 5.
    /// </summary>
    int m_nCurrentSlotSelectedId = -1;

    internal System.Action m_acOnItemDone;
    internal System.Action m_acOnItemCancel;
    internal System.Action<ItemSlot> m_acOnItemSel;


    public int CurrentSlotId { get { return m_nCurrentSlotSelectedId; } }

    void Start()
    {
        m_anim = GetComponent<Animator>();
         
        m_gItem = new GameObject[6];
        m_BtnInput = new HudInput[6];


        m_BattleBag = GamePlay.data.Player.ItemBag;

        // With no bag the item objects and their click callbacks are never set up, and UpdateItem
        // returns at once.
        if (m_BattleBag != null)
        {
            for (int i = 0; i < 6; i++)
            {
                m_gItem[i] = transform.Find("item_" + (i + 1)).gameObject;
                m_BtnInput[i] = m_gItem[i].GetComponent<HudInput>();
                ItemSlot Iitm = m_BattleBag.Item(i);
                if (Iitm != null)
                {
                    m_gItem[i].GetComponent<SpriteRenderer>().sprite = Iitm.GetItemSprite();
                    m_gItem[i].transform.Find("text").GetComponent<TypogenicText>().Text = "x" + m_BattleBag.Num(i);
                }
                else
                {
                    m_gItem[i].SetActive(false);
                }

                m_BtnInput[i].SetMouseUpCallback(OnItemClick);
            }
        }

        // The cursor is a copy of item_1 with its input and collider removed, so it shows a
        // highlight sprite without taking clicks.
        m_Cursor = GameObject.Instantiate(transform.Find("item_1").gameObject);
        m_Cursor.transform.parent = transform;
        m_Cursor.transform.localScale = transform.Find("item_1").transform.localScale;
        Destroy(m_Cursor.GetComponent<HudInput>());
        Destroy(m_Cursor.GetComponent<BoxCollider2D>());
        m_Cursor.GetComponent<SpriteRenderer>().sprite =  Resources.Load<Sprite>("icon/item/Item_Grow");
        m_Cursor.name = "icon_Cursor";
        m_Cursor.SetActive(false);
        m_Cursor.transform.Find("text").GetComponent<TypogenicText>().Text = string.Empty;


        m_BtnDone = transform.Find("item_done").gameObject.GetComponent<HudInput>();
        m_BtnDone.SetMouseUpCallback((go) =>
        {
            if (m_acOnItemDone != null)
                m_acOnItemDone();
        });

        m_BtCancel = transform.Find("item_cancel").gameObject.GetComponent<HudInput>();
        m_BtCancel.SetMouseUpCallback((go) =>
        {
            if (m_acOnItemCancel != null)
                m_acOnItemCancel();
        });


        m_BtnDone.gameObject.SetActive(false);
        m_BtCancel.gameObject.SetActive(true);
        m_nState = 100;
    }


    

    void OnItemClick(GameObject go)
    {
        string[] s = go.name.Split('_');
        // The slot index comes from the object's name: item_3 splits to item and 3, giving index
        // 2.
        int id = int.Parse(s[s.Length - 1]) - 1;
        m_Cursor.SetActive(true);

        m_Cursor.transform.position = go.transform.position;

        // The cursor moves to any clicked slot, but the selection and m_acOnItemSel change only
        // when the slot holds an item.
        if (m_BattleBag.Item(id).IsHaveItem())
        {

            m_nCurrentSlotSelectedId = id; 

            if (m_acOnItemSel != null)
            {
                m_acOnItemSel(GetItemSelected());
            }
        }



    }
    
    public void Show()
    {

        if (m_nState == 100)
        {
            m_nCurrentSlotSelectedId = -1;
            m_nState = 0;
            m_Cursor.gameObject.SetActive(false);
        }

        m_BtnDone.gameObject.SetActive(false);
        m_BtCancel.gameObject.SetActive(true); 
        m_anim.Play("in");

    }
    public void Hide()
    {
        m_nCurrentSlotSelectedId = -1;
        m_nState = 100;
        m_anim.Play("out");
    }

    public ItemSlot GetItemSelected()
        {


            if (m_nCurrentSlotSelectedId < 0 ) return null;
            // A selected slot whose count has dropped to 0 yields null, as does no selection.
            if (m_BattleBag.Num(m_nCurrentSlotSelectedId) <= 0 ) return null;
        
            return m_BattleBag.Item(m_nCurrentSlotSelectedId);

    }
    public bool UseItemSelected()
    {
        if (m_nCurrentSlotSelectedId < 0)  return false;
        if (m_BattleBag.Num(m_nCurrentSlotSelectedId) <= 0) return false;

        // After a use, Done replaces Cancel; Show swaps them back.
        m_BattleBag.UseItem(m_nCurrentSlotSelectedId);

        m_BtnDone.gameObject.SetActive(true);
        m_BtCancel.gameObject.SetActive(false);

        return true;
   }
      
    public void UpdateItem()
    {


        if (m_BattleBag == null) return;
        for (int i = 0; i < 6; i++)
        {
            
                  // The bag reference is refreshed from the player on each pass.
                  m_BattleBag = GamePlay.data.Player.ItemBag;
                ItemSlot Iitm = m_BattleBag.Item(i);
                if (Iitm != null)
                {
                    m_gItem[i].GetComponent<SpriteRenderer>().sprite = Iitm.GetItemSprite();
                    m_gItem[i].transform.Find("text").GetComponent<TypogenicText>().Text = "x" + m_BattleBag.Num(i);
                }
                else
                {
                    m_gItem[i].SetActive(false);
                }
        }
    }
    public void Update()
    {

    }
}
