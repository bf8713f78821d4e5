/*
 * Shows a character's evolution screen: current and next-form stats, up to five required materials
 * with owned/needed counts, and an evolve button priced from the character's maximum level.
 * SetMainCharacter stores the character and rebuilds the whole view through PrepareDetail. Start
 * and Update do nothing until the asset loader is ready, and Update calls Start again while the UI
 * camera is unset. Each frame a held touch is raycast against the material slots to show a detail
 * popup above the touched one. Pressing evolve checks gold and sends the request; a status of 1
 * applies the returned save data and moves to the evolution scene.
 */
using UnityEngine;
using LitJson;
using System;

public partial class PrepareEvo : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		// Leaves m_uiCam null when the loader is not ready, which makes Update retry Start later.
		if(!ABLoader.IsReady())
			return;
		
		m_sprCurrent = transform.Find("EvoPic/CurrentPic").GetComponent<SpriteRenderer>();
		m_sprFuture = transform.Find("EvoPic/FuturePic").GetComponent<SpriteRenderer>();
		
		// The first material slot's original sprite is captured only once and used later as the
		// placeholder for empty material slots.
		if(m_sprBase == null)
			m_sprBase = transform.Find("EvoItemSlot/evomat_1").GetComponent<SpriteRenderer>().sprite;
		
		m_btEvo = transform.Find("evolveButton").GetComponent<HudInput>();
		m_btEvo.SetMouseUpCallback( OnBtEvo );
		
		// The character may not be set yet; PrepareDetail assigns these sprites again once
		// SetMainCharacter is called.
		if(m_mainChar != null)
		{
			m_sprCurrent.sprite = m_mainChar.GetStaticCharData().GetCharIcon();
			m_sprFuture.sprite = m_mainChar.GetStaticCharData().GetEvoCharIcon();
		}
		
		m_uiCam = GameObject.FindWithTag("ui_cam").GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!ABLoader.IsReady())
			return;
		
		// m_uiCam acts as the initialization flag, so Start is re-run here until it has completed
		// after loading.
		if(m_uiCam == null)
			Start();
		
		ProcessTouchMaterialBox();
	}
	/// <summary>
	/// While GameUtil.IsTouchDown is true, the touch point is converted to world space through the
	/// UI camera and raycast with a zero direction, which returns the 2D collider under that point.
	/// </summary>
	void ProcessTouchMaterialBox()
	{
		//touch
		if(GameUtil.IsTouchDown())	//raycast 
		{
			Vector3 screenTouchPos = GameUtil.TouchPos;
			Vector3 wTouchPos = m_uiCam.ScreenToWorldPoint(screenTouchPos);
			
			RaycastHit2D hit = Physics2D.Raycast((Vector2)wTouchPos,Vector2.zero);
			
			if(hit)
			{
				if(hit.transform.gameObject.name.Contains("evomat_"))
				{
					// Slot objects are named evomat_1 to evomat_5, so removing the prefix and
					// subtracting one gives a 0-based index; evomat_3 gives 2.
					string evonumstr = hit.transform.gameObject.name.Replace("evomat_",string.Empty);
					
					int evoidx = int.Parse(evonumstr) - 1;
					
					// The popup is rebuilt only when the touched slot changes, so holding on one
					// material does not reposition it each frame. Any other hit, no hit or no
					// touch clears the selection and hides the popup.
					if(m_nCurrentEvoItmSelect != evoidx)
					{
						m_nCurrentEvoItmSelect = evoidx;
						GameItemData gItem = m_mainChar.GetStaticCharData().GetEvoItm(evoidx,m_mainChar.m_CharacterSlotUse.CLASS);
	                    OnMatShow(gItem,hit.transform.position);
					}
					
				
				}else
				{
					ResetShowMat();
				}
			}
			else
			{
				ResetShowMat();
			}
		}
		else
		{
			ResetShowMat();
		}
	}
	void ResetShowMat()
	{
		// Resetting to -1 makes the next touch on any material, including the one just shown, open
		// the popup again.
		m_nCurrentEvoItmSelect = -1;
		OnMatShow(null,Vector3.zero);
	}
	
	public bool IsShow()
	{
		return m_bShow;
	}
	public void Hide()
	{
		m_bShow = false;
		gameObject.SetActive(false);
	}
	
	public void Show()
	{
		m_bShow = true;
		gameObject.SetActive(true);	
	}	
	
    public void SetMainCharacter(GameCharacter gDat)
	{
		m_mainChar = gDat;
		PrepareDetail();
	}
	
	void OnBtEvo(GameObject go)
	{
		// Gold is compared with the price computed in PrepareDetail; when it is short, the message
		// box callback opens the gold purchase screen and no request is sent.
		if(GamePlay.data.Player.Gold < m_nEvoPrice)
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("WARNING"),GameUtil.TEXT("money_not_enough"),()=>{
					
					Purchase.ShowPurchaseGold();
				
			},"UI_12");
			return;
		}
		
		// A request already in progress blocks another, so repeated presses send only one
		// evolution request.
		if(!CallService.Use(this).IsLoading())
		{
			SendAnalytic.SendEvo(m_mainChar.m_CharacterSlotUse.CharID,m_mainChar.m_CharacterSlotUse.CharData.Name);
			CallService.Use(this).Evolution(CBEvoDone,m_mainChar.m_CharacterSlotUse.CharID);				
		}
	}
		
	/// <summary>
	/// access reports whether the call succeeded; the JSON reply is acted on only when status is
	/// "1", and any other status leads to no change.
	/// </summary>
	void CBEvoDone(bool access,string result)
	{
		print("Callback EvoDone");
		
		if(access)
		{
			JsonReader jr = new JsonReader(result);
			JsonData chararrdat = JsonMapper.ToObject(jr);
			
			if(chararrdat["status"].ToString()=="1")
			{
				StorySystem.SendGameMessage("evolution");
				
				JsonData userdat = chararrdat["data"];
		
               	// The save is updated from the reply before the evolution scene is queued, and
               	// new_char_id from the same data is handed to that scene together with the current
               	// slot.
               	GamePlay.data.UpdateGameSave(userdat,true);
				
				SceneEvolution.SetCharacterEvo(m_mainChar.m_CharacterSlotUse,userdat["new_char_id"].ToString());
				
				SceneManage.SetNextSceneNameFade("SceneEvolution",false);
			}
		}
		else
		{
			GameUtil.ShowMessageBox("ERROR","Cant connect to server.", ()=>{ CBCloseMSGBox(); },"UI_12");
		}
	}
	
	void CBCloseMSGBox()
	{
		
	}
	
	void OnMatShow(GameItemData gItem,Vector3 vPos)
	{
		if(gItem != null)
		{
			GameObject clone;
			
			// The popup is loaded and instantiated once and then reused; its layer is changed to
			// UI_5.
			if(m_goInvDetail == null)
			{
				clone = (GameObject)Resources.Load("ui/shop/dialog_craft_detail");
				clone = GameObject.Instantiate(clone,Vector3.zero,Quaternion.identity) as GameObject;
				
				m_goInvDetail = clone.GetComponent<DialogCraftDetail>();
				
				GameUtil.ChangeLayers(LayerMask.NameToLayer("UI_5"),clone);
			}
			
			m_goInvDetail.Show(gItem);
			m_goInvDetail.gameObject.SetActive(true);
			Vector3 vInvPos = vPos;
			// z is fixed at -7, and y is raised by the popup height plus 0.5 so it sits above the
			// slot: a slot at y = 1 with a popup 2 high places it at y = 3.5.
			vInvPos.z = -7.0f;
			vInvPos.y += m_goInvDetail.GetSize().y+0.5f;
			
			m_goInvDetail.transform.position = vInvPos;
			// Assigning parent keeps the world position set above, so the popup stays over the
			// slot.
			m_goInvDetail.transform.parent = transform;
		}
		else
		{
			if(m_goInvDetail != null)
			{
				m_goInvDetail.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Reads stats, stars, materials and button state from m_mainChar and writes them into the
	/// child UI, so m_mainChar must be set before this runs.
	/// </summary>
	void PrepareDetail()
	{
		
		// The button callback is bound here as well as in Start because this can run before Start.
		m_btEvo = transform.Find("evolveButton").GetComponent<HudInput>();
		m_btEvo.SetMouseUpCallback( OnBtEvo );
		
		// Both arrays share one index order: level, HP, attack, defense, magic, spirit, accuracy,
		// evade, speed and critical rate.
		TypogenicText[] currStatTxt = new TypogenicText[10];
		TypogenicText[] futureStatTxt = new TypogenicText[10];
		
		currStatTxt[0] = transform.Find("StatusDetail/CurrentStatus/TextLevel").GetComponent<TypogenicText>();
		currStatTxt[1] = transform.Find("StatusDetail/CurrentStatus/TextHP").GetComponent<TypogenicText>();
		currStatTxt[2] = transform.Find("StatusDetail/CurrentStatus/TextAtk").GetComponent<TypogenicText>();
		currStatTxt[3] = transform.Find("StatusDetail/CurrentStatus/TextDef").GetComponent<TypogenicText>();
		currStatTxt[4] = transform.Find("StatusDetail/CurrentStatus/TextMag").GetComponent<TypogenicText>();
		currStatTxt[5] = transform.Find("StatusDetail/CurrentStatus/TextSpirit").GetComponent<TypogenicText>();
		currStatTxt[6] = transform.Find("StatusDetail/CurrentStatus/TextAccuracy").GetComponent<TypogenicText>();
		currStatTxt[7] = transform.Find("StatusDetail/CurrentStatus/TextEvade").GetComponent<TypogenicText>();
		currStatTxt[8] = transform.Find("StatusDetail/CurrentStatus/TextSpd").GetComponent<TypogenicText>();
		currStatTxt[9] = transform.Find("StatusDetail/CurrentStatus/TextCrirate").GetComponent<TypogenicText>();
		
		futureStatTxt[0] = transform.Find("StatusDetail/FutureStatus/TextLevel").GetComponent<TypogenicText>();
		futureStatTxt[1] = transform.Find("StatusDetail/FutureStatus/TextHP").GetComponent<TypogenicText>();
		futureStatTxt[2] = transform.Find("StatusDetail/FutureStatus/TextAtk").GetComponent<TypogenicText>();
		futureStatTxt[3] = transform.Find("StatusDetail/FutureStatus/TextDef").GetComponent<TypogenicText>();
		futureStatTxt[4] = transform.Find("StatusDetail/FutureStatus/TextMag").GetComponent<TypogenicText>();
		futureStatTxt[5] = transform.Find("StatusDetail/FutureStatus/TextSpirit").GetComponent<TypogenicText>();
		futureStatTxt[6] = transform.Find("StatusDetail/FutureStatus/TextAccuracy").GetComponent<TypogenicText>();
		futureStatTxt[7] = transform.Find("StatusDetail/FutureStatus/TextEvade").GetComponent<TypogenicText>();
		futureStatTxt[8] = transform.Find("StatusDetail/FutureStatus/TextSpd").GetComponent<TypogenicText>();
		futureStatTxt[9] = transform.Find("StatusDetail/FutureStatus/TextCrirate").GetComponent<TypogenicText>();
		
		m_textEvoGold = transform.Find("evolveButton/text_gold").GetComponent<TypogenicText>();
		
		CharacterStat cStat = m_mainChar.m_CharacterSlotUse.ChStat;
		
		currStatTxt[0].Text = string.Empty+m_mainChar.m_CharacterSlotUse.m_nLevel;
		
		currStatTxt[1].Text = string.Empty+cStat.HPMAX;
		currStatTxt[2].Text = string.Empty+cStat.ATK;
		currStatTxt[3].Text = string.Empty+cStat.DEF;
		currStatTxt[4].Text = string.Empty+cStat.MAG;
		currStatTxt[5].Text = string.Empty+cStat.SPIRIT;
		currStatTxt[6].Text = string.Empty+cStat.ACC;
		currStatTxt[7].Text = string.Empty+cStat.EVD;
		currStatTxt[8].Text = string.Empty+cStat.SPEED;
		currStatTxt[9].Text = string.Empty+cStat.CRIRATE;
		
		// UpgradeID selects the next form; if no data is found, the future column and the price
		// show dashes, and the future stars, limit badge and arrow are hidden.
		GameCharacterData gNext = HeroDataBase.CharData(m_mainChar.GetStaticCharData().UpgradeID) as GameCharacterData;
		
		if(gNext == null)
		{
			futureStatTxt[0].Text = "-";
			futureStatTxt[1].Text = "-";
			futureStatTxt[2].Text = "-";
			futureStatTxt[3].Text = "-";
			futureStatTxt[4].Text = "-";
			futureStatTxt[5].Text = "-";
			futureStatTxt[6].Text = "-";
			futureStatTxt[7].Text = "-";
			futureStatTxt[8].Text = "-";
			futureStatTxt[9].Text = "-";
			
			StarShow trStar = transform.Find("EvoPic/FuturePic/star").GetComponent<StarShow>();
			TypogenicText txtLimit = transform.Find("EvoPic/FuturePic/text_limit").GetComponent<TypogenicText>();
			trStar.gameObject.SetActive(false);
			txtLimit.gameObject.SetActive(false);
			
			transform.Find("EvoPic/nextarrow").gameObject.SetActive(false);
			
            m_textEvoGold.Text = "------";

		}else
		{
			// The next form's stats are shown at level 1, which reads index 0 of its stat table.
			int nNextLv = 1;
			if(nNextLv<1) nNextLv = 1;
			
			CharacterStat pStat = gNext.GetChStat(nNextLv-1);
			
			futureStatTxt[0].Text = string.Empty+nNextLv;			
			futureStatTxt[1].Text = string.Empty+pStat.HPMAX;
			futureStatTxt[2].Text = string.Empty+pStat.ATK;
			futureStatTxt[3].Text = string.Empty+pStat.DEF;
			futureStatTxt[4].Text = string.Empty+pStat.MAG;
			futureStatTxt[5].Text = string.Empty+pStat.SPIRIT;
			futureStatTxt[6].Text = string.Empty+pStat.ACC;
			futureStatTxt[7].Text = string.Empty+pStat.EVD;
			futureStatTxt[8].Text = string.Empty+pStat.SPEED;
			futureStatTxt[9].Text = string.Empty+pStat.CRIRATE;
			
			StarShow trStar = transform.Find("EvoPic/FuturePic/star").GetComponent<StarShow>();
			TypogenicText txtLimit = transform.Find("EvoPic/FuturePic/text_limit").GetComponent<TypogenicText>();
			trStar.ShowStar(gNext.Stars);
			trStar.gameObject.SetActive(true);
			
			// The future limit badge shows CLASS minus one and appears only when that is positive:
			// CLASS 3 shows +2, and CLASS 1 hides it.
			if(m_mainChar.m_CharacterSlotUse.CLASS-1 >0)
			{
				txtLimit.gameObject.SetActive(true);
				txtLimit.Text = "+"+(m_mainChar.m_CharacterSlotUse.CLASS-1);
			}
			else
			{
				txtLimit.gameObject.SetActive(false);
				txtLimit.Text = string.Empty;
			}
			
			// The price is the max level times 1000, so a max level of 60 costs 60000 gold.
			m_nEvoPrice = (int)m_mainChar.m_CharacterSlotUse.m_nLevelMax * 1000;
			
			m_textEvoGold.Text = string.Empty+m_nEvoPrice;
			transform.Find("EvoPic/nextarrow").gameObject.SetActive(true);
		}
		
		// All five slots are rebuilt on each call; a slot whose icon comes back null gets the base
		// sprite and is hidden.
		m_sprEvoItm = new SpriteRenderer[5];
		m_sprEvoItmTextNum = new TypogenicText[5];
		
		if(m_sprBase == null)
			m_sprBase = transform.Find("EvoItemSlot/evomat_1").GetComponent<SpriteRenderer>().sprite;
		
		// bCanEvoFull becomes false when any shown material has fewer owned than needed; hidden
		// slots never affect it.
		bool bCanEvoFull = true;
		for(int i=0;i<5;i++)
		{
			m_sprEvoItm[i] = transform.Find("EvoItemSlot/evomat_"+(i+1)).GetComponent<SpriteRenderer>();
			m_sprEvoItmTextNum[i]= transform.Find("EvoItemSlot/evomat_"+(i+1)+"/text_use").GetComponent<TypogenicText>();
			
			Sprite sEvoItm = m_mainChar.GetStaticCharData().GetEvoItmIcon(i,m_mainChar.m_CharacterSlotUse.CLASS);
			string strEvoId = m_mainChar.GetStaticCharData().EvoItemId(i,m_mainChar.m_CharacterSlotUse.CLASS);
			
			if(sEvoItm == null)
			{
				sEvoItm = m_sprBase;
				m_sprEvoItm[i].gameObject.SetActive(false);
			}
			else
			{
				int nNum = GamePlay.data.Player.GetNumItem(strEvoId);
				int nUse = m_mainChar.GetStaticCharData().EvoItemIdNumUse(i,m_mainChar.m_CharacterSlotUse.CLASS);
				// The count reads owned/needed, so 3/5 means 3 owned and 5 needed, which turns the
				// text red, greys the icon and blocks evolution.
				m_sprEvoItmTextNum[i].Text = string.Empty+nNum+"/"+nUse;
				if(nUse > nNum)
				{
					bCanEvoFull = false;
					m_sprEvoItmTextNum[i].ColorBottomLeft = Color.red;
					m_sprEvoItm[i].color = new Color(0.7f,0.7f,0.7f);
				}
				else
				{
					m_sprEvoItmTextNum[i].ColorBottomLeft = Color.white;
					m_sprEvoItm[i].color = Color.white;
				}
				
				m_sprEvoItm[i].gameObject.SetActive(true);
			}
			
			m_sprEvoItm[i].sprite = sEvoItm;
		}
		
		m_sprCurrent = transform.Find("EvoPic/CurrentPic").GetComponent<SpriteRenderer>();
		m_sprFuture = transform.Find("EvoPic/FuturePic").GetComponent<SpriteRenderer>();
		
		StarShow currStar = transform.Find("EvoPic/CurrentPic/star").GetComponent<StarShow>();
		TypogenicText currLimit = transform.Find("EvoPic/CurrentPic/text_limit").GetComponent<TypogenicText>();
		
		currStar.ShowStar(m_mainChar.m_CharacterSlotUse.Star);
		if(m_mainChar.m_CharacterSlotUse.CLASS > 0)
		{
			currLimit.gameObject.SetActive(true);
			currLimit.Text = "+"+m_mainChar.m_CharacterSlotUse.CLASS;
		}
		else
		{
			currLimit.gameObject.SetActive(false);
			currLimit.Text = string.Empty;
		}
		
		// The button is enabled only when the slot reports it can evolve and every shown material
		// is sufficient; gold is checked only when it is pressed.
		m_btEvo.m_bEnable = false;
		if(m_mainChar.m_CharacterSlotUse.IsCanEvo() && bCanEvoFull!=false)
		{
			m_btEvo.m_bEnable = true;
			GameUtil.UpdateBtnSelected(m_btEvo,Color.white);
		}else
		{
			GameUtil.UpdateBtnSelected(m_btEvo,Color.gray);
		}
		
		if(m_mainChar != null)
		{
			m_sprCurrent.sprite = m_mainChar.GetStaticCharData().GetCharIcon();
			m_sprFuture.sprite = m_mainChar.GetStaticCharData().GetEvoCharIcon();

			// The future portrait is hidden when there is no evolved icon to show.
			if(m_sprFuture.sprite == null)
				m_sprFuture.gameObject.SetActive(false);
			else
				m_sprFuture.gameObject.SetActive(true);
		}
	}
}
