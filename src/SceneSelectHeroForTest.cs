/*
 * Test scene for choosing five hero slots, five enemy slots, a map and two levels before starting
 * a battle. Selections live in static arrays and fields on SceneBattleS, so they carry over into
 * the battle scene; this class only reads and writes them and redraws the slot buttons. Clicking a
 * slot opens the shared CharSelectionForTest picker with a close callback, and that callback
 * writes the picked id into the slot remembered in m_nHeroSelect or m_nEnemySelect. OnButtonGo
 * applies the text fields and fades to SceneBattleS.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneSelectHeroForTest : SceneManage {
	CharSelectionForTest    m_charSelect;

	UnityEngine.UI.Button[] m_btHero = null;
	UnityEngine.UI.Button[] m_btEnemy = null;
	GameCharacterData[] m_gcHeroData = new GameCharacterData[5];
	GameCharacterData[] m_gcEnemyData = new GameCharacterData[5];

	/// <summary>
	/// Slot index waiting for a pick; read later by OnChangeCharacter or OnChangeEnemy when the
	/// picker closes.
	/// </summary>
	int         m_nHeroSelect = 0;
    int         m_nEnemySelect = 0;

	UnityEngine.UI.InputField ipMap;
	UnityEngine.UI.InputField ipHLV;
	UnityEngine.UI.InputField ipELV;

	public override void Start()
	{
		base.Start();
		// If asset bundles are not loaded yet, setup is skipped and every field here stays unset.
		if (!ABLoader.IsReady()) return;

		m_charSelect = gameObject.GetComponentInChildren<CharSelectionForTest>(true);
		m_charSelect.gameObject.SetActive(false);

		m_btHero = new UnityEngine.UI.Button[5];
		m_btEnemy = new UnityEngine.UI.Button[5];
		ipMap = transform.Find("Canvas/InputField").GetComponentInChildren<UnityEngine.UI.InputField>();
		ipHLV = transform.Find("Canvas/InputFieldHLV").GetComponentInChildren<UnityEngine.UI.InputField>();
		ipELV = transform.Find("Canvas/InputFieldELV").GetComponentInChildren<UnityEngine.UI.InputField>();
		for (int i = 0; i < m_btHero.Length; ++i)
		{
			// A per-iteration copy, so each listener captures its own slot; C# for-loop closures
			// over i would all see the final value 5.
			int nId = i;
			m_btHero[i] = transform.Find("Canvas/hero_group/Button_h" + (i + 1)).GetComponent<UnityEngine.UI.Button>();
			m_btEnemy[i] = transform.Find("Canvas/enemy_group/Button_h" + (i + 1)).GetComponent<UnityEngine.UI.Button>();
			m_btHero[i].onClick.AddListener(delegate () { OnHeroButton(nId); });
			m_btEnemy[i].onClick.AddListener(delegate () { OnEnemyButton(nId); });
			UpdateHeroButton(i, "he");
			UpdateHeroButton(i, "mo");

			UnityEngine.UI.Button btClose = transform.Find("Canvas/hero_close/Button_h" + (i + 1)).GetComponent<UnityEngine.UI.Button>();
			btClose.onClick.AddListener(delegate () {
				// The close button sets the slot id to 0 and redraws it; the button is blanked if
				// no character data exists for that id.
				SceneBattleS.m_heroSelected[nId] = 0;
				UpdateHeroButton(nId, "he");
			});
			UnityEngine.UI.Button btECClose = transform.Find("Canvas/enemy_close/Button_h" + (i + 1)).GetComponent<UnityEngine.UI.Button>();
			btECClose.onClick.AddListener(delegate () {
				SceneBattleS.m_EnemySelected[nId] = 0;
				UpdateHeroButton(nId, "mo");
			});
		}

		// Levels are stored zero-based and shown one-based, so a stored 0 appears as "1".
		ipHLV.text = string.Empty + (SceneBattleS.s_nHeroLV + 1);
		ipELV.text = string.Empty + (SceneBattleS.s_nEnemyLV + 1);
		SceneManage.m_bMainSceneInit = true;
	}

	/// <summary>
	/// Builds the lookup key by appending the stored numeric id to the prefix, e.g. "mo" and 4 give
	/// "mo4", then shows that character's icon and id/prefab text, or clears the button when no
	/// data is found. Any prefix other than "he" is treated as an enemy slot.
	/// </summary>
	void UpdateHeroButton(int btId, string prefix)
	{
		string strHeroId = string.Empty;
		if (prefix == "he")
		{
			strHeroId = prefix + SceneBattleS.m_heroSelected[btId];
			m_gcHeroData[btId] = HeroDataBase.CharData(strHeroId);
			if (m_gcHeroData[btId] != null)
			{
				m_btHero[btId].GetComponent<Image>().sprite = m_gcHeroData[btId].GetCharIcon();
				m_btHero[btId].GetComponentInChildren<UnityEngine.UI.Text>().text = m_gcHeroData[btId].HeroID + "\n" + m_gcHeroData[btId].Prefab;
			}
			else
			{
				m_btHero[btId].GetComponent<Image>().sprite = null;
				m_btHero[btId].GetComponentInChildren<UnityEngine.UI.Text>().text = string.Empty;
			}
		}
        else
        {
			strHeroId = prefix + SceneBattleS.m_EnemySelected[btId];
			m_gcEnemyData[btId] = HeroDataBase.CharData(strHeroId);
			if (m_gcEnemyData[btId] != null)
			{
				m_btEnemy[btId].GetComponent<Image>().sprite = m_gcEnemyData[btId].GetCharIcon();
				m_btEnemy[btId].GetComponentInChildren<UnityEngine.UI.Text>().text = m_gcEnemyData[btId].HeroID + "\n" + m_gcEnemyData[btId].Prefab;
			}
			else
			{
				m_btEnemy[btId].GetComponent<Image>().sprite = null;
				m_btEnemy[btId].GetComponentInChildren<UnityEngine.UI.Text>().text = string.Empty;
			}
		}
	}

	public void OnHeroButton(int n)
	{
		m_nHeroSelect = n;
		m_charSelect.m_acOnClose = OnChangeCharacter;
		// Hero picks open the picker with 0, enemy picks with 1; the close callback is reassigned
		// each time so the result goes to the right side.
		m_charSelect.Open(0);
	}

	public void OnEnemyButton(int n)
    {
		m_nEnemySelect = n;
		m_charSelect.m_acOnClose = OnChangeEnemy;
		m_charSelect.Open(1);
	}

	public void OnSelectCharButton(int n)
	{
		m_charSelect.gameObject.SetActive(false);
	}

	protected override void Update()
	{
		base.Update();
		if (!ABLoader.IsReady()) return;
	}

	void OnChangeCharacter(int nId)
    {
		SceneBattleS.m_heroSelected[m_nHeroSelect] = nId;
		UpdateHeroButton(m_nHeroSelect, "he");
	}

	void OnChangeEnemy(int nId)
    {
		SceneBattleS.m_EnemySelected[m_nEnemySelect] = nId;
		UpdateHeroButton(m_nEnemySelect, "mo");
	}

	/// <summary>
	/// The map field is applied only if it parses as an integer. Level fields are read one-based,
	/// stored minus one and clamped at 0: "5" stores 4, "0" or "-2" stores 0; text that doesn't
	/// parse keeps the old level. Both fields are then rewritten from the stored values, so a
	/// clamped "-2" shows as "1".
	/// </summary>
	public void OnButtonGo()
    {
		int nZone = -1;
		if (int.TryParse(ipMap.text, out nZone))
		{
			HeroDataBase.CalZoneIDMapIDStageIDFromMapID(nZone);
		}

		if (int.TryParse(ipHLV.text, out nZone))
        {
			SceneBattleS.s_nHeroLV = nZone - 1;
			if (SceneBattleS.s_nHeroLV < 0) SceneBattleS.s_nHeroLV = 0;
		}
		if(int.TryParse(ipELV.text, out nZone))
        {
			SceneBattleS.s_nEnemyLV = nZone - 1;
			if (SceneBattleS.s_nEnemyLV < 0) SceneBattleS.s_nEnemyLV = 0;
        }
		
		ipHLV.text = string.Empty + (SceneBattleS.s_nHeroLV + 1);
		ipELV.text = string.Empty + (SceneBattleS.s_nEnemyLV + 1);

		SetNextSceneNameFade("SceneBattleS", false);
	}
}
