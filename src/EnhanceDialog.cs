/*
 * Runs the item enhancement dialog. SetItemSlot fills the six material slots with owned counts,
 * the item icon, the sell price and the success chance. UpdateCursor then marks the chosen
 * material, and UpdateInfo previews the stat ranges the next level could reach. Picking a material
 * reruns the preview, and both the enhance and purge buttons send server requests answered by
 * CBEnhanceDone. A successful reply updates the game save, sets the data-changed flag, and either
 * rebuilds the dialog from the refreshed slot or opens an EnhanceResult dialog that rebuilds it on
 * close.
 */
using UnityEngine;
using LitJson;

public class EnhanceDialog : MonoBehaviour
{
	HudInput m_btClose;
	/// <summary>
	/// Zero-based index into itmEnhance and the six slot rows; it stays 0 until a slot is clicked,
	/// so the first material starts selected.
	/// </summary>
	int m_nMatSelectID;
	GameObject[] m_gCursor;
	TypogenicText m_textHeader;
	TypogenicText m_textValOld;
	TypogenicText m_textValNext;
	ItemSlot m_itemSlot;
	System.Action<bool> m_OnClose;
	/// <summary>
	/// Set once a server reply updates the save, and handed to the close callback so the caller
	/// knows whether to refresh.
	/// </summary>
	bool m_bDataChage;
	GameObject m_iconCoin;

	/// <summary>
	/// Item IDs of the six enhancement materials in slot order img_mat_1 to img_mat_6; the selected
	/// index picks both the slot row and the material sent to the server.
	/// </summary>
	int[] itmEnhance = new int[6] { 298, 299, 300, 301, 302, 303 };
	/// <summary>
	/// Three sign markers beside the next-value column, one for each previewed stat row that gets a
	/// range.
	/// </summary>
	GameObject[] m_goSign = new GameObject[3];

