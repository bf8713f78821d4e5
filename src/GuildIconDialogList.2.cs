/*
 * Grid picker for guild emblems that shows 49 items in rows of 7. SetStartUp is expected before
 * SubStart runs, because SubStart copies the old id into the current selection. Clicking an item
 * previews that emblem on guild_pic. The back button reports the chosen id and whether it changed,
 * then destroys the picker.
 */
using UnityEngine;
using LitJson;
using System;

public partial class GuildIconDialogList : GameListView 
{

    protected override void SubStart()
    {
        m_nDataCount = 49;
        m_nNumColInRow = 7;
        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.3f;
        m_nCurrentPicId = m_nOldPicId;
        transform.Find("guild_back").GetComponent<HudInput>().SetMouseUpCallback(OnBack);
        m_currentGuildIcon = transform.Find("guild_pic").GetComponent<GuildEmblem>();
        InitItem(true);
    }

    public void SetStartUp(int PicId,Action<int, bool> doneCallBack)
    {
        m_nOldPicId = PicId;
        m_actDoneCallBack = doneCallBack;
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Item ids outside 0–48 are hidden. Item ids are zero-based and emblem ids are one-based,
        // so item 0 shows emblem 1.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);

            // Each item shares the list's drag handler and reports clicks to OnIconClick.
            goList.GetComponent<HudInput>().m_Drag = m_Drag;
            goList.GetComponent<HudInput>().SetMouseUpCallback(OnIconClick);
            GuildEmblem mIcon = goList.GetComponent<GuildEmblem>();
            mIcon.m_guildIconId = goList.ItemId + 1;
            mIcon.ShowGuildIconPic();
        }

    }

    void OnBack(GameObject go)
    {
        // If the picker starts at emblem 5 and the user clicks item 4, the current id is 5 and no
        // change is reported.
        bool isChangeIcon = !(m_nOldPicId == m_nCurrentPicId);
        if(m_actDoneCallBack != null)
            m_actDoneCallBack(m_nCurrentPicId, isChangeIcon);
        Destroy(gameObject);
    }

    void OnIconClick(GameObject go)
    {
        GameListItem mGameItem = go.GetComponent<GameListItem>();
        m_nCurrentPicId = mGameItem.ItemId + 1;
        m_currentGuildIcon.m_guildIconId = m_nCurrentPicId;
        m_currentGuildIcon.ShowGuildIconPic();

    }

    public override GameObject GetListItem()
    {
        GameObject itemObj = Instantiate((GameObject)Resources.Load("icon/playerIcon/guild_pic_icon"));
        itemObj.transform.localScale = m_Drag.ItemStartScale();
        return itemObj;
    }

    public override void SetLayer(int nLayer)
    {
        GameUtil.ChangeLayers(nLayer, gameObject);
        // The root stays on nLayer while the list, mask, back button and preview move to nLayer +
        // 1.
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("list").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("guild_back").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("guild_pic").gameObject);

    }
}
