/*
 * Drives the summon screen as a state machine kept in m_nState: 0 handles taps and vertical drags
 * on the stone button list, 1 waits for an async stone prefab load and spawns it, 2 opens the
 * zodiac stone box, and 201 and 202 cover the summon animation and result. SummonTier wraps one
 * JSON summon option with its costs and prefab path. Picking a stone stores the choice in static
 * fields, so a later Start restores the same stone and summon buttons. Summon and zodiac-list
 * requests go through CallService, whose callbacks update the game save and move the state on.
 */
using UnityEngine;


/// <summary>
/// One summon option read from a JSON entry, used for stone buttons, summon button prices and the
/// stone prefab to load.
/// </summary>
public class SummonTier
{
	private string	strDesc;
	private	string	strStoneUse;
	private string	strName;
	private	string	strSummonId;

	private	int		m_nMoneyUse;
	private	int		m_nDiamondUse;
	private int		m_nSocialPointUse;

	private int		m_tier;

	private int		m_nNum;

    /// <summary>
    /// The four count fields must parse as integers or int.Parse throws. nTier is a zero-based
    /// index stored one-based, so index 0 gives Tier 1.
    /// </summary>
    public SummonTier(LitJson.JsonData jsDat, int nTier)
    {
		strName = jsDat["name"].ToString();
		strSummonId = jsDat["summon_id"].ToString();
		// Resource path for Resources.LoadAsync: a prefab named p becomes UI/SummonItem/p.
		strStoneUse = "UI/SummonItem/"+jsDat["prefabs"].ToString();
		strDesc = jsDat["description"].ToString();

        m_nNum = int.Parse(jsDat["have_got"].ToString());
		m_nMoneyUse	= int.Parse(jsDat["money_used"].ToString());
		m_nDiamondUse = int.Parse(jsDat["diamond_uesd"].ToString());
		m_nSocialPointUse = int.Parse(jsDat["social_used"].ToString());

		m_tier = nTier + 1;
    }

    public string StoneUse
    {
        get { return strStoneUse; }
    }

    public string Desc
    {
        get { return strDesc; }
    }

    public int Money
    {
        get { return m_nMoneyUse; }
    }

    public int Diamond
    {
        get { return m_nDiamondUse; }
    }

    public int Social
    {
        get { return m_nSocialPointUse; }
    }

    public int Tier
    {
        get { return m_tier; }
    }

    public int NumStone
    {
        get { return m_nNum; }
    }

    public string ItemName
    {
        get { return strName; }
    }

    public string SummonId
    {
        get {return strSummonId;}
    }
}

public class SceneSummon : MonoBehaviour
{
	private	SummonBt					m_SummonBtn;
	private	SummonBt					m_SummonBtn10X;
	private SummonStoneBt[]				m_SummonStoneBtn;
    private SummonStoneBt               m_SummonZodiacBtn;
	private SummonStage					m_stage;
	private SummonStone					m_summonStone;
	private SummonUI					m_summonUI;
	private	SummonResultUI				m_summonResultUI;
	private ResourceRequest				m_rQ;
	/// <summary>
	/// Screen state: 0 idle input, 1 loading the stone prefab, 2 opening the zodiac box, 201 summon
	/// playing, 202 result shown.
	/// </summary>
	private int							m_nState;
	private int							m_nSubState;
	internal static string				m_strZodiacPrefabName = "";
	/// <summary>
	/// Index of the chosen normal stone in m_summonTier, or -1 for none or zodiac; static so Start
	/// can restore it after the scene reloads.
	/// </summary>
	internal static int					m_nCurrentStone = -1;
    internal static bool                m_bIsZodiacStone = false;
    /// <summary>
    /// Zodiac option chosen last; together with m_bIsZodiacStone and m_strZodiacPrefabName it lets
    /// Start restore a zodiac selection.
    /// </summary>
    internal static SummonTier          m_summonSaveZodiacTier = null;
	/// <summary>
	/// 1 or 10, set by the summon button pressed and passed to the result UI.
	/// </summary>
	private int							m_nNumSummon = 1;
	private Vector3						vSummonStonePos;
	private Quaternion					vSummonStoneRot;
	private LitJson.JsonData			m_jsDat;
	private SummonTier[]				m_summonTier;
	private SummonTier[]				m_summonZodiacTier;
	private GameObject					m_buttonStoneGroup;
	private Camera						m_uiCam;
    private ZodiacStoneBox              m_zodiacStoneBox;
	/// <summary>
	/// Button under the current press: 0 to 5 for normal stones, -1 for the zodiac button.
	/// </summary>
	private int							nCurrentBtSel = -1;
	private ButtonSummonLegendrary      m_btLegenDrary;
	private ButtonSummonFreeDraw		m_btFreeDraw;
	private Vector2						vOldMouse;
	/// <summary>
	/// 0 idle, 1 pressed but not yet moved, 2 dragging the button list.
	/// </summary>
	private int							nDragState = 0;
	/// <summary>
	/// Stays true when no normal stone took the press, so a release with nCurrentBtSel at -1 means
	/// the zodiac button.
	/// </summary>
	private bool						bCheckZodiac = true;
	
