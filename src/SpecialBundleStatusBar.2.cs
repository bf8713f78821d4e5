/*
 * Shows one bar in the status popup. Init replaces any earlier image with the prefab named by
 * strStatusImg, "_" and ItemId+1, taken from "special_bundle". It then shows "BG/text_clear" when
 * nStatusCurrent is greater than ItemId: with current 2, bars 0 and 1 are clear and bar 2 is not.
 */
using UnityEngine;


public partial class SpecialBundleStatusBar : GameListItem 
{
    public SpecialBundleStatusBar()
    {
      
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public override string GetName()
    {
        return "SpecialBundleStatusBar_";
    }

    public void Init(string strStatusImg, int nStatusCurrent)
    {
        if (m_goStatusImg != null) Destroy(m_goStatusImg);
        // Image names are numbered from 1: ItemId 0 loads the "_1" image.
        GameObject goTarget = (GameObject)ABLoader.Load("special_bundle", strStatusImg + "_" + (ItemId + 1), typeof(GameObject));
        m_goStatusImg = (GameObject)Instantiate(goTarget);

        m_goStatusImg.transform.parent = this.transform;

        Vector3 targetpos = Vector3.zero;
        targetpos.z -= 0.01f;

        m_goStatusImg.transform.localPosition = targetpos;
        m_goStatusImg.transform.localScale = Vector3.one;

        GameUtil.ChangeLayers(gameObject.layer, m_goStatusImg);

        if (nStatusCurrent > ItemId)
        {
            m_goStatusImg.transform.Find("BG/text_clear").gameObject.SetActive(true);
        }
        else
        {
            m_goStatusImg.transform.Find("BG/text_clear").gameObject.SetActive(false);
        }
    }
}
