using System;
using UnityEngine;

// Token: 0x02000A37 RID: 2615
public class NationalitySelectorBox : GameListView
{
	// Token: 0x06004260 RID: 16992 RVA: 0x001B2C24 File Offset: 0x001B1024
	protected override void SubStart()
	{
		// If the asset bundles are not ready, setup is skipped entirely, so the list, close button
		// and character lock are never set up for this instance.
		if (!ABLoader.IsReady())
		{
			return;
		}
		this.m_TextCurrent = base.transform.Find("DLG/text_current").GetComponent<TypogenicText>();
		this.m_btClose = base.transform.Find("DLG/bt_close").GetComponent<HudInput>();
		// The id and text at open are kept so CloseNationality can tell whether the player changed
		// anything and skip the server call if not.
		this.m_nCurrentSelect = GamePlay.data.Player.NATIONALITYID;
		this.m_strStartNationalityText = GamePlay.data.Player.NationalityText;
		this.m_TextCurrent.Text = this.m_strStartNationalityText.ToUpper();
		this.m_btClose.SetMouseUpCallback(delegate(GameObject go)
		{
			this.CloseNationality();
		});
		this.m_nDataCount = Nationality.GetNationalityLength();
		this.m_nNumColInRow = 1;
		this.m_fOffsetY = 0.3f;
		// All characters in the scene are captured once here; Update keeps them non-interactable
		// and OnDestroy restores them, so characters spawned later are not covered.
		this.m_gchars = GameObject.FindObjectsOfType<GameCharacter>();
		this.InitItem(true);
	}

	// Token: 0x06004261 RID: 16993 RVA: 0x001B2CCC File Offset: 0x001B10CC
	public override void UpdateListItem(GameListItem goList)
	{
		// Pooled list items can carry ids outside the nationality range; those are hidden rather
		// than filled.
		if (goList.ItemId >= this.m_nDataCount || goList.ItemId < 0)
		{
			goList.gameObject.SetActive(false);
		}
		else
		{
			goList.gameObject.SetActive(true);
			goList.GetComponentInChildren<TypogenicText>().Text = Nationality.GetNationality(goList.ItemId);
			goList.GetComponent<HudInput>().SetMouseUpCallback(new Action<GameObject>(this.OnNationalityClick));
		}
	}

	// Token: 0x06004262 RID: 16994 RVA: 0x00039948 File Offset: 0x00037D48
	public void SetCloseCB(Action closeCB)
	{
		this.m_acOnClose = closeCB;
	}

	// Token: 0x06004263 RID: 16995 RVA: 0x001B2D38 File Offset: 0x001B1138
	private void OnNationalityClick(GameObject go)
	{
		// The choice is applied to the player data at once, before any server call, so the header
		// text reflects the local state even if saving later fails.
		this.m_nCurrentSelect = go.GetComponent<GameListItem>().ItemId;
		GamePlay.data.Player.SetNationalityUseId(this.m_nCurrentSelect);
		this.m_TextCurrent.Text = GamePlay.data.Player.NationalityText.ToUpper();
	}

	// Token: 0x06004264 RID: 16996 RVA: 0x001B2D8C File Offset: 0x001B118C
	private void CloseNationality()
	{
		// The comparison is on the display text, not the id, so a different id with identical text
		// counts as unchanged.
		if (!this.m_strStartNationalityText.Equals(GamePlay.data.Player.NationalityText))
		{
			// The dialog stays open until CBSetNationality gets a success status; it then closes
			// itself.
			CallService.Use(this).SetNationality(new Action<bool, string>(this.CBSetNationality));
		}
		else
		{
			if (this.m_acOnClose != null)
			{
				this.m_acOnClose();
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	// Token: 0x06004265 RID: 16997 RVA: 0x001B2DEC File Offset: 0x001B11EC
	public override GameObject GetListItem()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("UI/arena/text_taunt_selector")) as GameObject;
	}

	// Token: 0x06004266 RID: 16998 RVA: 0x001B2E0C File Offset: 0x001B120C
	private void Update()
	{
		if (this.m_gchars != null)
		{
			for (int i = 0; i < this.m_gchars.Length; i++)
			{
				// Reapplied every frame so characters stay locked while the selector is open, even
				// if other code re-enables them.
				this.m_gchars[i].m_bInteracable = false;
			}
		}
		if (this.m_btClose == null)
		{
			return;
		}
		// A negative id means no nationality is set yet, so closing is hidden until one is picked.
		if (GamePlay.data.Player.NATIONALITYID < 0)
		{
			this.m_btClose.gameObject.SetActive(false);
		}
		else
		{
			this.m_btClose.gameObject.SetActive(true);
		}
	}

	// Token: 0x06004267 RID: 16999 RVA: 0x001B2E84 File Offset: 0x001B1284
	private void CBSetNationality(bool bAccess, string strResult)
	{
		if (bAccess)
		{
			LitJson.JsonData jsResult = LitJson.JsonMapper.ToObject(new LitJson.JsonReader(strResult));
			// Only status "1" counts as success; any other value shows the server's English
			// message and leaves the dialog open for another try.
			if (jsResult["status"].ToString() == "1")
			{
				LitJson.JsonData jsData = jsResult["data"];
				// The token from the response replaces the stored one before the save data is
				// updated.
				GamePlay.data.Player.StrToken = jsData["token"].ToString();
				GamePlay.data.UpdateGameSave(jsData, true);
				if (this.m_acOnClose != null)
				{
					this.m_acOnClose();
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

	// Token: 0x06004268 RID: 17000 RVA: 0x001B2F60 File Offset: 0x001B1360
	private void OnDestroy()
	{
		// Undoes the per-frame lock from Update whichever way the dialog is destroyed.
		if (this.m_gchars != null)
		{
			for (int i = 0; i < this.m_gchars.Length; i++)
			{
				this.m_gchars[i].m_bInteracable = true;
			}
		}
	}

	// Token: 0x04004682 RID: 18050
	private TypogenicText m_TextCurrent;

	// Token: 0x04004683 RID: 18051
	private HudInput m_btClose;

	// Token: 0x04004684 RID: 18052
	internal Action m_acOnClose;

	// Token: 0x04004685 RID: 18053
	private string m_strStartNationalityText;

	// Token: 0x04004686 RID: 18054
	private GameCharacter[] m_gchars;

	// Token: 0x04004687 RID: 18055
	private int m_nCurrentSelect;
}
