/*
 * Shows one arcane card's details in a dialog. The caller instantiates the prefab and calls
 * SetArcaneCardData, which looks up the child text fields and card view, fills them from the data,
 * and wires both buttons to OnButtonClick. The stored card data is later handed to the hero-set
 * dialog.
 */
using UnityEngine;


public partial class LibArcaneDetailDialog : MonoBehaviour
{
    private void Start()
    {
       
    }

    private void Update()
    {
       
    }

    /// <summary>
    /// Must be called once after instantiation, because the back and hero buttons only respond once
    /// it has registered their callbacks.
    /// </summary>
    public void SetArcaneCardData(ArcaneCardData acData)
    {
        textArcaneName = transform.Find("arcane_info/text_arcane_name").GetComponent<TypogenicText>();
        textEffectDetail = transform.Find("arcane_info/text_effect_detail").GetComponent<TypogenicText>();
        textConditionDetail = transform.Find("arcane_info/text_condition_detail").GetComponent<TypogenicText>();
        textConditionType = transform.Find("arcane_info/text_condition_type").GetComponent<TypogenicText>();

        m_acItem = transform.Find("arcane_info/arcane_card").GetComponent<ArcaneListItem>();

        HudInput backButtonInput = transform.Find("backButton").GetComponent<HudInput>();
        backButtonInput.SetMouseUpCallback(OnButtonClick);

        HudInput canUseHeroInput = transform.Find("bt_hero_canuse").GetComponent<HudInput>();
        canUseHeroInput.SetMouseUpCallback(OnButtonClick);

        textConditionDetail.Text = acData.GetConditionText();
        textConditionType.Text = "(" + acData.GetConditionTypeText() + ")";

        textArcaneName.Text = acData.Title.ToUpper();
        textEffectDetail.Text = acData.Desc;

        m_acItem.SetData(acData, true, true);

        m_arcData = acData;

        // The hero button is shown only when GetHeroIDFromCondition returns a non-empty result.
        if (m_arcData.GetHeroIDFromCondition().Length == 0)
        {
            canUseHeroInput.gameObject.SetActive(false);
        }
        else
        {
            canUseHeroInput.gameObject.SetActive(true);
        }
    }

    private void OnButtonClick(GameObject go)
    {
        // Buttons are told apart by GameObject name, so renaming backButton or bt_hero_canuse in
        // the prefab leaves them without an action.
        if (go.name == "backButton")
        {
            Destroy(base.gameObject);
        }
        else if (go.name == "bt_hero_canuse")
        {
            GameObject go_dlgArcaneHeroSet = (GameObject)Instantiate(Resources.Load("UI/library/library_heroes_set"));
            m_dlgHeroSet = go_dlgArcaneHeroSet.GetComponent<DialogArcaneHeroSet>();
            m_dlgHeroSet.SetArcaneData(m_arcData);
        }
    }
}