	// Use this for initialization
	void Start ()
	{
		m_btClose = transform.Find("bt_close").GetComponent<HudInput>();
		m_btClose.SetMouseUpCallback(OnBtClose);
		m_bDataChage = false;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	void OnBtClose(GameObject go)
	{
		// The callback runs before the dialog is destroyed and receives whether the save changed.
		if(m_OnClose != null)
			m_OnClose(m_bDataChage);
		Destroy(gameObject);
	}

	public void SetOnClose(System.Action<bool> acClose)
	{
		m_OnClose = acClose;		
	}

	/// <summary>
	/// Rebuilds the whole dialog for one item and runs again after each server reply, so counts and
	/// labels come from the current save. It must run before UpdateCursor, which uses the cursor
	/// array created here.
	/// </summary>
	public void SetItemSlot(ItemSlot itm)
	{
		m_itemSlot = itm;

		m_gCursor = new GameObject[6];

		for(int i = 0; i < 6; i ++)
		{
			int n = i + 1;
			SpriteRenderer matSpr = transform.Find("enchant_mat/img_mat_" + n).GetComponent<SpriteRenderer>();
			StarShow matStar = transform.Find("enchant_mat/img_mat_" + n + "/star").GetComponent<StarShow>();
			TypogenicText matTxt = transform.Find("enchant_mat/img_mat_" + n + "/text_num").GetComponent<TypogenicText>();
			m_gCursor[i] = transform.Find("enchant_mat/img_mat_" + n + "/cursor").gameObject;
			m_gCursor[i].SetActive(false);

			transform.Find("enchant_mat/img_mat_" + n).GetComponent<HudInput>().SetMouseUpCallback(OnSelMat);

			GameItemData itmData = HeroDataBase.Item(""+itmEnhance[i]);
			matSpr.sprite = itmData.GetItemSprite();
			matStar.ShowStar(itmData.Star());
			int nHas = GamePlay.data.Player.GetNumItem(""+itmEnhance[i]);
			// Each enhancement uses one material, so the label reads owned/1 and turns red when
			// none is owned.
			matTxt.Text = nHas + "/" + 1;
			if(nHas < 1)
				matTxt.ColorBottomLeft = Color.red;
			else
				matTxt.ColorBottomLeft = Color.white;
		}

		SpriteRenderer iconSpr = transform.Find("img_pic").GetComponent<SpriteRenderer>();
		StarShow imgStar = transform.Find("img_pic/star").GetComponent<StarShow>();
		TypogenicText imgElv = transform.Find("img_pic/text_rank").GetComponent<TypogenicText>();
		TypogenicText textSellPrice = transform.Find("text_sell_price").GetComponent<TypogenicText>();
		TypogenicText textEnhancechance = transform.Find("text_enchant_chance").GetComponent<TypogenicText>();
		GameObject gIconcoin = transform.Find("icon_coin").gameObject;

		// The sell price is 20% of the buy price plus 10% per enhancement level, each part
		// truncated. For example, BuyPrice 1000 at ELV 3 gives 200 + 3 × 100 = 500.
		int nSellPrice = (int)(0.2f * itm.BuyPrice);
		for(int i = 1; i < (itm.ELV + 1); i ++)
		{
			nSellPrice += (int)(0.1f * itm.BuyPrice);
		}

		// The chance shows 0 unless ELV is within 0–19 and the table entry lies within 0–100. The
		// range check comes first, so ELV 20 never indexes the table.
		int nEnhancePer = 0;
		int nTableMax = itm.ELV;
		if((nTableMax>=0 && nTableMax < 20) && (int)(EnhanceMinMax.m_arrEnhanceChance[itm.ELV]) >=0 && (int)(EnhanceMinMax.m_arrEnhanceChance[itm.ELV]) <=100)
		   nEnhancePer = (int)(EnhanceMinMax.m_arrEnhanceChance[itm.ELV]);
		textEnhancechance.Text = GameUtil.TEXT("text_enchant_chance", nEnhancePer);
		textSellPrice.Text = GameUtil.COMMA_NUM(nSellPrice);
		// The mesh is rebuilt so that Width reflects the new text before the coin is placed.
		textSellPrice.RebuildMesh();
		Vector3 pos = textSellPrice.transform.position;
		// Moves the coin's centre left of the text's centre by half the text width plus half the
		// coin width, so the coin sits just left of the price.
		pos.x = pos.x - (textSellPrice.Width/2.0f + gIconcoin.GetComponent<SpriteRenderer>().bounds.size.x/2.0f);
		Vector3 pos2 = gIconcoin.transform.position;
		pos2.x = pos.x;
		gIconcoin.transform.position = pos2;
		

		if(itm.ELV == 0)
			imgElv.Text = "";
		else
			imgElv.Text = "+"+itm.ELV;
		iconSpr.sprite = itm.GetItemSprite();
		imgStar.ShowStar(itm.Star());

		UpdateCursor();
		UpdateInfo();
	}

	void OnEnhance(GameObject go)
	{
		SendAnalytic.SendEnhanceItem(""+m_itemSlot.ITEM.ID, ""+itmEnhance[m_nMatSelectID], m_itemSlot.ELV);
		CallService.Use(this).Enhance(CBEnhanceDone, m_itemSlot.InvId, itmEnhance[m_nMatSelectID]);
	}

	void OnPurge(GameObject go)
	{
		GameUtil.ShowMessageBoxCraftClaim(GameUtil.TEXT("inventory_enchace_purge_header"), 
		                                  GameUtil.TEXT("inventory_enchace_purge_detail"),
		                                  (m_itemSlot.ELV * 100), 
		                                  () => {CallService.Use(this).Purge(CBEnhanceDone, m_itemSlot.InvId);}, 
		                                  null 
		                                  , "UI_12");
	}

	/// <summary>
	/// Slot objects are named img_mat_1 to img_mat_6; the number after the prefix, minus one,
	/// becomes the selected index.
	/// </summary>
	void OnSelMat(GameObject go)
	{
		string strName = go.name.Replace("img_mat_", "");
		m_nMatSelectID = int.Parse(strName) - 1;
		UpdateCursor();
		UpdateInfo();
	}

	void UpdateCursor()
	{
		for(int i = 0; i < 6; i ++)
		{
			m_gCursor[i].SetActive(false);
		}
		
		m_gCursor[m_nMatSelectID].SetActive(true);
		return;
	}

	/// <summary>
	/// Shows the current stats and previews the range each stat could reach after one more
	/// enhancement with the selected material. It also enables or disables the purge and enhance
	/// buttons by level.
	/// </summary>
	void UpdateInfo()
	{
		transform.Find("text_header").GetComponent<TypogenicText>().Text = m_itemSlot.ITEM.Title.ToUpper();
		m_textHeader = transform.Find("text_detail_header").GetComponent<TypogenicText>();
		m_textValOld = transform.Find("text_detail_value").GetComponent<TypogenicText>();
		m_textValNext = transform.Find("text_detail_next_value").GetComponent<TypogenicText>();

		m_goSign[0] = transform.Find("text_detail_next_sign/sign_1").gameObject;
		m_goSign[1] = transform.Find("text_detail_next_sign/sign_2").gameObject;
		m_goSign[2] = transform.Find("text_detail_next_sign/sign_3").gameObject;
		transform.Find("text_new_attr").gameObject.SetActive(false);

		string strAtKey = m_itemSlot.GetAttributeHeader();
		string strAtVal = m_itemSlot.GetAttributeValue();

		m_textHeader.Text = strAtKey;
		// The current column drops plus signs, while int.Parse below reads the unchanged values,
		// which it accepts with a leading sign.
		m_textValOld.Text = strAtVal.Replace("+", "");

		string[] keys = strAtKey.Split('\n');
		string[] values = strAtVal.Split('\n');
		m_textValNext.Text = "";

		//Button Check
		HudInput btEnhance = transform.Find("enhance_set/bt_enhance1").GetComponent<HudInput>();
		HudInput btPurge = transform.Find("enhance_set/bt_purge").GetComponent<HudInput>();

		//Deactive
		if(m_itemSlot.ELV == 0)
		{
			btPurge.SetMouseUpCallback(null);
			btPurge.m_bEnable = false;
			GameUtil.UpdateBtnSelected(btPurge.gameObject, 0.3f);
		}
		else
		{
			btPurge.SetMouseUpCallback(OnPurge);
			btPurge.m_bEnable = true;
			GameUtil.UpdateBtnSelected(btPurge.gameObject, 1);
		}

		if(m_itemSlot.ELV == 20)
		{
			btEnhance.SetMouseUpCallback(null);
			btEnhance.m_bEnable = false;
			GameUtil.UpdateBtnSelected(btEnhance.gameObject, 0.3f);
		}
		else
		{
			btEnhance.SetMouseUpCallback(OnEnhance);
			btEnhance.m_bEnable = true;
			GameUtil.UpdateBtnSelected(btEnhance.gameObject, 1);
		}


		// Every fourth level (ELV 3, 7, 11, 15, 19) the text_new_attr label is shown when the
		// header splits into fewer than four pieces.
		if((m_itemSlot.ELV + 1) % 4 == 0)
		{
			if(keys.Length < 4)
			{
				transform.Find("text_new_attr").gameObject.SetActive(true);
			}
		}


		m_goSign[0].SetActive(false);
		m_goSign[1].SetActive(false);
		m_goSign[2].SetActive(false);
		int iNext = 0;

		//Header
		for(int i = 0; i < (keys.Length - 1); i ++)
		{
			// Gains start from the per-material min/max tables, and HP uses the accessory or armor
			// tables indexed by star count minus one. Some stats are scaled down and rounded up: a
			// base of 10 gives 8 for MAG or Spirit, 3 for ACC, 1 for EVD and 4 for SPD.
			int nMin = (int)EnhanceMinMax.m_min[m_nMatSelectID];
			int nMax = (int)EnhanceMinMax.m_max[m_nMatSelectID];

			if(keys[i].Equals("ATK"))
			{
			}
			if(keys[i].Equals("DEF"))
			{
			}
			if(keys[i].Equals("HP"))
			{
				if(m_itemSlot.ITEM.EQType.Equals("accessory"))
				{
					nMin = (int)EnhanceMinMax.GetMinACC(m_itemSlot.Star() - 1, m_nMatSelectID);
					nMax = (int)EnhanceMinMax.GetMaxACC(m_itemSlot.Star() - 1, m_nMatSelectID);
				}
				else
				{
					nMin = (int)EnhanceMinMax.GetMinArmor(m_itemSlot.Star() - 1, m_nMatSelectID);
					nMax = (int)EnhanceMinMax.GetMaxArmor(m_itemSlot.Star() - 1, m_nMatSelectID);
				}

			}
			if(keys[i].Equals("MAG"))
			{
				nMin = (int)Mathf.Ceil((float)nMin/1.25f);
				nMax = (int)Mathf.Ceil((float)nMax/1.25f);
			}
			if(keys[i].Equals("Spirit"))
			{
				nMin = (int)Mathf.Ceil((float)nMin/1.25f);
				nMax = (int)Mathf.Ceil((float)nMax/1.25f);
			}
			if(keys[i].Equals("ACC"))
			{
				nMin = (int)Mathf.Ceil((float)nMin/4.0f);
				nMax = (int)Mathf.Ceil((float)nMax/4.0f);
			}
			if(keys[i].Equals("EVD"))
			{
				nMin = (int)Mathf.Ceil((float)nMin/10.0f);
				nMax = (int)Mathf.Ceil((float)nMax/10.0f);
			}
			if(keys[i].Equals("SPD"))
			{
				nMin = (int)Mathf.Ceil((float)nMin/2.5f);
				nMax = (int)Mathf.Ceil((float)nMax/2.5f);
			}

			//Value
			if(i == 0)
			{
				int nValNmin = int.Parse(values[i]) + nMin;
				int nValNmax = int.Parse(values[i]) + nMax;
				m_textValNext.Text = m_textValNext.Text + "(" + nValNmin + " - " + nValNmax + ")\n";
				m_goSign[iNext].SetActive(true);
				iNext ++;
			}
			else
			{
				// Other stats get a range only every fourth level, running from the unchanged
				// value up to value+max; otherwise a blank line keeps the rows aligned.
				if(((m_itemSlot.ELV+1) % 4) == 0)
				{
					int nValNmin = int.Parse(values[i]);
					int nValNmax = int.Parse(values[i]) + nMax;

					m_textValNext.Text = m_textValNext.Text + "(" + nValNmin + " - " + nValNmax + ")\n";

					m_goSign[iNext].SetActive(true);
					iNext ++;
				}
				else
				{
					m_textValNext.Text = m_textValNext.Text + "\n";
				}
			}
		}

	}

	/// <summary>
	/// Shared reply handler for enhance and purge. Nothing happens when status is not 1. A success
	/// of -1 only reloads the slot and rebuilds the dialog, and any other value opens the animated
	/// result dialog.
	/// </summary>
	public void CBEnhanceDone(bool access, string result)
	{
		if(access)
		{			
			JsonReader reader = new JsonReader(result);
			JsonData data = LitJson.JsonMapper.ToObject(reader);
			if(data["status"].ToString()=="1")
			{
				JsonData result_data = data["data"];
				// The save is updated first so that the later lookups by InvId see the new level
				// and material counts.
				GamePlay.data.UpdateGameSave(result_data, true);
				m_bDataChage = true;
				int nSuccess = (int)result_data["success"];
				if(nSuccess == -1)
				{
					m_itemSlot = GamePlay.data.Player.GetItemSlotFromInvId(m_itemSlot.InvId);
					SetItemSlot(m_itemSlot);
					SceneManage.PlaySound("stars3", false);
				}
				else
				{
					ShowResult(nSuccess, result_data["result"]);
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), 
			                        () => {}, "UI_12");
		}
	}

	void ShowResult(int nSuccess, JsonData jsResult)
	{
		// The result prefab gets the selected material index, which picks its particle effect, and
		// it calls OnCloseResult when it closes.
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prepare/Enhance_result"));
		go.GetComponent<EnhanceResult>().SetResult(nSuccess, m_itemSlot, jsResult, m_nMatSelectID);
		go.GetComponent<EnhanceResult>().m_cbClose = OnCloseResult;
	}

	/// <summary>
	/// The slot is fetched again by inventory ID because the save was replaced, and then the dialog
	/// is rebuilt from it.
	/// </summary>
	void OnCloseResult()
	{
		m_itemSlot = GamePlay.data.Player.GetItemSlotFromInvId(m_itemSlot.InvId);
		SetItemSlot(m_itemSlot);
	}
}
