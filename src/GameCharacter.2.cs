/*
 * Runs one battle character frame by frame: the number in m_nState picks what ProcessChar does
 * each Update, such as moving the model along a timed straight line, waiting for animation events,
 * fading or dying. A command starts at CommandAttack, passes through PrepareSkillEffect, which may
 * first load an effect asynchronously, and reaches DoCommandAttack, which chooses a movement
 * state. Animation events then call DoAttack, DoAttackGroup, DoShoot, DoBuff, EndAttack and
 * EndBuff, and each hit is resolved in CalculateDamage, then in the target's Damage and its
 * CharacterStat. AI helpers pick a skill index and a target index from heal, buff and attack rules
 * with random rates. Start splits every renderer's materials into an original set and a cloaking
 * set so that fades and the hiding effect can act on them, and a static pool shared by all
 * characters caches loaded effect prefabs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public partial class GameCharacter : MonoBehaviour
{
    public CharacterStat chStat
    {
        get { return m_CharStat; }
    }
    public GameSkill[] gSkill
    {
        get { return m_GameSkill; }
    }
    /// <summary>
    /// Slot data wins over sCharacterData when both are set. With neither, the result is an empty
    /// string, which matches no pair in IsWeak or IsStrong, so such a character is never weak or
    /// resistant.
    /// </summary>
    public string ELM
    {
        get
        {
            if (m_CharacterSlotUse != null) return m_CharacterSlotUse.Element;
            if (sCharacterData == null) return string.Empty;
            return sCharacterData.Element;
        }
    }
    public string NAME
    {
        get
        {
            if (sCharacterData == null) return string.Empty;
            return sCharacterData.Title;
        }
    }

    /// <summary>
    /// Reads sCharacterData before the slot data, the reverse of ELM's order. When neither is set
    /// it falls back to "m".
    /// </summary>
    public string SIZE
    {
        get
        {
            if (sCharacterData != null) return sCharacterData.Size;
            if(m_CharacterSlotUse != null) return m_CharacterSlotUse.CharData.Size;
            return "m";
        }
    }
    public bool BOSS { get; set; }
    public bool ANGRY { get { return m_bAngry; } }

    /// <summary>
    /// Shadow is stored as a percentage, so a value of 80 yields 0.8 and Start scales the shadow
    /// prefab by that factor. With no data the factor is 1. An exact 0 makes Start turn the shadow
    /// off instead of creating it.
    /// </summary>
    public float SHADOW
    {
        get
        {
            if (sCharacterData != null) return sCharacterData.Shadow / 100.0f;
            if (m_CharacterSlotUse != null) return m_CharacterSlotUse.CharData.Shadow / 100.0f;
            return 1.0f;
        }
    }

    /// <summary>
    /// Null when no character data is set, so callers showing the queue icon must accept a missing
    /// sprite.
    /// </summary>
    public UnityEngine.Sprite QICON { get {
            if (sCharacterData == null) return null;
            return sCharacterData.GetQueIcon(); } }

    public int COMMANDUSEID { get { return m_nCommandUse; } }
    internal int FADESTATE { get { return m_nFadeState; } }
    internal int CurrentLevel { get;set; }
    internal bool HIDING { get { return m_bHiding; } }

    public bool IsEndAttack { get { return m_bEndAttack; } }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Fade state -1 means no fade is in progress. Update and ProcessChar only step alpha for
        // state 0 (fading out) or 1 (fading in).
        m_nFadeState = -1;
        anim = GetComponent<Animator>();
        // The animator runs at a speed taken from a static value in GamePlay, so every character
        // spawned in the same battle shares it.
        anim.speed = GamePlay.s_staticSpeed;
        // The Rigidbody is removed, and positions are then set directly by Move, the dash hop and
        // the snap-on-arrival code.
        Destroy(GetComponent<Rigidbody>());
        m_collider = GetComponent<Collider>();
        // Model-only characters skip the battle setup: no recorded facing, no BattleKnowledge and
        // no randomised idle. They still get a CharacterStat so that stat reads such as ToIdle's
        // buff checks work.
        if (m_bModelOnly == false)
        {
            // Both fields record the spawn facing. m_vStartFW is later overwritten with target
            // positions by DoAttackManual and DoAttackGroup, while m_vDefaultFW is kept for
            // MovetoNextStage.
            m_vStartFW = transform.forward;
            m_vDefaultFW = transform.forward;
            // A stat set earlier through SetStat is kept. Only a missing one is created, and
            // m_owner links it back to this character.
            if (m_CharStat == null)
            {
                m_CharStat = new CharacterStat();
                m_CharStat.Init();
                m_CharStat.m_owner = this;
            }
            m_BattleKnowledge = new BattleKnowledge();
            // Each character starts its idle clip at a random normalised time from 0 to 5, so
            // characters spawned together do not start the clip at the same point.
            ToIdle(false, UnityEngine.Random.Range(0.0f, 5.0f));
        }
        else if(m_CharStat == null)
        {
            m_CharStat = new CharacterStat();
            m_CharStat.Init();
            m_CharStat.m_owner = this;
        }
        if (m_bShadow)
        {
            // A shadow percentage of exactly 0 cancels the shadow, so Update's follow code and
            // OnEnable or OnDisable find m_goShadow null and skip it.
            if(SHADOW == 0.0f)
            {
                m_bShadow = false;
            }
            else
            {
                UnityEngine.Object rs = Resources.Load("shdwGround");
                // The ground shadow is instantiated, parented to the character and scaled by
                // SHADOW. For example, a Shadow of 150 makes it 1.5 times the prefab's scale.
                m_goShadow = (GameObject)Instantiate((GameObject)rs);
                m_goShadow.transform.parent = transform;
                m_fShadowPosY = transform.position.y;
                m_goShadow.transform.position = transform.position;
                Vector3 v = m_goShadow.transform.localScale;
                m_goShadow.transform.localScale = v * (float)SHADOW;
            }
        }
        // m_EffectOffset is the height of an optional child named pos_effect above the root.
        // ShowStatusEffect and UseItem add it to the spawn height. Without that child the field
        // keeps whatever value it already had.
        Transform transEfftectPos = transform.Find("pos_effect");
        if(transEfftectPos != null)
        {
            m_EffectOffset = transEfftectPos.position.y - transform.position.y;
        }

        // Materials are gathered only once. Each read of Renderer.materials returns its own array,
        // so replacing entries in the cloaking list leaves the original list as it was. Both lists
        // are indexed in the same order as fbxRenderers, and HidingEffect and
        // HidingEffectAnimation rely on that.
        if(fbxRenderers == null) {
            if (m_CloakMat == null)
            {
                // The cloaking material is static, so it is loaded once and shared by every
                // character.
                m_CloakMat = Resources.Load<Material>("Effect/Cloaking");
            }
            fbxRenderers = gameObject.GetComponentsInChildren<Renderer>();
            int nRendNum = 0;
            foreach (Renderer rd in fbxRenderers)
            {
                m_arrOriginMat.Add(rd.materials);
                m_arrCloakingMat.Add(rd.materials);
                ++nRendNum;
            }

            for (int i = 0; i < nRendNum; i++)
            {
                for (int j = 0; j < m_arrCloakingMat[i].Length; j++)
                {
                    // Every material slot is swapped to the cloaking material except those whose
                    // material name contains shdwEffect; those keep their own material even while
                    // the character is hiding.
                    if(!m_arrCloakingMat[i][j].name.Contains("shdwEffect")) m_arrCloakingMat[i][j] = m_CloakMat;
                }
            }
        }
        // Auras start visible, though ShowAura does nothing until a battle scene is set and has
        // auras enabled.
        ShowAura(true);
    }


    /// <summary>
    /// The size is applied to the prefab's own scale, not the current one, so fSize 2 gives twice
    /// the prefab scale whatever SHADOW set at Start. It needs m_goShadow, which Start only creates
    /// when shadows are on and SHADOW is not zero.
    /// </summary>
    public void ChangeShadowSize(float fSize)
    {
        GameObject gobjModel = Resources.Load("shdwGround") as GameObject;

        Vector3 v = gobjModel.transform.localScale;
        m_goShadow.transform.localScale = v * fSize;
    }

    /// <summary>
    /// SetAttackPerTurn only stores the cap. RestoreAttackPerTurn copies it into the live counter,
    /// DoCommandAttack decrements that counter once per command, and IsUseAllAtkTurn reports it
    /// spent at zero or below. With a cap of 2, two commands after a restore bring the counter to
    /// 0.
    /// </summary>
    public void SetAttackPerTurn(int nMaxAtkPerTurn)
    {
        m_nMaxAtkPerturn = nMaxAtkPerTurn;
    }
    public void RestoreAttackPerTurn()
    {
        m_nAttackPerturn = m_nMaxAtkPerturn;
    }
    public bool IsUseAllAtkTurn() { return m_nAttackPerturn <= 0; }

    /// <summary>
    /// Resets to state 0. Only non-enemy characters react: a living one fades in, and every
    /// non-enemy runs back to m_vStartPos through MovetoStart, which sets state 101 so ProcessChar
    /// completes the walk.
    /// </summary>
    public void StartInMap()
    {
        m_nState = 0;
        if (m_bEnemy == false)
        {
            if (IsAlive()) FadeIn();
            MovetoStart();
        }
    }

    /// <summary>
    /// Returns the index of the first living enemy under provoke and flashes it red, or -1 when
    /// none is found. Only the first match counts, so with two provokers the lower index wins.
    /// </summary>
    internal int GetProvokeEnemyId(GameCharacter[] arrEnemy)
    {
        int nTargetProvoked = -1;
        for (int i = 0; i < arrEnemy.Length; ++i)
        {
            if (arrEnemy[i].IsAlive() && arrEnemy[i].chStat.IsProvoke())
            {
                arrEnemy[i].ChangeColorState(1, Color.red);
                nTargetProvoked = i;
                break;
            }
        }
        return nTargetProvoked;
    }
    /// <summary>
    /// The GameAI is created once, then refreshed through SetData on every call, so the same
    /// instance always sees the current ally and target arrays.
    /// </summary>
    public void GetTargetAndCommandByAI(GameCharacter[] gAlly, GameCharacter[] gTarget, out int nTarget, out int nCommand)
    {
        if (m_gAI == null)
        {
            m_gAI = new GameAI(this, gAlly, gTarget);
        }
        m_gAI.SetData(this, gAlly, gTarget);
        // In test mode the AI decision is skipped. nTestSkill walks slots 0 to 4, calling
        // ResetTurn on every non-empty slot it visits, and stops at the first active skill.
        if (SceneBattleS.s_bTest)
        {
            while (true)
            {
                if (m_GameSkill[nTestSkill] != null)
                {
                    m_GameSkill[nTestSkill].ResetTurn();
                    if (m_GameSkill[nTestSkill].skillType == GameSkill.SKILL_TYPE.ACTIVE) break;
                }

                if (++nTestSkill > 4) nTestSkill = 0;
            }

            nTarget = m_gAI.GetRandomID();
            nCommand = nTestSkill;

            // The index moves on after use, so the next call starts one slot later. With active
            // skills only in slots 0 and 2, successive calls return 0, 2, 0, 2.
            if (++nTestSkill > 4) nTestSkill = 0;
        }
        else
        {
            m_gAI.Decision(out nTarget, out nCommand);
        }
    }

    /// <summary>
    /// The random index is drawn first and returned unless the prefab is one of the two listed. For
    /// those, the targets are sorted with the "hp highest" comparer, and the index of the target
    /// that sorts first is returned.
    /// </summary>
    public int GetTargetIdFromAI(GameCharacter[] gTarget)
    {
        int n = UnityEngine.Random.Range(0, gTarget.Length);
        string strLogic = string.Empty;
        if (sCharacterData.Prefab == "mo0069kai" || sCharacterData.Prefab == "mo0063mnk")
        {
            strLogic = "hp highest";
        }
        if (strLogic != string.Empty)
        {
            ArrayList arrHp = new ArrayList();
            for (int i = 0; i < gTarget.Length; ++i)
            {
                arrHp.Add(gTarget[i]);
            }
            SortAbleArrayListGameCharacter sortListChar = new SortAbleArrayListGameCharacter();
            sortListChar.strType = strLogic;
            arrHp.Sort(sortListChar);
            for (int i = 0; i < gTarget.Length; ++i)
            {
                if (arrHp[0] == gTarget[i])
                {
                    return i;
                }
            }
        }
        return n;
    }
    /// <summary>
    /// Skill 0 is the fallback for silence and for every rejected pick. The order is heal first
    /// (chance based on HP), then buff (a 10% roll per skill), then a random slot, which falls back
    /// to 0 if it is empty, unusable, passive or a heal.
    /// </summary>
    public int GetCmdIDFromAI()
    {
        int n = 0;
        if (chStat.IsSilent()) return 0;
        {
            n = GetHealCmdId();
            if (n == -1)
            {
                n = GetBuffCmdId();
                if (n == -1)
                {
                    n = UnityEngine.Random.Range(0, m_GameSkill.Length);
                    if (m_GameSkill[n] == null)
                    {
                        n = 0;
                    }
                    else if (m_GameSkill[n].IsCanUse() == false) n = 0;
                    else if (m_GameSkill[n].skillType == GameSkill.SKILL_TYPE.PASSIVE) n = 0;
                    else if (m_GameSkill[n].IsHeal() == true) n = 0;
                }
            }
        }
        return n;
    }

    /// <summary>
    /// Each eligible buff gets its own 10% roll in slot order, so earlier slots are favoured. With
    /// two eligible buffs, the first is chosen 10% of the time and the second 9% (90% of 10%).
    /// Buffs already on this character's stat are skipped.
    /// </summary>
    int GetBuffCmdId()
    {
        int RATE = 10;
        for (int i = 0; i < m_GameSkill.Length; ++i)
        {
            if (m_GameSkill[i] != null && m_GameSkill[i].IsBuff() && m_GameSkill[i].IsBuffAlready(m_CharStat) == false && m_GameSkill[i].IsCanUse()  && m_GameSkill[i].skillType == GameSkill.SKILL_TYPE.ACTIVE && UnityEngine.Random.Range(0, 100) < RATE)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// One roll gates the whole search: 80% below half of all max HP, 40% when merely hurt, 0% at
    /// full health. For example, HP 400 of 1000 gives RATE 80, while HP 1000 gives 0, so -1 comes
    /// back without scanning.
    /// </summary>
    int GetHealCmdId()
    {
        int RATE = 0;
        if (chStat.HP < chStat.GetAllHPMAX() / 2) RATE = 80;
        else if (chStat.HP < chStat.GetAllHPMAX()) RATE = 40;

        if (UnityEngine.Random.Range(0, 100) < RATE)
        {
            for (int i = 0; i < m_GameSkill.Length; ++i)
            {
                if (m_GameSkill[i] != null && m_GameSkill[i].IsHeal() && m_GameSkill[i].skillType == GameSkill.SKILL_TYPE.ACTIVE && m_GameSkill[i].IsCanUse())
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Unlike GetHealCmdId there is no random gate. Silence is tested inside the per-slot
    /// condition, so a silenced character gets -1.
    /// </summary>
    internal int GetHealSkillId()
    {
        for (int i = 0; i < m_GameSkill.Length; ++i)
        {
            if (m_GameSkill[i] != null && m_GameSkill[i].IsHeal() && m_GameSkill[i].skillType == GameSkill.SKILL_TYPE.ACTIVE && m_GameSkill[i].IsCanUse() && !chStat.IsSilent())
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Same scan as GetHealSkillId but for buffs, with no check for buffs already applied, unlike
    /// GetBuffCmdId.
    /// </summary>
    internal int GetBuffSkillId()
    {
        for (int i = 0; i < m_GameSkill.Length; ++i)
        {
            if (m_GameSkill[i] != null && m_GameSkill[i].IsBuff()  && m_GameSkill[i].skillType == GameSkill.SKILL_TYPE.ACTIVE && m_GameSkill[i].IsCanUse() && !chStat.IsSilent())
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Picks the usable active skill aimed at one foe or the foe group that has the highest ATK.
    /// The comparison is strict, so ties keep the lower index, and 0 is returned when silenced or
    /// when no skill's ATK is above 0.
    /// </summary>
    internal int GetBestATKCmdId()
    {
        int nMaxAtk = 0;
        int nSkillId = 0;
        if (chStat.IsSilent()) return 0;
        for (int i = 0; i < m_GameSkill.Length; ++i)
        {
            if (m_GameSkill[i] != null)
            {
                if (m_GameSkill[i].target == GameSkill.TARGET._FOE || m_GameSkill[i].target == GameSkill.TARGET._GROUP_FOE)
                {
                    if (m_GameSkill[i].ATK > nMaxAtk && m_GameSkill[i].skillType == GameSkill.SKILL_TYPE.ACTIVE && m_GameSkill[i].IsCanUse())
                    {

                        nMaxAtk = m_GameSkill[i].ATK;
                        nSkillId = i;
                    }
                }
            }
        }
        return nSkillId;
    }
    /// <summary>
    /// Walks the usable active foe-targeting skills that are neither heal nor buff, taking each
    /// with a roll of Range(0,100) above 70, which is 29 of 100 values. If none is taken, or the
    /// character is silenced, it returns 0.
    /// </summary>
    internal int GetRandomATKCmdId()
    {
        int nMaxAtk = 0;
        int nSkillId = 0;
        if (chStat.IsSilent()) return 0;
        for (int i = 0; i < m_GameSkill.Length; ++i)
        {
            if (m_GameSkill[i] != null)
            {
                if (m_GameSkill[i].target == GameSkill.TARGET._FOE || m_GameSkill[i].target == GameSkill.TARGET._GROUP_FOE)
                {
                    if (m_GameSkill[i].skillType == GameSkill.SKILL_TYPE.ACTIVE && m_GameSkill[i].IsCanUse()
                         && !m_GameSkill[i].IsHeal() && !m_GameSkill[i].IsBuff() && UnityEngine.Random.Range(0, 100) > 70)
                    {

                        return i;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the first slot whose target type equals tg, else 0. Every slot is read without a
    /// null test.
    /// </summary>
    int GetSkillCmdId(GameSkill.TARGET tg)
    {
        for (int i = 0; i < m_GameSkill.Length; ++i)
        {
            if (m_GameSkill[i].target == tg)
            {
                return i;
            }
        }
        return 0;
    }

    public void SetHP(int nHp)
    {
        chStat.SetHP(nHp);
    }


    /// <summary>
    /// Slot data takes precedence over sCharacterData, matching the order ELM uses.
    /// </summary>
    public GameCharacterData GetStaticCharData()
    {
        if (m_CharacterSlotUse != null) return m_CharacterSlotUse.CharData;
        return sCharacterData;
    }


    public void SetCharacterData(GameCharacterData gcDat) { sCharacterData = gcDat; }
    /// <summary>
    /// Builds a new CharacterStat from the given one and points its m_owner here. Start then keeps
    /// this stat because m_CharStat is no longer null.
    /// </summary>
    public void SetStat(CharacterStat chStatUse)
    {
        m_CharStat = new CharacterStat(chStatUse);
        m_CharStat.m_owner = this;
    }
    public void SetSkill(GameSkill[] skillSet) { m_GameSkill = skillSet; }
    internal void ResetSkillEffectForAttack() { m_CharStat.ResetSkillEffectForAttack(); }
    /// <summary>
    /// Does nothing without slot data. Equipment entries equal to "0" are skipped. With bFromInvId
    /// each entry is looked up in the player's inventory and a failed lookup adds nothing;
    /// otherwise a temporary ItemSlot is built from the entry and its stored attributes. Afterwards
    /// every active item set adds its skills to this hero.
    /// </summary>
    internal void PrepareEquipmentToStat(bool bFromInvId = true)
    {
        ItemSlot itm = null;
        if (m_CharacterSlotUse != null)
        {
            for (int i = 0; i < m_CharacterSlotUse.GetEquipSlots().Length; ++i)
            {
                if(m_CharacterSlotUse.GetEquipSlot(i).Equals("0") == false)
                {
                    if (bFromInvId)
                    {
                        itm = GamePlay.data.Player.GetItemSlotFromInvId(m_CharacterSlotUse.GetEquipSlot(i));
                    }
                    else
                    {
                        itm = new ItemSlot();
                        ItemAttr attr = m_CharacterSlotUse.GetItemAttr(i);
                        itm.AddItem("999999999", "" + m_CharacterSlotUse.GetEquipSlot(i), 1, attr);
                    }
                    if (itm != null)
                    {
                        m_CharStat.AddEquipment(itm);
                    }
                }
            }
            m_itemSetUse = HeroDataBase.get().CheckUseItemSet(m_CharacterSlotUse, bFromInvId);
            if(m_itemSetUse != null)
            {
                for (int i = 0; i < m_itemSetUse.Count; ++i)
                {
                    m_itemSetUse[i].AddItemSetSkillToHero(this);
                }
            }
        }
    }
    /// <summary>
    /// Allocates one skill slot per JSON entry; every slot starts null, and the rest of the code
    /// tests slots for null before using them.
    /// </summary>
    public void LoadSkill(JsonData jSDat, bool bEnemy = false)
    {
        int nCount = jSDat.Count;
        m_GameSkill = new GameSkill[nCount];
    }

    /// <summary>
    /// Applies only to bosses and fires only once: when HP drops below m_nBossAngryHP percent of
    /// all max HP, m_bAngry latches true and the angry skill effect is added once. For example, 30
    /// with a max of 10000 triggers below 3000.
    /// </summary>
    void ProcessAngryState()
    {
        if(BOSS == false) return;
        if (m_bAngry == false && IsAlive() && chStat.HP < chStat.GetAllHPMAX() * (m_nBossAngryHP / 100.0f))
        {
            m_bAngry = true;
            if (!m_skillEffectAngry.Equals(string.Empty))
            {
                var se = HeroDataBase.SkillEffectUse(m_skillEffectAngry);
                chStat.AddBuffDebuffStat(se, CurrentLevel, false, false, 1, true, false);
            }
        }

    }
    void Update()
    {
        // Battle characters run the full state machine each frame, and the stat's hero level is
        // refreshed first so effects added this frame use CurrentLevel.
        if (m_bModelOnly == false)
        {
            m_CharStat.m_nHeroLV = CurrentLevel;
            ProcessChar();
            ProcessAngryState();
        }
        else
        {
            // Model-only characters only fade, at 1 alpha per second, a third of ProcessChar's
            // speed, and this path leaves m_bFade set when the fade finishes.
            if (m_nFadeState == 0)
            {
                if (m_bFade)
                {
                    fAlpha -= Time.deltaTime;
                    if (fAlpha < 0.0f)
                    {
                        fAlpha = 0.0f;
                        if (m_goShadow != null) m_goShadow.SetActive(false);
                        m_nFadeState = -1;
                    }

                    Color color = Color.white;
                    color.a = fAlpha;
                    ChangeColor(color);
                }
            }
            else if (m_nFadeState == 1)
            {
                if (m_bFade)
                {
                    fAlpha += Time.deltaTime;
                    if (fAlpha > 1.0f)
                    {
                        fAlpha = 1.0f;
                        m_nFadeState = -1;
                        if (m_goShadow != null) m_goShadow.SetActive(true);
                    }

                    Color color = Color.white;
                    color.a = fAlpha;
                    ChangeColor(color);
                }
            }
        }
        // The shadow follows the character 0.01 above its position, so when a dash hop raises the
        // model the shadow rises with it.
        if (m_goShadow != null)
        {
            Vector3 vPos = transform.position;
            vPos.y += 0.01f;
            m_goShadow.transform.position = vPos;
        }
    }

    /// <summary>
    /// Sets up a timed straight move that Move then steps each frame. The destination is the
    /// target's pos_ref child if present, else its root, shifted by this character's own pos_ref
    /// offset so that the two reference points meet. Without a target pos_ref, a target scaled
    /// above 1 on x pulls the stop point back along the approach: a scale of (2,2,2), magnitude
    /// about 3.46, pulls it back about 2.46 units.
    /// </summary>
    public void MovetoTarget(GameObject gTarget, float fSpeed, string strAnim = "")
    {
        m_gTarget = gTarget;
        m_vStartMove = transform.position;
        m_fMoveTime = 0;
        Transform transPosRef = gTarget.transform.Find("pos_ref");
        Transform transPosRefSelf = transform.Find("pos_ref");
        if (transPosRef != null)
        {
            m_vPosTarget = transPosRef.position;
            if(transPosRefSelf != null)
            {
                m_vPosTarget -= (transPosRefSelf.position - transform.position);
            }
            m_vTargetDir = m_vPosTarget - transform.position;
        }
        else
        {
            m_vPosTarget = m_gTarget.transform.position;
            if( transPosRefSelf != null)
            {
                m_vPosTarget -= (transPosRefSelf.position - transform.position);
            }
            m_vTargetDir = m_vPosTarget - transform.position;

            Vector3 v = m_gTarget.transform.localScale;
            if (v.x > 1.0f) m_vPosTarget -= (m_gTarget.transform.localScale.magnitude - 1.0f) * m_vTargetDir.normalized;
        }
        // The duration is 0.06 seconds per unit of distance, so a 10-unit move takes 0.6 seconds.
        m_fTimeMoveFactorSpeed = (m_vPosTarget - m_vStartMove).magnitude * 0.06f;
        if (!strAnim.Equals(string.Empty)) PlayAnimate(strAnim);
    }
    /// <summary>
    /// Same set-up for a fixed point, with no reference-point offsets or scale pull-back.
    /// </summary>
    public void MovetoTarget(Vector3 vPos, float fSpeed, string strAnim = "")
    {
        m_vStartMove = transform.position;
        m_fMoveTime = 0;
        m_vPosTarget = vPos;
        m_fTimeMoveFactorSpeed = (m_vPosTarget - m_vStartMove).magnitude * 0.06f;
        m_vTargetDir = m_vPosTarget - transform.position; ;
        if (!strAnim.Equals(string.Empty)) PlayAnimate(strAnim);
    }



    /// <summary>
    /// MovetoTarget sets a 0.06 duration, which is then replaced at 0.07 seconds per unit, so this
    /// line must follow it. State 101 makes ProcessChar finish the walk and snap to the point
    /// within 0.1.
    /// </summary>
    public void MovetoStart()
    {
        MovetoTarget(m_vStartPos, GetMoveSpeed(), "Run");
        m_nState = 101;
        m_fTimeMoveFactorSpeed = (m_vPosTarget - m_vStartMove).magnitude * 0.07f;
    }

    /// <summary>
    /// Restores the default facing and runs 4 units forward over 0.28 seconds (4 × 0.07). State 99
    /// only calls Move, so the character halts where Move clamps the time.
    /// </summary>
    public void MovetoNextStage()
    {
        m_vStartMove = transform.position;
        m_fMoveTime = 0;
        transform.forward = m_vDefaultFW;
        m_vPosTarget = transform.position + transform.forward * 4;
        PlayAnimate("Run");
        m_nState = 99;
        m_fTimeMoveFactorSpeed = (m_vPosTarget - m_vStartMove).magnitude * 0.07f;
    }

    /// <summary>
    /// Used after an attack: walk home in state 2, which on arrival restores the facing, idles and
    /// sets m_bEndAttack.
    /// </summary>
    void MovetoStartPos()
    {
        TurnTo(m_vStartPos);
        MovetoTarget(m_vStartPos, GetMoveSpeed(), "Run");
        m_nState = 2;
    }
    /// <summary>
    /// Same return but in state 4. nJumpState 1 starts the hop that ProcessChar applies on top of
    /// Move each frame.
    /// </summary>
    void DashToStartPos()
    {
        PlayAnimate("Dash");
        MovetoTarget(m_vStartPos, GetMoveSpeed(true), string.Empty);
        m_nState = 4;
        nJumpState = 1;
    }
    float LenghtFromTarget()
    {
        return (m_vPosTarget - transform.position).magnitude;
    }
    /// <summary>
    /// Sets the colour on every material in both sets, so the change shows whichever set the
    /// renderers use. The cloaking entries refer to the static cloaking material.
    /// </summary>
    internal void ChangeColor(Color cl)
    {
        Material material;
        foreach (Material[] ms in m_arrOriginMat)
        {
            foreach (Material mat in ms)
            {
                material = mat;
                material.color = cl;
            }
        }
        foreach (Material[] ms in m_arrCloakingMat)
        {
            foreach (Material mat in ms)
            {
                material = mat;
                material.color = cl;
            }
        }
    }

    /// <summary>
    /// Swaps each renderer to its cloaking array. The arrays are indexed in the order fbxRenderers
    /// was filled in Start.
    /// </summary>
    void HidingEffect()
    {
        int nIndex = 0;
        foreach (Renderer rd in fbxRenderers)
        {
            rd.materials = m_arrCloakingMat[nIndex];
            ++nIndex;
        }
    }

    /// <summary>
    /// Hiding is only re-checked when the number of skill effects changes, so setting
    /// m_nNumSkillEffect to -100, as Revive and Die do, forces a re-check the next time this runs.
    /// On a change the renderers take either the cloaking arrays or the original arrays.
    /// </summary>
    void HidingEffectAnimation()
    {
        if (m_nNumSkillEffect != chStat.NumSkillEffect())
        {
            m_nNumSkillEffect = chStat.NumSkillEffect();
            if (chStat.IsStatus("hiding"))
            {
                m_bHiding = true;
                HidingEffect();
            }
            else
            {
                int nIndex = 0;
                foreach (Renderer rd in fbxRenderers)
                {
                    rd.materials = m_arrOriginMat[nIndex];
                    ++nIndex;
                }
                m_bHiding = false;
            }
        }
        if (m_bHiding == true)
        {
            if (fbxRenderers == null)
            {
                fbxRenderers = gameObject.GetComponentsInChildren<Renderer>();
            }
            // While hiding, the cloaking texture scrolls with game time: at 10 seconds the offset
            // is (1.0, 0.7). Slots named with shdwEffect are left alone.
            float fTemp = Time.time * 0.1f;
            float fTemp2 = Time.time * 0.07f;
            foreach (Material[] ms in m_arrCloakingMat)
            {
                foreach (Material mat in ms)
                {
                    if (!mat.name.Contains("shdwEffect")) {
                        vTextureOffset.x = fTemp;
                        vTextureOffset.y = fTemp2;
                        mat.mainTextureOffset = vTextureOffset;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Each call flips bFlash, so successive calls alternate between clUse and white, starting from
    /// whatever bFlash holds.
    /// </summary>
    public void FlashColor(Color clUse)
    {
        if (bFlash == true)
        {
            ChangeColor(clUse);
        }
        else
        {
            ChangeColor(Color.white);
        }
        bFlash = !bFlash;
    }

    /// <summary>
    /// Works with state 5: m_bRunToTarget makes ProcessChar face and approach the target, then fire
    /// the Attacking trigger once in range. m_gTarget must already be set, since its pos_ref is
    /// read here.
    /// </summary>
    public void RunToTarget(float fSpeed)
    {
        m_bRunToTarget = true;
        Transform transPosRef = m_gTarget.transform.Find("pos_ref");
        Transform transPosRefSelf = transform.Find("pos_ref");
        Vector3 vPosUse = m_gTarget.transform.position;
        if (transPosRef != null)
        {
            vPosUse = transPosRef.position;
        }
        if (transPosRefSelf != null)
        {
            vPosUse -= (transPosRefSelf.position - transform.position);
        }
        MovetoTarget(vPosUse, GetMoveSpeed(), string.Empty);
    }

    /// <summary>
    /// The shadow is a separate object, so it is destroyed explicitly. The material arrays and both
    /// lists are then cleared of references.
    /// </summary>
    void OnDestroy()
    {
        Destroy(m_goShadow);
        for(int i = 0; i < m_arrCloakingMat.Count; ++i)
        {
            for(int j = 0; j < m_arrCloakingMat[i].Length;++j)
            {
                m_arrCloakingMat[i][j] = null;
            }
        }
        for (int i = 0; i < m_arrOriginMat.Count; ++i)
        {
            for (int j = 0; j < m_arrOriginMat[i].Length; ++j)
            {
                m_arrOriginMat[i][j] = null;
            }
        }
        m_arrCloakingMat = null;
        m_arrOriginMat = null;
    }
    /// <summary>
    /// The shadow is not parented the way OnEnable and OnDisable need it to be followed, so its
    /// active state is mirrored by hand.
    /// </summary>
    private void OnDisable()
    {
        if(m_goShadow != null) m_goShadow.SetActive(false);
    }
    private void OnEnable()
    {
        if (m_goShadow != null) m_goShadow.SetActive(true);
    }

    void ProcessChar()
    {
        // States: 1 and 7 approach then attack, 2 and 101 walk home, 4 dashes home with a hop, 5
        // runs and triggers, 99 runs to the next stage, 100 is dead, 998 is the guard wait. States
        // 0, 3, 200 and 999 wait for outside calls or animation events.
        if (m_nState == 0)
        {
        }
        else if (m_nState == 1 || m_nState == 7)
        {
            // A skill range below 0.01 is raised to 0.01, so the test still passes when Move lands
            // exactly on the target point at distance 0.
            float fAttackRange = m_GameSkill[m_nCommandUse].fAttackRange;
            if (fAttackRange < 0.01f)
            {
                fAttackRange = 0.01f;
            }
            if (LenghtFromTarget() < fAttackRange)
            {
                // State 3 hands control to the attack clip's events, which call DoAttack or
                // DoShoot and finally EndAttack.
                PlayAnimate(m_GameSkill[m_nCommandUse].AnimateUse);
                m_nState = 3;
                UseCinematicCamera();
            }
            else
            {
                Move();
            }
        }
        else if (m_nState == 2)
        {
            // Arrival counts within 1 unit, then the position snaps to the exact point.
            // m_bEndAttack marks the whole action as finished for whoever polls IsEndAttack.
            if (LenghtFromTarget() < 1.0f)
            {
                m_nState = 0;
                m_pSceneBattle.ShowHpBar(true);
                TurnTo(m_vStartFW);
                ToIdle();
                m_bEndAttack = true;
                transform.position = m_vPosTarget;
            }
            else
            {
                Move();
            }
        }
        else if (m_nState == 3)
        {
            // in attack animate
        }
        else if (m_nState == 5)
        {
            // After RunToTarget, the character keeps facing the live target position while it
            // approaches, and m_bRunToTarget is cleared on arrival so the trigger fires only once.
            if (m_bRunToTarget)
            {
                TurnTo(m_gTarget.transform.position);
                float fAttackRange = m_GameSkill[m_nCommandUse].fAttackRange;
                if (fAttackRange < 0.01f)
                {
                    fAttackRange = 0.01f;
                }
                if (LenghtFromTarget() < fAttackRange)
                {
                    m_bRunToTarget = false;
                    anim.SetTrigger("Attacking");
                }
                else
                {
                    Move();
                }
            }
        }
        else if (m_nState == 4)
        {
            // Move runs before the arrival test. Arrival within 0.5 snaps to the end point.
            // Otherwise hop stage 1 raises y by 2 units per second until above 0.5, and stage 2
            // lowers it by 3 until below 0.
            Move();
            if (LenghtFromTarget() < 0.5f)
            {
                transform.position = m_vPosTarget;
                ToIdle();
                m_nState = 0;
                m_bEndAttack = true;
                m_pSceneBattle.ShowHpBar(true);
            }
            else
            {
                if (nJumpState == 1)
                {
                    Vector3 v = transform.position;
                    v.y += Time.deltaTime * 2.0f;
                    transform.position = v;
                    if (v.y > 0.5f)
                    {
                        nJumpState = 2;
                    }
                }
                else if (nJumpState == 2)
                {
                    Vector3 v = transform.position;
                    v.y -= Time.deltaTime * 3.0f;
                    transform.position = v;
                    if (v.y < 0.0f)
                    {
                        nJumpState = 0;
                    }
                }
            }
        }
        else if (m_nState == 99)    // nextstage
        {
            Move();
        }
        else if (m_nState == 100)
        {
            // Enemies drop coins only once: a non-null m_coinDrop stops a repeat on later frames,
            // and DieEffect runs 0.2 seconds later through Invoke.
            if (SceneBattle.s_bMoneyDrop == true && m_bEnemy == true && m_coinDrop == null)
            {
                Invoke("DieEffect", 0.2f);
                m_coinDrop = new CoinDrop();
                m_coinDrop.DropCoin(transform.position);
            }
            // The general fade below is switched off so it cannot fight this red death fade.
            m_nFadeState = -1;
            m_collider.enabled = false;
            if (m_bFade)
            {
                // The dead fade runs from red at 3 alpha per second, and at 0 the object is
                // deactivated, which also stops its Update.
                fAlpha -= Time.deltaTime * 3;
                if (fAlpha < 0.0f)
                {
                    fAlpha = 0.0f;
                    gameObject.SetActive(false);
                    if (m_goShadow != null) m_goShadow.SetActive(false);
                }
                Color color = Color.red;
                color.a = fAlpha;
                ChangeColor(color);
            }
        }
        else if (m_nState == 101)  // back to start
        {
            Move();
            if (LenghtFromTarget() < 0.1f)
            {
                m_nState = 0;
                if (m_pSceneBattle != null) m_pSceneBattle.ShowHpBar(true);
                TurnTo(m_vStartFW);
                ToIdle();
                transform.position = m_vPosTarget;
            }
        }
        else if (m_nState == 200)
        {

        }
        else if(m_nState == 998)
        {
            // Guard waits 2 seconds, measured with smoothDeltaTime, then returns to idle in state
            // 0.
            m_fWaitTime += Time.smoothDeltaTime;
            if(m_fWaitTime > 2.0f)
            {
                m_nState = 0;
                ToIdle();
           }
        }
        else if(m_nState == 999)
        {
        }

        // Fades run at 3 alpha per second, so a full fade takes about a third of a second. m_bFade
        // is cleared at the end, so the next fade needs FadeIn, FadeOut or StartFade to set it
        // again.
        if (m_nFadeState == 0)
        {
            if (m_bFade)
            {
                fAlpha -= Time.deltaTime * 3;
                if (fAlpha < 0.0f)
                {
                    fAlpha = 0.0f;
                    m_bFade = false;
                    if (m_goShadow != null) m_goShadow.SetActive(false);
                    m_nFadeState = -1;
                }

                Color color = Color.white;
                color.a = fAlpha;
                ChangeColor(color);
            }
        }
        else if (m_nFadeState == 1)
        {
            if (m_bFade)
            {
                fAlpha += Time.deltaTime * 3;
                if (fAlpha > 1.0f)
                {
                    fAlpha = 1.0f;
                    m_nFadeState = -1;
                    m_bFade = false;
                    if (m_goShadow != null) m_goShadow.SetActive(true);
                }

                Color color = Color.white;
                color.a = fAlpha;
                ChangeColor(color);
            }
        }
        // Hiding and colour pulses are skipped for state 100 and every higher state, such as the
        // return walk, guard wait and cinematic states.
        if (m_nState < 100)
        {
            HidingEffectAnimation();
            ProcessColorState();
        }
    }
    /// <summary>
    /// Called through Invoke after death. If the object is already inactive by then, no particle is
    /// shown.
    /// </summary>
    public void DieEffect()
    {
        if (this.gameObject != null && this.gameObject.activeSelf)
        {
            GameUtil.CorutineUse().StartCoroutine(ShowParticle("effect_die_small", transform.position, string.Empty));
        }
    }

    /// <summary>
    /// Moves linearly from m_vStartMove to m_vPosTarget over m_fTimeMoveFactorSpeed seconds. Time
    /// is clamped, so the character stops exactly on the target, and a zero duration jumps straight
    /// there. With a duration of 0.6, after 0.3 seconds the character is halfway.
    /// </summary>
    public void Move()
    {
        m_fMoveTime += Time.deltaTime;
        if (m_fMoveTime > m_fTimeMoveFactorSpeed) m_fMoveTime = m_fTimeMoveFactorSpeed;
        if (m_fTimeMoveFactorSpeed == 0)
        {
            transform.position = m_vPosTarget;
        }
        else
        {
            Vector3 vPos = m_vStartMove + (m_vPosTarget - m_vStartMove) * (m_fMoveTime / m_fTimeMoveFactorSpeed);
            transform.position = vPos;
        }
    }

    /// <summary>
    /// Called from hurt clips, which VerifyFile requires to carry this event. A dead character goes
    /// to Die unless it is already in state 100, so Die is not restarted.
    /// </summary>
    public void ToIdle2()
    {
        if (IsAlive() == false)
        {
            if(m_nState != 100)Die();
        }
        else
        {
            ToIdle();
        }
    }

    /// <summary>
    /// A negative buff total on any of the six listed stats, or any of the five listed statuses,
    /// selects "Bad" instead of "Idle". PlayAnimate falls back to Idle if the model has no Bad
    /// state.
    /// </summary>
    public void ToIdle(bool bCrossFade = false, float fStartTime = 0)
    {
        string strAnim = "Idle";
        if (m_CharStat.AllBuff("ATK") < 0) strAnim = "Bad";
        else if (m_CharStat.AllBuff("DEF") < 0) strAnim = "Bad";
        else if (m_CharStat.AllBuff("SPEED") < 0) strAnim = "Bad";
        else if (m_CharStat.AllBuff("ACC") < 0) strAnim = "Bad";
        else if (m_CharStat.AllBuff("EVD") < 0) strAnim = "Bad";
        else if (m_CharStat.AllBuff("SPIRIT") < 0) strAnim = "Bad";
        else if (m_CharStat.IsStatus("poison")) strAnim = "Bad";
        else if (m_CharStat.IsStatus("silent")) strAnim = "Bad";
        else if (m_CharStat.IsStatus("burn")) strAnim = "Bad";
        else if (m_CharStat.IsStatus("freeze")) strAnim = "Bad";
        else if (m_CharStat.IsStatus("shock")) strAnim = "Bad";
        if (!bCrossFade) PlayAnimate(strAnim, fStartTime);
        else CrossFadeAnimate(strAnim);
    }


    /// <summary>
    /// A revive skill uses GetReviveSkillHP, at least 1. Otherwise a very large value is passed to
    /// SetHP. HP is set only after the stat is revived and passives and equipment are reapplied.
    /// </summary>
    public void Revive(bool bIsPlayer = true, bool bIsReviveSkill = false)
    {
        int nHealHp = 99999999;
        if(bIsReviveSkill)
        {
            nHealHp = m_CharStat.GetReviveSkillHP();
            if (nHealHp < 1) nHealHp = 1;
        }
        m_CharStat.Revive();
        ResetSkillEffectForAttack();
        UsePassiveSkill();
        // Friends rebuild equipment from their stored slot entries, since false skips the
        // inventory lookup. Others follow bIsPlayer.
        PrepareEquipmentToStat( m_bFriend ? false : bIsPlayer);
        m_CharStat.SetHP(nHealHp);
        // -100 never equals a real effect count, so the next HidingEffectAnimation re-checks
        // hiding and restores the right materials.
        m_nNumSkillEffect = -100;
        m_nState = 0;
        m_nGuardTurn = 0;
        SceneManage.PlaySound("reviveEffect");
        // Only a full revive resets skill turns. A revive skill keeps the current turn counters.
        if (!bIsReviveSkill)
        {
            for (int i = 0; i < m_GameSkill.Length; ++i)
            {
                if (m_GameSkill[i] != null)
                {
                    m_GameSkill[i].ResetTurn();
                }
            }
        }
        gameObject.SetActive(true);
        gameObject.transform.position = m_vStartPos;
        if (m_HpBar != null)
        {
            m_HpBar.gameObject.SetActive(true);
            m_HpBar.ForceShow();
            m_HpBar.ClearValue();
        }
        m_collider.enabled = true;
        ToIdle();
        FadeIn();
        DropGuard();
        ShowAura();
        // The arcane card and item-set start-of-battle effects are applied again, since the
        // revived stat started over.
        EffectByArcaneCard(m_arcaneCardUse);
        if(m_arcaneCardUse != null) m_arcaneCardUse.UseStartBattleArcane(this);
        if(m_itemSetUse != null)
        {
            for (int i = 0; i < m_itemSetUse.Count; ++i)
            {
                m_itemSetUse[i].UseStartBattleItemSet(this);
            }
        }
    }

    /// <summary>
    /// Follow variant: passes this character to PlayCam, while SetCinematicCam passes none.
    /// </summary>
    public void SetCinematicCamFollow(string strCamUse)
    {
        if (m_mainCam == null) return;
        m_mainCam.PlayCam(strCamUse, transform.position, transform.eulerAngles.y, this);
    }

    public void SetCinematicCam(string strCamUse)
    {
        m_mainCam.PlayCam(strCamUse, transform.position, transform.eulerAngles.y);
    }
    /// <summary>
    /// Cinematic strings have the form folder/clip: the first part picks a camera prefab under
    /// Camera/, the second the clip to enable. Other characters are faded out first.
    /// </summary>
    void UseCinematicCameraEdit()
    {
        if (m_mainCam == null) return;
        if (SceneEditScript.bShowCinematic == false) return;
        string cinematicUse = SceneEditScript.GetSkillEdit().cinematic_cam;
        if (cinematicUse != string.Empty)
        {
            FadeOtherOut();
            string[] strCamUse = cinematicUse.Split('/');
            m_mainCam.ChangeCam("Camera/" + strCamUse[0]);
            m_mainCam.EnableCinematicCam(strCamUse[1], transform.position, transform.eulerAngles.y);
        }
    }
    /// <summary>
    /// For the basic command 0, a roll of Range(0,10) above 3 skips the camera, so it plays only 4
    /// times in 10. An attack whose m_fBurst is above 1 never switches to the skill's own
    /// cinematic.
    /// </summary>
    public void UseCinematicCamera()
    {
        if (SceneEditScript.bEditMode)
        {
            UseCinematicCameraEdit();
            return;
        }
        if (m_mainCam == null) return;
        if(m_nCommandUse == 0 && UnityEngine.Random.Range(0, 10) > 3)
        {
            return;
        }
        m_pSceneBattle.CutToDefaultCamera();
        string cinematicUse = getCurrentSkill().cinematicUse;
        if (cinematicUse != string.Empty && chStat.m_fBurst <=1)
        {
            FadeOtherOut();
            string[] strCamUse = cinematicUse.Split('/');
            m_mainCam.ChangeCam("Camera/" + strCamUse[0]);
            m_mainCam.EnableCinematicCam(strCamUse[1], transform.position, transform.eulerAngles.y);
        }
    }

    /// <summary>
    /// Returns to state 0 idle and brings every other living character back in, including ones the
    /// burst rule fades.
    /// </summary>
    public void Ready()
    {
        m_nState = 0;
        ToIdle();
        ForceFadeOtherIn();
    }
    public void UseCinematicCameraEntry()
    {
        if (m_mainCam == null) return;
        m_nState = 200;
        PlayAnimate("Start");
        // The camera name is the object name before any "(", so a clone named X(Clone) uses
        // Camera/X.
        string[] strEntryName = name.Split('(');

        m_mainCam.ChangeCam("Camera/" + strEntryName[0]);
        m_mainCam.EnableCinematicCam("Announce", transform.position, transform.eulerAngles.y);
    }

    public void UseBurstCinematic()
    {
        if (m_mainCam == null) return;
        m_pSceneBattle.CutToDefaultCamera();
        m_nState = 200;
        SceneManage.PlaySound("burst");
        m_mainCam.ChangeCamByResources("burstEffect/CamBurst",true);
        // nCamUse is static and cycles 1 to 5, so successive bursts by any characters play
        // camBurst01_anim up to camBurst05_anim in turn.
        m_mainCam.EnableCinematicCam("camBurst0" + nCamUse + "_anim", transform.position, transform.eulerAngles.y, null, true);
        GameUtil.CorutineUse().StartCoroutine(ShowParticle("burstEffect/burstEffect_shockwave", transform.position, string.Empty));
        ++nCamUse;
        if (nCamUse > 5) nCamUse = 1;
    }

    /// <summary>
    /// With no effect name the attack starts at once. Otherwise the effect is preloaded first, and
    /// in every path of LoadPrepareSkillEffect DoCommandAttack is called once.
    /// </summary>
    public void PrepareSkillEffect()
    {
        string strEffect = getCurrentSkill().useEffect;
        if (strEffect.Equals(string.Empty))
        {
            DoCommandAttack();
            return;
        }
        // The coroutine runs on the object from GameUtil.CorutineUse(), not on this character, so
        // deactivating the character does not stop it.
        GameUtil.CorutineUse().StartCoroutine(LoadPrepareSkillEffect("Effect/" + strEffect));
    }
    public IEnumerator LoadPrepareSkillEffect(string strEffect)
    {
        if(SceneEditScript.bEditMode)
        {
            resourceRequest = Resources.LoadAsync(strEffect);
            resourceRequest.priority = 0;
            while (resourceRequest.isDone == false)
            {
                yield return new WaitForEndOfFrame();
            }
            // The prepared effect is instantiated inactive; UseSkillEffect later moves and
            // activates it at the hit point.
            m_PreparedObject = (GameObject)Instantiate(resourceRequest.asset);
            m_PreparedObject.SetActive(false);
        }
        else
        {
            objLoad = ABLoader.LoadAsync("skill_effect",strEffect, typeof(GameObject));
            // If the bundle request cannot be made, the attack still proceeds, just without a
            // prepared effect.
            if (objLoad == null)
            {
                DoCommandAttack();
                yield break;
            }

            while (objLoad.isDone == false)
            {
                yield return new WaitForEndOfFrame();
            }

            m_PreparedObject = (GameObject)Instantiate(objLoad.asset);
            // Plain models that carry neither GameParticle nor GameModelEffect get a
            // ShaderControl.
            if (m_PreparedObject.GetComponent<GameParticle>() == null && m_PreparedObject.GetComponent<GameModelEffect>() == null)
            {
                m_PreparedObject.AddComponent<ShaderControl>();
            }
            m_PreparedObject.SetActive(false);
        }
        DoCommandAttack();
    }
    /// <summary>
    /// In edit mode the effect name and target type come from the skill being edited. "yes" keeps
    /// the effect at the caster; "single_foe" moves it to the target.
    /// </summary>
    public void UseSkillEffectEdit(string strEffectWithCharPos)
    {
        string strEffect = SceneEditScript.GetSkillEdit().effect;
        if (strEffect != string.Empty)
        {
            Vector3 vPos = transform.position;
            if (strEffectWithCharPos == "yes")
            {
            }
            else if (SceneEditScript.GetSkillEdit().target == "single_foe")
            {
                vPos = m_gTarget.transform.position;
            }

            GameUtil.CorutineUse().StartCoroutine(LoadEffect("Effect/" + SceneEditScript.GetSkillEdit().effect, strEffectWithCharPos, vPos));
        }
        if (SceneEditScript.GetSkillEdit().disable_map == true)
        {
            m_gBattleMap.DisableMap();
        }
    }

    /// <summary>
    /// An argument of "yes" keeps the effect at the caster. For group attacks it centres on a
    /// target chosen by count: index 2 of 5, 1 of 4, 2 of 3, otherwise the first.
    /// </summary>
    public void UseSkillEffect(string bEffectWithCharPos)
    {
        if (SceneEditScript.bEditMode)
        {
            UseSkillEffectEdit(bEffectWithCharPos);
            return;
        }

        if (m_pSceneBattle == null) return;
        string strEffect = getCurrentSkill().useEffect;
        if (strEffect != string.Empty)
        {
            Vector3 vPos = transform.position;
            if (bEffectWithCharPos == "yes")
            {
            }
            else if (getCurrentSkill().IsTargetType(GameSkill.TARGET._GROUP_FOE))
            {
                if (m_gTargets.Length == 5)
                {
                    vPos = m_gTargets[2].transform.position;
                }
                else if (m_gTargets.Length == 4)
                {
                    vPos = m_gTargets[1].transform.position;
                }
                else if (m_gTargets.Length == 3)
                {
                    vPos = m_gTargets[2].transform.position;
                }
                else
                {
                    vPos = m_gTargets[0].transform.position;
                }
            }
            else if (getCurrentSkill().IsTargetType(GameSkill.TARGET._FOE))
            {
                vPos = m_gTarget.transform.position;
            }
            // The effect name is expected to contain a slash, and its second part is compared with
            // the prepared instance name plus "(Clone)". A match reuses that instance; otherwise a
            // fresh copy is loaded.
            string[] strArrPreparedEff = strEffect.Split('/');
            if (m_PreparedObject != null)
            {
                if (m_PreparedObject.name == strArrPreparedEff[1] + "(Clone)")
                {
                    m_PreparedObject.transform.position = vPos;
                    m_PreparedObject.transform.rotation = transform.rotation;
                    m_PreparedObject.SetActive(true);
                }
                else
                {
                    GameUtil.CorutineUse().StartCoroutine(LoadEffect("Effect/" + strEffect, bEffectWithCharPos, vPos));
                }
            }
        }

        if (getCurrentSkill().disableMap == true)
        {
            m_gBattleMap.DisableMap();
        }

    }

    /// <summary>
    /// Resources is only tried when the bundle request itself is null. If the bundle answers but
    /// lacks the asset, nothing is spawned.
    /// </summary>
    public IEnumerator LoadEffect(string strEffect, string bEffectWithCharPos, Vector3 vPos)
    {
        AssetBundleRequest bundleLoad = ABLoader.LoadAsync("skill_effect", strEffect, typeof(GameObject));
        if (bundleLoad != null)
        {
            bundleLoad.priority = 0;
            while (bundleLoad.isDone == false)
            {
                yield return new WaitForEndOfFrame();
            }
            if (bundleLoad.asset != null)
            {
                GameObject gob = (GameObject)Instantiate(bundleLoad.asset, vPos, transform.rotation);
                if (gob.GetComponent<GameParticle>() == null && gob.GetComponent<GameModelEffect>() == null)
                {
                    gob.AddComponent<ShaderControl>();
                }
            }
        }
        else
        {
            ResourceRequest rscLoad = Resources.LoadAsync(strEffect);
            while (rscLoad.isDone == false)
            {
                yield return new WaitForEndOfFrame();
            }
            if (rscLoad.asset != null)
            {
                Instantiate(rscLoad.asset, vPos, transform.rotation);
            }
        }
    }



    /// <summary>
    /// End event of buff clips, which VerifyFile requires wherever DoBuff appears. It re-enables
    /// the map, sends the character home by dash or walk, resets the camera and fades the others
    /// back in.
    /// </summary>
    public void EndBuff()
    {
        bAnimateEnd = true;

        if (m_bModelOnly)
        {
            if (m_gBattleMap != null) m_gBattleMap.EnableMap();
            ToIdle(true);
            return;
        }
        m_gBattleMap.EnableMap();
        if (m_bDashBack)
        {
            DashToStartPos();
        }
        else
        {
            MovetoStartPos();
        }
        if (m_mainCam != null) m_mainCam.ResetCam();
        FadeOtherIn();
    }

    /// <summary>
    /// Each call uses up one of m_nNumAttack. While some remain and the target lives, the attack
    /// clip replays. Otherwise burst is reset to 1 and the character returns home. After
    /// RndNumAttack the count is 1, so the first EndAttack ends the action.
    /// </summary>
    public void EndAttack()
    {
        bAnimateEnd = true;
        if (m_bModelOnly)
        {
            if (m_gBattleMap != null) m_gBattleMap.EnableMap();
            ToIdle(true);
            return;
        }
        if (m_gBattleMap != null) m_gBattleMap.EnableMap();
        --m_nNumAttack;
        if (m_nNumAttack <= 0)
        {
            chStat.m_fBurst = 1.0f;
            if (m_bDashBack)
            {
                DashToStartPos();
            }
            else
            {
                MovetoStartPos();
            }
            if (m_mainCam != null) m_mainCam.ResetCam();
            FadeOtherIn();
        }
        else
        {
            GameCharacter gTarget = m_gTarget.GetComponent<GameCharacter>();
            if (gTarget.IsAlive())
            {
                PlayAnimate(m_GameSkill[m_nCommandUse].AnimateUse);
            }
            else
            {
                chStat.m_fBurst = 1.0f;
                if (m_bDashBack)
                {
                    DashToStartPos();
                }
                else
                {
                    MovetoStartPos();
                }
                if (m_mainCam != null) m_mainCam.ResetCam();
                FadeOtherIn();
            }
        }
    }

    public void CrossFadeAnimate(string strAnimateName)
    {
            anim.CrossFade(strAnimateName, 0.3f);
    }

    /// <summary>
    /// Accepts Idle and Bad in either capital or lower-case first letter, matching PlayAnimate's
    /// lower-case fallback.
    /// </summary>
    internal bool IsAnimateIdle()
    {
        if (anim == null) anim = GetComponent<Animator>();
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        bool b = info.IsName("Idle");
        bool bBad = info.IsName("Bad");
        bool bIdle = info.IsName("idle");
        bool bbad = info.IsName("bad");
        return b || bBad || bIdle || bbad;
    }

    /// <summary>
    /// Tries the exact state name, then its lower-case form. If neither exists only "Bad" has a
    /// fallback (Idle); any other missing name plays nothing. fStart is the normalised start time.
    /// </summary>
    public void PlayAnimate(string strAnimateName, float fStart = 0.0f)
    {
        if(anim == null) anim = GetComponent<Animator>();
        bool bToLow = false;

        bool bHasStateAnim = anim.HasState(0, Animator.StringToHash(strAnimateName));
        if (!bHasStateAnim)
        {
            bToLow = true;
            bHasStateAnim = anim.HasState(0, Animator.StringToHash(strAnimateName.ToLower()));
        }
        if (bHasStateAnim)
        {
            if(bToLow) anim.Play(strAnimateName.ToLower(), 0, fStart);
            else anim.Play(strAnimateName, 0, fStart);
        }
        else if(strAnimateName.Equals("Bad"))
        {
            anim.Play("Idle", 0, fStart);
        }
    }

    /// <summary>
    /// Only passive skills above level 0 apply. Cast or immediate effects go to the attack-time
    /// list, and the rest become buffs. Slot 4 is flagged through the third argument, as DoBuff
    /// does for command 4.
    /// </summary>
    public void UsePassiveSkill()
    {
        for (int i = 0; i < m_GameSkill.Length; ++i)
        {
            if (m_GameSkill[i] != null && m_GameSkill[i].skillType == GameSkill.SKILL_TYPE.PASSIVE && (int)m_GameSkill[i].m_nCurrentLV > 0)
            {
                for (int j = 0; j < m_GameSkill[i].SKILLEFFECT.Length; ++j)
                {
                    SkillEffect seff = m_GameSkill[i].SKILLEFFECT[j];
                    if (seff.IsCast() || seff.IsImmediate())
                    {
                        m_CharStat.AddSkillForAttack(seff);
                    }
                    else
                    {
                        m_CharStat.AddBuffDebuffStat(seff, CurrentLevel, i == 4, false, 1, true, false);
                    }
                }
            }
        }
    }
    internal void PrepareBaseATKMAG()
    {
        m_CharStat.PrepareBaseATKMAG();
    }
    /// <summary>
    /// alx is 2 with a turn_buff_x2 arcane card, else 1, and is passed as the turn multiplier for
    /// every buff added here. Edit mode applies nothing.
    /// </summary>
    public void DoBuff(int a)
    {
        if (SceneEditScript.bEditMode) return;
        GameSkill gsm = getCurrentSkill();
        int alx = GetMultipleBuffTurnEffFormArcane();
        {
            if (gsm.IsTargetType(GameSkill.TARGET._SELF))
            {
                if (gsm.SKILLEFFECT != null)
                {
                    // Turn ticks are measured before and after the effects. The difference goes
                    // into TurnRelateEffect: SpeedToTick 10 before and 8 after stores -2.
                    int tickbefore = (int)m_CharStat.SpeedToTick();
                    for (int i = 0; i < gsm.SKILLEFFECT.Length; ++i)
                    {
                        SkillEffect seff = gsm.SKILLEFFECT[i];
                        if (seff != null)
                        {
                            if (seff.SKILLTYPE.Equals("cast"))
                            {
                                // A refute cast cures statuses, and a hiding cast is added as a
                                // buff so HidingEffectAnimation notices the new effect count.
                                if (seff.IsSP_1Value("refute"))
                                {
                                    m_CharStat.HealStatus();
                                }
                                if(seff.IsSP_1Value("hiding"))
                                {
                                    m_CharStat.AddBuffDebuffStat(seff, CurrentLevel, m_nCommandUse == 4, false, alx, false, true);
                                }
                            }
                            else if (seff.SKILLTYPE.Equals("buff") || seff.SKILLTYPE.Equals("debuff"))
                            {
                                m_CharStat.AddBuffDebuffStat(seff, CurrentLevel, m_nCommandUse == 4, false, alx,false,true);
                                string strText = seff.GetBuffText();
                                PlaySoundBuff(strText);
                                ShowTextBuff(this, strText, clTextBuffUse);
                            }
                        }
                    }
                    int tickchange = (int)m_CharStat.SpeedToTick() - tickbefore;
                    m_CharStat.TurnRelateEffect = tickchange;
                }
                if (gsm.HEAL > 0)
                {
                    ChangeColorState(1, Color.green);
                    // Self heals pass 1.0 as the third Heal argument, while group heals pass 2.0.
                    // Enemies that are still alive are told a heal was used.
                    int n = m_CharStat.Heal(m_CharStat, sCharacterData.Stars, 1.0f, 1.0f, gsm.m_nCurrentLV);
                    ShowHealingText(this, "" + n);
                    TargetKnowYouUseHeal();
                }
            }

            else if (gsm.IsTargetType(GameSkill.TARGET._GROUP_ALLY))
            {
                for (int i = 0; i < m_gFriends.Length; ++i)
                {
                    if (m_gFriends[i].IsAlive())
                    {
                        if (gsm.SKILLEFFECT != null)
                        {
                            int tickbefore = (int)m_gFriends[i].chStat.SpeedToTick();
                            for (int j = 0; j < gsm.SKILLEFFECT.Length; ++j)
                            {
                                SkillEffect seff = gsm.SKILLEFFECT[j];
                                if (seff != null)
                                {
                                    if (seff.SKILLTYPE.Equals("cast"))
                                    {
                                        if (seff.IsSP_1Value("refute"))
                                        {
                                            m_gFriends[i].chStat.HealStatus();
                                        }
                                    }
                                    else if (seff.SKILLTYPE.Equals("buff") || seff.SKILLTYPE.Equals("debuff"))
                                    {
                                        // The last argument tells the stat whether the receiving
                                        // ally is the caster.
                                        bool bIsBufferUser = this == m_gFriends[i];
                                        m_gFriends[i].chStat.AddBuffDebuffStat(seff, CurrentLevel, m_nCommandUse == 4, true,alx,false, bIsBufferUser);
                                        string strText = seff.GetBuffText();
                                        PlaySoundBuff(strText);
                                        ShowTextBuff(m_gFriends[i], strText, clTextBuffUse);
                                    }
                                }
                            }
                            int tickchange = (int)m_gFriends[i].chStat.SpeedToTick() - tickbefore;
                            m_gFriends[i].chStat.TurnRelateEffect = tickchange;
                        }
                        if (gsm.HEAL > 0)
                        {
                            m_gFriends[i].ChangeColorState(1, Color.green);
                            int n = m_gFriends[i].chStat.Heal(m_CharStat, sCharacterData.Stars, 2.0f, 1.0f, gsm.m_nCurrentLV);
                            ShowHealingText(m_gFriends[i], "" + n);
                            TargetKnowYouUseHeal();

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the enemy-heal flag in each living target's BattleKnowledge. A group heal calls it once
    /// per healed ally, with the same result.
    /// </summary>
    void TargetKnowYouUseHeal()
    {
        for(int i = 0; i < m_gTargets.Length; ++i)
        {
            if(m_gTargets[i].IsAlive())
            {
                m_gTargets[i].m_BattleKnowledge.m_bEnemyHeal = true;
            }
        }
    }

    internal int GetMultipleBuffTurnEffFormArcane()
    {
        if (m_arcaneCardUse != null && m_arcaneCardUse.IsSp("turn_buff_x2"))
        {
            return 2;
        }
        return 1;
    }
    /// <summary>
    /// Shoot points are children named Shoot, Shoot_2 up to Shoot_8, and missing ones are skipped.
    /// Group skills fire one projectile at every target per point.
    /// </summary>
    public void DoShootEdit()
    {
        for (int i = 0; i < 8; ++i)
        {
            string name = "Shoot";
            if (i > 0) name += "_" + (i + 1);
            Transform transPos = transform.Find(name);
            if (transPos == null) continue;
            Vector3 vPos = transPos.position;
            if (SceneEditScript.GetSkillEdit().target == "group_foe")
            {
                for (int j = 0; j < m_gTargets.Length; ++j)
                {
                    GameObject gob = (GameObject)Instantiate(Resources.Load("Effect/" + SceneEditScript.GetSkillEdit().shoot), vPos, this.transform.rotation);
                    gob.GetComponent<FlyingWeapon>().Owner = this;
                    gob.GetComponent<FlyingWeapon>().SetTarget(m_gTargets[j]);
                }
            }
            else if (SceneEditScript.GetSkillEdit().shoot != string.Empty)
            {
                GameObject gob = (GameObject)Instantiate(Resources.Load("Effect/" + SceneEditScript.GetSkillEdit().shoot), vPos, this.transform.rotation);
                gob.GetComponent<FlyingWeapon>().Owner = this;

            }
        }
    }
    /// <summary>
    /// m_nNumHitUse is filled lazily from the clip's events. If the projectile cannot be loaded
    /// nothing is fired.
    /// </summary>
    public void DoShoot()
    {
        if (SceneEditScript.bEditMode)
        {
            DoShootEdit();
            return;
        }

        if (m_bModelOnly) return;
        if (m_nNumHitUse == -1)
        {
            m_nNumHitUse = GetNumHit();
        }

        GameSkill gsk = getCurrentSkill();
        if (gsk.Shoot != string.Empty)
        {
            UnityEngine.GameObject rs = ABLoader.Load("skill_effect","Effect/" + gsk.Shoot, typeof(GameObject)) as UnityEngine.GameObject;
            if (rs == null)
            {
                return;
            }
            GameObject goEff = null;
            string name = "Shoot";
            for (int i = 0; i < 8; ++i)
            {
                name = "Shoot";
                if (i > 0) name += "_" + (i + 1);
                Transform transPos = transform.Find(name);
                if (transPos == null) continue;
                Vector3 vPos = transPos.position;
                // Group skills spawn one projectile per living target per shoot point, so two
                // points and three living foes give six. Single-target projectiles get only their
                // owner, not a target.
                if (getCurrentSkill().IsTargetType(GameSkill.TARGET._GROUP_FOE))
                {
                    for (int j = 0; j < m_gTargets.Length; ++j)
                    {
                        if (m_gTargets[j].IsAlive())
                        {
                            goEff = Instantiate(rs, vPos, transform.rotation) as GameObject;
                            goEff.GetComponent<FlyingWeapon>().Owner = this;
                            goEff.GetComponent<FlyingWeapon>().SetTarget(m_gTargets[j]);
                            goEff.tag = "flyingweapon";
                            goEff.GetComponent<Collider>().isTrigger = true;
                        }
                    }
                }
                else
                {
                    goEff = Instantiate(rs, vPos, transform.rotation) as GameObject;
                    goEff.GetComponent<FlyingWeapon>().Owner = this;
                    goEff.tag = "flyingweapon";
                    goEff.GetComponent<Collider>().isTrigger = true;
                }
            }
        }
    }

    /// <summary>
    /// Edit mode only shows a hurt animation and a hit particle at 0.70 height, with no damage.
    /// </summary>
    public void DoAttackManual(string strSound, string strEffect = "Hit1")
    {
        if (SceneEditScript.bEditMode)
        {
            GameCharacter gCTarget = m_gTarget.GetComponent<GameCharacter>();
            gCTarget.PlayAnimate("Hurt");
            Vector3 vPos = m_gTarget.transform.position;
            vPos.y = 0.70f;
            GameUtil.CorutineUse().StartCoroutine(ShowParticle("Effect/" + strEffect, vPos, strSound));

        }
        else
        {
            if (m_bModelOnly) return;
            if(m_gTarget == null) return;
            GameCharacter gCTarget = m_gTarget.GetComponent<GameCharacter>();
            m_vStartFW = m_gTarget.transform.position;
            // A target that is fading while dead is skipped, so extra hit events after a kill do
            // nothing.
            if (gCTarget.m_bFade && gCTarget.IsAlive() == false) return;
            if (m_nNumHitUse == -1)
            {
                m_nNumHitUse = GetNumHit();
            }
            // The hit count on the first event comes from the current clip; m_nCurrentHit counts
            // up so CalculateDamage can tell the last hit.
            ++m_nCurrentHit;
            CalculateDamage(gCTarget, strSound, strEffect);
        }
    }

    /// <summary>
    /// Returns 0 for an inactive target. The hit rate starts from the target's GetHitRate and is
    /// multiplied by 1.1 for single-hit attacks, then by 1 plus each arcane or item-set ACCRate
    /// minus 1. Rate 60 single hit gives 66, and an arcane ACCRate of 1.2 makes it 79.
    /// </summary>
    ObscuredInt CalculateDamage(GameCharacter gCTarget,string strSound, string strEffect, bool bGroup = false)
    {
        if (gCTarget.gameObject.activeSelf == false) return 0;
        bool bCritical = false;
        string strWeakStrong = string.Empty;
        int nRate = gCTarget.m_CharStat.GetHitRate(m_CharStat, getCurrentSkill());
        if (m_nNumHitUse == 1)
        {
            nRate = (int)(nRate * 1.1f);
        }
        ObscuredFloat fTotalACC = 1;
        if (m_arcaneCardUse != null)
        {
            fTotalACC += m_arcaneCardUse.ACCRate - 1;
        }
        if (m_itemSetUse != null)
        {
            for(int i = 0; i < m_itemSetUse.Count; ++i)
            {
                fTotalACC += m_itemSetUse[i].ACCRate - 1; 
            }
        }
        nRate = (int)(nRate * fTotalACC);
        Vector3 vPos = gCTarget.transform.position;
        vPos.y += 0.7f;
        int n = UnityEngine.Random.Range(0, 100);

        bool bMiss = false;
        // A hiding target always makes a single-target active skill miss unless the attacker has
        // godeyes. With godeyes no roll is made at all, so the hit always lands.
        if (gCTarget.HIDING && !bGroup && getCurrentSkill().skillType == GameSkill.SKILL_TYPE.ACTIVE)
        {
            if(!chStat.IsStatus("godeyes")) bMiss = true;
        }
        else
        {
            Debug.Log("Hit rate"+ nRate + " : Rand " + n);
            // The roll runs from 0 to 99 and misses only when above the rate, so a rate of 100 or
            // more never misses.
            if (n > nRate) bMiss = true;
        }

        if (bMiss)
        {
            SceneManage.PlaySound("miss");
            ShowText(vPos, "MISS");
            return 0;
        }
        // 1 marks weak and 2 marks resist. The resist test runs second and wins when both apply,
        // and Damage may change the value through ref.
        int nElm = 0;
        if (gCTarget.IsWeak(this)) nElm = 1;
        if (gCTarget.IsStrong(this)) nElm = 2;
        int tickbefore = (int)gCTarget.chStat.SpeedToTick();
        int hpbefore = gCTarget.chStat.HP;
        ObscuredInt nDamage = gCTarget.Damage(this, ref nElm, out bCritical, m_nNumHitUse, nRate);

        if (nElm == 1) strWeakStrong = "WEAK";
        if (nElm == 2) strWeakStrong = "RESIST";
        int tickchange = (int)gCTarget.chStat.SpeedToTick() - tickbefore;
        gCTarget.chStat.TurnRelateEffect += tickchange;
        if (nDamage > 0)
        {
            // Drain only works if the target had HP before the hit.
            if (hpbefore > 0)
            {
                ProcessDrainEffect(nDamage);
            }
            if (gCTarget.IsAlive())
            {
                gCTarget.PlayAnimate("Hurt");
            }
            else
            {
                // A lethal hit plays Die only on the attacker's last hit and only when no living
                // ally still has more than one hit pending. Otherwise the target shows Hurt and
                // the death waits.
                if (m_nCurrentHit >= m_nNumHitUse && IsNoOtherAttack() == true)
                {
                    gCTarget.Die();
                }
                else
                {
                    gCTarget.PlayAnimate("Hurt");
                }
            }
            vPos = m_gTarget.transform.position;
            vPos.y = 0.70f;
            GameUtil.CorutineUse().StartCoroutine(ShowParticle("Effect/" + strEffect, vPos, strSound));
        }
        // Battle totals: damage dealt to enemies by non-friends, damage by everyone including
        // friends, and damage received by non-enemies from non-friends.
        if (gCTarget.m_bEnemy)
        {
            if (m_bFriend == false)
            {
                HeroDataBase.s_AtkDamage += nDamage;
                HeroDataBase.s_AtkHits += 1;
            }
            HeroDataBase.s_AtkDamageWithFriend += nDamage;
        }
        else if(m_bFriend == false)
        {
            HeroDataBase.s_ReceiveDamage += nDamage;
            HeroDataBase.s_ReceiveHits += 1;
        }
        ShowDamageText(gCTarget, (int)nDamage, bCritical, strWeakStrong);
        return nDamage;
    }

    public void DoAttack(string strSound)
    {
        DoAttackManual(strSound);
    }

    /// <summary>
    /// A basic attack uses the stat's best drain effect, while a skill uses its first effect only
    /// when that is a drain. The best all-attack drain replaces it when its HP is higher. A unit of
    /// % takes that percent of the damage, so 25% of 200 drains 50; otherwise HP is a flat amount.
    /// </summary>
    void ProcessDrainEffect(int nDamage)
    {
        bool bUsed = false;
        SkillEffect seffUse = null;
        if (m_nCommandUse == 0)
        {
            seffUse = m_CharStat.GetBestDrainSkillEffect();
            if (seffUse != null) bUsed = true;
        }
        else
        {
            if (getCurrentSkill().SKILLEFFECT != null)
            {
                seffUse = getCurrentSkill().SKILLEFFECT[0];
                if (seffUse.IsSP_1Value("drain"))
                {
                    bUsed = true;
                }
            }
        }
        SkillEffect seffUse2 = null;
        seffUse2 = m_CharStat.GetBestAllDrainSkillEffect();
        if (seffUse2 != null)
        {
            bUsed = true;
            if (seffUse != null)
            {
                if (seffUse2.HP > seffUse.HP) seffUse = seffUse2;
            }
            else
            {
                seffUse = seffUse2;
            }
        }
        if (bUsed)
        {
            int nDrainHP = 0;
            if (seffUse.UNIT.Equals("%"))
            {
                nDrainHP = (int)(nDamage * (seffUse.HP / 100.0f));
            }
            else
            {
                nDrainHP = (int)(seffUse.HP);
            }
            ChangeColorState(1, Color.green);
            m_CharStat.RecoverHp(nDrainHP);
            ShowHealingText(this, "" + nDrainHP);
        }
    }
    /// <summary>
    /// False while any other living ally has more than one hit still to land; CalculateDamage uses
    /// this to delay a kill animation.
    /// </summary>
    bool IsNoOtherAttack()
    {
        if (m_gFriends == null) return true;
        for (int i = 0; i < m_gFriends.Length; ++i)
        {
            if (m_gFriends[i] != null && m_gFriends[i].gameObject != gameObject && m_gFriends[i].IsAlive())
            {
                int nHitUse = m_gFriends[i].m_nNumHitUse;
                if (nHitUse - m_gFriends[i].m_nCurrentHit > 1)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// One hit is counted for the whole group, then damage is applied to each target not already
    /// dead in state 100, with bGroup true so hiding does not force a miss.
    /// </summary>
    public void DoAttackGroup(string strSound)
    {

        if (m_gTargets == null) return;
        string strEffect = "Hit1";
        if (SceneEditScript.bEditMode)
        {
            for (int i = 0; i < m_gTargets.Length; ++i)
            {
                GameCharacter gTarget = (GameCharacter)m_gTargets[i];
                gTarget.PlayAnimate("Hurt");
                Vector3 vPos = m_gTargets[i].transform.position;
                vPos.y = 0.70f;
                GameUtil.CorutineUse().StartCoroutine(ShowParticle("Effect/" + strEffect, vPos, strSound));
            }
        }
        else
        {
            m_pSceneBattle.ShowHpBar(true, 2);
            GameCharacter gCTarget = null;
            if (m_nNumHitUse == -1)
            {
                m_nNumHitUse = GetNumHit();
            }
            ++m_nCurrentHit;
            for (int i = 0; i < m_gTargets.Length; ++i)
            {
                gCTarget = (GameCharacter)m_gTargets[i];
                if (gCTarget.m_nState == 100) continue;
                {
                    m_vStartFW = m_gTargets[i].transform.position;
                    CalculateDamage(gCTarget, strSound, strEffect, true);
                }
            }
        }
    }
    /// <summary>
    /// Damage-text offsets come from a shared pool of 20 values per axis, -5 to 4 twice each,
    /// shuffled. Each text uses one pair, and an empty pool is refilled.
    /// </summary>
    static List<int> m_listPosX = new List<int>();
    static List<int> m_listPosZ = new List<int>();
    Vector3 OffsetPos(Vector3 vOri)
    {
        // Each step is 0.5/6, about 0.083, so offsets run from about -0.42 to +0.33 on x and z; y
        // adds a random 0.5 to 0.8.
        float fFactor = 0.5f / 6;
        if(m_listPosX.Count == 0)
        {
            int n = 0;
            for (int i = 0; i < 20; ++i)
            {
                n = i % 10;
                m_listPosX.Add(n - 5);
                m_listPosZ.Add(n - 5);
            }
            for (int j = 0; j < 20; ++j)
            {
                int nSwap = m_listPosX[j];
                int m = UnityEngine.Random.Range(0, m_listPosX.Count);
                m_listPosX[j] = m_listPosX[m];
                m_listPosX[m] = nSwap;
                nSwap = m_listPosZ[j];
                m = UnityEngine.Random.Range(0, m_listPosZ.Count);
                m_listPosZ[j] = m_listPosZ[m];
                m_listPosZ[m] = nSwap;
            }

        }
        vOri.x += m_listPosX[0] * fFactor;
        vOri.z += m_listPosZ[0] * fFactor;
        vOri.y += UnityEngine.Random.Range(0.5f, 0.8f);
        m_listPosX.RemoveAt(0);
        m_listPosZ.RemoveAt(0);
        return vOri;
    }
    internal void ShowText(Vector3 vPos, string strText)
    {
        vPos = OffsetPos(vPos);
        if (goDamageText == null) goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");
        GameObject gobDam = (GameObject)Instantiate(goDamageText, vPos, Quaternion.identity);
        DamageText dt = gobDam.GetComponent<DamageText>();
        dt.SetStartColor(Color.white);
        dt.AppendText(strText);
    }

    internal void ShowHealingText(GameCharacter gCTarget, string strText)
    {
        Vector3 vPos = gCTarget.transform.position;
        vPos = OffsetPos(vPos);
        if (goDamageText == null) goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");
        GameObject gobDam = (GameObject)Instantiate(goDamageText, vPos, Quaternion.identity);
        DamageText dt = gobDam.GetComponent<DamageText>();
        dt.SetStartColor(Color.green);
        dt.AppendText(strText);
        dt.m_bHeal = true;
    }

    /// <summary>
    /// Lines are stacked in order: IMMUNE (the flag is cleared once shown), CRITICAL with
    /// vibration, WEAK or RESIST, LIFE BREAK or NO MERCY, Guard, then the number. A life break or
    /// no-mercy hit by a non-enemy attacker is counted for star scoring.
    /// </summary>
    internal void ShowDamageText(GameCharacter gCTarget, int nDam, bool bCritical, string strWeakStrong)
    {
        Vector3 vPos = gCTarget.transform.position;
        vPos = OffsetPos(vPos);
        if (goDamageText == null) goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");
        GameObject gobDam = (GameObject)Instantiate(goDamageText, vPos, Quaternion.identity);
        DamageText dt = gobDam.GetComponent<DamageText>();
        dt.m_bCri = bCritical;
        if(gCTarget.chStat.m_bImmuteActive)
        {
            gCTarget.chStat.m_bImmuteActive = false;
            dt.AppendText("IMMUNE\n");
        }
        if (bCritical == true)
        {
            dt.AppendText("CRITICAL\n");
            GameUtil.PlayVibrate();
        }
        if (strWeakStrong.Equals(string.Empty) == false)
        {
            if (strWeakStrong.Equals("RESIST"))
            {
                dt.AppendText(strWeakStrong + "\n");
            }
            else if (strWeakStrong.Equals("WEAK"))
            {
                dt.AppendText(strWeakStrong + "\n");
            }
        }
        if (gCTarget.IsLifeBreak() == true)
        {
            dt.AppendText("!LIFE BREAK!\n");
            if (m_bEnemy == false) StarCalculate.m_nNumLifeBreak++;
        }
        else if (gCTarget.IsOverKill() == true)
        {
            dt.AppendText("NO MERCY!!!\n");
            if (m_bEnemy == false) StarCalculate.m_nNumNomercy++;
        }

        if (gCTarget.chStat.IsGuard())
        {
            dt.AppendText("!Guard!\n");
        }
        m_pSceneBattle.bCritical = bCritical;

        if (gCTarget.m_bEnemy)
        {
            HeroDataBase.s_AllAtkDamageShow += nDam;
        }
        dt.AppendText("" + nDam);
    }

    void ShowTextBuff(GameCharacter gchar, string strText, Color cl)
    {
        if (goDamageText == null) goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");
        Vector3 vPos = gchar.transform.position;
        vPos = OffsetPos(vPos);
        GameObject gobDam = (GameObject)Instantiate(goDamageText, vPos, Quaternion.identity);
        DamageText dt = gobDam.GetComponent<DamageText>();
        dt.SetStartColor(cl);
        dt.AppendText(strText);
    }

    /// <summary>
    /// Position variant of ShowTextBuff, for text not anchored to a character.
    /// </summary>
    void ShowTextBuff(Vector3 vPosTextUse, string strText, Color cl)
    {
        if (goDamageText == null) goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");
        vPosTextUse = OffsetPos(vPosTextUse);
        GameObject gobDam = (GameObject)Instantiate(goDamageText, vPosTextUse, Quaternion.identity);
        DamageText dt = gobDam.GetComponent<DamageText>();
        dt.SetStartColor(cl);
        dt.AppendText(strText);
    }

    /// <summary>
    /// Null when no skill array exists. Otherwise it returns the slot at m_nCommandUse, which may
    /// itself be null.
    /// </summary>
    internal GameSkill getCurrentSkill()
    {
        if (m_GameSkill == null) return null;
        return m_GameSkill[m_nCommandUse];
    }

    public bool PrepareCounter
    {
        get { return m_bPrepareCounter; }
        set { m_bPrepareCounter = value; }
    }

    /// <summary>
    /// -1 when this character is weak to gcTarget's element, 1 when it resists it, else 0.
    /// </summary>
    public int GetElementAdventage(GameCharacter gcTarget)
    {
        int n = 0;
        if (IsWeak(gcTarget)) return -1;
        if (IsStrong(gcTarget)) return 1;
        return n;
    }
    /// <summary>
    /// Weak pairs: Fire beats Thunder, Thunder beats Water, Water beats Fire, and Light and Dark
    /// beat each other.
    /// </summary>
    internal bool IsWeak(GameCharacter gcAttacker)
    {
        if (gcAttacker.ELM.Equals("Fire") && ELM.Equals("Thunder")) return true;
        if (gcAttacker.ELM.Equals("Thunder") && ELM.Equals("Water")) return true;
        if (gcAttacker.ELM.Equals("Water") && ELM.Equals("Fire")) return true;
        if (gcAttacker.ELM.Equals("Light") && ELM.Equals("Dark")) return true;
        if (gcAttacker.ELM.Equals("Dark") && ELM.Equals("Light")) return true;
        return false;
    }
    /// <summary>
    /// Resistance covers only the reverse of the three-element cycle; Light and Dark have no resist
    /// pairs.
    /// </summary>
    internal bool IsStrong(GameCharacter gsAttacker)
    {
        if (gsAttacker.ELM.Equals("Thunder") && ELM.Equals("Fire")) return true;
        if (gsAttacker.ELM.Equals("Water") && ELM.Equals("Thunder")) return true;
        if (gsAttacker.ELM.Equals("Fire") && ELM.Equals("Water")) return true;
        return false;
    }

    /// <summary>
    /// Overkill when damage exceeds twice the HP before the hit: 300 HP taking 700. Life break when
    /// damage is at least 1.7 times max HP, capped at 99999, and the hit kills: max 1000 needs
    /// 1700.
    /// </summary>
    public ObscuredInt Damage(GameCharacter gc, ref int nElm, out bool bCritical, int nHit, float fHitRate)
    {
        ObscuredInt nDmg = 0;
        ObscuredInt nHpBefore = m_CharStat.HP;
        bCritical = false;
        // The slot's immortal setting is copied into the stat before every hit, so changes to the
        // slot take effect on the next hit.
        if(m_CharacterSlotUse != null) m_CharStat.m_Immortal = m_CharacterSlotUse.IMMORTAL;
        nDmg = m_CharStat.Damage(gc.m_CharStat, gc.getCurrentSkill(), ref nElm, out bCritical, nHit, fHitRate, OnSkillEffectAdd);
        if(gc.getCurrentSkill().AtkTpe == 0) m_BattleKnowledge.m_bHurtByAttack = true;
        if (gc.getCurrentSkill().AtkTpe == 1)
        {
            m_BattleKnowledge.m_bHurtByMagic = true;
        }
        if (gc.chStat.m_fBurst > 1.0f) m_BattleKnowledge.m_bHurtByBurst = true;
        m_bOverKill = false;
        if (nDmg > (int)nHpBefore * 2.0f)
        {
            m_bOverKill = true;
        }
        {
            m_bLifeBreak = false;
            int nn = (int)(m_CharStat.HPMAX * 1.7f);
            if (nn > 99999) nn = 99999;
            if (nDmg >= (int)nn
                 && nHpBefore > 0 && m_CharStat.HP <= 0)
            {
                m_bLifeBreak = true;
            }
        }
        ProcessImmidiateEffect(gc, nDmg);
        // Counter and reflect apply only if this character survives. The counter target is stored
        // for Counter to use later.
        if (IsAlive())
        {
            if (chStat.IsCanCounter())
            {
                m_gCounterTarget = gc.gameObject;
                m_bPrepareCounter = true;
            }
            if(chStat.IsCanReflect())
            {
                gc.ReflectHurt(nDmg, chStat);
            }
        }

        // Being hit resets this character to state 0.
        m_nState = 0;

        if (m_CBDamage != null) m_CBDamage(nDmg);
        return nDmg;
    }

    /// <summary>
    /// Passed into the stat's Damage as a callback. Known statuses get a sound and particle, and
    /// curse shows nothing. Any other string is treated as buff text and shown in the debuff
    /// colour.
    /// </summary>
    private void OnSkillEffectAdd(string strEff)
    {
        if(strEff.Equals("burn"))
        {
            SceneManage.PlaySound("burnEffect");
            ShowStatusEffect("statuseffect_burn_small");
        }
        else if (strEff.Equals("freeze"))
        {
            SceneManage.PlaySound("freeze");
            ShowStatusEffect("statuseffect_freeze");
        }
        else if (strEff.Equals("shock"))
        {
            SceneManage.PlaySound("shock");
            ShowStatusEffect("statuseffect_shock");
        }
        else if (strEff.Equals("poison"))
        {
            SceneManage.PlaySound("posionEffect");
            ShowStatusEffect("statuseffect_poison");
        }
        else if (strEff.Equals("silent"))
        {
            ShowStatusEffect("statuseffect_silent");
        }
        else if (strEff.Equals("curse"))
        {
        }
        else
        {
            PlaySoundBuff(strEff);
            ShowTextBuff(this, strEff, clTextDeBuffUse);
        }
    }

    /// <summary>
    /// Substring tests, so a text naming several changes plays several sounds. All minus changes
    /// except SPD- share one sound.
    /// </summary>
    void PlaySoundBuff(string strEff)
    {
        if (strEff.Contains("HPMAX-")) SceneManage.PlaySound("defdownEffect", true);
        if (strEff.Contains("ATK-")) SceneManage.PlaySound("defdownEffect", true);
        if (strEff.Contains("DEF-")) SceneManage.PlaySound("defdownEffect", true);
        if (strEff.Contains("SPD-")) SceneManage.PlaySound("spdDownEffect", true);
        if (strEff.Contains("ACC-")) SceneManage.PlaySound("defdownEffect", true);
        if (strEff.Contains("EVD-")) SceneManage.PlaySound("defdownEffect", true);
        if (strEff.Contains("SPIRIT-")) SceneManage.PlaySound("defdownEffect", true);

        if (strEff.Contains("HPMAX+")) SceneManage.PlaySound("devUpEffect", true);
        if (strEff.Contains("ATK+")) SceneManage.PlaySound("powerSeedEffect", true);
        if (strEff.Contains("DEF+")) SceneManage.PlaySound("devUpEffect", true);
        if (strEff.Contains("SPD+")) SceneManage.PlaySound("spdUpEffect", true);
        if (strEff.Contains("ACC+")) SceneManage.PlaySound("devUpEffect", true);
        if (strEff.Contains("EVD+")) SceneManage.PlaySound("devUpEffect", true);
        if (strEff.Contains("SPIRIT+")) SceneManage.PlaySound("devUpEffect", true);
    }

    /// <summary>
    /// Basic attacks use the attacker's best stun and clear chance effects; skills run each SpATK
    /// entry for stun, double edge and clear. IsStunAlready, cleared by CommandAttack, allows one
    /// stun per target per command. Immune targets only get m_bImmuteActive set, which
    /// ShowDamageText turns into an IMMUNE line.
    /// </summary>
    private void ProcessImmidiateEffect(GameCharacter gcAttacker, int nDamage)
    {
        if (gcAttacker.m_nCommandUse == 0)
        {
            bool bUsed = false;
            SkillEffect seffUse = gcAttacker.chStat.GetBestSkillChanceEffect("stun");
            if (seffUse != null)
            {
                bUsed = seffUse.UseImidiateEffect("stun");
                if (bUsed == true && IsStunAlready == false)
                {
                    if (m_CharStat.IsImmune() == false)
                    {
                        IsStunAlready = true;
                    ShowStatusEffect("statuseffect_stun", true);
                    // A stun removes one queue entry for this character, so it loses its next
                    // place in the turn order.
                    m_pSceneBattle.m_QueList.RemoveQueueFromCharId(m_pSceneBattle.GetCharacterId(this), 1);
                    }
                    else
                    {
                        m_CharStat.m_bImmuteActive = true;
                    }
                }
            }
            seffUse = gcAttacker.chStat.GetBestSkillChanceEffect("clear");
            if (seffUse != null)
            {
                bUsed = seffUse.UseImidiateEffect("clear");
                if (bUsed == true)
                {
                    // The effect count is recorded before good buffs are removed, so the count
                    // changes and HidingEffectAnimation re-checks hiding at once.
                    m_nNumSkillEffect = chStat.NumSkillEffect();
                    m_CharStat.RemoveGoodBuffSkill();
                    HidingEffectAnimation();
                }
            }
        }
        else
        {
            if (gcAttacker.getCurrentSkill().SpATK != null)
            {
                for (int i = 0; i < gcAttacker.getCurrentSkill().SpATK.Length; ++i)
                {
                    bool bUse = gcAttacker.getCurrentSkill().SpATK[i].UseImidiateEffect("stun");
                    if (bUse && IsStunAlready == false)
                    {
                        bUse = false;
                        if (m_CharStat.IsImmune() == false)
                        {
                            IsStunAlready = true;
                            ShowStatusEffect("statuseffect_stun", true);
                            m_pSceneBattle.m_QueList.RemoveQueueFromCharId(m_pSceneBattle.GetCharacterId(this), 1);
                        }
                        else
                        {
                            m_CharStat.m_bImmuteActive = true;
                        }
                    }
                    bUse = gcAttacker.getCurrentSkill().SpATK[i].UseImidiateEffect("double edge");
                    if (bUse)
                    {
                        bUse = false;
                        // Double edge costs the attacker HP percent of the damage and never leaves
                        // it below 1: an HP of 20 with 500 damage costs 100.
                        int nLoseHp = (int)(nDamage * ((int)gcAttacker.getCurrentSkill().SpATK[i].HP / 100.0f));
                        gcAttacker.chStat.LoseHp(nLoseHp);
                        if (gcAttacker.chStat.HP < 1) gcAttacker.chStat.SetHP(1);
                        ShowDamageText(gcAttacker, nLoseHp, false, string.Empty);

                    }
                    bUse = gcAttacker.getCurrentSkill().SpATK[i].UseImidiateEffect("clear");
                    if (bUse)
                    {
                        m_nNumSkillEffect = chStat.NumSkillEffect();
                        m_CharStat.RemoveGoodBuffSkill();
                        HidingEffectAnimation();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counters use basic attack 0 against the attacker that Damage stored.
    /// </summary>
    public void Counter()
    {
        m_bPrepareCounter = false;
        ChangeColorState(1, Color.yellow);
        m_pSceneBattle.ShowHpBar(false);
        CommandAttack(m_gCounterTarget, 0, false);
    }

    /// <summary>
    /// A dash doubles the speed. Move's timing itself comes from distance, not from this value.
    /// </summary>
    float GetMoveSpeed(bool bDash = false)
    {
        float fSpeed = m_fMoveSpeed;
        if (bDash)
        {
            fSpeed *= 2.0f;
        }
        return fSpeed;
    }
    /// <summary>
    /// A zero vector would make no direction, so it is ignored. The y difference is kept, so the
    /// facing can tilt.
    /// </summary>
    public void TurnTo(Vector3 vTarget)
    {
        Vector3 v = vTarget - transform.position;
        if (v != Vector3.zero)
            transform.forward = v.normalized;

    }
    /// <summary>
    /// -1 from Regen means nothing was healed, so no pulse or text.
    /// </summary>
    public void HpRegen()
    {
        ObscuredInt n = chStat.Regen();
        if (n > -1)
        {
            ChangeColorState(1, Color.green);
            ShowHealingText(this, "" + n);
        }
    }

    /// <summary>
    /// -100 forces a hiding re-check, matching Revive.
    /// </summary>
    public void Die()
    {
        PlayAnimate("Die");
        m_nState = 100;
        m_bHiding = false;
        m_nNumSkillEffect = -100;
    }

    public void ShowSleepEffect()
    {
    }

    /// <summary>
    /// -1 means no poison damage this time. A kill plays Die, otherwise Hurt.
    /// </summary>
    public void PoinsonHurt()
    {
        ObscuredInt n = chStat.PoisonHurt();
        if (n > -1)
        {
            SceneManage.PlaySound("posionEffect");
            ShowStatusEffect("statuseffect_poison");
            ChangeColorState(1, Color.magenta);
            ShowDamageText(this, n, false, string.Empty);
            if (IsAlive())
            {
                PlayAnimate("Hurt");
            }
            else
            {
                Die();
            }
        }
    }

    /// <summary>
    /// n tells which status hurt: 0 burn in red, 1 freeze in cyan, 2 shock in a violet colour.
    /// </summary>
    public void BurningFreezeShockHurt()
    {
        int n = 0;
        ObscuredInt dmg = chStat.BurningFreezeShockHurt(ELM, out n);

        if (dmg > -1)
        {
            if (n == 0)
            {
                SceneManage.PlaySound("burnEffect");
                ShowStatusEffect("statuseffect_burn_small");
                ChangeColorState(1, Color.red);
            }
            else if (n == 1)
            {
                SceneManage.PlaySound("freeze");
                ShowStatusEffect("statuseffect_freeze");
                ChangeColorState(1, Color.cyan);
            }
            else if (n == 2)
            {
                SceneManage.PlaySound("shock");
                ShowStatusEffect("statuseffect_shock");
                clEffect.r = 0.7f;
                clEffect.g = 0.0f;
                clEffect.b = 1.0f;
                ChangeColorState(1, clEffect);
            }
            ShowDamageText(this, dmg, false, string.Empty);

            if (IsAlive())
            {
                PlayAnimate("Hurt");
            }
            else
            {
                Die();
            }
        }
    }

    public void CursedHurt()
    {
        // The result is a bool despite the name; true means the curse dealt damage.
        bool nDamage = chStat.CursedHurt();
        if (nDamage)
        {
            ShowStatusEffect("statuseffect_burn_small");
            ShowStatusEffect("statuseffect_poison");
            ChangeColorState(1, Color.red);
            ShowText(transform.position, "CURSED");
            if (!IsAlive()) Die();
        }
    }

    /// <summary>
    /// Only positive reflected damage is shown.
    /// </summary>
    public void ReflectHurt(ObscuredInt nDmg, CharacterStat chStatReflectUser)
    {
        ObscuredInt nDamage = chStat.ReflectHurt(nDmg, chStatReflectUser);
        if (nDamage > 0)
        {
            ShowDamageText(this, nDamage, false, string.Empty);
        }
    }

    public void DecreaseSkillEffectEveryTurn()
    {
        chStat.DecreaseSkillEffect("everyturn");
    }
    /// <summary>
    /// Records how many ticks the turn length changed when own-turn effects expire, as DoBuff does.
    /// </summary>
    public void DecreaseSkillEffectOwnTurn()
    {
        int n = (int)m_CharStat.SpeedToTick();

        chStat.DecreaseSkillEffect("ownturn");
        int m = (int)m_CharStat.SpeedToTick() - n;
        m_CharStat.TurnRelateEffect = m;
    }
    
    /// <summary>
    /// The effect spawns at the pos_effect height, or at m_HpBaroffset when bOnHead is true.
    /// </summary>
    void ShowStatusEffect(string strEff, bool bOnHead = false)
    {
        Vector3 vPosEff = transform.position;
        if(bOnHead == false)
            vPosEff.y += m_EffectOffset;
        else
            vPosEff.y += m_HpBaroffset;
        GameUtil.CorutineUse().StartCoroutine(ShowParticle("Effect/" + strEff, vPosEff));
    }

    public void RecoverSpecialStat()
    {
        chStat.RecoverSpecialStat();
    }

    public void TurnTo(float fAngle)
    {
        transform.Rotate(new Vector3(0, 1, 0), fAngle);
    }

    /// <summary>
    /// The pool key is the full path, but the bundle load uses only the last segment, with the full
    /// path as the Resources fallback. A null placeholder is added first so that later requests for
    /// the same path wait for it instead of loading it again.
    /// </summary>
    public IEnumerator ShowParticle(string strpar, Vector3 vPos,string strSound = "")
    {
        string[] strUse = strpar.Split('/');
        if (m_arrEffectPool == null)
        {
            m_arrEffectPool = new System.Collections.Generic.Dictionary<string, UnityEngine.Object>();
        }
        GameObject gobjLoaded = null;
        if (m_arrEffectPool.ContainsKey(strpar))
        {
            gobjLoaded = (GameObject)m_arrEffectPool[strpar];
            // This loop reads the pool again each frame, so it ends once the value is set.
            while (gobjLoaded == null)
            {
                yield return new WaitForEndOfFrame();
                gobjLoaded = (GameObject)m_arrEffectPool[strpar];
            }
            gobjLoaded = (GameObject)m_arrEffectPool[strpar];
        }
        else
        {
            m_arrEffectPool.Add(strpar, gobjLoaded);
            AssetBundleRequest resourceRequest = ABLoader.LoadAsync("skill_effect", strUse[strUse.Length - 1], typeof(GameObject));
            if (resourceRequest == null) yield break;
            while (resourceRequest.isDone == false)
            {
                yield return new WaitForEndOfFrame();
            }
            if (resourceRequest.asset != null)
            {
                gobjLoaded = (GameObject)resourceRequest.asset;
                m_arrEffectPool[strpar] = gobjLoaded;
            }
            else
            {
                ResourceRequest rsc = Resources.LoadAsync(strpar);
                while (rsc.isDone == false)
                {
                    yield return new WaitForEndOfFrame();
                }
                gobjLoaded = (GameObject)rsc.asset;
                m_arrEffectPool[strpar] = gobjLoaded;
            }
        }
        GameObject go = (GameObject)Instantiate(gobjLoaded, vPos, Quaternion.identity);
        GameParticle gp = go.GetComponent<GameParticle>();
        if (gp == null)
        {
            gp = go.GetComponentInChildren<GameParticle>();
        }
        // When gp.bNoSound is set, the sound plays at once; otherwise it is stored in
        // gp.m_strSound.
        if (gp != null && !strSound.Equals(string.Empty))
        {
            if (gp.bNoSound)
            {
                SceneManage.PlaySound(strSound);
            }
            else
            {
                gp.m_strSound = strSound;
            }
        }
    }

    public void PlaySound(string strSound)
    {
        SceneManage.PlaySound(strSound);
    }

    /// <summary>
    /// The argument has the form path:childName, and the effect spawns at the named child's
    /// position and rotation.
    /// </summary>
    public void ShowEffectWithPos(string strpar)
    {
        if (strpar.Equals(string.Empty)) return;
        GameUtil.CorutineUse().StartCoroutine(ShowEffectWithPosA(strpar));
    }
    private IEnumerator ShowEffectWithPosA(string strpar)
    {
        if (m_arrEffectPool == null)
        {
            m_arrEffectPool = new System.Collections.Generic.Dictionary<string, UnityEngine.Object>();
        }
        char[] ch = new char[] { ':' };
        string[] strArrEff = strpar.Split(ch);
        Transform transAnotherPos = transform.Find(strArrEff[1]);
        ch = new char[] { '/' };
        string[] strUse = strArrEff[0].Split(ch);
        if (SceneEditScript.bEditMode)
        {
            ResourceRequest rscLoad = Resources.LoadAsync(strArrEff[0]);
            while (rscLoad.isDone == false)
            {
                yield return new WaitForEndOfFrame();
            }
            if (rscLoad.asset != null) Instantiate((GameObject)rscLoad.asset, transAnotherPos.position, transAnotherPos.rotation);
        }
        else
        {
            UnityEngine.Object objUse = null;
            string strLoad = strUse[strUse.Length - 1];
            // The pool key is the last path segment, while the bundle is asked for its lower-case
            // form.
            if (!m_arrEffectPool.ContainsKey(strLoad))
            {
                AssetBundleRequest bundleLoad = ABLoader.LoadAsync("skill_effect", strLoad.ToLower(), typeof(GameObject));
                if (bundleLoad == null) yield break;
                while (bundleLoad.isDone == false)
                {
                    yield return new WaitForEndOfFrame();
                }
                objUse = bundleLoad.asset;
                if (!m_arrEffectPool.ContainsKey(strLoad))
                {
                    m_arrEffectPool.Add(strLoad, objUse);
                }
            }
            else
            {
                objUse = m_arrEffectPool[strUse[strUse.Length - 1]];
            }
            if (objUse != null && transAnotherPos != null)
            {
                GameObject gob = (GameObject)Instantiate(objUse, transAnotherPos.position, transAnotherPos.rotation);
                if (gob.GetComponent<GameParticle>() == null && gob.GetComponent<GameModelEffect>() == null)
                {
                    gob.AddComponent<ShaderControl>();
                }
            }
        }
    }

    public void ShowEffect(string strpar)
    {
        if (m_pSceneBattle == null) return;
        if (strpar.Equals(string.Empty)) return;
        GameUtil.CorutineUse().StartCoroutine(ShowEffectA(strpar,false,Vector3.zero));
    }
    /// <summary>
    /// The pool is static, so clearing it affects every character.
    /// </summary>
    public static void ClearEffectPool()
    {
        if (m_arrEffectPool != null)
        {
            m_arrEffectPool.Clear();
            m_arrEffectPool = null;
        }
    }

    /// <summary>
    /// Shared by all characters and loaded on first Start.
    /// </summary>
    private static Material m_CloakMat = null;
    static int nCamUse = 1;
    /// <summary>
    /// Same placeholder scheme as ShowParticle, keyed by the full name. Plain models get a
    /// GameParticle here, where other loaders add a ShaderControl.
    /// </summary>
    private IEnumerator ShowEffectA(string strName,bool bPos, Vector3 vPos)
    {
        if(m_arrEffectPool == null)
        {
            m_arrEffectPool = new System.Collections.Generic.Dictionary<string, UnityEngine.Object>();
        }
        UnityEngine.Object objUse = null;
        if(!m_arrEffectPool.ContainsKey(strName))
        {
            m_arrEffectPool.Add(strName, objUse);
            AssetBundleRequest bundleLoad = ABLoader.LoadAsync("skill_effect",strName, typeof(GameObject));
            if (bundleLoad == null) yield break;
            while (bundleLoad.isDone == false)
            {
                yield return new WaitForEndOfFrame();
            }
            if (bundleLoad.asset != null)
            {
                objUse = bundleLoad.asset;
                if(!m_arrEffectPool.ContainsKey(strName))
                {
                    m_arrEffectPool.Add(strName, objUse);
                }
                else
                {
                    Destroy(m_arrEffectPool[strName]);
                    m_arrEffectPool[strName] = objUse;
                }
            }
        }
        else
        {
            while(m_arrEffectPool[strName] == null)
            {
                yield return new WaitForEndOfFrame();
            }
            objUse = m_arrEffectPool[strName];
        }
        if (objUse != null)
        {
            Vector3 vPosUse = vPos;
            if(!bPos)
            {
                vPosUse = transform.position;
            }
            GameObject gob = (GameObject)Instantiate(objUse, vPosUse, Quaternion.identity);
            if (gob.GetComponent<GameParticle>() == null && gob.GetComponent<GameModelEffect>() == null)
            {
                gob.AddComponent<GameParticle>();
            }
        }
    }
  
    /// <summary>
    /// Single-foe skills place the effect on the target, group skills on each living target, and
    /// anything else on the caster.
    /// </summary>
    public void ShowEffectOnTarget(string strpar)
    {
        if (getCurrentSkill() == null)
        {
            return;
        }
        Vector3 vPos = transform.position;
        if (getCurrentSkill().target == GameSkill.TARGET._FOE)
        {
            vPos = m_gTarget.transform.position;
            GameUtil.CorutineUse().StartCoroutine(ShowEffectA(strpar,true,vPos));
        }
        else if (getCurrentSkill().target == GameSkill.TARGET._GROUP_FOE)
        {
            for (int j = 0; j < m_gTargets.Length; ++j)
            {
                if (m_gTargets[j].IsAlive())
                {
                    vPos = m_gTargets[j].transform.position;
                    GameUtil.CorutineUse().StartCoroutine(ShowEffectA(strpar,true, vPos));
                }
            }

        }
        else
        {
            GameUtil.CorutineUse().StartCoroutine(ShowEffectA(strpar,true, vPos));
        }
    }

    public int GetTurnPoint()
    {
        return m_CharStat.GetTurnPoint();
    }
    public int m_nTurnPoint { get { return m_CharStat.m_nTurnPoint; } }

    /// <summary>
    /// False without a stat. Otherwise ProcessTurn decides.
    /// </summary>
    public bool IsInTurn()
    {
        if (m_CharStat == null) return false;
        if (m_CharStat.ProcessTurn()) return true;
        return false;
    }

    /// <summary>
    /// True on ticks that are positive multiples of the speed tick: with SpeedToTick 4, ticks 4, 8
    /// and 12 are turns.
    /// </summary>
    public bool IsInTurnTick(int nTick)
    {
        int n = (int)chStat.SpeedToTick();
        if (nTick > 0 && nTick % n == 0)
        {
            return true;
        }
        return false;
        }

    /// <summary>
    /// A character with no stat counts as alive.
    /// </summary>
    public bool IsAlive()
    {
        if (m_CharStat == null) return true;
        return m_CharStat.IsAlive();
    }

    public float HpScale()
    {
        return m_CharStat.HpScale();
    }

    /// <summary>
    /// Only enables fading; the direction comes from m_nFadeState, which callers set alongside.
    /// </summary>
    public void StartFade()
    {
        m_bFade = true;
    }

    public void FadeOut()
    {
        m_bFade = true;
        m_nFadeState = 0;
    }

    public void FadeIn()
    {
        m_bFade = true;
        m_nFadeState = 1;
    }

    /// <summary>
    /// Guard turns add up. State 998 waits 2 seconds then idles, and the guard effect is created
    /// once, parented to the character, and reused.
    /// </summary>
    public void Guard(int nTurn = 1)
    {
        m_nGuardTurn += nTurn;
        m_nState = 998;
        chStat.m_bCommandGuard = true;
        SceneManage.PlaySound("guardEffect");
        if (m_goGuardEffect == null)
        {
            m_goGuardEffect = (GameObject)Instantiate(Resources.Load("Battle_UI/guardEffect/gruad_effect"));
            m_goGuardEffect.transform.position = transform.position;
            m_goGuardEffect.transform.rotation = transform.rotation;
            m_goGuardEffect.transform.parent = transform;
            m_goGuardEffect.SetActive(true);
        }
        else
        {
            m_goGuardEffect.SetActive(true);
        }
    }
    /// <summary>
    /// Turns go down by one, and at zero or below the guard and its effect are switched off. Revive
    /// calls this, so a revived character starts unguarded.
    /// </summary>
    public void DropGuard()
    {
        --m_nGuardTurn;
        if (m_nGuardTurn <= 0)
        {
            m_nGuardTurn = 0;
            chStat.m_bCommandGuard = false;
            if (m_goGuardEffect != null) m_goGuardEffect.SetActive(false);
        }
    }

    /// <summary>
    /// State 999 holds ProcessChar idle while the effect loads. The chosen skill's turn is used,
    /// and the stun flags on the main and group targets are reset so each can be stunned once this
    /// command.
    /// </summary>
    public void CommandAttack(GameObject gTarget, int nAtkId = 0, bool bBurst = false)
    {
        m_nState = 999;
        ChangeColor(Color.white);
        m_nCommandUse = nAtkId;
        m_bEndAttack = false;
        m_GameSkill[m_nCommandUse].UseTurn();
        m_gTarget = gTarget;
        if (m_gTarget != null)
        {
            GameCharacter gtargetplayer = m_gTarget.GetComponent<GameCharacter>();
            if (gtargetplayer != null)
            {
                gtargetplayer.IsStunAlready = false;
            }
        }
        if (m_gTargets != null)
        {
            for (int i = 0; i < m_gTargets.Length; ++i)
            {
                if (m_gTargets[i] != null)
                {
                    m_gTargets[i].IsStunAlready = false;
                }
            }
        }
        PrepareSkillEffect();
    }

    /// <summary>
    /// Hit counters are reset for the new command. With no target, or nMoveToTarget 0, the attack
    /// plays in place. 1 runs to the target (state 1), 2 runs to the world origin (state 7), and 3
    /// starts the run-and-trigger state 5.
    /// </summary>
    internal void DoCommandAttack()
    {
        m_nCurrentHit = 0;
        m_nNumHitUse = -1;
        --m_nAttackPerturn;
        if (m_gTarget == null)
        {
            PlayAnimate(m_GameSkill[m_nCommandUse].AnimateUse);
            UseCinematicCamera();
            m_nState = 3;
        }
        else if (m_GameSkill[m_nCommandUse].nMoveToTarget == 1)
        {
            TurnTo(m_gTarget.transform.position);
            MovetoTarget(m_gTarget, GetMoveSpeed(), "Run");
            m_nState = 1;
        }
        else if (m_GameSkill[m_nCommandUse].nMoveToTarget == 2)
        {
            TurnTo(Vector3.zero);
            MovetoTarget(Vector3.zero, GetMoveSpeed(), "Run");
            m_nState = 7;
        }
        else if (m_GameSkill[m_nCommandUse].nMoveToTarget == 3)
        {
            TurnTo(m_gTarget.transform.position);
            PlayAnimate(m_GameSkill[m_nCommandUse].AnimateUse);
            m_nState = 5;
            UseCinematicCamera();
        }
        else
        {
            Vector3 vT = m_gTarget.transform.position;
            // Group attacks face a middle target chosen by count, as in UseSkillEffect.
            if (m_GameSkill[m_nCommandUse].target == GameSkill.TARGET._GROUP_FOE)
            {
                if (m_gTargets == null)
                {
                    vT = m_gTarget.transform.position;
                }
                else if (m_gTargets.Length == 5)
                {
                    vT = m_gTargets[2].transform.position;
                }
                else if (m_gTargets.Length == 4)
                {
                    vT = m_gTargets[1].transform.position;
                }
                else if (m_gTargets.Length == 3)
                {
                    vT = m_gTargets[2].transform.position;
                }
                else
                {
                    vT = m_gTarget.transform.position;
                }
            }

            TurnTo(vT);
            PlayAnimate(m_GameSkill[m_nCommandUse].AnimateUse);
            UseCinematicCamera();
            m_nState = 3;
        }
        if (m_GameSkill[m_nCommandUse].target == GameSkill.TARGET._SELF)
        {
            m_pSceneBattle.ShowTargetCursor(false);
        }
        // The map is dimmed for every clip except Skill_0.
        if (!getCurrentSkill().AnimateUse.Equals("Skill_0"))
        {
            m_gBattleMap.DimColor();
        }
    }
    /// <summary>
    /// Counts DoAttack, DoAttackGroup and DoShoot events in the clip playing now, at least 1. It
    /// runs on the first hit event, when the attack clip is playing.
    /// </summary>
    int GetNumHit()
    {
        int nCount = 0;
        AnimatorClipInfo[] myAnimatorClip = anim.GetCurrentAnimatorClipInfo(0);
        for (int i = 0; i < myAnimatorClip.Length; ++i)
        {
            AnimationEvent[] arrEvt = myAnimatorClip[i].clip.events;
            for (int j = 0; j < arrEvt.Length; ++j)
            {
                if (arrEvt[j].functionName.Equals("DoAttack")
                    || arrEvt[j].functionName.Equals("DoAttackGroup")
                    || arrEvt[j].functionName.Equals("DoShoot"))
                {
                    ++nCount;
                }
            }
        }
        if (nCount <= 0)
        {
            nCount = 1;
        }
        return nCount;
    }

    /// <summary>
    /// Hides other living enemies and the players whose m_fBurst is exactly 1, then makes sure this
    /// character is shown.
    /// </summary>
    internal void ShowOnlyMe()
    {
        if (m_pSceneBattle == null) return;
        foreach (GameCharacter gchar in m_pSceneBattle.AllEnemy)
        {
            if (gchar != this && gchar.IsAlive())
            {
                gchar.gameObject.SetActive(false);
            }
        }
        foreach (GameCharacter gchar in m_pSceneBattle.AllPlayer)
        {
            if (gchar != this && gchar.IsAlive() && gchar.chStat.m_fBurst == 1.0f)
            {
                gchar.gameObject.SetActive(false);
            }
        }
        gameObject.SetActive(true);
    }
    internal void ShowAll()
    {
        if (m_pSceneBattle == null) return;
        foreach (GameCharacter gchar in m_pSceneBattle.AllEnemy)
        {
            if (gchar.IsAlive())
            {

                gchar.gameObject.SetActive(true);
            }
        }
        foreach (GameCharacter gchar in m_pSceneBattle.AllPlayer)
        {
            if (gchar.IsAlive())
            {

                gchar.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Fades out and hides the HP bars, guard effects and auras of the same characters ShowOnlyMe
    /// hides.
    /// </summary>
    internal void ForceFadeOtherOut()
        {
        if (m_pSceneBattle == null) return;
        foreach (GameCharacter gchar in m_pSceneBattle.AllEnemy)
        {
            if (gchar != this && gchar.IsAlive())
            {
                gchar.StartFade();
                gchar.m_nFadeState = 0;
                if (gchar.m_HpBar != null) gchar.m_HpBar.ForceHide();
                if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(false);
                gchar.ShowAura(false);
            }
        }
        foreach (GameCharacter gchar in m_pSceneBattle.AllPlayer)
        {
            if (gchar != this && gchar.IsAlive() && gchar.chStat.m_fBurst == 1.0f)
            {
                gchar.StartFade();
                gchar.m_nFadeState = 0;
                if (gchar.m_HpBar != null) gchar.m_HpBar.ForceHide();
                if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(false);
                gchar.ShowAura(false);
            }
        }
    }
    internal void ForceFadeOtherIn()
    {
        if (m_pSceneBattle == null) return;
        foreach (GameCharacter gchar in m_pSceneBattle.AllEnemy)
        {
            if (gchar != this && gchar.IsAlive())
            {
                gchar.gameObject.SetActive(true);
                gchar.StartFade();
                gchar.m_nFadeState = 1;
                if (gchar.m_HpBar != null) gchar.m_HpBar.ForceShow();
                if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(true);
                gchar.ShowAura();
            }
        }
        foreach (GameCharacter gchar in m_pSceneBattle.AllPlayer)
        {
            if (gchar != this && gchar.IsAlive() && gchar.chStat.m_fBurst == 1.0f)
            {
                gchar.gameObject.SetActive(true);
                gchar.StartFade();
                gchar.m_nFadeState = 1;
                if (gchar.m_HpBar != null) gchar.m_HpBar.ForceShow();
                if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(true);
                gchar.ShowAura();
            }
        }
    }

    /// <summary>
    /// Depends on the current skill. A single-foe player attack fades the other players and every
    /// enemy but the target. A self skill fades everyone else. A group player attack fades the
    /// other players. Enemy attackers fade nobody for foe skills.
    /// </summary>
    internal void FadeOtherOut()
    {
        if (m_pSceneBattle == null) return;
        if (getCurrentSkill().target == GameSkill.TARGET._FOE)
        {
            if(m_bEnemy == false)
            {
                foreach (GameCharacter gchar in m_pSceneBattle.AllPlayer)
                {
                    if (gchar != this && gchar.IsAlive() && gchar.chStat.m_fBurst == 1.0f)
                    {
                        gchar.StartFade();
                        gchar.m_nFadeState = 0;
                        if (gchar.m_HpBar != null) gchar.m_HpBar.ForceHide();
                        if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(false);
                        gchar.ShowAura(false);
                    }
                }

                if (m_gTarget != null)
                {
                    foreach (GameCharacter gchar in m_pSceneBattle.AllEnemy)
                    {
                        if (gchar != m_gTarget.GetComponent<GameCharacter>() && gchar.IsAlive())
                        {
                            gchar.StartFade();
                            gchar.m_nFadeState = 0;
                            if (gchar.m_HpBar != null) gchar.m_HpBar.ForceHide();
                            if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(false);
                            gchar.ShowAura(false);
                        }
                    }
                }
            }
        }
        else if (getCurrentSkill().target == GameSkill.TARGET._SELF)
        {
            foreach (GameCharacter gchar in m_pSceneBattle.AllPlayer)
            {
                if (gchar != this && gchar.IsAlive())
                {
                    gchar.StartFade();
                    gchar.m_nFadeState = 0;
                    if (gchar.m_HpBar != null) gchar.m_HpBar.ForceHide();
                    if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(false);
                    gchar.ShowAura(false);
                }
            }
            foreach (GameCharacter gchar in m_pSceneBattle.AllEnemy)
            {
                if (gchar != this && gchar.IsAlive())
                {
                    gchar.StartFade();
                    gchar.m_nFadeState = 0;
                    if (gchar.m_HpBar != null) gchar.m_HpBar.ForceHide();
                    if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(false);
                    gchar.ShowAura(false);
                }
            }
        }
        else if (getCurrentSkill().target == GameSkill.TARGET._GROUP_FOE)
        {
            if (m_bEnemy == false)
            {
                foreach (GameCharacter gchar in m_pSceneBattle.AllPlayer)
                {
                    if (gchar != this && gchar.IsAlive())
                    {
                        gchar.StartFade();
                        gchar.m_nFadeState = 0;
                        if (gchar.m_HpBar != null) gchar.m_HpBar.ForceHide();
                        if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(false);
                        gchar.ShowAura(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Brings every living character back, including this one.
    /// </summary>
    void FadeOtherIn()
    {
        if (m_pSceneBattle == null) return;
        foreach (GameCharacter gchar in m_pSceneBattle.AllPlayer)
        {
            if (gchar.IsAlive())
            {
                gchar.gameObject.SetActive(true);
                gchar.StartFade();
                gchar.m_nFadeState = 1;
                if (gchar.m_HpBar != null) gchar.m_HpBar.ForceShow();
                if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(true);
                gchar.ShowAura();
            }
        }
        foreach (GameCharacter gchar in m_pSceneBattle.AllEnemy)
        {
            if (gchar.IsAlive())
            {
                gchar.gameObject.SetActive(true);
                gchar.StartFade();
                gchar.m_nFadeState = 1;
                if (gchar.m_HpBar != null) gchar.m_HpBar.ForceShow();
                if (gchar.chStat.m_bCommandGuard) gchar.m_goGuardEffect.SetActive(true);
                gchar.ShowAura();
            }
        }
    }
    /// <summary>
    /// Nothing happens outside a battle scene or with auras disabled. Inactive children are
    /// searched too, and the name list includes "aura " with a trailing space.
    /// </summary>
    internal void ShowAura(bool bShow = true)
    {
        if (m_pSceneBattle == null) return;
        if (m_pSceneBattle.m_bShowAura == false)
        {
            return;
        }
        foreach (Transform transChild in transform.GetComponentsInChildren<Transform>(true))
        {
            if (transChild.gameObject.name == "aura" || transChild.gameObject.name == "aura " || transChild.gameObject.name == "aura_n" || transChild.gameObject.name == "aura_j")
            {
                transChild.gameObject.SetActive(bShow);
            }
        }

    }

    public void RndNumAttack()
    {
        m_nNumAttack = 1;
    }

    public void RestoreSkill()
    {
        foreach (GameSkill a in m_GameSkill)
        {
            if (a != null)
            {
                a.RestoreTurn();
            }
        }

    }
    /// <summary>
    /// State 1 moves the colour toward the target for 0.7 seconds, state 0 then moves it back to
    /// white, and state -1 stops. Alpha always follows fAlpha so pulses do not undo a fade.
    /// </summary>
    void ProcessColorState()
    {
        if (m_nColorState == 1)
        {
            m_fColorProcessTime += Time.deltaTime;
            if (m_fColorProcessTime > 0.7f)
            {
                m_fColorProcessTime = 0;
                m_nColorState = 0;
            }
            else
            {
                GameUtil.MoveToLimitForTiny(ref m_OriginColor.r, m_TargetColor.r);
                GameUtil.MoveToLimitForTiny(ref m_OriginColor.g, m_TargetColor.g);
                GameUtil.MoveToLimitForTiny(ref m_OriginColor.b, m_TargetColor.b);
                m_OriginColor.a = fAlpha;
                ChangeColor(m_OriginColor);
            }
        }
        else if (m_nColorState == 0)
        {
            float fTargetRed = 1;
            float fTargetGreen = 1;
            float fTargetBlue = 1;
            GameUtil.MoveToLimitForTiny(ref m_OriginColor.r, fTargetRed);
            GameUtil.MoveToLimitForTiny(ref m_OriginColor.g, fTargetGreen);
            GameUtil.MoveToLimitForTiny(ref m_OriginColor.b, fTargetBlue);
            m_OriginColor.a = fAlpha;
            ChangeColor(m_OriginColor);
            if (m_OriginColor == Color.white) m_nColorState = -1;
        }
    }
    /// <summary>
    /// Every pulse starts over from white.
    /// </summary>
    internal void ChangeColorState(int nState, Color clChange)
    {
        m_nColorState = nState;
        m_fColorProcessTime = 0;
        m_TargetColor = clChange;
        m_OriginColor = Color.white;
    }
    /// <summary>
    /// Only "action" items have an effect. An arcane ItemUseAdditionX above 0 multiplies the
    /// healing, so HEAL 100 with 3 recovers 300, and the same value multiplies buff turns.
    /// </summary>
    public void UseItem(ItemSlot itm)
    {
        GameItemSkill gis = itm.ITEM.Skill(0);
        int nAddTurnEff = 1;
        if (gis == null) return;
        if (gis.Type.Equals("action"))
        {
            if (m_arcaneCardUse != null && (int)m_arcaneCardUse.ItemUseAdditionX > 0)
            {
                nAddTurnEff = m_arcaneCardUse.ItemUseAdditionX;
            }
            if (gis.HEAL > 0)
            {
                ChangeColorState(1, Color.green);
                int nn = gis.HEAL;
                if (m_arcaneCardUse != null && (int)m_arcaneCardUse.ItemUseAdditionX > 0)
                {
                    nn *= nAddTurnEff;
                }
                m_CharStat.RecoverHp(nn);
                ShowHealingText(this, "" + gis.HEAL);
            }
            if (gis.IsHasSkillEffect())
            {
                SkillEffect seff = gis.GetSkillEffect(0);
                if (seff.SKILLTYPE.Equals("buff") || seff.SKILLTYPE.Equals("debuff"))
                {
                    m_CharStat.AddBuffDebuffStat(seff, CurrentLevel, false, false, nAddTurnEff, false, false);
                }
                else if (seff.SKILLTYPE.Equals("immediate") && seff.IsSP_1Value("resurrect"))
                {
                    // A resurrect item calls Revive through Invoke after 0.5 seconds.
                    Invoke("Revive", 0.5f);
                }
            }
            if (itm.Effect != string.Empty)
            {
                Vector3 vPos = transform.position;
                vPos.y += m_EffectOffset;
                GameUtil.CorutineUse().StartCoroutine(ShowParticle("Effect/" + itm.Effect, vPos));
            }
        }
    }

    /// <summary>
    /// Clicks over UI are ignored. Outside edit mode the click is also blocked while a story is
    /// talking, loading, fading or a purchase or bonus dialog is busy. m_bMouseDown is consumed by
    /// IsTouch.
    /// </summary>
    private void OnMouseUpAsButton()
    {
        if (!m_bInteracable) return;
        if (EventSystem.current != null)
        {
            if (EventSystem.current.IsPointerOverGameObject()) return;
        }
        if (SceneEditScript.bEditMode)
        {
            if (m_CBClick != null) m_CBClick(this);
            m_bMouseDown = true;
        }
        if (StoryRuntime.Get().IsTalking() || CallService.Use(this).IsLoading() || SceneManage.m_bShowFadeIn || !SceneManage.m_bMainSceneInit || SceneManage.m_DailyBonusDlg != null || Purchase.IsPurchaseWorking()) return;

        if (m_CBClick != null) m_CBClick(this);
        m_bMouseDown = true;
    }
    bool IsOverKill()
    {
        return m_bOverKill;
    }
    bool IsLifeBreak()
    {
        return m_bLifeBreak;
    }
    /// <summary>
    /// A one-shot read: it returns true once per click, and never for the dead.
    /// </summary>
    public bool IsTouch()
    {
        if (IsAlive() == false)
        {
            return false;
        }
        if (m_bMouseDown == true)
        {
            m_bMouseDown = false;
            return true;
        }
        return false;
    }

    public void ChangeLayers(int nLayer)
    {
        ChangeLayersRecursively(transform, nLayer);
    }

    /// <summary>
    /// Sets the layer on the whole hierarchy, depth first.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, int nLayer)
    {
        trans.gameObject.layer = nLayer;
        for (int i = 0; i < trans.childCount; ++i)
        {
            Transform transChild = trans.GetChild(i);
            ChangeLayersRecursively(transChild, nLayer);
        }
    }  
    
    public void AddGuildBuff(GuildBuffData gbData)
    {
        m_guildBuffUse = gbData;
        m_guildBuffUse.AddBuffToHero(this);
    }

    /// <summary>
    /// The card is kept for later use by hit rate, item use, buff turns and Revive. The NotKeep
    /// form applies it without storing. A ReduceHp of 25 with max 2000 sets HP to 1500 and shows
    /// 500.
    /// </summary>
    public void EffectByArcaneCard(ArcaneCardData acData)
    {
        m_arcaneCardUse = acData;
        if (m_arcaneCardUse != null)
        {
            m_arcaneCardUse.AddBuffToHero(this);
        }
    }

    public void EffectByArcaneCardNotKeep(ArcaneCardData acData)
    {
        if (acData != null)
        {
            acData.AddBuffToHero(this);
            if ((int)acData.ReduceHp > 0)
            {
                int n = (int)(chStat.GetAllHPMAX() * ((int)acData.ReduceHp / 100.0f));
                chStat.SetHP(chStat.GetAllHPMAX() - n);
                ShowDamageText(this, n, false, string.Empty);
            }
        }
    }

    /// <summary>
    /// Checks animation clips and appends a report to strDBG: idle and run clips that do not loop
    /// are only noted, while the other rules fail the check. Die needs StartFade, hurt needs
    /// ToIdle2, a clip named exactly "bad" fails, and attack or DoBuff events need EndAttack or
    /// EndBuff in the same clip.
    /// </summary>
    public bool VerifyFile(ref string strDBG)
    {
        bool bPass = true;

        anim = GetComponent<Animator>();

        AnimationClip[] arrClip = anim.runtimeAnimatorController.animationClips;
        string strName = name.Replace("(clone)", string.Empty);
        strName = strName.Replace("(Clone)", string.Empty);
        strDBG += "======" + strName + "======\n";
        for (int i = 0; i < arrClip.Length; ++i)
        {
            AnimationEvent[] arrEV = arrClip[i].events;
            if (arrClip[i].name.ToLower().Contains("idle") || arrClip[i].name.ToLower().Contains("run"))
            {
                if (!arrClip[i].isLooping) strDBG += "\n" + arrClip[i].name + " NOT LOOP\n";
            }
            if (arrClip[i].name.ToLower().Contains("die") && !IsHaveEventKey(arrEV, "StartFade"))
            {
                bPass = false;
                strDBG += "\n" + arrClip[i].name + " No StartFade\n";
            }
            if (arrClip[i].name.ToLower().Contains("hurt") && !IsHaveEventKey(arrEV, "ToIdle2"))
            {
                bPass = false;
                strDBG += arrClip[i].name + "  no ToIdle2\n";
            }
            if (arrClip[i].name.ToLower().Contains("bad") && arrClip[i].name.Equals("bad"))
            {
                bPass = false;
                strDBG += arrClip[i].name + "  Should use Bad not bad\n";
            }
            bool bDoAttackDoAttackGroupExist = false;
            bool bDoBuffExist = false;
            for (int j = 0; j < arrEV.Length; ++j)
            {
                if (arrEV[j].functionName.Contains("edit") || arrEV[j].functionName.Contains("Edit"))
                {
                    strDBG += arrClip[i].name + " Have function for Editor\n";
                    bPass = false;
                }


                if (arrEV[j].functionName.Contains("PlaySoundA") || arrEV[j].functionName.ToLower().Contains("playsounda"))
                {
                    strDBG += arrClip[i].name + " Have a deplecate PlaySoundA\n";
                    bPass = false;
                }
                if (arrEV[j].functionName.Contains("getCurrentSkill"))
                {
                    strDBG += arrClip[i].name + "WTF getCurrentSkill\n";
                    bPass = false;
                }
                if (arrEV[j].functionName.Equals("DoAttack") || arrEV[j].functionName.Equals("DoAttackGroup") || arrEV[j].functionName.Equals("DoShoot"))
                {
                    bDoAttackDoAttackGroupExist = true;
                }
                if (arrEV[j].functionName.Equals("DoBuff"))
                {
                    bDoBuffExist = true;
                }
            }
            if (bDoAttackDoAttackGroupExist)
            {
                bool bEndAttackFound = false;
                for (int j = 0; j < arrEV.Length; ++j)
                {
                    if (arrEV[j].functionName.Equals("EndAttack"))
                    {
                        bEndAttackFound = true;
                    }
                }
                if (!bEndAttackFound)
                {
                    strDBG += arrClip[i].name + " Attack has No EndAttack\n";
                    bPass = false;
                }
            }
            if (bDoBuffExist)
            {
                bool bEndBuffFound = false;
                for (int j = 0; j < arrEV.Length; ++j)
                {
                    if (arrEV[j].functionName.Equals("EndBuff"))
                    {
                        bEndBuffFound = true;
                    }
                }
                if (!bEndBuffFound)
                {
                    strDBG += arrClip[i].name + " DoBuff has No EndBuff\n";
                    bPass = false;
                }
            }
        }
        if (bPass) strDBG += " PASSED\n";
        return bPass;
    }

    /// <summary>
    /// Exact, case-sensitive match on the event's function name.
    /// </summary>
    bool IsHaveEventKey(AnimationEvent[] arrEV, string str)
    {
        for (int i = 0; i < arrEV.Length; ++i)
        {
            if (arrEV[i].functionName.Equals(str)) return true;
        }
        return false;
    }
}
