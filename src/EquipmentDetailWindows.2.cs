/*
 * Shows the detail window for one item slot. InitValue binds the child widgets once, guarded by
 * bInit, and is called from both Start and Show, so binding happens whichever runs first. Show
 * activates and redraws only when m_Item differs from the last drawn m_nOldItem, and Hide clears
 * m_nOldItem so the next Show redraws. The enhance button, unlocked once map "10" is passed, opens
 * the enhance dialog and hides the whole root until it closes.
 */
using System;
using UnityEngine;

public partial class EquipmentDetailWindows:MonoBehaviour
{
	public string GetItemShowInvId ()
	{
		return m_Item.InvId;
	}

	private void Start ()
	{
		InitValue ();
	}

	private void InitValue ()
	{
		if (bInit) {
			return;
		}
		bInit = true;
		m_ItemName = transform.Find ("Text").GetComponent<TypogenicText> ();
		m_ItemDetailHeader = transform.Find ("HeaderGroup/TextAttribute1Header").GetComponent<TypogenicText> ();
		m_ItemDetailValue = transform.Find ("ValueGroup/TextAttribute1").GetComponent<TypogenicText> ();
		m_sprItem = transform.Find ("itemBlankBlock").GetComponent<SpriteRenderer> ();

		m_OKButton = transform.Find ("OKButton").GetComponent<HudInput> ();
		m_CloseButton = transform.Find ("closeButton").GetComponent<HudInput> ();
		m_EnchaneButton = transform.Find ("EnhaceButton").GetComponent<HudInput> ();

		m_OKButton.SetMouseUpCallback (OnOKBt);
		// OK and enhance share one handler, which tells them apart by GameObject name.
		m_EnchaneButton.SetMouseUpCallback (OnOKBt);

		if (GamePlay.data.Player.IsPassedMap ("10")) {
			m_EnchaneButton.m_bEnable = true;
			GameUtil.UpdateBtnSelected (m_EnchaneButton, GameUtil.colorEnable);
		} else {
			m_EnchaneButton.m_bEnable = false;
			GameUtil.UpdateBtnSelected (m_EnchaneButton, GameUtil.colorDisable);
		}
	}

	private void OnOKBt (GameObject go)
	{
		if (go.name == m_EnchaneButton.name) {
			// The unlock is checked again at click time, so a disabled enhance button still does
			// nothing if clicked.
			if (GamePlay.data.Player.IsPassedMap ("10")) {
				if (OnSelectEnhance != null) {
					OnSelectEnhance ();
				}
				ShowEnchDlg (m_Item);
			}
		} else {
			// The equipped-check flag is reset before either action. m_bForRemove selects equip or
			// remove.
			GamePlay.data.Player.CHECKISITEMEQUIPEDDONE = false;
            
			if (!m_bForRemove) {

				OnBtEquip ();
            
			} else {
            
				OnBtRemove ();
			}
		}

	}

	private void Update ()
	{
		// Close notifies OnBtCloseWindows before hiding. ClearBtn runs every frame so a release is
		// handled once.
		if (m_CloseButton.Up) {
			if (OnBtCloseWindows != null)
				OnBtCloseWindows (this);
			Hide ();
		}
		m_CloseButton.ClearBtn ();
	}

	private void UpdateData ()
	{
		m_nOldItem = m_Item;
		m_ItemName.Text = m_Item.Title.ToUpper ();
		m_sprItem.sprite = m_Item.GetItemSprite ();
		m_ItemDetailHeader.Text = m_Item.GetAttributeHeader ();
		m_ItemDetailValue.Text = m_Item.GetAttributeValue ();

		m_ItemDetailHeader.Text += m_Item.ITEM.GetSpecialEffectName ();

		//star
		StarShow starSholder = m_sprItem.transform.Find ("star").GetComponent<StarShow> ();
		starSholder.gameObject.SetActive (true);
		starSholder.ShowStar (m_Item.Star ());



		//textElv
		TextElvShow elvSholder = m_sprItem.transform.Find ("textELV").GetComponent<TextElvShow> ();
		elvSholder.SetELV (m_Item.ELV);
	}

	public void Hide ()
	{
		m_nOldItem = null;
		gameObject.SetActive (false);
	}

	public void Show ()
	{
		InitValue ();
		// A null m_Item shows nothing, and the same item already drawn is not redrawn.
		if (m_Item != m_nOldItem && m_Item != null) {
			gameObject.SetActive (true);
			UpdateData ();
		}
	}

	public bool IsShow ()
	{
		return gameObject.activeSelf;
	}

	private void ShowEnchDlg (ItemSlot itmSelected)
	{
		GameObject goDLG = (GameObject)Instantiate (Resources.Load ("Prepare/inventory_enhance"));
		m_EnhanceDLG = goDLG.GetComponent<EnhanceDialog> ();
		
		m_EnhanceDLG.SetItemSlot (itmSelected);
		transform.root.gameObject.SetActive (false);

		m_EnhanceDLG.SetOnClose ((b) => {
			// The root is reactivated before StartCoroutine, which Unity needs on an active
			// object. It is restored whether or not data changed.
			transform.root.gameObject.SetActive (true);
			if (b) {
				// The item is re-fetched by InvId. The coroutine then calls
				// CBDoneCheckIsItemEquiped, which notifies OnUpdateEnhace and redraws.
				m_Item = GamePlay.data.Player.GetItemSlotFromInvId (m_Item.InvId);
				StartCoroutine (GamePlay.data.Player.CheckIsItemEquiped (CBDoneCheckIsItemEquiped));
			}
		});
	}

	private void CBDoneCheckIsItemEquiped ()
	{
		if (OnUpdateEnhace != null) {
			OnUpdateEnhace ();
		}

		UpdateData ();
	}

}
