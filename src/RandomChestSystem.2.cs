/*
 * Opens item chests through the server and shows the result. OpenGuildChest first fetches the
 * player's guild info and calls OpenChest only when the guild inventory is not full. OpenChest
 * sends m_strItmId; on status 1 the save is updated, the rolled rand_item is stored and equipped
 * items are rechecked. That check's callback shows the chest display, loading the itemchest asset
 * bundle first when no effect prefab is cached, then fires the caller's open callback, and
 * pressing OK on the display unloads the bundle after the frame ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public partial class RandomChestSystem : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public string ItemId
	{
		get
		{
			return m_strItmId;
		}
		
		set
		{
			m_strItmId = value;
		}
	}

    public void OpenChest()
    {
		CallService.Use(this).OpenChest(CBOpenChestDone, m_strItmId);
    }

	public void OpenGuildChest()
	{
		CallService.Use(this).GetGuildMyInfo(this.CBGuildGetGuildInfo);
	}

    public void SetOpenChestCallback(Action cbOpenChest)
    {
        m_CBOpenChest = cbOpenChest;
    }

    public IEnumerator InitChestPrefab()
    {
        // The bundle is fetched only when it is not already registered; the request is polled once
        // per frame until done, then handed to ABLoader before the prefab is loaded from it.
        if (!ABLoader.IsHaveAsset("itemchest"))
        {
            WWW www = ABLoader.PrepareAssetBundleFromFileCompressSync("itemchest");
            if (www != null)
            {
                while (!www.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                ABLoader.SetAsset("itemchest", www);
                www = null;
            }

            ChestDisplayEffect  = (GameObject)ABLoader.Load("itemchest", "itemChestDisplayEffect", typeof(GameObject));
        }

        showChest();
    }
	
	public IEnumerator UnloadChestPrefab()
	{
        yield return new WaitForEndOfFrame();
		
		if(ABLoader.IsHaveAsset("itemchest"))
		{
			ABLoader.Unload("itemchest", true);
		}
	}

    private void CBDestoryChestInstantiate()
    {
        GameUtil.CorutineUse().StartCoroutine(UnloadChestPrefab());
    }

    private void showChest()
    {
        // The display spawns at the origin with z of -12. Its OK callback unloads the bundle, and
        // it receives both the rolled item id and the chest id.
        GameObject itemChestdisplayEffect_instance = (GameObject)MonoBehaviour.Instantiate(ChestDisplayEffect , new Vector3(0, 0, -12f), Quaternion.identity);

        ChestItemDisplay component = itemChestdisplayEffect_instance.GetComponent<ChestItemDisplay>();

        component.SetOkCB(CBDestoryChestInstantiate);

        component.SetItemData("item" , m_strRandItemId, m_strItmId, 0);
    }

	public void CBOpenChestDone(bool access, string result)
    {
        if (access == true)
        {
            JsonReader reader = new JsonReader(result);
            JsonData data = JsonMapper.ToObject(reader);

            // A status other than 1 ends here with no message, unlike a failed connection.
            if (data["status"].ToString() == "1")
            {
                JsonData result_data = data["data"];
                GamePlay.data.UpdateGameSave(result_data , true);
                m_strRandItemId = result_data["rand_item"].ToString();
				GameUtil.CorutineUse().StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
			}
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }

	private void CBGuildGetGuildInfo(bool bAccess, string result)
	{
		if (bAccess == true)
		{
			JsonReader reader = new JsonReader(result);
			JsonData data = JsonMapper.ToObject(reader);

			if (data["status"].ToString() == "1")
			{
				JsonData resultdata = data["data"];

				// Without a myinfo entry, the player is treated as having no guild: local guild
				// info and the pending request count are reset and an error is shown.
				if(GameUtil.JsonDataContainsKey(resultdata, "myinfo" ) == true)
				{
					JsonData my_guild_info = resultdata ["myinfo"];
					GamePlay.data.Player.UpdateMyGuildInfo(my_guild_info);

					if( GamePlay.data.Player.MyGuildInventoryMax == false)
					{
						this.OpenChest ();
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

	private void CBDoneCheckIsItemEquiped()
	{
		if(ChestDisplayEffect == null)
		{
			GameUtil.CorutineUse().StartCoroutine( InitChestPrefab() );
		}
		else
		{
			showChest();
		}

		// m_CBOpenChest runs right after the display is started, which can be before the bundle
		// coroutine has finished loading.
		if (m_CBOpenChest != null)
		{
			m_CBOpenChest();
		}
	}
} // class RandomChestSystem
