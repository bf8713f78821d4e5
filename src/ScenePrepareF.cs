/*
 * Shows a visited friend's team as 3D hero models, each with a star and level badge, and routes
 * the menu buttons to the hero list, the inventory scene or a return path. Start fills in the
 * friend's avatar and name, then Update drives m_nState: state 0 starts async model loads,
 * OnGotModel counts each arrival and moves to state 1, and Update turns 1 into 3, the only state
 * that accepts clicks. Opening the list, a hero's detail or the inventory hides main_obj and the
 * models, and the matching close or back callback shows them again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class ScenePrepareF : SceneManage
{
	int		m_numHeroInteam;

	/// <summary>
	/// Load state: 0 loads models, 1 means all loaded, 2 waits for m_LogInEvent to clear, 3 is
	/// ready; OnModelClick, OnButtonClick and CBMenuClick ignore input below 3.
	/// </summary>
	int		m_nState;
	/// <summary>
	/// Placed models indexed by tag 0 to 3, matching the children of tfGroupUse and m_StarShow;
	/// null tells Update to create them again.
	/// </summary>
	GameObject[]					m_gCharsF;
	TeamSlot						m_tSlot;

	GameObject						m_CameraCharacter;
	GameObject						m_CameraCharList;

	LogInEvent				    m_LogInEvent = null;
	GiftBox						m_GiftBox = null;

	AchievementBox				m_achievementBox = null;
	UniWebView					m_WebView;

	Button[]					m_UIButtons;

	StarShow[]					m_StarShow;

	bool						m_bUseTop;

	GameObject					goCharList;
	GameObject					goCraft;
	GameObject					m_goCraftUse;

	/// <summary>
	/// Invoked after a successful token login from the back button, once this scene has been
	/// unloaded.
	/// </summary>
	internal static Action		m_acBackFromPrepareFriend;

	Camera						m_camMain3d;
	Camera						m_camUI;

	/// <summary>
	/// Set before the scene starts: friend id for the avatar picture, display name and avatar id;
	/// Start parses the avatar id with Int32.Parse, so it must hold a decimal integer.
	/// </summary>
	internal static string		s_strFbId;
	internal static string		s_strFriendName;
	internal static string		s_strAvatarId = "1";

	Transform					tfGroupUse;
	/// <summary>
	/// Model loads started and model loads finished, compared in OnGotModel.
	/// </summary>
	int							m_nNumCount;
	int							m_nMaxLoad;

	float	m_fTouchTime = 1.0f;
	bool	m_bReadyMenu = true;

	/// <summary>
	/// World-unit drop of each star badge below its hero's projected position.
	/// </summary>
	public float m_fStarOffsetY = 0.25f;

	public override void Start ()
	{
		base.Start();
		// If asset bundles are not ready, setup is skipped here; Update waits on the same check.
		if(ABLoader.IsReady() == false)
		{
			return;
		}

		StoryRuntime.Get().StopStory();
		
		SceneManage.PlayBGMusic( "prepareMenu_final", true, 0f );

		m_tSlot = GamePlay.GetCurrentTeam();
		m_numHeroInteam = m_tSlot.numHero;
			
		m_StarShow = new StarShow[ 4 ];
		// Spawn points depend on team size, e.g. a 3-hero team uses hero_group_pos_3, whose
		// children are taken in order by tag.
		tfGroupUse = transform.Find("main_obj/hero_group_pos_"+ m_numHeroInteam);

		m_CameraCharList = GameObject.Find("SceneCharList").transform.Find("Camera_CharList").gameObject;
		m_CameraCharList.SetActive( false );
		m_UIButtons = GetComponentsInChildren<Button>();
		SceneManage.m_bMainSceneInit = true;
		m_camMain3d = Camera.main;
		m_camUI = GameObject.Find("UI_Camera").GetComponent<Camera>();
		ABLoader.UnloadAll( false );
		m_nState = 0;

		// Friend-visit mode stays on while this scene lives; OnDestroy turns it off.
		GamePlay.s_bVisitFriendMode = true;
		
		UserAvatar av = GetComponentInChildren<UserAvatar>();
		av.m_bShowSelf = false; // Need to do this before setting url
		av.strUrl = s_strFbId;
		av.m_avatarId = Int32.Parse(s_strAvatarId);
		av.ShowPic();
		
		TextMesh txt = transform.Find("main_obj/PlayerConsole/playerConsole/PlayerName").GetComponent<TextMesh>();
		txt.text = s_strFriendName;
		
		TypogenicText vip = transform.Find("main_obj/PlayerConsole/playerConsole/VIP").GetComponent<TypogenicText>();
		vip.Text = GameUtil.TEXT( "VIP" ) + " " + GamePlay.data.Player.VIPLEVEL;
	}

	void InstatiateModel( int nId = 0)
	{
		m_nNumCount = 0;
		m_nMaxLoad = 0;
		for(int i = 0; i < m_StarShow.Length; ++i)
		{
			m_StarShow[i] = transform.Find("main_obj/star_"+ (i+1) ).GetComponent<StarShow>();
			m_StarShow[i].gameObject.SetActive( false );
		}
		// Empty slots are skipped, so heroes pack into consecutive spawn points: with slots 0 and
		// 2 filled, they get tags 0 and 1.
		for(int i = 0; i < TeamSlot.NUMCHARTER_IN_TEAM; ++i)
		{
			CharacterSlot slotUse = m_tSlot.Character( i );
			if( slotUse != null )
			{
				StartCoroutine( ShowEffectA("Effect_Pheonix", tfGroupUse.GetChild(m_nNumCount).position ) );
				slotUse.GetModelGameObject( GameUtil.CorutineUse(), OnGotModel, m_nNumCount );
				m_nNumCount++;
			}
		}
		// An empty team has nothing to wait for, so loading is marked complete at once.
		if(m_nNumCount == 0)
		{
			m_nState = 1;
		}
	}
	/// <summary>
	/// Loads an effect prefab from the skill_effect bundle, polling once per frame, and spawns it
	/// at vPos; GameParticle is added if the prefab has neither effect component.
	/// </summary>
	IEnumerator ShowEffectA(string strName, Vector3 vPos)
	{
		AssetBundleRequest resourceRequest = ABLoader.LoadAsync ("skill_effect", strName, typeof(GameObject));
		
		if (resourceRequest == null) 
		{
			yield break;
		}
		
		while (!resourceRequest.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if (resourceRequest.asset != null)
		{
			GameObject goEffect = Instantiate((GameObject)resourceRequest.asset, vPos, Quaternion.identity);

			if( goEffect.GetComponent<GameParticle>() == null && goEffect.GetComponent<GameModelEffect>() == null )
			{
				goEffect.AddComponent<GameParticle>();
			}
		}
	}
	void OnGotModel( GameObject go, int nTag )
	{
		m_nMaxLoad++;
		if(m_nMaxLoad >= m_nNumCount)
		{
			m_nState = 1;
		}
		// If the models were reset or the scene was torn down in the meantime, the loaded model is
		// not placed.
		if( m_gCharsF == null || SceneManage.m_bMainSceneInit == false )
		{
			return;
		}
		GameCharacter gCh = go.GetComponent<GameCharacter>();
		m_gCharsF[ nTag ] = go;
		m_gCharsF[ nTag ].GetComponent<GameCharacter>().m_CBClick = OnModelClick;
		m_gCharsF[ nTag ].transform.position = tfGroupUse.GetChild( nTag ).position;
		m_gCharsF[ nTag ].transform.rotation = tfGroupUse.GetChild( nTag ).rotation;
		gCh.m_bModelOnly = true;
		gCh.m_bShadow = true;
		// A random start time desynchronises the heroes' idle animations.
		m_gCharsF[nTag].GetComponent<Animator>().Play("Idle", -1, UnityEngine.Random.Range(0f, 1.3f));
		
		m_StarShow[nTag].gameObject.SetActive( true );
		m_StarShow[nTag].ShowStar( gCh.m_CharacterSlotUse.CharData.Stars );
		Vector3 vPos = tfGroupUse.GetChild( nTag ).position;
		if( m_bUseTop )
		{
			vPos.y += gCh.m_HpBaroffset;
		}
		// Projects the spawn point through the 3D camera to the screen, then into UI camera world
		// space, so the badge sits over the hero on the UI layer.
		Vector3 vsPos = m_camMain3d.WorldToScreenPoint( vPos );
		Vector3 vnStarPos = m_camUI.ScreenToWorldPoint( vsPos );
		vnStarPos.y -= m_fStarOffsetY;
		m_StarShow[nTag].transform.position = vnStarPos;
		m_StarShow[nTag].GetComponentInChildren<TypogenicText>().Text = GameUtil.TEXT( "LV." ) + " " + gCh.m_CharacterSlotUse.m_nLevel;

	}
	protected override void Update()
	{
		base.Update();
		if( ABLoader.IsReady() == false )
		{
			return;
		}
		if(m_nState == 0)
		{
			// m_gCharsF doubles as a run-once flag: models are created only while it is null,
			// which DestroyModel restores to force a rebuild.
			if(m_gCharsF == null)
			{
				m_gCharsF = new GameObject[4];
				InstatiateModel();
			}
		}
		else if( m_nState == 1)
		{
			m_nState = 3;
		}
		else if(m_nState == 2)
		{
			if(m_LogInEvent == null)
			{
				m_nState = 3;
			}
			return;
		}
	}
	void OnModelClick( GameCharacter gc )
	{
		// Clicks are ignored while any dialog, web view, fade-in, story lock or story wait is
		// active, or before loading reaches state 3.
		if( m_WebView != null || m_LogInEvent != null || m_achievementBox != null || m_GiftBox != null
		|| GameUtil.gd != null || SceneManage.m_QuestComplete != null || SceneManage.m_OfferDlg != null || SceneManage.m_bMainSceneInit == false
			|| SceneManage.m_bShowFadeIn || StoryRuntime.Get().IsLockMode() || StoryRuntime.Get().IsWaitTime() || m_nState < 3)
		{
			return;
		}
		
		SceneManage.PlayClick();
		
		transform.Find( "main_obj" ).gameObject.SetActive( false );
		
		StorySystem.SendGameMessage( "click character" );
		
		if( goCharList == null )
		{
			goCharList = Resources.Load( "Prepare/CharacterListPage" ) as GameObject;
		}
		
		if(m_gCharsF != null)
		{
			for(int i = 0; i < m_gCharsF.Length; ++i)
			{
				if(m_gCharsF[i] != null)
					m_gCharsF[i].SetActive( false );
			}
		}
		m_CameraCharList.SetActive( true );
		// Opens the detail dialog for the clicked hero; OnCloseCharacterManage restores the scene
		// view.
		ShowCharacterManageIndividual(0, gc.m_CharacterSlotUse );

		
		return;
	}

	public void OnButtonClick( string strBT )
	{
		// m_bReadyMenu blocks repeat presses until ChangeScene runs a frame later.
		if( m_bReadyMenu == false )
		{
			return;
		}

		if( GameUtil.gd != null || m_LogInEvent != null || m_nState < 3 )
			return;

		if( StoryRuntime.Get().IsLock( strBT ) == false )
		{
			m_bReadyMenu = false;
			StartCoroutine( ChangeScene( strBT ));
		}
	}

	/// <summary>
	/// Handles the button one frame after the press; names other than the three below only
	/// re-enable the menu.
	/// </summary>
	IEnumerator ChangeScene( string strBT )
	{
		yield return null;
		m_bReadyMenu = true;
		if( strBT == "bt_hero" )
		{
			StorySystem.SendGameMessage("bt_friend_hero");
			ShowCharacterList();
		}
		else if( strBT == "bt_back" )
		{			
			// No new login request is sent while one is still loading.
			if(CallService.Use( this ).IsLoading() == false)
			{
					CallService.Use( this ).UserLoginToken( CBLoginToken, GamePlay.data.Player.StrToken );
			}
		}
		else if( strBT == "bt_inven" )
		{
			StorySystem.SendGameMessage( "bt_friend_inven" );
			Application.LoadLevelAdditiveAsync( "SceneInventory" );
			// The inventory scene calls these to hide this scene once it has loaded and to show it
			// again on return.
			InventoryDialog.s_acAfterInvLoadDone = AfterInvLoadDone;
			InventoryDialog.s_acBackFromInv = BackFromInv;
		}
	}

	void CBLoginToken(bool access, string result) 
	{
		if( access == true )
		{
			JsonReader reader = new JsonReader( result );			
			JsonData jsonParsed = JsonMapper.ToObject( reader );			
			string status = jsonParsed[ "status" ].ToString();
			
			// Only status "1" leaves the scene; any other status keeps the player here with no
			// message.
			if( status == "1" )
			{
				JsonData jsonResult = jsonParsed[ "data" ];
				GamePlay.data.UpdateGameSave(jsonResult, true);
				SceneManager.UnloadScene("ScenePrepareF");
				if( m_acBackFromPrepareFriend != null )
				{
					m_acBackFromPrepareFriend();
				}

			}			
		}
		else
		{
			string strNotice = GameUtil.TEXT( "ERROR" );
			string strWarning = GameUtil.TEXT( "alert_access_server_fail" );
			GameUtil.ShowMessageBox( strNotice, strWarning, () => {}, "UI_12" );	
		}
	}

	public void BackFromInv()
	{
		// Makes this scene current again before showing it and its models.
		SceneManage.m_CurScene = this;
		gameObject.SetActive( true );
		if(m_gCharsF != null)
		{
			for(int i = 0; i < m_gCharsF.Length; ++i)
			{
				if(m_gCharsF[i] != null)
					m_gCharsF[i].SetActive( true );
			}
		}
	}
	
	public void AfterInvLoadDone()
	{
		gameObject.SetActive( false );
		if(m_gCharsF != null)
		{
			for(int i = 0; i < m_gCharsF.Length; ++i)
			{
				if(m_gCharsF[i] != null)
					m_gCharsF[i].SetActive( false );
			}
		}
	}

	
	void ShowCharacterList(int nBypassMode = 0)
	{
		transform.Find( "main_obj" ).gameObject.SetActive( false );
		
		if( goCharList == null )
		{
			goCharList = Resources.Load( "Prepare/CharacterListPage" ) as GameObject;
		}
		
		if(m_gCharsF != null)
		{
			for(int i = 0; i < m_gCharsF.Length; ++i)
			{
				if(m_gCharsF[i] != null)
					m_gCharsF[i].SetActive( false );
			}
		}
		m_CameraCharList.SetActive( true );
		// A fresh list page is instantiated each time from the cached prefab, and it reports back
		// through OnCloseCharacterList.
		GameObject goCL = Instantiate( goCharList );
		goCL.GetComponent<CharacterListPage>().PrepareData();
		goCL.GetComponent<CharacterListPage>().m_acOnClose = OnCloseCharacterList;
	}
	
	void ShowCharacterManageIndividual(int nBypassMode, CharacterSlot cSlotUse)
	{		
		GameObject gDlg = (GameObject)Instantiate(Resources.Load("Prepare/CharacterManage"));
		gDlg.GetComponent<CharacterManage>().Show( cSlotUse, true, nBypassMode );	
		gDlg.GetComponent<CharacterManage>().m_cbHide = OnCloseCharacterManage;
		m_bIndividual = true;
	}
	
	void OnDestroy()
	{
		DestroyModel();
		ABLoader.UnloadAll( false );
		
		GamePlay.s_bVisitFriendMode = false;
	}

	void DestroyModel()
	{
		if( m_gCharsF != null )
		{
			for(int i = 0; i < 4; ++i)
			{
				if( m_gCharsF[ i ] != null )
					Destroy( m_gCharsF[ i ] );
			}
		}
		m_gCharsF = null;
	}

	private static bool m_bIndividual = false;
	void OnCloseCharacterManage()
	{
		transform.Find( "main_obj" ).gameObject.SetActive( true );
		
		m_CameraCharList.SetActive( false );
		for(int i = 0; i < 4; ++i)
		{
			if( m_gCharsF[i] != null )
				m_gCharsF[i].SetActive( true );
		}
		m_bIndividual = false;
	}
	void OnCloseCharacterList(bool bUpdate, int[] nUpdateListId)
	{
		transform.Find( "main_obj" ).gameObject.SetActive( true );
		
		m_CameraCharList.SetActive( false );
		// With no changes, the existing models are simply shown again.
		if( bUpdate == false )
		{
			for(int i = 0; i < 4; ++i)
			{
				if( m_gCharsF[i] != null )
					m_gCharsF[i].SetActive( true );
			}
		}
		else
		{
			// The team may have changed size, so the spawn points are looked up again; state 0
			// with m_gCharsF cleared makes Update reload every model.
			m_tSlot = GamePlay.GetCurrentTeam();
			m_numHeroInteam = m_tSlot.numHero;
			tfGroupUse = transform.Find("main_obj/hero_group_pos_"+ m_numHeroInteam);

			m_nState = 0;
			DestroyModel();
		}
	}


	void SetUIButtonState(bool bState)
	{
		foreach(Button b in m_UIButtons)
		{
			b.interactable = bState;
		}
	}
	
	/// <summary>
	/// Once ready, a menu click disables every UI button, unless a gift box or login event is open
	/// or a service call is loading.
	/// </summary>
	void CBMenuClick( string strMenu )
	{
		if( m_nState < 3)
		{
			return;
		}
		if( m_GiftBox == null && m_LogInEvent == null && CallService.Use( this ).IsLoading() == false )
		{
			SetUIButtonState( false );
		}
	}
}
