#define MAIN_MENU
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GameUIListView : MonoBehaviour
{
    void Start()
    {
        m_Content = transform.Find("Viewport/Content").GetComponent<RectTransform>();
        m_vLimitTopA = transform.Find("limit_top").GetComponent<RectTransform>().anchoredPosition3D;
        m_vLimitBottomA = transform.Find("limit_bottom").GetComponent<RectTransform>().anchoredPosition3D;
        
        m_scroll = GetComponent<UnityEngine.UI.ScrollRect>();
        m_fOldScrollValue = m_scroll.verticalScrollbar.value;
        SubStart();
    }

    protected virtual void SubStart()
    {
		InitItem();
    }

    public virtual void UpdateListItem(GameUIListItem goList)
    {
			if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
			{
				goList.gameObject.SetActive(false);
			}
			else
				goList.gameObject.SetActive(true);
    }

    protected IEnumerator RealLoadImage(UnityEngine.UI.Image img)
    {
        string url = "http://www.sample-host.example/downloads/plugin/TileLogo.png";
        WWW imageURLWWW = new WWW(url);
        while (!imageURLWWW.isDone)
        {
            yield return null;
        }
        if (imageURLWWW.texture != null)
        {
            Sprite tmpSprite = new Sprite();

            tmpSprite = Sprite.Create(imageURLWWW.texture,
                new Rect(0, 0, imageURLWWW.texture.width, imageURLWWW.texture.height), Vector2.zero);//建立一个Sprite

            img.sprite = tmpSprite;//把新建的Sprite赋值给当前的Image
        }
        yield return null;
    }
	#if MAIN_MENU
	public virtual GameObject GetListItem()
	{
        GameObject goItem = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("UI/chat/chat_item_list"));
        return goItem;
	}
	#endif

    void LateUpdate()
    {
        if (m_listItemBuffer == null)
            return;

        if (m_scroll.verticalScrollbar.value < m_fOldScrollValue)
        {
            UpdateScrollingItem(-1);
        }
        else if (m_scroll.verticalScrollbar.value > m_fOldScrollValue)
        {
            UpdateScrollingItem(1);
        }

        m_fOldScrollValue = m_scroll.verticalScrollbar.value;
    }

    protected void UpdateScrollingItem(int nDir)
    {
        GameUIListItem item = null;
        for (int i = 0; i < m_listItemBuffer.Count; ++i)
        {
            item = m_listItemBuffer[i];

            if (nDir == 1)
            {
                if (item.vPos.y + m_Content.anchoredPosition.y < m_vLimitBottomA.y)
                {
                    Vector3 v = (Vector3)item.vPos;
                    while (item.vPos.y + m_Content.anchoredPosition.y < m_vLimitBottomA.y)
                    {
                        v.y += m_vMinPosY;
                        item.SetPos(v);
                        item.ItemId -= m_listItemBuffer.Count;
                    }
                    UpdateListItem(item);
                }

            }
            else if (nDir == -1)
            {
                if (item.vPos.y + m_Content.anchoredPosition.y > m_vLimitTopA.y + item.GetHeight())
                {
                    Vector3 v = (Vector3)item.vPos;
                    while (item.vPos.y + m_Content.anchoredPosition.y > m_vLimitTopA.y + item.GetHeight())
                    {
                        v.y -= m_vMinPosY;
                        item.SetPos(v);
                        item.ItemId += m_listItemBuffer.Count;
                    }
                    UpdateListItem(item);
                }
            }
        }
    }

    public void InitItem()
    {
        int i = 0;

        if (m_listItemBuffer != null)
        {
            for (i = 0; i < m_listItemBuffer.Count; ++i)
                Destroy((m_listItemBuffer[i]).gameObject);
            m_listItemBuffer.Clear();
        }
        else
        {
            m_listItemBuffer = new List<GameUIListItem>();
        }
        if (m_nDataCount <= 0)
            return;

        RectTransform rctScrollView = GetComponent<RectTransform>();
        RectTransform rctStartItem = m_Content.transform.Find("list_item").GetComponent<RectTransform>();

        fItemHeight = 0f;
        float fWidth = 0f;
        m_vMinPosY = 0f;
        i = 0;

        GameObject goItem = GetListItem();
        goItem.transform.parent = m_Content.transform;

        fItemHeight = goItem.GetComponent<GameUIListItem>().GetHeight();
        fWidth = goItem.GetComponent<GameUIListItem>().GetWidth();

        float fLimitHeight = rctScrollView.rect.height;
        int nMaxRow = Mathf.RoundToInt((fLimitHeight + fItemHeight) / (fItemHeight + m_fOffsetY));
        int nMaxItem = nMaxRow * m_nNumColInRow;

        Destroy(goItem);

        for (i = 0; i < nMaxItem; ++i)
        {
            goItem = GetListItem();
            GameUIListItem itemList = goItem.GetComponent<GameUIListItem>();
            goItem.transform.parent = m_Content.transform;
            itemList.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            m_listItemBuffer.Add(itemList);
        }
        m_vMinPosY = (fItemHeight + m_fOffsetY) * (nMaxRow);
        m_fMaxHeight = (fItemHeight + m_fOffsetY) * m_nDataCount + (fItemHeight + m_fOffsetY);
        m_Content.sizeDelta = new Vector2(0, m_fMaxHeight);

        Vector2 vProcessPos = rctStartItem.anchoredPosition;
        Vector2 vPos = rctStartItem.anchoredPosition;

        bool bRef = false;
        int nItemIdNow = 0;
        for (int j = 0; j < m_nDataCount; ++j)
        {
            if (vPos.y < (rctStartItem.rect.y + fItemHeight) && !bRef)
            {
                nItemIdNow = j;
                bRef = true;
                vProcessPos = vPos;
            }
            vPos.x += fWidth + m_fOffsetX;
            i++;

            if (i > m_nNumColInRow - 1)
            {
                vPos.y -= fItemHeight + m_fOffsetY;
                vPos.x = rctScrollView.anchoredPosition.x;
                i = 0;
            }
        }
        i = 0;

        for (int j = 0; j < m_listItemBuffer.Count; ++j)
        {
            GameUIListItem item = m_listItemBuffer[j];
            item.name = "" + (j + 1);
            item.GetComponent<RectTransform>().anchoredPosition = vProcessPos;
            item.ItemId = nItemIdNow + j;
            UpdateListItem(item);
            vProcessPos.x += fWidth + m_fOffsetX;
            i++;

            if (i > m_nNumColInRow - 1)
            {
                vProcessPos.y -= fItemHeight + m_fOffsetY;
                vProcessPos.x = rctStartItem.anchoredPosition.x;
                i = 0;
            }
        }

        rctStartItem.gameObject.SetActive(false);
        m_scroll.verticalScrollbar.value = 1;
    }

    protected void RefreshList(int nNumRowVisible)
    {
        if (m_listItemBuffer == null)
            return;
        for (int i = 0; i < m_listItemBuffer.Count; ++i)
            UpdateListItem(m_listItemBuffer[i]);
        float height = (fItemHeight + m_fOffsetY) * nNumRowVisible;
        m_Content.sizeDelta = new Vector2(0, height);
        Invoke("MoveVScrollToLast", 1.0f);
    }

    void MoveVScrollToLast()
    {
        m_scroll.verticalScrollbar.value = 0;
        UpdateScrollingItem(-1);
    }

    public virtual bool IsShow()
    {
        return gameObject.activeSelf;
    }

    void OnStartDrag()
    {
    }

    void OnEndDrag()
    {
    }
}
