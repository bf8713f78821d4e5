/*
 * Recycles a fixed pool of UI items inside a ScrollRect's content, so a long list needs only
 * enough objects to cover the viewport. Start finds the content and the limit_top and limit_bottom
 * markers, then InitItem sizes the content and lays out the pool from a template list_item. Each
 * LateUpdate compares the scrollbar value with the last frame's value. UpdateScrollingItem then
 * moves items that crossed a limit to the far end of the pool, shifting their ids by the pool
 * size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameUIListView : MonoBehaviour {
    protected int m_nNumColInRow = 1;
    protected List<GameUIListItem> m_listItemBuffer;
    protected int m_nDataCount = -1;
    protected float m_vMinPosY, m_vMaxPosY;
    RectTransform m_Content;
    /// <summary>
    /// Anchored positions of the limit markers, compared against item positions plus the content
    /// offset.
    /// </summary>
    Vector3 m_vLimitTopA, m_vLimitBottomA;

    ScrollRect m_scroll;
    float m_fMaxHeight;
    /// <summary>
    /// Scrollbar value from the previous LateUpdate; its change gives the scroll direction.
    /// </summary>
    float m_fOldScrollValue;

    float fItemHeight;

    public float m_fOffsetX = 0.05f;
    public float m_fOffsetY = 0.05f;

    // Use this for initialization
    void Start() {
        m_Content = transform.Find("Viewport/Content").GetComponent<RectTransform>();
        m_vLimitTopA = transform.Find("limit_top").GetComponent<RectTransform>().anchoredPosition3D;
        m_vLimitBottomA = transform.Find("limit_bottom").GetComponent<RectTransform>().anchoredPosition3D;

        m_scroll = GetComponent<ScrollRect>();
        m_fOldScrollValue = m_scroll.verticalScrollbar.value;

        SubStart();
    }

    protected virtual void SubStart() {
        InitItem();
    }

    /// <summary>
    /// Shows an item only when its ItemId is within 0 to m_nDataCount - 1. Overrides can add
    /// content on top of this.
    /// </summary>
    public virtual void UpdateListItem(GameUIListItem goList) {
        if (goList.ItemId >= m_nDataCount || goList.ItemId < 0) {
            goList.gameObject.SetActive(false);
        }
        else {
            goList.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Coroutine that waits frame by frame for a fixed image download. It then wraps the whole
    /// texture in a sprite with its pivot at the corner and assigns it. A null texture leaves the
    /// image unchanged.
    /// </summary>
    protected IEnumerator RealLoadImage(Image img) {
        string url = "http://www.images.example/downloads/TileLogo.png";
        WWW imageURLWWW = new WWW(url);
        while (!imageURLWWW.isDone) {
            yield return null;
        }
        if (imageURLWWW.texture != null) {
            Sprite spr = new Sprite();
            spr = Sprite.Create(imageURLWWW.texture, new Rect(0f, 0f, imageURLWWW.texture.width, imageURLWWW.texture.height), Vector2.zero);
            img.sprite = spr;
        }
        yield return null;
    }

    public virtual GameObject GetListItem() {
        GameObject go = Instantiate((GameObject)Resources.Load("UI/chat/chat_item_list"));
        return go;
    }

    /// <summary>
    /// A falling scrollbar value recycles with direction -1 and a rising one with direction 1. No
    /// change does nothing.
    /// </summary>
    void LateUpdate() {
        if (m_listItemBuffer == null) { 
            return;
        }
        if (m_scroll.verticalScrollbar.value < m_fOldScrollValue) {
            UpdateScrollingItem(-1);
        }
        else if (m_scroll.verticalScrollbar.value > m_fOldScrollValue) {
            UpdateScrollingItem(1); 
        }
        m_fOldScrollValue = m_scroll.verticalScrollbar.value;
    }

    /// <summary>
    /// An item's on-screen y is its anchored y plus the content offset. For direction 1, an item
    /// below the bottom limit jumps up by the pool span and its id drops by the pool size. This
    /// repeats until the item is above the limit, so a scroll that skips several spans in one frame
    /// is still caught. Direction -1 mirrors this against the top limit plus one item height.
    /// </summary>
    protected void UpdateScrollingItem(int nDir) {
        GameUIListItem item = null;
        for (int i = 0; i < m_listItemBuffer.Count; i++) {
            
            item = m_listItemBuffer[i];

            if (nDir == 1) {
                if (item.vPos.y + m_Content.anchoredPosition.y < m_vLimitBottomA.y) {
                    Vector3 vTemp = item.vPos;
                    do {
                        vTemp.y += m_vMinPosY;
                        item.SetPos(vTemp);

                        item.ItemId -= m_listItemBuffer.Count;
                    } while (item.vPos.y + m_Content.anchoredPosition.y < m_vLimitBottomA.y);
                    // Visibility is refreshed once, after the final id is known.
                    UpdateListItem(item);
                }
            }
            else if (nDir == -1) {
                if (item.vPos.y + m_Content.anchoredPosition.y > m_vLimitTopA.y + item.GetHeight()) {
                    Vector3 vTemp = item.vPos;
                    do {
                        vTemp.y -= m_vMinPosY;
                        item.SetPos(vTemp);

                        item.ItemId += m_listItemBuffer.Count;
                    } while (item.vPos.y + m_Content.anchoredPosition.y > m_vLimitTopA.y + item.GetHeight());
                    UpdateListItem(item);
                }
            }
        }
    }

    /// <summary>
    /// Clears the pool and, when there is data, rebuilds it. With m_nDataCount at 0 or below, the
    /// view is left empty.
    /// </summary>
    public void InitItem() {
        if (m_listItemBuffer != null) {
            for (int i = 0; i < m_listItemBuffer.Count; i++) {
                Destroy(m_listItemBuffer[i].gameObject);
            }
            m_listItemBuffer.Clear();
        }
        else {
            m_listItemBuffer = new List<GameUIListItem>();
        }

        if (m_nDataCount <= 0) {
            return;
        }

        RectTransform trans = GetComponent<RectTransform>();
        RectTransform transItem = m_Content.transform.Find("list_item").GetComponent<RectTransform>();
        fItemHeight = 0;
        float fWidth = 0;
        float fCorrectionHeight = 0;
        m_vMinPosY = 0;
        int nCountCol = 0;

        GameObject goItem = GetListItem();
        goItem.transform.parent = m_Content.transform;
        fItemHeight = goItem.GetComponent<GameUIListItem>().GetHeight();
        fWidth = goItem.GetComponent<GameUIListItem>().GetWidth();

        float fLength = GetComponent<RectTransform>().rect.height;
        // Covers the viewport height plus one item, in whole row steps. Height 500, item 100 and
        // gap 10 give ceil(600 / 110) = 6 rows.
        int nNumPossibleRow = Mathf.CeilToInt((fLength + fItemHeight) / (fItemHeight + m_fOffsetY));
        int nNumPossibleItem = nNumPossibleRow * m_nNumColInRow;
        Destroy(goItem);

        for (int i = 0; i < nNumPossibleItem; i++) {
            GameObject go = GetListItem();
            GameUIListItem item = go.GetComponent<GameUIListItem>();
            go.transform.parent = m_Content.transform;
            item.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            m_listItemBuffer.Add(item);
        }
        
        m_vMinPosY = (fItemHeight + m_fOffsetY) * nNumPossibleRow;
        // Content height is the row step times the row count, rounded up, plus one spare step. For
        // example, 7 entries in 2 columns give (7 + 1) / 2 = 4 rows, so 4 * 110 + 110 = 550.
        m_fMaxHeight = ((fItemHeight + m_fOffsetY) * ((m_nDataCount + m_nNumColInRow - 1) / m_nNumColInRow)) + (fItemHeight + m_fOffsetY);

        m_Content.sizeDelta = new Vector2(0, m_fMaxHeight);

        Vector2 vCurentBufferStart = transItem.anchoredPosition;
        Vector2 vCurrentPos = vCurentBufferStart;

        bool bGrab = false;
        int nDataFirstId = 0;

        // Walks the data over a virtual grid from the template's position to find the first entry
        // lying below the template rect's y plus one item height. The pool starts there.
        for (int i = 0; i < m_nDataCount; i++) {

            if (vCurrentPos.y < transItem.rect.y + fItemHeight && !bGrab) {
                nDataFirstId = i;
                bGrab = true;
                vCurentBufferStart = vCurrentPos;
            }

            vCurrentPos.x += fWidth + m_fOffsetX;
            nCountCol++;

            if (nCountCol > m_nNumColInRow - 1) {
                vCurrentPos.y -= fItemHeight + m_fOffsetY;
                fCorrectionHeight -= fItemHeight + m_fOffsetY;
                vCurrentPos.x = trans.anchoredPosition.x;
                nCountCol = 0;
            }
            if (i == m_nDataCount - 1 && nCountCol != 0) {
                fCorrectionHeight -= (fItemHeight + m_fOffsetY);
            }
        }
        nCountCol = 0;

        for (int i = 0; i < m_listItemBuffer.Count; i++) {
            GameUIListItem item = m_listItemBuffer[i];
            // Names are one-based pool slot numbers, not data ids.
            item.name = "" + (i + 1);

            item.GetComponent<RectTransform>().anchoredPosition = vCurentBufferStart;
            item.ItemId = nDataFirstId + i;
            UpdateListItem(item);

            vCurentBufferStart.x += fWidth + m_fOffsetX;
            nCountCol++;

            if (nCountCol > m_nNumColInRow - 1) {
                vCurentBufferStart.y -= fItemHeight + m_fOffsetY;
                vCurentBufferStart.x = transItem.anchoredPosition.x;
                nCountCol = 0;
            }
        }

        // The template only supplies the start position and is hidden once the pool is placed.
        transItem.gameObject.SetActive(false);

        m_scroll.verticalScrollbar.value = 1f;
    }

    /// <summary>
    /// Re-evaluates every item and sizes the content to the given number of rows. A second later it
    /// sets the scrollbar to 0 and recycles in direction -1.
    /// </summary>
    protected void RefreshList(int nNumRowVisible) {
        if (m_listItemBuffer == null) {
            return;
        }

        for (int i = 0; i < m_listItemBuffer.Count; i++) {
            UpdateListItem(m_listItemBuffer[i]);
        }

        float fHeight = (fItemHeight + m_fOffsetY) * nNumRowVisible;
        m_Content.sizeDelta = new Vector2(0, fHeight);

        Invoke("MoveVScrollToLast", 1f);
    }

    void MoveVScrollToLast() {
        m_scroll.verticalScrollbar.value = 0;
        UpdateScrollingItem(-1);
    }

    public virtual bool IsShow() {
        return gameObject.activeSelf;
    }

    void OnStartDrag() {
        ;
    }

    void OnEndDrag() {
        ;
    }

   
}
