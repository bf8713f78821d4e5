/*
 * Popup that lists status bars. SetSpecialBundleItem stores the image name and close action,
 * copies the bundle's header sprite into DLG/title, and sets the bar count to nStatusMax before
 * InitItem. Each visible bar is given the image name and the current count. Destroying the popup,
 * as the close button does, invokes the close action.
 */
using UnityEngine;

public partial class SpecialBundleStatusList : GameListView 
{
    public SpecialBundleStatusList() { }
    protected override void SubStart ()
	{
        m_closeBtn = this.transform.Find("DLG/bt_close/bt_close").GetComponent<HudInput>();
        m_closeBtn.SetMouseUpCallback((GameObject go) => { Destroy(this.gameObject); });
    }
	
    void Update()
    {
        
    }

    void OnDestroy()
    {
        if (m_acOnClose != null)
        {
            m_acOnClose.Invoke();
        }
    }

    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
        {
            goList.gameObject.SetActive(false);
            return;
        }

        SpecialBundleStatusBar statusBar = goList.GetComponent<SpecialBundleStatusBar>();

        goList.gameObject.SetActive(true);
        statusBar.Init(m_strStatusImg,m_nStatusCurrent);
    }

    public override GameObject GetListItem()
    {
        GameObject goTarget = Instantiate(Resources.Load("UI/bundle/bundleStatus_item") as GameObject);

        return goTarget;
    }


    public void SetSpecialBundleItem(string strStatusImg, GameObject goTitle, System.Action acOnClose, int nStatusCurrent, int nStatusMax )
    {
        m_strStatusImg = strStatusImg;
        m_acOnClose = acOnClose;

        // A new object is built instead of moving goTitle, which stays in the bundle; only its
        // name, layer and sprite texture are copied.
        GameObject goDescriptionText = new GameObject();
        goDescriptionText.AddComponent<SpriteRenderer>();
        goDescriptionText.name = goTitle.name;
        goDescriptionText.layer = goTitle.layer;
        Sprite sprite = goTitle.GetComponent<SpriteRenderer>().sprite;

        Texture2D texture = sprite.texture;
        // The rect is shifted by the left and bottom padding and shrunk by the padding on every
        // side when the sprite is recreated from its texture.
        Vector4 padding = UnityEngine.Sprites.DataUtility.GetPadding(sprite);
        // For example, rect (10, 20, 100, 50) with padding (2, 3, 4, 5) gives (12, 23, 94, 42).
        Rect spriteRect = 
            new Rect(sprite.rect.x + padding.x,
                sprite.rect.y + padding.y,
                sprite.rect.width - padding.x - padding.z,
                sprite.rect.height - padding.y - padding.w);

        // The rebuilt sprite has a centered pivot and 100 pixels per unit.
        goDescriptionText.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, spriteRect, new Vector2(0.5f, 0.5f), 100);
        goDescriptionText.transform.parent = transform.Find("DLG/title");
        goDescriptionText.transform.localPosition = new Vector3(0, 0, 0);
        goDescriptionText.transform.localScale = new Vector3(1, 1, 1);

        m_nStatusCurrent = nStatusCurrent;
        // The bar count equals the maximum, so max 7 gives seven bars. It has to be set before
        // InitItem builds them.
        m_nDataCount = nStatusMax;
        InitItem(true);
    }




    void bcl(GameObject go)
    {
        Destroy(this.gameObject);
    }

}
