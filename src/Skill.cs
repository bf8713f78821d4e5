/*
 * Builds skill and guild-item records from LitJson data and serves their values to battle and UI
 * code. GameItemSkill and GameSkill parse numeric stats with int.Parse and turn effect ids into
 * SkillEffect arrays through HeroDataBase.SkillEffectUse; these arrays stay null when the source
 * list is empty. GameSkill also keeps a per-instance turn counter: UseTurn lowers it, RestoreTurn
 * raises it, and IsCanUse compares it with the cooldown. When GamePlay.m_bUseCoolDown is false,
 * 10000 is used in place of the normal values. Each class has a Muskcehc method that writes
 * selected fields into a byte list in a fixed order.
 */
using System;
using System.Collections.Generic;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Read-only skill record built from one JSON object; the Obscured fields are read back through the
/// library's implicit conversions to string and int.
/// </summary>
internal class GameItemSkill
{
	private string m_strId;

	private string m_strName;

	private string m_strTitle;

	private string m_strDesc;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredString m_strType;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredString m_strTarget;

	private string m_strElement;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nAtk;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nAcc;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nHeal;

	private SkillEffect[] m_SkillEffect;

	/// <summary>
	/// Every key read here must be present; atk, acc and heal must parse as integers or int.Parse
	/// throws FormatException.
	/// </summary>
	public GameItemSkill(JsonData js)
	{
		this.m_strId = js["itemskill_id"].ToString();
		this.m_strName = js["name"].ToString();
		this.m_strTitle = js["title_en"].ToString();
		this.m_strDesc = js["desc_en"].ToString();
		this.m_strType = js["skilltype"].ToString();
		this.m_strTarget = js["skilltarget"].ToString();
		this.m_strElement = js["element"].ToString();
		this.m_nAtk = int.Parse(js["atk"].ToString());
		this.m_nAcc = int.Parse(js["acc"].ToString());
		this.m_nHeal = int.Parse(js["heal"].ToString());
		JsonData jsSkillEffect = js["skilleffect"];
		// An empty skilleffect list leaves m_SkillEffect null, which NUMSKILL, IsHasSkillEffect,
		// IsHasSkillEffectSP1 and GetSkillEffect all treat as having no effects.
		if (jsSkillEffect.Count > 0)
		{
			this.m_SkillEffect = new SkillEffect[jsSkillEffect.Count];
			for (int i = 0; i < jsSkillEffect.Count; i++)
			{
				this.m_SkillEffect[i] = HeroDataBase.SkillEffectUse(jsSkillEffect[i].ToString());
			}
		}
	}

	public string Type
	{
		get
		{
			return this.m_strType;
		}
	}

	public int HEAL
	{
		get
		{
			return this.m_nHeal;
		}
	}

	public int ATK
	{
		get
		{
			return this.m_nAtk;
		}
	}

	public int ACC
	{
		get
		{
			return this.m_nAcc;
		}
	}

	/// <summary>
	/// Returns 0 instead of throwing when no effects were loaded, so callers can loop from 0 to
	/// NUMSKILL without a null check.
	/// </summary>
	public int NUMSKILL
	{
		get
		{
			if (this.m_SkillEffect == null)
			{
				return 0;
			}
			return this.m_SkillEffect.Length;
		}
	}

	public bool IsSkillTarget(string strTarget)
	{
		return this.m_strTarget.Equals(strTarget);
	}

	public bool IsHasSkillEffect()
	{
		return this.m_SkillEffect != null;
	}

	public bool IsAutoResurrect()
	{
		return this.IsHasSkillEffectSP1("auto resurrect");
	}

