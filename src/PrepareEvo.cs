/*
 * Shows an evolution screen for one character and sends the evolve request. SetMainCharacter
 * stores the character, and PrepareDetail fills in the current and next-form stats, the material
 * slots, the price and the evolve button state. Each frame, Update raycasts a held touch against
 * the material slots and shows an item detail dialog above the slot under it, hiding the dialog
 * when the touch ends or leaves the slots. The evolve button checks gold and asks the server to
 * evolve. When the reply reports success, the returned save data is applied and the game fades to
 * the evolution scene.
 */
using System;
using LitJson;
using UnityEngine;

public class PrepareEvo : MonoBehaviour
{
    /// <summary>
    /// Set by Show and Hide; IsShow reports this flag rather than reading the object's active
    /// state.
    /// </summary>
    private bool m_bShow;
    private GameCharacter m_mainChar;
    private SpriteRenderer m_sprCurrent;
    private SpriteRenderer m_sprFuture;
    private SpriteRenderer[] m_sprEvoItm;
    private TypogenicText[] m_sprEvoItmTextNum;
    /// <summary>
    /// Zero-based index of the material slot whose detail dialog is showing, or -1 when none is
    /// showing.
    /// </summary>
    private int m_nCurrentEvoItmSelect = -1;
    /// <summary>
    /// Original sprite of the first material slot, captured once; slots with no evolution item fall
    /// back to it.
    /// </summary>
    private Sprite m_sprBase;
    private HudInput m_btEvo;
    private TypogenicText m_textEvoGold;
    /// <summary>
    /// Gold cost set by PrepareDetail only when a next form exists; otherwise it keeps its previous
    /// value.
    /// </summary>
    private int m_nEvoPrice;

    /// <summary>
    /// Assigned last in Start, so Update treats a null camera as a sign that Start's lookups have
    /// not finished.
    /// </summary>
    private Camera m_uiCam;
    /// <summary>
    /// Created from a prefab the first time a material is shown, then reused and toggled active.
    /// </summary>
    private DialogCraftDetail m_goInvDetail;

