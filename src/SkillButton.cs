/*
 * Drives the battle skill bar: it finds five skill slots plus item, guard and burst buttons in the
 * scene and tints each by lock, level and silence state. It also tracks the touch to highlight the
 * nearest button and turns clicks into command ids (0–5 skills, 6 burst, 7 item, 8 guard) for
 * callbacks and polling. Start wires the buttons and hides the bar; UpdateBtn then loads icons
 * once per Hide/Show cycle. A click moves the bar into state 1, and after 0.2 s of that state
 * Update clears the pending click. Callers must read the click with GetButtonClicked or
 * UseButtonClicked within that window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillButton : MonoBehaviour
{
    private HudInput[] m_SkillBtn;
    private HudInput m_SkillBurst;
    private HudInput m_SkillGuard;
    private HudInput m_SkillItem;
    private GameObject m_SkillGrow1;
    private GameObject m_SkillGrow2;

    private GameObject m_burstGrow;

    private TypogenicText m_burstText;

    private int m_nNumSkill;
    private int m_nNumActiveSkill;

    private bool bInit = false;

    private Camera uiCam;

    private int m_nBtnDone = 0;

    /// <summary>
    /// Holds five cached tints, one per skill slot, so Update calls GameUtil.UpdateBtnSelected only
    /// when a slot's state actually changes.
    /// </summary>
    Sprite[] m_sprUse;

    GameSkill[] m_gSkill;

    internal bool m_bProcess = true;

    private Color clDim = new Color(0.4f, 0.4f, 0.4f);
    private Color[] m_clStatusUse = new Color[] { Color.white, Color.white, Color.white, Color.white, Color.white };

    private Color clSkillLock = new Color(0.4f, 0.4f, 0.4f, 1.0f);
    private Color clSkillLevel_0 = new Color(1.0f, 1.0f, 1.0f, 0.4f);
    private Color clSkillSilent = new Color(0.4f, 0.35f, 0.35f, 0.5f);

    GameObject[] m_objCoolDown;

    bool m_bSilence;

    private int m_nButtonClick = -1;
    private int m_nButtonHilight = -1;

    internal Action<int> m_acOnClickSkill;
    internal Action<int> m_acOnHilightSkill;
    internal Action<int> m_acOnUnHilightSkill;

    /// <summary>
    /// Order is fixed by Start: indices 0–4 are skill slots, 5 item, 6 guard, 7 burst.
    /// ProcessMouseOver relies on these positions to pick a glow sprite.
    /// </summary>
    private List<HudInput> m_arrSkButton;

    internal bool m_bArenaFight = false;

    // Use this for initialization
    void Start()
    {
        // If the asset loader is not ready, every array stays null; Update checks m_SkillBtn for
        // null and skips all work in that case.
        if (!ABLoader.IsReady())
            return;

        m_anim = gameObject.GetComponent<Animator>();
        m_sprIcon = new SpriteRenderer[5];
        m_SkillBtn = new HudInput[5];
        m_objCoolDown = new GameObject[5];
        m_arrSkButton = new List<HudInput>();

        GameObject go;
        for (int i = 0; i < 5; i++)
        {
            go = GameObject.Find("Skill_Interface/skill3D_" + (i + 1).ToString());
            m_SkillBtn[i] = go.GetComponent<HudInput>();
            m_arrSkButton.Add(m_SkillBtn[i]);
        }

        go = GameObject.Find("Skill_Interface/skill3D_item");
        m_SkillItem = go.GetComponent<HudInput>();
        m_arrSkButton.Add(m_SkillItem);

        go = GameObject.Find("Skill_Interface/skill3D_guard");
        m_SkillGuard = go.GetComponent<HudInput>();
        m_arrSkButton.Add(m_SkillGuard);

        m_SkillGrow1 = GameObject.Find("Skill_Interface/skill_grow1");
        m_SkillGrow2 = GameObject.Find("Skill_Interface/skill_grow2");

        m_SkillBurst = GameObject.Find("Skill_Interface/skill_burst").GetComponent<HudInput>();
        m_burstGrow = GameObject.Find("Skill_Interface/skill_burst/effburst").gameObject;
        // Renamed so GetBtnHilight and OnBtClick parse id 6 from the trailing number, and so the
        // story lock check in Update uses the key "skill 6".
        m_SkillBurst.name = "skill 6";
        GameObject goBurstText = m_SkillBurst.transform.Find("skill_text").gameObject;
        m_burstText = goBurstText.GetComponent<TypogenicText>();
        m_arrSkButton.Add(m_SkillBurst);

        // Each slot gets its own cooldown overlay, which LoadIcon later parents under the button.
        // Slots start inactive until LoadIcon enables them.
        for (int i = 0; i < m_SkillBtn.Length; i++)
        {
            m_objCoolDown[i] = (GameObject)Instantiate(Resources.Load("Battle_UI/coolDownIcon"));
            m_sprIcon[i] = m_SkillBtn[i].GetComponent<SpriteRenderer>();
            m_SkillBtn[i].gameObject.SetActive(false);
            m_SkillBtn[i].SetMouseUpCallback(OnBtClick);

            m_objCoolDown[i].SetActive(false);
        }

        m_SkillBurst.SetMouseUpCallback(OnBtClick);
        m_SkillItem.SetMouseUpCallback(OnBtClick);
        m_SkillGuard.SetMouseUpCallback(OnBtClick);

        uiCam = GameObject.FindWithTag("ui_cam").GetComponent<Camera>();

        Hide();
    }

    /// <summary>
    /// Runs at most once until Hide clears bInit. gSkill needs at least five entries, because
    /// LoadIcon and Update index it by slot 0–4.
    /// </summary>
    public void UpdateBtn(GameSkill[] gSkill, bool bIsSilence = false)
    {
        if (bInit)
            return;

        m_bSilence = bIsSilence;
        m_nBtnDone = 0;

        m_nNumSkill = gSkill.Length;
        m_nNumActiveSkill = m_nNumSkill;
        m_gSkill = gSkill;

        for (int i = 0; i < m_SkillBtn.Length; i++)
        {
            // Each slot is filled by its own coroutine, and m_nBtnDone counts them so the "in"
            // animation plays only after all five finish.
            StartCoroutine(LoadIcon(i, bIsSilence)); ;
        }

        bInit = true;
    }

    /// <summary>
    /// Waits for the end of the frame and then enables the slot and its cooldown icon. The slot
    /// takes the silence, animation and level state of m_gSkill[id]. Finally the button is renamed
    /// "skill &lt;id&gt;", so a click later parses back to the same index.
    /// </summary>
    public IEnumerator LoadIcon(int id, bool bIsSilence)
    {
        yield return new WaitForEndOfFrame();

        {
            m_SkillBtn[id].gameObject.SetActive(true);
            m_objCoolDown[id].SetActive(true);

            int nIdUse = id;
            m_SkillBtn[id].m_bEnable = true;
            m_SkillBtn[id].m_bUseAnimate = true;

            // Passive skills (type 1) and unlearned skills (level below 1) get no press animation.
            // Unlearned skills also hide their cooldown overlay.
            if (m_gSkill[id].skillType == 1 || m_gSkill[id].m_nCurrentLV < 1)
            {
                m_SkillBtn[id].m_bUseAnimate = false;
            }

            if (m_gSkill[id].m_nCurrentLV < 1)
            {
                m_objCoolDown[id].SetActive(false);
            }

            // Slot 0 keeps its scene sprite and is never disabled by silence. Slots 1–4 take
            // sprite id-1 from the skill, so slot 1 uses sprite index 0.
            if (id == 0)
            {
            }
            else
            {
                if (bIsSilence)
                {
                    m_SkillBtn[id].m_bEnable = false;
                }
                m_sprIcon[id].sprite = m_gSkill[id].GetSprite(id - 1);
            }

            m_SkillBtn[id].ClearBtn();
            m_SkillBtn[id].name = "skill " + id;
            m_nBtnDone++;

            m_objCoolDown[id].transform.parent = m_SkillBtn[id].transform;
            m_objCoolDown[id].transform.localPosition = Vector3.zero;
            m_objCoolDown[id].GetComponent<coolDownIcon>().SetSkill(m_gSkill[id]);

            if (m_nBtnDone >= 5)
            {
                m_anim.Play("in");
            }
        }
    }

    /// <summary>
    /// Turns a pixel position measured from the top of the screen into a UI world point at z 0.
    /// With a screen height of 1080, fY 100 becomes screen y 980.
    /// </summary>
    Vector3 GetPosFromPixel(float fX, float fY)
    {
        Vector3 vPos = uiCam.ScreenToWorldPoint(new Vector3(fX, Screen.height - fY, 0));
        vPos.z = 0.0f;

        return vPos;
    }

    /// <summary>
    /// numBurst below 2 hides the burst button and its text. Otherwise the text shows 100 plus the
    /// truncated gauge, so a gauge of 35.7 displays "135%". The glow appears only when the player's
    /// burst is at maximum.
    /// </summary>
    public void Show(int numBurst = 1)
    {
        gameObject.SetActive(true);
        m_anim.Play("in");
        m_bShow = true;
        ClearGrow();

        if (m_SkillBurst != null)
        {
            SpriteRenderer spriteBurst = m_SkillBurst.GetComponent<SpriteRenderer>();
            m_burstGrow.gameObject.SetActive(false);
            if (numBurst < 2)
            {
                m_SkillBurst.gameObject.SetActive(false);
                m_burstText.Text = string.Empty;
                m_burstText.gameObject.SetActive(false);
            }
            else
            {
                m_SkillBurst.gameObject.SetActive(true);
                m_burstText.Text = (100 + (int)PlayerData.m_fBurstGuage).ToString() + "%";
                m_burstText.gameObject.SetActive(true);
                m_burstGrow.gameObject.SetActive(GamePlay.data.Player.IsBurstMax());
            }
            burstStatusColor = spriteBurst.color;

            if (StoryRuntime.Get().IsLock("burst"))
                GameUtil.UpdateBtnSelected(m_SkillBurst, clDim);
        }

        if (m_SkillItem != null)
        {
            // The item button is shown only when the bag holds an item and this is not an arena
            // fight.
            if (GamePlay.data.Player.ItemBag.IsHasItem() && !m_bArenaFight)
                m_SkillItem.gameObject.SetActive(true);
            else
                m_SkillItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the exit animation but leaves the object active. Clearing bInit lets the next
    /// UpdateBtn reload the icons.
    /// </summary>
    public void Hide()
    {
        bInit = false;
        m_bShow = false;

        m_anim.Play("out");
    }

    Animator m_anim;
    bool m_bShow = false;

    SpriteRenderer[] m_sprIcon;

    Color burstStatusColor;

    int m_nState = 0;
    float m_fDelayTime = 0;

    SpriteRenderer sprBurst;
    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady())
            return;

        if (m_SkillBtn == null || !m_bProcess)
            return;

        // The timer keeps advancing while the bar is hidden. ChangeState resets it, so state 1
        // always measures from the click.
        m_fDelayTime += Time.deltaTime;

        if (!m_bShow)
            return;

        if (m_nState == 0)
        {
            if (m_SkillBtn == null)
                return;

            for (int i = 0; i < m_SkillBtn.Length; i++)
            {
                if (m_SkillBtn[i] != null)
                {
                    // Tint priority per slot: a story lock comes first, then level 0, then silence
                    // on slots 1–4, and white otherwise. Only the first matching case applies.
                    if (StoryRuntime.Get().IsLock(m_SkillBtn[i].name))
                    {
                        if (m_clStatusUse[i] != clSkillLock)
                        {
                            m_clStatusUse[i] = clSkillLock;
                            GameUtil.UpdateBtnSelected(m_SkillBtn[i], m_clStatusUse[i]);
                        }
                    }
                    else if ((m_gSkill != null) && m_gSkill[i] != null && m_gSkill[i].m_nCurrentLV < 1)
                    {
                        if (m_clStatusUse[i] != clSkillLevel_0)
                        {
                            m_clStatusUse[i] = clSkillLevel_0;
                            GameUtil.UpdateBtnSelected(m_SkillBtn[i], m_clStatusUse[i]);
                        }
                    }
                    else if (m_bSilence && i != 0)
                    {
                        if (m_clStatusUse[i] != clSkillSilent)
                        {
                            m_clStatusUse[i] = clSkillSilent;
                            GameUtil.UpdateBtnSelected(m_SkillBtn[i], m_clStatusUse[i]);
                        }
                    }
                    else
                    {
                        if (m_clStatusUse[i] != Color.white)
                        {
                            m_clStatusUse[i] = Color.white;
                            GameUtil.UpdateBtnSelected(m_SkillBtn[i], Color.white);
                        }
                    }
                }//if (m_SkillBtn[i] != null)
            }


            if (sprBurst == null)
            {
                sprBurst = m_SkillBurst.GetComponent<SpriteRenderer>();
            }

            // Burst locking uses its renamed key "skill 6". Unlike the skill slots, it also
            // switches the button's enable flag, so a locked burst cannot be clicked or
            // highlighted.
            if (StoryRuntime.Get().IsLock("skill 6"))
            {
                if (sprBurst.color != clDim)
                    GameUtil.UpdateBtnSelected(m_SkillBurst, clDim);
                m_SkillBurst.m_bEnable = false;
            }
            else
            {
                m_SkillBurst.m_bEnable = true;
                if (sprBurst.color != Color.white)
                {
                    GameUtil.UpdateBtnSelected(m_SkillBurst, Color.white);
                }
            }


            ProcessMouseOver();
        }
        else if (m_nState == 1)
        {
            // State 1 lasts 0.2 s after a click. In that time tinting and hover tracking are
            // skipped, and after it an unread click is dropped.
            if (m_fDelayTime > 0.2f)
            {
                m_nButtonClick = -1;
                ChangeState(0);
            }

        }

        // Resets every skill slot's input state at the end of each frame, whatever the bar's
        // state.
        for (int i = 0; i < m_SkillBtn.Length; i++)
        {
            if (m_SkillBtn[i] != null)
            {
                m_SkillBtn[i].ClearBtn();
            }
        }
    }

    bool m_bTouchDown;

    /// <summary>
    /// While touched, it finds the nearest active, enabled, unlocked button in world space. Nothing
    /// is considered while story dialogue is talking. Only a button within 0.4 units counts. The
    /// highlight callback fires every frame the touch stays in range, and the unhighlight callback
    /// fires once with -2 on release.
    /// </summary>
    void ProcessMouseOver()
    {
        if (GameUtil.IsTouchDown())
        {
            m_bTouchDown = true;

            Vector3 vPos = GameUtil.TouchPos;
            Vector3 vWorld = uiCam.ScreenToWorldPoint(vPos);
            float fDist = 1000;
            int nIdNearest = -1;

            for (int i = 0; i < m_arrSkButton.Count; i++)
            {
                if (m_arrSkButton[i] != null)
                {
                    if (StoryRuntime.Get().IsLock(m_arrSkButton[i].name))
                        continue;

                    if (StoryRuntime.Get().IsTalking())
                        continue;

                    if (!m_arrSkButton[i].gameObject.activeSelf)
                        continue;

                    if (!m_arrSkButton[i].m_bEnable)
                        continue;

                    Vector2 vDist = vWorld - m_arrSkButton[i].transform.position;
                    float fD = vDist.magnitude;

                    if (fD < fDist)
                    {
                        fDist = fD;
                        nIdNearest = i;
                    }
                }
            }
            if (fDist < 0.4f)
            {
                int nIdHilight = GetBtnHilight(nIdNearest);
                if (m_nButtonHilight != nIdHilight)
                {
                    ClearGrow();
                    // The glow is picked by list position, not command id. Slot 0 and list entries
                    // 5–7 (item, guard, burst) use grow1, and slots 1–4 use grow2.
                    if (nIdNearest == 0)
                    {
                        m_SkillGrow1.GetComponent<SpriteRenderer>().color = Color.white;
                        m_SkillGrow1.transform.position = m_arrSkButton[nIdNearest].transform.position;
                    }
                    else if (nIdNearest < 5)
                    {
                        m_SkillGrow2.GetComponent<SpriteRenderer>().color = Color.white;
                        m_SkillGrow2.transform.position = m_arrSkButton[nIdNearest].transform.position;
                    }
                    else if ((nIdNearest == 5) || (nIdNearest == 6) || (nIdNearest == 7))
                    {
                        m_SkillGrow1.GetComponent<SpriteRenderer>().color = Color.white;
                        m_SkillGrow1.transform.position = m_arrSkButton[nIdNearest].transform.position;
                    }
                    m_nButtonHilight = nIdHilight;
                }
                m_acOnHilightSkill?.Invoke(m_nButtonHilight);
            }
        }
        else
        {
            if ((m_bTouchDown) && (m_acOnUnHilightSkill != null))
                m_acOnUnHilightSkill(-2);
            m_bTouchDown = false;
        }
    }

    /// <summary>
    /// Maps a button to its command id: names containing "item" give 7 and "guard" gives 8. Any
    /// other name must end in a space-separated integer, for example "skill 3" gives 3, or
    /// int.Parse throws.
    /// </summary>
    private int GetBtnHilight(int nIdNearest)
    {
        int nId = 0;
        if (m_arrSkButton[nIdNearest].name.Contains("item"))
        {
            nId = 7;
        }
        else if (m_arrSkButton[nIdNearest].name.Contains("guard"))
        {
            nId = 8;
        }
        else
        {
            char[] sep = { ' ' };
            string[] strId = m_arrSkButton[nIdNearest].name.Split(sep);
            nId = int.Parse(strId[strId.Length - 1]);
        }
        return nId;
    }

    /// <summary>
    /// Uses the same name-to-id rule as GetBtnHilight. Locked buttons and clicks during story talk
    /// are ignored. Ids 0–5 fire only for non-passive skills with level above 0, and they need
    /// m_gSkill to be set. Ids 6–8 always fire.
    /// </summary>
    private void OnBtClick(GameObject go)
    {
        int nId = 0;
        HudInput hIn = go.GetComponent<HudInput>();
        if (hIn.name.Contains("item"))
        {
            nId = 7;
        }
        else if (hIn.name.Contains("guard"))
        {
            nId = 8;
        }
        else
        {
            char[] sep = { ' ' };
            string[] strId = hIn.name.Split(sep);
            nId = int.Parse(strId[strId.Length - 1]);
        }

        if (StoryRuntime.Get().IsLock(hIn.name))
            return;

        if (StoryRuntime.Get().IsTalking())
            return;

        if (nId < 6)
        {
            if (m_gSkill[nId].skillType != 1)
            {
                if (m_gSkill[nId].m_nCurrentLV > 0)
                {
                    m_nButtonClick = nId;
                    m_acOnClickSkill?.Invoke(m_nButtonClick);
                    // Entering state 1 starts the 0.2 s window in which the click can be read.
                    ChangeState(1);
                }
            }
        }
        else if ((nId == 6) || (nId == 7) || (nId == 8))
        {
            m_nButtonClick = nId;
            m_acOnClickSkill?.Invoke(m_nButtonClick);
            ChangeState(1);
        }
    }

    void ClearGrow()
    {
        // Mid grey with zero alpha makes both glows invisible without deactivating them.
        m_SkillGrow1.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 0);
        m_SkillGrow2.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 0);
    }

    /// <summary>
    /// nIdCmd indexes m_SkillBtn, so it must be 0–4. Slot 0 uses grow1 and the others grow2,
    /// matching ProcessMouseOver.
    /// </summary>
    public void ShowSelect(int nIdCmd)
    {
        ClearGrow();
        if (nIdCmd == 0)
        {
            m_SkillGrow1.GetComponent<SpriteRenderer>().color = Color.white;
            m_SkillGrow1.transform.position = m_SkillBtn[nIdCmd].transform.position;
        }
        else
        {
            m_SkillGrow2.GetComponent<SpriteRenderer>().color = Color.white;
            m_SkillGrow2.transform.position = m_SkillBtn[nIdCmd].transform.position;
        }
        m_nButtonHilight = nIdCmd;
    }

    private void ChangeState(int nState)
    {
        m_nState = nState;
        m_fDelayTime = 0.0f;
    }

    public int GetButtonClicked()
    {
        return m_nButtonClick;
    }

    /// <summary>
    /// Returns the pending click and clears it, so each click is consumed once; GetButtonClicked
    /// reads it without clearing.
    /// </summary>
    public int UseButtonClicked()
    {
        int nResult = m_nButtonClick;
        m_nButtonClick = -1;
        return nResult;
    }

    /// <summary>
    /// Returns the last highlighted id and leaves it in place.
    /// </summary>
    public int UseButtonHilight()
    {
        int nResult = m_nButtonHilight;
        return nResult;
    }

    public void ClearHighlight()
    {
    }
}
