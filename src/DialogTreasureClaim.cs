/*
 * Dialog for claiming one star-reward chest on the current map. SetTreasureItem takes the map's
 * bonus data, the chest index and the player's star count, then sets the header, the state of the
 * get button and the gift icons. Start wires the close and get buttons to OnButtonClick. Get sends
 * ClaimStarTreasure with the current map ID, difficulty and chest ID. On a successful reply the
 * save is updated, the button state is refreshed and m_acOnClaim is invoked.
 */
using UnityEngine;
using System;
using LitJson;

public class DialogTreasureClaim : MonoBehaviour
{
    private HudInput m_btClose;
    private HudInput m_btGet;
    private int m_nChesId;
    private int m_nCurrentStar;
    private GameMap.Bonus m_bonus;
    /// <summary>
    /// -1 means not enough stars, 0 means claimable and 1 means already claimed. UpdateButtonClaim
    /// never sets -1 back once the state has moved from it.
    /// </summary>
    private int m_nGetState = -1;
    internal Action m_acOnClaim;

    private TypogenicText m_Textheader;

    void Start()
    {
        m_btClose = transform.Find("DLG/bt_claim_close").GetComponent<HudInput>();
        m_btGet = transform.Find("DLG/bt_get").GetComponent<HudInput>();
        m_btClose.SetMouseUpCallback(OnButtonClick);
        m_btGet.SetMouseUpCallback(OnButtonClick);
    }

    void Update()
    {

    }

    private void Exit()
    {
        Destroy(gameObject);
    }

    private void OnButtonClick(GameObject go)
    {
        if (go == m_btClose.gameObject)
        {
            Exit();
        }
        else if (go == m_btGet.gameObject)
        {
            // A press is ignored while a service call is loading.
            if (CallService.Use(null).IsLoading())
                return;
            GameMap gm = GamePlay.GetCurrentMap();
            // The IDs are sent as strings by concatenating them with an empty string.
            CallService.Use(null).ClaimStarTreasure(
                string.Empty + GamePlay.data.CurrentMapId,
                string.Empty + gm.m_nCurrentDifficult,
                string.Empty + m_nChesId,
                CBClaimStarTreasure);
        }
    }

    private void CBClaimStarTreasure(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader reader = new JsonReader(strResult);
            JsonData js = JsonMapper.ToObject(reader);
            // Any status other than "1" is dropped without a message.
            if (js["status"].ToString() == "1")
            {
                JsonData data = js["data"];
                GamePlay.data.UpdateGameSave(data, true);
                GameUtil.ShowMessageBox(GameUtil.TEXT("SUCCESS"), GameUtil.TEXT("area_map_claim_treasure"), null, "UI_12");
                // This checks the claim again against the updated save. If the chest now counts as
                // claimed, the claim bar shows and the get button is hidden.
                UpdateButtonClaim();
                SceneManage.PlaySound("stars1", false);
                if (m_acOnClaim != null)
                {
                    m_acOnClaim();
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }

    }

    private void UpdateButtonClaim()
    {
        if (GamePlay.data.Player.IsClaimedTreasure(m_bonus.TREASUREID(m_nChesId)))
        {
            m_nGetState = 1;
            transform.Find("DLG/claimbar").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("DLG/claimbar").gameObject.SetActive(false);
            // Example: a chest needing 10 stars with the player at 10 or more gives state 0, and
            // the button stays enabled. With 8 stars the state stays -1.
            if (m_nCurrentStar >= m_bonus.STAR(m_nChesId))
            {
                m_btGet.GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("CLAIM");
                m_nGetState = 0;
            }
            else
            {
                m_btGet.GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("CLAIM");
                m_btGet.GetComponentInChildren<TypogenicText>().RebuildMesh();
            }
        }

        // State -1 dims the get button with the disabled colour and turns it off, while state 0
        // leaves it as it is.
        if (m_nGetState == -1)
        {
            GameUtil.UpdateBtnSelected(m_btGet, GameUtil.colorDisable);
            m_btGet.m_bEnable = false;
        }
        else if (m_nGetState == 1)
        {
            m_btGet.gameObject.SetActive(false);
        }
    }

    internal void SetTreasureItem(GameMap.Bonus bonus, int nChestId, int nCurrentStar)
    {
        GiftJsonData[] giftjs = bonus.GIFT(nChestId);
        int nGiftcount = giftjs.Length;
        m_bonus = bonus;
        m_nChesId = nChestId;
        m_nCurrentStar = nCurrentStar;
        // The get button is looked up here as well, because this can run before Start.
        m_btGet = transform.Find("DLG/bt_get").GetComponent<HudInput>();
        m_Textheader = transform.Find("DLG/text_header").GetComponent<TypogenicText>();
        // Only chest indices 0, 1 and 2 get a header; any other index leaves the header text as it
        // was.
        if (nChestId == 0)
        {
            m_Textheader.Text = GameUtil.TEXT("Wooden Chest").ToUpper();
        }
        else if (nChestId == 1)
        {
            m_Textheader.Text = GameUtil.TEXT("Silver Chest").ToUpper();

        }
        else if (nChestId == 2)
        {
            m_Textheader.Text = GameUtil.TEXT("Golden Chest").ToUpper();
        }

        UpdateButtonClaim();
        Transform ttIconItem;
        // The icon group is chosen by gift count: fewer than 3 gifts use "items_3" with the spare
        // slots hidden, and otherwise "items_" plus the count is used, so 4 gifts use "items_4".
        if (nGiftcount < 3)
            ttIconItem = transform.Find("DLG/items_3");
        else
            ttIconItem = transform.Find("DLG/items_" + nGiftcount);
        for (int i = 0; i < ttIconItem.childCount; i++)
        {

            // A new GiftAllItemIcon is created for every child, but only visible slots are
            // initialised.
            GiftAllItemIcon icon = new GiftAllItemIcon();
            if (i < nGiftcount)
            {
                ttIconItem.GetChild(i).gameObject.SetActive(true);
                icon.Init(ttIconItem.GetChild(i), giftjs[i].Item(), true);
            }
            else
            {
                ttIconItem.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
