/*
 * Lists the story entries in a single column and plays an entry's cinematic when it is clicked.
 * The count is fixed at three, matching the indices that PlayMovie and LibStoryItem.SetDataShow
 * handle. Each card is built from the lib_story prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class LibStoryListView : GameListView {

    public LibStoryListView()
    {
    }

    protected override void SubStart()
    {
        m_BtSort = transform.Find("bt_sort").GetComponent<HudInput>();
        m_arButton = new List<HudInput>();

        m_BtSort.SetMouseUpCallback(OnSortClick);

        m_SortDLG = transform.Find("sort_list_hero").GetComponent<SortDialog>();
        m_SortDLG.gameObject.SetActive(false);

        m_listCanUseArcane = new List<ArcaneCardData>();

        // Three entries, ItemIds 0 to 2, are shown one per row with no vertical offset.
        m_nDataCount = 3;
        m_nCurrentItemType = ItemType.Equipment;

        m_nNumColInRow = 1;
        m_fOffsetX = .1f;
        m_fOffsetY = 0f;

        InitItem(true);
    }

    public override void UpdateListItem(GameListItem goList)
    {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);

            goList.GetComponent<LibStoryItem>().SetDataShow(goList.ItemId);
            // The click handler is attached again each time a card is refreshed.
            goList.GetComponent<HudInput>().SetMouseUpCallback( PlayMovie );
        }
    }

    private void PlayMovie( GameObject go )
    {
        // For ItemIds 0 to 2, the clip name and SceneLibrary as the return scene are written to
        // SceneMovie's static fields first, so they are in place when the fade to SceneMovie is
        // requested. Any other ItemId does nothing.
        int itemid = go.GetComponent<GameListItem>().ItemId;

        if (itemid == 0)
        {
            SceneMovie.m_strCinematicName = "intro.mp4";
            SceneMovie.m_strNextScene = "SceneLibrary";

            SceneManage.SetNextSceneNameFade("SceneMovie", false, false);
        }
        else if (itemid == 1)
        {
            SceneMovie.m_strCinematicName = "movie_6.mp4";
            SceneMovie.m_strNextScene = "SceneLibrary";
            SceneManage.SetNextSceneNameFade("SceneMovie", false, false);
        }
        else if (itemid == 2)
        {
            SceneMovie.m_strCinematicName = "movie_10.mp4";
            SceneMovie.m_strNextScene = "SceneLibrary";
            SceneManage.SetNextSceneNameFade("SceneMovie", false, false);
        }
    }

    public override GameObject GetListItem()
    {
        GameObject go;
        go = GameObject.Instantiate((GameObject)Resources.Load("UI/library/lib_story")) as GameObject;
        return go;
    }

    private void OnSortClick(GameObject go)
    {
        m_SortDLG.gameObject.SetActive(true);
    }

}
