/*
 * Opens item chests through server requests and shows what came out. The single and open-all paths
 * send the stored item id, parse the JSON reply, and on status "1" update the save data. They then
 * run the player's equipped-item check coroutine, whose completion callback shows either one chest
 * effect or the open-all display and then invokes the optional callback. The guild variants first
 * fetch the player's guild info and open only when the player is in a guild whose inventory is not
 * full. The single-chest effect comes from the "itemchest" asset bundle, which is loaded when
 * needed and unloaded after the player confirms the displayed chest.
 */
using UnityEngine;
using System.Collections;
using LitJson;
public class RandomChestSystem : MonoBehaviour {        
    /// <summary>
    /// Chest item id sent with every open request and passed on to the single-chest display; set it
    /// through ItemId before opening.
    /// </summary>
    string              m_strItmId;                    
    System.Action       m_CBOpenChest;
    /// <summary>
    /// Static, so every instance shares it; null means the single-chest prefab still has to be
    /// loaded. showAllChest also stores its spawned display here, so after an open-all it is no
    /// longer null.
    /// </summary>
    static GameObject   ChestDisplayEffect;
    /// <summary>
    /// Item id taken from the "rand_item" field of the last single-open reply and handed to the
    /// chest display.
    /// </summary>
    string m_strRandItemId;
    /// <summary>
    /// The "result" node of the last open-all reply, kept until the equipped check finishes and
    /// showAllChest consumes it.
    /// </summary>
    JsonData   jsAllChestResult;

    public string ItemId            { set { m_strItmId = value; } get { return m_strItmId; } }

    void Start () {}     
    void Update () {}                                                                            								
    /// <summary>
    /// The false flag asks the server to open one chest; the reply goes to CBOpenChestDone.
    /// </summary>
    public void OpenChest() { CallService.Use(this).OpenChest( CBOpenChestDone, m_strItmId, false); }              
    
    /// <summary>
    /// Requests guild info before opening; CBGuildGetGuildInfo calls OpenChest only when the checks
    /// pass.
    /// </summary>
    public void OpenGuildChest() { CallService.Use(this).GetGuildMyInfo(CBGuildGetGuildInfo); }
    /// <summary>
    /// The true flag asks the server to open every chest of this item id; the reply goes to
    /// CBOpenAllChestDone.
    /// </summary>
    public void OpenAllChest() { CallService.Use(this).OpenChest(CBOpenAllChestDone, m_strItmId , true); }

    public void OpenAllGuildChest() { CallService.Use(this).GetGuildMyInfo(CBGuildGetGuildInfoAll); }          

    public void SetOpenChestCallback( System.Action cbOpenChest)            {   m_CBOpenChest    = cbOpenChest;  }

    /// <summary>
    /// If the bundle is not registered yet, it prepares it, waits frame by frame until the download
    /// is done, registers it and loads the prefab. If the bundle is already registered,
    /// ChestDisplayEffect is left as it is before showChest runs.
    /// </summary>
    public IEnumerator InitChestPrefab()    
    {
        if (!ABLoader.IsHaveAsset("itemchest"))
        {
            // A null result skips the wait and the registration and goes straight to loading the
            // prefab.
            WWW httpWork = ABLoader.PrepareAssetBundleFromFileCompressSync("itemchest");
            if (httpWork != null)
            {
                while (!httpWork.isDone) { yield return new WaitForEndOfFrame(); }
                ABLoader.SetAsset("itemchest", httpWork);
                httpWork = null;
            }

            ChestDisplayEffect  = ABLoader.Load("itemchest", "itemChestDisplayEffect", typeof(GameObject)) as GameObject;
        }

        showChest();
    }
    //----------------------------------------
    public IEnumerator UnloadChestPrefab()
    {
        // Waits one frame before unloading, then drops the "itemchest" bundle with true only if it
        // is registered.
        yield return new WaitForEndOfFrame();
        if (ABLoader.IsHaveAsset("itemchest"))
        {
            ABLoader.Unload("itemchest", true);
        }
    }
    //----------------------------------------
    void CBDestoryChestInstantiate()
    {
        GameUtil.CorutineUse().StartCoroutine(UnloadChestPrefab());
    }
    
    void showChest()
    {        
        // Spawns the chest effect at z -12. The OK button is wired to unload the bundle, and the
        // display gets the random item id and the chest id.
        GameObject objChest = GameObject.Instantiate(ChestDisplayEffect, new Vector3(0.0f, 0.0f, -12.0f), Quaternion.identity);

        ChestItemDisplay cItem = objChest.GetComponent<ChestItemDisplay>();
        cItem.SetOkCB(CBDestoryChestInstantiate);
        cItem.SetItemData("item", m_strRandItemId, m_strItmId, 0);
    }

