/// <summary>
/// QuestNoti holds finished-quest ids and a count read from JSON, clearing and refilling its list
/// on each Load. PackageOffer is a lazily created shared instance reached through Obj. Its Load
/// fills parallel shop_id and img arrays when the JSON has shop_id, keeping the old arrays
/// otherwise, and reads img at the same indexes. SetTypeOffer with 0 or more makes IsHasPackage
/// true, with -1 meaning none. GetShopItem returns the first BrivaNiaShop package offer whose
/// SHOP_ID contains shop_id[nId], or null. It and the index accessors need Load to have run and nId
/// to lie within the arrays.
/// </summary>
public class QuestNoti
{
    public System.Collections.Generic.List<string> just_finish;   // สำเร็จ
    public int num; 

    public QuestNoti()
    {
    }

    public void Load(LitJson.JsonData js)
    {
        LitJson.JsonData data = js["just_finish"];
        if (this.just_finish == null)
        {
            this.just_finish = new System.Collections.Generic.List<string>();
        }
        else
        {
            this.just_finish.Clear();
        }
        for (int i = 0; i < data.Count; i++)
        {
            this.just_finish.Add(data[i].ToString());
        }
        this.num = (int)js["num"];
    }
}

public class PackageOffer
{
    private string[] shop_id;

    private string[] shop_img;

    private int m_nType = -1;

    private static PackageOffer pOffer;

    public PackageOffer()
    {
    }

    public static PackageOffer Obj
    {
        get
        {
            if (pOffer == null)
            {
                pOffer = new PackageOffer();
            }
            return pOffer;
        }
        set
        {
            pOffer = value;
        }
    }

    public void Load(LitJson.JsonData js)
    {
        if (GameUtil.JsonDataContainsKey(js, "shop_id"))
        {
            LitJson.JsonData jsShopId = js["shop_id"];
            LitJson.JsonData jsImg = js["img"];
            int nCount = jsShopId.Count;
            this.shop_id = new string[nCount];
            this.shop_img = new string[nCount];
            for (int i = 0; i < nCount; i++)
            {
                this.shop_id[i] = jsShopId[i].ToString();
                this.shop_img[i] = jsImg[i].ToString();
            }
        }
    }

    public void SetTypeOffer(int nType)
    {
        this.m_nType = nType;
    }

    public bool IsHasPackage()
    {
        return this.m_nType > -1;
    }

    public ShopItem GetShopItem(int nId)
    {
        int count = BrivaNiaShop.Get().m_listPackageOffer.Count;
        for (int i = 0; i < count; i++)
        {
            if (BrivaNiaShop.Get().m_listPackageOffer[i].SHOP_ID.Contains(this.shop_id[nId]))
            {
                return BrivaNiaShop.Get().m_listPackageOffer[i];
            }
        }
        return null;
    }

    public string ShopID(int nId)
    {
        return this.shop_id[nId];
    }

    public string ShopIMG(int nId)
    {
        return this.shop_img[nId];
    }
}
