/*
 * Shows three reward chests and three gauges for the current map's difficulty, based on the stars
 * earned there. UpdateBar reads the difficulty's bonus, sets each chest to claimed, claimable or
 * locked, and fills the gauges. Clicking a chest opens a claim dialog whose OnClaim callback runs
 * UpdateBar again.
 */
using UnityEngine;

public partial class AdventureTreasureBar : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if(!ABLoader.IsReady())
			return;
	}

	public void UpdateBar()
	{
		GameMap map = GamePlay.GetCurrentMap ();
		m_treasure[0] = transform.Find ("tresure_1").GetComponent<AdventureTreasure>();
		m_treasure[1] = transform.Find ("tresure_2").GetComponent<AdventureTreasure>();
		m_treasure[2] = transform.Find ("tresure_3").GetComponent<AdventureTreasure>();
		m_guage = GetComponentsInChildren<Guage> ();
		nStarCheck = map.NumStarFromDifficult (map.m_nCurrentDifficult);

		m_gameBonus = map.GetBonus(map.m_nCurrentDifficult);
		// With no bonus for this difficulty the whole bar is hidden.
		if (m_gameBonus == null) {
			gameObject.SetActive (false);
			return;
		}
		gameObject.SetActive (true);

		for( int i = 0 ; i < 3 ; ++i )
		{
			m_treasure[i].SetStar(m_gameBonus.STAR(i));
			// A claimed chest stays empty whatever the star count. With thresholds 3, 6 and 9 and
			// 7 stars, chests 0 and 1 open unless claimed, and chest 2 stays closed.
			if (GamePlay.data.Player.IsClaimedTreasure (m_gameBonus.TREASUREID (i))) {
				m_treasure[i].SetState(2);
			}else if( nStarCheck >= m_gameBonus.STAR(i) )
				m_treasure[i].SetState(1);
			else
				m_treasure[i].SetState(0);

			m_treasure[i].SetMouseUpCallback(OnButtonClick);
		}

		m_guage [0].SetValue (nStarCheck, m_gameBonus.STAR (0), 1);
		// Gauges 1 and 2 get stars and ranges measured from the previous threshold; with 3, 6, 9
		// and 7 stars, gauge 1 gets 4 of 3 and gauge 2 gets 1 of 3.
		m_guage [1].SetValue (nStarCheck - m_gameBonus.STAR (0), m_gameBonus.STAR (1) - m_gameBonus.STAR (0), 1);
		m_guage [2].SetValue (nStarCheck - m_gameBonus.STAR (1), m_gameBonus.STAR (2) - m_gameBonus.STAR (1), 1);
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnButtonClick( GameObject go )
	{
		GameObject goPowerStorage = (GameObject)Resources.Load("UI/areaMap/TreasureClaimDialog");
		goPowerStorage = Instantiate(goPowerStorage) as GameObject;
		DialogTreasureClaim ds = goPowerStorage.GetComponent<DialogTreasureClaim>();

		// The chest level comes from which chest was clicked; a click that matches none is treated
		// as level 0.
		int nChestLevel = 0;
		if (go == m_treasure [0].gameObject)
			nChestLevel = 0;
		else if (go == m_treasure [1].gameObject)
			nChestLevel = 1;
		else if (go == m_treasure [2].gameObject)
			nChestLevel = 2;
		
		ds.SetTreasureItem (m_gameBonus, nChestLevel, nStarCheck);
		ds.m_acOnClaim = OnClaim;
		// The dialog is placed under the bar's parent.
		ds.gameObject.transform.parent = transform.parent;
		
		if (m_acOnOpenTresure != null)
			m_acOnOpenTresure ();
	}

	void OnClaim()
	{
		UpdateBar ();
	}
}
