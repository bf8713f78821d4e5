/*
 * A list row that shows one detail image loaded from the "special_bundle" asset bundle, parented
 * under the row.
 */
using UnityEngine;

public class SpecialBundleDetailBar : GameListItem
{
    GameObject m_goDetailImg;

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
        return "SpecialBundleDetailBar_" + "";
    }

    public void Init(string strDetailImg)
    {
        // Destroys the previous image first, so calling Init again replaces it rather than
        // stacking copies.
        if (m_goDetailImg != null)
            Destroy(m_goDetailImg);

        GameObject goDetailImgLoad;
        goDetailImgLoad = (GameObject)ABLoader.Load("special_bundle", strDetailImg, typeof(GameObject));
        m_goDetailImg = Instantiate(goDetailImgLoad);

        m_goDetailImg.transform.parent = transform;
        Vector3 vLocalPos = Vector3.zero;
        // Placed 0.01 along the negative local z axis. Its layers are copied from the row so the
        // same camera renders it.
        vLocalPos.z -= 0.01f;
        m_goDetailImg.transform.localPosition = vLocalPos;
        m_goDetailImg.transform.localScale = Vector3.one;
        GameUtil.ChangeLayers(gameObject.layer, m_goDetailImg);
    }

    private void ChangeColor(float fAlpha)
    {
        GameUtil.UpdateBtnSelected(gameObject, fAlpha);
    }
}
