/*
 * Draws the player's battle item bag as belt slots and lets the player tap a slot or refill the
 * bag. Start looks up the children named "itm_1", "itm_2" and so on, and Update then polls their
 * Up flags each frame. A tapped slot gets the highlight and is reported to mainList. Refill sends
 * the bag as JSON to the service; when the reply reports success, the save is updated, the belt
 * and mainList are redrawn and the optional refill callback runs. mainList is used without a null
 * check, so it has to be assigned before a tap or a successful refill.
 */
using UnityEngine;
using LitJson;
using System;

public class InventoryBeltDialog : MonoBehaviour {

	private BattleItemBag mBag;
	private HudInput[] m_ItemSel;
	private StarShow[] m_starShow;
	private HudInput m_btRefill;
	private UnityEngine.GameObject m_HiLight;
	
	private TypogenicText[] m_textNum;
	
	private UnityEngine.Vector3[] itmPos;

	private int nSelectID = -1;
	private Sprite m_BlankSprite;
	internal InventoryMainList mainList;

	private bool bEnable = true;

	private bool m_bStart = false;
	
	// Use this for initialization
	void Start () {
		if(!ABLoader.IsReady()){
			return;
		}
		mBag = GamePlay.data.Player.ItemBag;
		// The three UI arrays always hold six entries, while the loop below fills only the first
		// numItm of them.
		itmPos 		= new Vector3[mBag.numItm];
		m_ItemSel 	= new HudInput[6];
		m_textNum 	= new TypogenicText[6];
		m_starShow	= new StarShow[6];
		m_HiLight 	= transform.Find("hi_light").gameObject;
		m_HiLight.SetActive(false);
		m_btRefill = transform.Find("bt_refill").GetComponent<HudInput>();
		for (int iBelt = 0; iBelt < mBag.numItm; iBelt++) {
			m_ItemSel[iBelt] = transform.Find("itm_"+(iBelt+1)).GetComponent<HudInput>();
			m_textNum[iBelt] = transform.Find("itm_"+(iBelt+1)+"/text_num").GetComponent<TypogenicText>();
			m_starShow[iBelt] = transform.Find("itm_"+(iBelt+1)+"/star").GetComponent<StarShow>();

			itmPos[iBelt] = m_ItemSel[iBelt].transform.position;
			// This is reassigned on every pass, so the blank sprite is the starting sprite of the
			// last slot. It is read before UpdateBattleItemBag swaps any sprite.
			m_BlankSprite = m_ItemSel[iBelt].GetComponent<SpriteRenderer>().sprite;
		}
		UpdateBattleItemBag();

		// Update does nothing until this flag is set, so an early return from Start leaves the
		// belt inert.
		m_bStart = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!m_bStart){
			return;
		}
		// While loading, or while another inventory dialog is open, the button states are cleared
		// every frame so a press made then does not act later.
		if(!ABLoader.IsReady() || CallService.Use(this).IsLoading() ){
			if(m_ItemSel!=null){
			for (int iSel = 0; iSel < m_ItemSel.Length; iSel++) {
				m_ItemSel[iSel].ClearBtn();
			}
			}
			if(m_btRefill !=null) m_btRefill.ClearBtn();
			return;
		}
		
		if(InventoryDialog.mDialog != null){
			for (int iBelt = 0; iBelt < m_ItemSel.Length; iBelt++) {
				m_ItemSel[iBelt].ClearBtn();
			}
			return;
		}
		if(!bEnable) return;
		
		// If several slots report Up in the same frame, each one runs UpdateIconSelected in turn
		// and the highest index ends up selected.
		for (int iBelt = 0; iBelt < m_ItemSel.Length; iBelt++) {
			if(m_ItemSel[iBelt].Up){
				nSelectID = iBelt;
				UpdateIconSelected();
			}
		}
		
		for (int iBelt = 0; iBelt < m_ItemSel.Length; iBelt++) {
			m_ItemSel[iBelt].ClearBtn();
		}