	public SceneSummon()
	{
		
	}
	
	// Use this for initialization
	private void Start ()
	{
		// Returns before any setup while assets are not ready; Update calls Start again because
		// m_SummonStoneBtn is still null.
		if( !ABLoader.IsReady() ) return;

		m_SummonStoneBtn = new SummonStoneBt[6];
		m_SummonBtn = transform.Find("SummonUI/Button Summon/bt_summon").GetComponent<SummonBt>();

 		m_SummonBtn10X = transform.Find("SummonUI/Button Summon/bt_summon_10").GetComponent<SummonBt>();
        
		m_summonUI = transform.Find("SummonUI").GetComponent<SummonUI>();

		m_summonResultUI = transform.Find("SummonResultUI").GetComponent<SummonResultUI>();

        m_btLegenDrary = transform.Find("SummonUI/summon_legendrary/bt_summon_legendrary").GetComponent<ButtonSummonLegendrary>();
		m_btLegenDrary.m_acOnSummon = OnSummonLegendrary;
		
		m_btFreeDraw = transform.Find("SummonUI/summon_freedraw/bt_summon_freedraw").GetComponent<ButtonSummonFreeDraw>();
		m_btFreeDraw.SetMouseUpCallback( OnSummonFreeDraw );
		
		m_summonResultUI.Hide();
		
		m_uiCam = GameObject.Find("UI_Camera").GetComponent<Camera>();
		m_buttonStoneGroup = transform.Find("SummonUI/Button Stone").gameObject;
		
		m_summonTier = GamePlay.data.Player.SUMMONTIER;
		
		// Needs SUMMONTIER to hold at least six entries, one for each of bt_stone_1 to bt_stone_6.
		for(int i = 0; i < 6; ++i )
		{
			m_SummonStoneBtn[i] = m_buttonStoneGroup.transform.Find("bt_stone_" + (i + 1) ).GetComponent<SummonStoneBt>();
			m_SummonStoneBtn[i].SetTier( m_summonTier[i]);
		}
        
        m_SummonZodiacBtn = m_buttonStoneGroup.transform.Find("bt_stone_zodiac").GetComponent<SummonStoneBt>();
        m_SummonZodiacBtn.SetZodiac( );

        m_zodiacStoneBox = transform.Find("SummonUI/Zodiac_Stone_List/DLG").GetComponent<ZodiacStoneBox>();

		m_stage = transform.Find("summonStage").GetComponent<SummonStage>();
		m_stage.m_pScene = this;
		// The placeholder summonStone only supplies the pose where loaded stone prefabs are
		// spawned, so it is destroyed once read.
		vSummonStonePos = transform.Find("summonStone").transform.position;
		vSummonStoneRot = transform.Find("summonStone").transform.rotation;
		Destroy( transform.Find("summonStone").gameObject );
		
		StoryRuntime.Get().RunStory();
		SceneManage.m_bMainSceneInit = true;
		SceneManage.PlayBGMusic("prepareMenu_final", true, 0);
		
		m_SummonBtn.GetComponent<HudInput>().SetMouseUpCallback( OnBtClick );
		m_SummonBtn10X.GetComponent<HudInput>().SetMouseUpCallback( OnBtClick );
		m_summonResultUI.m_acOnChangeCharSelect = OnChangeCharSelected;


		// Restores the stone chosen before the scene was left: a normal stone index first, else a
		// saved zodiac tier, else no stone and hidden summon buttons.
		if( m_nCurrentStone > -1 && !m_bIsZodiacStone )
		{
			m_nState = 1;
			m_rQ = null;

            m_summonSaveZodiacTier = null;
			
			m_SummonBtn.SetTier(m_summonTier[m_nCurrentStone], 1);
			m_SummonBtn10X.SetTier(m_summonTier[m_nCurrentStone], 10);

			m_SummonBtn.gameObject.SetActive(true);
			m_SummonBtn10X.gameObject.SetActive(true);
			
			LoadSummonStone( m_nCurrentStone );
		}
		else if( m_bIsZodiacStone && m_summonSaveZodiacTier != null )
		{
			m_nState = 1;
			m_rQ = null;
			
			m_SummonBtn.SetTier(m_summonSaveZodiacTier, 1);
			m_SummonBtn10X.SetTier(m_summonSaveZodiacTier, 10);

			m_SummonBtn.gameObject.SetActive(true);
			m_SummonBtn10X.gameObject.SetActive(true);

            LoadZodiacSummonStone(m_strZodiacPrefabName);
		}
		else
		{
			m_rQ = null;
            m_summonSaveZodiacTier = null;


			m_SummonBtn.gameObject.SetActive(false);
			m_SummonBtn10X.gameObject.SetActive(false);
		}
		
		m_summonResultUI.m_summonStage = m_stage;
	}
	
