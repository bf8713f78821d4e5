/*
 * Runs the six-slot battle item bar: it shows what is in the player's ItemBag, tracks the selected
 * slot and uses an item from it. Start builds the slot buttons and a highlight cursor cloned from
 * the first slot, then puts the bar in the hidden state (m_nState 100). Show and Hide play the in
 * and out animations, and Show clears the selection only when coming from the hidden state. A slot
 * click reports the chosen ItemSlot through m_acOnItemSel. UseItemSelected spends one item and
 * swaps the cancel button for the done button; their presses are passed on to m_acOnItemDone and
 * m_acOnItemCancel.
 */
using System;
using UnityEngine;

public partial class BattleItemButton : MonoBehaviour
{
    /// <summary>
    /// -1 means no slot is selected; otherwise it is a zero-based slot index, 0 to 5.
    /// </summary>
    public int CurrentSlotId { get { return m_nCurrentSlotSelectedId; } }

    void Start()
    {
        m_anim = GetComponent<Animator>();

        m_gItem = new GameObject[6];
        m_BtnInput = new HudInput[6];

        // If the bag is null, the slot arrays stay filled with nulls; UpdateItem checks the same
        // field before touching them.
        m_BattleBag = GamePlay.data.Player.ItemBag;

        if (m_BattleBag != null)
        {
            for (int i = 0; i < 6; i++)
            {
                // Slot objects are named item_1 to item_6, so slot i is found by the name "item_"
                // + (i + 1).
                m_gItem[i] = transform.Find("item_" + (i + 1)).gameObject;
                m_BtnInput[i] = m_gItem[i].GetComponent<HudInput>();
                ItemSlot itemdat = m_BattleBag.Item(i);
                if (itemdat != null)
                {
                    m_gItem[i].GetComponent<SpriteRenderer>().sprite = itemdat.GetItemSprite();
                    m_gItem[i].transform.Find("text").GetComponent<TypogenicText>().Text = "x" + itemdat.Count;
                }
                else
                {
                    // Empty slots are hidden, but they still get a click callback below.
                    m_gItem[i].SetActive(false);
                }

                m_BtnInput[i].SetMouseUpCallback(OnItemClick);
            }
        }

        // The cursor is a copy of item_1. Its input and collider are removed so it cannot take
        // clicks meant for the slot underneath, and its sprite and count text are replaced.
        m_Cursor = Instantiate(transform.Find("item_1").gameObject) as GameObject;
        m_Cursor.transform.parent = transform;
        m_Cursor.transform.localScale = transform.Find("item_1").transform.localScale;
        Destroy(m_Cursor.GetComponent<HudInput>());
        Destroy(m_Cursor.GetComponent<BoxCollider2D>());

        m_Cursor.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("icon/item/Item_Grow");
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

        // Starting in the hidden state makes the first Show reset the selection and hide the
        // cursor.
        m_nState = 100;
    }

    void OnItemClick(GameObject go)
    {
        string[] strname = go.name.Split('_');
        // Reads the slot from the last "_" part of the clicked object's name: for "item_3" that is
        // 3 - 1 = 2.
        int nslot = int.Parse(strname[strname.Length - 1]) - 1;
        m_Cursor.SetActive(true);
        // The cursor moves even to a slot with no item; the selection changes only when IsHaveItem
        // is true.
        m_Cursor.transform.position = go.transform.position;

        if (m_BattleBag.Item(nslot).IsHaveItem())
        {
            m_nCurrentSlotSelectedId = nslot;
            if (m_acOnItemSel != null)
                m_acOnItemSel(GetItemSelected());
        }
    }

    public void Show()
    {
        // The selection is kept if Show is called while already shown (m_nState 0); it is cleared
        // only after Hide or on first use.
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

    /// <summary>
    /// Returns null when nothing is selected or the selected slot's count has reached zero, so an
    /// emptied slot is no longer reported.
    /// </summary>
    public ItemSlot GetItemSelected()
    {
        if (m_nCurrentSlotSelectedId < 0)
            return null;

        if (m_BattleBag.Num(m_nCurrentSlotSelectedId) <= 0)
            return null;

        return m_BattleBag.Item(m_nCurrentSlotSelectedId);
    }

    public bool UseItemSelected()
    {
        if (m_nCurrentSlotSelectedId < 0)
            return false;

        if (m_BattleBag.Num(m_nCurrentSlotSelectedId) <= 0)
            return false;

        // After a use, only the done button is shown, so the player confirms instead of
        // cancelling.
        m_BattleBag.UseItem(m_nCurrentSlotSelectedId);

        m_BtnDone.gameObject.SetActive(true);
        m_BtCancel.gameObject.SetActive(false);

        return true;
    }
    
    public void UpdateItem()
    {
        if (m_BattleBag == null)
            return;

        // Re-reads the bag from player data on each pass and shows its Num count rather than the
        // slot's Count. A slot deactivated here is not turned back on by this method.
        for (int i = 0; i < 6; i++)
        {
            m_BattleBag = GamePlay.data.Player.ItemBag;
            ItemSlot itemdat = m_BattleBag.Item(i);
            if (itemdat != null)
            {
                m_gItem[i].GetComponent<SpriteRenderer>().sprite = itemdat.GetItemSprite();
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
