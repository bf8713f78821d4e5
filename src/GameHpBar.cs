/*
 * Shows a floating HP bar that follows a battle character and cycles status-effect icons over it,
 * and holds zone, area (GameMap), stage and bonus data built from LitJson. GameHpBar finds its
 * child parts in Start. Each Update then copies the owner's HP into the gauge, projects the
 * owner's position into the UI camera, and rebuilds the icon list when the effect count changes.
 * It also rotates icons when more than four exist and fades every child renderer's alpha in or
 * out. GameZone builds its areas from numbered keys, keeps each area's difficulty in PlayerPrefs,
 * and joins byte data from its areas and the shared revive list in Muskcehc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// m_gcOwner must be set before Start runs, because Start reads the owner's static data, ELM, level
/// and max HP at once.
/// </summary>
public class GameHpBar : MonoBehaviour {
  /// <summary>
  /// The character whose HP, position, liveness and effects the bar mirrors. Update writes this bar
  /// back into the owner's m_HpBar every frame.
  /// </summary>
  internal GameCharacter	m_gcOwner;
  /// <summary>
  /// When true, Start turns off the gauge, level text, level border and role icon, so only the
  /// status icons and hp text remain.
  /// </summary>
  internal bool m_bBossMode = false;
  private Guage     m_guage;
  private TypogenicText	m_level;
  private TextMesh  m_HpText;
  /// <summary>
  /// Four fixed icon slots. Their count is how many effects show at once; rotation starts only when
  /// the icon list is longer than this.
  /// </summary>
  private SpriteRenderer[]	m_sprStatus;
  /// <summary>
  /// Turn-count labels that match m_sprStatus by index: label i belongs to slot i.
  /// </summary>
  private TypogenicText[]	m_textStatusTurn;
  //ユーザー属性フレーム
  private SpriteRenderer	m_LevelBorder;
  private CharTypeRoleIcon m_sprRoleIcon;
  private Camera	camUI;
  /// <summary>
  /// Set by ForceHide and cleared by ForceShow. While it is true, Update fades the bar out whatever
  /// state the owner is in.
  /// </summary>
  private bool	bForceHide = false;
  /// <summary>
  /// Set by ClearValue so that the next ShowStatusIcon rebuilds the icon list even if the effect
  /// count has not changed.
  /// </summary>
  private bool	bForceClear = false;
  /// <summary>
  /// IconStatus entries in a fixed category order: the ten buff values first, then the flag
  /// effects.
  /// </summary>
  private ArrayList	m_arrIconStr = null;
  /// <summary>
  /// Countdown in seconds until the shown icon window moves forward by one.
  /// </summary>
  private float	m_fShowIconTime = 0.0f;
  /// <summary>
  /// Index of the first list entry shown in slot 0. It persists across rebuilds and is always
  /// reduced modulo the list count.
  /// </summary>
  private int	m_nId = 0;
  internal Vector3	m_vInfoPos;
  internal Vector3	m_vOffsetTarget;
  internal Vector3	m_vOffSetPos;
  private Vector3 orthoPos;
  private bool	bSetName = false;
  private Vector3 vPos;
  private Vector3 worldP;
  private Renderer[] lChildRenderers = null;
  private List<Material> m_listMat = null;
  /// <summary>
  /// Alpha from 0 to 1 applied to all child materials and labels. It starts at 0, so a new bar
  /// fades in.
  /// </summary>
  private float m_alphaBar = 0.0f;
  /// <summary>
  /// The last effect count seen. The value -1 forces a rebuild, because no array length equals it.
  /// </summary>
  private int m_nOldSkillCount = -1;
  /// <summary>
  /// Gauge color, copied into the Guage once in Start.
  /// </summary>
  internal Color clBar = Color.white;


  void Start () {
    m_nOldSkillCount = -1;
    // Start needs children named HPBarBG, Level, hp, LevelBorder and role under this transform.
    m_guage = this.transform.Find("HPBarBG").GetComponent<Guage>();
    m_level = this.transform.Find("Level").GetComponent<TypogenicText>();
    m_HpText = this.transform.Find("hp").GetComponent<TextMesh>();
    m_LevelBorder = this.transform.Find("LevelBorder").gameObject.GetComponent<SpriteRenderer>();
    m_sprRoleIcon = this.transform.Find("role").GetComponent<CharTypeRoleIcon>();

    // The role icon is set up before the boss check, so it is ready even when boss mode hides it.
    m_sprRoleIcon.initRoleInfo(m_gcOwner.GetStaticCharData(), false);
    //ボスモードはすぺぇ消す
    if (m_bBossMode) {
      m_guage.gameObject.SetActive(false);
      m_level.gameObject.SetActive(false);
      m_LevelBorder.gameObject.SetActive(false);
      m_sprRoleIcon.gameObject.SetActive(false);
    }
    //--------------------------------------------------
    m_sprStatus = new SpriteRenderer[4];
    m_textStatusTurn = new TypogenicText[4];
    for (int i = 0; i < m_sprStatus.Length; i++) {
      // The loop finds status/icon_st_1 to icon_st_4, each with a text_turn child, and hides them
      // all until ShowStatusIcon fills them.
      m_sprStatus[i] = this.transform.Find("status/icon_st_" + (i + 1)).gameObject.GetComponent<SpriteRenderer>();
      m_sprStatus[i].gameObject.SetActive(false);
      m_textStatusTurn[i] = this.transform.Find("status/icon_st_" + (i + 1) + "/text_turn").gameObject.GetComponent<TypogenicText>();
      m_textStatusTurn[i].gameObject.SetActive(false);
    }

    //枠を属性色に変更する

    if (!m_gcOwner.ELM.Equals(string.Empty)) {
      Sprite[]	sprLv = Resources.LoadAll<Sprite>("Battle_UI/hp/hero/overHeadGage");
      foreach(Sprite spr in sprLv) {
        if (spr.name == ("lv" + m_gcOwner.ELM)) {
          m_LevelBorder.sprite = spr;
          break;
        }
      }
    }
    //--------------------------------------------------
    m_level.Text = "" + m_gcOwner.CurrentLevel;
    // The UI camera is found by the "ui_cam" tag. Update needs it to map the owner's position into
    // UI space.
    camUI = GameObject.FindWithTag("ui_cam").GetComponent<Camera>();
    m_guage.barColor = clBar;
    // ShowStatusIcon reloads this max on every rebuild, so changes to max HP are picked up there
    // as well.
    m_guage.m_fMaxValue = (int)m_gcOwner.chStat.GetAllHPMAX();
    m_guage.m_fConstSpeed = m_guage.m_fMaxValue;
  }


  void Update() {

    if (!bSetName) {
      bSetName = true;
      // The object is renamed once, on the first Update and not in Start.
      this.name = "Hpbar_" + m_gcOwner.NAME;
    }
    if (m_gcOwner == null) {
      return;
    }
    m_gcOwner.m_HpBar = this;
    //val
    m_guage.m_fValue = (int)m_gcOwner.chStat.HP;
    //--------------------------------------------------
    vPos = m_gcOwner.transform.position;
    vPos.y += m_gcOwner.m_HpBaroffset;
    worldP = Camera.main.WorldToViewportPoint(vPos);
    orthoPos = camUI.ViewportToWorldPoint(worldP);
    this.transform.position = orthoPos;

    // ShowStatusIcon runs first, so a rebuild resets the timer to 1.2 before the rotation
    // countdown below uses it.
    ShowStatusIcon();
    // Rotation example with six icons and four slots. Every 1.2 s m_nId goes up by one: window 0
    // shows entries 0–3, window 1 shows 1–4, window 3 shows 3,4,5,0 because of the modulo, and
    // after window 5 m_nId wraps to 0.
    if (m_arrIconStr != null && m_arrIconStr.Count > m_sprStatus.Length) {
      m_fShowIconTime -= Time.deltaTime;
      if (m_fShowIconTime <= 0.0f) {
        //switch
        m_fShowIconTime = 1.2f;
        m_nId++;
        if (m_nId >= m_arrIconStr.Count) {
          m_nId = 0;
        }
        for (int i = 0; i < m_sprStatus.Length; i++) {
          int nIcon = (m_nId + i) % m_arrIconStr.Count;
          m_sprStatus[i].gameObject.SetActive(true);
          IconStatus	icon = (IconStatus)m_arrIconStr[nIcon];
          // The sprite is loaded again from the icon_status bundle on each switch. It is tinted
          // with the level border's color so icons fade with the frame.
          m_sprStatus[i].sprite = (Sprite)(ABLoader.Load("icon_status", icon.strSprName, typeof(Sprite)));
          m_sprStatus[i].color = m_LevelBorder.color;
          // A turn count of 9999 or more shows no number.
          if (icon.m_nNumTurn >= 9999) {
            m_textStatusTurn[i].Text = string.Empty;
          } else {
            m_textStatusTurn[i].Text = "" + icon.m_nNumTurn;
          }
        }
      }
    }
    //--------------------------------------------------
    if (SceneManage.m_bShowDebug) {
    } else {
      m_HpText.text = string.Empty;
    }
    //--------------------------------------------------
    if (bForceHide) {
      HideChildren();
    } else {
      //HPが0になった場合でも隠すようにする
      if (!m_gcOwner.IsAlive()) {
        HideChildren();
      } else {
        if (m_gcOwner.gameObject.activeSelf) {
          ShowChildren();
        } else {
          HideChildren();
        }
      }
    }
  }
  //--------------------------------------------------
  //ステータスアイコン
  //--------------------------------------------------
  private void ShowStatusIcon() {
    // Runs only for a living owner with stats. A dead owner's icons are left in place, and the
    // fade in Update hides them.
    if (m_gcOwner.chStat != null && m_gcOwner.IsAlive()) {
      CharacterStat	chStat	=m_gcOwner.chStat;
      SkillEffect[] arrSkillEffect = m_gcOwner.chStat.GetSkillEffect(true);
      // Rebuild gate: it opens when forced or when the effect array's length differs from
      // m_nOldSkillCount. Only the length is compared, so one effect swapped for another at the
      // same count does not rebuild.
      if (bForceClear || arrSkillEffect != null) {
        if (bForceClear || m_nOldSkillCount != arrSkillEffect.Length) {
          if (arrSkillEffect != null && !bForceClear) {
            // A forced rebuild leaves the count at -1, which ClearValue set. The next frame
            // therefore rebuilds once more and records the real count.
            m_nOldSkillCount = arrSkillEffect.Length;
          }
          // A forced rebuild or a non-empty array fills the list. An empty, unforced array goes to
          // the clear branch below.
          if (bForceClear || arrSkillEffect.Length > 0) {
            m_guage.m_fMaxValue = (int)m_gcOwner.chStat.GetAllHPMAX();
            if (m_arrIconStr == null) {
              m_arrIconStr = new ArrayList();
            } else {
              m_arrIconStr.Clear();
            }
            bForceClear = false;
            //switch
            m_fShowIconTime = 1.2f;
            string strSprName = string.Empty;
            // AllBuff is read by position at indices 0 to 9, so it must hold at least ten values.
            // AllBuffTurnCount gives the matching turn count at the same index.
            int[]	allbuff		=chStat.AllBuff();
            int[]	allbuffTurn	=chStat.AllBuffTurnCount(allbuff);
            int status		=allbuff[0];
            int status_bonus		=allbuff[1];
            int status_dif		=allbuff[2];
            int status_noDmg		=allbuff[3];
            int status_slip		=allbuff[4];
            int status_rogue		=allbuff[5];
            int status_FND		=allbuff[6];
            int status_nCT		=allbuff[7];
            int status_nCTD		=allbuff[8];
            int status_nCTV		=allbuff[9];

            
            //攻撃力アップアイコン 
            strSprName = string.Empty;
            // The sign picks the icon: for example, status 3 adds st0001 with allbuffTurn[0],
            // status -2 adds st0012, and 0 adds nothing. The nine blocks below follow the same
            // pattern.
            if (status > 0) {
              //restrain
              strSprName = "icon/status/st0001";
            } else if (status < 0) {
              //Fall
              strSprName = "icon/status/st0012";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=allbuffTurn[0];
              m_arrIconStr.Add(icon);
            }
            //防御力アップアイコン 
            strSprName = string.Empty;
            if (status_bonus > 0) {
              //restrain
              strSprName = "icon/status/st0002";
            } else if (status_bonus < 0) {
              //Fall
              strSprName = "icon/status/st0013";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=allbuffTurn[1];
              m_arrIconStr.Add(icon);
            }
            //ディフレクト
            strSprName = string.Empty;
            if (status_dif > 0) {
              //restrain
              strSprName = "icon/status/st0004";
            } else if (status_dif < 0) {
              //Fall
              strSprName = "icon/status/st0015";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=allbuffTurn[2];
              m_arrIconStr.Add(icon);
            }
            //ノーダメージ
            strSprName = string.Empty;
            if (status_noDmg > 0) {
              //restrain
              strSprName = "icon/status/st0005";
            } else if (status_noDmg < 0) {
              //Fall
              strSprName = "icon/status/st0016";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=allbuffTurn[3];
              m_arrIconStr.Add(icon);
            }

            //スリップ
            strSprName = string.Empty;
            if (status_slip > 0) {
              //restrain
              strSprName = "icon/status/st0006";
            } else if (status_slip < 0) {
              //Fall
              strSprName = "icon/status/st0017";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=allbuffTurn[4];
              m_arrIconStr.Add(icon);
            }
            //rogue
            strSprName = string.Empty;
            if (status_rogue > 0) {
              //restrain
              strSprName = "icon/status/st0007";
            } else if (status_rogue < 0) {
              //Fall
              strSprName = "icon/status/st0018";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=allbuffTurn[5];
              m_arrIconStr.Add(icon);
            }
            //fnd
            strSprName = string.Empty;
            if (status_FND > 0) {
              //restrain
              strSprName = "icon/status/st0003";
            } else if (status_FND < 0) {
              //Fall
              strSprName = "icon/status/st0014";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=allbuffTurn[6];
              m_arrIconStr.Add(icon);
            }
            //クリティカルレート
            strSprName = string.Empty;
            if (status_nCT > 0) {
              //restrain
              strSprName = "icon/status/st0008";
            } else if (status_nCT < 0) {
              //Fall
              strSprName = "icon/status/st0019";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=allbuffTurn[7];
              m_arrIconStr.Add(icon);
            } 
            //クリティカルダメージ
            strSprName = string.Empty;
            if (status_nCTD > 0) {
              //restrain
              strSprName = "icon/status/st0009";
            } else if (status_nCTD < 0) {
              //Fall
              strSprName = "icon/status/st0020";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=allbuffTurn[8];
              m_arrIconStr.Add(icon);
            } 
            //クリティカル無効変更
            strSprName = string.Empty;
            if (status_nCTV > 0) {
              strSprName = "icon/status/st0036";
            } else if (status_nCTV < 0) {
              strSprName = "icon/status/st0037";
            }
            if (!strSprName.Equals(string.Empty)) {
              IconStatus icon = new IconStatus();
              icon.strSprName = strSprName;
              icon.m_nNumTurn = allbuffTurn[9];
              m_arrIconStr.Add(icon);
            }
            // Flag effects come after the buffs, and each adds one icon with its GetTurnEffect
            // count. The order of these checks is the display order.
            if (chStat.IsStatus("guard")) {
              //guard
              strSprName = "icon/status/st0032";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("guard");
              m_arrIconStr.Add(icon);
            }
            if (chStat.IsStatus("immunity")) {
              //immunity
              strSprName = "icon/status/st0030";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("immunity");
              m_arrIconStr.Add(icon);
            }
            //接触ダメージ
            if (chStat.IsStatus("brutal")) {
              //brutal
              strSprName = "icon/status/st0024";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("brutal");
              m_arrIconStr.Add(icon);
            }
            //counter
            if (chStat.IsStatus("counter")) {
              strSprName = "icon/status/st0028";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("counter");
              m_arrIconStr.Add(icon);
            }
            //呪い
            if (chStat.IsStatus("curse")) {
              //curse
              strSprName = "icon/status/st0025";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("curse");
              m_arrIconStr.Add(icon);
            }
            //ドレイン
            if (chStat.IsStatus("drain",true) || chStat.IsStatus("all_drain",true)) {
              //drain
              strSprName = "icon/status/st0026";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              int nPoison	=chStat.GetTurnEffect("drain",true);
              int nBurn	=chStat.GetTurnEffect("all_drain",true);
              icon.m_nNumTurn	=nPoison;
              if (nBurn>nPoison) {
                icon.m_nNumTurn	=nBurn;
              }
              m_arrIconStr.Add(icon);
            }
            //睡眠
            if (chStat.IsStatus("sleep")) {
              strSprName = "icon/status/st0041";
              IconStatus icon = new IconStatus();
              icon.strSprName = strSprName;
              icon.m_nNumTurn = chStat.GetTurnEffect("sleep");
              m_arrIconStr.Add(icon);
            }
            if (chStat.IsStatus("auto_reincarnation")) {
              strSprName = "icon/status/st0042";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("auto_reincarnation");
              m_arrIconStr.Add(icon);
            }
            //poison
            if (chStat.IsStatus("poison")) {
              strSprName	="icon/status/st0021";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("poison");
              m_arrIconStr.Add(icon);
            }
            //burn
            if (chStat.IsStatus("burn")) {
              strSprName	="icon/status/st0022";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("burn");
              m_arrIconStr.Add(icon);
            }
            //godeyes
            if (chStat.IsStatus("godeyes")) {
              strSprName = "icon/status/st0040";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("godeyes");
              m_arrIconStr.Add(icon);
            }
            //freeze
            if (chStat.IsStatus("freeze")) {
              strSprName = "icon/status/st0038";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("freeze");
              m_arrIconStr.Add(icon);
            }
            //shock
            if (chStat.IsStatus("shock")) {
              strSprName = "icon/status/st0039";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("shock");
              m_arrIconStr.Add(icon);
            }
            //アビリティ使用不可
            if (chStat.IsStatus("silent")) {
              strSprName = "icon/status/st0023";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("silent");
              m_arrIconStr.Add(icon);
            }
            //ライフリジェネ
            if (chStat.IsStatus("regeneration")) {
              strSprName	="icon/status/st0035";
              IconStatus icon	=new IconStatus();
              icon.strSprName	=strSprName;
              icon.m_nNumTurn	=chStat.GetTurnEffect("regeneration");
              m_arrIconStr.Add(icon);
            }
            // Slots past the list are hidden. For example, two icons fill slots 0 and 1 and hide
            // slots 2 and 3; with m_nId at 1, slot 0 shows entry 1 and slot 1 shows entry 0.
            if (m_arrIconStr.Count > 0) {
              string	str	=string.Empty;
              for (int i = 0; i < m_sprStatus.Length; i++) {
                if (i	>=m_arrIconStr.Count) {
                  m_sprStatus[i].gameObject.SetActive(false);
                  continue;
                }
                int nIcon = (m_nId + i) % m_arrIconStr.Count;
                m_sprStatus[i].gameObject.SetActive(true);
                IconStatus	icon = (IconStatus)m_arrIconStr[nIcon];
                str	=icon.strSprName;
                m_sprStatus[i].sprite = (Sprite)(ABLoader.Load("icon_status", str, typeof(Sprite)));
                m_sprStatus[i].color = m_LevelBorder.color;
                if (icon.m_nNumTurn >= 9999) {
                  m_textStatusTurn[i].Text = string.Empty;
                } else {
                  m_textStatusTurn[i].Text = string.Empty + icon.m_nNumTurn;
                }
                // The label's top-left alpha is zeroed here; ChangeMatColor below then sets it to
                // the current m_alphaBar.
                Color cl1	=m_textStatusTurn[i].ColorTopLeft;
                cl1.a		=0.0f;
                m_textStatusTurn[i].ColorTopLeft			=cl1;
                m_textStatusTurn[i].gameObject.SetActive(true);
              }
            }
            // Called after a rebuild so that newly shown icons take the bar's current alpha at
            // once.
            ChangeMatColor();
          } else {
            // With no effects left, max HP is read again, the list is cleared and every icon slot
            // is hidden.
            m_guage.m_fMaxValue = (int)m_gcOwner.chStat.GetAllHPMAX();
            if (m_arrIconStr != null) {
              m_arrIconStr.Clear();
            }
            for (int i = 0; i < m_sprStatus.Length; i++) {
              m_sprStatus[i].gameObject.SetActive(false);
            }
          }
        }
      }
    }
  }
  //--------------------------------------------------
  //ミニマムサイズ
  //--------------------------------------------------
  internal void Minimize() {
  }
  //--------------------------------------------------
  //通常サイズ
  //--------------------------------------------------
  internal void Maximize() {
  }
  //--------------------------------------------------
  internal void ForceShow() {
    // Lets Update go back to its normal visibility rules on the next frame.
    bForceHide =false;
  }
  internal void ForceHide() {
    bForceHide =true;
  }
  internal void ClearValue() {
    m_nOldSkillCount	=-1;
    // Forces the next ShowStatusIcon to rebuild. With bForceClear set, the fill branch runs even
    // when GetSkillEffect returns null or an empty array, building icons from AllBuff and the
    // status flags.
    bForceClear =true;
  }
  //--------------------------------------------------
  private void HideChildren() {
    // Nothing to do once the bar is fully hidden, so materials are not touched every frame.
    if (m_alphaBar <=0.0f) {
      return;
    }
    // The fade runs at 5 alpha per second, so it goes from 1 to 0 in 0.2 s; at 60 fps each frame
    // removes about 0.083.
    m_alphaBar -= Time.deltaTime * 5.0f;
    if (m_alphaBar <= 0.0f) {
      m_alphaBar = 0.0f;
    }
    ChangeMatColor();
  }
  private void ChangeMatColor() {
    if (lChildRenderers == null) {
      // Renderers are collected once, inactive ones included, so status slots that are hidden now
      // still get their materials. Reading renderer.material gives each renderer its own material
      // instance. The list is not refreshed later.
      lChildRenderers = this.gameObject.GetComponentsInChildren<Renderer>(true);
      if (m_listMat == null) {
        m_listMat	=new List<Material>();
        foreach (Renderer renderer in lChildRenderers) {
          m_listMat.Add(renderer.material);
        }
      }
    }
    foreach(Material mat in m_listMat) {
      if (mat != null) {
        Color col = mat.color;
        col.a = m_alphaBar;
        mat.color = col;
      }
    }
    // TypogenicText labels are faded through their top-left color alpha, set apart from the
    // renderer materials above.
    foreach(TypogenicText tt in m_textStatusTurn) {
      Color cl	=tt.ColorTopLeft;
      cl.a	=m_alphaBar;
      tt.ColorTopLeft	=cl;
    }
    Color cl1	=m_level.ColorTopLeft;
    cl1.a	=m_alphaBar;
    m_level.ColorTopLeft	=cl1;
  }
  //--------------------------------------------------
  private void ShowChildren() {
    // A dead owner never fades back in.
    if (!m_gcOwner.IsAlive()) {
      return;
    }
    if (m_alphaBar >=1.0f) {
      return;
    }
    m_alphaBar += Time.deltaTime * 5.0f;
    if (m_alphaBar > 1.0f) {
      m_alphaBar = 1.0f;
    }
    ChangeMatColor();
  }
}
//--------------------------------------------------
//ステータス格納用
//--------------------------------------------------
class IconStatus {
  /// <summary>
  /// Resource path of the icon sprite.
  /// </summary>
  internal string strSprName	=string.Empty;
  /// <summary>
  /// Turns left for the effect. A value of 9999 or more shows no number.
  /// </summary>
  internal int	m_nNumTurn =0;
}
//--------------------------------------------------------
//--------------------------------------------------
//ゾーン
//--------------------------------------------------
public class GameZone {
  /// <summary>
  /// Shared by all zones. It stays null until LoadDisRevive runs, and Muskcehc then skips it.
  /// </summary>
  internal static List<string> m_lDisRevive = null;
  private GameMap[] m_Map = null;
  private string strName = string.Empty;
  public string NAME {
    get {
      return strName;
    }
  }
  //--------------------------------------------------------
  public GameZone(LitJson.JsonData jsData) {
    strName = jsData["name"].ToString();
    // If "area" is an empty string, m_Map stays null. Otherwise the areas are read as areaID_1 to
    // areaID_N, where N is the entry count, and area i gets id i+1. For example, three entries
    // read areaID_1, areaID_2 and areaID_3.
    if (!jsData["area"].Equals((LitJson.JsonData)string.Empty)) {
      int nArea = jsData["area"].Count;
      m_Map = new GameMap[nArea];
      LitJson.JsonData js_area = jsData["area"];
      for (int i = 0; i < nArea; i++) {
        m_Map[i] = new GameMap(js_area["areaID_" + (i + 1)], i + 1);
        m_Map[i].m_ownerZone = this;
      }
    }
  }
  //--------------------------------------------------------
  internal static void LoadDisRevive(LitJson.JsonData js) {
    // Each call replaces the whole list with the strings from the JSON array, in order.
    m_lDisRevive = new List<string>();
    for (int i = 0; i < js.Count; i++) {
      m_lDisRevive.Add(js[i].ToString());
    }
  }
  //--------------------------------------------------------
  public int NumMap() {
    return m_Map.Length;
  }
  public GameMap Map(int nId) {
    return m_Map[nId];
  }
  //--------------------------------------------------------
  //難易度のセーブ
  //--------------------------------------------------------
  public void LoadDifficultly() {
    // The key is PLAYERID + "_diff_" + zone name. The value holds one number per area, separated
    // by commas: "0,2,1" sets area 0 to 0, area 1 to 2 and area 2 to 1.
    if (PlayerPrefs.HasKey(GamePlay.data.Player.PLAYERID + "_diff_" + strName)) {
      string	strDifficultly	=PlayerPrefs.GetString(GamePlay.data.Player.PLAYERID + "_diff_" + strName);
      string[]	arrDif		=strDifficultly.Split(',');
      if (arrDif.Length>0) {
        // A parse error or more entries than areas stops the loop. Values already assigned stay;
        // the rest keep their current difficulty.
        try {
          for (int i=0; i<arrDif.Length; i++) {
            m_Map[i].m_nCurrentDifficult	=int.Parse(arrDif[i]);
          }
        } catch (System.Exception) {
          //何もしない
        }
      }
    }
  }
  //--------------------------------------------------
  public void SaveDifficultly() {
    string strDifficultly	=string.Empty;
    for (int i=0; i<m_Map.Length; i++) {
      // This builds a string such as "0,2,1,", and the trailing comma is removed below.
      strDifficultly	=strDifficultly + m_Map[i].m_nCurrentDifficult + ",";
    }
    strDifficultly	=strDifficultly.Remove(strDifficultly.Length-1);
    PlayerPrefs.SetString(GamePlay.data.Player.PLAYERID + "_diff_" + strName, strDifficultly);
  }
  //--------------------------------------------------------

  public List<byte> Muskcehc() {
    // Bytes are appended in a fixed order: every area's stage data, then each revive string as
    // ASCII. In .NET, ASCII encoding writes '?' for characters outside ASCII.
    List<byte> lData = new List<byte>();
    for (int i = 0; i < m_Map.Length; i++) {
      lData.AddRange(m_Map[i].Muskcehc());
    }
    if (m_lDisRevive != null) {
      for (int j = 0; j < m_lDisRevive.Count; j++) {
        byte[] array = System.Text.Encoding.ASCII.GetBytes(m_lDisRevive[j]);
        lData.AddRange(array);
      }
    }
    return lData;
  }

}
//--------------------------------------------------------
//--------------------------------------------------
//--------------------------------------------------
public class GameMap {
  public GameZone m_ownerZone = null;
  private GameStage[] m_Stage = null;
  private string m_strName = null;
  /// <summary>
  /// Titles and descriptions share the length of "title", so "desc" must have at least as many
  /// entries.
  /// </summary>
  private string[] m_strTitle = null;//エリアごとにタイトルがある
  private string[] m_strDesc = null;
  private string m_strPrefabs;
  public int m_nId = 0;
  /// <summary>
  /// Read and written by GameZone's difficulty load and save.
  /// </summary>
  public int m_nCurrentDifficult	=0;
  /// <summary>
  /// Three slots in the order normal, hard, hell. A slot stays null when its key is missing.
  /// </summary>
  private Bonus[]	m_bonus = null;
  public class Bonus {
    private int[]	 m_nStar= null;
    private int[]	 m_nTreasureID= null;
    private GiftJsonData[] m_giftState1 = null;
    private GiftJsonData[] m_giftState2 = null;
    private GiftJsonData[] m_giftState3 = null;
    //コンストラクタ
    public Bonus(LitJson.JsonData js) {
      m_nStar = new int[3];
      // Filled by the loop below; exactly three tiers, js[0] to js[2], are read.
      m_nTreasureID = new int[3]{0,1,2};
      for (int a = 0; a < 3; a++) {
        LitJson.JsonData state = js[a];
        LitJson.JsonData js_item = state["item"];
        m_nStar[a] = int.Parse(state["star"].ToString());
        m_nTreasureID[a] = int.Parse(state["t_id"].ToString());
        GiftJsonData[] gift = new GiftJsonData[js_item.Count];
        for (int j = 0; j < gift.Length; j++) {
          gift[j] = new GiftJsonData(js_item[j]);
        }
        if (a == 0) {
          m_giftState1 = gift;
        }
        if (a == 1) {
          m_giftState2 = gift;
        }
        if (a == 2) {
          m_giftState3 = gift;
        }
      }
    }
    //ボーナスプロパティ
    public int STAR(int nId) {
      return m_nStar[nId];
    }
    public int TREASUREID(int nId) {
      return m_nTreasureID[nId];
    }
    public GiftJsonData[] GIFT(int nId) {
      // Index 1 returns tier 2 and index 2 returns tier 3. Any other index, 0 included, returns
      // tier 1.
      if (nId == 1) {
        return m_giftState2;
      } else if (nId == 2) {
        return m_giftState3;
      } else {
        return m_giftState1;
      }
    }
  }
  //--------------------------------------------------------
  public GameMap(LitJson.JsonData js, int nAreaId) {
    m_strName = js["name"].ToString();
    m_strPrefabs = js["prefab"].ToString();
    int nTitle = js["title"].Count;
    m_strTitle = new string[nTitle];
    m_strDesc = new string[nTitle];
    for (int t = 0; t < m_strTitle.Length; t++) {
      m_strTitle[t] = js["title"][t].ToString();
      m_strDesc[t] = js["desc"][t].ToString();
    }

    LitJson.JsonData js_map = js["maps"];
    LitJson.JsonData js_bonus = js["bonus"];
    // Stage ids start at 1 inside each area, and the display text joins the area and stage ids;
    // for example, area 2, stage 3 gives "2 - 3".
    m_Stage	= new GameStage[js_map.Count];
    for (int i = 0; i < js_map.Count; i++) {
      m_Stage[i] = new GameStage(js_map[i]);
      this.m_nId = nAreaId;
      m_Stage[i].m_ownerMap = this;
      m_Stage[i].m_nMapId = nAreaId;
      m_Stage[i].m_nStageId = i + 1;
      m_Stage[i].m_strMapName = this.m_strName;
      m_Stage[i].m_strStageTextShow = string.Empty + "" + m_Stage[i].m_nMapId + " - " + m_Stage[i].m_nStageId;
    }
    m_bonus = new Bonus[3];
    if (GameUtil.JsonDataContainsKey(js_bonus, "normal")) {
      m_bonus[0] = new Bonus(js_bonus["normal"]);
    }
    if (GameUtil.JsonDataContainsKey(js_bonus, "hard")) {
      m_bonus[1] = new Bonus(js_bonus["hard"]);
    }
    if (GameUtil.JsonDataContainsKey(js_bonus, "hell")) {
      m_bonus[2] = new Bonus(js_bonus["hell"]);
    }
  }
  //--------------------------------------------------------
  //ステージのカウントを見るよ
  public int numStage	{
    get {
      return m_Stage.Length;
    }
  }
  //--------------------------------------------------------
  //プレファブ名を見るよ
  public string Prefab	{
    get {
      return m_strPrefabs;
    }
  }
  //--------------------------------------------------
  public List<byte>	Muskcehc() {
    List<byte> lData = new List<byte>();
    for (int i = 0; i < m_Stage.Length; i++) {
      lData.AddRange(m_Stage[i].Muskcehc());
    }
    return lData;
  }
  //--------------------------------------------------------
  //指定の難易度が全ての要素でクリアーされているかどうか
  public bool IsDifficultlyEnable(int nDiffID) {
    // True only if every stage has at least one star at that difficulty. An area with no stages
    // returns true.
    bool result = true;
    for (int i = 0; i < m_Stage.Length; i++) {
      if (m_Stage[i].GetStarEachDiff(nDiffID) <= 0) {
        result = false;
        return result;
      }
    }
    return result;
  }
  //--------------------------------------------------
  //ステージを見るよ
  public GameStage GetStage(int nId) {
    // Returns null when there are no stages or the index is past the last stage.
    if ((m_Stage.Length == 0) || (nId > m_Stage.Length - 1))
      return null;
    return m_Stage[nId];
  }
  //--------------------------------------------------
  //ボーナスを見る
  public Bonus GetBonus(int nId) {
    if (!IsHaveBonus()) {
      return null;
    }
    return m_bonus[nId];
  }
  //--------------------------------------------------
  //mapのボーナスが設定されてるかをチェック
  public bool IsHaveBonus() {
    // Only the normal slot decides, so a hard or hell slot can still be null when this returns
    // true.
    if (m_bonus[0] == null) {
      return false;
    }
    return true;
  }
  //--------------------------------------------------
  //スター数
  public int NumStarFromDifficult(int nDiff) {
    // Adds up the stars every stage has at the given difficulty.
    int iStar = 0;
    for (int i = 0; i < m_Stage.Length; i++) {
      iStar += m_Stage[i].GetStarEachDiff(nDiff);
    }
    return iStar;
  }
}