	/// <summary>
	/// Tells a tap from a drag on the stone list. A press records the button and mouse position; a
	/// release without more than 5 pixels of vertical movement selects it, while larger movement
	/// disables the buttons and scrolls the list until release.
	/// </summary>
	private void ProcessStoneButton()
	{
		if( nDragState == 0 )
		{
            bCheckZodiac = true;
			for( int i = 0; i < 6; ++i )
			{
				// Buttons are re-enabled in each idle frame because a drag disables them all.
				m_SummonStoneBtn[i].GetComponent<HudInput>().m_bEnable = true;
				// The first of the six buttons reporting Down takes the press and skips the zodiac
				// check.
				if( m_SummonStoneBtn[i].GetComponent<HudInput>().Down )
				{
					vOldMouse = Input.mousePosition;
					nDragState = 1;
					nCurrentBtSel = i;
                    bCheckZodiac = false;
					break;
				}
			}
            if (bCheckZodiac)
            {
                m_SummonZodiacBtn.GetComponent<HudInput>().m_bEnable = true;
                if (m_SummonZodiacBtn.GetComponent<HudInput>().Down)
                {
                    vOldMouse = Input.mousePosition;
                    nDragState = 1;
                    nCurrentBtSel = -1;
                }
            }
		}
		else if( nDragState == 1 )
		{
			if( GameUtil.IsTouchDown() == false )
			{
				if( nCurrentBtSel > -1 )
				{
					// A story lock on the button makes its release do nothing.
					if( StoryRuntime.Get().IsLock("bt_stone_" + (nCurrentBtSel + 1 ) )== false )
					{
						StorySystem.SendGameMessage("bt_stone_" + (nCurrentBtSel + 1 ));
					
						SelectSummonStone( nCurrentBtSel );	
					}
				}
                else if (nCurrentBtSel == -1 && bCheckZodiac)
                {
                    // Zodiac release: clears the normal stone selection and hides the summon
                    // buttons, then asks for the zodiac list; CBShowZodiacSummon opens the box.
                    m_nCurrentStone = nCurrentBtSel;
                    m_rQ = null;
                    m_SummonBtn.gameObject.SetActive(false);
                    m_SummonBtn10X.gameObject.SetActive(false);

                    CallService.Use(this).ShowZodiacSummonList(CBShowZodiacSummon);
                }
				
				nDragState = 0;
			}
			else
			{
				// The threshold is in screen pixels, while the drag below moves in world units
				// through the UI camera.
				if( Mathf.Abs(Input.mousePosition.y - vOldMouse.y) > 5.0f )
				{
					for( int i = 0; i < 6; ++i )
					{
						m_SummonStoneBtn[i].GetComponent<HudInput>().m_bEnable = false;
					}
					m_SummonZodiacBtn.GetComponent<HudInput>().m_bEnable = false;
					vOldMouse = Input.mousePosition;
					nDragState = 2;
				}
			}
		}
		else if( nDragState == 2 )
		{
			if( GameUtil.IsTouchDown() == false )
			{
				nDragState = 0;
			}
			else
			{
				// While the story is in lock mode the list stays put, but the drag still lasts
				// until release.
				if( StoryRuntime.Get().IsLockMode() == false )
				{
					// Vertical change since the previous frame in world units; vOldMouse is
					// updated after each move so deltas are not counted twice.
					Vector2 vMove = (Vector2)m_uiCam.ScreenToWorldPoint(Input.mousePosition) - (Vector2)m_uiCam.ScreenToWorldPoint(vOldMouse);
					Vector3 v = m_buttonStoneGroup.transform.position;
					
					v.y += vMove.y;
					
					// Clamps the list between -0.74 and 3.96: at y 3.9, dragging up 0.2 gives 4.1,
					// stored as 3.96.
					if( v.y > 3.96f )
						v.y = 3.96f;
						
					if( v.y < -0.74f )
						v.y = -0.74f;
						
					m_buttonStoneGroup.transform.position = v;
					vOldMouse = Input.mousePosition;
				}
			}
		}
		
	}

