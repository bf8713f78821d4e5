/*
 * Fills one stage row in the craft shortcut list with the area name, stage label and difficulty
 * tags, and enables or locks its go button. The first SetData call looks up the child objects and
 * records where the three difficulty labels sit. Each later call reuses those cached references.
 */
using UnityEngine;

public partial class CraftDialogShortcutItem : GameListItem {

	public CraftDialogShortcutItem()
	{
		// Holds three label positions, one slot for each difficulty label that can be shown.
		vPosDiffShow = new Vector3[3];
	}
	public void SetData(GameStage gStage, string strDiff, System.Action<int> acBtGoCallBack)
	{
		// Child lookups happen only on the first call. The labels' starting positions become the
		// slots that shown labels are packed into.
		if(m_textAreaName == null)
		{
			m_textAreaName = transform.Find("text_area_name").GetComponent<TypogenicText>();
			m_textDetail = transform.Find("text_detail").GetComponent<TypogenicText>();
			m_textNormal = transform.Find("text_normal").GetComponent<TypogenicText>();
			m_textHard = transform.Find("text_hard").GetComponent<TypogenicText>();
			m_textHell = transform.Find("text_hell").GetComponent<TypogenicText>();
			m_btGo = transform.Find("bt_go").GetComponent<HudInput>();
			m_goLock = transform.Find("LockButton").gameObject;
			
			vPosDiffShow[0] = m_textNormal.transform.localPosition;
			vPosDiffShow[1] = m_textHard.transform.localPosition;
			vPosDiffShow[2] = m_textHell.transform.localPosition;
		}
		
		m_textNormal.gameObject.SetActive(false);
		m_textHard.gameObject.SetActive(false);
		m_textHell.gameObject.SetActive(false);
		
		if(strDiff != string.Empty)
		{
			char[] cSplit = {'_'};
			
			// For example, "n_he" gives ["n", "he"]. Normal goes into slot 0 and hell into slot 1,
			// so hell takes the place of the hard label. Tokens other than n, h and he are
			// ignored.
			string[] a = strDiff.Split(cSplit);
			
			int nIndexShow = 0;
			
			for (int ii = 0; ii < a.Length; ii++)
			{
				if(a[ii].Equals("n"))
				{
					m_textNormal.gameObject.SetActive(true);
					m_textNormal.transform.localPosition = vPosDiffShow[nIndexShow];
					nIndexShow++;
				}
				else if(a[ii].Equals("h"))
				{
					m_textHard.gameObject.SetActive(true);
					m_textHard.transform.localPosition = vPosDiffShow[nIndexShow];
					nIndexShow++;
				}
				else if(a[ii].Equals("he"))
				{
					m_textHell.gameObject.SetActive(true);
					m_textHell.transform.localPosition = vPosDiffShow[nIndexShow];
					nIndexShow++;
				}
					
			}
		}
		// The go button is active and unlocked only once the player has passed this stage's map.
		if( GamePlay.data.Player.IsPassedMap(gStage.MapID))
		{
			m_goLock.SetActive(false);
			m_btGo.m_bEnable = true;
			GameUtil.UpdateBtnSelected(m_btGo, GameUtil.colorEnable);
		}
		else
		{
			m_goLock.SetActive(true);
			m_btGo.m_bEnable = false;
			GameUtil.UpdateBtnSelected(m_btGo, GameUtil.colorDisable);
		}
		
		// Keeps the title text before the first '['. A title with no '[' is kept whole.
		m_textAreaName.Text = (string)gStage.Title.Split('[').GetValue(0);
		m_textDetail.Text = GameUtil.TEXT("stage") + " " + gStage.m_strStageTextShow;
		
		// ItemId is read when the button is released, not when the callback is set, so it matches
		// whatever row index this item holds at that moment.
		m_btGo.SetMouseUpCallback(delegate(GameObject go){	acBtGoCallBack.Invoke(ItemId);	});
	}
}