    // Use this for initialization
    void Start()
    {

        // With the loader not ready, Start leaves its lookups undone. Update skips touch
        // handling in that state and runs Start again once the loader is ready.
        if (!ABLoader.IsReady())
        {
            return;
        }

        m_sprCurrent = transform.Find("EvoPic/CurrentPic").GetComponent<SpriteRenderer>();
        m_sprFuture = transform.Find("EvoPic/FuturePic").GetComponent<SpriteRenderer>();
        // Captured only when still null, so a later call never picks up an item icon that
        // PrepareDetail wrote into slot 1.
        if (m_sprBase == null)
        {
            m_sprBase = transform.Find("EvoItemSlot/evomat_1").GetComponent<SpriteRenderer>().sprite;
        }

        m_btEvo = transform.Find("evolveButton").GetComponent<HudInput>();
        m_btEvo.SetMouseUpCallback(OnBtEvo);

        // The character may not be set yet; PrepareDetail assigns the same icons when it is.
        if (m_mainChar != null)
        {
            m_sprCurrent.sprite = m_mainChar.GetStaticCharData().GetCharIcon();
            m_sprFuture.sprite = m_mainChar.GetStaticCharData().GetEvoCharIcon();
        }

        m_uiCam = GameObject.FindWithTag("ui_cam").GetComponent<Camera>();

    }

    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady())
        {
            return;
        }

        // Re-runs the deferred setup that Start skipped while the loader was not ready.
        if (m_uiCam == null)
        {
            Start();
        }

        ProcessTouchMaterialBox();
    }

    private void ProcessTouchMaterialBox()
    {
        // The detail dialog lives only while a touch is held; any frame without one hides it.
        if (GameUtil.IsTouchDown())
        {
            Vector3 vPosTouch = GameUtil.TouchPos;
            Vector3 vPosWorld = m_uiCam.ScreenToWorldPoint(vPosTouch);
            // A raycast with a zero direction works as a point test against the 2D colliders under
            // the touch.
            RaycastHit2D hit = Physics2D.Raycast(vPosWorld, Vector2.zero);
            if (hit)
            {
                if (hit.transform.gameObject.name.Contains("evomat_"))
                {
                    // Slot objects are named evomat_1 to evomat_5, so "evomat_3" gives "3" and
                    // slot index 2, matching the zero-based index PrepareDetail uses.
                    string sMATId = hit.transform.gameObject.name.Replace("evomat_", string.Empty);
                    int nSelectSlot = int.Parse(sMATId) - 1;
                    // Holding over the same slot skips the lookup and repositioning, so they run
                    // only when the touch moves to a different slot.
                    if (m_nCurrentEvoItmSelect != nSelectSlot)
                    {
                        m_nCurrentEvoItmSelect = nSelectSlot;

                        // The item depends on both the slot and the character's current class.
                        GameItemData currentMat = m_mainChar.GetStaticCharData().GetEvoItm(nSelectSlot, m_mainChar.m_CharacterSlotUse.CLASS);
                        OnMatShow(currentMat, hit.transform.position);
                    }
                }
                else
                {
                    // hide show mat
                    ResetShowMat();
                }
            }
            else
            {
                // hide show mat
                ResetShowMat();
            }
        }
        else
        {
            ResetShowMat();
        }
    }

    /// <summary>
    /// Resetting to -1 makes the next touch on any slot, including the last one, reopen the dialog;
    /// a null item hides it.
    /// </summary>
    private void ResetShowMat()
    {
        m_nCurrentEvoItmSelect = -1;
        OnMatShow(null, Vector3.zero);
    }


    public bool IsShow()
    {
        return m_bShow;
    }

    /// <summary>
    /// Deactivating the object also stops Update, so touch handling pauses while the screen is
    /// hidden.
    /// </summary>
    public void Hide()
    {
        m_bShow = false;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        m_bShow = true;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// PrepareDetail dereferences the character throughout, so gDat must be non-null.
    /// </summary>
    public void SetMainCharacter(GameCharacter gDat)
    {
        m_mainChar = gDat;
		PrepareDetail();
    }


    private void OnBtEvo(GameObject go)
    {
        // Too little gold shows a warning whose callback opens the gold purchase screen, and no
        // request is sent.
        if (GamePlay.data.Player.Gold < m_nEvoPrice)
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"), GameUtil.TEXT("money_not_enough"),
                () =>
                {
                    Purchase.ShowPurchaseGold();
                }, "UI_12");
            return;
        }

        // A press during a pending service call is ignored, so only one request is in flight at a
        // time.
        if (CallService.Use(this).IsLoading())
        {
            return;
        }

		// Analytics is sent before the request, so it is recorded even when the request fails.
		SendAnalytic.SendEvo(m_mainChar.m_CharacterSlotUse.CharID, m_mainChar.m_CharacterSlotUse.CharData.Name);

        CallService.Use(this).Evolution(CBEvoDone, m_mainChar.m_CharacterSlotUse.CharID);

    }

    /// <summary>
    /// access is false when the server could not be reached; otherwise result is a JSON reply whose
    /// "status" field decides success.
    /// </summary>
    private void CBEvoDone(bool access, string result)
    {
        print("Callback EvoDone");
        if (access == true)
        {
            JsonReader reader = new JsonReader(result);
            JsonData data = JsonMapper.ToObject(reader);
            // The status is compared as the string "1"; any other status ends the callback with no
            // message or state change.
            if (data["status"].ToString() == "1")
            {
                StorySystem.SendGameMessage("evolution");

                JsonData dataGame = data["data"];
                // The save is updated before the scene change, so the evolution scene reads the
                // new data.
                GamePlay.data.UpdateGameSave(dataGame, true);

                //update new class char
                SceneEvolution.SetCharacterEvo(m_mainChar.m_CharacterSlotUse, dataGame["new_char_id"].ToString());
                // The scene switch comes last, after the evolved character has been handed to
                // SceneEvolution.
                SceneManage.SetNextSceneNameFade("SceneEvolution", false, false);
            }
        }
        else
        {
            GameUtil.ShowMessageBox("ERROR", "Cant connect to server.", CBCloseMSGBox, "UI_12");
        }
    }

    /// <summary>
    /// Close callback for the connection error box; closing it needs no further action.
    /// </summary>
    private void CBCloseMSGBox()
    {

    }

    //-------------------------------------------------------


    private static Action ary;
    /// <summary>
    /// A non-null item shows the dialog above vPos; null hides the dialog if it exists.
    /// </summary>
    private void OnMatShow(GameItemData gItem, Vector3 vPos)
    {
        if (gItem != null)
        {
            if (null == m_goInvDetail)
            {
                var prefab = (GameObject)Resources.Load("ui/shop/dialog_craft_detail");
                GameObject go = MonoBehaviour.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                m_goInvDetail = go.GetComponent<DialogCraftDetail>();
                GameUtil.ChangeLayers(LayerMask.NameToLayer("UI_5"), go);
            }

            m_goInvDetail.Show(gItem);
            m_goInvDetail.gameObject.SetActive(true);
            Vector3 v = vPos;
            v.z = -7.0f;
            // Raises the dialog by its own height plus 0.5 so it sits above the slot; for example,
            // a slot at y 1 and a dialog height of 2 give y 3.5.
            v.y = v.y + (m_goInvDetail.GetSize().y + 0.5f);
            m_goInvDetail.transform.position = v;
            // Parenting after positioning keeps the world position just set, and the dialog is
            // deactivated along with the screen on Hide.
            m_goInvDetail.transform.parent = transform;
        }
        else
        {
            if (null != m_goInvDetail)
            {
                m_goInvDetail.gameObject.SetActive(false);
            }
        }
    }

    private void PrepareDetail()
    {
        // Looked up again here because PrepareDetail may run before Start has found the button.
        m_btEvo = transform.Find("evolveButton").GetComponent<HudInput>();
        m_btEvo.SetMouseUpCallback(OnBtEvo);

        // Both arrays share one order: index 0 is level, and 1 to 9 are HP, attack, defense,
        // magic, spirit, accuracy, evade, speed and crit rate.
        TypogenicText[] currentStatus = new TypogenicText[10];
        TypogenicText[] futureStatus = new TypogenicText[10];
        currentStatus[0] = transform.Find("StatusDetail/CurrentStatus/TextLevel").GetComponent<TypogenicText>();
        currentStatus[1] = transform.Find("StatusDetail/CurrentStatus/TextHP").GetComponent<TypogenicText>();
        currentStatus[2] = transform.Find("StatusDetail/CurrentStatus/TextAtk").GetComponent<TypogenicText>();
        currentStatus[3] = transform.Find("StatusDetail/CurrentStatus/TextDef").GetComponent<TypogenicText>();
        currentStatus[4] = transform.Find("StatusDetail/CurrentStatus/TextMag").GetComponent<TypogenicText>();
        currentStatus[5] = transform.Find("StatusDetail/CurrentStatus/TextSpirit").GetComponent<TypogenicText>();
        currentStatus[6] = transform.Find("StatusDetail/CurrentStatus/TextAccuracy").GetComponent<TypogenicText>();
        currentStatus[7] = transform.Find("StatusDetail/CurrentStatus/TextEvade").GetComponent<TypogenicText>();
        currentStatus[8] = transform.Find("StatusDetail/CurrentStatus/TextSpd").GetComponent<TypogenicText>();
        currentStatus[9] = transform.Find("StatusDetail/CurrentStatus/TextCrirate").GetComponent<TypogenicText>();

        futureStatus[0] = transform.Find("StatusDetail/FutureStatus/TextLevel").GetComponent<TypogenicText>();
        futureStatus[1] = transform.Find("StatusDetail/FutureStatus/TextHP").GetComponent<TypogenicText>();
        futureStatus[2] = transform.Find("StatusDetail/FutureStatus/TextAtk").GetComponent<TypogenicText>();
        futureStatus[3] = transform.Find("StatusDetail/FutureStatus/TextDef").GetComponent<TypogenicText>();
        futureStatus[4] = transform.Find("StatusDetail/FutureStatus/TextMag").GetComponent<TypogenicText>();
        futureStatus[5] = transform.Find("StatusDetail/FutureStatus/TextSpirit").GetComponent<TypogenicText>();
        futureStatus[6] = transform.Find("StatusDetail/FutureStatus/TextAccuracy").GetComponent<TypogenicText>();
        futureStatus[7] = transform.Find("StatusDetail/FutureStatus/TextEvade").GetComponent<TypogenicText>();
        futureStatus[8] = transform.Find("StatusDetail/FutureStatus/TextSpd").GetComponent<TypogenicText>();
        futureStatus[9] = transform.Find("StatusDetail/FutureStatus/TextCrirate").GetComponent<TypogenicText>();

        m_textEvoGold = transform.Find("evolveButton/text_gold").GetComponent<TypogenicText>();

        // Current values come from the character's live stats, not from base data.
        CharacterStat chStat = m_mainChar.m_CharacterSlotUse.ChStat;
        currentStatus[0].Text = "" + m_mainChar.m_CharacterSlotUse.m_nLevel;
        currentStatus[1].Text = "" + chStat.HPMAX;
        currentStatus[2].Text = "" + chStat.ATK;
        currentStatus[3].Text = "" + chStat.DEF;
        currentStatus[4].Text = "" + chStat.MAG;
        currentStatus[5].Text = "" + chStat.SPIRIT;
        currentStatus[6].Text = "" + chStat.ACC;
        currentStatus[7].Text = "" + chStat.EVD;
        currentStatus[8].Text = "" + chStat.SPEED;
        currentStatus[9].Text = "" + chStat.CRIRATE;

        // A null next form means no evolution exists: stats show dashes, and the stars, class
        // label, arrow and price are blanked.
        GameCharacterData evoCharData = HeroDataBase.CharData(m_mainChar.GetStaticCharData().UpgradeID);
        if (null == evoCharData)
        {
            futureStatus[0].Text = "-";
            futureStatus[1].Text = "-";
            futureStatus[2].Text = "-";
            futureStatus[3].Text = "-";
            futureStatus[4].Text = "-";
            futureStatus[5].Text = "-";
            futureStatus[6].Text = "-";
            futureStatus[7].Text = "-";
            futureStatus[8].Text = "-";
            futureStatus[9].Text = "-";

            StarShow sShow = transform.Find("EvoPic/FuturePic/star").GetComponent<StarShow>();
            TypogenicText txtEvoClass = transform.Find("EvoPic/FuturePic/text_limit").GetComponent<TypogenicText>();
            sShow.gameObject.SetActive(false);
            txtEvoClass.gameObject.SetActive(false);
            transform.Find("EvoPic/nextarrow").gameObject.SetActive(false);

            m_textEvoGold.Text = "------";

        }
        else
        {
            // The next form is previewed at level 1, and GetChStat is zero-based, so level 1 reads
            // entry 0.
            int iStartLv = 1;
            if (iStartLv < 1)
            {
                iStartLv = 1;
            }

            CharacterStat chStat2 = evoCharData.GetChStat(iStartLv - 1);
            futureStatus[0].Text = "" + iStartLv;
            futureStatus[1].Text = "" + chStat2.HPMAX;
            futureStatus[2].Text = "" + chStat2.ATK;
            futureStatus[3].Text = "" + chStat2.DEF;
            futureStatus[4].Text = "" + chStat2.MAG;
            futureStatus[5].Text = "" + chStat2.SPIRIT;
            futureStatus[6].Text = "" + chStat2.ACC;
            futureStatus[7].Text = "" + chStat2.EVD;
            futureStatus[8].Text = "" + chStat2.SPEED;
            futureStatus[9].Text = "" + chStat2.CRIRATE;

            StarShow sShow = transform.Find("EvoPic/FuturePic/star").GetComponent<StarShow>();
            TypogenicText txtEvoClass = transform.Find("EvoPic/FuturePic/text_limit").GetComponent<TypogenicText>();

            sShow.ShowStar(evoCharData.Stars);
            sShow.gameObject.SetActive(true);

            // The future class label shows CLASS minus 1; for example, CLASS 3 shows "+2", and
            // CLASS 1 or below hides the label.
            if (m_mainChar.m_CharacterSlotUse.CLASS - 1 > 0)
            {
                txtEvoClass.gameObject.SetActive(true);
                txtEvoClass.Text = "+" + (m_mainChar.m_CharacterSlotUse.CLASS - 1);
            }
            else
            {
                txtEvoClass.gameObject.SetActive(false);
                txtEvoClass.Text = string.Empty;
            }

            // The price scales with the current maximum level; for example, a maximum level of 40
            // costs 40000 gold.
            m_nEvoPrice = ((int)m_mainChar.m_CharacterSlotUse.m_nLevelMax) * 1000;
            m_textEvoGold.Text = "" + m_nEvoPrice;
            transform.Find("EvoPic/nextarrow").gameObject.SetActive(true);
        }


        m_sprEvoItm = new SpriteRenderer[5];
        m_sprEvoItmTextNum = new TypogenicText[5];
        if (m_sprBase == null)
        {
            m_sprBase = transform.Find("EvoItemSlot/evomat_1").GetComponent<SpriteRenderer>().sprite;
        }
        // Stays true only if every shown slot holds at least the required count.
        bool bEnableEvo = true;
        // Five fixed slots. A slot with no icon is hidden and given the base sprite. Otherwise it
        // shows owned/needed; for example, 2/5 turns the text red, greys the icon and blocks
        // evolving.
        for (int i = 0; i < 5; i++)
        {
            m_sprEvoItm[i] = transform.Find("EvoItemSlot/evomat_" + (i + 1)).GetComponent<SpriteRenderer>();
            m_sprEvoItmTextNum[i] = transform.Find("EvoItemSlot/evomat_" + (i + 1) + "/text_use").GetComponent<TypogenicText>();

            Sprite sprDat = m_mainChar.GetStaticCharData().GetEvoItmIcon(i, m_mainChar.m_CharacterSlotUse.CLASS);
            string itmId = m_mainChar.GetStaticCharData().EvoItemId(i, m_mainChar.m_CharacterSlotUse.CLASS);
            if (sprDat == null)
            {
                sprDat = m_sprBase;
                m_sprEvoItm[i].gameObject.SetActive(false);
            }
            else
            {
                int iHAVE = GamePlay.data.Player.GetNumItem(itmId);
                int iNumUse = m_mainChar.GetStaticCharData().EvoItemIdNumUse(i, m_mainChar.m_CharacterSlotUse.CLASS);

                m_sprEvoItmTextNum[i].Text = "" + iHAVE + "/" + iNumUse;
                if (iNumUse > iHAVE)
                {
                    bEnableEvo = false;
                    m_sprEvoItmTextNum[i].ColorBottomLeft = Color.red;
                    m_sprEvoItm[i].color = new Color(0.7f, 0.7f, 0.7f);
                }
                else
                {
                    m_sprEvoItmTextNum[i].ColorBottomLeft = Color.white;
                    m_sprEvoItm[i].color = Color.white;
                }
                m_sprEvoItm[i].gameObject.SetActive(true);
            }
            m_sprEvoItm[i].sprite = sprDat;
        }

        m_sprCurrent = transform.Find("EvoPic/CurrentPic").GetComponent<SpriteRenderer>();
        m_sprFuture = transform.Find("EvoPic/FuturePic").GetComponent<SpriteRenderer>();

        StarShow curSStar = transform.Find("EvoPic/CurrentPic/star").GetComponent<StarShow>();
        TypogenicText curTxtEvoLimit = transform.Find("EvoPic/CurrentPic/text_limit").GetComponent<TypogenicText>();
        curSStar.ShowStar(m_mainChar.m_CharacterSlotUse.Star);
        // Unlike the future label, the current label shows CLASS itself whenever it is above zero.
        if (m_mainChar.m_CharacterSlotUse.CLASS > 0)
        {
            curTxtEvoLimit.gameObject.SetActive(true);
            curTxtEvoLimit.Text = "+" + m_mainChar.m_CharacterSlotUse.CLASS;
        }
        else
        {
            curTxtEvoLimit.gameObject.SetActive(false);
            curTxtEvoLimit.Text = string.Empty;
        }

        // The button is enabled only when the character's slot allows evolution and all materials
        // suffice; otherwise it is tinted gray.
        m_btEvo.m_bEnable = false;
        if (m_mainChar.m_CharacterSlotUse.IsCanEvo() && bEnableEvo != false)
        {
            m_btEvo.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btEvo, Color.white);
        }
        else
        {
            GameUtil.UpdateBtnSelected(m_btEvo, Color.gray);
        }

        if (m_mainChar != null)
        {
            m_sprCurrent.sprite = m_mainChar.GetStaticCharData().GetCharIcon();
            m_sprFuture.sprite = m_mainChar.GetStaticCharData().GetEvoCharIcon();
            // The future picture is hidden when the character has no evolution icon.
            if (m_sprFuture.sprite == null)
            {
                m_sprFuture.gameObject.SetActive(false);
            }
            else
            {
                m_sprFuture.gameObject.SetActive(true);
            }
        }
    }
}
