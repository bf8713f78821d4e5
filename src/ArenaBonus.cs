/*
 * Shows a pending arena bonus count with a claim button; pressing the button asks the server to
 * claim the bonus through CBClaimArenaBonusDone, and a successful reply refreshes the saved game,
 * plays an item effect for the claimed amount and resets the shown count to zero.
 */
using System;
using LitJson;
using UnityEngine;

public class ArenaBonus : MonoBehaviour
{
	void Start() {

	}

	void Update()
	{
	}

	internal void SetData(int nNum)
	{
		var btClaim = transform.Find("bt_claim").GetComponent<HudInput>();
		btClaim.SetMouseUpCallback(OnClaimBonus);

		transform.Find("text_num").GetComponent<TypogenicText>().Text = GameUtil.COMMA_NUM(nNum);
	}

	static System.Action xm;
	void OnClaimBonus(GameObject go) {
		CallService.Use (this).ClaimArenaBonus (CBClaimArenaBonusDone);
	 }

	public void CBClaimArenaBonusDone(bool access, string result)
	{
		if (access) {
			var jd = new JsonReader (result);
			var js = JsonMapper.ToObject (jd);
			// A reply whose status is not "1" is ignored: the count keeps its old value and no
			// message appears, unlike a failed connection, which shows an error box.
			if (js ["status"].ToString () == "1") {
				var data = js ["data"];
				GamePlay.data.UpdateGameSave(data, true);

				int nArenaBonus = int.Parse(data["arena_bonus"].ToString());

				GameObject efcItem = (GameObject)Instantiate(Resources.Load ("UI/itemPlay/itemDisplayEffect"), new Vector3(0f, 0f, -6f), Quaternion.identity);
				var itemDisplay = efcItem.GetComponent<CraftItemDisplay> ();
				itemDisplay.SetItemData ("arena_point", "" + nArenaBonus, 0);
				itemDisplay.ChangeLayers (LayerMask.NameToLayer ("UI"));
				// The label is set to "0" directly rather than from the reply, since the whole
				// bonus has just been claimed.
				transform.Find("text_num").GetComponent<TypogenicText>().Text = "0";

				SendAnalytic.SendGetArenaBonus ();
			}
		} else {
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () => {}, "UI_12");
		}
	}
}
