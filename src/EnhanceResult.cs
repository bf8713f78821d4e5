/*
 * Plays the animated outcome of one enhancement. SetResult fills in the item, the stat changes and
 * the material's particle effect, then starts the "in" animation. StartFillGuage sets the gauge
 * target and moves to state 1, after which Update steps through the states. m_nState goes 0 (set
 * up), 1 (gauge filling), 2 (outcome shown, waiting for a click) and 3 (closing), and ExitDLG runs
 * the close callback before destroying the dialog.
 */
using UnityEngine;
using LitJson;

public class EnhanceResult : MonoBehaviour
{
	Animator m_anim;
	int m_nSuccess;
	int m_nState;

	Guage m_guage;
	internal System.Action m_cbClose;
	ItemSlot m_itmSlot;

	int m_nNewElv, m_nOldElv;

	/// <summary>
	/// Particle effects indexed by the material index passed to SetResult, so there must be one
	/// entry per material slot.
	/// </summary>
	public GameObject[] m_Effect;



	// Use this for initialization
	void Start ()
	{
	
	}

	float m_ftime;
	// Update is called once per frame
	void Update ()
	{
		// Waits for the gauge to stop, then plays the success or failed animation; on success the
		// rank label changes to the new level only at this point.
		if(m_nState == 1)
		{
			if(m_guage.IsValueStopUpdate())
			{
				if(m_nSuccess == 1)
				{
					m_anim.Play("success");
					SceneManage.PlaySound("stars3", false);
					TypogenicText imgElv = transform.Find("DLG/img_pic/text_rank").GetComponent<TypogenicText>();
					imgElv.Text = "+"+m_nNewElv;
				}
				else
				{
					SceneManage.PlaySound("enchant_fail", false);
					m_anim.Play("failed");
				}

				m_ftime = 0;
				m_nState = 2;
			}
		}
		else if(m_nState == 2)
		{
			// Unscaled time keeps counting even when Time.timeScale is 0.
			m_ftime += Time.unscaledDeltaTime;
			if(Input.GetMouseButtonUp(0))
			{
				// The dialog stays up at least 1.5 seconds after the outcome. A click at 0.4 s
				// closes it after 1.1 s, and a click after 1.5 s closes it after 0.01 s. State 3
				// stops later clicks from scheduling again.
				float nDelay = 1.5f - m_ftime;
				if(nDelay < 0)
					nDelay = 0.01f;
				m_nState = 3;
				Invoke("ExitDLG", nDelay);
			}
		}
	}

	void ExitDLG()
	{
		if(m_cbClose != null)
			m_cbClose();
		Destroy(gameObject);
	}


