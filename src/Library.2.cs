/*
 * Builds the library dialog from a prefab at runtime and runs its top tabs. ShowLibrary
 * instantiates the prefab, attaches this component and keeps the object alive across scene loads.
 * Unity later calls Start, which binds UI objects by child position and wires the tab buttons. The
 * heroes and items tabs swap the two content panels, while story, arcane and help hide both. The
 * back button calls Close.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void OnCloseLib();

public partial class Library : MonoBehaviour
{
    /// <summary>
    /// A static counter shared by all Library instances. It starts at 10000, and Close lowers it by
    /// one.
    /// </summary>
    public static int sSortOrder = 10000;

    public static Library  ShowLibrary(string strParam = "", OnCloseLib pAnsClose = null)
    {
        GameObject goPrefab = (GameObject)Instantiate(Resources.Load("UI/Library/librarydlg"));
        goPrefab.name = "Library";
        
        // Because the component is added here, its Start runs later, after the close callback
        // below has been stored.
        goPrefab.AddComponent<Library>();
        var pLib = goPrefab.GetComponent<Library>();
        pLib.m_pAnsClose = pAnsClose;
        // DontDestroyOnLoad keeps the dialog through scene changes, so it stays until Close
        // destroys it.
        DontDestroyOnLoad(goPrefab);
        
        return pLib;
    }
    
    public void Close()
    {
        --sSortOrder;
        Destroy(this.gameObject);
    }
    
    /// <summary>
    /// Objects are found by sibling index, not by name, so the prefab's child order is a contract.
    /// Child 3 holds the five tab buttons in the order heroes, items, story, arcane, help. Child 6,
    /// the item panel, holds the equipment, usable and material buttons at indices 9 to 11.
    /// Reordering the children changes these bindings or throws out of range.
    /// </summary>
    void InitVariableUIObject( GameObject root )
    {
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
    
    void Start()
    {
        InitVariableUIObject(this.gameObject);

        member_library_heroes.SetActive(true);
        member_library_item.SetActive(false);

        // The order of this list defines the indices that UpdateUIButton and the callbacks below
        // use, from 0 for heroes to 4 for help.
        m_arButton = new List<HudInput>();
        m_arButton.Add(member_bt_heroes.GetComponent<HudInput>());
        m_arButton.Add(member_bt_items.GetComponent<HudInput>());
        m_arButton.Add(member_bt_story.GetComponent<HudInput>());
        m_arButton.Add(member_bt_arcane.GetComponent<HudInput>());
        m_arButton.Add(member_bt_help.GetComponent<HudInput>());

        UpdateUIButton(0);

        member_bt_heroes.GetComponent<HudInput>().SetMouseUpCallback(delegate(GameObject pGo)
                                                                     {
                                                                         member_library_heroes.SetActive(true);
                                                                         member_library_item.SetActive(false);
                                                                         UpdateUIButton(0);
                                                                     }
            );
        
        member_bt_items.GetComponent<HudInput>().SetMouseUpCallback(delegate(GameObject pGo)
                                                                    {
                                                                        member_library_heroes.SetActive(false);
                                                                        member_library_item.SetActive(true);
                                                                        UpdateUIButton(1);
                                                                    }
            );
        
        // Story, arcane and help hide both content panels and only move the highlight.
        member_bt_story.GetComponent<HudInput>().SetMouseUpCallback(delegate(GameObject pGo)
                                                                    {
                                                                        member_library_heroes.SetActive(false);
                                                                        member_library_item.SetActive(false);
                                                                        UpdateUIButton(2);
                                                                    }
            );
        
        member_bt_arcane.GetComponent<HudInput>().SetMouseUpCallback(delegate(GameObject pGo)
                                                                     {
                                                                         member_library_heroes.SetActive(false);
                                                                         member_library_item.SetActive(false);
                                                                         UpdateUIButton(3);
                                                                     }
            );
        
        member_bt_help.GetComponent<HudInput>().SetMouseUpCallback(delegate(GameObject pGo)
                                                                   {
                                                                       member_library_heroes.SetActive(false);
                                                                       member_library_item.SetActive(false);
                                                                       UpdateUIButton(4);
                                                                   }
            );
        
        member_back_bt.GetComponent<HudInput>().SetMouseUpCallback(delegate(GameObject pGo)
                                                                   {
                                                                       Close();
                                                                   }
            );
    }
    
    void FixedUpdate()
    {
        // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so m_fTime grows
        // by that amount on each physics step.
        float fTime = Time.deltaTime;
        m_fTime += fTime;
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
    
    private void UpdateUIButton(int selectedButton)
    {
        // The selected tab is drawn white and every other tab with GameUtil.colorNotSelected. An
        // index outside 0 to 4 throws before any button changes.
        GameUtil.UpdateBtnSelected(m_arButton[selectedButton], Color.white);
        
        for (int i = 0; i < m_arButton.Count; i++)
        {
            if (selectedButton != i)
            {
                GameUtil.UpdateBtnSelected(m_arButton[i], GameUtil.colorNotSelected);
            }
        }
    }
}