		if (m_btRefill.Up) {
            JsonData jsLimitSlot = GamePlay.data.Player.ItemBag.JSON();
            CallService.Use(this).RefillItem(CBRefillItem, jsLimitSlot);
		}
		m_btRefill.ClearBtn();
	}

	void CBRefillItem(bool bAccess, string strResult) {
		if(bAccess){
			JsonReader jsRead = new JsonReader(strResult);
			JsonData jsRoot = JsonMapper.ToObject(jsRead);
			
			// The status is compared as the text "1". Any other status is ignored without a
			// message; only a failed request shows the error box.
			if(jsRoot["status"].ToString() == "1"){
				JsonData jsData = jsRoot["data"];
				GamePlay.data.UpdateGameSave(jsData);
                SceneManage.PlaySound("itemAdd");
                UpdateBattleItemBag();
                mainList.UpdateItemSlot();

                if(m_acCBRefill != null){
                    m_acCBRefill();
                }
            }
		}else{
			GameUtil.ShowMessageBox("ERROR","Access server fail!!!",null,"UI_3");
		}
	}

	System.Action m_acCBRefill;
	public void SetCallBackRefill(System.Action ac){
		m_acCBRefill = ac;
	}

	internal void UpdateBattleItemBag(){
		mBag = GamePlay.data.Player.ItemBag;
		m_HiLight.SetActive(false);
		for (int iBelt = 0; iBelt < m_ItemSel.Length; iBelt++) {

			// A null slot and an empty slot are treated alike: blank sprite, no stars, empty
			// count.
			ItemSlot beltSlot = mBag.Item(iBelt);
			if( beltSlot != null && mBag.Item(iBelt).IsHaveItem() ) {	
				m_ItemSel[iBelt].GetComponent<SpriteRenderer>().sprite = beltSlot.GetItemSprite();	
				m_starShow[iBelt].gameObject.SetActive(true);
				m_starShow[iBelt].ShowStar(	beltSlot.Star() );			
				
				// A slot holding 3 items shows "X 3".
				m_textNum[iBelt].Text = "X "+ mBag.Num(iBelt);			
			}else{
				m_ItemSel[iBelt].GetComponent<SpriteRenderer>().sprite = m_BlankSprite;
				m_starShow[iBelt].gameObject.SetActive(false);
				m_textNum[iBelt].Text = string.Empty;
			}
		}
	}
	
	internal void Disable () {
		bEnable = false;
		m_HiLight.gameObject.SetActive(false);
		// Every child sprite is greyed, the refill button included. Enable later sets them all to
		// white, not back to their earlier colours.
		SpriteRenderer[] arrSpr = GetComponentsInChildren<SpriteRenderer>();
		foreach (var Spr in arrSpr) {
			Spr.color = new Color(0.6f,0.6f,0.6f);	
		}
		
		TypogenicText[] arrText = GetComponentsInChildren<TypogenicText>();
		foreach (var Txt in arrText) {
			Txt.ColorBottomLeft = new Color(0.6f,0.6f,0.6f);	
		}
		for (int iSel = 0; iSel < m_ItemSel.Length; iSel++) {
			m_ItemSel[iSel].m_bEnable = false;
		}
		m_btRefill.m_bEnable = false;
	}

	internal void ClearSelection(){
		m_HiLight.SetActive(false);
	}
	
	internal void Enable () {
		bEnable = true;
		SpriteRenderer[] arrSpr = GetComponentsInChildren<SpriteRenderer>();
		foreach (var Spr in arrSpr) {
			Spr.color = Color.white;	
		}
		
		TypogenicText[] arrText = GetComponentsInChildren<TypogenicText>();
		foreach (var Txt in arrText) {
			Txt.ColorBottomLeft = Color.white;	
		}
		for (int iSel = 0; iSel < m_ItemSel.Length; iSel++) {
			m_ItemSel[iSel].m_bEnable = true;
		}
		m_btRefill.m_bEnable = true;
	}
	
	void UpdateIconSelected () {
		ItemSlot iSlot 	= null;
		// A null slot hides the highlight, but mainList is still notified and receives null.
		iSlot = mBag.Item(nSelectID);
		if( iSlot != null ){
			Vector3 vBox = m_ItemSel[nSelectID].transform.position;
			m_HiLight.SetActive(true);
			// The highlight keeps its own z and takes only x and y from the slot, so its draw
			// depth does not change.
			vBox.z = m_HiLight.transform.position.z;
			m_HiLight.transform.position = vBox;
		}else{
			m_HiLight.SetActive(false);
		}		
		mainList.UpdateIconSelectFromBelt(iSlot);
	}
}