	/// <summary>
	/// Ignored while a CallService request is loading. The shown stone is removed before the
	/// request, and CBSummon then runs the animation for one result.
	/// </summary>
	private void OnSummonLegendrary()
	{
		if (CallService.Use(this).IsLoading() == false)
		{
			if (m_summonStone != null)
			{
				Destroy(m_summonStone.gameObject);
			}

			StorySystem.SendGameMessage("summon");
			StorySystem.SendGameMessage("summon legend");

			m_nNumSummon = 1;

			CallService.Use(this).Summon(CBSummon, "legen", 1);
		}
	}

	/// <summary>
	/// Does nothing unless the free-draw button reports a free draw; otherwise the same flow as the
	/// legendary summon with its own id.
	/// </summary>
	private void OnSummonFreeDraw( GameObject go )
	{
		if( m_btFreeDraw.IS_CAN_FREE == false )
			return;

		if (CallService.Use(this).IsLoading() == false)
		{
			if (m_summonStone != null)
			{
				Destroy(m_summonStone.gameObject);
			}

			StorySystem.SendGameMessage("summon");
			StorySystem.SendGameMessage("summon free");

			m_nNumSummon = 1;

			CallService.Use(this).Summon(CBSummon, "free", 2);
		}
	}
	
	/// <summary>
	/// Either summon button needs its story lock off, a spawned stone and no request in flight; the
	/// summon id comes from the chosen stone button or, for zodiac, from the saved zodiac tier.
	/// </summary>
	private void OnBtClick(GameObject go)
	{
		if( go == m_SummonBtn.gameObject )
		{
			if( StoryRuntime.Get().IsLock("bt_summon") == false)
			{
				if( m_summonStone != null )
				{
					if (CallService.Use(this).IsLoading() == false)
					{
						m_nNumSummon = 1;

						StorySystem.SendGameMessage("summon");

                        if (!m_bIsZodiacStone)
                        {
                            CallService.Use(this).Summon(CBSummon, m_SummonStoneBtn[m_nCurrentStone].SUMMON_ID, 0);
                        }
                        else
                        {
                            CallService.Use(this).Summon(CBSummon, m_summonSaveZodiacTier.SummonId, 0);
                        }
					}
				}
			}
		}
		else if( go == m_SummonBtn10X.gameObject )
		{
			if( StoryRuntime.Get().IsLock("bt_summon_10") == false)
			{
				if( m_summonStone != null )
				{
					if (CallService.Use(this).IsLoading() == false)
					{
						m_nNumSummon = 10;
						
						StorySystem.SendGameMessage("summon 10");

                        if (!m_bIsZodiacStone)
                        {
                            CallService.Use(this).Summon(CBSummon, m_SummonStoneBtn[m_nCurrentStone].SUMMON_ID, 3);
                        }
                        else
                        {
                            CallService.Use(this).Summon(CBSummon, m_summonSaveZodiacTier.SummonId, 3);
                        }
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// Nothing runs until assets are ready, and Start is run again here if its earlier call
		// returned before setup.
		if( !ABLoader.IsReady() ) return;
		if( m_SummonStoneBtn == null ) Start();
		if( !SceneManage.IsReady() ) return;
		
		
		if( m_nState == 0 )
		{
			ProcessStoneButton();
		}
		else if( m_nState == 1 )
		{
			// Once the async load finishes, the stone is spawned at the captured pose and the
			// zodiac box is closed.
			if( m_rQ.isDone )
			{
				GameObject g = (GameObject)Instantiate(m_rQ.asset, vSummonStonePos, vSummonStoneRot);
				m_summonStone = g.GetComponent<SummonStone>();
				
				m_zodiacStoneBox.gameObject.SetActive( false);
				m_nState = 0;
			}
		}
		else if (m_nState == 2)
		{
			// Opens the zodiac box with the list built by CBShowZodiacSummon; picking an entry
			// calls SelectZodiacSummonStone.
			if( m_summonStone != null )
			{
				Destroy( m_summonStone.gameObject);
			}
			m_zodiacStoneBox.gameObject.SetActive( true );
			m_zodiacStoneBox.InitZodiacInfo(m_summonZodiacTier, SelectZodiacSummonStone);
			m_nState = 0;
		}
		else if( m_nState == 201 ) //Summon Evolution
		{
			// A click skips the animation only if m_stage.Skip returns true; the stone is then
			// hidden and the looping music starts.
			if( Input.GetMouseButtonDown(0) )
			{
				if( m_stage.Skip() )
				{
					if( m_summonStone != null )
						m_summonStone.gameObject.SetActive(false);
						
					m_nState = 202;
					SceneManage.StopSound("sfx_summon");
					SceneManage.PlaySound("firework", false);
					SceneManage.PlayBGMusic("summon_evo_fusion_final_loop", true, 0);
				}
			}
			
			// When the non-looping summon track started by CBSummon ends, a firework sound is
			// queued 5 seconds later and the looping track starts.
			if( SceneManage.IsMusicPlay() == false )
			{
				Invoke("PlayFirework", 5.0f );
				SceneManage.PlayBGMusic("summon_evo_fusion_final_loop", true, 0);
			}
		}
		
		// Button presses are cleared at the end of each frame that gets this far, after
		// ProcessStoneButton has read them.
		for(int i = 0; i < 6; ++i )
		{
			m_SummonStoneBtn[i].GetComponent<HudInput>().ClearBtn();
		}
		m_SummonZodiacBtn.GetComponent<HudInput>().ClearBtn();
		
		StoryRuntime.Get().Update();
	}
	
	private void PlayFirework()
	{
		SceneManage.PlaySound("firework", false);
	}
	
	/// <summary>
	/// With access false a server error box is shown and the state is left as it is. A status of 1
	/// saves the returned data and starts the summon animation in state 201; any other status
	/// returns to idle.
	/// </summary>
	private void CBSummon( bool access, string result )
	{
		print("Callback Summon");
		
		if( access )
		{			
			LitJson.JsonReader reader        = new LitJson.JsonReader(result);
			LitJson.JsonData jsDat = LitJson.JsonMapper.ToObject(reader);
			
			if( jsDat["status"].ToString() == "1" )
			{
				LitJson.JsonData data = jsDat["data"];
				
				GamePlay.data.UpdateGameSave(data, true);
				
				m_stage.PlaySummon();
				
				if( m_summonStone != null )
				{
					m_summonStone.PlaySummon();
				}
				
				m_summonUI.Hide();
				SceneManage.PlaySound("sfx_summon", false);
				SceneManage.PlayBGMusic("summon_evo_fusion_final", false, 0);
				m_nState = 201; //Summon Evolution
			}
			else
			{
				m_nState = 0;
			}
		}
		else
		{
			GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),GameUtil.TEXT("alert_access_server_fail"),null, "UI_12");
		}
	}

    /// <summary>
    /// Builds m_summonZodiacTier from data z_st in order, entry i becoming tier i+1, so an empty
    /// array gives an empty list. State 2 lets Update open the box on the next frame.
    /// </summary>
    private void CBShowZodiacSummon(bool access, string result)
    {
        if (access)
        {
            LitJson.JsonReader reader = new LitJson.JsonReader(result);
            LitJson.JsonData jsDat = LitJson.JsonMapper.ToObject(reader);

            if (jsDat["status"].ToString() == "1")
            {
                LitJson.JsonData data = jsDat["data"];

                GamePlay.data.UpdateGameSave(data, true);

                LitJson.JsonData zStoneArr = data["z_st"];

                m_summonZodiacTier = new SummonTier[zStoneArr.Count];
                for (int i = 0; i < zStoneArr.Count; ++i)
                {
                    LitJson.JsonData itemZodiac = zStoneArr[i];
                    m_summonZodiacTier[i] = new SummonTier(itemZodiac, i);
                }

                m_nState = 2;
            }
            else
            {
                m_nState = 0;
            }
        }
        else
        {
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), null, "UI_12");
        }
    }
	
