/*
 * Lists every taunt text in a one-column scrolling list and lets the player pick the offence
 * taunt. SubStart records the taunt that is active when the list opens. Each row click writes the
 * new choice into the player data at once. Closing reports the chosen index through m_acOnClose.
 * In setting mode with a changed text, closing first saves the taunt to the server and the dialog
 * closes only after CBSetTaunt sees a success status. SettingMode and SelectionMode pick the close
 * behaviour, and the default is setting.
 */
using System;
using UnityEngine;
using LitJson;

public class TaunBoxMessageSelector : GameListView
{
	public TaunBoxMessageSelector()
	{
	}

	protected override void SubStart()
	{
		// Without loaded asset bundles nothing is wired up, so the close button and the rows get
		// no callbacks.
		if (!ABLoader.IsReady())
		{
			return;
		}
		this.m_TextCurrent = base.transform.Find("DLG/text_current").GetComponent<TypogenicText>();
		this.m_btClose = base.transform.Find("DLG/bt_close").GetComponent<HudInput>();
		this.m_nCurrentSelect = GamePlay.data.Player.TAUNT.OffID;
		// Kept so CloseTaunt can tell whether the choice changed and a server call is needed.
		this.m_strStartTauntText = GamePlay.data.Player.OffenceTaunt;
		this.m_TextCurrent.Text = this.m_strStartTauntText.ToUpper();
		this.m_btClose.SetMouseUpCallback(delegate(GameObject go)
		{
			this.CloseTaunt();
		});
		// One row per entry in Taunt.AllText; rows past that count are hidden by UpdateListItem.
		this.m_nDataCount = Taunt.AllText.Length;
		this.m_nNumColInRow = 1;
		this.m_fOffsetY = 0.3f;
		this.InitItem(true);
	}

	public override void UpdateListItem(GameListItem goList)
	{
		// Pooled rows can carry ids outside the data range, e.g. id 5 when there are 5 taunts, so
		// they are hidden rather than filled.
		if (goList.ItemId >= this.m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);
			goList.GetComponentInChildren<TypogenicText>().Text = Taunt.GetTaunt(goList.ItemId);
			goList.GetComponent<HudInput>().SetMouseUpCallback(new Action<GameObject>(this.OnTauntClick));
		}
	}

	public void SettingMode()
	{
		this.m_strMode = "setting";
	}

	public void SelectionMode()
	{
		this.m_strMode = "selection";
	}

	private void OnTauntClick(GameObject go)
	{
		this.m_nCurrentSelect = go.GetComponent<GameListItem>().ItemId;
		// The same id is passed for both arguments; the shown text is then read back from
		// OffenceTaunt rather than taken from the row.
		GamePlay.data.Player.SetTauntUseId(this.m_nCurrentSelect, this.m_nCurrentSelect);
		this.m_TextCurrent.Text = GamePlay.data.Player.OffenceTaunt.ToUpper();
	}

	private void CloseTaunt()
	{
		if (this.m_strMode.Equals("setting"))
		{
			// Compared with the text captured at open, so picking another taunt and then the
			// original one again triggers no save.
			if (!this.m_strStartTauntText.Equals(GamePlay.data.Player.OffenceTaunt))
			{
				// Returns here; on success the dialog is closed later by CBSetTaunt, and on
				// failure it stays open after an error box.
				CallService.Use(this).SetTaunt(new Action<bool, string>(this.CBSetTaunt));
				return;
			}
			if (this.m_acOnClose != null)
			{
				this.m_acOnClose(this.m_nCurrentSelect);
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else if (this.m_strMode.Equals("selection"))
		{
			if (this.m_acOnClose != null)
			{
				this.m_acOnClose(this.m_nCurrentSelect);
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public override GameObject GetListItem()
	{
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/arena/text_taunt_selector"));
	}

	private void Update()
	{
	}

	private void CBSetTaunt(bool bAccess, string strResult)
	{
		if (bAccess)
		{
			JsonReader jsonReader = new JsonReader(strResult);
			JsonData jsResult = JsonMapper.ToObject(jsonReader);
			// Only status "1" counts as success; the new token and save data from the reply are
			// stored before the close callback runs.
			if (jsResult["status"].ToString() == "1")
			{
				JsonData jsData = jsResult["data"];
				GamePlay.data.Player.StrToken = jsData["token"].ToString();
				GamePlay.data.UpdateGameSave(jsData, true);
				if (this.m_acOnClose != null)
				{
					this.m_acOnClose(this.m_nCurrentSelect);
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				GameUtil.ShowMessageBox("ERROR", jsResult["friendly_msg_en"].ToString(), null, "UI_12");
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
		}
	}

	private TypogenicText m_TextCurrent;

	private HudInput m_btClose;

	internal Action<int> m_acOnClose;

	private string m_strMode = "setting";

	private string m_strStartTauntText;

	private int m_nCurrentSelect;
}
