/*
 * Animates the outcome of one enhance attempt. SetResult fills the item visuals and, on success
 * (nSuccess 1), lists attribute values that differ between the server's old and new enhancement
 * sets, then plays "in". StartFillGuage sets the gauge target and enters state 1. Update waits for
 * the gauge to stop, plays the success or failure animation and sound, and enters state 2. A mouse
 * release then enters state 3 and schedules ExitDLG, which runs m_cbClose and destroys the popup.
 */
using System;
using LitJson;
using UnityEngine;

public partial class EnhanceResult : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
	{
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (m_nState == 1) {
			if (m_guage.IsValueStopUpdate ()) {

				// play sound
				if (m_nSuccess == 1) {
					m_anim.Play ("success");
					SceneManage.PlaySound ("stars3", false);

					TypogenicText textRank = transform.Find ("DLG/img_pic/text_rank").GetComponent<TypogenicText> ();
					// On success, the rank label changes from the old level to the new one only
					// when the gauge finishes.
					textRank.Text = "+" + m_nNewElv;
				} else {
					SceneManage.PlaySound ("enchant_fail", false);
					m_anim.Play ("failed");
				}

				m_ftime = 0;
				m_nState = 2;
			}
		} else if (m_nState == 2) {
			m_ftime += Time.unscaledDeltaTime;
			if (Input.GetMouseButtonUp (0)) {

				// Closing waits until at least 1.5 s have passed since the result appeared. A
				// click at 0.4 s exits 1.1 s later, and a click at 2 s exits after 0.01 s.
				// Unscaled time keeps this working when the time scale is changed.
				float destroy_time = 1.5f - m_ftime;
				if (destroy_time < 0) {
					destroy_time = 0.01f;
				}
				// State 3 stops further clicks from scheduling ExitDLG again.
				m_nState = 3;
				Invoke ("ExitDLG", destroy_time);
			}
		}

	}

	private void ExitDLG ()
	{
		if (m_cbClose != null) {
			m_cbClose ();
		}
		Destroy (gameObject);
	}

	public void SetResult (int nSuccess, ItemSlot itmSlot, JsonData jsResult, int nSoulId)
	{
		m_nSuccess = nSuccess;

		m_anim = GetComponent<Animator> ();
		m_nState = 0;

		m_guage = transform.Find ("DLG/enhance_bar").GetComponent<Guage> ();
		m_guage.SetValue (0, 0, 1);

		TypogenicText textHeader = transform.Find ("DLG/text_header").GetComponent<TypogenicText> ();
		SpriteRenderer sprItem = transform.Find ("DLG/img_pic").GetComponent<SpriteRenderer> ();
		StarShow starItem = transform.Find ("DLG/img_pic/star").GetComponent<StarShow> ();
		TypogenicText textRank = transform.Find ("DLG/img_pic/text_rank").GetComponent<TypogenicText> ();

		textHeader.Text = itmSlot.ITEM.Title.ToUpper ();
		sprItem.sprite = itmSlot.ITEM.GetItemSprite ();
		starItem.ShowStar (itmSlot.Star ());

		m_itmSlot = itmSlot;

		if (nSuccess == 1) {

			// The old and new levels come from the server result, and the label shows the old
			// level until Update reveals the new one.
			m_nOldElv = (int)jsResult ["old_elv"];
			m_nNewElv = (int)jsResult ["new_elv"];

			if (m_nOldElv == 0) {
				textRank.Text = "";
			} else {
				textRank.Text = "+" + m_nOldElv;
			}

			TypogenicText textDetail_Header = transform.Find ("DLG/upgrade_detail/text_detail_header").GetComponent<TypogenicText> ();
			TypogenicText textDetail_Value = transform.Find ("DLG/upgrade_detail/text_detail_value").GetComponent<TypogenicText> ();
			TypogenicText textDetail_Value_Diff = transform.Find ("DLG/upgrade_detail/text_detail_next_value").GetComponent<TypogenicText> ();

			GameObject[] goSign = new GameObject[3];
			int nSignIdx = 0;
			goSign [0] = transform.Find ("DLG/upgrade_detail/text_detail_next_sign/sign_1").gameObject;
			goSign [1] = transform.Find ("DLG/upgrade_detail/text_detail_next_sign/sign_2").gameObject;
			goSign [2] = transform.Find ("DLG/upgrade_detail/text_detail_next_sign/sign_3").gameObject;

			goSign [0].SetActive (false);
			goSign [1].SetActive (false);
			goSign [2].SetActive (false);

			ItemAttr attrOldEnh = new ItemAttr (jsResult ["old_enh"]);
			ItemAttr attrNewEnh = new ItemAttr (jsResult ["new_enh"]);

			string oldValue = m_itmSlot.ITEM.GetAttributeHeaderWithItemAttr (attrOldEnh);
			string newValue = m_itmSlot.ITEM.GetAttributeHeaderWithItemAttr (attrNewEnh);

			string[] oldArr = oldValue.Split ('\n');
			string[] newArr = newValue.Split ('\n');

			textDetail_Header.Text = newValue;

			string strValDiff = "";
			string strValOld = "";
			// Each new-set attribute line, except the final split piece, is looked up in both sets
			// by its header with spaces removed. A missing old value counts as "0". Unchanged rows
			// add a blank diff line but still advance nSignIdx, so the signs stay aligned with
			// rows.
			for (int idx = 0; idx < newArr.Length - 1; idx++) {

				string text_new = m_itmSlot.ITEM.GetAttributeValueWithItemAttr (newArr [idx].Replace (" ", ""), attrNewEnh);
				string text_old = m_itmSlot.ITEM.GetAttributeValueWithItemAttr (oldArr [idx].Replace (" ", ""), attrOldEnh);

				if (text_old.Equals ("")) {
					text_old = "0";
				}

				if (text_old != text_new) {
					strValDiff += text_new + "\n";
					goSign [nSignIdx].SetActive (true);
					nSignIdx++;
				} else {
					strValDiff += "\n";
					nSignIdx++;
				}

				strValOld += text_old + "\n";
			}

			textDetail_Value.Text = strValOld;
			textDetail_Value_Diff.Text = strValDiff;

			// The new enhancement set is serialized, URI-escaped and stripped of braces. It is
			// sent only when the new level is above 9.
			string res = Uri.EscapeUriString (jsResult ["new_enh"].ToJson ());
			res = res.Replace ("{", "");
			res = res.Replace ("}", "");

			if (m_nNewElv > 9) {
				socketmanager.Obj.say_upgradeweapon ("" + itmSlot.ITEM.ID, m_nNewElv + "", res);
			}

		} else {
			textRank.Text = "+" + itmSlot.ELV;
		}

		// nSoulId is the material index chosen in the dialog and selects which effect plays. On
		// failure, its Ray1 child is hidden.
		GameObject objEffSoul = m_Effect [nSoulId];
		objEffSoul.SetActive (true);
		if (nSuccess == 0) {
			objEffSoul.transform.Find ("Ray1").gameObject.SetActive (false);
		}

		m_anim.Play ("in");
	}

	/// <summary>
	/// Success aims the bar at full (1.0). Failure aims it at a random 0.4–0.9, so the bar stops
	/// short.
	/// </summary>
	public void StartFillGuage ()
	{
		if (m_nSuccess == 1) {
			m_guage.SetValue (1.0f, 1.0f, 2);
		} else if (m_nSuccess == 0) {
			float rand = UnityEngine.Random.Range (0.4f, 0.9f);
			m_guage.SetValue (rand, 1.0f, 2);
		}

		m_guage.m_fConstSpeed = 0.4f;
		m_nState = 1;

	}

	public void PlaySound (string strPlaySound)
	{
		SceneManage.PlaySound (strPlaySound, false);
	}
}
