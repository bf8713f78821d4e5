/*
 * Shows one hero entry in a list and animates its click. SetData finds the child objects on its
 * first call, saves the current scale, and fills name, HP, level bar, class badge, stars, friend
 * sign and tint from the slot. Each frame, Update copies m_bEnable onto the collider and advances
 * the click pulse. A click passes several guards, sends the entry's name as a story message,
 * starts the pulse through Selected and then calls acOnClick.
 */
using UnityEngine;

public partial class CharacterIcon2 : GameListItem
{
    public CharacterIcon2()
    {
        // Update copies this flag onto the collider, and the click handler also checks it.
        m_bEnable = true;
    }

    public CharacterSlot Character
    {
        get { return m_CharSlotData; }
    }

    public bool IsHaveChar()
    {
        if (m_CharSlotData == null)
            return false;
        return m_CharSlotData.m_strCharName != string.Empty;
    }

    // Use this for initialization
    void Start()
    {
        // Update uses the 2D collider when present and falls back to the 3D one.
        m_collider2D = GetComponent<Collider2D>();
        m_collider = GetComponent<Collider>();
    }

    /// <summary>
    /// Only texts are cleared; sprites, stars and signs keep what SetData last set.
    /// </summary>
    public void RemoveData()
    {
        m_CharSlotData = null;
        m_TextName.Text = string.Empty;
        m_TextUsed.Text = string.Empty;
        m_TextLevel.Text = string.Empty;
        m_TextHP.Text = string.Empty;
    }

    public void ShowTeam()
    {
        if (m_TextUsed == null)
            return;

        m_TextUsed.Text = m_CharSlotData.m_strTeam;
    }

    // Update is called once per frame
    void Update()
    {
        // Before SetData nothing runs, so collider state and scale stay untouched.
        if (m_CharSlotData == null)
            return;

        if (m_collider2D)
            m_collider2D.enabled = m_bEnable;
        else if (m_collider)
            m_collider.enabled = m_bEnable;

        AnimateScale();
    }

    /// <summary>
    /// Two phases of just over 0.07 s: grow, then shrink, then snap back to vOriginScale. At 60 fps
    /// each frame adds about 0.025, and four growth frames fit before time passes 0.07, so the peak
    /// is about +0.1 before four shrink frames and the snap.
    /// </summary>
    private void AnimateScale()
    {
        if (m_bClickAnimate)
        {
            Vector3 scale = transform.localScale;
            Vector3 qqq = transform.lossyScale;

            m_fScaleSpeed = Time.deltaTime * 1.5f;
            if (m_nScaleState == 0)
            {
                m_fScaleTime += Time.deltaTime;
                if (m_fScaleTime > 0.07f)
                {
                    m_fScaleTime = 0.0f;
                    m_nScaleState = 1;
                }
                else
                {
                    scale.x += m_fScaleSpeed;
                    scale.y += m_fScaleSpeed;
                }
            }
            else
            {
                m_fScaleTime += Time.deltaTime;
                if (m_fScaleTime > 0.07f)
                {
                    m_fScaleTime = 0.0f;
                    m_nScaleState = 0;

                    // m_bClickAlready is cleared only here, so a second click is ignored until the
                    // pulse ends.
                    m_bClickAnimate = false;
                    m_bClickAlready = false;

                    // The final frame restores the original scale saved in SetData.
                    scale = vOriginScale;
                }
                else
                {
                    scale.x -= m_fScaleSpeed;
                    scale.y -= m_fScaleSpeed;
                }
            }

            transform.localScale = scale;
        }
    }