	private void CBCloseMSGBox()
	{
		m_nState = 0;	
	}
	
	/// <summary>
	/// An id of -1 only removes the current stone and leaves m_rQ untouched.
	/// </summary>
	private void LoadSummonStone( int id )
	{
		if( m_summonStone != null )
		{
			Destroy( m_summonStone.gameObject );
		}
		
		if( id > -1)
			m_rQ = Resources.LoadAsync(m_summonTier[id].StoneUse);
		
	}
    
    /// <summary>
    /// An empty name only removes the current stone and leaves m_rQ untouched.
    /// </summary>
    private void LoadZodiacSummonStone(string strPrefabName)
    {
        if (m_summonStone != null)
        {
            Destroy(m_summonStone.gameObject);
        }

        if( strPrefabName.Equals(string.Empty) == false )
            m_rQ = Resources.LoadAsync(strPrefabName);
    }
	
	/// <summary>
	/// State 202 has no branch in Update, so stone input and skipping stop while the result UI
	/// shows m_nNumSummon results.
	/// </summary>
	internal void ShowSummonedResult()
	{
		m_nState = 202; //Summon Evolution
		StorySystem.SendGameMessage("summon_result");
		m_summonResultUI.Show( m_nNumSummon );
	}

	private void OnChangeCharSelected(CharacterSlot cSlot)
	{
		m_stage.LoadModel(cSlot, false);
	}
	
