/*
 * Shows one arcane card in a detail popup. SetArcaneCardData is the entry point and must be called
 * right after the prefab is instantiated. It binds the child text fields and buttons, fills them
 * from the card, and keeps the card for later. Both buttons share OnButtonClick, which tells them
 * apart by GameObject name and either closes the popup or opens the hero-set dialog for the stored
 * card.
 */
using System;
using UnityEngine;

public class LibArcaneDetailDialog : MonoBehaviour {

    private TypogenicText textArcaneName;
    private TypogenicText textEffectDetail;
    private TypogenicText textConditionDetail;
    private TypogenicText textConditionType;
    private ArcaneListItem m_acItem;

    private DialogArcaneHeroSet m_dlgHeroSet;

    private ArcaneCardData m_arcData;
    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

    public void SetArcaneCardData(ArcaneCardData acData)
    {
        
        // Child lookups happen here rather than in Start, so the fields are ready in the same
        // frame the caller passes data in; each of these paths must exist in the prefab.
        textArcaneName = transform.Find("arcane_info/text_arcane_name").GetComponent<TypogenicText>();
        textEffectDetail = transform.Find("arcane_info/text_effect_detail").GetComponent<TypogenicText>();
        textConditionDetail = transform.Find("arcane_info/text_condition_detail").GetComponent<TypogenicText>(); ;
        textConditionType = transform.Find("arcane_info/text_condition_type").GetComponent<TypogenicText>(); ;
        m_acItem = transform.Find("arcane_info/arcane_card").GetComponent<ArcaneListItem>();

        transform.Find("backButton").GetComponent<HudInput>().SetMouseUpCallback(OnButtonClick);
        HudInput bt_hero_canuse = transform.Find("bt_hero_canuse").GetComponent<HudInput>();
        bt_hero_canuse.SetMouseUpCallback(OnButtonClick);

        textConditionDetail.Text = acData.GetConditionText();
        textConditionType.Text = '(' + acData.GetConditionTypeText() + ')';
        textArcaneName.Text = acData.Title.ToUpper();
        textEffectDetail.Text = acData.Desc;
        
        m_acItem.SetData(acData,true,true);
        m_arcData = acData;

        // The hero button is shown only when the card's condition names at least one hero ID; an
        // empty array hides it.
        if(m_arcData.GetHeroIDFromCondition().Length == 0)
        {
            bt_hero_canuse.gameObject.SetActive(false);
        }
        else
        {
            bt_hero_canuse.gameObject.SetActive(true);
        }
    }

    void OnButtonClick(GameObject go)
    {

        if (go.name == "backButton")
        {
            // Once the popup is destroyed, the list view's reference to it reads as null, and that
            // turns list dragging back on.
            Destroy(gameObject);
        }
        else if(go.name == "bt_hero_canuse")
        {
            // The hero-set dialog opens on top, and this popup stays alive underneath it.
            GameObject goHero = (GameObject)Instantiate(Resources.Load("UI/library/library_heroes_set"));
            m_dlgHeroSet = goHero.GetComponent<DialogArcaneHeroSet>();
            m_dlgHeroSet.SetArcaneData(m_arcData);
        }
    }
}
