/*
 * Feeds UnderworldGate data into a recycled GameListView. SetUnderWorldData builds the gate array
 * from JSON and lays out items. UpdateListItem then binds each visible item by its ItemId and
 * routes clicks to the action set by SetOnGateClick.
 */
using System;
using LitJson;
using UnityEngine;

public partial class GateListView : GameListView
{
    protected override void SubStart()
    {
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Recycled items whose id falls outside the data are hidden rather than removed.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
            return;

        }
        goList.gameObject.SetActive(true);
        goList.GetComponent<GateItem>().SetUnderworldGateData(m_arrUnderWorldGate[goList.ItemId]);

        // The handler reads goList.ItemId when the click happens, so it reports the item's current
        // index. m_acGateClick is called without a null check, so SetOnGateClick has to run before
        // any item is released.
        goList.GetComponent<HudInput>().SetMouseUpCallback((GameObject go) =>
        {
            m_acGateClick.Invoke(goList.ItemId);
        }
        );

        // Sharing the list's drag handler lets a drag that starts on an item scroll the list.
        goList.GetComponent<HudInput>().m_Drag = this.m_Drag;
    }

    public override GameObject GetListItem()
    {
        GameObject goItem = (GameObject)Instantiate(Resources.Load("UI/underworld/gate_item"));
        return goItem;
    }

    public override void SetLayer(int nLayer)
    {
        GameUtil.ChangeLayers(nLayer, gameObject);
        // The list and its mask sit one layer above the view, so items draw over the frame.
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("list").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
    }

    public void SetUnderWorldData(JsonData jsArea, bool bResetPos)
    {
        m_nDataCount = jsArea.Count;
        m_arrUnderWorldGate = new UnderworldGate[m_nDataCount];
        for (int i = 0; i < jsArea.Count; i++)
        {
            m_arrUnderWorldGate[i] = new UnderworldGate(jsArea[i]);
        }

        InitItem(bResetPos);
    }

    public void Refresh()
    {
        RefreshList();
    }

    public void SetOnGateClick(Action<int> acOnGateClick)
    {
        m_acGateClick = acOnGateClick;
    }
}
