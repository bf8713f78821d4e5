/*
 * Shows the hero selected in a hero list as a 3D model, alongside its level, HP, speed, name and
 * experience gauge. Start records the placement of the placeholder hercules child, removes it and
 * fills in the panel. After that, Update calls ChangeData every frame, and ChangeData rebuilds the
 * model and labels only when the list's selected slot differs from the cached one. Hide and Show
 * toggle the whole object.
 */
using UnityEngine;
using System;
using SPELLMON.JsonAccess;


public partial class PrepareAppearance : MonoBehaviour
{
    void Start()
    {
        // The placeholder only marks where models go. Every spawned model reuses its position,
        // rotation, scale and layer, so these are copied out before the placeholder is destroyed.
        m_vPosModel = transform.Find("hercules").position;
        m_Quaternion = transform.Find("hercules").rotation;
        m_vModelScale = transform.Find("hercules").localScale;
        m_nLayer = transform.Find("hercules").gameObject.layer;
        GameObject.Destroy(transform.Find("hercules").gameObject);

        m_TextLV = transform.Find("InfoDialog/TextValue/TextLV").GetComponent<TypogenicText>();
        m_TextHP = transform.Find("InfoDialog/TextValue/TextHP").GetComponent<TypogenicText>();
        m_TextATK = transform.Find("InfoDialog/TextValue/TextATK").GetComponent<TypogenicText>();
        m_TextDEF = transform.Find("InfoDialog/TextValue/TextDEF").GetComponent<TypogenicText>();
        m_TextSPD = transform.Find("InfoDialog/TextValue/TextSPD").GetComponent<TypogenicText>();
        m_TextCrirate = transform.Find("InfoDialog/TextValue/TextCriRate").GetComponent<TypogenicText>();
        m_LVGuage = transform.Find("InfoDialog/expBG").GetComponent<Guage>();
        m_TextHeroName = transform.Find("TextHeroName").GetComponent<TypogenicText>();

        ChangeData();

        m_nState = 0;
    }

    void Update()
    {
        ChangeData();        
    }

    void ChangeData()
    {
        // m_nCurrentSlotId caches the slot that is already shown, so the per-frame call does
        // nothing until the selection changes.
        if (m_nCurrentSlotId != m_HeroList.CurrentSlotId)
        {
            CharacterSlot charSlot = GamePlay.data.CharList.CharFromSlot(m_HeroList.CurrentSlotId);

            // If the slot has no character, the cached id stays unchanged, so the lookup repeats
            // every frame until a character is found.
            if (charSlot != null)
            {
                m_CharSlot = charSlot;

                // The previous model is destroyed before the new one is fetched, so models do not
                // pile up under this object as the selection changes.
                if (m_Model != null)
                {
                    GameObject.Destroy(m_Model.gameObject);
                }

                m_nCurrentSlotId = m_HeroList.CurrentSlotId;                
                m_Model = GamePlay.data.CharList.GetModel(m_HeroList.CurrentSlotId);
                m_Model.transform.parent = transform;
                m_Model.transform.position = m_vPosModel;
                m_Model.transform.localScale = m_vModelScale;
                m_Model.transform.rotation = m_Quaternion;
                m_Model.ChangeLayers(m_nLayer);
                m_TextLV.Text = string.Empty + m_CharSlot.m_nLevel;
                m_TextHP.Text = string.Empty + m_CharSlot.ChStat.HPMAX;
                m_TextSPD.Text = string.Empty + m_CharSlot.ChStat.SPEED;
                m_TextHeroName.Text = m_CharSlot.UnitName.ToUpper();
                // The gauge is filled as current experience out of the amount NextExp returns for
                // the slot's character.
                m_LVGuage.m_fValue = (int)charSlot.m_nExp;
                m_LVGuage.m_fMaxValue = charSlot.NextExp();
            }   
        }
    }

    void OnPreRender()
    {
        m_nState = 0;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