    public void SetData(CharacterSlot charSlotData)
    {
        // The same "bt_hero_" + ItemId string is the lock key and story message in
        // OnMouseUpAsButton.
        name = "bt_hero_" + ItemId;
        m_CharSlotData = charSlotData;
        // The scale saved here is what the pulse restores.
        vOriginScale = transform.localScale;

        if (m_IconSprite == null)
        {
            m_SpriteBG = transform.Find("heroesBG").GetComponent<SpriteRenderer>();
            m_IconSprite = transform.Find("Icon").GetComponent<SpriteRenderer>();
            m_IconTypeSprite = transform.Find("element").GetComponent<SpriteRenderer>();
            m_LvBar = transform.Find("heroesLVbar").GetComponent<Guage>();

            m_TextName = transform.Find("TextName").GetComponent<TypogenicText>();
            m_TextNew = transform.Find("TextNew").GetComponent<TypogenicText>();
            m_TextLevel = transform.Find("TextLevel").GetComponent<TypogenicText>();
            m_TextUsed = transform.Find("TextUsed").GetComponent<TypogenicText>();
            m_TextHP = transform.Find("TextHp").GetComponent<TypogenicText>();
            m_goFriendSign = transform.Find("Icon/set_friend_sign").gameObject;
            m_goLimit = transform.Find("Icon/limit_sign").gameObject;
            m_TextLimit = transform.Find("Icon/limit_sign/TextLimit").GetComponent<TypogenicText>();
            m_TextMax = transform.Find("heroesLVbar/TextMax").GetComponent<TypogenicText>();

            starShow = transform.Find("star").gameObject;

            m_sprRoleIcon = transform.Find("role").GetComponent<CharTypeRoleIcon>();
        }

        // The new marker is hidden in friend-visit mode.
        if (GamePlay.s_bVisitFriendMode == false)
            m_TextNew.gameObject.SetActive(charSlotData.m_bNew);
        else
            m_TextNew.gameObject.SetActive(false);

        m_TextName.Text = string.Empty;
        m_TextUsed.Text = string.Empty;
        m_TextLevel.Text = string.Empty;
        m_TextUsed.Text = string.Empty;
        m_TextHP.Text = string.Empty;
        m_SpriteBG.color = Color.white;

        if (IsHaveChar())
        {
            m_CharSlotData.UpdateData(false);
            m_IconSprite.sprite = m_CharSlotData.GetCharSprite();
            m_TextName.Text = m_CharSlotData.UnitName;
            m_sprRoleIcon.initRoleInfo(m_CharSlotData, false);

            // HPMAX is cut to int before GetEquipedValFromInvId(0) is added.
            m_TextHP.Text = GameUtil.TEXT("heroes_detail_status_hp") + " : " + ((int)m_CharSlotData.ChStat.HPMAX + m_CharSlotData.GetEquipedValFromInvId(0));

            m_IconTypeSprite.sprite = m_CharSlotData.GetElementSprite();

            m_LvBar.gameObject.SetActive(true);
            // At max level the bar is full. Otherwise it shows experience within the level: with
            // m_nExp 350, StartLVExp 300 and NextExp 500 it is 50 of 200.
            if (m_CharSlotData.IsMaxLevel())
            {
                m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " : " + m_CharSlotData.m_nLevelMax;
                m_LvBar.SetValue(1.0f, 1.0f, 1);
                m_TextMax.gameObject.SetActive(true);
            }
            else
            {
                m_TextLevel.Text = GameUtil.TEXT("heroes_detail_level") + " : " + m_CharSlotData.m_nLevel;
                float nowExpOfLevel = m_CharSlotData.m_nExp - m_CharSlotData.StartLVExp();
                float NextExpOfLevel = m_CharSlotData.NextExp() - m_CharSlotData.StartLVExp();
                m_LvBar.SetValue(nowExpOfLevel, NextExpOfLevel, 1);
                m_TextMax.gameObject.SetActive(false);
            }

            // 승급
            if (m_CharSlotData.CLASS <= 0)
            {
                m_goLimit.SetActive(false);
            }
            else
            {
                m_goLimit.SetActive(true);
                m_TextLimit.Text = "+" + m_CharSlotData.CLASS;
            }

            // 별표
            {
                starShow.SetActive(true);
                // Child i is active while i <= Star - 1: Star 3 with five children shows 0-2; Star
                // 0 hides all.
                for (int i = 0; i < starShow.transform.childCount; i++)
                {
                    Transform staritem = starShow.transform.GetChild(i);
                    if (i > m_CharSlotData.Star - 1)
                        staritem.gameObject.SetActive(false);
                    else
                        staritem.gameObject.SetActive(true);
                }
            }

            // 프렌드 캐릭터 체크
            {
                if (GamePlay.data.Player.HEROFORFRIEND.Equals(m_CharSlotData.CharID))
                {
                    m_goFriendSign.SetActive(true);
                }
                else
                {
                    m_goFriendSign.SetActive(false);
                }
            }

            // A positive RTYPE tints the background red; any nonzero RTYPE blocks clicks.
            if (charSlotData.CharData.RTYPE > 0)
            {
                m_SpriteBG.color = new Color(1, 0.3f, 0.3f, 1);
            }
        }
        else
        {
            m_IconSprite.sprite = null;
            m_IconTypeSprite.sprite = null;
            m_LvBar.gameObject.SetActive(false);
            starShow.SetActive(false);
            m_goFriendSign.SetActive(false);
            m_goLimit.SetActive(false);
        }
    }

    /// <summary>
    /// Timers reset only when no pulse is running, so repeated calls don't restart one.
    /// </summary>
    public void Selected()
    {
        m_bClickAlready = true;
        if (m_bClickAnimate == false)
        {
            m_bClickAnimate = true;
            m_nScaleState = 0;
            m_fScaleTime = 0.0f;
        }
    }

    public void DragIcon()
    {
        m_IconSprite.color = Color.gray;
    }

    public void UpdateData()
    {
        m_IconSprite.color = Color.white;
        m_TextUsed.Text = string.Empty;
    }

    /// <summary>
    /// Checks run in order: local flags, story talk, loading, purchase, missing slot and RTYPE,
    /// then a story lock on this entry's name, then an active drag.
    /// </summary>
    void OnMouseUpAsButton()
    {
        // 클릭 되면 안되는거 추가함
        if (m_bEnable == false || m_bClickAlready == true || StoryRuntime.Get().IsTalking()
            || CallService.Use(this).IsLoading() || Purchase.IsPurchaseWorking()
            || m_CharSlotData == null || m_CharSlotData.CharData.RTYPE != 0
            )
        {
            return;
        }

        if (StoryRuntime.Get().IsLock("bt_hero_" + ItemId))
            return;

        if (m_Drag.IsDrag() == true)
        {
            return;
        }

        // The story message and click sound come before Selected, which blocks further clicks
        // before acOnClick runs.
        StorySystem.SendGameMessage("bt_hero_" + ItemId);
        SceneManage.PlayClick();

        Selected();
        if (acOnClick != null)
            acOnClick(gameObject);
    }
}
