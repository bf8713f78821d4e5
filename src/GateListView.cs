/*
 * Lists underworld gates in a recycled scrolling list. SetUnderWorldData builds the gate array
 * from JSON and starts the list. UpdateListItem fills each visible row and routes its click to the
 * callback given to SetOnGateClick.
 */
using System;
using UnityEngine;

public class GateListView : GameListView
{
    private Action<int> m_acGateClick;

    private UnderworldGate[] m_arrUnderWorldGate;

    protected override void SubStart()
    {
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // Rows whose ItemId falls outside 0 to the data count minus one are hidden instead of
        // filled.
        if (goList.ItemId >= this.m_nDataCount || goList.ItemId < 0)
        {
            goList.gameObject.SetActive(false);
        }
        else
        {
            goList.gameObject.SetActive(true);
            goList.GetComponent<GateItem>().SetUnderworldGateData(this.m_arrUnderWorldGate[goList.ItemId]);
            // The handler reads goList.ItemId at click time, so a recycled row reports its current
            // item; SetOnGateClick must have run before any click.
            goList.GetComponent<HudInput>().SetMouseUpCallback(delegate (GameObject go)
            {
                this.m_acGateClick(goList.ItemId);
            });
            goList.GetComponent<HudInput>().m_Drag = this.m_Drag;
        }
    }

    public override GameObject GetListItem()
    {
        GameObject original = (GameObject)Resources.Load("UI/underworld/gate_item");
        return UnityEngine.Object.Instantiate<GameObject>(original);
    }

    public override void SetLayer(int nLayer)
    {
        GameUtil.ChangeLayers(nLayer, base.gameObject);
        // The list content and its mask sit one layer above the frame.
        GameUtil.ChangeLayers(nLayer + 1, base.transform.Find("list").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, base.transform.Find("bgFrameMask").gameObject);
    }

    public void SetUnderWorldData(LitJson.JsonData jsArea, bool bResetPos)
    {
        this.m_nDataCount = jsArea.Count;
        this.m_arrUnderWorldGate = new UnderworldGate[this.m_nDataCount];
        // Each gate loads its banner sprite while it is built here.
        for (int i = 0; i < jsArea.Count; i++)
        {
            this.m_arrUnderWorldGate[i] = new UnderworldGate(jsArea[i]);
        }
        this.InitItem(bResetPos);
    }

    public void Refresh()
    {
        this.RefreshList();
    }

    public void SetOnGateClick(Action<int> acOnGateClick)
    {
        this.m_acGateClick = acOnGateClick;
    }
}