	/// <summary>
	/// With nSuccess 1 the dialog shows the old level and the stat changes; with any other value it
	/// shows the current level. nSoulId is the selected material index.
	/// </summary>
	public void SetResult(int nSuccess, ItemSlot itmSlot, JsonData jsResult, int nSoulId)
	{
		m_nSuccess = nSuccess;
		m_anim = GetComponent<Animator>();
		m_nState = 0;

		m_guage = transform.Find("DLG/enhance_bar").GetComponent<Guage>();
		m_guage.SetValue(0, 0, 1);

		TypogenicText textHd = transform.Find("DLG/text_header").GetComponent<TypogenicText>();
		SpriteRenderer iconSpr = transform.Find("DLG/img_pic").GetComponent<SpriteRenderer>();
		StarShow imgStar = transform.Find("DLG/img_pic/star").GetComponent<StarShow>();
		TypogenicText imgElv = transform.Find("DLG/img_pic/text_rank").GetComponent<TypogenicText>();

		textHd.Text = itmSlot.ITEM.Title.ToUpper();
		iconSpr.sprite = itmSlot.ITEM.GetItemSprite();
		imgStar.ShowStar(itmSlot.Star());

		m_itmSlot = itmSlot;

		if(nSuccess == 1)
		{
			m_nOldElv = (int)jsResult["old_elv"];
			m_nNewElv = (int)jsResult["new_elv"];

			if(m_nOldElv == 0)
				imgElv.Text = "";
			else
				imgElv.Text = "+"+m_nOldElv;
			
			//Detail
			TypogenicText textDetailKey = transform.Find("DLG/upgrade_detail/text_detail_header").GetComponent<TypogenicText>();
			TypogenicText textDetailVal = transform.Find("DLG/upgrade_detail/text_detail_value").GetComponent<TypogenicText>();
			TypogenicText textDetailNewVal = transform.Find("DLG/upgrade_detail/text_detail_next_value").GetComponent<TypogenicText>();

			GameObject[] m_goSign = new GameObject[3];
			int nSign = 0;
			m_goSign[0] = transform.Find("DLG/upgrade_detail/text_detail_next_sign/sign_1").gameObject;
			m_goSign[1] = transform.Find("DLG/upgrade_detail/text_detail_next_sign/sign_2").gameObject;
			m_goSign[2] = transform.Find("DLG/upgrade_detail/text_detail_next_sign/sign_3").gameObject;

			m_goSign[0].SetActive(false);
			m_goSign[1].SetActive(false);
			m_goSign[2].SetActive(false);

			ItemAttr itmAttIn = new ItemAttr(jsResult["old_enh"]);
			ItemAttr itmAttOut = new ItemAttr(jsResult["new_enh"]);
			string resultInHead = m_itmSlot.ITEM.GetAttributeHeaderWithItemAttr(itmAttIn);
			string resultOutHead = m_itmSlot.ITEM.GetAttributeHeaderWithItemAttr(itmAttOut);
			string[] oldKeys = resultInHead.Split('\n');
			string[] outKeys = resultOutHead.Split('\n');

			bool bZero = false;
			if(oldKeys.Length != outKeys.Length)
				bZero = true;


			textDetailKey.Text = resultOutHead;

			string textDLKeyHead = "", textDLKeyVal = "";
			// Each row compares the attribute value before and after, with a missing old value
			// read as 0. A changed row shows the new value and its sign, and an unchanged row
			// shows a blank line. nSign advances either way, so each sign stays on its row.
			for(int i = 0; i < (outKeys.Length - 1); i ++)
			{
				string outVal = m_itmSlot.ITEM.GetAttributeValueWithItemAttr(outKeys[i].Replace(" ", ""), itmAttOut);
				string oldVal = m_itmSlot.ITEM.GetAttributeValueWithItemAttr(oldKeys[i].Replace(" ", ""), itmAttIn);
				if(oldVal.Equals(""))
					oldVal = "0";

				if(oldVal != outVal)
				{
					textDLKeyHead = textDLKeyHead + outVal + "\n";
					m_goSign[nSign].SetActive(true);
					nSign ++;
				}
				else
				{
					textDLKeyHead += "\n";
					nSign ++;
				}
				textDLKeyVal = textDLKeyVal + oldVal + "\n";
			}
			textDetailVal.Text = textDLKeyVal;
			textDetailNewVal.Text = textDLKeyHead;

			// The new enhancement JSON is URI-escaped with its braces removed. From level 10 up,
			// it is sent through the socket manager along with the item ID and level.
			string strHash = System.Uri.EscapeUriString(jsResult["new_enh"].ToJson());
			strHash = strHash.Replace("{", "");
			strHash = strHash.Replace("}", "");

			if(m_nNewElv > 9)
				socketmanager.Obj.say_upgradeweapon("" +itmSlot.ITEM.ID, "" + m_nNewElv, strHash);
		}
		else
		{
			imgElv.Text = "+"+itmSlot.ELV;
		}

		GameObject goParticle = m_Effect[nSoulId];
		goParticle.SetActive(true);

		// On failure the Ray1 child of the effect is hidden.
		if(nSuccess == 0)
		{
			goParticle.transform.Find("Ray1").gameObject.SetActive(false);
		}

		m_anim.Play("in");
	}

	/// <summary>
	/// Success fills the gauge to 1, failure stops it at a random point from 0.4 to 0.9, and other
	/// values set no target. Moving to state 1 lets Update watch for the gauge to stop.
	/// </summary>
	public void StartFillGuage()
	{
		if(m_nSuccess == 1)
		{
			m_guage.SetValue(1, 1, 2);
		}
		else if(m_nSuccess == 0)
		{
			float nMaxScale = Random.Range(0.4f, 0.9f);
			m_guage.SetValue(nMaxScale, 1, 2);
		}
		m_guage.m_fConstSpeed = 0.4f;
		m_nState = 1;
	}

	public void PlaySound(string strPlaySound)
	{
		SceneManage.PlaySound(strPlaySound, false);
	}
}
