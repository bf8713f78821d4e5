/*
 * Holds one drop entry read from JSON, an item id and a percent chance, and resolves the id to
 * item data on request; a percent that is not an integer becomes 1.
 */
using System;

/// <summary>
/// Item drop for this map
/// </summary>
public class ItemDrop
{
    private string strItmId;
    private int nChance;

    public ItemDrop(LitJson.JsonData jsDat)
    {
        strItmId = jsDat["id"].ToString();
        bool bChk = Int32.TryParse(jsDat["percent"].ToString(), out nChance);

        if (!bChk)
            nChance = 1;
    }

    public GameItemData GetGameItemData()
    {
        return HeroDataBase.Item(strItmId);
    }
}
