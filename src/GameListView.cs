/*
 * Shows a long list through a small pool of item objects parented to a Drag component, recycling
 * items as they leave the band between the drag's two reference areas. InitItem sizes the pool,
 * places it at the first visible data entry and sets the drag's scroll limit. LateUpdate then
 * wraps items that crossed a band edge and relabels them through UpdateListItem. Subclasses supply
 * the prefab, the content and m_nDataCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameListView : MonoBehaviour {
    internal Drag m_Drag;
    /// <summary>
    /// Columns per row: items fill left to right and wrap to a new row after this many.
    /// </summary>
    protected int m_nNumColInRow = 1;
    protected List<GameListItem> m_listItemBuffer;
    /// <summary>
    /// Number of data entries. While it stays -1, every item id is out of range, so UpdateListItem
    /// hides the whole pool.
    /// </summary>
    protected int m_nDataCount = -1;
    /// <summary>
    /// m_vMinPosY is the pool's total vertical span (rows times row step), which is the distance a
    /// recycled item jumps.
    /// </summary>
    protected float m_vMinPosY, m_vMaxPosY;

    public float m_fOffsetX = 0.05f;
    public float m_fOffsetY = 0.05f;

    /// <summary>
    /// When set, LateUpdate does no recycling, and InitItem takes the scroll limit from the first
    /// item's bottom instead of the total data height.
    /// </summary>
    public bool m_bOverFlowPrefab = false;

    public Transform m_listDrag;

    private bool m_bProcess = true;

    private bool m_bStartPending = false;

    HudInput[] m_allHudInput;

    // Use this for initialization
    void Start() {
        // Until the loader is ready, Start defers setting up the drag and the pool, and LateUpdate
        // runs it again once the loader reports ready.
        if (!ABLoader.IsReady()) {
            m_bStartPending = true;
            return;
        }
        m_bStartPending = false;
        if (m_listDrag == null) {
            m_listDrag = transform.Find("list");
        }
        m_Drag = m_listDrag.GetComponent<Drag>();
        SubStart();
	}

    protected virtual void SubStart() {
        InitItem();
    }

    /// <summary>
    /// An item is active only when its ItemId indexes real data (0 to m_nDataCount - 1). The label
    /// is the one-based id, so id 0 reads 1.
    /// </summary>
    public virtual void UpdateListItem(GameListItem goList) {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
            goList.gameObject.SetActive(false);
        }
        else {
            goList.gameObject.SetActive(true);
        }
        
        goList.GetComponentInChildren<TypogenicText>().Text = string.Format("{0}", goList.ItemId + 1);
    }

    public virtual GameObject GetListItem() {
        GameObject go = Instantiate((GameObject)Resources.Load("UI/ListItem"));
        return go;
    }

    public virtual void SetLayer(int nLayer) {
        GameUtil.ChangeLayers(nLayer, gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("list").gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
    }

    public void ChangeList(Transform tfList) {
        m_listDrag = tfList;
        m_Drag = m_listDrag.GetComponent<Drag>();
    }

    void LateUpdate() {
        if (m_bStartPending && ABLoader.IsReady()) {
            Start();
        }
        if (m_listItemBuffer == null || !m_bProcess) {
            return;
        }
        GameListItem item = null;
        for (int i = 0; i < m_listItemBuffer.Count; i++) {
            
            item = m_listItemBuffer[i];

            // Outside overflow mode, when the drag direction is negative, an item whose lower edge
            // has risen above the first reference area moves down by the pool span. Its id
            // advances by the pool size, so with 22 items id 3 becomes 25. Each item moves at most
            // one span per frame.
            if (m_Drag.m_nDragDir < 0 && !m_bOverFlowPrefab) {
                if (item.transform.position.y - item.GetHeight() / 2f > m_Drag.m_areaDragRef1.position.y) {
                    Vector3 vTemp = item.transform.position;
                    vTemp.y -= m_vMinPosY;
                    item.transform.position = vTemp;

                    item.ItemId += m_listItemBuffer.Count;
                    UpdateListItem(item);
                }
            }
            else if (m_Drag.m_nDragDir > 0 && !m_bOverFlowPrefab) {
                // This is the mirror case: an item whose upper edge has dropped below the second
                // reference moves up by the span, and its id goes back by the pool size.
                if (item.transform.position.y + item.GetHeight() / 2f < m_Drag.m_areaDragRef2.position.y) {
                    Vector3 vTemp = item.transform.position;
                    vTemp.y += m_vMinPosY;
                    item.transform.position = vTemp;

                    item.ItemId -= m_listItemBuffer.Count;
                    UpdateListItem(item);
                }
            }
        }
    }

    /// <summary>
    /// Returns the lowest bottom (nDir 0) or the highest top (nDir 1) over the pool. The search
    /// starts from 0, so the result is never above 0 for nDir 0 and never below 0 for nDir 1. Any
    /// other nDir returns 0.
    /// </summary>
    private float GetLastPosY(int nDir) {
        float fPosY = 0f;
        float fCompareY = 0f;
        if (nDir == 0) { 
            for (int i = 0; i < m_listItemBuffer.Count; i++) {
                fCompareY = m_listItemBuffer[i].GetBottom();
                if (fCompareY < fPosY) {
                    fPosY = fCompareY;
                }
            }
        }
        else if (nDir == 1) {
            for (int i = 0; i < m_listItemBuffer.Count; i++) {
                fCompareY = m_listItemBuffer[i].GetTop();
                if (fCompareY > fPosY) {
                    fPosY = fCompareY;
                }
            }
        }
        return fPosY;
    }

    public void ClearListBuffer() {
        if (m_listItemBuffer != null) {
            for (int i = 0; i < m_listItemBuffer.Count; i++) {
                Destroy(m_listItemBuffer[i].gameObject);
            }
            m_listItemBuffer.Clear();
        }
    }

    /// <summary>
    /// Rebuilds the pool and lays it out. Passing false for bSetStartPos keeps the drag where it is
    /// instead of resetting it to its start.
    /// </summary>
    public void InitItem(bool bSetStartPos = true) {
        if (m_Drag == null) {
            if (m_listDrag == null) {
                m_listDrag = transform.Find("list");
            }
            m_Drag = m_listDrag.GetComponent<Drag>();
        }
        if (bSetStartPos) {
            m_Drag.DragReady();
            m_Drag.SetStart();
        }
        if (m_listItemBuffer != null) {
            for (int i = 0; i < m_listItemBuffer.Count; i++) {
                Destroy(m_listItemBuffer[i].gameObject);
            }
            m_listItemBuffer.Clear();
        }
        else {
            m_listItemBuffer = new List<GameListItem>();
        }

        Vector3 vStart = m_Drag.ItemStartPos();
        Vector3 vMax = m_Drag.m_areaDragRef2.position;
        Vector3 vStartItem = m_Drag.vStartPos;
        vStart.z -= 0.01f;

        float fCorrectionHeight = 0;

        float fHeight = 0;
        float fWidth = 0;
        m_vMinPosY = 0;
        Vector3 vCurrentPos = vStart;
        int nCountCol = 0;

        // Dragging stays off unless the data walk below finds an entry reaching past the lower
        // reference, or overflow mode is on. With no data it stays off.
        m_Drag.bProcess = false;
        Vector3 vScale = m_Drag.ItemStartScale();
        GameObject goItem = GetListItem();
        goItem.transform.parent = m_Drag.transform;
        goItem.transform.localScale = vScale;
        fHeight = goItem.GetComponent<GameListItem>().GetHeight();
        fWidth = goItem.GetComponent<GameListItem>().GetWidth();

        float fLength = m_Drag.m_areaDragRef1.position.y - m_Drag.m_areaDragRef2.position.y;
        // Counts the rows that fit the band plus spare rows for wrapping. A band of 10 with height
        // 1 and gap 0.05 gives round(9.52 + 1.5) = 11 rows: 22 items with two columns and a span
        // of 11.55.
        int nNumPossibleRow = Mathf.RoundToInt(fLength / (fHeight + m_fOffsetY) + 1.5f);
        int nNumPossibleItem = nNumPossibleRow * m_nNumColInRow;

        Destroy(goItem);
        for (int i = 0; i < nNumPossibleItem; i++) {
            GameObject go = GetListItem();
            GameListItem item = go.GetComponent<GameListItem>();
            go.transform.parent = m_Drag.transform;
            go.transform.localScale = vScale;
            GameUtil.ChangeLayers(m_Drag.gameObject.layer, go);
            m_listItemBuffer.Add(item);
        }
        m_vMinPosY = (fHeight + m_fOffsetY) * nNumPossibleRow;

        Vector3 vCurentBufferStart = vCurrentPos;
        bool bGrab = false;
        int nDataFirstId = 0;

        // Walks every data entry over a virtual grid from the start position. It finds the first
        // entry lying below the visible start plus one item height, and it totals the content
        // height.
        for (int i = 0; i < m_nDataCount; i++) {

            if (vCurrentPos.y < vStartItem.y + fHeight && !bGrab) {
                nDataFirstId = i;
                bGrab = true;
                vCurentBufferStart = vCurrentPos;
            }

            vCurrentPos.x += fWidth + m_fOffsetX;
            nCountCol++;

            if ((vCurrentPos.y - fHeight > vMax.y || m_bOverFlowPrefab)) {
                m_Drag.bProcess = true;
            }

            // fCorrectionHeight drops one row step per full row and one more for a partial last
            // row. For example, 5 entries in 2 columns with a step of 1.05 give -3.15.
            if (nCountCol > m_nNumColInRow - 1) {
                vCurrentPos.y -= fHeight + m_fOffsetY;
                fCorrectionHeight -= fHeight + m_fOffsetY;
                vCurrentPos.x = vStart.x;
                nCountCol = 0;
            }
            if (i == m_nDataCount - 1 && nCountCol != 0) {
                fCorrectionHeight -= (fHeight + m_fOffsetY);
            }
        }
        nCountCol = 0;

        for (int i = 0; i < m_listItemBuffer.Count; i++) {

            GameListItem item = m_listItemBuffer[i];
            item.name = item.GetName() + (nDataFirstId + i);

            item.transform.position = vCurentBufferStart;
            item.ItemId = nDataFirstId + i;
            UpdateListItem(item);

            vCurentBufferStart.x = vCurentBufferStart.x + fWidth + m_fOffsetX;
            nCountCol++;

            if (nCountCol > m_nNumColInRow - 1) {
                vCurentBufferStart.y -= fHeight + m_fOffsetY;
                vCurentBufferStart.x = vStart.x;
                nCountCol = 0;
            }
        }

        m_allHudInput = GetComponentsInChildren<HudInput>();
        if (m_allHudInput != null) {
            for (int i = 0; i < m_allHudInput.Length; i++) {
                m_allHudInput[i].m_Drag = m_Drag;
            }
        }

        float fExtend = m_listItemBuffer[0].GetExtend();
        float fBottomY = m_listItemBuffer[0].GetBottom();

        // Reads the first pooled item, so the pool must not be empty here. Outside overflow mode
        // the limit is the negative content height plus half the tallest renderer's height.
        if (m_bOverFlowPrefab) {
            m_Drag.vMaxPos.y = fBottomY - m_Drag.transform.localPosition.y;
        }
        else {
            m_Drag.vMaxPos.y = fCorrectionHeight + fExtend;
        }
    }

    /// <summary>
    /// Re-runs UpdateListItem on every item, for example after the data or m_nDataCount changes,
    /// without moving anything.
    /// </summary>
    protected void RefreshList() {
        if (m_listItemBuffer == null) {
            return;
        }
        for (int i = 0; i < m_listItemBuffer.Count; i++) {
            UpdateListItem(m_listItemBuffer[i]);
        }
    }

    public virtual bool IsShow() {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Disables every HudInput under the view while a drag runs, and OnEndDrag re-enables them.
    /// Children are re-queried each time, so newly created items are included.
    /// </summary>
    void OnStartDrag() {
        m_allHudInput = GetComponentsInChildren<HudInput>();
        if (m_allHudInput != null) {
            for (int i = 0; i < m_allHudInput.Length; i++) {
                m_allHudInput[i].m_bEnable = false;
            }
        } 
    }
    
    void OnEndDrag() {
        m_allHudInput = GetComponentsInChildren<HudInput>();
        if (m_allHudInput != null) {
            for (int i = 0; i < m_allHudInput.Length; i++) {
                m_allHudInput[i].m_bEnable = true;
            }
        }
    }

    public void LockDrag() {
        m_Drag.bProcess = false;
    }

    public void UnlockDrag() {
        m_Drag.bProcess = true;
    }
}
