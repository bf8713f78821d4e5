/*
 * Test setup screen that fills five hero slots and five enemy slots, reads a map number and two
 * levels, then loads SceneBattleS. Slot choices are kept in the static arrays
 * SceneBattleS.m_heroSelected and m_EnemySelected, not in this object. Each slot button opens the
 * shared CharSelectionForTest picker and records which slot is being edited. The picker's close
 * callback then writes the chosen id into that slot. UpdateHeroButton redraws a slot from
 * HeroDataBase using a "he" or "mo" prefix plus the stored number.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneSelectHeroForTest : SceneManage {

	private Button[] m_btHero;
	private Button[] m_btEnemy;
	private int m_nHeroSelect;
	private int m_nEnemySelect;
	private CharSelectionForTest m_charSelect;

	private GameCharacterData[] m_gcHeroData;
	private GameCharacterData[] m_gcEnemyData;

	private InputField ipMap, ipHLV, ipELV;

	/// <summary>
	/// Holds the looked-up data for the five slot buttons on each side, indexed the same way as
	/// m_btHero and m_btEnemy.
	/// </summary>
	public SceneSelectHeroForTest(){
		m_gcHeroData = new GameCharacterData[5];
		m_gcEnemyData = new GameCharacterData[5];
	}

	public override void Start () {
		base.Start();

		// When bundles are not ready, nothing below runs, so the buttons stay unbound and the
		// arrays stay null.
		if(!ABLoader.IsReady())return;

		m_charSelect = GetComponentInChildren<CharSelectionForTest>(true);
		m_charSelect.gameObject.SetActive(false);

		m_btHero = new Button[5];
		m_btEnemy = new Button[5];

		ipMap = transform.Find("Canvas/InputField").GetComponentInChildren<InputField>();
		ipHLV = transform.Find("Canvas/InputFieldHLV").GetComponentInChildren<InputField>();
		ipELV = transform.Find("Canvas/InputFieldELV").GetComponentInChildren<InputField>();

		for(int i=0;i<m_btHero.Length;i++){
			// Copies i into nId so that each lambda keeps its own slot index. The lambdas
			// capturing the loop variable directly would all see its final value, 5.
			int nId = i;
			m_btHero[i] = transform.Find("Canvas/hero_group/Button_h" + (i+1)).GetComponent<Button>();
			m_btEnemy[i] = transform.Find("Canvas/enemy_group/Button_h" + (i+1)).GetComponent<Button>();

			m_btHero[i].onClick.AddListener(()=>{ OnHeroButton(nId);});
			m_btEnemy[i].onClick.AddListener(()=>{ OnEnemyButton(nId);});

			// Both calls index m_btHero and m_btEnemy at i, so they must run after both buttons
			// for this index are assigned.
			UpdateHeroButton(i,"he");
			UpdateHeroButton(i,"mo");

			Button btclear;

			// A clear button writes 0 into its slot and redraws it from the lookup of "he0" or
			// "mo0".
			btclear = transform.Find("Canvas/hero_close/Button_h" + (i+1)).GetComponent<Button>();
			btclear.onClick.AddListener(()=>{ 
				SceneBattleS.m_heroSelected[nId] = 0;
				UpdateHeroButton(nId, "he");
			});

			btclear = transform.Find("Canvas/enemy_close/Button_h" + (i+1)).GetComponent<Button>();
			btclear.onClick.AddListener(()=>{ 
				SceneBattleS.m_EnemySelected[nId] = 0;
				UpdateHeroButton(nId, "mo");
			});
		}

		// Levels are stored zero-based and shown one-based, so s_nHeroLV 0 appears as "1".
		ipHLV.text = "" + (SceneBattleS.s_nHeroLV+1);
		ipELV.text = "" + (SceneBattleS.s_nEnemyLV+1);

	}

	/// <summary>
	/// The prefix "he" selects the hero row, and any other prefix takes the enemy branch. For
	/// example, m_heroSelected[2] = 7 looks up "he7". A null lookup clears the slot's sprite and
	/// label.
	/// </summary>
	private void UpdateHeroButton(int btId, string prefix){
		string strID = string.Empty;

		if (prefix == "he") {
			strID = prefix + SceneBattleS.m_heroSelected[btId];
			m_gcHeroData[btId] = HeroDataBase.CharData(strID);

			if (m_gcHeroData [btId] != null) {
				m_btHero [btId].GetComponent<Image> ().sprite = m_gcHeroData [btId].GetCharIcon ();
				m_btHero [btId].GetComponentInChildren<Text> ().text = m_gcHeroData [btId].HeroID + "\n" +
					m_gcHeroData [btId].Prefab;
			} else {
				m_btHero [btId].GetComponent<Image> ().sprite = null;
				m_btHero [btId].GetComponentInChildren<Text> ().text = string.Empty;
			}
		} else {
			strID = prefix + SceneBattleS.m_EnemySelected[btId];
			m_gcEnemyData[btId] = HeroDataBase.CharData(strID);

			if (m_gcEnemyData [btId] != null) {
				m_btEnemy [btId].GetComponent<Image> ().sprite = m_gcEnemyData [btId].GetCharIcon ();
				m_btEnemy [btId].GetComponentInChildren<Text> ().text = m_gcEnemyData [btId].HeroID + "\n" +
					m_gcEnemyData [btId].Prefab;
			} else {
				m_btEnemy [btId].GetComponent<Image> ().sprite = null;
				m_btEnemy [btId].GetComponentInChildren<Text> ().text = string.Empty;
			}
		}
	}

	/// <summary>
	/// The picker's callback receives only a character id, so the slot index is stored here for
	/// OnChangeCharacter to use.
	/// </summary>
	public void OnHeroButton(int n){
		m_nHeroSelect =  n;
		m_charSelect.m_acOnClose = OnChangeCharacter;
		m_charSelect.Open(0);
	}
	public void OnEnemyButton(int n)
	{
		m_nEnemySelect = n;
		m_charSelect.m_acOnClose = OnChangeEnemy;
		m_charSelect.Open(1);
	}

	public void OnSelectCharButton(int n){
		m_charSelect.gameObject.SetActive(false);
	}

	protected override void Update () {
		base.Update ();

		if(!ABLoader.IsReady())return;
	}

	/// <summary>
	/// Writes into the slot recorded by OnHeroButton, then refreshes only that button.
	/// </summary>
	private void OnChangeCharacter(int nId){
		SceneBattleS.m_heroSelected[m_nHeroSelect] = nId;
		UpdateHeroButton(m_nHeroSelect, "he");
	}

	private void OnChangeEnemy(int nId){
		SceneBattleS.m_EnemySelected[m_nEnemySelect] = nId;
		UpdateHeroButton(m_nEnemySelect, "mo");
	}

	/// <summary>
	/// Each field is applied only if it parses. A level typed as "3" is stored as 2, and "0" or a
	/// negative value is clamped to 0. The fields are then rewritten so that a clamped value shows
	/// as "1".
	/// </summary>
	public void OnButtonGo(){
		int v=-1;
		if(int.TryParse(ipMap.text, out v)){
			HeroDataBase.CalZoneIDMapIDStageIDFromMapID(v);
		}
		if(int.TryParse(ipHLV.text, out v)){
			SceneBattleS.s_nHeroLV = v - 1;
			if(SceneBattleS.s_nHeroLV < 0)
				SceneBattleS.s_nHeroLV = 0;
		}
		if(int.TryParse(ipELV.text, out v)){
			SceneBattleS.s_nEnemyLV = v - 1;
			if(SceneBattleS.s_nEnemyLV < 0)
				SceneBattleS.s_nEnemyLV = 0;
		}
		ipHLV.text = "" + (SceneBattleS.s_nHeroLV+1);
		ipELV.text = "" + (SceneBattleS.s_nEnemyLV+1);

		SceneManage.SetNextSceneNameFade("SceneBattleS",false);
	}
}
