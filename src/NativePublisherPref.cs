using System;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000B44 RID: 2884
public class NativePublisherPref : MonoBehaviour
{
	// Token: 0x06004956 RID: 18774 RVA: 0x001EF69C File Offset: 0x001EDA9C
	private void Start()
	{
		this.m_btOK = base.transform.Find("Dialog/bt_submit").GetComponent<HudInput>();
		this.m_btOK.SetMouseUpCallback(delegate(GameObject go)
		{
			// The field is read at click time, so the latest typed code is used each press.
			string code = base.transform.Find("Dialog/input_FieldName").GetComponent<InputField>().text;
			// The callback runs only when the code is accepted; a rejected code locks the field
			// until the message box is dismissed, blocking edits behind it.
			if (CallService.PrepareServerFrompPublisherCode(code))
			{
				if (this.m_acOnOK != null)
				{
					this.m_acOnOK(code);
				}
			}
			else
			{
				base.transform.Find("Dialog/input_FieldName").GetComponent<InputField>().interactable = false;
				GameUtil.ShowMessageBox("Invalid Publisher", "Please re-input publiser refcode", delegate()
				{
					base.transform.Find("Dialog/input_FieldName").GetComponent<InputField>().interactable = true;
				}, "UI_12");
			}
		});
	}

	// Token: 0x06004957 RID: 18775 RVA: 0x00023B15 File Offset: 0x00021F15
	private void Update()
	{
	}

	// Token: 0x04005249 RID: 21065
	public Action<string> m_acOnOK;

	// Token: 0x0400524A RID: 21066
	private HudInput m_btOK;
}