	/// <summary>
	/// Linear scan that stops at the first effect whose IsSP_1Value matches str; returns false when
	/// there are no effects or none match.
	/// </summary>
	public bool IsHasSkillEffectSP1(string str)
	{
		if (this.m_SkillEffect == null)
		{
			return false;
		}
		for (int i = 0; i < this.m_SkillEffect.Length; i++)
		{
			if (this.m_SkillEffect[i].IsSP_1Value(str))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null only when no effects exist; otherwise nId must lie in 0..NUMSKILL-1, or the
	/// array index throws IndexOutOfRangeException.
	/// </summary>
	public SkillEffect GetSkillEffect(int nId)
	{
		if (this.m_SkillEffect == null)
		{
			return null;
		}
		return this.m_SkillEffect[nId];
	}

	/// <summary>
	/// Appends heal, atk and acc through GameUtil.AddByte, then the ASCII bytes of type followed by
	/// target. Changing this order or the fields used changes the resulting bytes.
	/// </summary>
	public List<byte> Muskcehc()
	{
		List<byte> list = new List<byte>();
		// The explicit casts read the plain strings out of the obscured fields before they are
		// concatenated.
		string s = (string)this.m_strType + (string)this.m_strTarget;
		byte[] bytes = System.Text.Encoding.ASCII.GetBytes(s);
		GameUtil.AddByte(list, this.m_nHeal);
		GameUtil.AddByte(list, this.m_nAtk);
		GameUtil.AddByte(list, this.m_nAcc);
		list.AddRange(bytes);
		return list;
	}
}

/// <summary>
/// Guild-shop data for one item, read from JSON entries with short keys; all five values must parse
/// as integers.
/// </summary>
internal class GuildItemInfo
{
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nGuildPoints;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nGuildLevelStart;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nGuildLevelTo;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nMaxBuy;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nSellGuildPoints;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_Buyable;

	public GuildItemInfo(JsonData js)
	{
		this.m_nGuildPoints = int.Parse(js["p"].ToString());
		this.m_nGuildLevelStart = int.Parse(js["ls"].ToString());
		this.m_nGuildLevelTo = int.Parse(js["lt"].ToString());
		this.m_nMaxBuy = int.Parse(js["max"].ToString());
		this.m_nSellGuildPoints = int.Parse(js["sell_p"].ToString());
		// An item counts as buyable only when its guild point cost is above zero, so a cost of 0
		// or less marks it as not for sale.
		if (this.m_nGuildPoints > 0)
		{
			this.m_Buyable = true;
		}
		else
		{
			this.m_Buyable = false;
		}
	}

	public int GUILDPOINTNEED
	{
		get
		{
			return this.m_nGuildPoints;
		}
	}

	public int GUILDLVSTART
	{
		get
		{
			return this.m_nGuildLevelStart;
		}
	}

	public int GUILDLVTO
	{
		get
		{
			return this.m_nGuildLevelTo;
		}
	}

	public int MAXBUY
	{
		get
		{
			return this.m_nMaxBuy;
		}
	}

	public int GUILDPOINTSELL
	{
		get
		{
			return this.m_nSellGuildPoints;
		}
	}

	public bool BUYABLE
	{
		get
		{
			return this.m_Buyable;
		}
	}

	/// <summary>
	/// Writes the five integer fields in declaration order; the buyable flag is left out because it
	/// is derived from the point cost.
	/// </summary>
	public List<byte> Muskcehc()
	{
		List<byte> list = new List<byte>();
		GameUtil.AddByte(list, this.m_nGuildPoints);
		GameUtil.AddByte(list, this.m_nGuildLevelStart);
		GameUtil.AddByte(list, this.m_nGuildLevelTo);
		GameUtil.AddByte(list, this.m_nMaxBuy);
		GameUtil.AddByte(list, this.m_nSellGuildPoints);
		return list;
	}
}

/// <summary>
/// Combat skill definition together with the runtime state needed for cooldown checks; copies are
/// made with the copy constructor so that each one has its own turn counter.
/// </summary>
public class GameSkill
{
	/// <summary>
	/// Localised name table, indexed first by language code and then by name id; it must be
	/// assigned before Name is read.
	/// </summary>
	internal static JsonData s_SkillName;

	internal const int TYPE_ACTIVE = 0;

	internal const int TYPE_PASSIVE = 1;

	public enum TARGET
	{
		_FOE,
		_GROUP_FOE,
		_SELF,
		_GROUP_ALLY,
		_ALLY
	}

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nAttack;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nAcc;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nHeal;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nTurnUse;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nTurnCoolDown;

	private string m_StrAnimateUse;

	private int m_nSkillType;

	private int m_nNameId;

	private string m_sKillDesc = string.Empty;

	private string m_skillShoot = string.Empty;

	private string m_strUseEffect = string.Empty;

	private string m_strCinematicCam = string.Empty;

	private string m_strIconName = string.Empty;

	private string m_strElement = string.Empty;

	private GameSkill.TARGET m_nTargetType;

	private int m_nMoveToTarget;

	private int m_atkType;

	private bool m_bDisableMap;

	private float m_fAttackRange;

	private SkillEffect[] m_SpecialAttack;

	/// <summary>
	/// Starts at 100, so a new skill passes IsCanUse at once whenever its cooldown is 100 or less.
	/// </summary>
	internal CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nTurn = 100;

	internal CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_nCurrentLV = 1;

	public GameSkill(JsonData js)
	{
		this.LoadData(js);
	}

	/// <summary>
	/// Copies every field. m_SpecialAttack is an array, so the copy shares the same SkillEffect
	/// array with gS rather than cloning it.
	/// </summary>
	public GameSkill(GameSkill gS)
	{
		this.m_nAttack = gS.m_nAttack;
		this.m_nAcc = gS.m_nAcc;
		this.m_nHeal = gS.m_nHeal;
		this.m_StrAnimateUse = gS.m_StrAnimateUse;
		this.m_nSkillType = gS.m_nSkillType;
		this.m_nTurnUse = gS.m_nTurnUse;
		this.m_nTurnCoolDown = gS.m_nTurnCoolDown;
		this.m_atkType = gS.AtkTpe;
		this.m_nTargetType = gS.m_nTargetType;
		this.m_nMoveToTarget = gS.m_nMoveToTarget;
		this.m_bDisableMap = gS.m_bDisableMap;
		this.m_nNameId = gS.m_nNameId;
		this.m_sKillDesc = gS.m_sKillDesc;
		this.m_skillShoot = gS.m_skillShoot;
		this.m_strUseEffect = gS.m_strUseEffect;
		this.m_strCinematicCam = gS.m_strCinematicCam;
		this.m_strIconName = gS.m_strIconName;
		this.m_strElement = gS.m_strElement;
		this.m_fAttackRange = gS.m_fAttackRange;
		this.m_SpecialAttack = gS.m_SpecialAttack;
		this.m_nTurn = gS.m_nTurn;
		this.m_nCurrentLV = gS.m_nCurrentLV;
		// With cooldowns switched off the copy starts at 10000 turns, so it is ready regardless of
		// the copied counter.
		if (!GamePlay.m_bUseCoolDown)
		{
			this.m_nTurn = 10000;
		}
	}

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ATK
	{
		get
		{
			return this.m_nAttack;
		}
	}

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ACC
	{
		get
		{
			return this.m_nAcc;
		}
	}

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt HEAL
	{
		get
		{
			return this.m_nHeal;
		}
	}

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt TurnUse
	{
		get
		{
			return this.m_nTurnUse;
		}
	}

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt TurnCoolDown
	{
		get
		{
			return this.m_nTurnCoolDown;
		}
	}

	public string AnimateUse
	{
		get
		{
			return this.m_StrAnimateUse;
		}
	}

	public float fAttackRange
	{
		get
		{
			return this.m_fAttackRange;
		}
	}

	public int nMoveToTarget
	{
		get
		{
			return this.m_nMoveToTarget;
		}
	}

	public string useEffect
	{
		get
		{
			return this.m_strUseEffect;
		}
	}

	public string cinematicUse
	{
		get
		{
			return this.m_strCinematicCam;
		}
	}

	public bool disableMap
	{
		get
		{
			return this.m_bDisableMap;
		}
	}

	public GameSkill.TARGET target
	{
		get
		{
			return this.m_nTargetType;
		}
	}

	public int skillType
	{
		get
		{
			return this.m_nSkillType;
		}
	}

	public string iconName
	{
		get
		{
			return this.m_strIconName;
		}
	}

	/// <summary>
	/// Looks up the current language's table in s_SkillName and indexes it by m_nNameId, e.g.
	/// language entry then element 12 for name id 12.
	/// </summary>
	public string Name
	{
		get
		{
			return GameSkill.s_SkillName[OptionSetting.GetCurLanguageCodeName()][this.m_nNameId].ToString();
		}
	}

	public string Desc
	{
		get
		{
			return this.m_sKillDesc;
		}
	}

	public string Shoot
	{
		get
		{
			return this.m_skillShoot;
		}
	}

	public int AtkTpe
	{
		get
		{
			return this.m_atkType;
		}
	}

	public SkillEffect[] SKILLEFFECT
	{
		get
		{
			return this.m_SpecialAttack;
		}
	}

	/// <summary>
	/// Sets up a basic attack by hand: speedUse becomes the cooldown, the animation is fixed to
	/// Skill_0 and the range to 1.2.
	/// </summary>
	public void Init(int Atk, int nTurnUse, int speedUse, int AnimId, int nMoveToTarget = 1)
	{
		this.m_nAttack = Atk;
		this.m_nTurnUse = nTurnUse;
		this.m_nTurnCoolDown = speedUse;
		this.m_StrAnimateUse = "Skill_0";
		this.m_fAttackRange = 1.2f;
		this.m_nMoveToTarget = nMoveToTarget;
	}

	/// <summary>
	/// Unlike the other keys, shoot and skilleffects are optional; every other key read here is
	/// expected to be present.
	/// </summary>
	public void LoadData(JsonData js)
	{
		this.m_nNameId = (int)js["name"];
		this.m_StrAnimateUse = js["animation"].ToString();
		this.m_strElement = js["element"].ToString();
		this.m_atkType = int.Parse(js["s_type"].ToString());
		if (GameUtil.JsonDataContainsKey(js, "shoot"))
		{
			this.m_skillShoot = js["shoot"].ToString();
		}
		string text = js["skilltype"].ToString();
		// A skilltype other than action or passive leaves m_nSkillType unchanged, which is
		// TYPE_ACTIVE (0) on a new object.
		if (text.Equals("action"))
		{
			this.m_nSkillType = GameSkill.TYPE_ACTIVE;
		}
		else if (text.Equals("passive"))
		{
			this.m_nSkillType = GameSkill.TYPE_PASSIVE;
		}
		// An unrecognised skilltarget leaves m_nTargetType unchanged; on a new object that is
		// _FOE, the first enum value.
		text = js["skilltarget"].ToString();
		if (text == "foe")
		{
			this.m_nTargetType = GameSkill.TARGET._FOE;
		}
		else if (text == "foes_group")
		{
			this.m_nTargetType = GameSkill.TARGET._GROUP_FOE;
		}
		else if (text.Equals("self"))
		{
			this.m_nTargetType = GameSkill.TARGET._SELF;
		}
		else if (text.Equals("ally"))
		{
			this.m_nTargetType = GameSkill.TARGET._ALLY;
		}
		else if (text.Equals("allies_group"))
		{
			this.m_nTargetType = GameSkill.TARGET._GROUP_ALLY;
		}
		this.m_nAttack = int.Parse(js["atk"].ToString());
		this.m_nAcc = int.Parse(js["acc"].ToString());
		this.m_nHeal = int.Parse(js["heal"].ToString());
		this.m_nTurnUse = int.Parse(js["use_turn"].ToString());
		this.m_nTurnCoolDown = int.Parse(js["cooldown_turn"].ToString());
		// movemode and range are read only when their entries are non-null; otherwise the fields
		// keep their current values, 0 and 0f on a new object.
		if (js["movemode"] != null)
		{
			this.m_nMoveToTarget = int.Parse(js["movemode"].ToString());
		}
		if (js["range"] != null)
		{
			this.m_fAttackRange = float.Parse(js["range"].ToString());
		}
		// bool.Parse accepts only true or false text, ignoring case, and throws FormatException
		// for anything else.
		this.m_bDisableMap = bool.Parse(js["disable_map"].ToString());
		this.m_strUseEffect = js["effect"].ToString();
		this.m_strCinematicCam = js["camera"].ToString();
		this.m_strIconName = js["icon"].ToString();
		if (GameUtil.JsonDataContainsKey(js, "skilleffects"))
		{
			JsonData jsSkillEffects = js["skilleffects"];
			if (jsSkillEffects.Count > 0)
			{
				// nEffect always moves in step with i, so the array is filled in source order with
				// one entry per listed id.
				this.m_SpecialAttack = new SkillEffect[jsSkillEffects.Count];
				int nEffect = 0;
				for (int i = 0; i < jsSkillEffects.Count; i++)
				{
					string strEffectId = jsSkillEffects[i].ToString();
					this.m_SpecialAttack[nEffect] = HeroDataBase.SkillEffectUse(strEffectId);
					nEffect++;
				}
			}
		}
	}

	/// <summary>
	/// The suffix is one-based: n = 0 with icon fire gives fire_1, which is loaded as a Sprite
	/// under skill_icon.
	/// </summary>
	internal UnityEngine.Sprite GetSprite(int n = 0)
	{
		string strSpriteName = this.m_strIconName + "_" + (n + 1);
		return (UnityEngine.Sprite)ABLoader.Load("skill_icon", strSpriteName, typeof(UnityEngine.Sprite));
	}

	public SkillEffect[] SpATK
	{
		get
		{
			return this.m_SpecialAttack;
		}
	}

	/// <summary>
	/// nType picks piercing def (0), spr (1) or all (2); any other value throws
	/// IndexOutOfRangeException. Returns the SP2I value of the first matching effect, or 0 when
	/// none match.
	/// </summary>
	public int GetPiercingValue(int nType = 0)
	{
		string[] arrPiercingType = new string[]
		{
			"piercing def",
			"piercing spr",
			"piercing all"
		};
		if (this.SpATK != null)
		{
			for (int i = 0; i < this.SpATK.Length; i++)
			{
				if (this.SpATK[i].UseImidiateEffect(arrPiercingType[nType]))
				{
					return this.SpATK[i].SP2I;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the SP2I of the first effect matching magic to atk, or 0; the three methods below
	/// follow the same first-match pattern for their own effect names.
	/// </summary>
	public int GetMagToAtkPercentage()
	{
		if (this.SpATK != null)
		{
			for (int i = 0; i < this.SpATK.Length; i++)
			{
				if (this.SpATK[i].UseImidiateEffect("magic to atk"))
				{
					return this.SpATK[i].SP2I;
				}
			}
		}
		return 0;
	}

	public int GetDefToAtkPercentage()
	{
		if (this.SpATK != null)
		{
			for (int i = 0; i < this.SpATK.Length; i++)
			{
				if (this.SpATK[i].UseImidiateEffect("def to atk"))
				{
					return this.SpATK[i].SP2I;
				}
			}
		}
		return 0;
	}

	public int GetAtkToMagPercentage()
	{
		if (this.SpATK != null)
		{
			for (int i = 0; i < this.SpATK.Length; i++)
			{
				if (this.SpATK[i].UseImidiateEffect("atk to magic"))
				{
					return this.SpATK[i].SP2I;
				}
			}
		}
		return 0;
	}

	public int GetDefToMagPercentage()
	{
		if (this.SpATK != null)
		{
			for (int i = 0; i < this.SpATK.Length; i++)
			{
				if (this.SpATK[i].UseImidiateEffect("def to magic"))
				{
					return this.SpATK[i].SP2I;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Needs level 1 or more and a counter at or above the cooldown. With a cooldown of 3, UseTurn
	/// sets the counter to 0, and after three RestoreTurn calls it reaches 3, so the skill is
	/// usable again.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool IsCanUse()
	{
		return this.m_nCurrentLV >= 1 && this.m_nTurn >= this.m_nTurnCoolDown;
	}

	/// <summary>
	/// Starts the cooldown after use; with cooldowns switched off it sets 10000 instead, so the
	/// skill stays ready.
	/// </summary>
	public void UseTurn()
	{
		if (!GamePlay.m_bUseCoolDown)
		{
			this.m_nTurn = 10000;
		}
		else
		{
			this.m_nTurn = 0;
		}
	}

	/// <summary>
	/// Adds one turn per call, or 10000 when cooldowns are switched off.
	/// </summary>
	public void RestoreTurn()
	{
		int nRestore = 1;
		if (!GamePlay.m_bUseCoolDown)
		{
			nRestore = 10000;
		}
		this.m_nTurn += nRestore;
	}

	/// <summary>
	/// Makes the skill usable at once by setting the counter exactly to the cooldown.
	/// </summary>
	public void ResetTurn()
	{
		this.m_nTurn = this.m_nTurnCoolDown;
	}

	public bool IsTargetType(GameSkill.TARGET tg)
	{
		return this.target == tg;
	}

	public bool IsHeal()
	{
		return this.m_nHeal > 0;
	}

	/// <summary>
	/// True when any non-null effect has SKILLTYPE equal to buff; IsDeBuff performs the same test
	/// with debuff.
	/// </summary>
	public bool IsBuff()
	{
		if (this.SKILLEFFECT != null)
		{
			for (int i = 0; i < this.SKILLEFFECT.Length; i++)
			{
				SkillEffect skillEffect = this.SKILLEFFECT[i];
				if (skillEffect != null && skillEffect.SKILLTYPE.Equals("buff"))
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool IsDeBuff()
	{
		if (this.SKILLEFFECT != null)
		{
			for (int i = 0; i < this.SKILLEFFECT.Length; i++)
			{
				SkillEffect skillEffect = this.SKILLEFFECT[i];
				if (skillEffect != null && skillEffect.SKILLTYPE.Equals("debuff"))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only the first non-null effect is checked: its result from IsHasBuffDebuffAlready is
	/// returned straight away, and false comes back when there is none.
	/// </summary>
	public bool IsBuffAlready(CharacterStat cStat)
	{
		if (this.SKILLEFFECT != null)
		{
			for (int i = 0; i < this.SKILLEFFECT.Length; i++)
			{
				SkillEffect skillEffect = this.SKILLEFFECT[i];
				if (skillEffect != null)
				{
					return cStat.IsHasBuffDebuffAlready(skillEffect);
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Builds the tooltip text. For example, with atkType 0, heal 0, atk 50, target _FOE and one
	/// effect, the result is the physical type text, the one-enemy text and a newline, then the
	/// attack text, a newline and the effect's own text.
	/// </summary>
	public string SkillDetailText()
	{
		string strDetail = string.Empty;
		if (this.m_atkType == 0 && this.m_nHeal == 0 && this.m_nAttack > 0)
		{
			strDetail += GameUtil.TEXT("skill_info_type_physical");
		}
		else if (this.m_atkType == 1 && this.m_nHeal == 0 && this.m_nAttack > 0)
		{
			strDetail += GameUtil.TEXT("skill_info_type_magic");
		}
		if (this.m_nTargetType == GameSkill.TARGET._ALLY)
		{
			strDetail = strDetail + GameUtil.TEXT("skill_info_target_ally") + "\n";
		}
		if (this.m_nTargetType == GameSkill.TARGET._FOE)
		{
			strDetail = strDetail + GameUtil.TEXT("skill_info_target_1_enemy") + "\n";
		}
		if (this.m_nTargetType == GameSkill.TARGET._GROUP_FOE)
		{
			strDetail = strDetail + GameUtil.TEXT("skill_info_target_group_enemy") + "\n";
		}
		if (this.m_nTargetType == GameSkill.TARGET._SELF)
		{
			strDetail = strDetail + GameUtil.TEXT("skill_info_target_self") + "\n";
		}
		if (this.m_nTargetType == GameSkill.TARGET._GROUP_ALLY)
		{
			strDetail = strDetail + GameUtil.TEXT("skill_info_target_ally_group") + "\n";
		}
		bool bHasStat = false;
		if (this.m_nAttack > 0)
		{
			bHasStat = true;
			// The choice between attack and magic wording here follows skillType, while the type
			// line above follows m_atkType.
			if (this.skillType == 0)
			{
				strDetail += GameUtil.TEXT("skill_info_attack", (int)this.m_nAttack);
			}
			else if (this.skillType == 1)
			{
				strDetail += GameUtil.TEXT("skill_info_magic", (int)this.m_nAttack);
			}
		}
		if (this.m_nAcc > 0)
		{
			bHasStat = true;
			strDetail += GameUtil.TEXT("skill_info_accuracy", (int)this.m_nAcc);
		}
		if (this.m_nHeal > 0)
		{
			bHasStat = true;
			strDetail += GameUtil.TEXT("skill_info_heal", (int)this.m_nHeal);
		}
		if (this.SKILLEFFECT != null)
		{
			// The newline is added only when a stat line was written, and the loop places newlines
			// between effects but not after the last one.
			if (bHasStat)
			{
				strDetail += "\n";
			}
			for (int i = 0; i < this.SKILLEFFECT.Length; i++)
			{
				SkillEffect skillEffect = this.SKILLEFFECT[i];
				strDetail += skillEffect.SkillEffectDetailText(this.m_nSkillType == GameSkill.TYPE_ACTIVE);
				if (i < this.SKILLEFFECT.Length - 1)
				{
					strDetail += "\n";
				}
			}
		}
		return strDetail;
	}

	/// <summary>
	/// Writes acc, attack, heal, use turn, cooldown and the target enum as an int, in that order;
	/// the runtime counters m_nTurn and m_nCurrentLV are not included.
	/// </summary>
	public List<byte> Muskcehc()
	{
		List<byte> list = new List<byte>();
		GameUtil.AddByte(list, this.m_nAcc);
		GameUtil.AddByte(list, this.m_nAttack);
		GameUtil.AddByte(list, this.m_nHeal);
		GameUtil.AddByte(list, this.m_nTurnUse);
		GameUtil.AddByte(list, this.m_nTurnCoolDown);
		GameUtil.AddByte(list, (int)this.m_nTargetType);
		return list;
	}
}
