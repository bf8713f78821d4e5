/*
 * Drives a character management screen. It builds references to its tab pages, buttons and five
 * equipment slots once, then handles equipment-slot clicks, tab switching, browsing to the
 * previous or next character and drag-rotation of the 3D model each frame. Characters are browsed
 * through m_arrListSort, a sorted list of SortId entries: m_nCurrentSlotId indexes that list and
 * GetRealId maps an index to the character list's slot id. ChangeData rebuilds the list, resolves
 * the current index, refreshes the pages and requests the model, which LoadModel places when it
 * arrives. Before switching characters or closing, SaveCharacter compares the character's JSON
 * with the snapshot taken in ChangeData and, if it differs, sends an update whose callback closes
 * the screen or reloads the data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Tacticsoft;
using System;
using System.Linq;
using InAppPurchaseValidator;

public partial class CharacterManage : MonoBehaviour
{
	/// <summary>
	/// Camera used by IsIntersectModel to cast rays against the 3D model; it is looked up by tag in
	/// Start.
	/// </summary>
	private Camera m_3dCam;

	private void Start()
	{
		m_3dCam = GameObject.FindGameObjectWithTag("3d_cam").GetComponent<Camera>();
		// Show also calls InitValue, so whichever of the two runs first does the setup.
		this.InitValue();
	}

	private void InitValue()
	{
        // The flag makes every call after the first a no-op, so Start and Show can both call this
        // in either order.
        if (bInit)
        {
            return;
        }

		m_btn = new HudInput[7];
		m_EquipmentBlock = new SpriteRenderer[5];
		m_EquipmentSetFx = new Transform[5];
		

		// The "hercules" child only supplies the position, rotation, scale and layer that
		// LoadModel later applies to each loaded model. It is destroyed once these values have
		// been copied.
		Transform HeroFront_Tran = transform.Find("hercules");
		m_vPosModel = HeroFront_Tran.position;
		m_Quaternion = HeroFront_Tran.rotation;
		m_vModelScale = HeroFront_Tran.localScale;
		m_nLayer = HeroFront_Tran.gameObject.layer;
		Destroy(HeroFront_Tran.gameObject);
		
		// Order matters: indices 0 to 3 are the tab buttons and match the m_nTabId values
		// (UpdateButtonMode uses m_btn[m_nTabId]), 4 and 5 are the previous and next arrows, and 6
		// is the back button.
		m_btn[0] = transform.Find("ManageButton/infoButton").GetComponent<HudInput>();
		m_btn[1] = transform.Find("ManageButton/skillButton").GetComponent<HudInput>();
		m_btn[2] = transform.Find("ManageButton/evolveTab").GetComponent<HudInput>();
		m_btn[3] = transform.Find("ManageButton/fusionButton").GetComponent<HudInput>();
		m_btn[4] = transform.Find("backArrow").GetComponent<HudInput>();
		m_btn[5] = transform.Find("nextArrow").GetComponent<HudInput>();
		m_btn[6] = transform.Find("backButton").GetComponent<HudInput>();

		Transform tran_help= transform.Find("bt_help");
		tran_help.GetComponent<HudInput>().SetMouseUpCallback((GameObject g) =>
		{
			// A new DlgHelp is built over the dlg_help child each time the help button is
			// released.
			DlgHelp tDlgHelp = new DlgHelp(transform.Find("dlg_help"));
		});

		// The slot children are named itemSlot_1 to itemSlot_5 while the arrays are zero-based;
		// ProcessEquipmentSlot undoes this offset from the collider name. m_sprBlank keeps each
		// slot's empty sprite so UpdateEquipment can restore it.
		for (int i = 0; i < 5; i++)
		{
			m_EquipmentBlock[i] = transform.Find("EquipmentSlot/itemSlot_" + (i + 1)).GetComponent<SpriteRenderer>();
            m_EquipmentSetFx[i] = transform.Find("EquipmentSlot/itemSlot_" + (i + 1) + "/itemSlot_SetFX");
			m_sprBlank[i] = m_EquipmentBlock[i].sprite;
		}

        // In friend-visit mode the evolve and fusion tabs are hidden; ProcessEquipmentSlot also
        // ignores clicks in this mode.
        if (GamePlay.s_bVisitFriendMode)
        {
            m_btn[2].gameObject.SetActive(false);
            m_btn[3].gameObject.SetActive(false);
        }

        m_SlotHilight = transform.Find("EquipmentSlot/itemSlot_HL").GetComponent<SpriteRenderer>();
		m_SlotHilight.gameObject.SetActive(false);

		m_pEq = transform.Find("CharacterEquipment").GetComponent<PrepareEquipment>();
		m_pEq.m_pManagePage = this;
		m_pEq.m_acClose = OnEquipClose;

		m_TextHeroName = transform.Find("TextHeroName").GetComponent<TypogenicText>();
		m_TextItemSetAttribute = transform.Find("itemSet/ItemSetGroup/ItemSetAttribute").GetComponent<TypogenicText>();

		m_pSkill = transform.Find("TabCharacterSkill").GetComponent<PrepareSkill>();
		m_pEvo = transform.Find("TabEvolve").GetComponent<PrepareEvo>();
		m_pFusion = transform.Find("TabFusion").GetComponent<PrepareFusion>();

		m_pEvo.gameObject.SetActive(false);
		m_pFusion.gameObject.SetActive(false);

        m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
        m_nState = 0;

		m_charTypeInfo = transform.Find("charTypeInfo").gameObject;
		m_sprRoleIcon = transform.Find("charTypeInfo/role").GetComponent<CharTypeRoleIcon>();
		m_sprElmIcon = transform.Find("charTypeInfo/elm").GetComponent<SpriteRenderer>();

        bInit = true;

		m_pEq.Hide();
		m_pSkill.Hide();
		m_pEvo.Hide();
		m_pFusion.Hide();

		// Greys the tab buttons and draws the active tab's button white.
		UpdateButtonMode();
	}

	private void OnEquipClose()
	{
		m_SlotHilight.gameObject.SetActive(false);
	}

	private void Update()
	{
		// Slot clicks are checked every frame in either state. State 1 only discards button
		// presses until the equipment page closes.
		ProcessEquipmentSlot();

		if (m_nState == 0) ProcessState0();
		if (m_nState == 1) ProcessState1();
	}
    /// <summary>
    /// Converts the click through the UI camera into a 2D ray. A collider named itemSlot_N selects
    /// zero-based slot N-1, and that slot's lock key is built from the zero-based index. Example: a
    /// click on itemSlot_3 gives slot 2, checks the lock "itemSlot_2", and opens the equipment page
    /// with Show(1).
    /// </summary>
    void ProcessEquipmentSlot()
    {
        if (SceneAccount.m_bTGDC)
            return;

        if (Input.GetMouseButtonDown(0) && !GamePlay.s_bVisitFriendMode)
        {
            Vector3 m_mouse = m_uiCam.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(m_mouse.x, m_mouse.y), Vector2.zero);
            if (hit.collider != null)
            {
                if (hit.collider.name.Contains("itemSlot_"))
                {
                    string sId = hit.collider.name;
                    sId = sId.Replace("itemSlot_", string.Empty);

                    m_nEqSelectedSlotId = int.Parse(sId) - 1;
                    if (!StoryRuntime.Get().IsLock("itemSlot_" + m_nEqSelectedSlotId))
                    {
                        CharacterSlot tCharSlot = GamePlay.data.CharList.CharFromSlot(GetRealId(m_nCurrentSlotId));

                        string sItemEqId = tCharSlot.GetEquipSlot(m_nEqSelectedSlotId);
                        // An equipment slot value of "0" means the slot is empty; any other value
                        // is an inventory id.
                        if (!sItemEqId.Equals("0"))
                        {
                            m_pEq.CurrentItemEquip = GamePlay.data.Player.GetItemSlotFromInvId(sItemEqId);
                        }
                        else
                        {
                            m_pEq.CurrentItemEquip = null;
                        }

                        m_SlotHilight.gameObject.SetActive(true);
                        Vector3 pos = hit.collider.transform.position;
                        // The highlight is moved by -0.1 on z so it is not drawn at the same depth
                        // as the slot sprite.
                        pos.z -= 0.1f;

                        SceneManage.PlayClick();
                        m_SlotHilight.transform.position = pos;


                        // The slot id and the character must be set on the equipment page before
                        // Show. The page mode is chosen from the slot: slots 0 and 1 give 0, slot
                        // 2 gives 1, and slots 3 and 4 give 2.
                        m_pEq.m_nCharEqSlotId = m_nEqSelectedSlotId;
                        m_pEq.m_CurrentChar = tCharSlot;
                        if (m_nEqSelectedSlotId == 0 || m_nEqSelectedSlotId == 1) m_pEq.Show(0);
                        else if (m_nEqSelectedSlotId == 2) m_pEq.Show(1);

                        if (m_nEqSelectedSlotId == 3 || m_nEqSelectedSlotId == 4) m_pEq.Show(2);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Process the state0.
	/// </summary>
	void ProcessState0()
	{
		// While a service call is loading, pending button presses are cleared and ignored, so
		// nothing fires after the call returns.
		if (CallService.Use(null).IsLoading())
		{
			for (int i = 0; i < m_btn.Length; i++)
				m_btn[i].ClearBtn();

			return;
		}

		// A tab button acts only when its story lock is off and it is not already the active tab.
		// The story system receives the message before the tab switches. The fusion button has no
		// lock check.
		if (m_btn[0].Up && !StoryRuntime.Get().IsLock("bt_info") && m_nTabId != 0) { StorySystem.SendGameMessage("bt_info"); ShowInfo(); }
		if (m_btn[1].Up && !StoryRuntime.Get().IsLock("bt_skill") && m_nTabId != 1) { StorySystem.SendGameMessage("bt_skill"); ShowSkill(); }
		if (m_btn[2].Up && !StoryRuntime.Get().IsLock("bt_evo") && m_nTabId != 2) { StorySystem.SendGameMessage("bt_evo"); ShowEvolution(); }
		if (m_btn[3].Up && m_nTabId != 3) { StorySystem.SendGameMessage("fusionButton"); ShowFusion(); }

		if (m_btn[6].Up && !StoryRuntime.Get().IsLock("bt_charmanage_back"))
		{
			// m_bClose tells CBUpdateCharacter to close the screen after a successful save. If
			// nothing changed, SaveCharacter returns false and the screen closes at once.
			m_bClose = true;
			if (!SaveCharacter())
			{
				StorySystem.SendGameMessage("bt_charmanage_back");
				Hide();
			}
		}

		// The arrows are hidden and ignored while the fusion page is open, so the character cannot
		// change during fusion.
		if (!m_pFusion.IsShow())
		{
			CheckArrowShow();

			if (m_btn[4].Up && !StoryRuntime.Get().IsLock("bt_charmanage_prev"))
			{
				StorySystem.SendGameMessage("bt_charmanage_prev");
				// Walks back from the current position, skipping entries that are not Normal
				// rarity. Entries whose slot is null are skipped as well.
				bool bFind = false;
				int nId = m_nCurrentSlotId;
				nId--;

				// Example: with the current index 3, entry 2 not Normal and entry 1 Normal, the
				// scan stops with m_nCurrentSlotId = 1. If no Normal entry exists before the
				// current one, the index is unchanged and nothing is reloaded.
				while (bFind == false && nId > -1)
				{
					CharacterSlot tempSlot = GamePlay.data.CharList.CharFromSlot(GetRealId(nId));

					if (tempSlot != null)
					{
						tempSlot.UpdateData(false);

						if (tempSlot.CharData.RTYPE == (int)HeroData.Rarity.Normal)
						{
							bFind = true;
							m_nCurrentSlotId = nId;
						}
						else
						{
							nId--;
							if(nId < 0)
							{
								break;
							}
						}
					}
					else
					{
						nId--;
					}
				}

				if (m_nCurrentSlotId < 0)
				{
					m_nCurrentSlotId = 0;
				}
				else if(bFind)
				{
					m_SlotHilight.gameObject.SetActive(false);
					m_pEq.HideEquipAndRemove();
					m_pEq.Hide();

					// If SaveCharacter sent an update, the reload is left to CBUpdateCharacter,
					// which calls ChangeData after the server accepts it. Otherwise the new
					// character loads immediately.
					if (!SaveCharacter())
					{
						ChangeData();
					}
				}
			}

			if (m_btn[5].Up && !StoryRuntime.Get().IsLock("bt_charmanage_next"))
			{
				StorySystem.SendGameMessage("bt_charmanage_next");
				// Mirrors the backward scan, moving forward and bounded by the list count.
				bool bFind = false;
				int nId = m_nCurrentSlotId;
				nId++;
				while (bFind == false && nId < m_arrListSort.Count)
				{
					CharacterSlot tempSlot = GamePlay.data.CharList.CharFromSlot(GetRealId(nId));

					if (tempSlot != null)
					{
						tempSlot.UpdateData(false);

						if (tempSlot.CharData.RTYPE == (int)HeroData.Rarity.Normal)
						{
							bFind = true;
							m_nCurrentSlotId = nId;
						}
						else
						{
							nId++;
							if (nId >= m_arrListSort.Count)
							{
								nId = m_arrListSort.Count - 1;	// go to end..
								break;
							}
						}
					}
					else
					{
						nId++;
					}
				}

				if (m_nCurrentSlotId >= m_arrListSort.Count)
				{
					m_nCurrentSlotId = m_arrListSort.Count - 1;
				}
				else if(bFind)
				{
					m_SlotHilight.gameObject.SetActive(false);
					m_pEq.HideEquipAndRemove();
					m_pEq.Hide();

					if (!SaveCharacter())
					{
						ChangeData();
					}
				}
			}
		}
		else
		{
			m_btn[4].Hide();
			m_btn[5].Hide();
		}

		// Buttons are cleared after they have been read, so each release is handled once.
		for (int i = 0; i < m_btn.Length; i++)
			m_btn[i].ClearBtn();

		// Model drag: state 0 waits for a press over the model, and state 1 rotates the model
		// around Y by the horizontal mouse delta each frame until release. Example: the mouse
		// moves from x=200 to x=180, the delta x is 20, and the model turns 20 degrees about Y.
		if (m_nInterActiveModelState == 0)
		{
			if (Input.GetMouseButton(0) && IsIntersectModel())
			{
				m_nInterActiveModelState = 1;
				m_vOldMouse = Input.mousePosition;
			}
		}
		else if(m_nInterActiveModelState == 1)
		{
			if (Input.GetMouseButtonUp(0))
			{
				m_nInterActiveModelState = 0;
			}
			else
			{
				Vector2 deltavector = m_vOldMouse - Input.mousePosition;
				m_Model.transform.Rotate(new Vector3(0.0f, deltavector.x, 0.0f));
			}
			m_vOldMouse = Input.mousePosition;
		}
	}

	/// <summary>
	/// Fusion is the only tab that hides the type and element info, and it receives the current
	/// model.
	/// </summary>
	private void ShowFusion()
	{
		m_nTabId = 3;
		m_charTypeInfo.SetActive(false);

		m_pInfo.Hide();
		m_pSkill.Hide();
		m_pEvo.Hide();
		m_pFusion.Show(m_Model);

		UpdateButtonMode();
	}

	private void ShowEvolution()
	{
		m_nTabId = 2;
		m_charTypeInfo.SetActive(true);

		m_pInfo.Hide();
		m_pFusion.Hide();
		m_pSkill.Hide();

		// The evolution page needs the model. LoadModel hands it over again when a newer model
		// arrives while this tab is active.
		m_pEvo.SetMainCharacter(m_Model);
		m_pEvo.Show();

		UpdateButtonMode();
	}

	private void ShowInfo()
	{
		m_nTabId = 0;
		m_charTypeInfo.SetActive(true);

		m_pSkill.Hide();
		m_pEvo.Hide();
		m_pFusion.Hide();
		m_pInfo.Show();

		UpdateButtonMode();
	}

	private void ShowSkill()
	{
		m_nTabId = 1;
		m_charTypeInfo.SetActive(true);

		m_pInfo.Hide();
		m_pEvo.Hide();
		m_pFusion.Hide();

		// The skill page receives the real character slot id, not the sorted index.
		m_pSkill.m_nCurrentSlotId = GetRealId(m_nCurrentSlotId);
		m_pSkill.Show();

		UpdateButtonMode();
	}

	private bool IsIntersectModel()
	{
		// RaycastAll returns every hit along the ray, so the model counts as hit even when other
		// colliders are in front of it.
		RaycastHit[] hit = Physics.RaycastAll(m_3dCam.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);
		if(hit.Length > 0)
		{
			foreach (RaycastHit tempHit in hit)
			{
				GameObject go = tempHit.collider.gameObject;
				if(go == m_Model.gameObject)
				{
					return true;
				}
			}
		}
		return false;
	}

	private void ProcessState1()
	{
		// State 1 returns to 0 as soon as the equipment page is no longer shown.
		if (m_pEq.IsShow() == false) m_nState = 0;

		for (int i = 0; i < m_btn.Length; i++)
			m_btn[i].ClearBtn();
	}

	public void UpdateInfo()
	{
		m_pInfo.ChangeData();
	}

	public void UpdateEquipment()
	{
		// Refreshes the five slot sprites, the star and level badges, and the item-set summary for
		// the current character.
		CharacterSlot tCharSlot = GamePlay.data.CharList.CharFromSlot(GetRealId(m_nCurrentSlotId));

		if (tCharSlot != null)
		{
			m_pEq.m_CurrentChar = tCharSlot;

			for (int i = 0; i < 5; i++)
			{
				string sId = tCharSlot.GetEquipSlot(i);
				if (!sId.Equals("0"))
				{
					ItemSlot is1 = GamePlay.data.Player.GetItemSlotFromInvId(sId);
					m_EquipmentBlock[i].sprite = is1.GetItemSprite();
					
					StarShow star = m_EquipmentBlock[i].transform.Find("star").GetComponent<StarShow>();
					TextElvShow tElv = m_EquipmentBlock[i].transform.Find("textELV").GetComponent<TextElvShow>();

					star.gameObject.SetActive(true);
					star.ShowStar(is1.Star());
					tElv.gameObject.SetActive(true);
					tElv.SetELV(is1.ELV);
				}
				else
				{
					StarShow star = m_EquipmentBlock[i].transform.Find("star").GetComponent<StarShow>();
					star.gameObject.SetActive(false);
					m_EquipmentBlock[i].sprite = m_sprBlank[i];

					m_EquipmentBlock[i].transform.Find("textELV").gameObject.SetActive(false);
				}
			}

			// For each active set, the flat ("P") and percent ("%") bonus arrays are summed into
			// ten totals, in the order atk, def, spd, acc, evd, spr, hp, cri, luck, mag. Any slot
			// whose item belongs to an active set has its set effect enabled.
			var itemSets = HeroDataBase.get().CheckUseItemSet(tCharSlot, true);
			
			m_TextItemSetAttribute.Text = string.Empty;

			for (int i = 0; i < 5; i++)
			{
				m_EquipmentSetFx[i].gameObject.SetActive(false);
			}

            if (itemSets != null && itemSets.Count > 0)
            {
                string sText = string.Empty;

				int maxCount = 10;
				int[] intAttrs = new int[maxCount];
				int[] percentAttrs = new int[maxCount];

				for (int i = 0; i < itemSets.Count; i++)
				{
					int[] intAttr = itemSets[i].AllStatBuffText("P");
					int[] percentAttr = itemSets[i].AllStatBuffText("%");

					for (int j = 0; j < intAttr.Length; j++)
					{
						intAttrs[j] += intAttr[j];
						percentAttrs[j] += percentAttr[j];
					}

					for (int j = 0; j < 5; ++j)
					{
						string sId = tCharSlot.GetEquipSlot(j);
						string itemCodeName = string.Empty;
						if (!sId.Equals("0"))
						{
							itemCodeName = GamePlay.data.Player.GetItemSlotFromInvId(sId).CodeName;
						}

						if (!m_EquipmentSetFx[j].gameObject.activeSelf
							&& itemSets[i].IsIteamSet(itemCodeName))
						{
							m_EquipmentSetFx[j].gameObject.SetActive(true);
						}
					}
				}
				
				// Example: two sets giving atk 10 and atk 5 plus hp 3% produce the localized atk
				// text + 15 / , followed by the hp text + 3% / .
				if (intAttrs[0] > 0) sText += GameUtil.TEXT("heroes_detail_status_atk") + " + " + intAttrs[0] + " / ";
				if (intAttrs[1] > 0) sText += GameUtil.TEXT("heroes_detail_status_def") + " + " + intAttrs[1] + " / ";
				if (intAttrs[2] > 0) sText += GameUtil.TEXT("heroes_detail_status_spd") + " + " + intAttrs[2] + " / ";
				if (intAttrs[3] > 0) sText += GameUtil.TEXT("heroes_detail_status_acc") + " + " + intAttrs[3] + " / ";
				if (intAttrs[4] > 0) sText += GameUtil.TEXT("heroes_detail_status_evd") + " + " + intAttrs[4] + " / ";
				if (intAttrs[5] > 0) sText += GameUtil.TEXT("heroes_detail_status_spr") + " + " + intAttrs[5] + " / ";
				if (intAttrs[6] > 0) sText += GameUtil.TEXT("heroes_detail_status_hp") + " + " + intAttrs[6] + " / ";
				if (intAttrs[7] > 0) sText += GameUtil.TEXT("heroes_detail_status_cri") + " + " + intAttrs[7] + " / ";
				if (intAttrs[8] > 0) sText += GameUtil.TEXT("heroes_detail_status_luck") + " + " + intAttrs[8] + " / ";
				if (intAttrs[9] > 0) sText += GameUtil.TEXT("heroes_detail_status_mag") + " + " + intAttrs[9] + " / ";

				if (percentAttrs[0] > 0) sText += GameUtil.TEXT("heroes_detail_status_atk") + " + " + percentAttrs[0] + "% / ";
				if (percentAttrs[1] > 0) sText += GameUtil.TEXT("heroes_detail_status_def") + " + " + percentAttrs[1] + "% / ";
				if (percentAttrs[2] > 0) sText += GameUtil.TEXT("heroes_detail_status_spd") + " + " + percentAttrs[2] + "% / ";
				if (percentAttrs[3] > 0) sText += GameUtil.TEXT("heroes_detail_status_acc") + " + " + percentAttrs[3] + "% / ";
				if (percentAttrs[4] > 0) sText += GameUtil.TEXT("heroes_detail_status_evd") + " + " + percentAttrs[4] + "% / ";
				if (percentAttrs[5] > 0) sText += GameUtil.TEXT("heroes_detail_status_spr") + " + " + percentAttrs[5] + "% / ";
				if (percentAttrs[6] > 0) sText += GameUtil.TEXT("heroes_detail_status_hp") + " + " + percentAttrs[6] + "% / ";
				if (percentAttrs[7] > 0) sText += GameUtil.TEXT("heroes_detail_status_cri") + " + " + percentAttrs[7] + "% / ";
				if (percentAttrs[8] > 0) sText += GameUtil.TEXT("heroes_detail_status_luck") + " + " + percentAttrs[8] + "% / ";
				if (percentAttrs[9] > 0) sText += GameUtil.TEXT("heroes_detail_status_mag") + " + " + percentAttrs[9] + "% / ";

				// Every entry ends with " / ", so the last three characters are removed.
				if (sText.Length > 3)
					m_TextItemSetAttribute.Text += sText.Remove(sText.Length - 3);
			}
		}
	}

	public void UpdateRoleAndElm()
	{
		m_sprRoleIcon.initRoleInfo(m_CharSlot, true);
		m_sprElmIcon.sprite = m_CharSlot.GetElementSprite();
	}

	private void SortIdUse()
	{
		// In individual mode the list holds up to four current-team slots, skipping ids of -1.
		// Otherwise it holds every hero.
		m_arrListSort = new ArrayList();

		m_CharacterListManager = GamePlay.data.CharList;
		m_strSort = GamePlay.data.Player.m_gameSave.CHAR_SORT;

		if (m_bIndividual)
		{
			// Individual, don't sort
			for (int i = 0; i < 4; i++)
			{
				int nId = GamePlay.GetCurrentTeam().CharIdInAllSlot(i);

				if (nId > -1)
				{
					m_arrListSort.Add(new SortId(nId, m_CharacterListManager.CharFromSlot(nId)));
				}
			}
		}
		else
		{
			for (int i = 0; i < m_CharacterListManager.NumHero; i++)
			{
				m_arrListSort.Add(new SortId(i, m_CharacterListManager.CharFromSlot(i)));
			}
		}

		SortAbleArrayList comparer = new SortAbleArrayList();
		comparer.strType = m_strSort;

		if (m_strSort.Equals("elm"))
		{
			// Each rebuild in element mode moves on one step in the cycle Fire, Water, Thunder,
			// Dark, Light, Fire before passing the element to the comparer. Example: an empty
			// value becomes Fire, and the next rebuild uses Water. Because ChangeData rebuilds the
			// list, each character change advances the element.
			if (m_strElmUse.Equals(string.Empty) || m_strElmUse.Equals("Light")) m_strElmUse = "Fire";
			else if (m_strElmUse.Equals("Fire")) m_strElmUse = "Water";
			else if (m_strElmUse.Equals("Water")) m_strElmUse = "Thunder";
			else if (m_strElmUse.Equals("Thunder")) m_strElmUse = "Dark";
			else if (m_strElmUse.Equals("Dark")) m_strElmUse = "Light";

			comparer.SortByElement(m_strElmUse);
		}

		m_arrListSort.Sort(comparer);
	}

	private int GetRealId(int nId)
	{
		// No bounds check is made, so nId must be a valid index into m_arrListSort.
		return ((SortId)m_arrListSort[nId]).id;
	}

	public int GetRealCharslotId()
	{
		// Returns -1 when the list has not been built or the index is negative.
		if (m_arrListSort == null) return -1;
		if (m_nCurrentSlotId < 0) return -1;
		return ((SortId)m_arrListSort[m_nCurrentSlotId]).id;
	}

	void PrepareCurrentSlotIdFromCharacterSlot()
	{
		// When Show passed a character, its index is found by CharID in the freshly sorted list.
		// The selection is then cleared so later rebuilds keep the browsed index. If no entry
		// matches, the previous index stays.
		if (m_characterSelected != null)
		{
			for (int i = 0; i < m_arrListSort.Count; i++)
			{
				SortId sortId = (SortId)m_arrListSort[i];

				if(sortId.CSLOT != null)
				{
					if (m_characterSelected.CharID.Equals(sortId.CSLOT.CharID))
					{
						m_nCurrentSlotId = i;

						break;
					}
				}
			}
			m_characterSelected = null;
		}

		CheckArrowShow();
	}

	void CheckArrowShow()
	{
		// A single entry hides both arrows. At the first index only next is shown, and at the last
		// index only back is shown.
		if (m_arrListSort.Count == 1)
		{
			m_btn[4].Hide();
			m_btn[5].Hide();
		}
		else if (m_nCurrentSlotId <= 0)
		{
			m_btn[4].Hide();
			m_btn[5].Show();
		}
		else if (m_nCurrentSlotId >= m_arrListSort.Count - 1)
		{
			m_btn[4].Show();
			m_btn[5].Hide();
		}
		else
		{
			m_btn[4].Show();
			m_btn[5].Show();
		}
	}

	private void ChangeData()
	{
		// The list must be rebuilt and the index resolved before GetRealId is used below.
		SortIdUse();
		PrepareCurrentSlotIdFromCharacterSlot();
		m_pEq.UpdateEqInventory();

		CharacterSlot tChar = GamePlay.data.CharList.CharFromSlot(GetRealId(m_nCurrentSlotId));

		if (tChar != null)
		{
			tChar.UpdateData(false);

			m_CharSlot = tChar;
			// This snapshot, taken after UpdateData, is what SaveCharacter compares against to
			// detect edits.
			m_jsonSave = m_CharSlot.JSON().ToJson();

			var star = transform.Find("star").GetComponent<StarShow>();
			star.UpdateChar(tChar);
			m_TextHeroName.Text = m_CharSlot.UnitName.ToUpper();
			// Names longer than 10 characters use text size 2.5 instead of 3.5.
			if(m_TextHeroName.Text.Length > 10)
			{
				m_TextHeroName.Size = 2.5f;
			}
			else
			{
				m_TextHeroName.Size = 3.5f;
			}

			m_pInfo = transform.Find("TabInfo").GetComponent<PrepareInfo>();
            m_pInfo.m_nCurrentSlotId = GetRealId(m_nCurrentSlotId);

            if (m_nTabId == 0)
                m_pInfo.Show();
            

			m_pSkill = transform.Find("TabCharacterSkill").GetComponent<PrepareSkill>();
			m_pSkill.m_nCurrentSlotId = GetRealId(m_nCurrentSlotId);
			if (m_nTabId == 1)
				m_pSkill.Show();

            m_fStartLoadTime = Time.time;
			
			// The old model is destroyed here only when the prefab changes, and its bundle is
			// unloaded only when no current team member uses it. A model with the same prefab is
			// removed later by LoadModel through m_bkModel.
			if (m_Model != null)
			{
				string sModelNameBeforeChange = m_Model.GetStaticCharData().Prefab;
				if (sModelNameBeforeChange != tChar.CharData.Prefab)
				{
					DestroyImmediate(m_Model.gameObject);

					if (!GamePlay.IsPrefabUseInCurrentTeam(sModelNameBeforeChange))
					{
						ABLoader.Unload(sModelNameBeforeChange, true);
					}
				}
			}

			// The loaded object is delivered to LoadModel with id 0.
			tChar.GetModelGameObject(this, LoadModel, 0);

			UpdateEquipment();

			UpdateRoleAndElm();
		}
	}

	private void LoadModel(GameObject go,int nId)
	{
		// Every model tracked from earlier loads is destroyed first, so only the newest model
		// stays. The new one is added to the list at the end for the next call.
		if(m_bkModel.Count > 0)
		{
			for(int i = 0;i < m_bkModel.Count;i++)
			{
				GameCharacter go1 = (GameCharacter)m_bkModel[i];
				if(go1 != null)
				{
					Destroy(go1.gameObject);
				}
			}
			m_bkModel.Clear();
		}
        CharacterSlot tChar = GamePlay.data.CharList.CharFromSlot(GetRealId(m_nCurrentSlotId));

        m_Model = go.GetComponent<GameCharacter>();
		m_Model.m_CharacterSlotUse = tChar;
        m_Model.m_bShadow = false;
		m_Model.m_CharacterSlotUse.UpdateData(false);
        m_Model.transform.position = m_vPosModel;
		m_Model.transform.localScale = m_vModelScale;
		m_Model.transform.rotation = m_Quaternion;
		m_Model.ChangeLayers(m_nLayer);
		m_Model.transform.parent = gameObject.transform;

        // If the evolution or fusion tab is active, the new model is handed to it, because these
        // pages hold the model itself.
        if (m_nTabId == 2)
        {
            m_pEvo.SetMainCharacter(m_Model);
            m_pEvo.Show();
        }

        if (m_nTabId == 3)
        {
            m_pFusion.Show(m_Model);
        }
		m_bkModel.Add(m_Model);
    }

	void OnPreRender()
	{
		m_nState = 0;
	}

	public bool IsShow()
	{
		return m_bShow;
	}

	public void Hide()
	{
		// The hide callback runs before the object is destroyed; OnDestroy then unloads the
		// character's model.
		m_bShow = false;

		if (m_cbHide != null)
			m_cbHide();

		Destroy(gameObject);
	}

	public void Show(CharacterSlot characterShow, bool bIndividual = false,int nBypassMode = 0)
	{
		// bIndividual limits browsing to the current team. nBypassMode 1 opens fusion and 2 opens
		// info; any other value keeps the current tab.
		m_bIndividual = bIndividual;
		m_bClose = false;
		m_bShow = true;
		gameObject.SetActive(true);
		m_characterSelected = characterShow;
		this.InitValue();
		ChangeData();
        if(nBypassMode == 1)
        {
            ShowFusion();
            
        }
        else if (nBypassMode == 2)
        {
            ShowInfo();
        }
	}

	public bool SaveCharacter()
	{
		if (m_CharSlot != null)
		{
			// The slot is fetched again by CharID before serializing. A true result means an
			// update was sent and the caller must wait for CBUpdateCharacter; false means there
			// was nothing to save.
			m_CharSlot = GamePlay.data.CharList.CharSlotFromCharID(m_CharSlot.CharID);
			JsonData newSaveData = m_CharSlot.JSON();
			string saveString = newSaveData.ToJson();

			if (!m_jsonSave.Equals(saveString))
			{
                CallService.Use(this).UpdateCharacter(CBUpdateCharacter, newSaveData);

				return true;
			}
		}

		return false;
	}

	void UpdateButtonMode()
	{
		// Tab buttons 0 to 3 are greyed to 0.6, then the active tab's button is set to white.
		Color color = new Color(0.6f, 0.6f, 0.6f);
		GameUtil.UpdateBtnSelected(m_btn[0], color);
		GameUtil.UpdateBtnSelected(m_btn[1], color);
		GameUtil.UpdateBtnSelected(m_btn[2], color);
		GameUtil.UpdateBtnSelected(m_btn[3], color);
		GameUtil.UpdateBtnSelected(m_btn[m_nTabId], Color.white);

		// TGDC :: disable fusion
		if (SceneAccount.m_bTGDC)
		{
			m_btn[3].m_bEnable = false;
			
            GameUtil.UpdateBtnSelected(m_btn[3], new Color(0.5f, 0.5f, 0.5f, 0.5f));
		}
	}

	private void CBUpdateCharacter(bool access, string result)
	{
		print("Callback CBManageTeam");

		if (access)
		{
			JsonReader jsonReader = new JsonReader(result);
			JsonData jsonFromServer = JsonMapper.ToObject(jsonReader);

			// Only status "1" applies the returned data; any other status leaves the screen as it
			// is.
			if (jsonFromServer["status"].ToString() == "1")
			{
				// Update For Change Character
				JsonData jsonCharacter = jsonFromServer["data"];

				GamePlay.data.UpdateGameSave(jsonCharacter, true);

				if (m_bClose)
				{
					StorySystem.SendGameMessage("bt_charmanage_back");
					Hide();
				}
				else
				{
					ChangeData();
				}
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	private void OnDestroy()
	{
		if (m_CharSlot != null)
		{
			m_CharSlot.UnloadModel(false);
			m_CharSlot = null;
		}
		// A garbage collection is forced after the model has been unloaded.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
	}
}
