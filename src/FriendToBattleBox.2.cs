/*
 * Shows the player's friends as a one-column scrolling list for picking a battle partner. SubStart
 * wires the close button and requests the friend list; the reply callback parses it and hands its
 * friend object to UpdateIcon, which stores it and sizes the list, and the base view then fills
 * each row through UpdateListItem from that stored array.
 */
using UnityEngine;
using LitJson;

public partial class FriendToBattleBox : GameListView
{

    // Use this for initialization

    protected override void SubStart()
    {
        // Nothing is wired or requested until the asset loader reports ready, so the box stays
        // inert otherwise.
        if (ABLoader.IsReady())
        {
            m_btClose = transform.Find("bt_close").GetComponent<HudInput>();
            m_btClose.SetMouseUpCallback(CBCloseClick);
            CallService.Use(this).FriendList(CBFriendList, "friend_to_battle");
        }
    }


    public override void UpdateListItem(GameListItem goList)
    {
        // ItemId indexes the stored friend array, and rows outside 0 to count-1 are hidden instead
        // of bound.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);

            JsonData jsName = null;
            jsName = m_jsUSe["friend_to_battle"];
            goList.GetComponent<FriendToBattleBar>().InitData(jsName[goList.ItemId]);
            goList.GetComponent<FriendToBattleBar>().m_CBClick = m_CBSelectFriend;
            goList.GetComponent<HudInput>().m_bEnable = true;
        }
    }
    public override GameObject GetListItem()
    {
        GameObject go;
        go = GameObject.Instantiate<GameObject>((GameObject)Resources.Load("UI/prepareBattle/friend_to_battle_bar"));
        return go;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void CBCloseClick(GameObject go)
    {
        // Closing is ignored while a server request is still loading.
        if (!CallService.Use(this).IsLoading())
            Destroy(gameObject);
    }
    private void CBFriendList(bool bAccess, string strResult)
    {

        if (bAccess == true)
        {
            JsonReader js_reader = new JsonReader(strResult);
            JsonData data = JsonMapper.ToObject(js_reader);
            string userStatusStr = data["status"].ToString();

            // Only status "1" fills the list; any other status leaves it unchanged and shows no
            // message.
            if (userStatusStr == "1")
            {
                JsonData arrPlayer = data["data"];
                UpdateIcon(arrPlayer["friend"]);
            }
        }
        else
            //Alert to player.
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
    }


    public void UpdateIcon(JsonData jsDat)
    {   
        m_jsUSe = jsDat;
        // The row count comes from the friend_to_battle array inside the stored object, the same
        // key UpdateListItem reads rows from.
        m_nNumFriend = m_jsUSe["friend_to_battle"].Count;
        int nNum = m_nNumFriend;
        m_nDataCount = nNum;
        m_nNumColInRow = 1;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
        InitItem(true);

    }
}
