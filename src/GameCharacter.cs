/*
 * Runs one battle character in a Unity scene: its movement, Animator states, colour and alpha
 * fades, cloaking materials and damage, plus helpers for the command AI and its targets. Update
 * feeds a per-frame state machine in ProcessChar that is keyed on m_nState, and the public methods
 * and animation events move the character between those states. An attack runs CommandAttack, then
 * PrepareSkillEffect, then an optional async effect load, then DoCommandAttack; from there the
 * attack clip's events (DoAttack, DoAttackGroup, DoShoot, DoBuff, EndAttack, EndBuff) deal the
 * hits and send the character home. Each hit goes through CalculateDamage into the target's Damage
 * and its CharacterStat, then into immediate effects, drain and floating text. A static effect
 * pool and two static offset lists are shared by every instance.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class GameCharacter : MonoBehaviour {
	
	/// <summary>
	/// Fetched in Start, and fetched again lazily by PlayAnimate and IsAnimateIdle, because those
	/// can be called before Start has run.
	/// </summary>
	private Animator 	anim;					// Main Animator
	/// <summary>
	/// The home position: MovetoStart, MovetoStartPos and DashToStartPos run back to it, and Revive
	/// teleports here.
	/// </summary>
	internal Vector3 m_vStartPos;				//	Start Position
	/// <summary>
	/// Captured from transform.forward in Start, but TurnTo(Vector3) treats it as a world point.
	/// DoAttackManual and DoAttackGroup also overwrite it with the struck target's position, so the
	/// turn made on arriving home depends on the last hit.
	/// </summary>
	private Vector3		m_vStartFW;				//	Start Forward
	/// <summary>
	/// MovetoNextStage restores this facing before running four units forward.
	/// </summary>
	private Vector3		m_vDefaultFW;			//	Default Forward
	private GameObject	m_goShadow;
	
	/// <summary>
	/// Cleared by CommandAttack and set again only once the character is back at its start in
	/// states 2 or 4; callers read it through IsEndAttack.
	/// </summary>
	private bool		m_bEndAttack = true;
	public CharacterStat chStat{			get{	return m_CharStat; }	}	// Contain Data
	private CharacterStat m_CharStat;				// Character Stat
	private GameCharacterData sCharacterData;		// Source Char Data
	
	/// <summary>
	/// Skill slots are indexed by command id. Slot 0 is treated as the basic attack wherever
	/// m_nCommandUse == 0 is checked, slot 4 sets an extra flag on AddBuffDebuffStat, and any slot
	/// may be null.
	/// </summary>
	public GameSkill[] gSkill{ get { return m_GameSkill;} }
	private GameSkill[] m_GameSkill;			//	all skill
	/// <summary>
	/// When set, it wins over sCharacterData for ELM and GetStaticCharData, but SIZE and SHADOW
	/// check sCharacterData first.
	/// </summary>
	internal CharacterSlot m_CharacterSlotUse;	//	Currently use CharData
	
	internal System.Action<GameCharacter>	m_CBClick;
	internal GameHpBar		m_HpBar;			//	game Hp bar of enemy
	/// <summary>
	/// Element lookup order: the slot's element, then the source data, then an empty string, which
	/// matches no entry in IsWeak or IsStrong.
	/// </summary>
	public string ELM{	get{	
			if(m_CharacterSlotUse!=null){
				return m_CharacterSlotUse.Element;
			}
			if( sCharacterData == null )	return string.Empty;
			return sCharacterData.Element;	
		}}
	public string NAME{	get{	
			if( sCharacterData == null )	return string.Empty;
			return sCharacterData.Title;
		}}
	/// <summary>
	/// Falls back to "m" when neither data source is set.
	/// </summary>
	public string SIZE{	get{	
			if( sCharacterData != null )
				return sCharacterData.Size;
			if( m_CharacterSlotUse != null )
				return m_CharacterSlotUse.CharData.Size;
			return "m";
		}}
	public bool BOSS{ get; set;}

	/// <summary>
	/// Recomputed on every hit in Damage and read once by ShowDamageText for the label on the same
	/// hit.
	/// </summary>
	private bool 	m_bOverKill;
	private bool 	m_bLifeBreak;
	/// <summary>
	/// Gates every alpha fade, and fade states only advance while it is true. ProcessChar clears it
	/// when a fade completes; the model-only branch in Update leaves it set.
	/// </summary>
	private bool 	m_bFade;

	/// <summary>
	/// A one-way latch: ProcessAngryState sets it once and nothing in this class clears it.
	/// </summary>
	private bool	m_bAngry;
	public bool ANGRY{ get{ return m_bAngry; } }
	
	/// <summary>
	/// Set to 1 by RndNumAttack and decremented by each EndAttack. While it stays above 0 and the
	/// target lives, the attack clip replays instead of returning home.
	/// </summary>
	private int			m_nNumAttack;
	/// <summary>
	/// Index into m_GameSkill of the skill in use, assigned by CommandAttack.
	/// </summary>
	private int 		m_nCommandUse;	
	
	private string		m_strElement;
	private string		m_strName;
	private Vector3		m_vPosTarget;
	private Vector3		m_vTargetDir;
	
	/// <summary>
	/// Turns the percentage in the data into a scale factor, e.g. Shadow 80 gives 0.8. A result of
	/// 0 switches the shadow off in Start, and 1 is used when no data is set.
	/// </summary>
	public float SHADOW{ 
		get{
			if( sCharacterData!=null )
				return sCharacterData.Shadow / 100f;
			if( m_CharacterSlotUse!=null )
				return m_CharacterSlotUse.CharData.Shadow / 100f;
			return 1f;
		} 
	}
	
	public Sprite QICON{
		get{
			if( sCharacterData == null )	return null;
			return sCharacterData.GetQueIcon();
		}
	}
	public int COMMANDUSEID{ get{ return m_nCommandUse; } }
	/// <summary>
	/// -1 means no fade, 0 means fading out, 1 means fading in.
	/// </summary>
	internal int FADESTATE{ get{ return m_nFadeState; } }
	internal bool HIDING{ get{ return m_bHiding; } }
	internal int CurrentLevel{ get; set; }

	private bool 		m_bHiding;
	public bool			m_bDashBack;
	
	internal BattleKnowledge	m_BattleKnowledge;
			
	internal const int	STATE_IDLE = 0;
	/// <summary>
	/// State codes handled by ProcessChar: 0 idle, 1 and 7 moving to attack, 2 walking home, 3
	/// playing the attack clip, 4 dashing home with a hop, 5 running before the attack trigger, 99
	/// leaving the stage, 100 dead, 101 returning to start, 200 cinematic, 998 guard hold, 999
	/// command pending.
	/// </summary>
	internal int 		m_nState = 0;
	
	internal GameCamera 	m_mainCam;
	internal GameBattleMap 	m_gBattleMap;
	
	/// <summary>
	/// Update skips ProcessChar and the angry check for such characters and runs only the slower
	/// fade code.
	/// </summary>
	public bool 	m_bModelOnly;				// True if shop
	internal bool	m_bEnemy;
	internal bool	m_bFriend;
	internal int m_nStandPositionId;
	/// <summary>
	/// The allies in the same team; IsNoOtherAttack and group buffs use it.
	/// </summary>
	internal GameCharacter[] m_gFriends;
	/// <summary>
	/// The opposing team; group attacks, group shots and TargetKnowYouUseHeal iterate it.
	/// </summary>
	internal GameCharacter[] m_gTargets;
		
	/// <summary>
	/// The single target. MovetoTarget, EndAttack and CalculateDamage read its GameCharacter
	/// component.
	/// </summary>
	internal GameObject		m_gTarget;
	/// <summary>
	/// Set by Damage when a counter is possible, and attacked later by Counter.
	/// </summary>
	internal GameObject		m_gCounterTarget;
	
	internal SceneBattle	m_pSceneBattle;
	/// <summary>
	/// Invoked with each hit's final damage at the end of Damage.
	/// </summary>
	internal System.Action<int>	m_CBDamage;
	
	public bool 	m_bShadow;
	internal Collider 	m_collider;
	
	private GameObject m_goGuardEffect;
	/// <summary>
	/// Besides its buffs, this card adds to the accuracy multiplier, sets the buff-turn multiplier
	/// and sets the item-use multiplier.
	/// </summary>
	internal ArcaneCardData m_arcaneCardUse;
	internal GuildBuffData	m_guildBuffUse;
	/// <summary>
	/// Filled by PrepareEquipmentToStat. Each set adds its ACCRate minus 1 to the hit-rate
	/// multiplier and runs its start-of-battle effect on Revive.
	/// </summary>
	internal List<ItemSetData> 	m_itemSetUse;
	
	private float m_fShadowPosY;
	
	/// <summary>
	/// Built on first use by GetTargetAndCommandByAI and refreshed with SetData on every call.
	/// </summary>
	private GameAI		m_gAI;
	/// <summary>
	/// Cycles through skill slots 0 to 4 in test mode.
	/// </summary>
	private int	nTestSkill;
	
	/// <summary>
	/// A percentage of total max HP. For example, 30 with a max of 1000 turns the boss angry once
	/// HP falls below 300.
	/// </summary>
	internal int m_nBossAngryHP;
	/// <summary>
	/// The sentinel -100 never equals a real effect count, so the next HidingEffectAnimation call
	/// re-evaluates the cloak materials.
	/// </summary>
	private int m_nNumSkillEffect = -100;
	public float m_HpBaroffset = 1.4f;
	public float m_EffectOffset = 0.6f;
	/// <summary>
	/// Holds one entry per renderer, in the same order as fbxRenderers: the renderer's normal
	/// materials here, and the cloak set in m_arrCloakingMat.
	/// </summary>
	private List<Material[]>	m_arrOriginMat = new List<Material[]>();
	private List<Material[]>	m_arrCloakingMat = new List<Material[]>();
	
	Renderer[] fbxRenderers;
	
	/// <summary>
	/// Loaded once and shared by every instance as the replacement for non-shadow materials while
	/// hiding.
	/// </summary>
	private static Material m_CloakMat = null;

	private Color clTextBuffUse = new Color( 0f, 0.8235294f, 1f );
	private Color clTextDeBuffUse = new Color( 0.99215686f, 0.5647059f, 1f  );
	
	/// <summary>
	/// m_nMaxAtkPerturn is the refill value that RestoreAttackPerTurn copies into m_nAttackPerturn.
	/// DoCommandAttack spends one from m_nAttackPerturn, and IsUseAllAtkTurn reports when it
	/// reaches 0.
	/// </summary>
	private int m_nMaxAtkPerturn = 1;
	private int m_nAttackPerturn = 1;	
	
	internal bool 	m_bRunToTarget;
	
	internal string	m_skillEffectAngry = string.Empty;
	
	/// <summary>
	/// Created on the first dead frame of an enemy, so the coin drop and the delayed DieEffect
	/// happen only once per death.
	/// </summary>
	private CoinDrop	m_coinDrop;
	/// <summary>
	/// Linear move bookkeeping: elapsed time, and in m_vStartMove the point the move started from.
	/// Move interpolates between that point and m_vPosTarget.
	/// </summary>
	private float		m_fMoveTime;
	private float		m_fWaitTime;
	private Vector3		m_vStartMove;
	private GameObject	m_PreparedObject;
	/// <summary>
	/// Hop phase during a dash home: 1 rising, 2 falling, 0 done.
	/// </summary>
	private int			nJumpState;
	internal bool		bAnimateEnd;
	/// <summary>
	/// Counts hits dealt in the current command. CalculateDamage compares it with m_nNumHitUse so
	/// that a kill lands only on the last hit.
	/// </summary>
	private int			m_nCurrentHit;
	private GameObject	goDamageText;
	/// <summary>
	/// Limits stun to once per command; CommandAttack clears it on the new targets.
	/// </summary>
	internal bool		IsStunAlready;
	/// <summary>
	/// Shared by all instances and keyed by effect path. A null value marks a load in progress, and
	/// other coroutines wait for it.
	/// </summary>
	private static Dictionary<string, Object>	m_arrEffectPool;
	/// <summary>
	/// Guard turns left; DropGuard removes the guard visuals when this reaches 0.
	/// </summary>
	private int			m_nGuardTurn;
	private Color		m_OriginColor;
	private Color		m_TargetColor;
	private float		m_fColorProcessTime;
	internal string		m_strBtnName;
	internal bool		m_bInteracable = true;
	
	void Awake(){
	}
	// Use this for initialization
	void Start () {
		// Resets the fade state so no fade runs until FadeIn or FadeOut is called.
		m_nFadeState = -1;
		anim = GetComponent<Animator>();
		// Every character follows the global battle playback speed.
		anim.speed = GamePlay.s_staticSpeed;
		// Removes any Rigidbody so that physics cannot move the character; positions are driven
		// only by Move and the state machine.
		Destroy( GetComponent<Rigidbody>() );
		m_collider = GetComponent<Collider>();
		
		// Both branches create a CharacterStat when none was given through SetStat. Only battle
		// characters also record their facing, create battle knowledge and start idling.
		if( !m_bModelOnly ){						// if Model Only
			// Set Forward
			m_vStartFW = transform.forward;	
			m_vDefaultFW = transform.forward;	
			
			if( m_CharStat == null ){
				m_CharStat = new CharacterStat();
				m_CharStat.Init();
				m_CharStat.m_owner = this;
			}

			m_BattleKnowledge = new BattleKnowledge();			
			// The random start time keeps several idle characters from animating in lockstep.
			ToIdle(false, Random.Range(0f, 5f) );
		}else{
			// in model mode Init Char Stat
			if( m_CharStat == null ){
				m_CharStat = new CharacterStat();
				m_CharStat.Init();
				m_CharStat.m_owner = this;
			}
		}
		
		// Prepare shadow
		if( m_bShadow ){
			// A shadow scale of 0 (for example, data value 0) turns the requested shadow off.
			if( SHADOW == 0 )
				m_bShadow = false;
			
			if( m_bShadow ){
				// The ground shadow is a child of the character, and its prefab scale is
				// multiplied by SHADOW; with prefab scale 1 and SHADOW 0.8 it becomes 0.8.
				var objShadow = Resources.Load( "shdwGround" );
				m_goShadow = GameObject.Instantiate( objShadow ) as GameObject;
				m_goShadow.transform.parent = transform;
				m_fShadowPosY = transform.position.y;
				m_goShadow.transform.position = transform.position;
				var shadowScale = m_goShadow.transform.localScale;
				m_goShadow.transform.localScale = shadowScale * SHADOW;
			}
		}
		
		// An optional "pos_effect" child moves the height of status effects from the default 0.6
		// to that child's height above the root.
		var transformEffect = transform.Find("pos_effect");
		if( transformEffect != null )
			m_EffectOffset = transformEffect.position.y - transform.position.y;
		
		// Find All meshrender for Highlight
		if( fbxRenderers == null ){
			if( m_CloakMat == null )
				m_CloakMat = Resources.Load<Material>("Effect/Cloaking");

			fbxRenderers = gameObject.GetComponentsInChildren<Renderer>();
			int numfbx = 0;

			foreach(Renderer rdr in fbxRenderers){
				m_arrOriginMat.Add(rdr.materials);
				m_arrCloakingMat.Add(rdr.materials);
				numfbx++;
			}

			for( int i = 0; i < numfbx; i++ ){
				for( int j = 0; j < m_arrCloakingMat[i].Length; j++ ){
					// Materials whose names contain "shdwEffect" stay as they are; every other
					// slot gets the shared cloak material.
					if( !m_arrCloakingMat[i][j].name.Contains( "shdwEffect" ) ){
						m_arrCloakingMat[i][j] = m_CloakMat;
					}
				}
			}			
		}
		
		ShowAura(true);
	}
	/// <summary>
	/// Scales from the prefab's scale, not the current one, so repeated calls do not compound. The
	/// shadow object must already exist.
	/// </summary>
	public void ChangeShadowSize( float fSize ){
		var objShadow = Resources.Load( "shdwGround" );
		Vector3 vOldSize = ((GameObject)objShadow).transform.localScale;
		m_goShadow.transform.localScale = vOldSize * fSize;
	}
	public void SetAttackPerTurn( int nMaxAtkPerTurn ){
		m_nMaxAtkPerturn = nMaxAtkPerTurn;
	}
	public void RestoreAttackPerTurn(){
		m_nAttackPerturn = m_nMaxAtkPerturn;
	}
	/// <summary>
	/// True once DoCommandAttack has used every attack allowed this turn.
	/// </summary>
	public bool IsUseAllAtkTurn(){
		if( m_nAttackPerturn <= 0 ){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Only player-side characters react. A living one fades in, and all of them run back to
	/// m_vStartPos in state 101, which replaces the 0 set just above.
	/// </summary>
	public void StartInMap(){
		m_nState = 0;
		if( !m_bEnemy ){
			if( IsAlive() )
				FadeIn();
			MovetoStart();
		}
	}
	
	/// <summary>
	/// Returns the index of the first living enemy under provoke and flashes it red, or returns -1
	/// if there is none.
	/// </summary>
	internal int GetProvokeEnemyId( GameCharacter[] arrEnemy ){
		int nEnemyId = -1;
		for( int i = 0; i < arrEnemy.Length; i++ ){
			if( arrEnemy[i].IsAlive() ){
				if( arrEnemy[i].chStat.IsProvoke() ){
					arrEnemy[i].ChangeColorState( 1, Color.red );
					nEnemyId = i;
					break;
				}
			}
		}
		return nEnemyId;
	}
	
	/// <summary>
	/// Fills the target and command through GameAI.Decision. In test mode it instead cycles through
	/// skill slots 0 to 4, resetting cooldowns, and needs at least one non-null active skill in
	/// those slots for the search loop to end.
	/// </summary>
	public void GetTargetAndCommandByAI( GameCharacter[] gAlly, GameCharacter[] gTarget, out int nTarget, out int nCommand ){
		if( m_gAI == null )
			m_gAI = new GameAI( this, gAlly, gTarget);
		m_gAI.SetData( this, gAlly, gTarget);
		
		if( SceneBattleS.s_bTest ){
			while(true){
				if( m_GameSkill[nTestSkill] != null ){
					m_GameSkill[nTestSkill].ResetTurn();
					if( m_GameSkill[nTestSkill].skillType == GameSkill.TYPE_ACTIVE )
						break;
				}
				nTestSkill++;
				if( nTestSkill > 4 )
					nTestSkill = 0;
			}
			nTarget = m_gAI.GetRandomID();
			nCommand = nTestSkill;
			nTestSkill++;
			if( nTestSkill > 4 )
				nTestSkill = 0;
		}else{
			m_gAI.Decision( out nTarget, out nCommand );
		}
	}
	/// <summary>
	/// Starts from a random index. For two specific prefab names it sorts a copy of the targets
	/// with the "hp highest" rule and returns the index of whichever target sorts first.
	/// </summary>
	public int GetTargetIdFromAI( GameCharacter[] gTarget ){
		int nTargetId = Random.Range(0, gTarget.Length);
		
		// Special Case
		string	strTypeToTarget = string.Empty;		
		if( sCharacterData.Prefab == "mo0069kai" || sCharacterData.Prefab == "mo0063mnk" )
			strTypeToTarget = "hp highest";								
		
		if( strTypeToTarget != string.Empty ){
			ArrayList arrtarget = new ArrayList();
			for(int i = 0; i <gTarget.Length; i++ ){
				arrtarget.Add( gTarget[i] );
			}
			SortAbleArrayListGameCharacter	sortGCharacter = new SortAbleArrayListGameCharacter();
			sortGCharacter.strType = strTypeToTarget;
			arrtarget.Sort(sortGCharacter);
			for(int i = 0; i < gTarget.Length; i++ ){
				if( arrtarget[0] == gTarget[i] ){
					nTargetId = i;
					break;
				}
			}			
		}
		return nTargetId;
	}
	/// <summary>
	/// Priority: a heal roll, then a buff roll, then a random slot. Slot 0 is returned when
	/// silenced, when the random slot is empty, or when it is unusable, passive or a heal.
	/// </summary>
	public int GetCmdIDFromAI(){
		int nCmdId = 0;
		if( chStat.IsSilent() ){
			nCmdId = 0;
		}else{
			nCmdId = GetHealCmdId();
			if( nCmdId == -1 ){
				nCmdId = GetBuffCmdId();
				if( nCmdId == -1 ){
					nCmdId = Random.Range(0,m_GameSkill.Length);
					if( m_GameSkill[nCmdId] == null ){
						nCmdId = 0;
					}else{
						if( !m_GameSkill[nCmdId].IsCanUse() || m_GameSkill[nCmdId].skillType == GameSkill.TYPE_PASSIVE || m_GameSkill[nCmdId].IsHeal() )
							nCmdId = 0;
					}
				}
			}
		}
		return nCmdId;
	}
	/// <summary>
	/// Walks the slots in order and gives each eligible unbuffed active buff its own 10% roll. With
	/// two eligible buffs the first is picked 10% of the time and the second 9%.
	/// </summary>
	private int GetBuffCmdId(){
		int nBuffProp = 10;			// 10 %
		for( int i = 0; i < m_GameSkill.Length; i++ ){
			if( m_GameSkill[i] != null && m_GameSkill[i].IsBuff() ){
				if( !m_GameSkill[i].IsBuffAlready(m_CharStat) && m_GameSkill[i].IsCanUse() && m_GameSkill[i].skillType == GameSkill.TYPE_ACTIVE ){
					if( Random.Range(0,100) < nBuffProp )
						return i;
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// The chance to try a heal depends on HP: 80% below half of total max, 40% below full, 0% at
	/// full. For example, 400 of 1000 HP gives 80%. On success the first usable active heal is
	/// returned.
	/// </summary>
	private int GetHealCmdId(){
		int nProperHp = 0;		// %
		
		if( chStat.HP < chStat.GetAllHPMAX() / 2 ){
			nProperHp = 80;
		}else if( chStat.HP < chStat.GetAllHPMAX() ){
			nProperHp = 40;
		}
		
		if( Random.Range(0,100) < nProperHp  ){
			for( int i = 0; i < m_GameSkill.Length; i++ ){
				if( m_GameSkill[i] != null && m_GameSkill[i].IsHeal()){
					if(  m_GameSkill[i].skillType == GameSkill.TYPE_ACTIVE && m_GameSkill[i].IsCanUse() ){
						return i;
					}
				}
			}
		}
		return -1;
	}	
	/// <summary>
	/// Unlike GetHealCmdId there is no random roll: this returns the first usable active heal, or
	/// -1 when silenced or when there is none.
	/// </summary>
	internal int GetHealSkillId(){
		for( int i = 0; i < m_GameSkill.Length; i++ ){
			if( m_GameSkill[i] != null && m_GameSkill[i].IsHeal() && 
				m_GameSkill[i].skillType == GameSkill.TYPE_ACTIVE && m_GameSkill[i].IsCanUse() && !chStat.IsSilent() ){
				return i;
			}
		}
		return -1;
	}
	internal int GetBuffSkillId(){
		for( int i = 0; i < m_GameSkill.Length; i++ ){
			if( m_GameSkill[i] != null && m_GameSkill[i].IsBuff() && 
				m_GameSkill[i].skillType == GameSkill.TYPE_ACTIVE && m_GameSkill[i].IsCanUse() && !chStat.IsSilent() ){
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// Picks the usable active foe-targeting skill with the highest ATK; the strict greater-than
	/// keeps the earlier slot on ties. With bBypassEffectCheck false, skills carrying a swap_hp
	/// effect are skipped. Returns 0 when silenced or when nothing qualifies.
	/// </summary>
	internal int GetBestATKCmdId( bool bBypassEffectCheck = true ){
		int 	nBestATK = 0;
		int		nCmdId = 0;
		if( chStat.IsSilent() ) return 0;
		
		for( int i = 0; i < m_GameSkill.Length; i++ ){
			if( m_GameSkill[i] != null ){
				if( m_GameSkill[i].target == GameSkill.TARGET._FOE || m_GameSkill[i].target == GameSkill.TARGET._GROUP_FOE ){
					if( m_GameSkill[i].ATK > nBestATK && m_GameSkill[i].skillType == GameSkill.TYPE_ACTIVE && m_GameSkill[i].IsCanUse() ){
						bool	bHaveEffFatal = false;
						if( !bBypassEffectCheck && m_GameSkill[i].SKILLEFFECT != null ){
							for( int j = 0; j < m_GameSkill[i].SKILLEFFECT.Length; j++ ){
								SkillEffect sfk = m_GameSkill[i].SKILLEFFECT[j];
								if( sfk.IsStatus( "swap_hp" ) ){
									bHaveEffFatal = true;
									break;
								}
							}
						}
						if( bBypassEffectCheck || !bHaveEffFatal ){
							nBestATK = m_GameSkill[i].ATK;
							nCmdId = i;
						}
					}
				}
			}
		}
		return nCmdId;
	}
	
	/// <summary>
	/// Each candidate passes Random.Range(0,100) &gt; 60 with a 39% chance, and the first to pass
	/// is returned. A swap_hp skill is taken only when own HP is below half and a roll beats the
	/// ratio, e.g. about 70% at 0.3; otherwise the break moves on to the next skill.
	/// </summary>
	internal int GetRandomATKCmdId(){
		int 	nBestATK = 0;
		int		nCmdId = 0;
		if( chStat.IsSilent() ) return 0;
		
		for( int i = 0; i < m_GameSkill.Length; i++ ){
			if( m_GameSkill[i] != null ){
				if( m_GameSkill[i].target == GameSkill.TARGET._FOE || m_GameSkill[i].target == GameSkill.TARGET._GROUP_FOE ){
					if( m_GameSkill[i].skillType == GameSkill.TYPE_ACTIVE && m_GameSkill[i].IsCanUse() && !m_GameSkill[i].IsHeal() && !m_GameSkill[i].IsBuff() &&
						Random.Range(0,100) > 60 ){
						{
							if( m_GameSkill[i].SKILLEFFECT != null ){
								int j = 0;
								for( ; j < m_GameSkill[i].SKILLEFFECT.Length; j++ ){
									SkillEffect sfk = m_GameSkill[i].SKILLEFFECT[j];
									if( sfk.IsStatus( "swap_hp" ) ){
										float fHpRatio = chStat.HP / (float)chStat.HPMAX;
										if( fHpRatio < 0.5f && Random.Range(0f,1f) > fHpRatio ){
											return i;
										}
										break;
									}
								}
								// j reaches the array length only when no swap_hp effect was
								// found, so the skill has no special condition.
								if( j == m_GameSkill[i].SKILLEFFECT.Length )
									return i;
							}else{
								return i;
							}
						}						
					}
				}
			}
		}
		
		return 0;
	}	
	
	
	internal bool CheckSkillCanUse( int nSkillId ){
		return m_GameSkill[nSkillId].IsCanUse();
	}
	/// <summary>
	/// Expects every slot to be non-null, because it reads target without a check. Returns 0 when
	/// no slot matches.
	/// </summary>
	private int GetSkillCmdId( GameSkill.TARGET tg ){
		for( int i = 0; i< m_GameSkill.Length; i++ ){
			if( m_GameSkill[i].target == tg )
				return i;
		}
		return 0;
	}
	
	public void SetHP( int nHp ){
		chStat.SetHP( nHp );
	}	
	public GameCharacterData GetStaticCharData(){
		if( m_CharacterSlotUse != null )		return m_CharacterSlotUse.CharData;
		return sCharacterData;
	}
	
	public void SetCharacterData( GameCharacterData gcDat ){ sCharacterData = gcDat; }
	/// <summary>
	/// Builds a new CharacterStat from the given one and points it back at this character.
	/// </summary>
	public void SetStat( CharacterStat chStatUse ){ m_CharStat = new CharacterStat(chStatUse);  m_CharStat.m_owner = this; }
	public void SetSkill( GameSkill[] skillSet ){ m_GameSkill = skillSet; }
	internal void ResetSkillEffectForAttack(){
		m_CharStat.ResetSkillEffectForAttack();
	}
	/// <summary>
	/// An equip slot of "0" counts as empty. With bFromInvId the item comes from the player's
	/// inventory; otherwise an ItemSlot is built from the stored attributes under a fixed id. Item
	/// sets are then worked out and their skills added to the hero.
	/// </summary>
	internal void PrepareEquipmentToStat( bool bFromInvId = true ){
		ItemSlot isUse = null;
		if( m_CharacterSlotUse != null ){
			for( int i = 0; i < m_CharacterSlotUse.GetEquipSlots().Length; i++ ){
				if( !m_CharacterSlotUse.GetEquipSlot(i).Equals( "0" ) ){
					if( bFromInvId )
						isUse = GamePlay.data.Player.GetItemSlotFromInvId( m_CharacterSlotUse.GetEquipSlot(i) );
					else{
						isUse = new ItemSlot();
						ItemAttr ia = m_CharacterSlotUse.GetItemAttr(i);
						isUse.AddItem( 999999999 + "", "" + m_CharacterSlotUse.GetEquipSlot(i), 1, ia );
					}
					if(isUse != null)
						m_CharStat.AddEquipment( isUse );
				}
			}
			m_itemSetUse = HeroDataBase.get().CheckUseItemSet( m_CharacterSlotUse, bFromInvId );
			if( m_itemSetUse != null ){
				for( int i = 0; i < m_itemSetUse.Count; i++ ){
					m_itemSetUse[i].AddItemSetSkillToHero( this );
				}
			}
		}
	}
	
	/// <summary>
	/// Only sizes the skill array from the JSON count, so every slot starts null.
	/// </summary>
	public void LoadSkill( LitJson.JsonData jSDat, bool bEnemy = false ){
		int nNumSkill = jSDat.Count;
		m_GameSkill = new GameSkill[nNumSkill];	
	}	
	/// <summary>
	/// Bosses only. The nested if runs only while not yet angry. Below the HP threshold the angry
	/// flag is set once and the configured angry effect is applied at the current level.
	/// </summary>
	private void ProcessAngryState(){
		if( !BOSS )	return;
		if( !m_bAngry )
		if( IsAlive() && chStat.HP < chStat.GetAllHPMAX() * (m_nBossAngryHP / 100f ) ){
			m_bAngry = true;
			if( !m_skillEffectAngry.Equals(string.Empty) ){
				SkillEffect skEffUse = HeroDataBase.SkillEffectUse( m_skillEffectAngry );
				chStat.AddBuffDebuffStat( skEffUse, CurrentLevel );
			}
		}
	}
	private int m_nFadeState = -1;
	// Update is called once per frame
	void Update () {
		if( !m_bModelOnly ){
			m_CharStat.m_nHeroLV = CurrentLevel;
			ProcessChar();
			ProcessAngryState();
		}else if( m_nFadeState == 0 ){
			if( m_bFade ){
				fAlpha -= Time.deltaTime;
				if( fAlpha < 0f ){
					fAlpha = 0f;
					if( m_goShadow != null )
						m_goShadow.SetActive(false);
					m_nFadeState = -1;
				}
				
				Color cl = Color.white;
				cl.a = fAlpha;
				ChangeColor(cl);
			}	
		}else if( m_nFadeState == 1 ){
			if( m_bFade ){
				fAlpha += Time.deltaTime;
				if( fAlpha > 1f ){
					fAlpha = 1f;
					m_nFadeState = -1;
					if( m_goShadow != null )
						m_goShadow.SetActive(true);
				}	
				
				Color cl = Color.white;
				cl.a = fAlpha;
				ChangeColor(cl);
			}			
		}
		if( m_goShadow != null ){
			
			// Keeps the shadow under the character every frame, raised 0.01 so that it sits just
			// above the ground plane.
			Vector3 vShadowPos = transform.position;
			vShadowPos.y += 0.01f;
			m_goShadow.transform.position = vShadowPos;			
		}		
	}
	
	
	// --------------  common Method ---------------
	public void MovetoTarget( GameObject gTarget, float fSpeed, string strAnim = "" ){
		m_gTarget = gTarget;
		m_vStartMove = transform.position;
		m_fMoveTime = 0f;
		
		Transform transRefTarget = gTarget.transform.Find("pos_ref");
		Transform transRef = transform.Find("pos_ref");
		if( transRefTarget != null ){
			m_vPosTarget = transRefTarget.position;
			if( transRef != null)
				m_vPosTarget -= transRef.position - transform.position;
			m_vTargetDir = m_vPosTarget - transform.position;
		}else{
			m_vPosTarget = m_gTarget.transform.position;
			if( transRef != null )
				m_vPosTarget -= transRef.position - transform.position;
			
			m_vTargetDir = m_vPosTarget - transform.position;
			// Without a target "pos_ref", a target scaled above 1 gets a stop point that is pulled
			// back by its scale magnitude minus 1. A uniform scale of 2 gives a magnitude of about
			// 3.46, so the mover stops about 2.46 units short.
			if( m_gTarget.transform.localScale.x > 1f ){
				m_vPosTarget -= ( m_gTarget.transform.localScale.magnitude - 1f ) * m_vTargetDir.normalized;
			}
		}
		
		m_fTimeMoveFactorSpeed = (m_vPosTarget - m_vStartMove).magnitude * 0.06f;
		
		if( !strAnim.Equals(string.Empty) )
			PlayAnimate( strAnim, 0f );
	}
	
	/// <summary>
	/// Same timing as the GameObject overload, but moves to a fixed point with no reference-point
	/// adjustment.
	/// </summary>
	public void MovetoTarget( Vector3 vPos, float fSpeed, string strAnim = "" ){
		m_vStartMove = transform.position;
		m_fMoveTime = 0f;		
		
		m_vPosTarget = vPos;
		
		m_fTimeMoveFactorSpeed = (m_vPosTarget - m_vStartMove).magnitude * 0.06f;
		
		m_vTargetDir = m_vPosTarget - transform.position;
		
		if( !strAnim.Equals(string.Empty) )
			PlayAnimate( strAnim, 0f );
	}
	
	/// <summary>
	/// Returns home at 0.07 seconds per unit; the override runs after MovetoTarget has set its 0.06
	/// value.
	/// </summary>
	public void MovetoStart(){
		MovetoTarget( m_vStartPos, GetMoveSpeed(), "Run");
		m_nState = 101;
		m_fTimeMoveFactorSpeed = (m_vPosTarget - m_vStartMove).magnitude * 0.07f;
	}
	public void MovetoNextStage(){
		m_vStartMove = transform.position;
		m_fMoveTime = 0f;
		
		transform.forward = m_vDefaultFW;
		// Runs four units along the default facing, then keeps moving in state 99 with no arrival
		// check.
		m_vPosTarget = transform.position + transform.forward * 4f;
		PlayAnimate( "Run", 0f );
		
		m_nState = 99;
		m_fTimeMoveFactorSpeed = (m_vPosTarget - m_vStartMove).magnitude * 0.07f;		
	}
		
	private void MovetoStartPos(){
		TurnTo(m_vStartPos);
		MovetoTarget( m_vStartPos, GetMoveSpeed(), "Run");
		m_nState = 2;
	}
	/// <summary>
	/// A dash home in state 4 that begins with a hop.
	/// </summary>
	private void DashToStartPos(){
		PlayAnimate( "Dash", 0f );
		MovetoTarget( m_vStartPos, GetMoveSpeed(true));
		m_nState = 4;
		
		nJumpState = 1;
	}
	
	private float LenghtFromTarget(){
		return (m_vPosTarget - transform.position).magnitude;
	}
	
	/// <summary>
	/// Tints every material in both the original and cloaking sets, so the colour and alpha persist
	/// across a hiding swap. Alpha fades use this same path.
	/// </summary>
	internal void ChangeColor( Color cl ){
		for(int i = 0; i < m_arrOriginMat.Count; i++ ){
			Material[] arrmat = m_arrOriginMat[i];
			for( int j = 0; j < m_arrOriginMat[i].Length; j++ )
				arrmat[j].color = cl;
		}
		for(int i = 0; i < m_arrCloakingMat.Count; i++ ){
			foreach( Material mt in m_arrCloakingMat[i] ){
				mt.color = cl;
			}
		}
	}
	
	private void HidingEffect(){
		int index = 0;
		foreach(Renderer rdr in fbxRenderers){
			rdr.materials = m_arrCloakingMat[index];
			index++;
		}
	}

	private Vector2 vTextureOffset = Vector3.zero;

	/// <summary>
	/// The material swap happens only when the number of skill effects changes, which keeps the
	/// per-frame cost low. While hiding, the cloak texture scrolls with time at 0.1 and 0.07 per
	/// second.
	/// </summary>
	private void HidingEffectAnimation(){
		if( m_nNumSkillEffect != chStat.NumSkillEffect() ){
			m_nNumSkillEffect = chStat.NumSkillEffect();
			//Cloaking shader animation
			if(chStat.IsStatus("hiding", false)){
				m_bHiding = true;
				HidingEffect();
			}else{
				int index = 0;
				foreach(Renderer rdr in fbxRenderers){
					rdr.materials = m_arrOriginMat[index];
					index++;
				}
				m_bHiding = false;
			}
		}
		
		if( m_bHiding ){
			if(fbxRenderers == null )
				fbxRenderers = gameObject.GetComponentsInChildren<Renderer>();
			float offsetx = Time.time*0.1f;
			float offsety = Time.time*0.07f;
			for(int i = 0; i < m_arrCloakingMat.Count; i++ ){
				foreach( Material mt in m_arrCloakingMat[i] ){
					if( !mt.name.Contains( "shdwEffect" ) ){
						vTextureOffset.x = offsetx;
						vTextureOffset.y = offsety;
						mt.mainTextureOffset = vTextureOffset;
					}
				}
			}	
		}
	}
	private bool bFlash = true;
	private float m_fTimeMoveFactorSpeed = 1.7f;
	private float fAlpha = 1f;
	private int m_nNumHitUse = -1;
	private Color clEffect = Color.white;
	/// <summary>
	/// Alternates between the given colour and white on each call.
	/// </summary>
	public void FlashColor( Color clUse ){
		if( bFlash )
			ChangeColor( clUse );
		else 
			ChangeColor( Color.white );
		bFlash = !bFlash;
	}
	
	/// <summary>
	/// Aims at the target's reference point as MovetoTarget does. State 5 then handles arrival and
	/// fires the "Attacking" trigger.
	/// </summary>
	public void RunToTarget(float fSpeed){
		m_bRunToTarget = true;
		
		Transform transRefTarget = m_gTarget.transform.Find("pos_ref");
		Transform transRef = transform.Find("pos_ref");
		Vector3 vPosToTarget = m_gTarget.transform.position;
		if( transRefTarget != null )
			vPosToTarget = transRefTarget.position;
		if( transRef != null)
			vPosToTarget -= transRef.position - transform.position;
		
		MovetoTarget( vPosToTarget, GetMoveSpeed(), string.Empty );
	}
	
	/// <summary>
	/// Clears the material references and lists and destroys the shadow, which is parented to this
	/// character.
	/// </summary>
	void OnDestroy(){
		Destroy( m_goShadow );
		
		for(int i = 0; i < m_arrCloakingMat.Count; i++ )
			for( int j = 0; j < m_arrCloakingMat[i].Length; j++ )
				m_arrCloakingMat[i][j] = null;
		for(int i = 0; i < m_arrOriginMat.Count; i++ )
			for( int j = 0; j < m_arrOriginMat[i].Length; j++ )
				m_arrOriginMat[i][j] = null;
		m_arrCloakingMat = null;
		m_arrOriginMat = null;
	}
	
	void OnDisable(){
		if( m_goShadow != null )
			m_goShadow.SetActive(false);
	}

	void OnEnable(){
		if( m_goShadow != null )
			m_goShadow.SetActive(true);
	}
	
	// ----------- Process ----------------
	private void ProcessChar(){
		if( m_nState == 0 ){
			
			// Normal Idle
			
		}else if( m_nState == 1 ||  m_nState == 7 ){
			// The range is clamped to at least 0.01 so that the distance test can still succeed
			// for skills with zero range.
			float fAttackRange = m_GameSkill[m_nCommandUse].fAttackRange;
			if( fAttackRange < 0.01f ){
				fAttackRange = 0.01f;
			}
			
			if( LenghtFromTarget() < fAttackRange ){
				PlayAnimate( m_GameSkill[m_nCommandUse].AnimateUse, 0f);
				m_nState = 3;
				
				UseCinematicCamera();
			}else{
				Move();
			}
		}else if( m_nState == 2 ){		// Move to start
			
			// Within one unit of home the character snaps onto the spot, faces m_vStartFW, idles
			// and marks the attack as ended.
			if( LenghtFromTarget() < 1f ){
				m_nState = 0;
				m_pSceneBattle.ShowHpBar( true );
				TurnTo(m_vStartFW);
				ToIdle( false, 0f );
				m_bEndAttack = true;
				
				transform.position = m_vPosTarget;
			}else{
				Move();
			}
		}else if( m_nState == 3 ){		// Play Animate - Nothing to do
		}else if( m_nState == 5 ){		// move only
			// State 5 moves only after RunToTarget has set m_bRunToTarget; arriving in range fires
			// the Animator trigger once and clears the flag.
			if( m_bRunToTarget ){
				TurnTo(m_gTarget.transform.position);
				
				float fAttackRange = m_GameSkill[m_nCommandUse].fAttackRange;
				if( fAttackRange < 0.01f ){
					fAttackRange = 0.01f;
				}
				
				if( LenghtFromTarget() < fAttackRange ){
					m_bRunToTarget = false;
					anim.SetTrigger("Attacking");
				}else{
					Move();
				}
			}
		}else if( m_nState == 4 ){	
			Move();
			if( LenghtFromTarget() < 0.5f ){
				transform.position  = m_vPosTarget;
				ToIdle( false, 0f );
				m_nState = 0;
				m_bEndAttack = true;
				m_pSceneBattle.ShowHpBar( true );
			}else{
				// The hop rises at 2 units per second until above 0.5, then falls at 3 units per
				// second until below 0.
				if( nJumpState == 1 ){
					Vector3 vPos = transform.position;
					vPos.y += Time.deltaTime * 2f;
					transform.position = vPos;
					if( vPos.y > 0.5f ) nJumpState = 2;
				}else if( nJumpState == 2 ){
					Vector3 vPos = transform.position;
					vPos.y -= Time.deltaTime * 3f;
					transform.position = vPos;
					if( vPos.y < 0 ) nJumpState = 0;
				}
			}
		}else if( m_nState == 99 ){
			Move();
		}else if( m_nState == 100 ){	// Die
			// With money drops on, an enemy schedules its death particle 0.2 s later and drops
			// coins once.
			if(SceneBattle.s_bMoneyDrop && m_bEnemy && m_coinDrop == null ){
				Invoke( "DieEffect", 0.2f);
				
				m_coinDrop = new CoinDrop();
				m_coinDrop.DropCoin(transform.position);
			}
			
			m_nFadeState = -1;
			// A dead character's collider is switched off so it can no longer be clicked or hit,
			// and it fades out red at 3 alpha per second before the object is deactivated.
			m_collider.enabled = false;
			if( m_bFade ){
				fAlpha -= Time.deltaTime  * 3f;
				if( fAlpha < 0f ){
					fAlpha = 0f;
					gameObject.SetActive(false);
					if( m_goShadow != null )
						m_goShadow.SetActive(false);
				}
				
				Color cl = Color.red;
				cl.a = fAlpha;
				ChangeColor(cl);
			}
		}else if( m_nState == 101 ){	// Return to warp
			Move();
			if( LenghtFromTarget() < 0.1f ){
				m_nState = 0;
				if( m_pSceneBattle != null )
					m_pSceneBattle.ShowHpBar( true );
				TurnTo(m_vStartFW);
				ToIdle( false, 0f );
				transform.position = m_vPosTarget;
			}		
		}else if( m_nState == 200 ){	// Play Animate
		}else if( m_nState == 998 ){		// Guard Hold for 2 sec
			// Holds the guard pose for two seconds of smoothed time, then idles.
			m_fWaitTime += Time.smoothDeltaTime;
			if( m_fWaitTime > 2f ){
				m_fWaitTime = 0f;
				m_nState = 0;
				ToIdle( false, 0f );
			}
		}else if( m_nState == 999 ){
		}
		
			// The fade block runs in every state; at 3 alpha per second a full fade takes about a
			// third of a second.
			if( m_nFadeState == 0 ){
				if( m_bFade ){
					fAlpha -= Time.deltaTime * 3f;
					if( fAlpha < 0f ){
						fAlpha = 0f;
						m_bFade = false;
						if( m_goShadow != null )
							m_goShadow.SetActive(false);
						m_nFadeState = -1;
					}
					
					Color cl = Color.white;
					cl.a = fAlpha;
					ChangeColor(cl);
				}	
			}else if( m_nFadeState == 1 ){
				if( m_bFade ){
					fAlpha += Time.deltaTime * 3f;
					if( fAlpha > 1f ){
						fAlpha = 1f;
						m_nFadeState = -1;
						m_bFade = false;
						if( m_goShadow != null )
							m_goShadow.SetActive(true);
					}
					
					Color cl = Color.white;
					cl.a = fAlpha;
					ChangeColor(cl);
				}			
			}
		
		if( m_nState < 100 ){
			HidingEffectAnimation();
			ProcessColorState();
		}
	}
	
	/// <summary>
	/// The object may already be inactive by the time the Invoke runs, so the particle spawns only
	/// while it is active.
	/// </summary>
	public void DieEffect(){
		if( this.gameObject != null && gameObject.activeSelf ){
			GameUtil.CorutineUse().StartCoroutine( ShowParticle("effect_die_small", transform.position) );
		}
	}

	/// <summary>
	/// Linear interpolation by elapsed time over duration, clamped at the end. For example, 0.3 s
	/// into a 0.6 s move places the character halfway. A duration of 0 snaps straight to the
	/// target.
	/// </summary>
	public void Move(){
		
		m_fMoveTime += Time.deltaTime;
		if( m_fMoveTime > m_fTimeMoveFactorSpeed ){
			m_fMoveTime = m_fTimeMoveFactorSpeed;
		}
		
		if( m_fTimeMoveFactorSpeed == 0 ) {
			transform.position = m_vPosTarget;
		}else{
			Vector3 vPosNext = m_vStartMove + ( m_vPosTarget - m_vStartMove)*(m_fMoveTime/m_fTimeMoveFactorSpeed);
			transform.position =  vPosNext;
		}
	}

	/// <summary>
	/// Animation-event entry point: VerifyFile requires hurt clips to call it. The living idle, and
	/// the dead die once.
	/// </summary>
	public void ToIdle2(){
		if( IsAlive() ){
			ToIdle( false, 0f );
		}else if( m_nState != 100 ){
			Die();
		}
	}

	/// <summary>
	/// To the idle.
	/// </summary>
	/// <param name="bCrossFade">If set to <c>true</c> b cross fade.</param>
	/// <param name="fStartTime">F start time.</param>
	public void ToIdle( bool bCrossFade = false, float fStartTime = 0f ){
		
		string strAnimateName = "Idle";
		if( m_CharStat.AllBuff("ATK") < 0 ){
			strAnimateName = "Bad";
		}else if( m_CharStat.AllBuff("DEF") < 0 ){
			strAnimateName = "Bad";
		}else if( m_CharStat.AllBuff("SPEED") < 0 ){
			strAnimateName = "Bad";
		}else if( m_CharStat.AllBuff("ACC") < 0 ){
			strAnimateName = "Bad";
		}else if( m_CharStat.AllBuff("EVD") < 0 ){
			strAnimateName = "Bad";
		}else if( m_CharStat.AllBuff("SPIRIT") < 0 ){
			strAnimateName = "Bad";
		}else if( m_CharStat.IsStatus("poison", false)){
			strAnimateName = "Bad";
		}else if( m_CharStat.IsStatus("silent", false)){
			strAnimateName = "Bad";
		}else if( m_CharStat.IsStatus("burn", false)){
			strAnimateName = "Bad";
		}else if( m_CharStat.IsStatus("freeze", false)){
			strAnimateName = "Bad";
		}else if( m_CharStat.IsStatus("shock", false)){
			strAnimateName = "Bad";			
		}
		if( !bCrossFade )
			PlayAnimate( strAnimateName, fStartTime );
		else
			CrossFadeAnimate( strAnimateName );
	}
	
	private void UseRevive(){
		Revive();
	}
	
	// Revice
	public void Revive( bool bIsPlayer = true, bool bIsReviveSkill = false ){
		// Restores the large literal unless this is a revive skill, which uses the stat's revive
		// HP with a floor of 1. The HP is set after passives and equipment have been applied
		// again.
		int nRecoverHP = 99999999 ;							// Full HP
		if( bIsReviveSkill ){
			nRecoverHP = m_CharStat.GetReviveSkillHP();		// For Battle On
			if( nRecoverHP < 1 )	nRecoverHP = 1;
		}
		m_CharStat.Revive();
		
		ResetSkillEffectForAttack();
		UsePassiveSkill();
		// Friend characters always rebuild equipment from stored attributes rather than from
		// inventory ids.
		PrepareEquipmentToStat( m_bFriend?false:bIsPlayer );
			
		m_CharStat.SetHP( nRecoverHP );
		m_nNumSkillEffect = -100;
		
		m_nState = 0;
		
		m_nGuardTurn = 0;
		
		SceneManage.PlaySound( "reviveEffect" );
		
		// A full revive resets every skill cooldown; a revive skill keeps them.
		if( !bIsReviveSkill ){
			for( int i = 0 ; i < m_GameSkill.Length; i++ ){
				if( m_GameSkill[i] != null )
					m_GameSkill[i].ResetTurn();
			}
		}
		
		gameObject.SetActive(true);
		gameObject.transform.position = m_vStartPos;
		if( m_HpBar != null ){
			m_HpBar.gameObject.SetActive(true);
			m_HpBar.ForceShow();
			m_HpBar.ClearValue();
		}
		
		m_collider.enabled = true;
		ToIdle( false, 0f );
		
		FadeIn();
		
		DropGuard();
		
		ShowAura();
		
		EffectByArcaneCard(m_arcaneCardUse);
		
		if( m_arcaneCardUse != null )
			m_arcaneCardUse.UseStartBattleArcane(this);
		
		if( m_itemSetUse != null ){
			for( int i = 0; i < m_itemSetUse.Count; i++ ){
				m_itemSetUse[i].UseStartBattleItemSet(this);
			}
		}
	}
	public void SetCinematicCamFollow( string strCamUse ){
		if( m_mainCam == null )	return;
		m_mainCam.PlayCam( strCamUse, transform.position, transform.eulerAngles.y, this);
	}
	public void SetCinematicCam( string strCamUse ){
		m_mainCam.PlayCam( strCamUse, transform.position, transform.eulerAngles.y, null);
	}
	
	private void UseCinematicCameraEdit(){
		if( m_mainCam == null )	return;
		if( !SceneEditScript.bShowCinematic )	return;
		
		string strCinematicUse = SceneEditScript.GetSkillEdit().cinematic_cam;
		if( strCinematicUse != string.Empty ){
			FadeOtherOut();
			string[] strSpl = strCinematicUse.Split('/');
			m_mainCam.ChangeCam( "Camera/" + strSpl[0] );
			m_mainCam.EnableCinematicCam( strSpl[1], transform.position, transform.eulerAngles.y, null );
		}
	}
	
	/// <summary>
	/// In edit mode this runs the editor variant. A basic attack plays a cinematic only when
	/// Random.Range(0,10) returns 0 to 3, a 40% chance. The skill's "folder/clip" string picks the
	/// camera and clip, and none plays while bursting.
	/// </summary>
	public void UseCinematicCamera(){
		if( SceneEditScript.bEditMode ){
			UseCinematicCameraEdit();
			return;
		}
		if( m_mainCam == null )	return;
		
		if( m_nCommandUse == 0 ){
			if( Random.Range(0, 10) > 3 )
				return;
		}
		
		m_pSceneBattle.CutToDefaultCamera();
		string strCinematicUse = getCurrentSkill().cinematicUse;
		if( strCinematicUse != string.Empty && chStat.m_fBurst <= 1f ){
			FadeOtherOut();
			string[] strSpl = strCinematicUse.Split('/');
			m_mainCam.ChangeCam( "Camera/" + strSpl[0] );
			m_mainCam.EnableCinematicCam( strSpl[1], transform.position, transform.eulerAngles.y, null );
		}
	}
	
	public void Ready(){
		m_nState = 0;
		ToIdle();
		ForceFadeOtherIn();
	}
	
	/// <summary>
	/// Uses the object name before any "(", so "Hero(Clone)" loads the camera "Camera/Hero".
	/// </summary>
	public void UseCinematicCameraEntry(){
		
		if( m_mainCam == null )	return;
		
		m_nState = 200;
		PlayAnimate( "Start" );
		string[] strNameSpl = name.Split('(');
		m_mainCam.ChangeCam( "Camera/" + strNameSpl[0] );
		m_mainCam.EnableCinematicCam("Announce", transform.position, transform.eulerAngles.y, null );
	}

	/// <summary>
	/// Shared by all instances and cycling through 1 to 5, so consecutive bursts use different
	/// camera clips.
	/// </summary>
	static int nCamUse = 1;
	public void UseBurstCinematic(){
		if( m_mainCam == null )	return;
		
		m_pSceneBattle.CutToDefaultCamera();
		
		m_nState = 200;
		
		SceneManage.PlaySound( "burst" );
		
		m_mainCam.ChangeCamByResources( "burstEffect/CamBurst", true );
		m_mainCam.EnableCinematicCam( "camBurst0" + nCamUse + "_anim", transform.position, transform.eulerAngles.y, null, true );
		
		GameUtil.CorutineUse().StartCoroutine( ShowParticle( "burstEffect/burstEffect_shockwave", transform.position ) );
		nCamUse++;
		if( nCamUse > 5 )	nCamUse = 1;
	}
	/// <summary>
	/// With no use effect the attack starts at once; otherwise the effect is preloaded first, and
	/// the coroutine starts the attack when done.
	/// </summary>
	public void PrepareSkillEffect(){
		string strEffect = getCurrentSkill().useEffect;
		if( strEffect.Equals(string.Empty) ){
			DoCommandAttack();
		}else{
			GameUtil.CorutineUse().StartCoroutine( LoadPrepareSkillEffect( "Effect/" + strEffect ) );
		}
	}

	#region  PREPAREEFFECT
	private ResourceRequest resourceRequest;
	private AssetBundleRequest objLoad;
	/// <summary>
	/// Preloads the effect as an inactive instance so UseSkillEffect can place and show it without
	/// waiting. DoCommandAttack runs at the end, and also early when the bundle request is null.
	/// </summary>
	public IEnumerator LoadPrepareSkillEffect(string strEffect) {
		if(SceneEditScript.bEditMode) {
			resourceRequest = Resources.LoadAsync(strEffect);
			resourceRequest.priority = 0;
			while(!resourceRequest.isDone)
				yield return new WaitForEndOfFrame();


			m_PreparedObject = GameObject.Instantiate(resourceRequest.asset) as GameObject;

			m_PreparedObject.SetActive(false);
		} else {
			Debug.Log("strEffect" + strEffect);

			objLoad = ABLoader.LoadAsync("skill_effect", strEffect, typeof(GameObject));
			if(objLoad == null) {
				DoCommandAttack();
				yield break;
			}
			while(!objLoad.isDone)
				yield return new WaitForEndOfFrame();

			m_PreparedObject = GameObject.Instantiate(objLoad.asset) as GameObject;
			// Effects with neither GameParticle nor GameModelEffect get a ShaderControl component.
			if(m_PreparedObject.GetComponent<GameParticle>() == null && m_PreparedObject.GetComponent<GameModelEffect>() == null) {
				m_PreparedObject.AddComponent<ShaderControl>();
			}
			m_PreparedObject.SetActive(false);
		}

		DoCommandAttack();
	}

	#endregion

	public void UseSkillEffectEdit( string strEffectWithCharPos ){
		string strEffectUse = SceneEditScript.GetSkillEdit().effect;
		if( strEffectUse != string.Empty ){
			Vector3 vEffectPos = transform.position;
			if( strEffectWithCharPos == "yes"){
				
			}else if(SceneEditScript.GetSkillEdit().target == "single_foe")	vEffectPos = m_gTarget.transform.position;
			GameUtil.CorutineUse().StartCoroutine( LoadEffect("Effect/"+SceneEditScript.GetSkillEdit().effect, strEffectWithCharPos, vEffectPos ) );
		}
		if( SceneEditScript.GetSkillEdit().disable_map ){
			m_gBattleMap.DisableMap();
		}
	}
	/// <summary>
	/// Decides where the skill effect appears. "yes" keeps it at the caster. A group-foe skill uses
	/// a middle target: index 2 of 5, index 1 of 4, index 2 of 3, otherwise index 0. A single-foe
	/// skill uses the target.
	/// </summary>
	public void UseSkillEffect( string bEffectWithCharPos ){
		
		if( SceneEditScript.bEditMode ){
			UseSkillEffectEdit(bEffectWithCharPos);
			return;
		}
		
		if( m_pSceneBattle == null )	return;

		string strEffect = getCurrentSkill().useEffect;
		if( strEffect != string.Empty ){
			Vector3 vEffectPos = transform.position;
			if( bEffectWithCharPos == "yes" ){
			}else{
				if( getCurrentSkill().IsTargetType(GameSkill.TARGET._GROUP_FOE) ){
					if( m_gTargets.Length == 5 ){
						vEffectPos = m_gTargets[2].transform.position;
					}else if( m_gTargets.Length == 4 ){
						vEffectPos = m_gTargets[1].transform.position;
					}else if( m_gTargets.Length == 3 ){
						vEffectPos = m_gTargets[2].transform.position;
					}else{
						vEffectPos = m_gTargets[0].transform.position;
					}
				}else if( getCurrentSkill().IsTargetType(GameSkill.TARGET._FOE) )
					vEffectPos = m_gTarget.transform.position;
			}
	
			string[] strSpl = strEffect.Split('/');
			if( m_PreparedObject != null ) {
				// Unity names clones "<name>(Clone)", so a match means the preloaded effect is
				// this skill's; otherwise the effect is loaded fresh.
				if(m_PreparedObject.name == strSpl[1] + "(Clone)") {
					m_PreparedObject.transform.position = vEffectPos;
					m_PreparedObject.transform.rotation = transform.rotation;
					m_PreparedObject.SetActive(true);
				} else {
					GameUtil.CorutineUse().StartCoroutine(LoadEffect("Effect/"+strEffect, bEffectWithCharPos, vEffectPos ));
				}
			}
		}
		
		if( getCurrentSkill().disableMap ){
			m_gBattleMap.DisableMap();
		}
	}
	
	/// <summary>
	/// Tries the "skill_effect" bundle first and falls back to Resources when no bundle request is
	/// returned.
	/// </summary>
	public IEnumerator LoadEffect(string strEffect, string bEffectWithCharPos, Vector3 vPos ){
        AssetBundleRequest resourceRequest = ABLoader.LoadAsync("skill_effect", strEffect, typeof(GameObject));
		if( resourceRequest == null ){
			var rctLoad = Resources.LoadAsync(strEffect);
			while(!rctLoad.isDone)
				yield return new WaitForEndOfFrame();
			
			if(rctLoad.asset != null){
				GameObject.Instantiate( rctLoad.asset, vPos, transform.rotation );
			}
		}else{
			resourceRequest.priority = 0;
			while(!resourceRequest.isDone)
				yield return new WaitForEndOfFrame();
			
			if(resourceRequest.asset != null){
				GameObject goEffect = GameObject.Instantiate( resourceRequest.asset, vPos, transform.rotation ) as GameObject;

				if(goEffect.GetComponent<GameParticle>() == null && goEffect.GetComponent<GameModelEffect>() == null) {
					goEffect.AddComponent<ShaderControl>();
				}
			}
		}
	}
	
	/// <summary>
	/// Animation event at the end of a buff clip. Model-only characters just idle; battle
	/// characters re-enable the map, go home and restore the camera and the others.
	/// </summary>
	public void EndBuff(){
		bAnimateEnd = true;
		if( m_bModelOnly ){
			if( m_gBattleMap != null ){
				m_gBattleMap.EnableMap();
			}
			ToIdle( true, 0f );
			return;
		}
		
		// Return stage
		m_gBattleMap.EnableMap();
		
		if( m_bDashBack )
			DashToStartPos();
		else		
			MovetoStartPos();
		if( m_mainCam != null )
			m_mainCam.ResetCam();
		
		FadeOtherIn();
	}

	/// <summary>
	/// Animation event at the end of an attack clip. While attacks remain and the target lives, the
	/// clip replays; otherwise burst resets to 1 and the character returns home.
	/// </summary>
	public void EndAttack(){
		
		bAnimateEnd = true;
		if( m_bModelOnly ){
			if( m_gBattleMap != null ){
				m_gBattleMap.EnableMap();
			}
			ToIdle( true, 0f );
			return;
		}
		
		if( m_gBattleMap != null )
			m_gBattleMap.EnableMap();
		
		m_nNumAttack--;
		if( m_nNumAttack <= 0 ){
			chStat.m_fBurst = 1f;
			if( m_bDashBack )
				DashToStartPos();
			else		
				MovetoStartPos();
			if( m_mainCam != null )
				m_mainCam.ResetCam();
			FadeOtherIn();
		}else{
				GameCharacter gChar = m_gTarget.GetComponent<GameCharacter>();
				if( gChar.IsAlive() ){
					PlayAnimate( m_GameSkill[m_nCommandUse].AnimateUse, 0f);
				}else{
					chStat.m_fBurst = 1f;
					if( m_bDashBack )
						DashToStartPos();
					else		
						MovetoStartPos();
					if( m_mainCam != null )
						m_mainCam.ResetCam();
					FadeOtherIn();
				}
		}
	}
	
	
	public void CrossFadeAnimate( string strAnimateName){
		anim.CrossFade(strAnimateName, 0.3f);
	}
	
	/// <summary>
	/// Accepts both capitalised and lowercase idle or bad states as idle.
	/// </summary>
	internal bool IsAnimateIdle(){
		if( anim == null )
			anim = GetComponent<Animator>();
		var infoAnim = anim.GetCurrentAnimatorStateInfo(0);
		bool bIdle = infoAnim.IsName("Idle");
		bool bBad = infoAnim.IsName("Bad");
		bool bidle = infoAnim.IsName("idle");
		bool bbad = infoAnim.IsName("bad");
		if( bIdle || bBad || bidle || bbad )
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Plays the exact state name, or failing that its lowercase form, on layer 0. A missing "Bad"
	/// state falls back to "Idle"; any other missing name is ignored.
	/// </summary>
	public void PlayAnimate( string strAnimateName, float fStart = 0f ){
		if( anim == null )
			anim = GetComponent<Animator>();
		bool bLower = false;
		bool bHas = anim.HasState( 0, Animator.StringToHash(strAnimateName));
		if( !bHas ){
			bLower = true;
			bHas = anim.HasState( 0, Animator.StringToHash(strAnimateName.ToLower()));
		}
		if( bHas ){
			if( bLower )
				anim.Play( strAnimateName.ToLower() , 0, fStart);
			else
				anim.Play( strAnimateName , 0, fStart);
		}else{
			if( strAnimateName.Equals("Bad") )
				anim.Play( "Idle" , 0, fStart);
		}
	}
	
	/// <summary>
	/// Passive skills with level above 0 are applied: cast and immediate effects join the attack
	/// effects, and the others become buffs, flagged when the skill sits in slot 4.
	/// </summary>
	public void UsePassiveSkill(){
		for( int i = 0; i < m_GameSkill.Length; i++ ){
			if( m_GameSkill[i] != null && m_GameSkill[i].skillType == GameSkill.TYPE_PASSIVE && m_GameSkill[i].m_nCurrentLV > 0 ){
				for( int j = 0; j < m_GameSkill[i].SKILLEFFECT.Length; j++ ){
					SkillEffect seffUse = m_GameSkill[i].SKILLEFFECT[j];
					if( seffUse.IsCast() || seffUse.IsImmediate() ){
						m_CharStat.AddSkillForAttack( seffUse );
					}else{
						m_CharStat.AddBuffDebuffStat( seffUse, CurrentLevel, (i == 4) );
					}
				}
			}
		}
	}
	
	internal void PrepareBaseATKMAG(){
		m_CharStat.PrepareBaseATKMAG();
	}
	/// <summary>
	/// Animation event that applies the current skill's buffs, cures and heals to the caster or to
	/// every living ally. The change in speed ticks caused by the buffs is stored as
	/// TurnRelateEffect. Skipped in edit mode.
	/// </summary>
	public void DoBuff(int a){
		if( SceneEditScript.bEditMode )	return;
		GameSkill gSkUse = getCurrentSkill();
		int nTurnEffMul = GetMultipleBuffTurnEffFormArcane();
		
		if( gSkUse.IsTargetType(GameSkill.TARGET._SELF) ){
					
			if( gSkUse.SKILLEFFECT != null ){
				int nSpdTickOld = m_CharStat.SpeedToTick();
				for(int i = 0; i < gSkUse.SKILLEFFECT.Length; i++ ){
					SkillEffect sFkUse = gSkUse.SKILLEFFECT[i];
					if( sFkUse != null ){
						if( sFkUse.SKILLTYPE.Equals("cast") ){
							if( sFkUse.IsSP_1Value("refute") ){
								m_CharStat.HealStatus();
							}
							if( sFkUse.IsSP_1Value("hiding") ){
								m_CharStat.AddBuffDebuffStat( sFkUse, CurrentLevel, (m_nCommandUse == 4), false, nTurnEffMul, false, true );
							}
						}else if( sFkUse.SKILLTYPE.Equals("buff") || sFkUse.SKILLTYPE.Equals("debuff") ){
							m_CharStat.AddBuffDebuffStat( sFkUse, CurrentLevel, (m_nCommandUse == 4), false, nTurnEffMul, false, true );
							
							string strText = sFkUse.GetBuffText();
							PlaySoundBuff( strText );
							ShowTextBuff( this, strText, clTextBuffUse );
						}
					}
				}
				int nSpdTickChange = m_CharStat.SpeedToTick() - nSpdTickOld;
				m_CharStat.TurnRelateEffect = nSpdTickChange;
			}
			
			if( gSkUse.HEAL > 0 ){
				ChangeColorState( 1, Color.green );
				// The self heal uses factor 2 of 1f where the group heal uses 2f.
				int nHeal = m_CharStat.Heal( m_CharStat, sCharacterData.Stars, 1f, 1f, (int)gSkUse.m_nCurrentLV );
				ShowHealingText( this, "" + nHeal);
				TargetKnowYouUseHeal();
			}
		}else if( gSkUse.IsTargetType(GameSkill.TARGET._GROUP_ALLY) ){
			for( int i = 0; i < m_gFriends.Length; i++ ){
				if( m_gFriends[i].IsAlive() ){
					if( gSkUse.SKILLEFFECT != null ){
						int nSpdTickOld = m_gFriends[i].chStat.SpeedToTick();
						for(int j = 0; j < gSkUse.SKILLEFFECT.Length; j++ ){
							SkillEffect sFkUse = gSkUse.SKILLEFFECT[j];
							if( sFkUse != null ){
								if( sFkUse.SKILLTYPE.Equals("cast") ){
									if( sFkUse.IsSP_1Value("refute") ){
										m_gFriends[i].chStat.HealStatus();
									}
									if( sFkUse.IsSP_1Value("hiding") ){
										m_gFriends[i].chStat.AddBuffDebuffStat( sFkUse, CurrentLevel, (m_nCommandUse == 4), false, nTurnEffMul, false, true );
									}
									
								}else if( sFkUse.SKILLTYPE.Equals("buff") || sFkUse.SKILLTYPE.Equals("debuff") ){
									// A caster buffing itself inside a group buff has its own turn
									// flag set, as in the self branch.
									bool bSkipTurn = ( this == m_gFriends[i] );
									m_gFriends[i].chStat.AddBuffDebuffStat( sFkUse, CurrentLevel, (m_nCommandUse == 4), true, nTurnEffMul, false, bSkipTurn );
									
									string strText = sFkUse.GetBuffText();
									PlaySoundBuff( strText );
									ShowTextBuff( m_gFriends[i], strText, clTextBuffUse );
								}
							}
						}
						int nSpdTickChange = m_gFriends[i].chStat.SpeedToTick() - nSpdTickOld;
						m_gFriends[i].chStat.TurnRelateEffect = nSpdTickChange;
					}
					
					if( gSkUse.HEAL > 0 ){
						m_gFriends[i].ChangeColorState( 1, Color.green );
						int nHeal = m_gFriends[i].chStat.Heal( m_CharStat, sCharacterData.Stars, 2f, 1f, (int)gSkUse.m_nCurrentLV );
						ShowHealingText( m_gFriends[i], "" + nHeal );
						
						TargetKnowYouUseHeal();
					}
				}
			}			
		}
	}
	
	private void TargetKnowYouUseHeal(){
		for( int i = 0; i < m_gTargets.Length; i++ ){
			if( m_gTargets[i].IsAlive() ){
				m_gTargets[i].m_BattleKnowledge.m_bEnemyHeal = true;
			}
		}
	}
	
	/// <summary>
	/// Doubles buff turns when the equipped arcane card has "turn_buff_x2".
	/// </summary>
	internal int GetMultipleBuffTurnEffFormArcane(){
		if( m_arcaneCardUse != null && m_arcaneCardUse.IsSp("turn_buff_x2") ){
			return 2;
		}
		return 1;
	}
	
	/// <summary>
	/// Looks for spawn points named "Shoot", then "Shoot_2" up to "Shoot_8", and fires from each
	/// one present.
	/// </summary>
	public void DoShootEdit(){
		for( int i = 0; i < 8; i++ ){
			string objName = "Shoot";
			if( i > 0 )
				objName = objName + "_" + (i+1);
			Transform trans = transform.Find(objName);
			if( trans == null ){
				continue;
			}else{
				Vector3 vPosDoShoot = trans.position;
				if( SceneEditScript.GetSkillEdit().target == "group_foe" ){
					for( int j = 0; j < m_gTargets.Length; j++ ){
						GameObject shootObj = GameObject.Instantiate( Resources.Load("Effect/" + SceneEditScript.GetSkillEdit().shoot), vPosDoShoot, transform.rotation ) as GameObject;
						shootObj.GetComponent<FlyingWeapon>().Owner = this;
						shootObj.GetComponent<FlyingWeapon>().SetTarget( m_gTargets[j] );
					}
				}else{
					if( SceneEditScript.GetSkillEdit().shoot != string.Empty ){
						GameObject shootObj = GameObject.Instantiate( Resources.Load("Effect/" + SceneEditScript.GetSkillEdit().shoot), vPosDoShoot, transform.rotation ) as GameObject;
						shootObj.GetComponent<FlyingWeapon>().Owner = this;
					}
				}
			}
		}
	}
	/// <summary>
	/// Spawns one projectile per shoot point, or for group skills one per living target at each
	/// point, all as trigger colliders tagged "flyingweapon".
	/// </summary>
	public void DoShoot(){
		if( SceneEditScript.bEditMode ){
			DoShootEdit();
			return;
		}
		if( m_bModelOnly ) return;
		if( m_nNumHitUse == -1 )
			m_nNumHitUse = GetNumHit();

		if( getCurrentSkill().Shoot != string.Empty ){
			GameObject objShoot = (GameObject)ABLoader.Load("skill_effect", "Effect/" + getCurrentSkill().Shoot, typeof(GameObject) );
			if( objShoot == null )	return;
			
			GameObject objFS = null;
			string objName = "Shoot";
			for( int i = 0; i < 8; i++ ){
				objName = "Shoot";
				if( i > 0 )
					objName = objName + "_" + (i+1);

				Transform trans = transform.Find(objName);
				if( trans == null ){
					continue;
				}else{
					Vector3 vPosDoShoot = trans.position;
					if( getCurrentSkill().IsTargetType(GameSkill.TARGET._GROUP_FOE) ){
						for( int j = 0; j < m_gTargets.Length; j++ ){
							if( m_gTargets[j].IsAlive() ){
								objFS = GameObject.Instantiate( objShoot, vPosDoShoot, transform.rotation );
								objFS.GetComponent<FlyingWeapon>().Owner = this;
								objFS.GetComponent<FlyingWeapon>().SetTarget( m_gTargets[j] );
								objFS.tag = "flyingweapon";
								objFS.GetComponent<Collider>().isTrigger = true;
							}
						}
					}else{
						objFS = GameObject.Instantiate( objShoot, vPosDoShoot, transform.rotation );
						objFS.GetComponent<FlyingWeapon>().Owner = this;
						objFS.tag = "flyingweapon";
						objFS.GetComponent<Collider>().isTrigger = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Animation event for a single-target hit. Dead targets that are already fading are ignored,
	/// and the hit count for the clip is read lazily on the first hit.
	/// </summary>
	public void DoAttackManual( string strSound, string strEffect = "Hit1" ){
		if(SceneEditScript.bEditMode){
			GameCharacter gCEdit = m_gTarget.GetComponent<GameCharacter>();
			gCEdit.PlayAnimate( "Hurt" );
			Vector3 vPosCharEffect = m_gTarget.transform.position;
			vPosCharEffect.y = 0.7f;
			GameUtil.CorutineUse().StartCoroutine( ShowParticle( "Effect/" + strEffect, vPosCharEffect, strSound) );
			return;
		}

		if( m_bModelOnly ) return;
		if( m_gTarget == null ) return;

		GameCharacter gCTarget = m_gTarget.GetComponent<GameCharacter>();
		m_vStartFW = m_gTarget.transform.position;

		if( gCTarget.m_bFade && !gCTarget.IsAlive() ){
			return;
		}
		if( m_nNumHitUse == -1 )
			m_nNumHitUse = GetNumHit();
		m_nCurrentHit++;

		CalculateDamage( gCTarget, strSound, strEffect);
	}
	
	/// <summary>
	/// Resolves one hit: works out the hit rate, rolls a miss, applies damage, then drain,
	/// animation and statistics.
	/// </summary>
	private ObscuredInt CalculateDamage( GameCharacter gCTarget, string strSound, string strEffect, bool bGroup = false ){	
		if( !gCTarget.gameObject.activeSelf )
			return 0;
		bool bCritical = false;
		string	strWeakStrong = string.Empty;
		
		int nElm = 0;
		ObscuredInt nDamage = 0;
		
		// check Hit Rate
		int nHitRate = gCTarget.m_CharStat.GetHitRate(m_CharStat, getCurrentSkill());
		// A clip with a single hit gets 10% more, and the accuracy bonuses add rather than
		// multiply. For example, 70 becomes 77; with an arcane card of 1.2 and one item set of 1.1
		// the multiplier is 1.3, giving 100.
		if( m_nNumHitUse == 1 ){
			nHitRate = (int)(nHitRate * 1.1f );		// Single Atk 
		}

		ObscuredFloat	fAccRateAll = 1f;
		if( m_arcaneCardUse != null )
			fAccRateAll += m_arcaneCardUse.ACCRate - 1f;
		if( m_itemSetUse != null ){
			for( int i = 0; i < m_itemSetUse.Count; i++ ){
				fAccRateAll += m_itemSetUse[i].ACCRate - 1f;
			}
		}				
		nHitRate = (int)(nHitRate*fAccRateAll);
		
		Vector3 vPosCharEffect = gCTarget.transform.position;
		vPosCharEffect.y += 0.7f;

		// A roll of 0 to 99 misses only when it exceeds the rate, so a rate of 99 or more always
		// hits.
		int nRandHit = Random.Range(0, 100);
		
		
		bool bMiss = false;
		// A hiding target dodges single-target active skills outright, without a roll.
		if( gCTarget.HIDING && !bGroup && getCurrentSkill().skillType == GameSkill.TYPE_ACTIVE ){
			if( !chStat.IsStatus( "godeyes", false) )	// only single atk can dodge and not skill
				bMiss = true;
		}else{
			Debug.Log( "Hit rate" + nHitRate + " : " + "Rand " + nRandHit );
			if( nRandHit > nHitRate ){
				bMiss = true;
			}
		}
		
		if( bMiss ){
			SceneManage.PlaySound( "miss" );
			ShowText( vPosCharEffect, "MISS" );
			return 0;
		}else{
		
			// Strong overrides weak when both apply, and Damage may rewrite the value through ref.
			int nElmReact = 0;
			if( gCTarget.IsWeak(this) ){
				nElmReact = 1;
			}
			if( gCTarget.IsStrong(this) ){
				nElmReact = 2;
			}
	
			int nSpdTickOld = gCTarget.chStat.SpeedToTick();
			int nHpOld = gCTarget.chStat.HP;
			nDamage = gCTarget.Damage( this, ref nElmReact, out bCritical, m_nNumHitUse, nHitRate );
			if( nElmReact == 1){
				strWeakStrong = "WEAK";
			}
			if( nElmReact == 2){
				strWeakStrong = "RESIST";
			}
			int nSpdTickChange = gCTarget.chStat.SpeedToTick() - nSpdTickOld;
			gCTarget.chStat.TurnRelateEffect += nSpdTickChange;
			
			if( nDamage > 0 ){	
				// Drain is applied only when the target had HP before this hit.
				if( nHpOld > 0 )
					ProcessDrainEffect( (int)nDamage );
								
				if( gCTarget.IsAlive() ){
					gCTarget.PlayAnimate( "Hurt" );
				}else{
					// The target plays dead only on the attacker's final hit and when no ally
					// still has more than one hit to land; until then it stays in Hurt.
					if( m_nCurrentHit >= m_nNumHitUse && IsNoOtherAttack() ){
						gCTarget.Die();
					}else{
						gCTarget.PlayAnimate( "Hurt" );
					}
				}
				Vector3 vPosCharEffectA = m_gTarget.transform.position;
				vPosCharEffectA.y = 0.7f;
				GameUtil.CorutineUse().StartCoroutine( ShowParticle( "Effect/" + strEffect, vPosCharEffectA, strSound) );
			}
			// Player-side totals exclude friend characters, while the damage total that includes
			// friends counts everyone.
			if( gCTarget.m_bEnemy ){
				if( !m_bFriend ){
					HeroDataBase.s_AtkDamage += (int)nDamage;
					HeroDataBase.s_AtkHits += 1;
				}
				HeroDataBase.s_AtkDamageWithFriend += (int)nDamage;
			}else{
				if( !m_bFriend ){
					HeroDataBase.s_ReceiveDamage += (int)nDamage;
					HeroDataBase.s_ReceiveHits += 1;
				}
			}
			ShowDamageText(gCTarget, (int)nDamage, bCritical, strWeakStrong );
		}
		return nDamage;
	}
	public void DoAttack( string strSound ){
		DoAttackManual( strSound );
	}

	/// <summary>
	/// A basic attack uses the best drain effect on the stat; a skill drains only if its first
	/// effect is a drain. The stronger of that and any all-attack drain wins. A "%" unit returns
	/// that share of the damage, e.g. 30% of 500 heals 150; any other unit heals a flat amount.
	/// </summary>
	private void ProcessDrainEffect( int nDamage ){
		
		bool bDrain = false;
		SkillEffect sFkU = null;
		if( m_nCommandUse == 0 ){	
			sFkU = m_CharStat.GetBestDrainSkillEffect();
			if( sFkU != null ){
				bDrain = true;
			}
		}else if( getCurrentSkill().SKILLEFFECT != null ){
			sFkU = getCurrentSkill().SKILLEFFECT[0];
			if( sFkU.IsSP_1Value("drain") )
				bDrain = true;
			else
				sFkU = null;
		}
		
		SkillEffect sFkUAll = null;
		sFkUAll = m_CharStat.GetBestAllDrainSkillEffect();
		if( sFkUAll != null ){
			bDrain = true;
			if( sFkU != null ){
				if( sFkUAll.HP > sFkU.HP ){
					sFkU = sFkUAll;
				}
			}else{
				sFkU = sFkUAll;
			}
		}
		
		if( bDrain ){
			int nHpRecover = 0;
			if( sFkU.UNIT.Equals("%") ){
				nHpRecover = (int)(nDamage*(sFkU.HP/100f));
			}else{
				nHpRecover = (int)sFkU.HP;
			}
			ChangeColorState( 1, Color.green );
			m_CharStat.RecoverHp( nHpRecover );
			ShowHealingText( this, "" + nHpRecover);
		}
	}
	
	/// <summary>
	/// False if any other living ally has more than one hit still to land.
	/// </summary>
	private bool IsNoOtherAttack(){
		if( m_gFriends == null )	return true;
		for( int i =0; i < m_gFriends.Length; i++ ){
			if( (m_gFriends[i] != null) && m_gFriends[i].gameObject != gameObject ){
				if( m_gFriends[i].IsAlive() ){
					int nNumHitOfFriend = m_gFriends[i].m_nNumHitUse;
					if( nNumHitOfFriend - m_gFriends[i].m_nCurrentHit > 1 ){
						return false;
					}
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Counts one hit for the whole group and then damages every target not in the dead state.
	/// </summary>
	public void DoAttackGroup( string strSound){
		if( m_gTargets == null )	return;

		string strEffect = "Hit1";
		if(SceneEditScript.bEditMode){
			for( int j = 0; j < m_gTargets.Length; j++ ){
				GameCharacter editChar = m_gTargets[j];
				editChar.PlayAnimate( "Hurt" );
				Vector3 vPosCharEffect = m_gTargets[j].transform.position;
				vPosCharEffect.y = 0.7f;
				GameUtil.CorutineUse().StartCoroutine( ShowParticle( "Effect/" + strEffect,  vPosCharEffect, strSound) );
			}
			return;
		}
		
		m_pSceneBattle.ShowHpBar( true, 2 );
		
		GameCharacter gCTarget = null;

		if( m_nNumHitUse == -1 )
			m_nNumHitUse = GetNumHit();
		m_nCurrentHit++;
		for( int j = 0; j < m_gTargets.Length; j++ ){
			gCTarget = m_gTargets[j];
			if( gCTarget.m_nState == 100 ) continue;
			m_vStartFW = gCTarget.transform.position;
			CalculateDamage( gCTarget, strSound, strEffect, true );
		}
	}
	
	/// <summary>
	/// Pops a jitter from shared shuffled lists of 20 values, each of -5 to 4 appearing twice,
	/// scaled by 1/12 (about -0.42 to 0.33). The lists refill when empty, and a random height of
	/// 0.5 to 0.8 is added.
	/// </summary>
	private Vector3 OffsetPos( Vector3 vOri ){
		float fFac = 1f/12f;
		if(m_listPosX.Count == 0 ){
			int nNum = 0;
			for( int i = 0; i < 20; i++ ){
				nNum = i%10;
				m_listPosX.Add( nNum - 5 );
				m_listPosZ.Add( nNum - 5 );
			}
			int nNumA = 0;
			for( int i = 0; i < 20; i++ ){
				nNumA = m_listPosX[i];
				int indexRand = Random.Range(0, m_listPosX.Count);
				m_listPosX[i] = m_listPosX[indexRand];
				m_listPosX[indexRand] = nNumA;
				
				nNumA = m_listPosZ[i];
				indexRand = Random.Range(0, m_listPosZ.Count);
				m_listPosZ[i] = m_listPosZ[indexRand];
				m_listPosZ[indexRand] = nNumA;
			}
		}
		
		vOri.x += m_listPosX[0] * fFac;
		vOri.z += m_listPosZ[0] * fFac;
		vOri.y += Random.Range(0.5f, 0.8f );
		
		m_listPosX.RemoveAt(0);
		m_listPosZ.RemoveAt(0);
		return vOri;
	}
	
	internal void ShowText( Vector3 vPos, string strText ){
		vPos = OffsetPos(vPos);
		if( goDamageText == null )
			goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");
		
		var objText = Instantiate(goDamageText, vPos, Quaternion.identity);
		DamageText dt = objText.GetComponent<DamageText>();
		dt.SetStartColor( Color.white );
		dt.AppendText( strText );
	}
	internal void ShowHealingText( GameCharacter gCTarget, string strText ){
		Vector3 vPos = gCTarget.transform.position;
		vPos = OffsetPos(vPos);
		if( goDamageText == null )
			goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");
		
		var objText = Instantiate(goDamageText, vPos, Quaternion.identity);
		DamageText dt = objText.GetComponent<DamageText>();
		dt.SetStartColor( Color.green );
		dt.AppendText( strText );
		dt.m_bHeal = true;
	}
	/// <summary>
	/// Labels stack in order: immune, critical, weak or resist, life break or overkill, guard, then
	/// the number. The immune flag is consumed here, and player hits count life breaks and
	/// overkills.
	/// </summary>
	internal void ShowDamageText( GameCharacter gCTarget, int nDam, bool bCritical, string strWeakStrong ){
		Vector3 vPos = gCTarget.transform.position;
		vPos = OffsetPos(vPos);
		if( goDamageText == null )
			goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");
		
		var objText = Instantiate(goDamageText, vPos, Quaternion.identity);
		DamageText dt = objText.GetComponent<DamageText>();
		dt.m_bCri = bCritical;

		
		if( gCTarget.chStat.m_bImmuteActive ){
			gCTarget.chStat.m_bImmuteActive = false;
			dt.AppendText( "IMMUNE" +"\n" );
		}
		
		if( bCritical ){
			dt.AppendText( "CRITICAL" +"\n" );
			GameUtil.PlayVibrate();
		}
		if( !strWeakStrong.Equals(string.Empty) ){
			if( strWeakStrong.Equals("RESIST" )){
				dt.AppendText( strWeakStrong +"\n" );
			}else if( strWeakStrong.Equals("WEAK") ){
				dt.AppendText( strWeakStrong +"\n" );
			}
		}
		
		if( gCTarget.IsLifeBreak() ){
			dt.AppendText( "!LIFE BREAK!" +"\n" );
			if( !m_bEnemy )	StarCalculate.m_nNumLifeBreak++;
		}else if( gCTarget.IsOverKill() ){
			dt.AppendText( "NO MERCY!!!" +"\n" );
			if( !m_bEnemy )	StarCalculate.m_nNumNomercy++;
		}
		
		if( gCTarget.chStat.IsGuard() ){
			dt.AppendText( "!Guard!" +"\n" );
		}
		
		m_pSceneBattle.bCritical =  bCritical;
		
		if( gCTarget.m_bEnemy ){
			HeroDataBase.s_AllAtkDamageShow += nDam;
		}
		
		dt.AppendText( "" + nDam );
	}
	
	private void ShowTextBuff( GameCharacter gchar, string strText, Color cl ){
		if( goDamageText == null )
			goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");

		Vector3 vPos = gchar.transform.position;
		vPos = OffsetPos(vPos);
		var objText = Instantiate(goDamageText, vPos, Quaternion.identity);
		DamageText dt = objText.GetComponent<DamageText>();
		dt.SetStartColor( cl );
		dt.AppendText( strText );
	}
	
	private void ShowTextBuff( Vector3 vPosTextUse, string strText, Color cl ){
		if( goDamageText == null )
			goDamageText = (GameObject)Resources.Load("damagetext/damagetext_num");
		vPosTextUse =OffsetPos(vPosTextUse);

		var objText = Instantiate(goDamageText, vPosTextUse, Quaternion.identity);
		DamageText dt = objText.GetComponent<DamageText>();
		dt.SetStartColor( cl );
		dt.AppendText( strText );
	}

	/// <summary>
	/// Returns null only when no skills are set; an out-of-range command id is not checked.
	/// </summary>
	internal GameSkill getCurrentSkill(){
		if( m_GameSkill == null ) return null;
		return m_GameSkill[m_nCommandUse];
	}
	
	bool m_bPrepareCounter;
	public bool PrepareCounter{
		get{return m_bPrepareCounter;}
		set{ m_bPrepareCounter = value; }
	}
	
	/// <summary>
	/// Returns -1 when this character is weak to gcTarget's element, 1 when it resists, and 0
	/// otherwise.
	/// </summary>
	public int GetElementAdventage( GameCharacter gcTarget ){
		int 	nResult = 0;

		if( IsWeak(gcTarget) ){
			return -1;
		}
		if( IsStrong(gcTarget) ){
			return 1;
		}
		
		return nResult;
	}
	
	/// <summary>
	/// Weak pairs, attacker then defender: Fire beats Thunder, Thunder beats Water, Water beats
	/// Fire, and Light and Dark beat each other.
	/// </summary>
	internal bool IsWeak( GameCharacter gcAttacker ){
		// For me Is weak ?
		if( gcAttacker.ELM.Equals("Fire") &&  ELM.Equals("Thunder") )	return true;
		if( gcAttacker.ELM.Equals("Thunder") && ELM.Equals("Water") )	return true;
		if( gcAttacker.ELM.Equals("Water") && ELM.Equals("Fire") )		return true;
		if( gcAttacker.ELM.Equals("Light") && ELM.Equals("Dark") )		return true;
		if( gcAttacker.ELM.Equals("Dark") && ELM.Equals("Light") )		return true;
		return false;
	}
	/// <summary>
	/// Resist pairs are the Fire, Thunder and Water cycle reversed; Light and Dark have no
	/// resistances.
	/// </summary>
	internal bool IsStrong( GameCharacter gsAttacker ){
		// For me Is strong ?
		if( gsAttacker.ELM.Equals("Thunder") &&  ELM.Equals("Fire") )	return true;
		if( gsAttacker.ELM.Equals("Water") && ELM.Equals("Thunder") )	return true;
		if( gsAttacker.ELM.Equals("Fire") && ELM.Equals("Water") )		return true;
		return false;
	}
	
	/// <summary>
	/// Damage runs in a fixed order: sync immortality, the swap_hp effect, damage through the stat,
	/// recording the attack type, overkill and life break checks, other immediate effects, and
	/// finally counter or reflect if still alive.
	/// </summary>
	public ObscuredInt Damage( GameCharacter gc, ref int nElm, out bool bCritical, int nHit, float fHitRate ){
		ObscuredInt nDamage = 0;
		ObscuredInt nHp = m_CharStat.HP;
		bCritical = false;
		
		if( m_CharacterSlotUse != null ){
			m_CharStat.m_Immortal = m_CharacterSlotUse.IMMORTAL;
		}
		ProcessImmidiateEffectBefore( gc, (int)nDamage );
		nDamage = m_CharStat.Damage( gc.m_CharStat, gc.getCurrentSkill(), ref nElm, out bCritical, nHit, fHitRate, OnSkillEffectAdd );
		if( gc.getCurrentSkill().AtkTpe == 0 ){
			m_BattleKnowledge.m_bHurtByAttack = true;
		}
		if( gc.getCurrentSkill().AtkTpe == 1 ){
			m_BattleKnowledge.m_bHurtByMagic = true;
		}
		if( gc.chStat.m_fBurst > 1f ){
			m_BattleKnowledge.m_bHurtByBurst = true;
		}

		m_bOverKill = false;
		// Overkill means the damage exceeded twice the HP held before the hit, e.g. more than 600
		// against 300 HP.
		if( nDamage > nHp * 2f ){
			m_bOverKill = true;
		}
		
		m_bLifeBreak = false;
		// Life break needs the damage to reach 1.7 times max HP, capped at 99999 (1700 for max
		// 1000), and the hit to kill a target that had HP.
		int nDmgCriteria = (int)(m_CharStat.HPMAX * 1.7f);
		if( nDmgCriteria > 99999 )	nDmgCriteria = 99999;
		if( nDamage >= nDmgCriteria && nHp > 0 && m_CharStat.HP <= 0 ){
			m_bLifeBreak = true;
		}
		
		
		ProcessImmidiateEffect( gc, nDamage );
		
		if( IsAlive() ){
			if( chStat.IsCanCounter() ){
				m_gCounterTarget = gc.gameObject;
				m_bPrepareCounter = true;
			}
			
			if( chStat.IsCanReflect() ){
				gc.ReflectHurt(nDamage, chStat);
			}			
		}
		// Drops the target to idle state so the hurt animation can be seen.
		m_nState = 0;//To See Animation
		
		if( m_CBDamage != null )
			m_CBDamage((int)nDamage);
		return nDamage;
	}
	
	/// <summary>
	/// Callback passed to CharacterStat.Damage for each effect applied. Known statuses get a sound
	/// and a particle, curse shows nothing, and anything else shows buff text.
	/// </summary>
	private void OnSkillEffectAdd(string strEff){
		if( strEff.Equals("burn") ){
			SceneManage.PlaySound( "burnEffect" );
			ShowStatusEffect( "statuseffect_burn_small" );
		}else if( strEff.Equals("freeze") ){
			SceneManage.PlaySound( "freeze" );
			ShowStatusEffect( "statuseffect_freeze" );
		}else if( strEff.Equals("shock") ){
			SceneManage.PlaySound( "shock" );
			ShowStatusEffect( "statuseffect_shock" );
		}else if( strEff.Equals("poison") ){
			SceneManage.PlaySound( "posionEffect" );
			ShowStatusEffect( "statuseffect_poison" );
		}else if( strEff.Equals("silent") ){
			ShowStatusEffect( "statuseffect_silent" );
		}else if( strEff.Equals("curse") ){
			
		}else{
			PlaySoundBuff( strEff );
			
			ShowTextBuff( this, strEff, clTextDeBuffUse );
		}
	}
	/// <summary>
	/// Checks each substring separately, so a text with several changes can play several sounds.
	/// </summary>
	private void PlaySoundBuff( string strEff ){
		if( strEff.Contains("HPMAX-") )	SceneManage.PlaySound( "defdownEffect", true );
		if( strEff.Contains("ATK-") )	SceneManage.PlaySound( "defdownEffect", true );
		if( strEff.Contains("DEF-") )	SceneManage.PlaySound( "defdownEffect", true );
		if( strEff.Contains("SPD-") )	SceneManage.PlaySound( "spdDownEffect", true );
		if( strEff.Contains("ACC-") )	SceneManage.PlaySound( "defdownEffect", true );
		if( strEff.Contains("EVD-") )	SceneManage.PlaySound( "defdownEffect", true );
		if( strEff.Contains("SPIRIT-") )	SceneManage.PlaySound( "defdownEffect", true );
		
		if( strEff.Contains("HPMAX+") )	SceneManage.PlaySound( "devUpEffect", true );
		if( strEff.Contains("ATK+") )	SceneManage.PlaySound( "powerSeedEffect", true );
		if( strEff.Contains("DEF+") )	SceneManage.PlaySound( "devUpEffect", true );
		if( strEff.Contains("SPD+") )	SceneManage.PlaySound( "spdUpEffect", true );
		if( strEff.Contains("ACC+") )	SceneManage.PlaySound( "devUpEffect", true );
		if( strEff.Contains("EVD+") )	SceneManage.PlaySound( "devUpEffect", true );
		if( strEff.Contains("SPIRIT+") )	SceneManage.PlaySound( "devUpEffect", true );
	}
	
	/// <summary>
	/// Basic attacks use the attacker's best chance effects, and skills check every special attack
	/// entry. A stun removes one queue entry for this character, and immune targets or bosses only
	/// set the immune flag.
	/// </summary>
	private void ProcessImmidiateEffect( GameCharacter gcAttacker, int nDamage ){
		
		if( gcAttacker.m_nCommandUse == 0 ){
			bool		bUseEffect = false;
			SkillEffect sFkU = gcAttacker.chStat.GetBestSkillChanceEffect( "stun" );
			if( sFkU != null ){
				bUseEffect = sFkU.UseImidiateEffect( "stun" );
				// IsStunAlready allows one stun per command even when several hits or effects
				// succeed.
				if( bUseEffect && !IsStunAlready ){
					if(!m_CharStat.IsImmune()){
					IsStunAlready = true;
						ShowStatusEffect( "statuseffect_stun", true );
						m_pSceneBattle.m_QueList.RemoveQueueFromCharId( m_pSceneBattle.GetCharacterId( this ), 1 );
					}else{
						m_CharStat.m_bImmuteActive = true;
					}
				}
			}
			sFkU = gcAttacker.chStat.GetBestSkillChanceEffect( "clear" );
			
			if( sFkU != null ){
				bUseEffect = sFkU.UseImidiateEffect( "clear" );
				if( bUseEffect ){
					m_nNumSkillEffect = chStat.NumSkillEffect();
					m_CharStat.RemoveGoodBuffSkill();
					HidingEffectAnimation();
				}
			}
			
			sFkU = gcAttacker.chStat.GetBestSkillChanceEffect( "reset_skill_cooldown" );
			
			if( sFkU != null ){
				bUseEffect = sFkU.UseImidiateEffect( "reset_skill_cooldown" );
				if( bUseEffect ){
					if( !BOSS ){
						for( int i = 0; i < m_GameSkill.Length; i++ ){
							if( m_GameSkill[i] != null && m_GameSkill[i].m_nCurrentLV > 0 && m_GameSkill[i].skillType != GameSkill.TYPE_PASSIVE ){
								m_GameSkill[i].UseTurn();
							}
						}
					}else{
						m_CharStat.m_bImmuteActive = true;
					}
				}
			}
		}else if( gcAttacker.getCurrentSkill().SpATK != null ){
			for( int j = 0; j < gcAttacker.getCurrentSkill().SpATK.Length; j++ ){
				bool		bUseEffect = gcAttacker.getCurrentSkill().SpATK[j].UseImidiateEffect( "stun" );
				if( bUseEffect && !IsStunAlready ){
					bUseEffect = false;
					if(!m_CharStat.IsImmune()){
					IsStunAlready = true;
						ShowStatusEffect( "statuseffect_stun", true );	
						m_pSceneBattle.m_QueList.RemoveQueueFromCharId( m_pSceneBattle.GetCharacterId( this ), 1 );
					}else{
						m_CharStat.m_bImmuteActive = true;
					}
				}
				
				bUseEffect = gcAttacker.getCurrentSkill().SpATK[j].UseImidiateEffect( "double edge" );
				if( bUseEffect ){
					bUseEffect = false;
					// Double edge costs the attacker a share of the damage, e.g. 40% of 500 costs
					// 200, but never takes it below 1 HP.
					int nDoubleEdgeHp = (int)(nDamage*(gcAttacker.getCurrentSkill().SpATK[j].HP/100f));
					
					gcAttacker.chStat.LoseHp( nDoubleEdgeHp );
					if( gcAttacker.chStat.HP < 1 )	gcAttacker.chStat.SetHP( 1 );
					ShowDamageText( gcAttacker, nDoubleEdgeHp, false, string.Empty );
					
				}                       
				
				bUseEffect = gcAttacker.getCurrentSkill().SpATK[j].UseImidiateEffect( "clear" );
				if( bUseEffect ){
					m_nNumSkillEffect = chStat.NumSkillEffect();
					m_CharStat.RemoveGoodBuffSkill();
					HidingEffectAnimation();
				}
				
				bUseEffect = gcAttacker.getCurrentSkill().SpATK[j].UseImidiateEffect( "reset_skill_cooldown" );
				if( bUseEffect ){
					if( !BOSS ){
						for( int i = 0; i < m_GameSkill.Length; i++ ){
							if( m_GameSkill[i] != null && m_GameSkill[i].m_nCurrentLV > 0 && m_GameSkill[i].skillType != GameSkill.TYPE_PASSIVE ){
								m_GameSkill[i].UseTurn();
							}
						}
					}else{
						m_CharStat.m_bImmuteActive = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Swaps HP ratios before the damage when the attacker's ratio is lower. For example, with the
	/// target at 800 of 1000 and the attacker at 100 of 500, the attacker gains 500*0.8-100 = 300
	/// and the target loses 800-1000*0.2 = 600.
	/// </summary>
	private void ProcessImmidiateEffectBefore( GameCharacter gcAttacker, int nDamage ){
		if( gcAttacker.m_nCommandUse == 0 ){
			bool		bUseEffect = false;
			SkillEffect sFkU = gcAttacker.chStat.GetBestSkillChanceEffect( "swap_hp" );
			if( sFkU != null ){
				bUseEffect = sFkU.UseImidiateEffect( "swap_hp" );
				if( bUseEffect && !m_CharStat.IsImmune() && !BOSS ){
					float	fOwnerHpRatio = chStat.HP/(float)chStat.GetAllHPMAX();
					float	fMyHpRatio = gcAttacker.chStat.HP/(float)gcAttacker.chStat.GetAllHPMAX();
					
					if( fMyHpRatio < fOwnerHpRatio ){
						ObscuredInt nHpGain = (int)(gcAttacker.chStat.GetAllHPMAX()*fOwnerHpRatio - gcAttacker.chStat.HP);
						ObscuredInt nHpLost = (int)(chStat.HP - chStat.GetAllHPMAX()*fMyHpRatio);
						if( nHpGain > -1 ){
							ChangeColorState( 1, Color.green );
							gcAttacker.m_CharStat.RecoverHp( nHpGain );
							ShowHealingText( gcAttacker, "" + nHpGain);
						}
						if( nHpLost > -1 ){
							chStat.LoseHp( nHpLost );
							ShowDamageText( this, nHpLost, false, string.Empty );
						}
					}else{
						m_CharStat.m_bImmuteActive = true;
					}
				}
			}
		}else if( gcAttacker.getCurrentSkill().SpATK != null ){
			for( int j = 0; j < gcAttacker.getCurrentSkill().SpATK.Length; j++ ){
				bool		bUseEffect = gcAttacker.getCurrentSkill().SpATK[j].UseImidiateEffect( "swap_hp" );
				if( bUseEffect ){
					if( !m_CharStat.IsImmune() && !BOSS ){
						float	fOwnerHpRatio = chStat.HP/(float)chStat.GetAllHPMAX();
						float	fMyHpRatio = gcAttacker.chStat.HP/(float)gcAttacker.chStat.GetAllHPMAX();
						if( fMyHpRatio < fOwnerHpRatio ){
						ObscuredInt nHpGain = (int)(gcAttacker.chStat.GetAllHPMAX()*fOwnerHpRatio - gcAttacker.chStat.HP);
						ObscuredInt nHpLost = (int)(chStat.HP - chStat.GetAllHPMAX()*fMyHpRatio);
						if( nHpGain > -1 ){
							ChangeColorState( 1, Color.green );
							gcAttacker.m_CharStat.RecoverHp( nHpGain );
							ShowHealingText( gcAttacker, "" + nHpGain);
						}
						if( nHpLost > -1 ){
							chStat.LoseHp( nHpLost );
							ShowDamageText( this, nHpLost, false, string.Empty );
						}
						}
					}else{
						m_CharStat.m_bImmuteActive = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Clears the counter flag and attacks the stored counter target with skill slot 0.
	/// </summary>
	public void Counter(){
		m_bPrepareCounter = false;
		
		ChangeColorState( 1, Color.yellow );
		m_pSceneBattle.ShowHpBar( false );
		
		CommandAttack( m_gCounterTarget );
	}
	
	private float m_fMoveSpeed = 9.7f;
	
	/// <summary>
	/// Dashing doubles the base speed of 9.7.
	/// </summary>
	private float GetMoveSpeed( bool bDash = false){
		float fMoveSpeed = m_fMoveSpeed;
		if( bDash )
			fMoveSpeed *= 2f;
		return fMoveSpeed;
	}
	
	/// <summary>
	/// A zero direction is skipped, because setting forward to a zero vector has no defined facing.
	/// </summary>
	public void TurnTo(Vector3 vTarget ){
		Vector3 vDir = vTarget - transform.position;
		if( vDir != Vector3.zero )
			transform.forward = vDir.normalized;
	}
	
	/// <summary>
	/// -1 from Regen means nothing was healed; 0 still shows a heal.
	/// </summary>
	public void HpRegen(){
		ObscuredInt nHealed = chStat.Regen();
		if( nHealed > -1 ){
			ChangeColorState( 1, Color.green );
			ShowHealingText( this, "" + nHealed);
		}
	}
	
	/// <summary>
	/// State 100 starts the death fade, and the effect count is reset so that hiding is re-checked
	/// on revive.
	/// </summary>
	public void Die(){
		PlayAnimate( "Die", 0f);
		m_nState = 100;
		m_bHiding = false;
		m_nNumSkillEffect = -100;
	}
	
	public void ShowSleepEffect(){
	}
	
	public void PoinsonHurt(){
		ObscuredInt nPoisonHurt = chStat.PoisonHurt();
		if( nPoisonHurt > -1 ){
			SceneManage.PlaySound( "posionEffect" );
			ShowStatusEffect( "statuseffect_poison" );
			ChangeColorState( 1, Color.magenta );
			ShowDamageText( this, nPoisonHurt, false, string.Empty );
			
			if( IsAlive() ){
				PlayAnimate( "Hurt" );
			}else{
				Die();
			}			
		}
	}
	
	/// <summary>
	/// Type codes from the stat: 0 burn, 1 freeze, 2 shock, each with its own sound, particle and
	/// tint.
	/// </summary>
	public void BurningFreezeShockHurt(){
		int nType = 0;
		ObscuredInt nElmHurt = chStat.BurningFreezeShockHurt( ELM, out nType);
		if( nElmHurt > -1 ){
			if( nType == 0 ){			// Burn
				SceneManage.PlaySound( "burnEffect" );
				ShowStatusEffect( "statuseffect_burn_small" );
				ChangeColorState( 1, Color.red );
			}else if( nType == 1 ){		// Freeze
				SceneManage.PlaySound( "freeze" );
				ShowStatusEffect( "statuseffect_freeze" );
				ChangeColorState( 1, Color.cyan );
			}else if( nType == 2 ){		// Shock
				SceneManage.PlaySound( "shock" );
				ShowStatusEffect( "statuseffect_shock" );
				clEffect.r = 0.7f; clEffect.g = 0f; clEffect.b = 1f;
				ChangeColorState( 1, clEffect );
			}
			ShowDamageText( this, nElmHurt, false, string.Empty );
			
			if( IsAlive() ){
				PlayAnimate( "Hurt" );
			}else{
				Die();
			}
		}
	}
	
	public void CursedHurt(){
		bool bCursedApply = chStat.CursedHurt();
		if( bCursedApply ){
			ShowStatusEffect( "statuseffect_burn_small" );
			ShowStatusEffect( "statuseffect_poison" );
			ChangeColorState( 1, Color.red );
			ShowText( transform.position, "CURSED" );
			if( !IsAlive() ){
				Die();
			}
		}
	}
	
	public void ReflectHurt( ObscuredInt nDmg, CharacterStat chStatReflectUser ){
		ObscuredInt 	nReflect = chStat.ReflectHurt( nDmg, chStatReflectUser );
		if( nReflect > 0 ){
			ShowDamageText( this, nReflect, false, string.Empty );
		}
	}
	public void DecreaseSkillEffectEveryTurn(){
		chStat.DecreaseSkillEffect( "everyturn" );
	}
	
	/// <summary>
	/// Ticks down own-turn effects and records how far the speed ticks moved, as DoBuff does.
	/// </summary>
	public void DecreaseSkillEffectOwnTurn(){
		
		int nSpdTickOld = m_CharStat.SpeedToTick();
		
		chStat.DecreaseSkillEffect( "ownturn" );

		int nSpdTickChange = m_CharStat.SpeedToTick() - nSpdTickOld;
		m_CharStat.TurnRelateEffect = nSpdTickChange;		
		
	}
	
	/// <summary>
	/// Shows the status effect.
	/// </summary>
	/// <param name="strEff">String eff.</param>
	private void ShowStatusEffect( string strEff, bool bOnHead = false  ){
		Vector3 vEffPos = transform.position;
		if( !bOnHead ){
			vEffPos.y += m_EffectOffset;
		}else{
			vEffPos.y += m_HpBaroffset;
		}
		
		GameUtil.CorutineUse().StartCoroutine( ShowParticle( "Effect/" + strEff, vEffPos ) );
	}
	
	/// <summary>
	/// Recovers the type of the special stat.
	/// </summary>
	public void RecoverSpecialStat(){
		chStat.RecoverSpecialStat();
	}
	
	public void TurnTo(float fAngle){
		transform.Rotate( Vector3.up, fAngle );
	}
	
	/// <summary>
	/// Caches the loaded prefab under its full path; other callers wait while the entry is null.
	/// The bundle is searched by the last path segment and Resources by the full path. A sound is
	/// played at once or handed to the particle, depending on bNoSound.
	/// </summary>
	public IEnumerator ShowParticle( string strpar, Vector3 vPos, string strSound = "" ){
		string[] strUse = strpar.Split('/');
		if( m_arrEffectPool == null )
			m_arrEffectPool = new Dictionary<string, Object>();
		
		GameObject gobjLoaded = null;
		if( m_arrEffectPool.ContainsKey(strpar) ){
			while( m_arrEffectPool[strpar] == null )
				yield return new WaitForEndOfFrame();
			gobjLoaded = (GameObject)m_arrEffectPool[strpar];
		}else{
			m_arrEffectPool.Add( strpar, gobjLoaded );
			AssetBundleRequest abRequest = ABLoader.LoadAsync("skill_effect", strUse[strUse.Length - 1], typeof(GameObject));
			if( abRequest == null )
				yield break;
			while( !abRequest.isDone )
				yield return new WaitForEndOfFrame();
			
			if( abRequest.asset != null ){
				gobjLoaded = (GameObject)abRequest.asset;
				m_arrEffectPool[strpar] = gobjLoaded;
			}else{
				ResourceRequest rscRequest = Resources.LoadAsync(strpar);
				while( !rscRequest.isDone )
					yield return new WaitForEndOfFrame();
				gobjLoaded = (GameObject)rscRequest.asset;
				m_arrEffectPool[strpar] = gobjLoaded;
			}
		}
		
		GameObject objParticle = Instantiate( gobjLoaded, vPos, Quaternion.identity );
		GameParticle gp = objParticle.GetComponent<GameParticle>();
		if( gp == null )
			gp = objParticle.GetComponentInChildren<GameParticle>();
		if( gp != null && !strSound.Equals(string.Empty) ){
			if( gp.bNoSound )
				SceneManage.PlaySound( strSound, false );
			else
				gp.m_strSound = strSound;
		}
	}
	
	public void PlaySound( string strSound ){
		SceneManage.PlaySound( strSound, false );
	}
	
	public void ShowEffectWithPos( string strpar ){
		if( strpar.Equals(string.Empty) )	return;
		GameUtil.CorutineUse().StartCoroutine( ShowEffectWithPosA( strpar ) );
	}
	
	/// <summary>
	/// Expects "effectPath:childName" and spawns at that child's position and rotation, caching by
	/// the last segment of the effect path.
	/// </summary>
	private IEnumerator ShowEffectWithPosA( string strpar ){
		if( m_arrEffectPool == null )
			m_arrEffectPool = new Dictionary<string, Object>();
		
		string[] strSpl = strpar.Split(':');
		Transform transEffect = transform.Find( strSpl[1] );
		string[] strEffName = strSpl[0].Split('/');
		
		if( SceneEditScript.bEditMode ){
			ResourceRequest rscRequest = Resources.LoadAsync( strSpl[0] );
			while( !rscRequest.isDone )
				yield return new WaitForEndOfFrame();
			if( rscRequest.asset != null )
				Instantiate( (GameObject)rscRequest.asset, transEffect.position, transEffect.rotation );
		}else{
			Object loadedObj = null;
			string strEfNameUse = strEffName[strEffName.Length - 1];
			if( !m_arrEffectPool.ContainsKey(strEfNameUse) ){
				AssetBundleRequest abRequest = ABLoader.LoadAsync("skill_effect", strEfNameUse.ToLower(), typeof(GameObject));
				if( abRequest == null )
					yield break;
				while( !abRequest.isDone )
					yield return new WaitForEndOfFrame();
				
				loadedObj = abRequest.asset;
				if( !m_arrEffectPool.ContainsKey(strEfNameUse) )
					m_arrEffectPool.Add( strEfNameUse, loadedObj );
			}else{
				loadedObj = m_arrEffectPool[strEfNameUse];
			}
			
			if( loadedObj != null && transEffect != null ){
				GameObject objEffect = Instantiate( (GameObject)loadedObj, transEffect.position, transEffect.rotation );
				if( objEffect.GetComponent<GameParticle>() == null && objEffect.GetComponent<GameModelEffect>() == null ){
					objEffect.AddComponent<ShaderControl>();
				}
			}
		}
	}
	
	public void ShowEffect( string strpar ){
		if( m_pSceneBattle == null )	return;
		if( strpar.Equals(string.Empty) )	return;
		GameUtil.CorutineUse().StartCoroutine( ShowEffectA( strpar, false, Vector3.zero ) );
	}
	
	/// <summary>
	/// Empties and drops the shared pool so the next effect reloads.
	/// </summary>
	public static void ClearEffectPool(){
		if( m_arrEffectPool != null ){
			m_arrEffectPool.Clear();
			m_arrEffectPool = null;
		}
	}
	
	/// <summary>
	/// Caches by name, spawns at the character or the given point, and adds GameParticle to effects
	/// that lack both effect components.
	/// </summary>
	private IEnumerator ShowEffectA( string strName, bool bPos, Vector3 vPos ){
		if( m_arrEffectPool == null )
			m_arrEffectPool = new Dictionary<string, Object>();
		
		Object loadedObj = null;
		if( !m_arrEffectPool.ContainsKey(strName) ){
			m_arrEffectPool.Add( strName, loadedObj );
			AssetBundleRequest abRequest = ABLoader.LoadAsync("skill_effect", strName, typeof(GameObject));
			if( abRequest == null )
				yield break;
			while( !abRequest.isDone )
				yield return new WaitForEndOfFrame();
			
			if( abRequest.asset != null ){
				loadedObj = abRequest.asset;
				if( !m_arrEffectPool.ContainsKey(strName) ){
					m_arrEffectPool.Add( strName, loadedObj );
				}else{
					Destroy( m_arrEffectPool[strName] );
					m_arrEffectPool[strName] = loadedObj;
				}
			}
		}else{
			while( m_arrEffectPool[strName] == null )
				yield return new WaitForEndOfFrame();
			loadedObj = m_arrEffectPool[strName];
		}
		
		if( loadedObj != null ){
			Vector3 vPosUse = vPos;
			if( !bPos )
				vPosUse = transform.position;
			GameObject objEffect = Instantiate( (GameObject)loadedObj, vPosUse, Quaternion.identity );
			if( objEffect.GetComponent<GameParticle>() == null && objEffect.GetComponent<GameModelEffect>() == null ){
				objEffect.AddComponent<GameParticle>();
			}
		}
	}
	
	/// <summary>
	/// Spawns on the single foe, on every living foe in a group, or otherwise at the caster.
	/// </summary>
	public void ShowEffectOnTarget( string strpar ){
		if( getCurrentSkill() == null )	return;
		
		Vector3 vPos = transform.position;
		if( getCurrentSkill().target == GameSkill.TARGET._FOE ){
			vPos = m_gTarget.transform.position;
			GameUtil.CorutineUse().StartCoroutine( ShowEffectA( strpar, true, vPos ) );
		}else if( getCurrentSkill().target == GameSkill.TARGET._GROUP_FOE ){
			for( int i = 0; i < m_gTargets.Length; i++ ){
				if( m_gTargets[i].IsAlive() ){
					vPos = m_gTargets[i].transform.position;
					GameUtil.CorutineUse().StartCoroutine( ShowEffectA( strpar, true, vPos ) );
				}
			}
		}else{
			GameUtil.CorutineUse().StartCoroutine( ShowEffectA( strpar, true, vPos ) );
		}
	}
	
	public int GetTurnPoint(){
		return m_CharStat.GetTurnPoint();
	}
	
	public int m_nTurnPoint{
		get{ return m_CharStat.m_nTurnPoint; }
	}
	
	/// <summary>
	/// Delegates to ProcessTurn, which may change turn state; false when no stat exists.
	/// </summary>
	public bool IsInTurn(){
		if( m_CharStat == null )	return false;
		if( m_CharStat.ProcessTurn() )
			return true;
		return false;
	}
	
	/// <summary>
	/// True on ticks that are multiples of the speed tick, e.g. 4, 8 and 12 for a tick of 4; the
	/// speed tick must be nonzero.
	/// </summary>
	public bool IsInTurnTick( int nTick ){
		int nSpdTick = chStat.SpeedToTick();
		if( nTick > 0 && nTick % nSpdTick == 0 )
			return true;
		return false;
	}
	
	/// <summary>
	/// A character without a stat counts as alive.
	/// </summary>
	public bool IsAlive(){
		if( m_CharStat == null )	return true;
		return m_CharStat.IsAlive();
	}
	
	public float HpScale(){
		return m_CharStat.HpScale();
	}
	
	public void StartFade(){
		m_bFade = true;
	}
	
	public void FadeOut(){
		m_bFade = true;
		m_nFadeState = 0;
	}
	
	public void FadeIn(){
		m_bFade = true;
		m_nFadeState = 1;
	}
	
	/// <summary>
	/// Guard turns accumulate, the stat guard flag is set, and the guard effect is created once as
	/// a child and reused after that.
	/// </summary>
	public void Guard( int nTurn = 1 ){
		m_nGuardTurn += nTurn;
		m_nState = 998;
		chStat.m_bCommandGuard = true;
		SceneManage.PlaySound( "guardEffect", false );
		if( m_goGuardEffect == null ){
			m_goGuardEffect = GameObject.Instantiate( Resources.Load("Battle_UI/guardEffect/gruad_effect") ) as GameObject;
			m_goGuardEffect.transform.position = transform.position;
			m_goGuardEffect.transform.rotation = transform.rotation;
			m_goGuardEffect.transform.parent = transform;
			m_goGuardEffect.SetActive(true);
		}else{
			m_goGuardEffect.SetActive(true);
		}
	}
	
	/// <summary>
	/// Reaching 0 clears the guard flag and hides the effect; the count never stays below 0.
	/// </summary>
	public void DropGuard(){
		m_nGuardTurn--;
		if( m_nGuardTurn <= 0 ){
			m_nGuardTurn = 0;
			chStat.m_bCommandGuard = false;
			if( m_goGuardEffect != null )
				m_goGuardEffect.SetActive(false);
		}
	}
	
	/// <summary>
	/// The order matters: take state 999, start the skill's cooldown, clear stun flags on the new
	/// targets, then prepare the effect that leads to DoCommandAttack.
	/// </summary>
	public void CommandAttack( GameObject gTarget, int nAtkId = 0, bool bBurst = false ){
		m_nState = 999;
		ChangeColor( Color.white );
		m_nCommandUse = nAtkId;
		m_bEndAttack = false;
		m_GameSkill[m_nCommandUse].UseTurn();
		
		m_gTarget = gTarget;
		if( m_gTarget != null ){
			GameCharacter gcTarget = m_gTarget.GetComponent<GameCharacter>();
			if( gcTarget != null )
				gcTarget.IsStunAlready = false;
		}
		if( m_gTargets != null ){
			for( int i = 0; i < m_gTargets.Length; i++ ){
				if( m_gTargets[i] != null )
					m_gTargets[i].IsStunAlready = false;
			}
		}
		
		PrepareSkillEffect();
	}
	
	/// <summary>
	/// Resets the hit counters and spends one attack for the turn. Move mode 1 runs to the target,
	/// 2 runs to the world origin, 3 attacks in place through state 5, and any other value turns
	/// and plays the clip.
	/// </summary>
	internal void DoCommandAttack(){
		m_nCurrentHit = 0;
		m_nNumHitUse = -1;
		m_nAttackPerturn--;
		
		if( m_gTarget == null ){
			PlayAnimate( m_GameSkill[m_nCommandUse].AnimateUse, 0f );
			UseCinematicCamera();
			m_nState = 3;
		}else if( m_GameSkill[m_nCommandUse].nMoveToTarget == 1 ){
			TurnTo( m_gTarget.transform.position );
			MovetoTarget( m_gTarget, GetMoveSpeed(), "Run" );
			m_nState = 1;
		}else if( m_GameSkill[m_nCommandUse].nMoveToTarget == 2 ){
			TurnTo( Vector3.zero );
			MovetoTarget( Vector3.zero, GetMoveSpeed(), "Run" );
			m_nState = 7;
		}else if( m_GameSkill[m_nCommandUse].nMoveToTarget == 3 ){
			TurnTo( m_gTarget.transform.position );
			PlayAnimate( m_GameSkill[m_nCommandUse].AnimateUse, 0f );
			m_nState = 5;
			UseCinematicCamera();
		}else{
			Vector3 vPosTurn = m_gTarget.transform.position;
			// Group skills face the same middle target UseSkillEffect uses, or the main target for
			// other group sizes.
			if( m_GameSkill[m_nCommandUse].target == GameSkill.TARGET._GROUP_FOE ){
				if( m_gTargets == null ){
					vPosTurn = m_gTarget.transform.position;
				}else if( m_gTargets.Length == 5 ){
					vPosTurn = m_gTargets[2].transform.position;
				}else if( m_gTargets.Length == 4 ){
					vPosTurn = m_gTargets[1].transform.position;
				}else if( m_gTargets.Length == 3 ){
					vPosTurn = m_gTargets[2].transform.position;
				}else{
					vPosTurn = m_gTarget.transform.position;
				}
			}
			TurnTo( vPosTurn );
			PlayAnimate( m_GameSkill[m_nCommandUse].AnimateUse, 0f );
			UseCinematicCamera();
			m_nState = 3;
		}
		
		if( m_GameSkill[m_nCommandUse].target == GameSkill.TARGET._SELF ){
			m_pSceneBattle.ShowTargetCursor( false, false );
		}
		
		// Every skill except the "Skill_0" clip dims the map.
		if( !getCurrentSkill().AnimateUse.Equals("Skill_0") ){
			m_gBattleMap.DimColor();
		}
	}
	
	/// <summary>
	/// Counts hit events in the clip now playing, with at least 1, so it must run while the attack
	/// clip plays; DoAttack and DoShoot call it on their first hit.
	/// </summary>
	private int GetNumHit(){
		int nNumHit = 0;
		AnimatorClipInfo[] arrClipInfo = anim.GetCurrentAnimatorClipInfo(0);
		for( int i = 0; i < arrClipInfo.Length; i++ ){
			AnimationEvent[] animEv = arrClipInfo[i].clip.events;
			for( int j = 0; j < animEv.Length; j++ ){
				if( animEv[j].functionName.Equals("DoAttack") || animEv[j].functionName.Equals("DoAttackGroup") || animEv[j].functionName.Equals("DoShoot") ){
					nNumHit++;
				}
			}
		}
		if( nNumHit <= 0 )
			nNumHit = 1;
		return nNumHit;
	}
	
	/// <summary>
	/// Hides every other living enemy, and every other living hero whose burst is exactly 1,
	/// leaving this character visible.
	/// </summary>
	internal void ShowOnlyMe(){
		if( m_pSceneBattle == null ) return;
			
		for( int i = 0; i < m_pSceneBattle.AllEnemy.Length; i++ ){
			GameCharacter gcUse = m_pSceneBattle.AllEnemy[i];
			if( gcUse != this && gcUse.IsAlive() ){
				gcUse.gameObject.SetActive(false);
			}
		}
		for( int i = 0; i < m_pSceneBattle.AllPlayer.Length; i++ ){
			GameCharacter gcUse = m_pSceneBattle.AllPlayer[i];
			if( gcUse != this && gcUse.IsAlive() && gcUse.chStat.m_fBurst == 1f ){
				gcUse.gameObject.SetActive(false);
			}
		}
		
		gameObject.SetActive(true);
	}
	
	internal void ShowAll(){
		if( m_pSceneBattle == null ) return;
		
		// Enemy
		for( int i = 0; i < m_pSceneBattle.AllEnemy.Length; i++ ){
			GameCharacter gcUse = m_pSceneBattle.AllEnemy[i];
			if( gcUse.IsAlive() ){
				gcUse.gameObject.SetActive(true);
			}
		}
		// Hero
		for( int i = 0; i < m_pSceneBattle.AllPlayer.Length; i++ ){
			GameCharacter gcUse = m_pSceneBattle.AllPlayer[i];
			if( gcUse.IsAlive() ){
				gcUse.gameObject.SetActive(true);
			}
		}	
	}
	
	/// <summary>
	/// Fades out and hides the HP bar, guard effect and aura of every other living enemy and of
	/// non-bursting heroes.
	/// </summary>
	internal void ForceFadeOtherOut(){
		if( m_pSceneBattle == null ) return;
		
		// Enemy
		for( int i = 0; i < m_pSceneBattle.AllEnemy.Length; i++ ){
			GameCharacter gcUse = m_pSceneBattle.AllEnemy[i];
			if( gcUse != this &&  gcUse.IsAlive() ){
				gcUse.StartFade();
				gcUse.m_nFadeState = 0;
				if( gcUse.m_HpBar != null ){
					gcUse.m_HpBar.ForceHide();
				}
				if( gcUse.chStat.m_bCommandGuard ){
					gcUse.m_goGuardEffect.SetActive(false);
				}
				gcUse.ShowAura( false );
			}
		}
		// Hero
		for( int i = 0; i < m_pSceneBattle.AllPlayer.Length; i++ ){
			GameCharacter gcUse = m_pSceneBattle.AllPlayer[i];
			if( gcUse != this && gcUse.IsAlive() && gcUse.chStat.m_fBurst == 1f ){
				gcUse.StartFade();
				gcUse.m_nFadeState = 0;
				if( gcUse.m_HpBar != null ){
					gcUse.m_HpBar.ForceHide();
				}
				if( gcUse.chStat.m_bCommandGuard ){
					gcUse.m_goGuardEffect.SetActive(false);
				}
				gcUse.ShowAura( false );
			}
		}		
	}
	
	internal void ForceFadeOtherIn(){
		if( m_pSceneBattle == null ) return;
		
		// Enemy
		for( int i = 0; i < m_pSceneBattle.AllEnemy.Length; i++ ){
			GameCharacter gcUse = m_pSceneBattle.AllEnemy[i];
			if( gcUse != this &&  gcUse.IsAlive() ){
				gcUse.gameObject.SetActive(true);
				gcUse.StartFade();
				gcUse.m_nFadeState = 1;
				if( gcUse.m_HpBar != null ){
					gcUse.m_HpBar.ForceShow();
				}
				if( gcUse.chStat.m_bCommandGuard ){
					gcUse.m_goGuardEffect.SetActive(true);
				}
				gcUse.ShowAura( true );
			}
		}
		// Hero
		for( int i = 0; i < m_pSceneBattle.AllPlayer.Length; i++ ){
			GameCharacter gcUse = m_pSceneBattle.AllPlayer[i];
			if( gcUse != this && gcUse.IsAlive() && gcUse.chStat.m_fBurst == 1f ){
				gcUse.gameObject.SetActive(true);
				gcUse.StartFade();
				gcUse.m_nFadeState = 1;
				if( gcUse.m_HpBar != null ){
					gcUse.m_HpBar.ForceShow();
				}
				if( gcUse.chStat.m_bCommandGuard ){
					gcUse.m_goGuardEffect.SetActive(true);
				}
				gcUse.ShowAura( true );
			}
		}		
	}
	
	/// <summary>
	/// Which characters fade depends on the skill target. A player's single-foe skill fades other
	/// heroes and every enemy but the target. A self skill fades everyone else. A player's
	/// group-foe skill fades the other heroes.
	/// </summary>
	internal void FadeOtherOut(){
		if( m_pSceneBattle == null ) return;
		
		GameSkill gSkUse = getCurrentSkill();
		if( gSkUse.target == GameSkill.TARGET._FOE ){
			// Others Hero 
			if( !m_bEnemy ){
				for( int i = 0; i < m_pSceneBattle.AllPlayer.Length; i++ ){
					GameCharacter gcUse = m_pSceneBattle.AllPlayer[i];
					if( gcUse != this && gcUse.IsAlive() && gcUse.chStat.m_fBurst == 1f ){
						gcUse.StartFade();
						gcUse.m_nFadeState = 0;
						if( gcUse.m_HpBar != null ){
							gcUse.m_HpBar.ForceHide();
						}
						if( gcUse.chStat.m_bCommandGuard ){
							gcUse.m_goGuardEffect.SetActive(false);
						}
						gcUse.ShowAura( false );
					}
				}
				if( m_gTarget != null ){
					for( int i = 0; i < m_pSceneBattle.AllEnemy.Length; i++ ){
						GameCharacter gcUse = m_pSceneBattle.AllEnemy[i];
						if( gcUse != m_gTarget.GetComponent<GameCharacter>() && gcUse.IsAlive() ){
							gcUse.StartFade();
							gcUse.m_nFadeState = 0;
							if( gcUse.m_HpBar != null ){
								gcUse.m_HpBar.ForceHide();
							}
							if( gcUse.chStat.m_bCommandGuard ){
								gcUse.m_goGuardEffect.SetActive(false);
							}
							gcUse.ShowAura( false );
						}
					}					
				}
			}
		}else if( gSkUse.target == GameSkill.TARGET._SELF ){
			for( int i = 0; i < m_pSceneBattle.AllPlayer.Length; i++ ){
				GameCharacter gcUse = m_pSceneBattle.AllPlayer[i];
				if( gcUse != this && gcUse.IsAlive() ){
					gcUse.StartFade();
					gcUse.m_nFadeState = 0;
					if( gcUse.m_HpBar != null ){
						gcUse.m_HpBar.ForceHide();
					}
					if( gcUse.chStat.m_bCommandGuard ){
						gcUse.m_goGuardEffect.SetActive(false);
					}
					gcUse.ShowAura( false );
				}
			}
			for( int i = 0; i < m_pSceneBattle.AllEnemy.Length; i++ ){
				GameCharacter gcUse = m_pSceneBattle.AllEnemy[i];
				if( gcUse != this && gcUse.IsAlive() ){
					gcUse.StartFade();
					gcUse.m_nFadeState = 0;
					if( gcUse.m_HpBar != null ){
						gcUse.m_HpBar.ForceHide();
					}
					if( gcUse.chStat.m_bCommandGuard ){
						gcUse.m_goGuardEffect.SetActive(false);
					}
					gcUse.ShowAura( false );
				}
			}
		}else if( gSkUse.target == GameSkill.TARGET._GROUP_FOE ){
			if( !m_bEnemy ){
				for( int i = 0; i < m_pSceneBattle.AllPlayer.Length; i++ ){
					GameCharacter gcUse = m_pSceneBattle.AllPlayer[i];
					if( gcUse != this && gcUse.IsAlive() ){
						gcUse.StartFade();
						gcUse.m_nFadeState = 0;
						if( gcUse.m_HpBar != null ){
							gcUse.m_HpBar.ForceHide();
						}
						if( gcUse.chStat.m_bCommandGuard ){
							gcUse.m_goGuardEffect.SetActive(false);
						}
						gcUse.ShowAura( false );
					}
				}
			}
		}
	}
	/// <summary>
	/// Brings every living character back, this one included, with HP bar, guard effect and aura.
	/// </summary>
	private void FadeOtherIn(){
		if( m_pSceneBattle == null ) return;
		
		// All Player
		for( int i = 0; i < m_pSceneBattle.AllPlayer.Length; i++ ){
			GameCharacter gcUse = m_pSceneBattle.AllPlayer[i];
			if( gcUse.IsAlive() ){
				gcUse.gameObject.SetActive(true);
				gcUse.StartFade();
				gcUse.m_nFadeState = 1;
				if( gcUse.m_HpBar != null ){
					gcUse.m_HpBar.ForceShow();
				}
				if( gcUse.chStat.m_bCommandGuard ){
					gcUse.m_goGuardEffect.SetActive(true);
				}
				gcUse.ShowAura( true );
			}
		}				
		// ALL Enemys
		for( int i = 0; i < m_pSceneBattle.AllEnemy.Length; i++) {
			GameCharacter gcUse = m_pSceneBattle.AllEnemy[i];
			if( gcUse.IsAlive() ){
				gcUse.gameObject.SetActive(true);
				gcUse.StartFade();
				gcUse.m_nFadeState = 1;
				if( gcUse.m_HpBar != null ){
					gcUse.m_HpBar.ForceShow();
				}
				if( gcUse.chStat.m_bCommandGuard ){
					gcUse.m_goGuardEffect.SetActive(true);
				}
				gcUse.ShowAura( true );
			}
		}
	}
	
	static List<int>	m_listPosX = new List<int>();
	static List<int>	m_listPosZ = new List<int>();
	
	/// <summary>
	/// Toggles aura children with one of the listed names, inactive ones included, when the scene
	/// allows auras.
	/// </summary>
	internal void ShowAura( bool bShow = true  ){
		if( m_pSceneBattle == null )	return;
		if( !m_pSceneBattle.m_bShowAura )	return;
		foreach (Transform trans in transform.GetComponentsInChildren<Transform>( true ) ){
			if( trans.gameObject.name == "aura" || trans.gameObject.name == "aura " || trans.gameObject.name == "aura_n" || 
	 		   trans.gameObject.name == "aura_j" ){
				trans.gameObject.SetActive(bShow);
			}
		}
	}
	
	public void RndNumAttack(){
		m_nNumAttack = 1;
	}
	
	public void RestoreSkill(){
		foreach (var skUse in m_GameSkill) {
			if( skUse != null ){
				skUse.RestoreTurn();
			}
		}
	}
	
	public bool IsEndAttack{
		get{
			return m_bEndAttack;
		}
	}
	/// <summary>
	/// State 1 eases the tint toward the target colour for 0.7 s; state 0 eases it back to white
	/// and then waits at -1. Alpha always follows the current fade.
	/// </summary>
	private void ProcessColorState(){
		if( m_nColorState == 1 ){
			m_fColorProcessTime += Time.deltaTime;
			if( m_fColorProcessTime > 0.7f ){
				m_fColorProcessTime = 0f;
				m_nColorState = 0;
			}else{
				GameUtil.MoveToLimitForTiny( ref m_OriginColor.r, m_TargetColor.r, 8f, 0.02f );
				GameUtil.MoveToLimitForTiny( ref m_OriginColor.g, m_TargetColor.g, 8f, 0.02f );
				GameUtil.MoveToLimitForTiny( ref m_OriginColor.b, m_TargetColor.b, 8f, 0.02f );
				m_OriginColor.a = fAlpha;
				ChangeColor( m_OriginColor );
			}
		}else if( m_nColorState == 0 ){
			float fChangeToWhite = 1f;
			GameUtil.MoveToLimitForTiny( ref m_OriginColor.r, fChangeToWhite, 8f, 0.02f );
			GameUtil.MoveToLimitForTiny( ref m_OriginColor.g, fChangeToWhite, 8f, 0.02f );
			GameUtil.MoveToLimitForTiny( ref m_OriginColor.b, fChangeToWhite, 8f, 0.02f );
			m_OriginColor.a = fAlpha;
			ChangeColor( m_OriginColor );
			if( m_OriginColor == Color.white ){
				m_nColorState = -1;
			}
		}
	}
	public int m_nColorState = -1;		// 1 state , 0 return, -1 wait
    /// <summary>
    /// Starts a flash from white toward clChange; ProcessColorState runs it.
    /// </summary>
    internal void ChangeColorState( int nState, Color clChange ){
		m_nColorState = nState;
		m_fColorProcessTime = 0;
		m_TargetColor = clChange;
		m_OriginColor = Color.white;
	}
	
	/// <summary>
	/// Applies an action item: a heal scaled by the arcane multiplier, a buff, or a revive 0.5 s
	/// later, then the item's particle at effect height.
	/// </summary>
	public void UseItem( ItemSlot itm ){
		GameItemSkill gSkill = itm.ITEM.Skill(0);
		int nUseItemMul = 1;
		if( gSkill == null ) return;
		if( gSkill.Type.Equals("action") ){
			if( gSkill.IsSkillTarget( "ally" ) ){
				
			}
			
            if (m_arcaneCardUse != null && m_arcaneCardUse.ItemUseAdditionX > 0 )
                nUseItemMul = m_arcaneCardUse.ItemUseAdditionX;
			if( gSkill.HEAL > 0 ){
				ChangeColorState( 1, Color.green );
				int nHealUse = gSkill.HEAL;
				if( m_arcaneCardUse != null && m_arcaneCardUse.ItemUseAdditionX > 0 )
					nHealUse *= nUseItemMul;
				
				m_CharStat.RecoverHp( nHealUse );
				ShowHealingText( this, "" + gSkill.HEAL);
			}
			if( gSkill.IsHasSkillEffect() ){
				SkillEffect sFkUse = gSkill.GetSkillEffect(0);
				if( sFkUse.SKILLTYPE.Equals("buff") || sFkUse.SKILLTYPE.Equals("debuff") ){
					m_CharStat.AddBuffDebuffStat( sFkUse, CurrentLevel, false, false, nUseItemMul, false, false );
				}else if( sFkUse.SKILLTYPE.Equals("immediate") ){
					if( sFkUse.IsSP_1Value("resurrect") ){
						Invoke("UseRevive", 0.5f );
					}
				}
			}
			if( itm.Effect != string.Empty ){
				Vector3 vEffPos = transform.position;
				vEffPos.y += m_EffectOffset;
				
				GameUtil.CorutineUse().StartCoroutine( ShowParticle("Effect/" + itm.Effect, vEffPos ) );
			}
		}
	}
	
	internal bool 	m_bMouseDown;
	
	/// <summary>
	/// Clicks over UI are ignored. Edit mode always reports the click; in play, story, loading,
	/// fade-in, bonus dialogs and purchases block it.
	/// </summary>
	void OnMouseUpAsButton() {
        if (!m_bInteracable)
            return;
		if( UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
			return;
		if( SceneEditScript.bEditMode ){
				if( m_CBClick != null )
					m_CBClick(this);
			m_bMouseDown = true;
			return;
		}
		if( StoryRuntime.Get().IsTalking() || CallService.Use(this).IsLoading() || SceneManage.m_bShowFadeIn || !SceneManage.m_bMainSceneInit
			|| SceneManage.m_DailyBonusDlg != null || Purchase.IsPurchaseWorking())
			return;
			if( m_CBClick != null )
				m_CBClick(this);
			
		m_bMouseDown = true;
	}
	private bool IsOverKill(){
		return m_bOverKill;
	}
	private bool IsLifeBreak(){
		return m_bLifeBreak;
	}
	
	/// <summary>
	/// Returns the click once and clears it; dead characters report false and keep the flag.
	/// </summary>
	public bool IsTouch(){
		if( !IsAlive() )	return false;
		if( m_bMouseDown ){
			m_bMouseDown = false;
			return true;
		}
		return false;
	}
	
	
	public void ChangeLayers( int nLayer ){
		ChangeLayersRecursively( transform, nLayer );
	}
	/// <summary>
	/// Sets the layer on this object and on every descendant, depth first.
	/// </summary>
	public void ChangeLayersRecursively( Transform trans, int nLayer ){
		trans.gameObject.layer = nLayer;
		for(int i = 0; i < trans.childCount; i++ ){
			Transform transChild = trans.GetChild(i);
			ChangeLayersRecursively( transChild, nLayer );
		}
	}

	public void AddGuildBuff( GuildBuffData gbData ){
		m_guildBuffUse = gbData;
		m_guildBuffUse.AddBuffToHero( this );
	}
	
	public void EffectByArcaneCard( ArcaneCardData acData ){
		m_arcaneCardUse = acData;
		if( m_arcaneCardUse != null ){
			m_arcaneCardUse.AddBuffToHero(this);
		}
	}
	
	/// <summary>
	/// Applies the card's debuffs once without keeping it. A ReduceHp percentage sets HP to max
	/// minus that share whatever the current HP, e.g. 25% of 2000 leaves 1500.
	/// </summary>
	public void EffectByArcaneCardNotKeep( ArcaneCardData acData ){
		if( acData != null ){
			acData.AddDebuffToHero(this);
			if( acData.ReduceHp > 0 ){
				int nDmg = (int)(chStat.GetAllHPMAX() * (acData.ReduceHp/100f) );
				chStat.SetHP( (int)chStat.GetAllHPMAX() - nDmg );
				ShowDamageText( this, nDmg, false, string.Empty );
			}
		}
	}
	/// <summary>
	/// Checks the Animator's clips against the event conventions this class relies on. A
	/// non-looping idle or run clip is only noted. Die needs StartFade, hurt needs ToIdle2, attack
	/// clips need EndAttack and buff clips need EndBuff, and editor-only or listed function names
	/// fail the check.
	/// </summary>
	public bool VerifyFile( ref string strDBG ){
		bool bGoodFile = true;
		anim = GetComponent<Animator>();
		AnimationClip[] clips = anim.runtimeAnimatorController.animationClips;
		string strNameUse = name.Replace("(clone)", string.Empty);
		strNameUse = strNameUse.Replace("(Clone)", string.Empty);
		
		
		strDBG = strDBG + "======" + strNameUse + "======\n";
		for( int i = 0; i < clips.Length; i++ ){
			AnimationEvent[] animEv = clips[i].events;
			
			if( clips[i].name.ToLower().Contains("idle") || clips[i].name.ToLower().Contains("run") ){
				if( !clips[i].isLooping ){
					strDBG = strDBG + "\n" + clips[i].name + " NOT LOOP\n";
				}
			}
			
			if( clips[i].name.ToLower().Contains("die") && !IsHaveEventKey( animEv, "StartFade") ){
				bGoodFile= false;
				strDBG = strDBG + "\n" + clips[i].name + " No StartFade\n";
			}
			
			if( clips[i].name.ToLower().Contains("hurt") && !IsHaveEventKey( animEv, "ToIdle2") ){
				bGoodFile= false;
				strDBG = strDBG + clips[i].name + "  no ToIdle2\n";
			}
			
			// Only a clip named exactly "bad" in lowercase fails; "Bad" passes.
			if( clips[i].name.ToLower().Contains("bad") && clips[i].name.Equals("bad") ){
				bGoodFile= false;
				strDBG = strDBG + clips[i].name + "  Should use Bad not bad\n";
			}
			bool bHaveAttack = false;
			bool bHaveBuff = false;

			for( int j = 0; j < animEv.Length; j++ ){
				if( animEv[j].functionName.Contains("edit") || animEv[j].functionName.Contains("Edit") ){
					strDBG = strDBG + clips[i].name + " Have function for Editor\n";
					bGoodFile = false;
				}
				if( animEv[j].functionName.Contains("PlaySoundA") || animEv[j].functionName.ToLower().Contains("playsounda") ){
					strDBG = strDBG + clips[i].name + " Have a deplecate PlaySoundA\n";
					bGoodFile = false;
				}
				if( animEv[j].functionName.Contains("getCurrentSkill") ){
					strDBG = strDBG + clips[i].name + "WTF getCurrentSkill\n";
					bGoodFile = false;
				}
				
				if( animEv[j].functionName.Equals("DoAttack") || animEv[j].functionName.Equals("DoAttackGroup") || animEv[j].functionName.Equals("DoShoot") ){
					bHaveAttack = true;
				}
				
				if( animEv[j].functionName.Equals("DoBuff") ){
					bHaveBuff = true;
				}
			}
			
			// Check for end attack
			if( bHaveAttack ){
				bool bFoundEndAtk = false;
				for( int j = 0; j < animEv.Length; j++ ){
					if( animEv[j].functionName.Equals("EndAttack") ){
						bFoundEndAtk = true;
					}
				}
				if( !bFoundEndAtk ){
					strDBG = strDBG + clips[i].name + " Attack has No EndAttack\n";
					bGoodFile = false;
				}
			}
			
			if( bHaveBuff ){
				bool bFoundEndBuff = false;
				for( int j = 0; j < animEv.Length; j++ ){
					if( animEv[j].functionName.Equals("EndBuff") ){
						bFoundEndBuff = true;
					}
				}
				if( !bFoundEndBuff ){
					strDBG = strDBG + clips[i].name + " DoBuff has No EndBuff\n";
					bGoodFile = false;
				}
			}
		}

		if(bGoodFile)
			strDBG = strDBG + " PASSED\n";
		return bGoodFile;
	}
	/// <summary>
	/// Exact, case-sensitive match on the event's function name.
	/// </summary>
	private bool IsHaveEventKey( AnimationEvent[] arrEV, string strFunctionName ){
		for( int i = 0; i < arrEV.Length; i++ ){
			if( arrEV[i].functionName.Equals(strFunctionName) ){
				return true;
			}
		}
		return false;
	}
}
