/*
 * Runs a Unity screen for managing one hero at a time out of a sorted hero list. It offers info,
 * skill, evolution and fusion tabs, five equipment slots with item-set bonus text, and a 3D model
 * you can rotate by dragging. Show runs the one-time setup in InitValue, then ChangeData re-sorts
 * the list, finds the selected hero in it, refreshes the panels and requests the model, which the
 * LoadModel callback places. Each frame, Update checks for clicks on equipment slots. In state 0
 * it also reads the tab, arrow and back buttons and handles model dragging. Before switching
 * heroes or closing, SaveCharacter compares a JSON snapshot taken in ChangeData with the current
 * data and sends any change to the server. CBUpdateCharacter then either reloads the screen or
 * closes it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class CharacterManage : MonoBehaviour
{
    /// <summary>nBypassMode of Show: 1 opens the fusion tab, 2 the info tab of the hero just evolved.</summary>
    public enum MANAGE_MODE { ALL, FUSION, EVOLUTION }

    /// <summary>
    /// Update dispatches on this value: 0 runs ProcessState0 and 1 runs ProcessState1, which
    /// returns to 0 once the equipment panel is hidden. It stays -1 until InitValue sets it to 0.
    /// </summary>
    int m_nState = -1;
    /// <summary>
    /// Zero-based index of the equipment slot last clicked. It is parsed from the collider name, so
    /// "itemSlot_3" gives 2.
    /// </summary>
    private int m_nEqSelectedSlotId = -1;

    /// <summary>
    /// These three fields and m_nLayer are copied from the "hercules" child in InitValue and
    /// applied to every model that LoadModel places.
    /// </summary>
    private Vector3 m_vModelScale;
    private Vector3 m_vPosModel;
    private Quaternion m_Quaternion;
    /// <summary>
    /// When true, SortIdUse lists only the heroes in the current team; otherwise it lists every
    /// hero.
    /// </summary>
    private bool m_bIndividual = false;

    /// <summary>
    /// Holds the original sprite of each of the five slots, captured before any equipment is drawn,
    /// and restored when a slot is empty.
    /// </summary>
    Sprite[] m_sprBlank = new Sprite[5];

    /// <summary>
    /// Active tab: 0 info, 1 skill, 2 evolution, 3 fusion. It matches the first four m_btn indices,
    /// which UpdateButtonMode relies on when it indexes m_btn with it.
    /// </summary>
    int m_nTabId;
    /// <summary>
    /// Index into m_arrListSort, not a character-list slot; GetRealId converts it to the real slot.
    /// </summary>
    private int m_nCurrentSlotId;

    private int m_nLayer = 0;

    /// <summary>
    /// Static, so every instance of this class shares the one displayed model.
    /// </summary>
    public static GameCharacter m_Model;
    private TypogenicText m_TextHeroName;
    CharacterSlot m_CharSlot;

    bool m_bShow = false;

    /// <summary>
    /// Button layout: 0 info, 1 skill, 2 evolve, 3 fusion, 4 previous arrow, 5 next arrow, 6 back.
    /// </summary>
    private HudInput[] m_btn;

    private PrepareInfo m_pInfo;
    private PrepareSkill m_pSkill;
    private PrepareEquipment m_pEq;
    private PrepareEvo m_pEvo;
    private PrepareFusion m_pFusion;

    private Camera m_uiCam;
    private Camera m_3dCam;

    /// <summary>
    /// JSON of the current hero, taken in ChangeData. SaveCharacter treats any difference from it
    /// as an unsaved change.
    /// </summary>
    private string m_jsonSave = string.Empty;

    private SpriteRenderer[] m_EquipmentBlock;
    private Transform[] m_EquipmentSetFx;

    private SpriteRenderer m_SlotHilight;
    private Vector3 m_vOldMouse;

    private TypogenicText m_TextItemSetAttribute;

    /// <summary>
    /// Set when back is pressed, so that after a save CBUpdateCharacter closes the screen instead
    /// of reloading it.
    /// </summary>
    private bool m_bClose;

    private bool bInit = false;

    private CharTypeRoleIcon m_sprRoleIcon;
    private SpriteRenderer m_sprElmIcon;

    private string m_strSort = string.Empty;
    /// <summary>
    /// The element used by the "elm" sort. SortIdUse advances it on every call.
    /// </summary>
    private string m_strElmUse = string.Empty;

    private GameObject m_charTypeInfo;

    internal Action m_cbHide;

    /// <summary>
    /// Drag state of the model: 0 idle, 1 rotating while the mouse button is held.
    /// </summary>
    private int m_nInterActiveModelState = 0;


    /// <summary>
    /// SortId entries in display order. The previous and next arrows walk this list by index.
    /// </summary>
    ArrayList m_arrListSort;

    CharacterListManager m_CharacterListManager;

    /// <summary>
    /// Models placed so far. LoadModel destroys all of them before it keeps a new one.
    /// </summary>
    ArrayList m_bkModel = new ArrayList();
    

    /// <summary>
    /// Hero to keep selected after the next re-sort. PrepareCurrentSlotIdFromCharacterSlot clears
    /// it once it has been found.
    /// </summary>
    private CharacterSlot m_characterSelected = null;

    private float m_fStartLoadTime = 0.0f;

    /// <summary>
    /// Start runs after Show may already have run InitValue; the bInit guard turns the second call
    /// into a no-op.
    /// </summary>
    void Start() {
        m_3dCam = GameObject.FindGameObjectWithTag("3d_cam").GetComponent<Camera>();
        InitValue();
    }

    /// <summary>
    /// One-time lookup of child objects and panels. Show and Start both call it, so bInit keeps the
    /// work from running twice.
    /// </summary>
    void InitValue() {

        if (bInit)
            return;

        m_btn = new HudInput[7];
        m_EquipmentBlock = new SpriteRenderer[5];
        m_EquipmentSetFx = new Transform[5];

        // The "hercules" child only supplies the placement, scale and layer for loaded models. It
        // is destroyed afterwards, so it must exist the first time this runs.
        m_vPosModel = transform.Find("hercules").position;
        m_Quaternion = transform.Find("hercules").rotation;
        m_vModelScale = transform.Find("hercules").localScale;

        m_nLayer = transform.Find("hercules").gameObject.layer;
        UnityEngine.Object.Destroy(transform.Find("hercules").gameObject);

        m_btn[0] = transform.Find("ManageButton/infoButton").GetComponent<HudInput>();
        m_btn[1] = transform.Find("ManageButton/skillButton").GetComponent<HudInput>();
        m_btn[2] = transform.Find("ManageButton/evolveTab").GetComponent<HudInput>();
        m_btn[3] = transform.Find("ManageButton/fusionButton").GetComponent<HudInput>();
        m_btn[4] = transform.Find("backArrow").GetComponent<HudInput>();
        m_btn[5] = transform.Find("nextArrow").GetComponent<HudInput>();
        m_btn[6] = transform.Find("backButton").GetComponent<HudInput>();

        transform.Find("bt_help").GetComponent<HudInput>().SetMouseUpCallback((g) => { new DlgHelp(transform.Find("dlg_help")); });

        // Slot objects are named itemSlot_1 to itemSlot_5, so array index i maps to the name with
        // i + 1.
        for (int i = 0; i < 5; i++) {
            m_EquipmentBlock[i] = transform.Find("EquipmentSlot/itemSlot_" + (i + 1)).GetComponent<SpriteRenderer>();
            m_EquipmentSetFx[i] = transform.Find("EquipmentSlot/itemSlot_" + (i + 1) + "/itemSlot_SetFX");
            m_sprBlank[i] = m_EquipmentBlock[i].sprite;
        }

        // In friend-visit mode the evolve and fusion buttons are removed.
        if (GamePlay.s_bVisitFriendMode) {
            m_btn[2].gameObject.SetActive(false);
            m_btn[3].gameObject.SetActive(false);
        }

        m_SlotHilight = transform.Find("EquipmentSlot/itemSlot_HL").GetComponent<SpriteRenderer>();
        m_SlotHilight.gameObject.SetActive(false);


        // The equipment panel gets a back-reference to this page, and its close callback hides the
        // slot highlight.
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

        // m_pInfo is not hidden here because it is first looked up in ChangeData.
        m_pEq.Hide();
        m_pSkill.Hide();
        m_pEvo.Hide();
        m_pFusion.Hide();

        // m_nTabId still has its default of 0 here, so the info button is the one tinted as
        // selected.
        UpdateButtonMode();
    }

    void OnEquipClose() {
        m_SlotHilight.gameObject.SetActive(false);
    }

    void Update () {

        // Slot clicks are checked every frame, whatever the value of m_nState.
        ProcessEquipmentSlot();

        if (m_nState == 0) {
            ProcessState0();
        } else if (m_nState == 1) {
            ProcessState1();
        }
    }

    /// <summary>
    /// Depends on ChangeData having run, since that is where m_pInfo is assigned.
    /// </summary>
    public void UpdateInfo() {
        m_pInfo.ChangeData();
    }

    /// <summary>
    /// Redraws the five slots for the current hero, using "0" as the empty-slot marker. It then
    /// rebuilds the item-set bonus text and lights the set effect on every slot whose item belongs
    /// to an active set.
    /// </summary>
    public void UpdateEquipment() {
        CharacterSlot slot = GamePlay.data.CharList.CharFromSlot(GetRealId(m_nCurrentSlotId));
        if (slot == null)
            return;

        m_pEq.m_CurrentChar = slot;

        for (int i = 0; i < 5; i++) {
            string invId = slot.GetEquipSlot(i);
            if (!invId.Equals("0")) {
                ItemSlot item = GamePlay.data.Player.GetItemSlotFromInvId(invId);
                m_EquipmentBlock[i].sprite = item.GetItemSprite();
                StarShow star = m_EquipmentBlock[i].transform.Find("star").GetComponent<StarShow>();
                TextElvShow elv = m_EquipmentBlock[i].transform.Find("textELV").GetComponent<TextElvShow>();
                star.gameObject.SetActive(true);
                star.ShowStar(item.Star());
                elv.gameObject.SetActive(true);
                elv.SetELV(item.ELV);
            } else {
                StarShow star = m_EquipmentBlock[i].transform.Find("star").GetComponent<StarShow>();
                star.gameObject.SetActive(false);
                m_EquipmentBlock[i].sprite = m_sprBlank[i];
                m_EquipmentBlock[i].transform.Find("textELV").gameObject.SetActive(false);
            }
        }

        // Update Item Set 
        List<ItemSetData> allId = HeroDataBase.get().CheckUseItemSet(slot, true);
        m_TextItemSetAttribute.Text = string.Empty;
        for (int i = 0; i < 5; i++) {
            m_EquipmentSetFx[i].gameObject.SetActive(false);
        }

        // Fixed ("P") and percentage ("%") bonuses are summed per stat across all active sets. For
        // example, a set with atk 10 and a set with atk 5 plus def 3% give the text "atk + 15 /
        // def + 3%".
        if (allId != null && allId.Count > 0) {
            string strStat = string.Empty;
            int nTotalStat = 10;
            int[] nTotalStatBuff = new int[nTotalStat];
            int[] nTotalStatBuffPercent = new int[nTotalStat];
            for (int i = 0; i < allId.Count; i++) {
                int[] nStatFix = allId[i].AllStatBuffText("P");
                int[] nStatPercent = allId[i].AllStatBuffText("%");

                // Both totals hold ten stats, so AllStatBuffText must return no more than ten
                // values, and the percent array must be at least as long as the fixed one.
                for (int j = 0; j < nStatFix.Length; j++) {
                    nTotalStatBuff[j] += nStatFix[j];
                    nTotalStatBuffPercent[j] += nStatPercent[j];
                }

                for (int j = 0; j < 5; j++) {
                    string invId = slot.GetEquipSlot(j);
                    string codeName = string.Empty;
                    if (!invId.Equals("0")) {
                        codeName = GamePlay.data.Player.GetItemSlotFromInvId(invId).CodeName;
                    }

                    // A slot already lit by an earlier set is not tested again. Empty slots pass
                    // an empty code name to IsIteamSet.
                    if (!m_EquipmentSetFx[j].gameObject.activeSelf && allId[i].IsIteamSet(codeName)) {
                        m_EquipmentSetFx[j].gameObject.SetActive(true);
                    }
                }
            }

            // Fixed bonuses come first, in the order atk, def, spd, acc, evd, spr, hp, cri, luck,
            // mag. The percentage bonuses follow in the same order, and only positive totals are
            // shown.
            if (nTotalStatBuff[0] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_atk") + " + " + nTotalStatBuff[0] + " / ";
            }

            if (nTotalStatBuff[1] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_def") + " + " + nTotalStatBuff[1] + " / ";
            }

            if (nTotalStatBuff[2] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_spd") + " + " + nTotalStatBuff[2] + " / ";
            }

            if (nTotalStatBuff[3] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_acc") + " + " + nTotalStatBuff[3] + " / ";
            }

            if (nTotalStatBuff[4] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_evd") + " + " + nTotalStatBuff[4] + " / ";
            }

            if (nTotalStatBuff[5] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_spr") + " + " + nTotalStatBuff[5] + " / ";
            }

            if (nTotalStatBuff[6] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_hp") + " + " + nTotalStatBuff[6] + " / ";
            }

            if (nTotalStatBuff[7] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_cri") + " + " + nTotalStatBuff[7] + " / ";
            }

            if (nTotalStatBuff[8] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_luck") + " + " + nTotalStatBuff[8] + " / ";
            }

            if (nTotalStatBuff[9] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_mag") + " + " + nTotalStatBuff[9] + " / ";
            }


            if (nTotalStatBuffPercent[0] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_atk") + " + " + nTotalStatBuffPercent[0] + @"% / ";
            }

            if (nTotalStatBuffPercent[1] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_def") + " + " + nTotalStatBuffPercent[1] + @"% / ";
            }

            if (nTotalStatBuffPercent[2] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_spd") + " + " + nTotalStatBuffPercent[2] + @"% / ";
            }

            if (nTotalStatBuffPercent[3] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_acc") + " + " + nTotalStatBuffPercent[3] + @"% / ";
            }

            if (nTotalStatBuffPercent[4] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_evd") + " + " + nTotalStatBuffPercent[4] + @"% / ";
            }

            if (nTotalStatBuffPercent[5] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_spr") + " + " + nTotalStatBuffPercent[5] + @"% / ";
            }

            if (nTotalStatBuffPercent[6] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_hp") + " + " + nTotalStatBuffPercent[6] + @"% / ";
            }

            if (nTotalStatBuffPercent[7] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_cri") + " + " + nTotalStatBuffPercent[7] + @"% / ";
            }

            if (nTotalStatBuffPercent[8] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_luck") + " + " + nTotalStatBuffPercent[8] + @"% / ";
            }

            if (nTotalStatBuffPercent[9] > 0) {
                strStat += GameUtil.TEXT("heroes_detail_status_mag") + " + " + nTotalStatBuffPercent[9] + @"% / ";
            }

            // Removes the trailing " / " of three characters. When no stat was positive the string
            // stays empty and no text is added.
            if (strStat.Length > 3) {
                m_TextItemSetAttribute.Text += strStat.Remove(strStat.Length - 3);
            }
        }
    }

    /// <summary>
    /// Reads m_CharSlot, so it must run after ChangeData has assigned it.
    /// </summary>
    public void UpdateRoleAndElm() {
        m_sprRoleIcon.initRoleInfo(m_CharSlot, true);
        m_sprElmIcon.sprite = m_CharSlot.GetElementSprite();
    }

    void ProcessEquipmentSlot() {
        if (SceneAccount.m_bTGDC)
            return;

        // A 2D raycast with a zero direction tests only the point under the cursor, converted to
        // world space by the UI camera.
        if (Input.GetMouseButtonDown(0)) {
            if (!GamePlay.s_bVisitFriendMode) {
                // Raycast Item Block
                Vector3 vMouse = m_uiCam.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D hit = Physics2D.Raycast(vMouse, Vector2.zero);
                if (hit.collider != null) {
                    if (hit.collider.name.Contains("itemSlot_")) {
                        string strNum = hit.collider.name;
                        strNum = strNum.Replace("itemSlot_", string.Empty);
                        m_nEqSelectedSlotId = int.Parse(strNum) - 1;

                        // The story lock key uses the zero-based index, so clicking itemSlot_1
                        // checks "itemSlot_0".
                        if (!StoryRuntime.Get().IsLock("itemSlot_" + m_nEqSelectedSlotId)) {
                            CharacterSlot slot = GamePlay.data.CharList.CharFromSlot(GetRealId(m_nCurrentSlotId));
                            string invId = slot.GetEquipSlot(m_nEqSelectedSlotId);
                            if (!invId.Equals("0")) {
                                m_pEq.CurrentItemEquip = GamePlay.data.Player.GetItemSlotFromInvId(invId);
                            } else {
                                m_pEq.CurrentItemEquip = null;
                            }

                            m_SlotHilight.gameObject.SetActive(true);
                            Vector3 vNewPos = hit.collider.transform.position;
                            // The highlight sits 0.1 lower on z than the slot it marks.
                            vNewPos.z = vNewPos.z - 0.1f;

                            SceneManage.PlayClick();
                            m_SlotHilight.transform.position = vNewPos;
                            m_pEq.m_nCharEqSlotId = m_nEqSelectedSlotId;
                            m_pEq.m_CurrentChar = slot;

                            // Tab Armor
                            if (m_nEqSelectedSlotId == 0 || m_nEqSelectedSlotId == 1) {
                                m_pEq.Show(0);
                            } else if (m_nEqSelectedSlotId == 2) {
                                // Tab Accessory
                                m_pEq.Show(1);
                            }

                            if (m_nEqSelectedSlotId == 3 || m_nEqSelectedSlotId == 4) {
                                // Tab Charm
                                m_pEq.Show(2);
                            }

                        }
                    }
                }
            }
        }
    }

    void ProcessState0() {
        // While a server call is loading, all button presses are cleared, so clicks made during
        // loading are lost.
        if (CallService.Use(null).IsLoading()) {
            for (int i = 0; i < m_btn.Length; i++) {
                m_btn[i].ClearBtn();
            }
            return;
        }

        // A tab button is ignored when its tab is already open. Each sends its story message
        // before switching, and the fusion button skips the story-lock check.
        if (m_btn[0].Up && !StoryRuntime.Get().IsLock("bt_info") && m_nTabId != 0) {
            StorySystem.SendGameMessage("bt_info");
            ShowInfo();
        }

        if (m_btn[1].Up && !StoryRuntime.Get().IsLock("bt_skill") && m_nTabId != 1) {
            StorySystem.SendGameMessage("bt_skill");
            ShowSkill();
        }

        if (m_btn[2].Up && !StoryRuntime.Get().IsLock("bt_evo") && m_nTabId != 2) {
            StorySystem.SendGameMessage("bt_evo");
            ShowEvolution();
        }

        if (m_btn[3].Up && m_nTabId != 3) {
            StorySystem.SendGameMessage("fusionButton");
            ShowFusion();
        }

        // SaveCharacter returns true when it has sent an update. In that case closing waits for
        // CBUpdateCharacter, which sees m_bClose; otherwise the screen closes at once.
        if (m_btn[6].Up && !StoryRuntime.Get().IsLock("bt_charmanage_back")) {
            m_bClose = true;
            if (!SaveCharacter()) {
                StorySystem.SendGameMessage("bt_charmanage_back");
                Hide();
            }
        }

        // The arrows work only while the fusion panel is not showing; otherwise both are hidden.
        if (!m_pFusion.IsShow()) {

            CheckArrowShow();

            if (m_btn[4].Up && !StoryRuntime.Get().IsLock("bt_charmanage_prev")) {
                StorySystem.SendGameMessage("bt_charmanage_prev");

                // Walks backward from the current index, skipping missing entries and heroes whose
                // RTYPE is not 0 after a refresh. For example, from index 3 with index 2 at RTYPE
                // 1 and index 1 at RTYPE 0, the current index becomes 1. If nothing qualifies, the
                // index stays where it was.
                bool bHaveSlot = false;
                int nTempSlotId = m_nCurrentSlotId;

                nTempSlotId--;
                while (!bHaveSlot && nTempSlotId > -1) {
                    CharacterSlot checkEmpty = GamePlay.data.CharList.CharFromSlot(GetRealId(nTempSlotId));
                    if (checkEmpty != null) {
                        // Update Type RTYPE
                        checkEmpty.UpdateData(false);

                        if (checkEmpty.CharData.RTYPE == 0) {
                            bHaveSlot = true;
                            m_nCurrentSlotId = nTempSlotId;
                        } else if (--nTempSlotId < 0) {
                            break;
                        }
                    } else {
                        nTempSlotId--;
                    }

                }
                if (m_nCurrentSlotId < 0) {
                    m_nCurrentSlotId = 0;
                } else {
                    // SaveCharacter still holds the hero being left, so it is that hero's changes
                    // that get sent. When something is sent, ChangeData runs from the callback;
                    // with no change it runs at once.
                    if (bHaveSlot) {
                        m_SlotHilight.gameObject.SetActive(false);
                        m_pEq.HideEquipAndRemove();
                        m_pEq.Hide();

                        if (!SaveCharacter())
                            ChangeData();
                    }
                }

            }                

            if (m_btn[5].Up && !StoryRuntime.Get().IsLock("bt_charmanage_next")) {
                StorySystem.SendGameMessage("bt_charmanage_next");

                bool bHaveSlot = false;
                int nTempSlotId = m_nCurrentSlotId;

                nTempSlotId++;
                // Mirrors the previous-arrow walk, bounded by the list length. If every later
                // entry has a nonzero RTYPE, the loop stops with the current index unchanged.
                while (!bHaveSlot && nTempSlotId < m_arrListSort.Count) {
                    CharacterSlot checkEmpty = GamePlay.data.CharList.CharFromSlot(GetRealId(nTempSlotId));
                    if (checkEmpty != null) {
                        // Update Type RTYPE
                        checkEmpty.UpdateData(false);

                        if (checkEmpty.CharData.RTYPE == 0) {
                            bHaveSlot = true;
                            m_nCurrentSlotId = nTempSlotId;
                        } else if (++nTempSlotId >= m_arrListSort.Count) {
                            nTempSlotId = m_arrListSort.Count - 1;
                            break;
                        }
                    } else {
                        nTempSlotId++;
                    }
                }

                if (m_nCurrentSlotId >= m_arrListSort.Count) {
                    m_nCurrentSlotId = m_arrListSort.Count - 1;
                } else {
                    if (bHaveSlot) {
                        m_SlotHilight.gameObject.SetActive(false);
                        m_pEq.HideEquipAndRemove();
                        m_pEq.Hide();
                        
                        if (!SaveCharacter())
                            ChangeData();
                    }
                }
                
            }
        } else {
            m_btn[4].Hide();
            m_btn[5].Hide();
        }

        // Clearing the flags at the end of the frame makes each press count for one frame only.
        for (int i = 0; i < m_btn.Length; i++) {
            m_btn[i].ClearBtn();
        }

        // Pressing over the model starts a drag. Each frame the horizontal mouse change, old minus
        // new, rotates the model around Y by that many degrees. For example, moving 20 pixels
        // right rotates by -20. Releasing the button ends the drag.
        if (m_nInterActiveModelState == 0) { 
            if (Input.GetMouseButton(0)) {
                if (IsIntersectModel()) {
                    m_nInterActiveModelState = 1;   // Transition OnMouseDown
                    m_vOldMouse = Input.mousePosition;
                }
            }
        } else if (m_nInterActiveModelState == 1) {
            if (Input.GetMouseButtonUp(0)) {
                m_nInterActiveModelState = 0;   // Transition OnMouseUp
            } else {
                Vector2 vMouseDiff = m_vOldMouse - Input.mousePosition;
                m_Model.transform.Rotate(new Vector3(0, vMouseDiff.x, 0));
            }
            m_vOldMouse = Input.mousePosition;
        }
    }

    /// <summary>
    /// Every Show method sets m_nTabId, hides the other three panels, opens its own, and re-tints
    /// the buttons. Fusion also hides the type info and is given the current model.
    /// </summary>
    void ShowFusion() {
        m_nTabId = 3;

        m_charTypeInfo.SetActive(false);

        m_pInfo.Hide();
        m_pSkill.Hide();
        m_pEvo.Hide();
        m_pFusion.Show(m_Model);

        UpdateButtonMode();
    }

    void ShowEvolution() {
        m_nTabId = 2;

        m_charTypeInfo.SetActive(true);

        m_pInfo.Hide();
        m_pFusion.Hide();
        m_pSkill.Hide();
        // The evolution panel needs the model before Show is called.
        m_pEvo.SetMainCharacter(m_Model);
        m_pEvo.Show();

        UpdateButtonMode();
    }

    void ShowInfo() {
        m_nTabId = 0;

        m_charTypeInfo.SetActive(true);

        m_pSkill.Hide();
        m_pEvo.Hide();
        m_pFusion.Hide();
        m_pInfo.Show();

        UpdateButtonMode();
    }

    void ShowSkill() {
        m_nTabId = 1;

        m_charTypeInfo.SetActive(true);

        m_pInfo.Hide();
        m_pEvo.Hide();
        m_pFusion.Hide();
        // The skill panel takes the real character-list slot, not the sorted index.
        m_pSkill.m_nCurrentSlotId = GetRealId(m_nCurrentSlotId);
        m_pSkill.Show();

        UpdateButtonMode();
    }

    /// <summary>
    /// Casts from the 3D camera through every collider under the cursor. It returns true only if
    /// one of the hits is the model's own GameObject, so colliders on its children do not count.
    /// </summary>
    private bool IsIntersectModel() {
        RaycastHit[] hits = Physics.RaycastAll(m_3dCam.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);
        if (hits.Length > 0) {
            foreach (RaycastHit hit in hits) {
                if (hit.collider.gameObject == m_Model.gameObject) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Waits in state 1 until the equipment panel is closed, discarding button presses in the
    /// meantime.
    /// </summary>
    void ProcessState1() {
        if (!m_pEq.IsShow()) {
            m_nState = 0;
        }

        for (int i = 0; i < m_btn.Length; i++) {
            m_btn[i].ClearBtn();
        }
    }

    /// <summary>
    /// Rebuilds the sorted list from scratch. In individual mode it holds the team slots with an id
    /// above -1; otherwise it holds heroes 0 to NumHero - 1. The sort type comes from the save.
    /// </summary>
    void SortIdUse() {
        m_arrListSort = new ArrayList();
        m_CharacterListManager = GamePlay.data.CharList;
        m_strSort = GamePlay.data.Player.m_gameSave.CHAR_SORT;
        if (m_bIndividual) {
            for (int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; i++) {
                int id = GamePlay.GetCurrentTeam().CharIdInAllSlot(i);
                if (id > -1) {
                    m_arrListSort.Add(new SortId(id, m_CharacterListManager.CharFromSlot(id)));
                }
            }
        } else {
            for (int i = 0; i < m_CharacterListManager.NumHero; i++) {
                m_arrListSort.Add(new SortId(i, m_CharacterListManager.CharFromSlot(i)));
            }
        }

        SortAbleArrayList sorter = new SortAbleArrayList();
        sorter.strType = m_strSort;

        // Each call moves the "elm" sort to the next element: Fire, Water, Thunder, Dark, Light,
        // then back to Fire. ChangeData calls this on every reload, so the element moves on each
        // time a hero is reloaded.
        if (m_strSort.Equals("elm")) {
            if (m_strElmUse.Equals(string.Empty) || m_strElmUse.Equals("Light"))
                m_strElmUse = "Fire";
            else if (m_strElmUse.Equals("Fire"))
                m_strElmUse = "Water";
            else if (m_strElmUse.Equals("Water"))
                m_strElmUse = "Thunder";
            else if (m_strElmUse.Equals("Thunder"))
                m_strElmUse = "Dark";
            else if (m_strElmUse.Equals("Dark"))
                m_strElmUse = "Light";

            sorter.SortByElement(m_strElmUse);
        }

        m_arrListSort.Sort(sorter);
    }

    /// <summary>
    /// Maps a sorted index to its character-list slot. An index outside the list throws.
    /// </summary>
    int GetRealId(int nId) {
        return (m_arrListSort[nId] as SortId).id;
    }

    /// <summary>
    /// Returns -1 before the list exists or when the index is negative.
    /// </summary>
    public int GetRealCharslotId() {
        if (m_arrListSort == null)
            return -1;
        if (m_nCurrentSlotId < 0) return -1;
        return (m_arrListSort[m_nCurrentSlotId] as SortId).id;
    }

    /// <summary>
    /// Finds the selected hero by CharID in the new order, so the same hero stays shown after
    /// re-sorting. If it is not found, the index keeps its old value.
    /// </summary>
    void PrepareCurrentSlotIdFromCharacterSlot() {
        if (m_characterSelected != null) {
            for (int i = 0; i < m_arrListSort.Count; i++) {
                SortId sortId = m_arrListSort[i] as SortId;
                if (sortId.CSLOT != null) {
                    if (m_characterSelected.CharID.Equals(sortId.CSLOT.CharID)) {
                        this.m_nCurrentSlotId = i;
                        break;
                    }
                }
            }
            m_characterSelected = null;
        }
        CheckArrowShow();
    }

    void CheckArrowShow() {
        // A single entry hides both arrows. The first entry hides only the previous arrow, and the
        // last entry hides only the next arrow.
        if (m_arrListSort.Count == 1) {
            m_btn[4].Hide();
            m_btn[5].Hide();
        } else if (m_nCurrentSlotId <= 0) {
            m_btn[4].Hide();
            m_btn[5].Show();
        } else if (m_nCurrentSlotId >= m_arrListSort.Count - 1) {
            m_btn[4].Show();
            m_btn[5].Hide();
        } else {
            m_btn[4].Show();
            m_btn[5].Show();
        }
    }

    /// <summary>
    /// Unless Show has already set a hero, remembers the one at the current index before the list
    /// is re-sorted, so that PrepareCurrentSlotIdFromCharacterSlot can find it again afterwards.
    /// </summary>
    void ChangeData() {
        if (m_characterSelected == null && m_arrListSort != null)
            m_characterSelected = GamePlay.data.CharList.CharFromSlot(GetRealId(m_nCurrentSlotId));
        SortIdUse();
        PrepareCurrentSlotIdFromCharacterSlot();

        m_pEq.UpdateEqInventory();

		CharacterSlot slot = GamePlay.data.CharList.CharFromSlot(GetRealId(m_nCurrentSlotId));
        if (slot != null) {
            slot.UpdateData(false);

            m_CharSlot = slot;
            // This snapshot is the baseline SaveCharacter compares against.
            m_jsonSave = m_CharSlot.JSON().ToJson();


            StarShow star = transform.Find("star").GetComponent<StarShow>();
            star.UpdateChar(slot);


            m_TextHeroName.Text = m_CharSlot.UnitName.ToUpper();

            Vector3 vTempPos = m_TextHeroName.transform.position;
            // Names longer than ten characters use text size 2.5 instead of 3.5.
            if (m_TextHeroName.Text.Length > 10) {
                m_TextHeroName.Size = 2.5f;
            } else {
                m_TextHeroName.Size = 3.5f;
            }


            // The info and skill panels are looked up again, and only the panel of the active tab
            // is shown.
            m_pInfo = transform.Find("TabInfo").GetComponent<PrepareInfo>();
            m_pInfo.m_nCurrentSlotId = GetRealId(m_nCurrentSlotId);
            if (m_nTabId == 0) {
                m_pInfo.Show();
            }

            m_pSkill = transform.Find("TabCharacterSkill").GetComponent<PrepareSkill>();
            m_pSkill.m_nCurrentSlotId = GetRealId(m_nCurrentSlotId);
            if (m_nTabId == 1) {
                m_pSkill.Show();
            }


            m_fStartLoadTime = Time.time;
            bool bDiffChar = false;
            // When the new hero uses a different prefab, the old model is destroyed at once. Its
            // asset bundle is also unloaded unless the current team still uses that prefab. Any
            // model left in place is replaced later by LoadModel.
            if (m_Model != null) {
                string strPrefab = m_Model.GetStaticCharData().Prefab;
                if (strPrefab != slot.CharData.Prefab) {
                    bDiffChar = true;
                    DestroyImmediate(m_Model.gameObject);

                    if (!GamePlay.IsPrefabUseInCurrentTeam(strPrefab))
                        ABLoader.Unload(strPrefab);
                }
            }

            // LoadModel is the callback that receives the loaded model.
            slot.GetModelGameObject(this, LoadModel);
            UpdateEquipment();
            UpdateRoleAndElm();
        }

    }

    /// <summary>
    /// Destroys every model loaded earlier, skipping entries Unity already treats as destroyed. It
    /// then gives the new model the template's position, scale, rotation and layer. The evolution
    /// and fusion tabs are shown again because they hold a model reference.
    /// </summary>
    void LoadModel(GameObject go, int nId) {

        if (m_bkModel.Count > 0) {
            for (int i = 0; i < m_bkModel.Count; i++) {
                GameCharacter obj = (GameCharacter)m_bkModel[i];
                if (obj != null) {
                    Destroy(obj.gameObject);
                }
            }
            m_bkModel.Clear();
        }

        CharacterSlot slot = GamePlay.data.CharList.CharFromSlot(GetRealId(m_nCurrentSlotId));
        m_Model = go.GetComponent<GameCharacter>();
        m_Model.m_CharacterSlotUse = slot;
        m_Model.m_bShadow = false;
        m_Model.m_CharacterSlotUse.UpdateData(false);
        m_Model.transform.position = m_vPosModel;
        m_Model.transform.localScale = m_vModelScale;
        m_Model.transform.rotation = m_Quaternion;

        m_Model.ChangeLayers(m_nLayer);
        m_Model.transform.parent = transform;

        if(m_nTabId == 2) {
            m_pEvo.SetMainCharacter(m_Model);
            m_pEvo.Show();
        } 

        if(m_nTabId == 3) {
            m_pFusion.Show(m_Model);
        }

        m_bkModel.Add(m_Model);
    }

    void OnPreRender() {
        m_nState = 0;
    }

    public bool IsShow() {
        return m_bShow;
    }

    /// <summary>
    /// Notifies the owner through m_cbHide, then destroys the whole GameObject; OnDestroy releases
    /// the model.
    /// </summary>
    public void Hide() {
        m_bShow = false;
        if (m_cbHide != null) {
            m_cbHide();
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Setup runs here as well, so Show works even before Start has run. With nBypassMode 0 (ALL),
    /// the tab stays on the current m_nTabId.
    /// </summary>
    public void Show(CharacterSlot characterShow, bool bIndividual = false, int nBypassMode = 0) {
        this.m_bIndividual = bIndividual;
        m_bClose = false;
        m_bShow = true;
        gameObject.SetActive(true);
        m_characterSelected = characterShow;
        
        InitValue();
        ChangeData();

        if (nBypassMode == (int)MANAGE_MODE.FUSION) {
            ShowFusion();
        } else if (nBypassMode == (int)MANAGE_MODE.EVOLUTION) {
            ShowInfo();
        }
    }

    public bool SaveCharacter() {
		if(m_CharSlot != null) {
			// Fetches the slot again by CharID, then sends an update only if its JSON differs from
			// the snapshot. It returns true when a request was sent, false when there is no hero
			// or nothing changed.
			m_CharSlot = GamePlay.data.CharList.CharSlotFromCharID(m_CharSlot.CharID);
			JsonData NewData = m_CharSlot.JSON();
			string newJsonData = NewData.ToJson();

			if(!m_jsonSave.Equals(newJsonData)) {
            	CallService.Use(this).UpdateCharacter(CBUpdateCharacter, NewData);
            	return true;
			}
		}
        return false;
    }

    void UpdateButtonMode() {
        // Tints the four tab buttons to 0.6 grey and the active one to white, so m_nTabId must be
        // between 0 and 3. With m_bTGDC set, the fusion button is also disabled and drawn half
        // transparent.
        Color nocolor = new Color(0.6f, 0.6f, 0.6f);
        GameUtil.UpdateBtnSelected(m_btn[0], nocolor);
        GameUtil.UpdateBtnSelected(m_btn[1], nocolor);
        GameUtil.UpdateBtnSelected(m_btn[2], nocolor);
        GameUtil.UpdateBtnSelected(m_btn[3], nocolor);
        GameUtil.UpdateBtnSelected(m_btn[m_nTabId], Color.white);

        if (SceneAccount.m_bTGDC) {
            m_btn[3].m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btn[3], new Color(0.5f, 0.5f, 0.5f, 0.5f));
        }
    }

    /// <summary>
    /// Only status "1" merges the returned data into the game save and then closes or reloads. Any
    /// other status does nothing. A failed request shows an error box, and the screen stays open.
    /// </summary>
    private void CBUpdateCharacter(bool access, string result) {

        print("Callback CBManageTeam");

        if (access) {
            JsonReader reader = new JsonReader(result);
            JsonData json = JsonMapper.ToObject(reader);
            string status = json["status"].ToString();
            if (status == "1") {
                JsonData game = json["data"];
                GamePlay.data.UpdateGameSave(game, true);
                // Re Load
                if (m_bClose) {
                    StorySystem.SendGameMessage("bt_charmanage_back");
                    Hide();
                } else {
                    ChangeData();
                }
            }
        } else {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),
                GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    /// <summary>
    /// Unloads the model of the last shown hero, then forces a garbage collection and waits for
    /// finalizers.
    /// </summary>
    void OnDestroy() {
        if (m_CharSlot != null) {
            m_CharSlot.UnloadModel();
            m_CharSlot = null;
        }
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}
