/*
 * Shows one equipment item's name, sprite, attributes, stars and level, and lets the player equip
 * it, remove it or open an enhancement dialog. Callers set m_Item (and m_bForRemove) and then call
 * Show. InitValue looks up the child widgets once, and UpdateData copies the item's data into
 * them. The OK and Enhance buttons share one click handler that branches on the button name, while
 * the close button is polled in Update. After a successful enhancement, the item is reloaded by
 * its InvId, its equipped state is rechecked in a coroutine, and the view is redrawn.
 */
using UnityEngine;

public class EquipmentDetailWindows : MonoBehaviour
{
    /// <summary>
    /// When true, the OK button calls OnBtRemove instead of OnBtEquip.
    /// </summary>
    public bool m_bForRemove;
    internal ItemSlot m_Item;
    private TypogenicText m_ItemName;

    private TypogenicText m_ItemDetailHeader;
    private TypogenicText m_ItemDetailValue;

    private SpriteRenderer m_sprItem;
    /// <summary>
    /// Item last drawn: Show skips the refresh while m_Item is still this same object, and Hide
    /// clears it so the same item can be shown again.
    /// </summary>
    private ItemSlot m_nOldItem;

    private HudInput m_OKButton;
    private HudInput m_EnchaneButton;
    private HudInput m_CloseButton;

    public System.Action<EquipmentDetailWindows> OnBtCloseWindows;
    internal System.Action OnBtEquip;
    internal System.Action OnBtRemove;
    internal System.Action OnUpdateEnhace;
    internal System.Action OnSelectEnhance;
    private bool bInit = false;

    public string GetItemShowInvId()
    {
        return m_Item.InvId;
    }

    // Use this for initialization
    void Start()
    {
        InitValue();
    }

    private void InitValue()
    {
        // Guard so the child lookups and the callback registration run once, whether Start or Show
        // comes first.
        if (bInit)
        {
            return;
        }
        bInit = true;
        m_ItemName = transform.Find("Text").GetComponent<TypogenicText>();
        m_ItemDetailHeader = transform.Find("HeaderGroup/TextAttribute1Header").GetComponent<TypogenicText>();
        m_ItemDetailValue = transform.Find("ValueGroup/TextAttribute1").GetComponent<TypogenicText>();
        m_sprItem = transform.Find("itemBlankBlock").GetComponent<SpriteRenderer>();
        m_OKButton = transform.Find("OKButton").GetComponent<HudInput>();
        m_CloseButton = transform.Find("closeButton").GetComponent<HudInput>();
        m_EnchaneButton = transform.Find("EnhaceButton").GetComponent<HudInput>();
        m_OKButton.SetMouseUpCallback(OnOKBt);
        m_EnchaneButton.SetMouseUpCallback(OnOKBt);
        // Enhancement stays disabled until map "10" is passed, and this is checked only on the
        // first init.
        if (!GamePlay.data.Player.IsPassedMap("10"))
        {
            m_EnchaneButton.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_EnchaneButton, GameUtil.colorDisable);
        }
        else
        {
            m_EnchaneButton.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_EnchaneButton, GameUtil.colorEnable);
        }
    }

    private void OnOKBt(GameObject go)
    {
        // Both buttons route here, so the clicked object's name picks the action, and the map
        // check is repeated before the dialog opens.
        if (go.name == m_EnchaneButton.name)
        {
            if (GamePlay.data.Player.IsPassedMap("10"))
            {
                if (OnSelectEnhance != null)
                {
                    OnSelectEnhance();
                }
                ShowEnchDlg(m_Item);
            }
        }
        else
        {
            // Cleared before the equip or remove callback runs; neither callback is null-checked,
            // so the one matching m_bForRemove must be assigned.
            GamePlay.data.Player.CHECKISITEMEQUIPEDDONE = false;
            if (!m_bForRemove)
            {
                OnBtEquip();
            }
            else
            {

                OnBtRemove();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_CloseButton.Up)
        {
            if (OnBtCloseWindows != null)
            {
                OnBtCloseWindows.Invoke(this);
            }
            Hide();
        }
        // The button state is cleared every frame, so a release is acted on only in the frame it
        // is seen.
        m_CloseButton.ClearBtn();
    }

    void UpdateData()
    {
        m_nOldItem = m_Item;
        m_ItemName.Text = m_Item.Title.ToUpper();
        m_sprItem.sprite = m_Item.GetItemSprite();
        m_ItemDetailHeader.Text = m_Item.GetAttributeHeader();
        m_ItemDetailValue.Text = m_Item.GetAttributeValue();
        // The special-effect name is appended after the attribute headers.
        m_ItemDetailHeader.Text += m_Item.ITEM.GetSpecialEffectName();
        StarShow s = m_sprItem.transform.Find("star").GetComponent<StarShow>();
        s.gameObject.SetActive(true);
        s.ShowStar(m_Item.Star());
        TextElvShow t = m_sprItem.transform.Find("textELV").GetComponent<TextElvShow>();
        t.SetELV(m_Item.ELV);
    }

    public void Hide()
    {
        m_nOldItem = null;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        InitValue();
        // When m_Item is null or is already the item on display, the window is neither activated
        // nor refreshed.
        if (m_Item != m_nOldItem && m_Item != null)
        {
            gameObject.SetActive(true);
            UpdateData();
        }
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    EnhanceDialog m_EnhanceDLG;
    void ShowEnchDlg(ItemSlot itmSelected)
    {
        GameObject goEnchDlg = (GameObject)Instantiate(Resources.Load("Prepare/inventory_enhance"));
        m_EnhanceDLG = goEnchDlg.GetComponent<EnhanceDialog>();
        m_EnhanceDLG.SetItemSlot(itmSelected);

        // The whole UI root is hidden while the enhance dialog is open, and it is shown again from
        // the dialog's close callback.
        transform.root.gameObject.SetActive(false);

        m_EnhanceDLG.SetOnClose((bool b) =>
        {
            transform.root.gameObject.SetActive(true);
            if (b)
            {
                // When the dialog reports true, the slot is fetched again by InvId so the display
                // uses the data after enhancement.
                m_Item = GamePlay.data.Player.GetItemSlotFromInvId(m_Item.InvId);
                StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
            }

        });
    }

    /// <summary>
    /// Runs when the equipped-state check coroutine finishes; OnUpdateEnhace fires before the
    /// window redraws.
    /// </summary>
    void CBDoneCheckIsItemEquiped()
    {
        if (OnUpdateEnhace != null)
        {
            OnUpdateEnhace();
        }
        UpdateData();
    }
}
