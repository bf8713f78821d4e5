/*
 * Runs the dialog where the player sees and copies their own ID and sends a friend lookup by typed
 * ID. ClickSearch sends the input field's text to RequestFriendBYID. CBSearchFriend updates the
 * save data and, on failure or when the reply has "friend_status", opens a message box and keeps
 * it in m_GD. Each frame, Update disables the search and close buttons while that box exists.
 */
using UnityEngine;
using LitJson;
using System;

public class FriendSearchIDDialog : MonoBehaviour
{
    /// <summary>
    /// Message box from the latest search reply. While it is non-null, Update keeps both buttons
    /// disabled.
    /// </summary>
    private GameDialog m_GD;

    void Start()
    {
        TypogenicText vt;
        vt = transform.Find("DLG/text_id").GetComponent<TypogenicText>();
        vt.Text = "" + GamePlay.data.Player.MYID;
    }

    // Update is called once per frame
    void Update()
    {
        // Unity's == null is also true for a destroyed object, so the buttons come back once the
        // message box has been destroyed.
        if (m_GD != null)
        {
            transform.Find("DLG/Button").GetComponent<UnityEngine.UI.Button>().enabled = false;
            transform.Find("DLG/Button_Close").GetComponent<UnityEngine.UI.Button>().enabled = false;
        }else{
            transform.Find("DLG/Button").GetComponent<UnityEngine.UI.Button>().enabled = true;
            transform.Find("DLG/Button_Close").GetComponent<UnityEngine.UI.Button>().enabled = true;
        }
    }
    public void dlgReady()
    {

    }
    public void EndDialog()
    {
        GameObject.Destroy(gameObject);
    }

    public void ClickSearch()
    {
        UnityEngine.UI.InputField it;
        it = transform.Find("DLG/InputField").GetComponent<UnityEngine.UI.InputField>();
        // The text is sent as typed, with no check for empty input.
        string id = it.text;
        CallService.Use(this).RequestFriendBYID(CBSearchFriend, id);
    }

    public void ClickCopy()
    {
        UniPasteBoard.SetClipBoardString("" + GamePlay.data.Player.MYID);
    }

    void CBSearchFriend(bool bAccess, string strResult)
    {
        if (bAccess)
        {
            JsonReader jsReader = new JsonReader(strResult);
            JsonData jsData = JsonMapper.ToObject(jsReader);
            if (jsData["status"].ToString() == "1")
            {
                JsonData jsDat = jsData["data"];
                GamePlay.data.UpdateGameSave(jsDat, true);
                // "friend_status" is optional. Without it, no box opens and m_GD keeps its
                // previous value.
                if (GameUtil.JsonDataContainsKey(jsDat, "friend_status"))
                {
                    JsonData jsdt = jsDat["friend_status"];
                    m_GD = GameUtil.ShowMessageBox(jsdt["header"].ToString().ToUpper(), jsdt["detail"].ToString(), null, "UI_9");
                }
            }
        }
        else
        {
            m_GD = GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9");
        }
    }

    public void ClickClose()
    {
        GetComponent<Animator>().Play("dialogOut");
    }
}
