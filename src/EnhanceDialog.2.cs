/*
 * Runs the item enhancement dialog. SetItemSlot fills six material slots, the price, the success
 * chance, the rank and the attribute previews from one item slot. OnSelMat changes m_nMatSelectID,
 * and UpdateCursor and UpdateInfo read that index to move the cursor and redraw the gain ranges.
 * The enhance and confirmed purge requests both reply to CBEnhanceDone, which applies the save
 * data and sets m_bDataChage. It then rebuilds the dialog itself or opens a result popup that
 * rebuilds it on close. Closing passes m_bDataChage to the SetOnClose callback, and SetItemSlot
 * must run before UpdateCursor or UpdateInfo because it creates m_gCursor.
 */
using System;
using LitJson;
using UnityEngine;

public partial class EnhanceDialog : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
	{
		m_btClose = transform.Find ("bt_close").GetComponent<HudInput> ();
		m_btClose.SetMouseUpCallback (OnBtClose);
		m_bDataChage = false;
	}
	
	// Update is called once per frame
	private void Update ()
	{
	}

	/// <summary>
	/// The owner receives whether any server reply changed save data during this dialog's life and
	/// uses it to decide whether to reload the item.
	/// </summary>
	private void OnBtClose (GameObject go)
	{
		if (m_OnClose != null) {
			m_OnClose (m_bDataChage);
		}
		Destroy (gameObject);
	}

	public void SetOnClose (Action<bool> acClose)
	{
		m_OnClose = acClose;
	}

	/// <summary>
	/// This is called again after every successful reply, so it rebuilds everything from the slot's
	/// current ELV and reallocates the cursor array each time.
	/// </summary>
	public void SetItemSlot (ItemSlot itm)
	{
		m_itemSlot = itm;

		m_gCursor = new GameObject[6];

		// Scene objects are named img_mat_1 to img_mat_6, while itmEnhance and m_gCursor are
		// 0-based, so nID is i + 1. OnSelMat reverses this mapping.
		for (int i = 0; i < 6; i++) {
			int nID = i + 1;
			SpriteRenderer sprRender = transform.Find ("enchant_mat/img_mat_" + nID).GetComponent<SpriteRenderer> ();
			StarShow start = transform.Find ("enchant_mat/img_mat_" + nID + "/star").GetComponent<StarShow> ();
			TypogenicText text_num = transform.Find ("enchant_mat/img_mat_" + nID + "/text_num").GetComponent<TypogenicText> ();
			m_gCursor [i] = transform.Find ("enchant_mat/img_mat_" + nID + "/cursor").gameObject;
			m_gCursor [i].SetActive (false);

			transform.Find ("enchant_mat/img_mat_" + nID).GetComponent<HudInput> ().SetMouseUpCallback (OnSelMat);

			GameItemData item = HeroDataBase.Item ("" + itmEnhance [i]);

			sprRender.sprite = item.GetItemSprite ();
			start.ShowStar (item.Star ());

			// Each material costs one unit, so the label reads "have/1" and turns red when the
			// player has none, for example "0/1".
			int nCount = GamePlay.data.Player.GetNumItem ("" + itmEnhance [i]);
			text_num.Text = nCount + "/" + 1;
			if (nCount < 1) {
				text_num.ColorBottomLeft = Color.red;
			} else {
				text_num.ColorBottomLeft = Color.white;
			}
		}

		SpriteRenderer sprItem = transform.Find ("img_pic").GetComponent<SpriteRenderer> ();
		StarShow starItem = transform.Find ("img_pic/star").GetComponent<StarShow> ();
		TypogenicText textRank = transform.Find ("img_pic/text_rank").GetComponent<TypogenicText> ();
		TypogenicText textPrice = transform.Find ("text_sell_price").GetComponent<TypogenicText> ();
		TypogenicText textRate = transform.Find ("text_enchant_chance").GetComponent<TypogenicText> ();
		GameObject icon_coin = transform.Find ("icon_coin").gameObject;

		int nRate = 0;

		// The chance table is indexed by the current ELV and guarded to indexes 0 to 19 and values
		// 0 to 100. Anything outside that, such as ELV 20, shows 0.
		int eLvNext = itm.ELV;

		if (eLvNext >= 0 && eLvNext < 20 && EnhanceMinMax.m_arrEnhanceChance [itm.ELV] >= 0 && EnhanceMinMax.m_arrEnhanceChance [itm.ELV] <= 100) {
			nRate = EnhanceMinMax.m_arrEnhanceChance [itm.ELV];
		}
		textRate.Text = GameUtil.TEXT ("text_enchant_chance", nRate);

		// The price is 20% of BuyPrice plus 10% per existing level, with each term truncated
		// separately. For example, BuyPrice 1000 at ELV 3 gives 200 + 3×100 = 500.
		int nPrice = (int)(0.2f * itm.BuyPrice);
		for (int j = 1; j < itm.ELV + 1; j++) {
			nPrice += (int)(0.1f * itm.BuyPrice);
		}

		textPrice.Text = GameUtil.COMMA_NUM (nPrice);
		// The mesh is rebuilt before Width is read on the next lines, so the coin offset uses the
		// new price text.
		textPrice.RebuildMesh ();

		Vector3 pt = textPrice.transform.position;
		// The coin is shifted left of the price position by half the text width plus half the icon
		// width, so it sits beside the text instead of overlapping it.
		pt.x = pt.x - (textPrice.Width / 2f + icon_coin.GetComponent<SpriteRenderer> ().bounds.size.x / 2f);

		{
			Vector3 ptDtoller = icon_coin.transform.position;
			ptDtoller.x = pt.x;
			icon_coin.transform.position = ptDtoller;
		}

		// Level 0 shows no rank label, and any other level shows as "+N".
		if (itm.ELV == 0) {
			textRank.Text = "";
		} else {
			textRank.Text = "+" + itm.ELV;
		}

		sprItem.sprite = itm.GetItemSprite ();
		starItem.ShowStar (itm.Star ());

		UpdateCursor ();
		UpdateInfo ();

	}

	/// <summary>
	/// m_nMatSelectID indexes itmEnhance, so the analytics event and the service request both use
	/// the currently highlighted material.
	/// </summary>
	private void OnEnhance (GameObject go)
	{
		SendAnalytic.SendEnhanceItem ("" + m_itemSlot.ITEM.ID, "" + itmEnhance [m_nMatSelectID], m_itemSlot.ELV);
		CallService.Use (this).Enhance (CBEnhanceDone, m_itemSlot.InvId, itmEnhance [m_nMatSelectID]);
	}

	private void OnPurge (GameObject go)
	{
		// The confirmation box is given ELV×100. The purge request is sent only from the confirm
		// action and replies to the same CBEnhanceDone.
		GameUtil.ShowMessageBoxCraftClaim (GameUtil.TEXT ("inventory_enchace_purge_header"), GameUtil.TEXT ("inventory_enchace_purge_detail"), m_itemSlot.ELV * 100, () => {
			CallService.Use (this).Purge (CBEnhanceDone, m_itemSlot.InvId);
		}, null, "UI_12");
	}

	private void OnSelMat (GameObject go)
	{
		// This recovers the 0-based index from the object name, so "img_mat_3" becomes 2. A name
		// without a number after the prefix would make int.Parse throw.
		int nID = int.Parse (go.name.Replace ("img_mat_", ""));
		m_nMatSelectID = nID - 1;
		UpdateCursor ();
		UpdateInfo ();
	}

	/// <summary>
	/// Every cursor is hidden first, so only one stays visible. m_nMatSelectID must be in the range
	/// 0 to 5.
	/// </summary>
	private void UpdateCursor ()
	{
		for (int i = 0; i < 6; i++) {
			m_gCursor [i].SetActive (false);
		}
		m_gCursor [m_nMatSelectID].SetActive (true);
	}

	private void UpdateInfo ()
	{
		transform.Find ("text_header").GetComponent<TypogenicText> ().Text = m_itemSlot.ITEM.Title.ToUpper ();
		m_textHeader = transform.Find ("text_detail_header").GetComponent<TypogenicText> ();
		m_textValOld = transform.Find ("text_detail_value").GetComponent<TypogenicText> ();
		m_textValNext = transform.Find ("text_detail_next_value").GetComponent<TypogenicText> ();
		m_goSign [0] = transform.Find ("text_detail_next_sign/sign_1").gameObject;
		m_goSign [1] = transform.Find ("text_detail_next_sign/sign_2").gameObject;
		m_goSign [2] = transform.Find ("text_detail_next_sign/sign_3").gameObject;
		transform.Find ("text_new_attr").gameObject.SetActive (false);

		string textHeader = m_itemSlot.GetAttributeHeader ();
		string textValue = m_itemSlot.GetAttributeValue ();
		m_textHeader.Text = textHeader;
		m_textValOld.Text = textValue.Replace ("+", "");

		// Header and value lines are split on newlines, and the loop below stops at Length - 1, so
		// the last split piece is never read.
		string[] arrHeader = textHeader.Split ('\n');
		string[] arrValue = textValue.Split ('\n');

		m_textValNext.Text = "";

		HudInput btmax = transform.Find ("enhance_set/bt_enhance1").GetComponent<HudInput> ();
		HudInput btPurge = transform.Find ("enhance_set/bt_purge").GetComponent<HudInput> ();

		// Purge is enabled only when the item has a level. Otherwise it loses its callback and is
		// dimmed to 0.3.
		if (m_itemSlot.ELV != 0) {
			btPurge.SetMouseUpCallback (OnPurge);
			btPurge.m_bEnable = true;
			GameUtil.UpdateBtnSelected (btPurge.gameObject, 1f);
		} else {
			btPurge.SetMouseUpCallback (null);
			btPurge.m_bEnable = false;
			GameUtil.UpdateBtnSelected (btPurge.gameObject, 0.3f);
		}
        
		// Level 20 is treated as the cap: enhance loses its callback and is dimmed.
		if (m_itemSlot.ELV == 20) {
			btmax.SetMouseUpCallback (null);
			btmax.m_bEnable = false;
			GameUtil.UpdateBtnSelected (btmax.gameObject, 0.3f);
		} else {
			btmax.SetMouseUpCallback (OnEnhance);
			btmax.m_bEnable = true;
			GameUtil.UpdateBtnSelected (btmax.gameObject, 1f);
		}
        
		// When the next level is a multiple of 4 (current ELV 3, 7, 11 …) and there are fewer than
		// four split header pieces, the "new attribute" hint is shown.
		if (((m_itemSlot.ELV + 1) % 4 == 0) && (arrHeader.Length < 4)) {
			transform.Find ("text_new_attr").gameObject.SetActive (true);
		}

		m_goSign [0].SetActive (false);
		m_goSign [1].SetActive (false);
		m_goSign [2].SetActive (false);

		int nCursorSign = 0;

		// Each attribute starts from the selected material's base range. For HP, star-based
		// accessory or armor tables replace that range. Other stats are divided and rounded up:
		// MAG and Spirit by 1.25, ACC by 4, EVD by 10 and SPD by 2.5. For example, EVD with a base
		// range of 10–20 shows 1–2.
		for (int idx = 0; idx < arrHeader.Length - 1; idx++) {

			int nMin = (int)EnhanceMinMax.m_min [m_nMatSelectID];
			int nMax = (int)EnhanceMinMax.m_max [m_nMatSelectID];

			if (arrHeader [idx].Equals ("HP")) {
				if (m_itemSlot.ITEM.EQType.Equals ("accessory")) {
					nMin = (int)EnhanceMinMax.GetMinACC (m_itemSlot.Star () - 1, m_nMatSelectID);
					nMax = (int)EnhanceMinMax.GetMaxACC (m_itemSlot.Star () - 1, m_nMatSelectID);
				} else {
					nMin = (int)EnhanceMinMax.GetMinArmor (m_itemSlot.Star () - 1, m_nMatSelectID);
					nMax = (int)EnhanceMinMax.GetMaxArmor (m_itemSlot.Star () - 1, m_nMatSelectID);
				}
			}
			if (arrHeader [idx].Equals ("MAG")) {
				nMin = Mathf.CeilToInt (nMin / 1.25f);
				nMax = Mathf.CeilToInt (nMax / 1.25f);
			}

			if (arrHeader [idx].Equals ("Spirit")) {
				nMin = Mathf.CeilToInt (nMin / 1.25f);
				nMax = Mathf.CeilToInt (nMax / 1.25f);
			}

			if (arrHeader [idx].Equals ("ACC")) {
				nMin = Mathf.CeilToInt (nMin / 4.0f);
				nMax = Mathf.CeilToInt (nMax / 4.0f);
			}

			if (arrHeader [idx].Equals ("EVD")) {
				nMin = Mathf.CeilToInt (nMin / 10.0f);
				nMax = Mathf.CeilToInt (nMax / 10.0f);
			}

			if (arrHeader [idx].Equals ("SPD")) {
				nMin = Mathf.CeilToInt (nMin / 2.5f);
				nMax = Mathf.CeilToInt (nMax / 2.5f);
			}

			// The first attribute always previews old+min to old+max. Later attributes preview old
			// to old+max only on every fourth level, and otherwise get a blank line so rows stay
			// aligned. Each shown range lights the next sign.
			if (idx == 0) {
				int old_1 = int.Parse (arrValue [idx]) + nMin;
				int old_2 = int.Parse (arrValue [idx]) + nMax;
				m_textValNext.Text += "(" + old_1 + " - " + old_2 + ")\n";
				m_goSign [nCursorSign].SetActive (true);
				nCursorSign++;

			} else if (((m_itemSlot.ELV + 1) % 4 == 0)) {
				int old_1 = int.Parse (arrValue [idx]);
				int old_2 = int.Parse (arrValue [idx]) + nMax;
				m_textValNext.Text += "(" + old_1 + " - " + old_2 + ")\n";
				m_goSign [nCursorSign].SetActive (true);
				nCursorSign++;
			} else {
				m_textValNext.Text += "\n";
			}
		}

	}

	/// <summary>
	/// A failed call shows an error box, and a status other than "1" does nothing. success −1
	/// rebuilds the dialog directly with a sound, and any other value opens the result popup.
	/// </summary>
	public void CBEnhanceDone (bool access, string result)
	{
		if (access) {
			JsonReader reader = new JsonReader (result);
			JsonData jsonVal = JsonMapper.ToObject (reader);

			if (jsonVal ["status"].ToString () == "1") {
				JsonData jsonData = jsonVal ["data"];

				// The save is updated before any branch, so the re-fetch by InvId below sees the
				// new level.
				GamePlay.data.UpdateGameSave (jsonData, true);
				m_bDataChage = true;

				int nSuccess = (int)jsonData ["success"];

				if (nSuccess == -1) {
					m_itemSlot = GamePlay.data.Player.GetItemSlotFromInvId (m_itemSlot.InvId);
					SetItemSlot (m_itemSlot);
					SceneManage.PlaySound ("stars3", false);
				} else {
					ShowResult (nSuccess, jsonData ["result"]);
				}
			}

		} else {
			GameUtil.ShowMessageBox (GameUtil.TEXT ("ERROR"), GameUtil.TEXT ("alert_access_server_fail"), () => {
			}, "UI_12");
		}
	}

	private void ShowResult (int nSuccess, JsonData jsResult)
	{
		// The popup is a separate object. Its close callback, OnCloseResult, reloads the slot and
		// rebuilds this dialog after the animation.
		GameObject scrEnhanceResult = (GameObject)Instantiate (Resources.Load ("Prepare/Enhance_result"));
		scrEnhanceResult.GetComponent<EnhanceResult> ().SetResult (nSuccess, m_itemSlot, jsResult, m_nMatSelectID);
		scrEnhanceResult.GetComponent<EnhanceResult> ().m_cbClose = OnCloseResult;
	}

	private void OnCloseResult ()
	{
		// The slot is looked up again by InvId after the save update, so the redraw uses the
		// current level rather than the old slot data.
		m_itemSlot = GamePlay.data.Player.GetItemSlotFromInvId (m_itemSlot.InvId);
		SetItemSlot (m_itemSlot);
	}
}
