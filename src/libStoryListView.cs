/*
 * Single-column list of three story entries built from the lib_story prefab, where LibStoryItem
 * fills each row and clicking a row plays its cinematic in the movie scene and then returns to the
 * library scene. A sort button opens a sort dialog that starts hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class LibStoryListView : GameListView {

	enum ItemType{
		Equipment,
		Usable,
		Material
	};

	SortDialog m_SortDLG;
	HudInput m_BtSort;
	ItemType m_nCurrentItemType;
	List<ArcaneCardData> m_listCanUseArcane;
	List<HudInput> m_arButton;

	protected override void SubStart () {
		m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
		m_arButton = new List<HudInput>();
		m_BtSort.SetMouseUpCallback(OnSortClick);
		m_SortDLG = transform.Find("sort_list_hero").GetComponent<SortDialog>();
		m_SortDLG.gameObject.SetActive(false);

		m_listCanUseArcane=new List<ArcaneCardData>();

		// Three rows, ids 0 to 2, matching the three story pictures and unlock checks in
		// LibStoryItem.
		m_nDataCount = 3;
		m_nCurrentItemType = ItemType.Equipment;
		m_nNumColInRow = 1;
		m_fOffsetX = 0.1f;
		m_fOffsetY = 0.0f;

		InitItem (true);
	}

	public override void UpdateListItem (GameListItem goList){
		// Ids outside 0 to m_nDataCount - 1 are hidden instead of filled.
		if (goList.ItemId < m_nDataCount && 0 <= goList.ItemId) {
			goList.gameObject.SetActive(true);
			goList.GetComponent<LibStoryItem>().SetDataShow(goList.ItemId);
			goList.GetComponent<HudInput>().SetMouseUpCallback(PlayMovie);
		}
		else {
			goList.gameObject.SetActive(false);
		}
	}

	void PlayMovie(GameObject go){
		int nId = go.GetComponent<GameListItem> ().ItemId;
		// Ids 0, 1 and 2 map to three clips; other ids leave the scene unchanged.
		if (nId == 0) {
			SceneMovie.m_strCinematicName = "intro.mp4";
			SceneMovie.m_strNextScene = "SceneLibrary";
			SceneManage.SetNextSceneNameFade ("SceneMovie", false, false);
		} else if (nId == 1) {
			SceneMovie.m_strCinematicName = "movie_6.mp4";
			SceneMovie.m_strNextScene = "SceneLibrary";
			SceneManage.SetNextSceneNameFade ("SceneMovie", false, false);
		} else if (nId == 2) {
			SceneMovie.m_strCinematicName = "movie_10.mp4";
			SceneMovie.m_strNextScene = "SceneLibrary";
			SceneManage.SetNextSceneNameFade ("SceneMovie", false, false);
		}
	}

	public override GameObject GetListItem () {
		GameObject go = (GameObject)GameObject.Instantiate (Resources.Load ("UI/library/lib_story"));
		return go;
	}

	void OnSortClick(GameObject go){
		m_SortDLG.gameObject.SetActive (true);
	}
}