	/// <summary>
	/// Sets the static selection, shows both summon buttons priced for 1 and 10 summons, and starts
	/// loading the stone, which state 1 spawns when ready. The parameter hides the field of the
	/// same name.
	/// </summary>
	internal void SelectSummonStone( int nCurrentBtSel )
	{
		m_nCurrentStone = nCurrentBtSel;
		m_nState = 1;

        m_bIsZodiacStone = false;

		m_rQ = null;

        m_summonSaveZodiacTier = null;
		
		m_SummonBtn.SetTier(m_summonTier[m_nCurrentStone], 1);
		m_SummonBtn10X.SetTier(m_summonTier[m_nCurrentStone], 10);

		m_SummonBtn.gameObject.SetActive(true);
		m_SummonBtn10X.gameObject.SetActive(true);
		
		LoadSummonStone( m_nCurrentStone );
	}
    
    /// <summary>
    /// Zodiac counterpart of SelectSummonStone: the index points into m_summonZodiacTier, and the
    /// tier and prefab name are saved statically so Start can restore them.
    /// </summary>
    internal void SelectZodiacSummonStone(int nCurrentBtSel, string prefabName)
    {
        m_nCurrentStone = nCurrentBtSel;
        m_strZodiacPrefabName = prefabName;
        m_nState = 1;

        m_bIsZodiacStone = true;
        m_rQ = null;

        m_summonSaveZodiacTier = m_summonZodiacTier[m_nCurrentStone];

        m_SummonBtn.SetTier(m_summonSaveZodiacTier, 1);
        m_SummonBtn10X.SetTier(m_summonSaveZodiacTier, 10);

        m_SummonBtn.gameObject.SetActive(true);
        m_SummonBtn10X.gameObject.SetActive(true);

        LoadZodiacSummonStone(m_strZodiacPrefabName);
    }

    /// <summary>
    /// Clears every static selection, so the next Start shows no stone and hides the summon
    /// buttons.
    /// </summary>
    public static void ResetSaveSummonSatic()
    {
        m_bIsZodiacStone = false;
        m_strZodiacPrefabName = string.Empty;
        m_summonSaveZodiacTier = null;
        m_nCurrentStone = -1;
    }
}
