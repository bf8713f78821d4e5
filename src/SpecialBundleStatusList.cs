/*
 * Status popup opened from a SpecialBundleItem. SetSpecialBundleItem copies the item's header
 * sprite into the popup title, sets the step count and builds the list, whose
 * SpecialBundleStatusBar slots UpdateListItem fills. Destroying the popup through its close button
 * calls m_acOnClose, so the owning item can release its drag lock.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialBundleStatusList : GameListView
{
    HudInput m_closeBtn;
    List<ShopItem> m_listShop;
    internal System.Action m_acOnClose;

    string m_strStatusImg;
    int m_nStatusCurrent;

    protected override void SubStart()
    {
        m_closeBtn = transform.Find("DLG/bt_close/bt_close").GetComponent<HudInput>();
        m_closeBtn.SetMouseUpCallback((GameObject go) =>
        {
            GameObject.Destroy(gameObject);
        });
    }

    void Update()
    {

    }

    void OnDestroy()
    {
        if (m_acOnClose != null)
        {
            m_acOnClose();
        }
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Slots at or beyond nStatusMax are hidden.
        if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        SpecialBundleStatusBar sbsb = goList.GetComponent<SpecialBundleStatusBar>();
        goList.gameObject.SetActive(true);

        sbsb.Init(m_strStatusImg, m_nStatusCurrent);
    }


    public override GameObject GetListItem()
    {
        GameObject goResource = (GameObject)Resources.Load("UI/bundle/bundleStatus_item");
        GameObject goBundle = Instantiate(goResource);
        return goBundle;
    }



    /// <summary>
    /// m_strStatusImg and m_nStatusCurrent must be set before InitItem, because UpdateListItem
    /// reads them while the list fills. goTitle must carry a SpriteRenderer.
    /// </summary>
    public void SetSpecialBundleItem(string strStatusImg, GameObject goTitle, System.Action acOnClose, int nStatusCurrent, int nStatusMax)
    {
        m_strStatusImg = strStatusImg;
        m_acOnClose = acOnClose;

        // The header is copied into a new object instead of being moved, so the bundle item keeps
        // its own header.
        GameObject goTitleImg = new GameObject();
        goTitleImg.AddComponent<SpriteRenderer>();
        goTitleImg.name = goTitle.name;
        goTitleImg.layer = goTitle.layer;

        Sprite sprTitle = goTitle.GetComponent<SpriteRenderer>().sprite;
        Texture2D tex2dTitle = sprTitle.texture;

        Vector4 vPadding = UnityEngine.Sprites.DataUtility.GetPadding(sprTitle);

        // Cuts the sprite rect without its packing padding on each side, so the copied title
        // matches the original sprite's drawn part.
        float fX = sprTitle.rect.x + vPadding.x;
        float fY = sprTitle.rect.y + vPadding.y;
        // E.g. a 200-wide rect with 4 left and 6 right padding gives a width of 190.
        float fW = sprTitle.rect.width - vPadding.x - vPadding.z;
        float fH = sprTitle.rect.height - vPadding.y - vPadding.w;
        Rect rn = new Rect(fX, fY, fW, fH);
        // Pivot at the centre, 100 pixels per unit.
        goTitleImg.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex2dTitle, rn, new Vector2(0.5f, 0.5f), 100);


        goTitleImg.transform.parent = transform.Find("DLG/title");
        goTitleImg.transform.localPosition = new Vector3(0f, 0f, 0f);
        goTitleImg.transform.localScale = new Vector3(1f, 1f, 1f);


        m_nStatusCurrent = nStatusCurrent;
        // nStatusMax becomes the number of list slots, one per step.
        m_nDataCount = nStatusMax;

        InitItem(true);
    }
}
