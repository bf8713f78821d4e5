using UnityEngine;
using Xunit;

// The shop and purchases, from the world map through the game's own code against the server
// stand-in: the shop scene's buy and sell lists, the black market and the diamond shop it sends a
// short purse to (in-app packs stay refused: the account's purchase lock holds and the billing
// stand-in answers unpaid), the VIP tiers and the special bundles.
public class ShopTests
{
	static string Text(string strPath) => EngineLoop.Find(strPath).GetComponent<TypogenicText>().Text;

	// a home button, pressed until the home takes it (it waits for its fade and pop-ups first)
	static void Press(string strButton, string strShows)
	{
		GameRun.Until(() =>
		{
			if (!SceneManage.m_bShowFadeIn && EngineLoop.Find("ScenePrepareS") != null) EngineLoop.Send("ScenePrepareS", "OnButtonClick", strButton);
			return EngineLoop.Find(strShows) != null;
		});
	}

	[Fact]
	public void SavedPlayersBlackMarketShowsItsStockAndTheShopBuysAnItemAndSellsTheSword()
	{
		GameRun.HomeAsSavedPlayer();
		// the saved player's black market, as the log-in brought it
		GameRun.Until(() => !SceneManage.m_bShowFadeIn);
		GameRun.Tap("ScenePrepareS/main_obj/PlayerConsole/bt_blackmarket");
		GameRun.Until("blackmarket_dlg(Clone)/DLG/blackmarket_bar(Clone)/text_itm_name");
		Assert.Equal("POTION", Text("blackmarket_dlg(Clone)/DLG/blackmarket_bar(Clone)/text_itm_name"));
		GameRun.Tap("blackmarket_dlg(Clone)/DLG/bt_close");
		GameRun.Until(() => EngineLoop.Find("blackmarket_dlg(Clone)") == null);
		Press("bt_shop", "SceneShop");
		GameRun.Until(() => EngineLoop.Find("SceneShop/dlg_buy/list/shopbuy_1") != null && !SceneManage.m_bShowFadeIn);
		Assert.Equal("BRONZE ARMOR", Text("SceneShop/dlg_buy/list/shopbuy_1/dialog/text_header"));
		Assert.Equal("300", Text("SceneShop/dlg_buy/list/shopbuy_1/dialog/text_buy_price"));
		GameRun.Tap("SceneShop/dlg_buy/list/shopbuy_1/dialog/shopbuy_bt_buy_0");
		GameRun.Until("dialog_muti_buy(Clone)/DLG/bt_yes");
		// its buttons answer once its opening clip has made it ready
		EngineLoop.Wait(1.2f);
		GameRun.Tap("dialog_muti_buy(Clone)/DLG/bt_yes");
		// the dialog closes once the server took the purchase, paid in gold
		GameRun.Until(() => EngineLoop.Find("dialog_muti_buy(Clone)") == null, 5);
		Assert.Equal(4700, GamePlay.data.Player.Gold);

		GameRun.Tap("SceneShop/head_bar/bt_sell");
		// the list is drawn again once the equipped items are checked
		GameRun.Until("SceneShop/dlg_sell/m_listDrag/item_0/Icon");
		EngineLoop.Wait(1);
		GameRun.Tap("SceneShop/dlg_sell/m_listDrag/item_0/Icon");
		GameRun.Until(() => EngineLoop.Find("SceneShop/dlg_sell/text_header") != null);
		Assert.Equal("BRONZE SWORD", Text("SceneShop/dlg_sell/text_header"));
		Assert.Equal("60", Text("SceneShop/dlg_sell/text_sell_price"));
		GameRun.Tap("SceneShop/dlg_sell/bt_sell");
		GameRun.Until("dialog_muti_sell(Clone)/DLG/bt_yes");
		GameRun.Tap("dialog_muti_sell(Clone)/DLG/bt_yes");
		// the sword is gone from the list and from the detail
		GameRun.Until(() => EngineLoop.Find("SceneShop/dlg_sell/m_listDrag/item_0") == null);
		Assert.Equal("", Text("SceneShop/dlg_sell/text_header"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void NewPlayersShopIsShutButTheBlackMarketSellsAndAShortPurseGoesToTheLockedDiamondShop()
	{
		GameRun.Home();
		// the shop stays shut until map 10 is passed
		Press("bt_shop", "GameDialog(Clone)");
		Assert.Equal("alert_shop_header", Text("GameDialog(Clone)/DLG/dialog/header"));
		GameRun.Ok("GameDialog(Clone)");

		GameRun.Tap("ScenePrepareS/main_obj/PlayerConsole/bt_blackmarket");
		GameRun.Until("blackmarket_dlg(Clone)/DLG/blackmarket_bar(Clone)/bt_buy");
		Assert.Equal("POTION", Text("blackmarket_dlg(Clone)/DLG/blackmarket_bar(Clone)/text_itm_name"));
		GameRun.Tap("blackmarket_dlg(Clone)/DLG/blackmarket_bar(Clone)/bt_buy");
		GameRun.Until("GameDialog_OK_CANCEL(Clone)/DLG/button/buttonOK");
		GameRun.Ok("GameDialog_OK_CANCEL(Clone)");
		// the market's stock as the server gives it back, the potion paid in diamonds
		GameRun.Until(() => EngineLoop.Find("blackmarket_dlg(Clone)/DLG/blackmarket_bar(Clone)/text_itm_name") is GameObject go
			&& go.GetComponent<TypogenicText>().Text == "GOBLIN CHARM");

		// 100 diamonds is more than the purse holds: the diamond shop opens on the store's packs
		GameRun.Until("blackmarket_dlg(Clone)/DLG/blackmarket_bar(Clone)/bt_buy");
		GameRun.Tap("blackmarket_dlg(Clone)/DLG/blackmarket_bar(Clone)/bt_buy");
		GameRun.Until("dlg_inapp(Clone)/m_listDrag/list_0/dialog/inappbuy_bt_inappbuy_0");
		Assert.Equal("100", Text("dlg_inapp(Clone)/m_listDrag/list_0/dialog/money_bar/text_header"));
		GameRun.Tap("dlg_inapp(Clone)/m_listDrag/list_0/dialog/inappbuy_bt_inappbuy_0");
		GameRun.Until("GameDialog(Clone)/DLG/dialog/header");
		Assert.Equal("purchase_locked_warning_header", Text("GameDialog(Clone)/DLG/dialog/header"));
		Assert.Equal(40, GamePlay.data.Player.Diamond);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void VipTiersShowThePlayersAndAPickedOneAndBundlesStayRefused()
	{
		GameRun.Home();
		GameRun.Tap("ScenePrepareS/main_obj/PlayerConsole/playerConsole/avatar");
		GameRun.Until("option_setting(Clone)/DLG/tab_account/bt_vip");
		GameRun.Tap("option_setting(Clone)/DLG/tab_account/bt_vip");
		GameRun.Until("vip_dialog_list(Clone)");
		GameRun.Until("vip_dialog_list(Clone)/list/list_1");
		Assert.Equal("VIP 0", Text("vip_dialog_list(Clone)/text_current_vip"));
		Assert.Equal(" / 100 EXP", Text("vip_dialog_list(Clone)/text_current_vip_exp_max"));
		Assert.Equal("VIP 0", Text("vip_dialog_list(Clone)/vip_info/text_name"));
		GameRun.Tap("vip_dialog_list(Clone)/list/list_1");
		GameRun.Until(() => Text("vip_dialog_list(Clone)/vip_info/text_name") == "VIP 1");
		Assert.Equal("Stamina refill\n", Text("vip_dialog_list(Clone)/vip_info/text_daily_offer_name"));
		// the bonus column holds the tier's bonuses alone, not its daily offers too
		Assert.Equal("Raid ticket\n", Text("vip_dialog_list(Clone)/vip_info/text_vip/text_vip_bonus_name"));
		GameRun.Tap("vip_dialog_list(Clone)/vip_back");
		GameRun.Tap("option_setting(Clone)/DLG/button_header/bt_option_close");

		// the special bundles, priced by the store; a buy stays refused
		Press("bt_spbundle", "bundlePopup3D(Clone)/m_listDrag/list_0/bt_buy");
		Assert.Equal("30%", EngineLoop.Find("bundlePopup3D(Clone)/m_listDrag/list_0/bundle_1(Clone)/BG/Discount/Text_Percent").GetComponent<TextMesh>().text);
		// its detail, titled with the bundle's header, and closed again
		GameRun.Tap("bundlePopup3D(Clone)/m_listDrag/list_0/bundle_1(Clone)/BG/bt_detail");
		GameRun.Until("bundlePopupDetail(Clone)/DLG/bt_close/bt_close");
		Assert.NotNull(EngineLoop.Find("bundlePopupDetail(Clone)/DLG/title/header_text"));
		GameRun.Tap("bundlePopupDetail(Clone)/DLG/bt_close/bt_close");
		GameRun.Until(() => EngineLoop.Find("bundlePopupDetail(Clone)") == null);
		GameRun.Tap("bundlePopup3D(Clone)/m_listDrag/list_0/bt_buy");
		GameRun.Until("GameDialog(Clone)/DLG/dialog/header");
		Assert.Equal("purchase_locked_warning_header", Text("GameDialog(Clone)/DLG/dialog/header"));
		Assert.Empty(EngineLoop.Errors);
	}
}
