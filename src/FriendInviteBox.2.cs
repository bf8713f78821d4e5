/*
 * A two-tab list dialog. Mode 0 lists ranked players, each with a friend-request button; mode 1
 * lists invite-count rewards alongside a Facebook invite button. dlgReady asks CallService for the
 * friend list, and CBFriendList caches the player array and reward block, then rebuilds the list.
 * A tab click switches m_nMode, swaps the visible background and its Drag, and rebuilds from
 * cached data. The GetListItem and UpdateListItem overrides pick the row prefab and filler by
 * mode. Invite recipients and friend requests go to the server, and each successful reply
 * refreshes the list.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Facebook.Unity;

public partial class FriendInviteBox : GameListView
{

	public FriendInviteBox(){
	}

	/// <summary>
	/// The dialog opens in whatever mode m_nMode already holds; the tabs and backgrounds are set to
	/// match.
	/// </summary>
	protected override void SubStart( )
	{
		m_btClose	= transform.Find("DLG/bt_close").GetComponent<HudInput>();
		m_btTabReq	= transform.Find("DLG/menu/bt_request").GetComponent<HudInput>();
		m_btTabInv	= transform.Find("DLG/menu/bt_invite").GetComponent<HudInput>();
		m_btFace 	= transform.Find("DLG/bg_invite/bt_face").GetComponent<HudInput>();

		m_bgReq = transform.Find("DLG/bg_req").gameObject;
		m_bgInv = transform.Find("DLG/bg_invite").gameObject;

		GameObject goInvCount	= m_bgInv.transform.Find("text_invited").gameObject;
		m_textInvited = goInvCount.GetComponent<TypogenicText>();
		
		m_btClose.SetMouseUpCallback( CBButtonClick );
		m_btFace.SetMouseUpCallback( CBButtonClick );
		m_btTabReq.SetMouseUpCallback( CBButtonClick );
		m_btTabInv.SetMouseUpCallback( CBButtonClick );

		UpdateTabColorByMode();
	}

	public override void UpdateListItem( GameListItem goList )
	{
		// Rows outside the data range are hidden. For example, with m_nDataCount 7, any row with
		// ItemId 7 or more, or below 0, is deactivated.
		if( goList.ItemId >= m_nDataCount || goList.ItemId < 0 )
		{
			goList.gameObject.SetActive( false );		
			return;
		}
		goList.gameObject.SetActive( true );
		if( m_nMode == 0 )
		{
			UpdateListItemMode0( goList );
		}
		else
		{
			UpdateListItemMode1( goList );
		}
	}
	
	public void UpdateListItemMode0( GameListItem goList )
	{	
		HudInput[] bts = goList.GetComponentsInChildren<HudInput>(); ;
		if( bts != null )
		{
			foreach( HudInput bt in bts )
			{
				// Every button in the row gets the Drag of the currently visible list, which
				// changes on a tab switch.
				bt.m_Drag = m_Drag;
			}
		}
		
		// Rows are indexed into m_jsData by ItemId, the same array whose Count set m_nDataCount in
		// UpdateIcon.
		goList.GetComponent<FriendInviteBT>().InitData( m_jsData[goList.ItemId] );
		goList.GetComponent<FriendInviteBT>().SetSelCalback( ACSelFriend );
	}

	
	public void UpdateListItemMode1( GameListItem goList )
	{
		TypogenicText textName	= goList.transform.Find("text_name").GetComponent<TypogenicText>();
		TypogenicText textNum 	= goList.transform.Find("text_num").GetComponent<TypogenicText>();

		JsonData jsRew			= m_jsFriendInvReward["reward"];
		JsonData jsRewId		= jsRew[goList.ItemId];
		textName.Text		= GameUtil.TEXT("friend_invite_reward_name", jsRewId["invite_count"].ToString());
		textNum.Text		= "X " + jsRewId["diamond"].ToString();
		
		// Status 0 dims the reward bar to 0.4 and status 1 shows it at full strength; any other
		// value leaves it unchanged.
		int nStatus			= (int)jsRewId["status"];
		
		if(nStatus == 0)
		{
			GameUtil.UpdateBtnSelected( goList.gameObject, 0.4f );
		}
		else if( nStatus == 1 )
		{
			GameUtil.UpdateBtnSelected( goList.gameObject, 1f );
		}		
	}
	
	public override GameObject GetListItem( )
	{
		GameObject ret = null;
		if( m_nMode == 0 )
		{
			// The row prefab follows the mode; a mode other than 0 or 1 returns null.
			ret = Instantiate((GameObject)Resources.Load("UI/friend/friend_invite_bt"));
		}
		else if( m_nMode == 1 )
		{
			ret = Instantiate((GameObject)Resources.Load("UI/friend/friend_invite_reward_bar"));
		}
		return ret;
	}
	// Update is called once per frame
	void Update () 
	{
	
	}

	void UpdateTabColorByMode()
	{
		if( m_nMode == 0 )
		{
			GameUtil.UpdateBtnSelected( m_btTabReq, GameUtil.colorEnable );
			GameUtil.UpdateBtnSelected( m_btTabInv, GameUtil.colorNotSelected );		
			m_bgInv.SetActive(false);
			m_bgReq.SetActive(true);
		}
		else if( m_nMode == 1 )
		{
			GameUtil.UpdateBtnSelected( m_btTabReq, GameUtil.colorNotSelected );
			GameUtil.UpdateBtnSelected( m_btTabInv, GameUtil.colorEnable );
			m_bgInv.SetActive(true);
			m_bgReq.SetActive(false);
		}
	}

	void CBButtonClick( GameObject go )
	{
		CallService cs = CallService.Use(this);
		// Clicks are ignored while a CallService request is still loading.
		if( cs.IsLoading() )
		{
			return;
		}
		
		if( go.name == "bt_close" )
		{
			GetComponent<Animator>().Play("dialogOut" );
		}
		else if( go.name == "bt_face" )
		{
			// The first use initializes the Facebook SDK and opens the request from InitCallback.
			// Later uses log an app activation and open the request directly.
			if( FB.IsInitialized == false )
			{
			  FB.Init(this.InitCallback, this.OnHideUnity);
			}
			else
			{
				FB.ActivateApp();
				InitCallback();
			}
		}
		else if( go.name == m_btTabReq.name )
		{
			// The switch happens only when leaving the other tab, so clicking the current tab
			// again does nothing.
			if( m_nMode == 1 )
			{
				m_nMode = 0;
				UpdateTabColorByMode();
				m_listDrag = m_bgReq.transform.Find("list");
				m_Drag = m_listDrag.GetComponent<Drag>(); 
				// With bLoadNew false, UpdateIcon reuses the cached m_jsData and does not read the
				// argument.
				UpdateIcon( m_jsData, false );
			}
		}
		else if( go.name == m_btTabInv.name && m_nMode == 0 )
		{
			m_nMode = 1;
			UpdateTabColorByMode();
			m_listDrag = m_bgInv.transform.Find("list");
			m_Drag = m_listDrag.GetComponent<Drag>(); 
			UpdateIcon( m_jsData, false );
		}
	}
	
  
    private void InitCallback()
    {
        // Opens the Facebook app-request dialog with no preset recipients; the outcome arrives in
        // AppInviteCallback.
        FB.AppRequest(
            "Heroes Guardian", 
            null, 
            null, 
            null,
            default(int?), 
            string.Empty, 
            "Adventure with me", 
            this.AppInviteCallback
        );
    }

    void AppInviteCallback(IAppRequestResult iResult )
    {
		// A cancelled request does nothing. Any exception while parsing the result or sending the
		// invites is caught and ignored.
		if( !iResult.Cancelled)
		{
	    	JsonReader reader = new JsonReader(iResult.RawResult);
	    	JsonData result = null;   	
	    	
	    	try {
	    		result = JsonMapper.ToObject(reader);
	    		
	    		if( GameUtil.JsonDataContainsKey( result, "to" ) )
	    		{
	    			// "to" may be a JSON array or a comma-separated string, and both become a
	    			// string array. For example, "12,34" becomes ["12","34"].
	    			if( result["to"].IsArray == true )
	    			{
	    				JsonData arrayTarget = result["to"];
	    				string[] aFriend = new string[arrayTarget.Count];
	    				for( int i = 0; i < arrayTarget.Count; i++ )
	    				{
	    					aFriend[i] = arrayTarget[i].ToString();
	    				}
	    				CallService.Use(this).SendInvited( CBFriendList, aFriend);
	    			}
	    			else
	    			{
	    				string strFriends = result["to"].ToString();
	    				char[] delim = {','};
		    			string[] friends = strFriends.Split(delim);
		    			CallService.Use(this).SendInvited( CBFriendList, friends);
	    			}
	    		}			
	    	}
	    	catch(System.Exception)
	    	{
	    	}
		}
    }
	
	private void OnHideUnity(bool isGameShown)
	{
		// Sets timeScale to 0 while the Facebook UI hides the game, and back to 1 when the game is
		// shown again.
		if (!isGameShown) {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        } else {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
	}

	void CBFriendList( bool bAccess, string strResult)
	{
		if( bAccess)
		{
			JsonReader reader = new JsonReader(strResult);			
			JsonData result = JsonMapper.ToObject(reader);
			
			// Only status "1" updates the dialog; other statuses leave it as it was.
			if(result["status"].ToString() == "1" )
			{				
				
				JsonData dat = result["data"];
				
				// The reward block is read from data.friend.invite_reward. UpdateIcon receives
				// data.friend, from which mode 0 takes other_in_rank.
				m_jsFriendInvReward = dat["friend"];
				m_jsFriendInvReward = m_jsFriendInvReward["invite_reward"];
				UpdateIcon( dat["friend"] );
			}
		}
		else
		{
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9" );
		}
	}
	
	public void UpdateIcon( JsonData jsDat, bool bLoadNew = true  )
	{

		if( m_nMode == 0 )
		{		
			if( bLoadNew == true )
			{	
				// m_jsData is replaced only when new data is loaded; a tab switch keeps the cached
				// array.
				m_jsData = jsDat["other_in_rank"];
			}	
			m_Drag.SetStart();
			m_nDataCount = m_jsData.Count;
			m_nNumColInRow = 1;
			m_fOffsetX = 0;
			m_fOffsetY = 0.04f;		
			InitItem ( true );	
			// bProcess is true for the player list and set false for the reward list.
			m_Drag.bProcess = true;
		}
		else if( m_nMode == 1 )
		{
			// The invite count is wrapped in an inline color tag before being inserted into the
			// localized text.
			m_textInvited.Text 			= GameUtil.TEXT("friend_invite_inv_count", "<#00AA10>" + m_jsFriendInvReward["invite_count"].ToString() + "</>");
			m_nDataCount 				= m_jsFriendInvReward["reward"].Count;
			m_Drag.SetStart();
			m_nNumColInRow 				= 1;
			m_fOffsetX 					= 0;
			m_fOffsetY					= 0.07f;
			InitItem ( true );			
			m_Drag.bProcess = false;
		}
	}
	
	void ACSelFriend( string strFriendId )
	{
		CallService.Use(this).RequestFriend( CBReqFriend, strFriendId );		
	}
	
	void CBReqFriend( bool access, string result )
	{
		if( access )
		{
			JsonReader reader = new JsonReader(result);	
			JsonData jsROOT = JsonMapper.ToObject(reader);
			
			if(jsROOT["status"].ToString() == "1" )
			{
				JsonData datNew = jsROOT["data"];
				// The game save is updated from the reply before the message box opens and the
				// list is re-requested.
				GamePlay.data.UpdateGameSave(datNew, true);
				if( GameUtil.JsonDataContainsKey(datNew, "friend_status") )
				{
					JsonData jsonDat = datNew["friend_status"];
					GameUtil.ShowMessageBox( jsonDat["header"].ToString().ToUpper(), jsonDat["detail"].ToString(), null, "UI_9" );
				}
				// The list is fetched again so rows reflect the new request state.
				CallService.Use(this).FriendList( CBFriendList, "other_in_rank" );
			}
		}
		else
		{
			GameUtil.ShowMessageBox( GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_9" );
		}
	}
	
	public void dlgReady()
	{
		CallService.Use(this).FriendList( CBFriendList, "other_in_rank" );
	}
		
	public void EndDialog( )
	{
		// Destroying the dialog lets FriendDialog's m_friendInviteBox compare equal to null, which
		// re-enables its buttons.
		Destroy(gameObject);
	}
}
