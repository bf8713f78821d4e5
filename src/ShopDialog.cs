/*
 * Shop screen controller with buy/sell tabs, five category buttons and a back button. Each frame,
 * and only while no GameUtil.gd dialog is open, it polls the HudInput buttons for a release, then
 * clears them, and forwards the selection to ShopBuyList or ShopSellList. m_nType keeps the last
 * category per mode and is indexed by m_nMode. The diamonds category goes through an asynchronous
 * double-diamond check whose callback, CBUpdateItemSlot, makes the actual switch.
 */
using UnityEngine;

public class ShopDialog : MonoBehaviour {
	ShopBuyList          m_BuyList;
	ShopSellList         m_SellList;
	HudInput[]	         m_btType;
	HudInput[]	         m_btMode;
	HudInput 	         m_btBack;
	int		             m_nMode = 0;
	/// <summary>
	/// Last category per mode (index 0 buy, 1 sell); both start at 1.
	/// </summary>
	int[]                m_nType = new int[2]{1,1};

	void Start () {
		Debug.Log("ShopDialog start()");
		if (!ABLoader.IsReady()) return;

		m_BuyList = transform.Find("dlg_buy").GetComponent<ShopBuyList>();
		m_SellList = transform.Find("dlg_sell").GetComponent<ShopSellList>();
		// Sized from the bottom bar's child count; the five category buttons are assigned by name
		// below.
		m_btType = new HudInput[transform.Find("bottom_bar").childCount];
		m_btMode = new HudInput[2];
		m_btType[0] = transform.Find("bottom_bar/bt_usable").GetComponent<HudInput>();
		m_btType[1] = transform.Find("bottom_bar/bt_equipment").GetComponent<HudInput>();
		m_btType[2] = transform.Find("bottom_bar/bt_material").GetComponent<HudInput>();
		m_btType[3] = transform.Find("bottom_bar/bt_gam_and_coin").GetComponent<HudInput>();
		m_btType[4] = transform.Find("bottom_bar/bt_extra").GetComponent<HudInput>();
		m_btMode[0] = transform.Find("head_bar/bt_buy").GetComponent<HudInput>();
		m_btMode[1] = transform.Find("head_bar/bt_sell").GetComponent<HudInput>();
		m_btBack = transform.Find("bt_back").GetComponent<HudInput>();

		if (m_nMode == 0)
		{
			transform.Find("dlg_buy").gameObject.SetActive(true);
			transform.Find("dlg_sell").gameObject.SetActive(false);
		}
		else if (m_nMode == 1)
		{
			transform.Find("dlg_buy").gameObject.SetActive(false);
			transform.Find("dlg_sell").gameObject.SetActive(true);
		}

		UpdateButtonModeSelected();
		UpdateButtonTypeSelected();
	}

	void Update()
	{
		if (!ABLoader.IsReady()) return;
		// Start returns early while bundles load, so Update calls it again; m_btBack still null
		// means setup hasn't finished.
		if (m_btBack == null) Start();

		if (GameUtil.gd == null)
		{
			for(int i = 0; i < m_btMode.Length; ++i)
            {
				if (m_btMode[i].Up)
				{
					m_nMode = i;
					if (m_nMode == 0)
					{
						transform.Find("dlg_buy").gameObject.SetActive(true);
						transform.Find("dlg_sell").gameObject.SetActive(false);
					}
					else if (m_nMode == 1)
					{
						transform.Find("dlg_buy").gameObject.SetActive(false);
						transform.Find("dlg_sell").gameObject.SetActive(true);
						// The sell list is refreshed in CBDoneCheckIsItemEquiped once the equip
						// check coroutine finishes.
						StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
					}
					UpdateButtonTypeSelected();
					UpdateButtonModeSelected();
				}
				// Each button is cleared after it is read, so one release is handled once.
				m_btMode[i].ClearBtn();
			}
			for (int i = 0; i < m_btType.Length; ++i)
			{
				if (m_btType[i].Up)
				{
					// Category 3 always triggers the double-diamond check; its callback only
					// switches the list while in buy mode.
					if (i == 3)
					{
						CallService.Use(null).CheckDoubleDiamond(DoubleDiamondData.getCB(CBUpdateItemSlot));
					}
					else if (m_nMode == 0)
					{
						m_nType[m_nMode] = i;
						UpdateButtonTypeSelected();
						m_BuyList.UpdateItemSlot(m_nType[m_nMode], true);
					}
					else if(i != 3 && i != 4)
					{
						m_nType[m_nMode] = i;
						UpdateButtonTypeSelected();
						m_SellList.UpdateItemSlot(m_nType[m_nMode], true);
						m_SellList.UpdateItemDetail();
					}
				}
				m_btType[i].ClearBtn();
			}
			if (m_btBack.Up)
			{
				SceneManage.SetNextSceneNameFade("ScenePrepareS", false);
			}
			m_btBack.ClearBtn();
		}

	}

	void CBUpdateItemSlot()
    {
		if (m_nMode == 0)
		{
			m_nType[m_nMode] = 3;
			UpdateButtonTypeSelected();
			m_BuyList.UpdateItemSlot(m_nType[m_nMode], true);
		}
	}

	void UpdateButtonTypeSelected()
    {
		for (int i = 0; i < m_btType.Length; ++i)
		{
			if (m_nType[m_nMode] == i)
			{
				GameUtil.UpdateBtnSelected(m_btType[i], Color.white);
			}
			else
			{
				GameUtil.UpdateBtnSelected(m_btType[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
			}
		}
	}

	void UpdateButtonModeSelected()
    {
		for(int i = 0; i < m_btMode.Length; ++i)
        {
			if(m_nMode == i)
            {
				GameUtil.UpdateBtnSelected(m_btMode[i], Color.white);
			}
            else
            {
				GameUtil.UpdateBtnSelected(m_btMode[i], new Color(0.6f, 0.6f, 0.6f, 0.6f));
			}
        }
        // The diamonds and extra categories exist only for buying, so they are shown in buy mode
        // and hidden in sell mode.
        if (m_nMode == 0)
        {
            m_btType[3].Show();
            m_btType[4].Show();
        }
        else if (m_nMode == 1)
        {
			m_btType[3].Hide();
			m_btType[4].Hide();
		}
	}

	void CBDoneCheckIsItemEquiped()
    {
		m_SellList.UpdateItemSlot();
	}
}
