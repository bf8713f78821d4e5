/*
 * Shows an arena bonus amount with a claim button. Pressing the button asks the server to claim
 * the bonus, and a reply with status "1" refreshes the save data, spawns an item effect showing
 * the claimed amount and resets the shown number to 0.
 */
using UnityEngine;
using LitJson;

public class ArenaBonus : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        
	}
	
	// Update is called once per frame
	void Update ()
    {

	}

    /// <summary>
    /// The claim button does nothing until this registers its callback; the amount is shown
    /// comma-grouped.
    /// </summary>
    internal void SetData(int nNum)
    {
        HudInput bt_claim = transform.Find("bt_claim").GetComponent<HudInput>();
        bt_claim.SetMouseUpCallback(OnClaimBonus);

        TypogenicText text_num = transform.Find("text_num").GetComponent<TypogenicText>();
        text_num.Text = GameUtil.COMMA_NUM(nNum);
    }

    void OnClaimBonus(GameObject go)
    {
        CallService.Use(this).ClaimArenaBonus(CBClaimArenaBonusDone);
    }

    public void CBClaimArenaBonusDone(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jd = JsonMapper.ToObject(reader);
            if (jd["status"].ToString() == "1")
            {
                //update server data
                JsonData jsCur = jd["data"];
                GamePlay.data.UpdateGameSave(jsCur, true);

                //show effect
                int nNum = int.Parse(jsCur["arena_bonus"].ToString());
				// The effect is placed at z -6 and then moved to the UI layer.
				GameObject effect = Instantiate( (GameObject) Resources.Load("UI/itemPlay/itemDisplayEffect"), new Vector3(0, 0, -6), Quaternion.identity) as GameObject;  
				CraftItemDisplay cs = effect.GetComponent<CraftItemDisplay>();
				cs.SetItemData("arena_point", ""+nNum, 0);
				cs.ChangeLayers( LayerMask.NameToLayer("UI") );

                //update UI
                TypogenicText text_num = transform.Find("text_num").GetComponent<TypogenicText>();
                text_num.Text = "0";

                //do analytic
                SendAnalytic.SendGetArenaBonus();
            }
        }
        else
        {
            // A failed request only shows an error box, while a reply whose status is not "1"
            // changes nothing.
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), delegate { return; }, "UI_12");
        }
    }
}
