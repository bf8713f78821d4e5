/*
 * Library screen controller that lives in a scene: once the asset loader reports ready, Start
 * looks up five tab buttons, a back button and four content panels by path, then routes every
 * button through OnBtClick. A tab click records its index and UpdateUIButton shows the matching
 * panel and recolors the tabs; the back button fades to another scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class LibraryDlg : MonoBehaviour {
	HudInput m_BtHeroes;
	HudInput m_BtItems;
	HudInput m_BtStory;
	HudInput m_BtArcane;
	HudInput m_BtHelp;
	List<HudInput> m_arButton;
	HudInput m_BtBack;
	GameObject m_libraryHero;
	GameObject m_libraryItem;
	GameObject m_libraryArcane;
	GameObject m_libraryStory;
	GameObject m_libraryHelp;
	/// <summary>
	/// Static, so the last chosen tab outlives this object and is restored the next time the
	/// screen's Start runs.
	/// </summary>
	static int m_nCurrentTap;


	void Start(){
		// If the loader is not ready, Start returns before any lookup or callback binding, and
		// Unity does not call Start again for this component.
		if (!ABLoader.IsReady ()) {
			return;
		}
		m_BtHeroes = transform.Find("main_bt/bt_heroes").GetComponent<HudInput>();
		m_BtItems = transform.Find("main_bt/bt_items").GetComponent<HudInput>();
		m_BtStory = transform.Find("main_bt/bt_story").GetComponent<HudInput>();
		m_BtArcane = transform.Find("main_bt/bt_arcane").GetComponent<HudInput>();
		m_BtHelp = transform.Find("main_bt/bt_help").GetComponent<HudInput>();
		m_BtBack = transform.Find("back_bt").GetComponent<HudInput>();
		m_arButton = new List<HudInput>();
		m_arButton.Add(m_BtHeroes);
		m_arButton.Add(m_BtItems);
		m_arButton.Add(m_BtStory);
		m_arButton.Add(m_BtArcane);
		m_arButton.Add(m_BtHelp);
		m_BtHeroes.m_bEnable = true;
		m_BtItems.m_bEnable = true;
		m_libraryHero = transform.Find("library_heroes").gameObject;
		m_libraryItem = transform.Find("library_item").gameObject;
		m_libraryArcane = transform.Find("library_arcane").gameObject;
		m_libraryStory = transform.Find("library_story").gameObject;
		m_libraryHero.SetActive(false);
		m_libraryItem.SetActive(false);
		m_libraryArcane.SetActive(false);
		m_libraryStory.SetActive(false);
		// Applies the remembered tab before callbacks are bound; on first launch the static
		// defaults to 0, the heroes tab.
		UpdateUIButton(m_nCurrentTap);

		m_BtHeroes.SetMouseUpCallback(OnBtClick);
		m_BtItems.SetMouseUpCallback(OnBtClick);
		m_BtStory.SetMouseUpCallback(OnBtClick);
		m_BtArcane.SetMouseUpCallback(OnBtClick);
		m_BtHelp.SetMouseUpCallback(OnBtClick);
		m_BtBack.SetMouseUpCallback(OnBtClick);
	}

	void Update() {
		if (!ABLoader.IsReady ()) {
			return;
		}
	}

	/// <summary>
	/// Dispatches on which button's GameObject was released; an object matching none of the six
	/// does nothing.
	/// </summary>
	void OnBtClick(GameObject go){
		if (go == m_BtHeroes.gameObject) {
			m_nCurrentTap = 0;
			UpdateUIButton (m_nCurrentTap);
		} else if (go == m_BtItems.gameObject) {
			m_nCurrentTap = 1;
			UpdateUIButton (m_nCurrentTap);
		} else if (go == m_BtStory.gameObject) {
			m_nCurrentTap = 2;
			UpdateUIButton (m_nCurrentTap);
		} else if (go == m_BtArcane.gameObject) {
			m_nCurrentTap = 3;
			UpdateUIButton (m_nCurrentTap);
		} else if (go == m_BtHelp.gameObject) {
			m_nCurrentTap = 4;
			UpdateUIButton (m_nCurrentTap);
		} else if (go == m_BtBack.gameObject) {
			// Back leaves m_nCurrentTap unchanged, so returning to this screen reopens the same
			// tab.
			SceneManage.SetNextSceneNameFade ("ScenePrepareS", false, false);
		}
	}

	/// <summary>
	/// Index 0 shows heroes, 1 items, 2 story, and both 3 and 4 show the arcane panel; the button
	/// list lookup below then requires 0 to 4.
	/// </summary>
	void UpdateUIButton(int selectedButton){
		if (selectedButton == 0) {
			m_libraryHero.SetActive(true);
			m_libraryItem.SetActive(false);
			m_libraryArcane.SetActive(false);
			m_libraryStory.SetActive(false);
		}
		else if (selectedButton == 1) {
			m_libraryHero.SetActive(false);
			m_libraryItem.SetActive(true);
			m_libraryArcane.SetActive(false);
			m_libraryStory.SetActive(false);
		}
		else if (selectedButton == 2) {
			m_libraryHero.SetActive(false);
			m_libraryItem.SetActive(false);
			m_libraryArcane.SetActive(false);
			m_libraryStory.SetActive(true);
		}
		else if (selectedButton == 3) {
			m_libraryHero.SetActive(false);
			m_libraryItem.SetActive(false);
			m_libraryArcane.SetActive(true);
			m_libraryStory.SetActive(false);
		}
		else if (selectedButton == 4) {
			m_libraryHero.SetActive(false);
			m_libraryItem.SetActive(false);
			m_libraryArcane.SetActive(true);
			m_libraryStory.SetActive(false);
		}
		GameUtil.UpdateBtnSelected(m_arButton[selectedButton], Color.white);
		for (int i = 0; i < m_arButton.Count; i++) {
			if (selectedButton != i) {
				GameUtil.UpdateBtnSelected(m_arButton[i], GameUtil.colorNotSelected);
			}
		}
	}
}
