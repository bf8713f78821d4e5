/*
 * Shows a VIP level screen. On start it loads VIP tables from the "vipdata" resource and fills in
 * the current level name, the player's VIP points against the next level's threshold, an
 * experience gauge, and a detail panel with the current level's rewards. It then sets up a list
 * whose item ids run from 0 to 9 through the base list view's InitItem, which uses GetListItem and
 * UpdateListItem. Tapping a bar shows that level's rewards in the same detail panel, and the back
 * button destroys the whole screen.
 */
using UnityEngine;
using System;
using LitJson;

public class VipListBox : GameListView {
	/// <summary>
	/// Wraps the detail panel. Its child texts are found once, by path, in the constructor, so the
	/// paths must match the prefab's child names exactly as written.
	/// </summary>
	private class VipInfo {
		public VipInfo(Transform tf) {
			m_tf = tf;
			m_textName = m_tf.Find("text_name").GetComponent<TypogenicText>();
			m_textDailyOfferName = m_tf.Find("text_daily_offer_name").GetComponent<TypogenicText>();
			m_textDailyOfferNum = m_tf.Find("text_daily_offer_num").GetComponent<TypogenicText>();
			m_textVipBonusName = m_tf.Find("text_vip/text_vip_bonus_name").GetComponent<TypogenicText>();
			m_textVipBonusNum = m_tf.Find("text_vip/text_vip_bonus_num ").GetComponent<TypogenicText>();
		}

		/// <summary>
		/// A null level hides the panel. Each daily offer and VIP bonus becomes one line, with the
		/// name in one text and "X count" in the other, so the columns line up row by row; two
		/// offers give "A\nB\n" and "X 3\nX 5\n".
		/// </summary>
		public void SetVipShow(VIPData vDat) {
			if (vDat == null) {
				m_tf.gameObject.SetActive(false);
				return;
			}
			m_tf.gameObject.SetActive(true);
			m_textName.Text = vDat.Name;

			string strNameTemp = string.Empty;
			string strNumTemp = string.Empty;

			for (int i = 0; i < vDat.NumDailyOffer; ++i) {
				strNameTemp += vDat.DailyOfferName(i) + "\n";
				strNumTemp += "X " + vDat.DailyOfferNum(i) + "\n";
			}
			m_textDailyOfferName.Text = strNameTemp;
			m_textDailyOfferNum.Text = strNumTemp;
			
			// Rebuilding the mesh here makes Height reflect the new offer lines before it is used
			// below to place the VIP bonus block.
			m_textDailyOfferName.RebuildMesh();

			strNameTemp = string.Empty;
			strNumTemp = string.Empty;
			for (int i = 0; i < vDat.NumVipBonus; ++i) {
				strNameTemp += vDat.VipBonusName(i) + "\n";
				strNumTemp += "X " + vDat.VipBonusNum(i) + "\n";
			}

			// The VIP block moves down by the offer text's height times its world y scale, so it
			// starts just under the last offer line, and it keeps its own x.
			Vector3 vDailyOfferPos = m_textDailyOfferName.transform.localPosition;
			vDailyOfferPos.y = vDailyOfferPos.y - m_textDailyOfferName.Height * m_textDailyOfferName.transform.lossyScale.y;
			vDailyOfferPos.x = m_tf.Find("text_vip").localPosition.x;
			m_tf.Find("text_vip").localPosition = vDailyOfferPos;

			m_textVipBonusName.Text = strNameTemp;
			m_textVipBonusNum.Text = strNumTemp;
		}

		private Transform m_tf = null;

		private TypogenicText m_textName = null;
		private TypogenicText m_textDailyOfferName = null;
		private TypogenicText m_textDailyOfferNum = null;
		private TypogenicText m_textVipBonusName = null;
		private TypogenicText m_textVipBonusNum = null;
	}

	protected override void SubStart() {
		#region Initialize all of VIP

		string filename = "vipdata";
		JsonData data = GameUtil.GetJsonFromFileResources(filename);

		m_staticVIP = new VIP(data);

		int curExp = m_staticVIP.GetCurrentExpInCurentLevel();
		int nexExp = m_staticVIP.GetNextExpInCurentLevel();

		#endregion

		TypogenicText textNowVip = transform.Find("text_current_vip").gameObject.GetComponent<TypogenicText>();
		TypogenicText textNextExp = transform.Find("text_current_vip_exp").gameObject.GetComponent<TypogenicText>();
		TypogenicText textNegRestMax = transform.Find("text_current_vip_exp_max").gameObject.GetComponent<TypogenicText>();

		transform.Find("vip_back").GetComponent<HudInput>().SetMouseUpCallback((GameObject go) => { Destroy(gameObject); });
		textNextExp.Text = GamePlay.data.Player.VIPPOINT.ToString();
		textNegRestMax.Text = " / " + m_staticVIP.GetNextVipData().Exp.ToString() + " " + GameUtil.TEXT("EXP").ToUpper();
		textNowVip.Text = m_staticVIP.CurrentVipName();

		m_vipExpGuage = transform.Find("expBG").GetComponent<Guage>();
		m_vipExpGuage.SetValue(curExp, nexExp, 1);

		m_vipInfo = new VipInfo(transform.Find("vip_info"));
		m_vipInfo.SetVipShow(m_staticVIP.GetCurrentVipData());


		// Ten entries; UpdateListItem hides any item whose id is outside 0 to 9.
		m_nDataCount = 10;
		InitItem(true);
	}

	public override void UpdateListItem(GameListItem goList) {
		if ((goList.ItemId >= m_nDataCount) || (goList.ItemId < 0)) {
			goList.gameObject.SetActive(false);
			return;
		}

		// The item id is used directly as the VIP level index, both here and in OnClickVipBar.
		goList.GetComponent<VipListBar>().SetData(m_staticVIP.VIPUse(goList.ItemId));

		goList.GetComponent<HudInput>().m_Drag = m_Drag;
		goList.GetComponent<HudInput>().SetMouseUpCallback(OnClickVipBar);
		goList.gameObject.SetActive(true);
	}

	private void OnClickVipBar(GameObject go) {
		int nVipLevel = go.GetComponent<GameListItem>().ItemId;
		m_vipInfo.SetVipShow(m_staticVIP.VIPUse(nVipLevel));
	}

	public override GameObject GetListItem() {
		GameObject newItem = Instantiate((GameObject)Resources.Load("UI/optionSetting/vip_list_bar"));
		return newItem;
	}

	/// <summary>
	/// The panel root gets nLayer, while the list, its mask and the back button get nLayer + 1.
	/// </summary>
	public override void SetLayer(int nLayer) {
		GameUtil.ChangeLayers(nLayer, gameObject);
		GameUtil.ChangeLayers(nLayer + 1, transform.Find("list").gameObject);
		GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
		GameUtil.ChangeLayers(nLayer + 1, transform.Find("vip_back").gameObject);
	}

	VipInfo		m_vipInfo = null;
	VIP			m_staticVIP = null;
	Guage		m_vipExpGuage = null;

	void bdk(GameObject go)
	{
		Destroy(this.gameObject);
	}
}
