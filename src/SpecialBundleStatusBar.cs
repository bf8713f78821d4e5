/*
 * One progress step in the status popup: Init loads the step's own prefab from the
 * "special_bundle" bundle and shows a clear label when the current count has passed this step.
 */
using UnityEngine;

public class SpecialBundleStatusBar : GameListItem
{
    GameObject m_goStatusImg = null;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override string GetName()
    {
        return "SpecialBundleStatusBar_";
    }

    public void Init(string strStatusImg, int nStatusCurrent)
    {
        if (m_goStatusImg != null)
        {
            GameObject.Destroy(m_goStatusImg);
        }
        // Steps are numbered from 1, so ItemId 0 with "pack_status" loads "pack_status_1".
        GameObject goResource = (GameObject)ABLoader.Load("special_bundle", strStatusImg + "_" + (this.ItemId + 1), typeof(GameObject));
        m_goStatusImg = Instantiate(goResource);


        m_goStatusImg.transform.parent = transform;
        Vector3 vLocalPos = Vector3.zero;
        vLocalPos.z += -0.01f;
        m_goStatusImg.transform.localPosition = vLocalPos;
        m_goStatusImg.transform.localScale = Vector3.one;
        GameUtil.ChangeLayers(gameObject.layer, m_goStatusImg);

        // With nStatusCurrent 2, the steps at ItemId 0 and 1 show the clear label and the rest
        // hide it.
        if (nStatusCurrent > this.ItemId)
        {
            m_goStatusImg.transform.Find("BG/text_clear").gameObject.SetActive(true);
        }
        else
        {
            m_goStatusImg.transform.Find("BG/text_clear").gameObject.SetActive(false);
        }
    }
}
