/*
 * Lays out twelve zodiac stone bars in a grid, each built from a loaded summon_bar prefab. It
 * passes every bar its index into the shared SummonTier array. InitZodiacInfo must run first,
 * because it stores the array and the selection callback before building the items. Clicks from
 * the bars come back through OnClickZodiacStone to that callback.
 */
using System;
using UnityEngine;

public class ZodiacStoneBox : GameListView {
    HudInput m_btBack;
    GameObject m_goPromoTag;
    public ZodiacStoneBox() {
    }
    SummonTier[] m_summonTier;
    Action<int, string> m_SelectStoneCB;

    protected override void SubStart() {
        if (!ABLoader.IsReady()) {
            return; //主资源
        }
    }
    public override void UpdateListItem(GameListItem goList) {
        // Any item whose index falls outside 0 to m_nDataCount - 1 is hidden instead of filled.
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
            goList.gameObject.SetActive(false);
            return;
        }
        goList.gameObject.SetActive(true);
        goList.GetComponent<ZodiacStoneBar>().SetItem(goList.ItemId, m_summonTier);
        goList.GetComponent<ZodiacStoneBar>().SetClickCallBack(OnClickZodiacStone);
    }
    private void OnClickZodiacStone(int id, string strPrefabName) {
        if (m_SelectStoneCB != null)
            m_SelectStoneCB(id, strPrefabName);
    }
    public override GameObject GetListItem() {
        GameObject preGo = (GameObject)Instantiate(
            Resources.Load("UI/SummonItem/summon_bar"));
        return preGo;
    }
    public void InitZodiacInfo(SummonTier[] summonTier, Action<int, string> SelectStoneCB) {
        m_summonTier = summonTier;
        m_SelectStoneCB = SelectStoneCB;
        // Twelve entries in four columns make three rows. summonTier needs at least twelve
        // elements, because each bar indexes it by ItemId.
        m_nDataCount = 12;
        m_nNumColInRow = 4;

        m_fOffsetX = 0.1f;
        m_fOffsetY = 0.1f;
        InitItem(true);

        m_Drag.bProcess = true;
    }
}
