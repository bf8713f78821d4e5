/*
 * Library dialog spawned from a Resources prefab by ShowLibrary, which keeps it alive across scene
 * loads until Close runs the stored callback and destroys it. Start caches child objects by index,
 * then binds five tab buttons that switch the heroes and item panels and recolor the tabs through
 * UpdateUIButton, plus a back button that calls Close.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Callback signature run by Library.Close before the dialog is destroyed.
/// </summary>
public delegate void OnCloseLib();

public class Library : MonoBehaviour {

	/// <summary>
	/// Shared by all instances; Close lowers it by one each time a dialog closes.
	/// </summary>
	public static int sSortOrder = 10000;

	OnCloseLib m_pAnsClose;
	float m_fTime;
	/// <summary>
	/// Tab buttons in index order heroes, items, story, arcane, help; that index is what the tab
	/// callbacks pass to UpdateUIButton.
	/// </summary>
	List<HudInput> m_arButton;
	private GameObject member_librarydlg;
	private GameObject member_back_bt;
	private GameObject member_main_bt;
	private GameObject member_bt_heroes;
	private GameObject member_bt_items;
	private GameObject member_bt_story;
	private GameObject member_bt_arcane;
	private GameObject member_bt_help;
	private GameObject member_fadebg;
	private GameObject member_library_heroes;
	private GameObject member_library_item;
	private GameObject member_bt_equipment;
	private GameObject member_bt_usable;
	private GameObject member_bt_material;
	private GameObject member_fade;

	/// <summary>
	/// strParam is not read here; pAnsClose is stored on the new instance and called by Close.
	/// </summary>
	public static Library ShowLibrary(string strParam = "", OnCloseLib pAnsClose = null)	{
		GameObject goLibrary = (GameObject)GameObject.Instantiate(Resources.Load("UI/Library/librarydlg"));
		goLibrary.name = "Library";
		// Adding the component here means its Start runs later, before its first frame update, so
		// right after ShowLibrary returns the cached child fields are still unset.
		goLibrary.AddComponent<Library>();
		Library pLib = goLibrary.GetComponent<Library>();
		pLib.m_pAnsClose = pAnsClose;
		// Keeps the dialog when a new scene loads; it stays until Close destroys it.
		DontDestroyOnLoad(goLibrary);
		return pLib;
	}

	public void Close()	{
		sSortOrder--;
		// The callback runs before Destroy, while the dialog object still exists.
		if (m_pAnsClose != null) {
			m_pAnsClose();
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Depends on the prefab's child order: child 3 holds the five tab buttons at positions 0 to 4,
	/// and child 6 holds the equipment, usable and material buttons at positions 9 to 11, so
	/// reordering the prefab's children breaks these lookups.
	/// </summary>
	private void InitVariableUIObject(GameObject root){
		member_librarydlg = root;
		member_back_bt = root.transform.GetChild(1).gameObject;
		member_main_bt = root.transform.GetChild(3).gameObject;
		member_bt_heroes = root.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject;
		member_bt_items = root.transform.GetChild(3).gameObject.transform.GetChild(1).gameObject;
		member_bt_story = root.transform.GetChild(3).gameObject.transform.GetChild(2).gameObject;
		member_bt_arcane = root.transform.GetChild(3).gameObject.transform.GetChild(3).gameObject;
		member_bt_help = root.transform.GetChild(3).gameObject.transform.GetChild(4).gameObject;
		member_fadebg = root.transform.GetChild(4).gameObject;
		member_library_heroes = root.transform.GetChild(5).gameObject;
		member_library_item = root.transform.GetChild(6).gameObject;
		member_bt_equipment = root.transform.GetChild(6).gameObject.transform.GetChild(9).gameObject;
		member_bt_usable = root.transform.GetChild(6).gameObject.transform.GetChild(10).gameObject;
		member_bt_material = root.transform.GetChild(6).gameObject.transform.GetChild(11).gameObject;
		member_fade = root.transform.GetChild(7).gameObject;
	}

	// Use this for initialization
	void Start() {
		InitVariableUIObject(gameObject);
		member_library_heroes.SetActive (true);
		member_library_item.SetActive (false);
		m_arButton = new List<HudInput>();
		m_arButton.Add(member_bt_heroes.GetComponent<HudInput>());
		m_arButton.Add(member_bt_items.GetComponent<HudInput>());
		m_arButton.Add(member_bt_story.GetComponent<HudInput>());
		m_arButton.Add(member_bt_arcane.GetComponent<HudInput>());
		m_arButton.Add(member_bt_help.GetComponent<HudInput>());
		UpdateUIButton(0);
		member_bt_heroes.GetComponent<HudInput>().SetMouseUpCallback(delegate(GameObject pGo) {
			member_library_heroes.SetActive(true);
			member_library_item.SetActive(false);
			UpdateUIButton(0);
		});
		member_bt_items.GetComponent<HudInput>().SetMouseUpCallback (delegate(GameObject pGo) {
			member_library_heroes.SetActive(false);
			member_library_item.SetActive(true);
			UpdateUIButton(1);
		});
		// Story, arcane and help tabs hide both panels and only change the highlight.
		member_bt_story.GetComponent<HudInput>().SetMouseUpCallback (delegate(GameObject pGo) {
			member_library_heroes.SetActive(false);
			member_library_item.SetActive(false);
			UpdateUIButton(2);
		});
		member_bt_arcane.GetComponent<HudInput>().SetMouseUpCallback (delegate(GameObject pGo) {
			member_library_heroes.SetActive(false);
			member_library_item.SetActive(false);
			UpdateUIButton(3);
		});
		member_bt_help.GetComponent<HudInput>().SetMouseUpCallback (delegate(GameObject pGo) {
			member_library_heroes.SetActive(false);
			member_library_item.SetActive(false);
			UpdateUIButton(4);
		});
		member_back_bt.GetComponent<HudInput>().SetMouseUpCallback(delegate(GameObject pGo){
			Close();
		});
	}

	void FixedUpdate() {
		float fElapseTime = Time.deltaTime;
		m_fTime += fElapseTime;
	}

	// Update is called once per frame
	void Update()
	{
	}

	void UpdateUIButton(int selectedButton){
		// The selected tab turns white and every other tab gets the not-selected color; an index
		// outside 0 to 4 throws before any recoloring.
		GameUtil.UpdateBtnSelected(m_arButton[selectedButton], Color.white);
		for (int i = 0; i < m_arButton.Count; i++) {
			if (selectedButton != i) {
				GameUtil.UpdateBtnSelected(m_arButton[i], GameUtil.colorNotSelected);
			}
		}
	}

}
