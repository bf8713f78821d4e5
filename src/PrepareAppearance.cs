/*
 * Shows the hero picked in m_HeroList as a 3D model next to its stats. In Start it copies
 * position, rotation, scale and layer from the placeholder "hercules" child, destroys that child,
 * and gives each new model the same placement. ChangeData runs every frame but rebuilds only when
 * the selected slot id differs from the one shown.
 */
using UnityEngine;

public class PrepareAppearance : MonoBehaviour
{
    Vector3 m_vPosModel;
    Vector3 m_vModelScale;
    Quaternion m_Quaternion;
    int m_nCurrentSlotId = -1;
    int m_nLayer;

    /// <summary>
    /// Must be assigned before Start, because ChangeData reads CurrentSlotId on the first frame.
    /// </summary>
    internal PrepareHeroList m_HeroList;

    private GameCharacter m_Model;

    private TypogenicText m_TextHeroName;
    private TypogenicText m_TextLV;
    private TypogenicText m_TextHP;
    private TypogenicText m_TextATK;
    private TypogenicText m_TextDEF;
    private TypogenicText m_TextSPD;
    private TypogenicText m_TextCrirate;

    private CharacterSlot m_CharSlot;

    int m_nState = -1;

    Guage m_LVGuage;
    // Use this for initialization
    void Start()
    {
        m_vPosModel = transform.Find("hercules").position;
        m_Quaternion = transform.Find("hercules").rotation;
        m_vModelScale = transform.Find("hercules").localScale;
        m_nLayer = transform.Find("hercules").transform.gameObject.layer;
        Destroy(transform.Find("hercules").transform.gameObject);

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

    // Update is called once per frame
    void Update()
    {
        ChangeData();
    }

    private void ChangeData()
    {
        // If the selected slot holds no character, m_nCurrentSlotId is left unchanged, so the same
        // slot is tried again on the next frame while the old model stays visible.
        if (m_nCurrentSlotId != m_HeroList.CurrentSlotId)
        {
            CharacterSlot charSlot = GamePlay.data.CharList.CharFromSlot(m_HeroList.CurrentSlotId);

            if (charSlot != null)
            {
                m_CharSlot = charSlot;

                // The previous model is destroyed before the new one is created, so only one model
                // is ever a child of this object.
                if (m_Model != null)
                    Destroy(m_Model.gameObject);

                m_nCurrentSlotId = m_HeroList.CurrentSlotId;
                m_Model = GamePlay.data.CharList.GetModel(m_HeroList.CurrentSlotId);
                m_Model.transform.parent = this.transform;
                m_Model.transform.position = m_vPosModel;
                m_Model.transform.localScale = m_vModelScale;
                m_Model.transform.rotation = m_Quaternion;
                m_Model.ChangeLayers(m_nLayer);

                m_TextLV.Text = "" + m_CharSlot.m_nLevel;
                m_TextHP.Text = "" + m_CharSlot.ChStat.HPMAX;
                m_TextSPD.Text = "" + m_CharSlot.ChStat.SPEED;
                m_TextHeroName.Text = "" + m_CharSlot.UnitName.ToUpper();

                // The gauge runs from the current exp toward NextExp; for example, 40 of 100 exp
                // fills it to 0.4.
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
        this.gameObject.SetActive(false);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }
}
