/*
 * Drives the shop screen: Start caches the buy and sell lists plus the mode (buy/sell) and
 * item-type tab buttons, and Update polls those buttons each frame. m_nMode picks which list is
 * active, and m_nType keeps one selected type per mode, so switching mode brings back that mode's
 * last tab. After every change, UpdateButtonModeSelected and UpdateButtonTypeSelected refresh how
 * the buttons look. The fourth type tab does not switch directly; it goes through a service check
 * whose callback, CBUpdateItemSlot, then opens that tab in buy mode.
 */
using UnityEngine;

public partial class ShopDialog : MonoBehaviour
{
	void Start ()
	{
		Debug.Log("ShopDialog start()");
		// If asset bundles are not ready, none of the fields below are assigned.
		if(!ABLoader.IsReady())
			return;
		m_BuyList = transform.Find("dlg_buy").GetComponent<ShopBuyList>();
		m_SellList = transform.Find("dlg_sell").GetComponent<ShopSellList>();
		// The array length comes from bottom_bar's child count, but five fixed slots are filled
		// below, so bottom_bar needs at least five children.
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
		
		// Only modes 0 (buy) and 1 (sell) activate a list; any other value leaves both lists as
		// the scene set them.
		if(m_nMode==0)
		{
			transform.Find("dlg_buy").gameObject.SetActive(true);
			transform.Find("dlg_sell").gameObject.SetActive(false);
		}
		else if(m_nMode==1)
		{
			transform.Find("dlg_buy").gameObject.SetActive(false);
			transform.Find("dlg_sell").gameObject.SetActive(true);
		}
		UpdateButtonModeSelected();
		UpdateButtonTypeSelected();
	}
	
	void Update ()
	{
		if(!ABLoader.IsReady())
			return;
		// While GameUtil.gd is set, input is ignored and ClearBtn is not called, so button states
		// are left as they are.
		if(GameUtil.gd!=null) return;
		for(int i=0;i<m_btMode.Length;++i)
		{
			if(m_btMode[i].Up)
			{
				m_nMode = i;
				if(m_nMode==0)
				{
					transform.Find("dlg_buy").gameObject.SetActive(true);
					transform.Find("dlg_sell").gameObject.SetActive(false);
				}
				else if(m_nMode==1)
				{
					transform.Find("dlg_buy").gameObject.SetActive(false);
					transform.Find("dlg_sell").gameObject.SetActive(true);
					// Entering sell mode runs the player's equipped-item check as a coroutine;
					// when it finishes, CBDoneCheckIsItemEquiped rebuilds the sell list.
					StartCoroutine(GamePlay.data.Player.CheckIsItemEquiped(CBDoneCheckIsItemEquiped));
				}
				UpdateButtonTypeSelected();
				UpdateButtonModeSelected();
			}
			// ClearBtn runs for each button after its Up state was read, so one release is handled
			// once.
			m_btMode[i].ClearBtn();
		}
		for(int i=0;i<m_btType.Length;++i)
		{
			if(m_btType[i].Up)
			{
				// Tab 3 goes through CheckDoubleDiamond in either mode, but its callback only acts
				// in buy mode.
				if(i==3)
				{
					CallService.Use().CheckDoubleDiamond(DoubleDiamondData.getCB(CBUpdateItemSlot));
				}
				else if(m_nMode==0)
				{
					m_nType[m_nMode] = i;	//Menu: BUY
					UpdateButtonTypeSelected();
					m_BuyList.UpdateItemSlot(m_nType[m_nMode],true);
				}
				else if(i!=3 && i!=4)
				{
					m_nType[m_nMode] = i;	//Menu: SELL
					UpdateButtonTypeSelected();
					m_SellList.UpdateItemSlot(m_nType[m_nMode],true);
					m_SellList.UpdateItemDetail();
				}
			}
			m_btType[i].ClearBtn();
		}
		if(m_btBack.Up)
		{
			SceneManage.SetNextSceneNameFade("ScenePrepareS");
		}
		m_btBack.ClearBtn();
	}
	
	/// <summary>
	/// Callback after the service check: in buy mode it selects tab 3 and reloads the buy list from
	/// the top.
	/// </summary>
	void CBUpdateItemSlot()
	{
		if(m_nMode==0)
		{
			m_nType[m_nMode] = 3;	//Menu: BUY
			UpdateButtonTypeSelected();
			m_BuyList.UpdateItemSlot(m_nType[m_nMode],true);
		}
	}
	
	void UpdateButtonTypeSelected()
	{
		for(int i=0;i<m_btType.Length;++i)
		{
			if(m_nType[m_nMode] == i)
			{
				GameUtil.UpdateBtnSelected(m_btType[i],Color.white);
			}
			else
			{
				GameUtil.UpdateBtnSelected(m_btType[i],new Color(0.6f,0.6f,0.6f, 0.6f));
			}
		}
	}
	
	void UpdateButtonModeSelected()
	{
		for(int i=0;i<m_btMode.Length;++i)
		{
			if(m_nMode == i)
			{
				GameUtil.UpdateBtnSelected(m_btMode[i],Color.white);
			}
			else
			{
				GameUtil.UpdateBtnSelected(m_btMode[i],new Color(0.6f,0.6f,0.6f, 0.6f));
			}
		}
		
		// Tabs 3 and 4 are only offered in buy mode.
		if(m_nMode == 0)	//BUY
		{
			m_btType[3].Show();
			m_btType[4].Show();
		}
		else if(m_nMode == 1)	//SELL
		{
			m_btType[3].Hide();
			m_btType[4].Hide();
		}
	}

	private void CBDoneCheckIsItemEquiped()
	{
		m_SellList.UpdateItemSlot();
	}
}