    void showAllChest()
    {
        // Builds the open-all display from Resources and gives it the stored server result array.
        ChestDisplayEffect = GameObject.Instantiate(Resources.Load("UI/event/OpenAllChestShow")) as GameObject;
        ChestDisplayEffect.GetComponent<OpenAllChestShow>().InitData(jsAllChestResult);
    }

    /// <summary>
    /// A failed request shows the server-failure box. A reply whose status is not "1" does nothing
    /// at all. The random item id is stored before the equipped check starts so that showChest has
    /// it.
    /// </summary>
    public void CBOpenChestDone(bool access , string result)
    {        
        if (access == true)
        {
            JsonReader        reader      = new JsonReader(result);
            JsonData          root        = JsonMapper.ToObject(reader);
            if (root["status"].ToString() == "1")
            {
                JsonData    data    = root["data"];
                // Save data is updated from the reply before the equipped check runs, so the check
                // sees the new inventory.
                GamePlay.data.UpdateGameSave(data, true);

                m_strRandItemId = data["rand_item"].ToString();

                GameUtil.CorutineUse().StartCoroutine( GamePlay.data.Player.CheckIsItemEquiped(   CBDoneCheckIsItemEquiped));
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
    /// <summary>
    /// Mirrors CBOpenChestDone, but keeps the "result" node instead of "rand_item" and finishes
    /// through the open-all callback.
    /// </summary>
    public void CBOpenAllChestDone(bool access, string result)
    {
        if (access == true)
        {
            JsonReader reader = new JsonReader(result);
            JsonData root = JsonMapper.ToObject(reader);
            if (root["status"].ToString() == "1")
            {
                JsonData data = root["data"];
                GamePlay.data.UpdateGameSave(data, true);

                jsAllChestResult = data["result"];

                GameUtil.CorutineUse().StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquipedAllChest));
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    /// <summary>
    /// On status "1" with "myinfo", it stores the guild info and opens one chest unless the guild
    /// inventory is full. Without "myinfo" it clears the local guild state and the request counter
    /// and reports that the player has no guild.
    /// </summary>
    void    CBGuildGetGuildInfo (bool bAccess, string result)
    {
        if (bAccess == true)
        {
            JsonReader reader = new JsonReader(result);
            JsonData root = JsonMapper.ToObject(reader);
            if (root["status"].ToString() == "1")
            {
                JsonData data = root["data"];
                if (GameUtil.JsonDataContainsKey(data, "myinfo"))
                {
                    JsonData myInfo = data["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(myInfo);

                    if (!GamePlay.data.Player.MyGuildInventoryMax)
                    {
                        OpenChest();
                    }
                    else
                    {
                        GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("warinig_guild_invetory_max"), null, "UI_12");
                    }
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                    GuildJoinedDialog.m_nNumberGuildRequest = 0;
                    GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("open_chest_not_have_guild"), null, "UI_12");
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    /// <summary>
    /// Same checks as CBGuildGetGuildInfo, but ends in OpenAllChest.
    /// </summary>
    void    CBGuildGetGuildInfoAll(bool bAccess, string result)
    {
        if (bAccess == true)
        {
            JsonReader reader = new JsonReader(result);
            JsonData root = JsonMapper.ToObject(reader);
            if (root["status"].ToString() == "1")
            {
                JsonData data = root["data"];
                if (GameUtil.JsonDataContainsKey(data, "myinfo"))
                {
                    JsonData myInfo = data["myinfo"];
                    GamePlay.data.Player.UpdateMyGuildInfo(myInfo);

                    if (!GamePlay.data.Player.MyGuildInventoryMax)
                    {
                        OpenAllChest();
                    }
                    else
                    {
                        GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("warinig_guild_invetory_max"), null, "UI_12");
                    }
                }
                else
                {
                    GamePlay.data.Player.ResetMyGuildInfo();
                    GuildJoinedDialog.m_nNumberGuildRequest = 0;
                    GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("open_chest_not_have_guild"), null, "UI_12");
                }
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

    /// <summary>
    /// With no prefab yet it starts the load coroutine, which shows the chest once loading ends.
    /// m_CBOpenChest is then invoked at once, possibly before the chest appears.
    /// </summary>
    void CBDoneCheckIsItemEquiped()
    {
        if (ChestDisplayEffect == null)
        {
            GameUtil.CorutineUse().StartCoroutine( InitChestPrefab()  );
        }
        else
        {
            showChest();
        }

        if( m_CBOpenChest != null)   m_CBOpenChest.Invoke();
    }

    /// <summary>
    /// No loading is needed here because the open-all display comes from Resources.
    /// </summary>
    void CBDoneCheckIsItemEquipedAllChest()
    {        
        showAllChest();
        if (m_CBOpenChest != null) m_CBOpenChest.Invoke();
    }
}
