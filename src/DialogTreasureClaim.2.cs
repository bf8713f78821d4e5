/*
 * Popup for a map star-treasure chest. SetTreasureItem stores the bonus, chest id and current star
 * count, titles the chest, sets the claim button state and fills the gift slots. Start wires the
 * close and get buttons to OnButtonClick. Get sends ClaimStarTreasure with the current map id, its
 * difficulty and the chest id. A reply with status "1" is merged into the save, confirmed with a
 * message and sound, and followed by a recheck of the button and a call to m_acOnClaim.
 */
using LitJson;
using UnityEngine;

public partial class DialogTreasureClaim : MonoBehaviour
{
    
    // Use this for initialization
    void Start()
    {
        m_btClose = transform.Find("DLG/bt_claim_close").GetComponent<HudInput>();
        m_btGet = transform.Find("DLG/bt_get").GetComponent<HudInput>();

        m_btClose.SetMouseUpCallback(OnButtonClick);
        m_btGet.SetMouseUpCallback(OnButtonClick);
    }

    // Update is called once per frame
    void Update()
    {

    }


    void Exit()
    {
        Destroy(this.gameObject);
    }

    void OnButtonClick(GameObject go)
    {
        // The handler tells the two buttons apart by comparing the clicked object with each
        // button's own GameObject.
        if (go == m_btClose.gameObject)
        {
            Exit();
        }
        else if (go == m_btGet.gameObject)
        {

            // A claim is ignored while another request is loading, so repeated taps do not send
            // duplicate claims.
            if (!CallService.Use(null).IsLoading())
            {
                GameMap currentMap = GamePlay.GetCurrentMap();
                CallService.Use(null).ClaimStarTreasure("" + GamePlay.data.CurrentMapId,
                                        "" + currentMap.m_nCurrentDifficult,
                                           "" + m_nChesId,
                                           CBClaimStarTreasure);
            }
            
        }
    }

    void CBClaimStarTreasure(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader r = new JsonReader(strResult);
            JsonData js = JsonMapper.ToObject(r);
            // A reply whose status is not "1" has no visible effect; only a failed server call
            // shows the error box.
            if (js["status"].ToString() == "1")
            {
                JsonData data = js["data"];
                GamePlay.data.UpdateGameSave(data, true);

                GameUtil.ShowMessageBox(GameUtil.TEXT("SUCCESS"), GameUtil.TEXT("area_map_claim_treasure"), null, "UI_12");

                // The recheck comes after the save update, so the chest now reads as claimed, the
                // claim bar shows and the button is hidden.
                UpdateButtonClaim();
                SceneManage.PlaySound("stars1");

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

    void UpdateButtonClaim()
    {
        // The claimed flag comes from the player's save, keyed by the bonus's treasure id for this
        // chest.
        if (GamePlay.data.Player.IsClaimedTreasure(m_bonus.TREASUREID(m_nChesId)))
        {
            m_nGetState = 1;
            transform.Find("DLG/claimbar").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("DLG/claimbar").gameObject.SetActive(false);
            // With enough stars the state becomes 0 and the button reads CLAIM. With too few stars
            // the label is also CLAIM, but m_nGetState keeps its earlier value.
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

        // State -1 greys out and disables the button, state 1 hides it, and state 0 leaves it as
        // it is.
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
        GiftJsonData[] gift = bonus.GIFT(nChestId);
        int nGiftCount = gift.Length;
        this.m_bonus = bonus;
        this.m_nChesId = nChestId;
        this.m_nCurrentStar = nCurrentStar;
        m_btGet = transform.Find("DLG/bt_get").GetComponent<HudInput>();
        m_Textheader = transform.Find("DLG/text_header").GetComponent<TypogenicText>();
        // Only chest ids 0, 1 and 2 get a header; any other id keeps the header text the dialog
        // already had.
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

        Transform tr;
        // The slot group is chosen by gift count. Fewer than three gifts use items_3; otherwise a
        // group named items_N must exist, so 5 gifts use items_5. Children without a gift are
        // hidden.
        if (nGiftCount < 3)
        {
             tr = transform.Find("DLG/items_3");
        }
        else
        { 
             tr = transform.Find("DLG/items_" + nGiftCount);
        }

        for (int i = 0; i < tr.childCount; i++)
        {
            // A new GiftAllItemIcon is made for each child, and only children that have a gift are
            // initialised with it.
            GiftAllItemIcon giftAllItem = new GiftAllItemIcon();

            if (i < nGiftCount)
            {
                tr.GetChild(i).gameObject.SetActive(true);
                giftAllItem.Init(tr.GetChild(i), gift[i].Item(), true);
            }
            else
            {
                //아이템이 없으면 슬롯을 야간다.
                tr.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
