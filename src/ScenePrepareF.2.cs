/*
 * Shows a visited friend's team and hands off to character, inventory and back screens. Start
 * reads the static friend fields, turns on visit mode and sets m_nState to 0. Update then loads
 * the models, and each arrival goes through OnGotModel, which counts it and places it with its
 * star widget. Once every model has arrived the state reaches 3, which unlocks model clicks and
 * buttons. Screens opened from here hide the main objects and models, and their close callbacks
 * show them again. OnDestroy destroys the models and clears visit mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

using LitJson;

public class ScenePrepareF : SceneManage
{
	public ScenePrepareF()
	{
		m_fTouchTime = 1f;
		// Starts true so the first button press is accepted; OnButtonClick clears it until
		// ChangeScene runs.
		m_bReadyMenu = true;
		// Subtracted from the star widget's y in OnGotModel so the stars sit below the model's
		// anchor point.
		m_fStarOffsetY = 0.25f;
	}

	static ScenePrepareF ()
	{
		// Default avatar id, so the int.Parse in Start has a value when no other id was set before
		// the scene loads.
		s_strAvatarId = "1";
	}

	/// <summary>
	/// These three fields are read only in Start, so they must be assigned before this scene
	/// starts.
	/// </summary>
	public static string s_strFbId;
	public static string s_strAvatarId;
	public static string s_strFriendName;

	public override void Start()
	{
		base.Start ();

		// Update also returns while the loader is not ready, so nothing below runs and no models
		// are requested.
		if( !ABLoader.IsReady() )
		{
			return;
		}

		StoryRuntime.Get().StopStory();

		PlayBGMusic("prepareMenu_final", true, 0f);

		m_tSlot = GamePlay.GetCurrentTeam ();
		m_numHeroInteam = m_tSlot.numHero;
		m_StarShow = new StarShow[4];

		// The position group is chosen by team size, e.g. 3 heroes gives "hero_group_pos_3", and
		// its children are indexed by load order.
		tfGroupUse = this.transform.Find ("main_obj/hero_group_pos_" + m_numHeroInteam);
		
		m_CameraCharList = GameObject.Find("SceneCharList").transform.Find("Camera_CharList").gameObject;
		m_CameraCharList.SetActive(false);

		//UI
		m_UIButtons = GetComponentsInChildren<Button>();

		m_bMainSceneInit = true;
		m_camMain3d = Camera.main;
		m_camUI = GameObject.Find("UI_Camera").GetComponent<Camera>();

		ABLoader.UnloadAll( false );

		// State 0 makes Update create the model array and request the models on its next ready
		// frame.
		m_nState = 0;

		GamePlay.s_bVisitFriendMode = true;

		UserAvatar ua = GetComponentInChildren<UserAvatar>();
		ua.m_bShowSelf = false;
		ua.strUrl = s_strFbId;
		ua.m_avatarId = int.Parse(s_strAvatarId);//fb
		ua.ShowPic();

		TextMesh tm = transform.Find("main_obj/PlayerConsole/playerConsole/PlayerName").GetComponent<TextMesh>();
		tm.text = s_strFriendName;

		//vip
		TypogenicText tt = transform.Find("main_obj/PlayerConsole/playerConsole/VIP").GetComponent<TypogenicText>();
		tt.Text = GameUtil.TEXT("VIP") + " " + GamePlay.data.Player.VIPLEVEL;
	}

	private void InstatiateModel( int nId = 0)
	{
		// m_nNumCount counts requested models and m_nMaxLoad counts arrived ones; OnGotModel
		// compares the two.
		m_nNumCount = 0;
		m_nMaxLoad = 0;
		//star
		for( int i=0; i<m_StarShow.Length; i++ )
		{
			m_StarShow[i] = transform.Find( "main_obj/star_"+(i+1) ).GetComponent<StarShow>();
			m_StarShow[i].gameObject.SetActive( false );
		}

		// Empty slots are skipped, so tags are compacted: filled slots 0 and 2 get tags 0 and 1,
		// which match the child and star indices.
		for( int i=0; i<4; i++ )
		{
			CharacterSlot cSlotUse = m_tSlot.Character(i);
			
			if( cSlotUse != null )
			{
				StartCoroutine( ShowEffectA("Effect_Pheonix", tfGroupUse.GetChild(m_nNumCount).position ) );
				cSlotUse.GetModelGameObject( GameUtil.CorutineUse(), OnGotModel, m_nNumCount );
				m_nNumCount++;
			}
		}
		
		// With no heroes no callback will arrive, so the state advances here instead.
		if( m_nNumCount == 0 )
		{
			m_nState = 1;
		}
	}

	private IEnumerator ShowEffectA( string strName, Vector3 vPos )
	{
		// Loads the effect asynchronously, polls at each frame end, then spawns it at vPos with no
		// rotation.
		AssetBundleRequest resourceRequest = ABLoader.LoadAsync("skill_effect", strName, typeof(GameObject));
		if (resourceRequest == null) 
			yield break;
		
		while (!resourceRequest.isDone) {
			yield return new WaitForEndOfFrame();
		}
		
		if (resourceRequest.asset != null) {
			GameObject goUse = (GameObject)Instantiate (resourceRequest.asset, vPos, Quaternion.identity);

			// GameParticle is added only when the prefab carries neither effect component.
			if( goUse.GetComponent<GameParticle>() == null && 
			    goUse.GetComponent<GameModelEffect>() == null )
			{
				goUse.AddComponent<GameParticle>();
			}
		}
	}

	private void OnGotModel( GameObject go, int nTag )
	{
		// Arrivals are counted before the early return, so the state still advances when the model
		// is not stored. For example, with 3 requests the third arrival sets state 1.
		m_nMaxLoad++;
		if( m_nMaxLoad >= m_nNumCount )
		{
			m_nState = 1;
		}

		// After DestroyModel the array is null, and a late model is then neither stored nor
		// positioned.
		if( !m_bMainSceneInit || m_gCharsF == null )
		{
			return;
		}

		GameCharacter gc = go.GetComponent<GameCharacter>();
		m_gCharsF[nTag] = go;
		m_gCharsF[nTag].GetComponent<GameCharacter>().m_CBClick = OnModelClick;
		
		m_gCharsF[nTag].transform.position = tfGroupUse.GetChild(nTag).position;
		m_gCharsF[nTag].transform.rotation = tfGroupUse.GetChild(nTag).rotation;
		
		gc.m_bModelOnly = true;
		gc.m_bShadow = true;

		Animator anim = m_gCharsF[nTag].GetComponent<Animator>();
		// Each idle animation starts at a random normalized time between 0 and 1.3, so the models
		// do not move in step.
		anim.Play("Idle", -1, UnityEngine.Random.Range(0f, 1.3f));
		
		//star
		m_StarShow[nTag].gameObject.SetActive( true );
		m_StarShow[nTag].ShowStar( gc.m_CharacterSlotUse.CharData.Stars );
		
		//show star 2d
		Vector3 vPos = tfGroupUse.GetChild(nTag).position;
		// With m_bUseTop the anchor is raised by the model's HP bar offset.
		if( m_bUseTop )
		{
			vPos.y += gc.m_HpBaroffset;
		}
		// The world point is projected to the screen by the 3D camera, then unprojected by the UI
		// camera, so the star widget overlays the model.
		Vector3 vScreen = m_camMain3d.WorldToScreenPoint( vPos );
		Vector3 vUILoc = m_camUI.ScreenToWorldPoint( vScreen );
		vUILoc.y -= m_fStarOffsetY;
		m_StarShow[nTag].transform.position = vUILoc;
		
		m_StarShow[nTag].GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT("LV.") + " " + gc.m_CharacterSlotUse.m_nLevel;
	}

	protected override void Update()
	{
		base.Update ();

		if( !ABLoader.IsReady() )
		{
			return;
		}

		// States: 0 loads models, 1 means all have arrived, 2 waits for the login event, and 3 is
		// ready for input.
		if( m_nState == 0 )
		{
			// The non-null array stops InstatiateModel from running again until DestroyModel
			// clears it.
			if( m_gCharsF == null )
			{
				m_gCharsF = new GameObject[4];
				InstatiateModel( 0 );
			}
		}
		else if( m_nState == 1 )
		{
			m_nState = 3;	// show bt
		}
		else if( m_nState == 2 )	//waiting login
		{
			// The state leaves 2 only once the login event object is gone.
			if( m_LogInEvent == null )
			{
				m_nState = 3;
			}
			return;
		}
	}

	private void OnModelClick( GameCharacter gc )
	{
		// Clicks are ignored while any dialog, fade-in or story lock is active, or before the
		// state reaches 3.
		if( m_WebView != null ||
		   m_LogInEvent != null ||
		   m_achievementBox != null ||
		   m_GiftBox != null ||
		   GameUtil.gd != null ||
		   m_QuestComplete != null ||
		   m_OfferDlg != null ||
		   !m_bMainSceneInit ||
		   m_bShowFadeIn ||
		   StoryRuntime.Get().IsLockMode() ||
		   StoryRuntime.Get().IsWaitTime() ||
		   (m_nState < 3) )
		{
			return;
		}

		PlayClick();
		
		transform.Find ("main_obj").gameObject.SetActive (false);
		
		StorySystem.SendGameMessage ("click character");

		if (goCharList == null)
			goCharList = (GameObject)Resources.Load ("Prepare/CharacterListPage");

		if (m_gCharsF != null) {
				for (int i=0; i<m_gCharsF.Length; i++) {
						if (m_gCharsF [i] != null)
								m_gCharsF [i].SetActive (false);
				}
		}

		m_CameraCharList.SetActive(true);

		// The individual manage page opens with bypass mode 0, and its hide callback restores the
		// main objects.
		ShowCharacterManageIndividual( 0, gc.m_CharacterSlotUse );
	}

	public void OnButtonClick(string strBT)
	{
		if( !m_bReadyMenu )
			return;

		// m_bReadyMenu stays true on these rejections, so a later press is still accepted.
		if( GameUtil.gd != null || m_LogInEvent != null )
		{
			return;
		}

		if( m_nState < 3 )
		{
			return;
		}

		// Buttons locked by the story are ignored without clearing m_bReadyMenu.
		if( !StoryRuntime.Get().IsLock(strBT) )
		{
			m_bReadyMenu = false;
			StartCoroutine( ChangeScene( strBT ) );
		}
	}

	private IEnumerator ChangeScene( string strBT )
	{
		// The action runs one frame after the press, and the flag is restored before any branch.
		yield return null;
		m_bReadyMenu = true;

		if( strBT == "bt_hero" )
		{
			StorySystem.SendGameMessage ("bt_friend_hero");
			
			ShowCharacterList();
		}
		else if( strBT == "bt_back" )
		{
			// Skipped while another service call is loading, so repeated back presses send only
			// one token request.
			if( !CallService.Use(this).IsLoading() )
			{
				CallService.Use(this).UserLoginToken( CBLoginToken, GamePlay.data.Player.StrToken );
			}
		}
		else if( strBT == "bt_inven" )
		{
			StorySystem.SendGameMessage ("bt_friend_inven");

			// The inventory loads additively, and the two static callbacks let it hide this scene
			// and bring it back.
			Application.LoadLevelAdditiveAsync ("SceneInventory");
			InventoryDialog.s_acAfterInvLoadDone = AfterInvLoadDone;
			InventoryDialog.s_acBackFromInv = BackFromInv;
		}
	}

	private void CBLoginToken(bool access, string result)
	{
		if( access )
		{
			JsonReader jsonReader = new JsonReader (result);
			JsonData jd = JsonMapper.ToObject (jsonReader);
			
			string state = jd["status"].ToString();
			
			// Only status "1" updates the save and leaves; any other status does nothing.
			if( state == "1" )
			{
				JsonData temp = jd["data"];
				GamePlay.data.UpdateGameSave( temp, true );

				// The scene is unloaded before the back callback runs.
				UnityEngine.SceneManagement.SceneManager.UnloadScene( "ScenePrepareF" );

				if( m_acBackFromPrepareFriend != null )
					m_acBackFromPrepareFriend();
			}
		}
		else
		{
			string title = GameUtil.TEXT("ERROR");
			string text = GameUtil.TEXT("alert_access_server_fail");
			
			GameUtil.ShowMessageBox(title, text, ()=> {}, "UI_12");
		}
	}

	public void BackFromInv()
	{
		// Makes this the current scene again and reactivates it along with its models.
		m_CurScene = this;
		gameObject.SetActive (true);

		if (m_gCharsF != null) {
			for( int i=0; i<m_gCharsF.Length; i++ )
			{
				if( m_gCharsF[i] != null )
					m_gCharsF[i].SetActive( true );
			}
		}
	}

	public void AfterInvLoadDone()
	{
		gameObject.SetActive (false);

		if (m_gCharsF != null) {
			for( int i=0; i<m_gCharsF.Length; i++ )
			{
				if( m_gCharsF[i] != null )
					m_gCharsF[i].SetActive( false );
			}
		}
	}

	private void ShowCharacterList(int nBypassMode = 0)
	{
		transform.Find ("main_obj").gameObject.SetActive (false);
		
		if (goCharList == null)
			goCharList = (GameObject)Resources.Load ("Prepare/CharacterListPage");

		if (m_gCharsF != null) {
			for( int i=0; i<m_gCharsF.Length; i++ )
			{
				if( m_gCharsF[i] != null )
					m_gCharsF[i].SetActive( false );
			}
		}

		m_CameraCharList.SetActive(true);
			
		// A new list page is created on each call, and its close callback decides whether the
		// models are rebuilt.
		GameObject goChangeUse = (GameObject)Instantiate (goCharList);
		goChangeUse.GetComponent<CharacterListPage>().PrepareData();
		
		goChangeUse.GetComponent<CharacterListPage>().m_acOnClose = OnCloseCharacterList;
	}

	private void ShowCharacterManageIndividual( int nBypassMode, CharacterSlot cSlotUse )
	{
		GameObject goManageUse = (GameObject)Instantiate( Resources.Load("Prepare/CharacterManage") );
		goManageUse.GetComponent<CharacterManage>().Show( cSlotUse, true, nBypassMode );
		goManageUse.GetComponent<CharacterManage>().m_cbHide = OnCloseCharacterManage;
		m_bIndividual = true;
	}

	/// <summary>
	/// Clears visit mode, which Start set, after the models and bundles are released.
	/// </summary>
	private void OnDestroy()
	{
		DestroyModel();
		ABLoader.UnloadAll( false );

		GamePlay.s_bVisitFriendMode = false;
	}

	private void DestroyModel()
	{
		if (m_gCharsF != null) {
			for (int i=0; i<4; i++) {
				if (m_gCharsF [i] != null)
					Destroy (m_gCharsF [i]);
			}
		}

		// A null array lets Update's state 0 branch rebuild the models.
		m_gCharsF = null;
	}

	private void OnCloseCharacterManage()
	{
		transform.Find ("main_obj").gameObject.SetActive (true);
		
		m_CameraCharList.SetActive(false);
		
		for( int i=0; i<4; i++ )
		{
			if( m_gCharsF[i] != null )
				m_gCharsF[i].SetActive( true );
		}

		m_bIndividual = false;
	}
	
	private void OnCloseCharacterList( bool bUpdate, int[] nUpdateListId )
	{
		transform.Find ("main_obj").gameObject.SetActive (true);
		
		m_CameraCharList.SetActive(false);
		
		// Without an update the old models are shown again; with one, the team and position group
		// are re-read and the models destroyed, so state 0 reloads them.
		if( !bUpdate )
		{
			for (int i=0; i<4; i++) {
				if (m_gCharsF [i] != null)
						m_gCharsF [i].SetActive (true);
			}
		}
		else
		{
			m_tSlot = GamePlay.GetCurrentTeam ();
			m_numHeroInteam = m_tSlot.numHero;

			tfGroupUse = this.transform.Find ("main_obj/hero_group_pos_" + m_numHeroInteam);

			m_nState = 0;
			DestroyModel();
		}
	}

	/// <summary>
	/// Applies to every button gathered in Start.
	/// </summary>
	private void SetUIButtonState( bool bState )
	{
		foreach( Button b in m_UIButtons )
		{
			b.interactable = bState;
		}
	}

	private void CBMenuClick(string strMenu)
	{
		if( m_nState < 3 )
		{
			return;
		}

		// Buttons are disabled only when neither a gift box nor a login event is open and no
		// service call is loading.
		if (m_GiftBox==null && m_LogInEvent==null) {
			if( !CallService.Use(this).IsLoading() )
			{

				SetUIButtonState( false );
			}
		}
	}
}
