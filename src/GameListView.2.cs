#define MAIN_MENU
using UnityEngine;
using System.Collections.Generic;

public partial class GameListView : MonoBehaviour
{
    void Start()
    {
		if (!ABLoader.IsReady ())
			return;
		
		if (m_listDrag == null)
		{
	        m_listDrag = transform.Find("list");
		}
		
        m_Drag = m_listDrag.GetComponent<Drag>();
        SubStart();
    }

    protected virtual void SubStart()
    {
		InitItem();
    }

    public virtual void UpdateListItem(GameListItem goList)
    {
			if (goList.ItemId >= m_nDataCount || goList.ItemId < 0)
			{
				goList.gameObject.SetActive(false);
			}
			else
				goList.gameObject.SetActive(true);
		//游戏模式主界面专有

			goList.GetComponentInChildren<TypogenicText>().Text = ""+(goList.ItemId+1);
    }

	#if MAIN_MENU
	public virtual GameObject GetListItem()
	{
        GameObject goItem = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("UI/ListItem"));
        return goItem;
	}
	#endif

    public virtual void SetLayer(int nLayer)
    {
        GameUtil.ChangeLayers(nLayer, gameObject);
        GameUtil.ChangeLayers(nLayer + 1, transform.Find("list").gameObject);
		GameUtil.ChangeLayers(nLayer + 1, transform.Find("bgFrameMask").gameObject);
    }

    public void ChangeList(Transform tfList)
    {
		m_listDrag = tfList;
        m_Drag = m_listDrag.GetComponent<Drag>();
    }

    void LateUpdate()
    {
        if (m_listItemBuffer == null)
            return;
		if (!m_bProcess)
			return;
        GameListItem item = null;
        for (int i = 0; i < m_listItemBuffer.Count; ++i)
        {
            item = m_listItemBuffer[i];

			if (m_Drag.m_nDragDir < 0 && !m_bOverFlowPrefab)
			{
				Vector3 vPos = item.transform.position;
				if (vPos.y - item.GetHeight()/2f > m_Drag.m_areaDragRef1.position.y)
				{
					Vector3 v = item.transform.position;
                    v.y -= m_vMinPosY;
                    item.transform.position = v;
                    item.ItemId += m_listItemBuffer.Count;
                    UpdateListItem(item);
				}
			}
			else if (m_Drag.m_nDragDir > 0 && !m_bOverFlowPrefab)
			{
				Vector3 vPos = item.transform.position;
				if (vPos.y + item.GetHeight()/2f < m_Drag.m_areaDragRef2.position.y)
				{
					Vector3 v = item.transform.position;
                    v.y += m_vMinPosY;
                    item.transform.position = v;
                    item.ItemId -= m_listItemBuffer.Count;
                    UpdateListItem(item);
				}
			}
        }
    }

    float GetLastPosY(int nDir)
    {
        float vPos = 0;
        float v = 0;
        if (nDir == 0)
        {
            for (int i = 0; i < m_listItemBuffer.Count; ++i)
            {
                v = m_listItemBuffer[i].GetBottom();
                if (v < vPos)
                    vPos = v;
            }
        }
        else if (nDir == 1)
        {
            for (int i = 0; i < m_listItemBuffer.Count; ++i)
            {
                v = m_listItemBuffer[i].GetTop();
                if (v > vPos)
                    vPos = v;

            }
        }
        return vPos;
    }

    public void ClearListBuffer()
    {
        if (m_listItemBuffer != null)
        {
            for (int i = 0; i < m_listItemBuffer.Count; ++i)
                Destroy((m_listItemBuffer[i]).gameObject);
            m_listItemBuffer.Clear();
        }
    }

    public void InitItem(bool bSetStartPos = true)
    {
		if (m_Drag == null)
		{
			if (m_listDrag == null)
			{
				m_listDrag = transform.Find("list");
			}
			m_Drag = m_listDrag.GetComponent<Drag>();
		}

		if (bSetStartPos)
		{
    	    m_Drag.DragReady();
			m_Drag.SetStart();
		}

        int i = 0;

        if (m_listItemBuffer != null)
        {
            for (i = 0; i < m_listItemBuffer.Count; ++i)
                Destroy((m_listItemBuffer[i]).gameObject);
            m_listItemBuffer.Clear();
        }
        else
        {
            m_listItemBuffer = new List<GameListItem>();
        }

        Vector3 vStartPosLimit = m_Drag.ItemStartPos();
        vStartPosLimit.z -= 0.01f;
        Vector3 vListTopLimit = m_Drag.m_areaDragRef2.position;
        Vector3 vPosRef = m_Drag.vStartPos;
        float fHeight = 0f;
        float fWidth = 0f;
        float fLineHeight = 0f;
        m_vMinPosY = 0f;
        Vector3 vPos = vStartPosLimit;
        i = 0;
        m_Drag.bProcess = false;
        Vector3 vLocalScale = m_Drag.ItemStartScale();
        GameObject goItem = GetListItem();
        goItem.transform.parent = m_Drag.transform;
        goItem.transform.localScale = vLocalScale;

        fHeight = goItem.GetComponent<GameListItem>().GetHeight();
        fWidth = goItem.GetComponent<GameListItem>().GetWidth();

        float fLimitHeight = m_Drag.m_areaDragRef1.position.y - m_Drag.m_areaDragRef2.position.y;
        int nMaxRow = Mathf.RoundToInt(fLimitHeight / (fHeight + m_fOffsetY) + 1.5f);
        int nMaxItem = nMaxRow * m_nNumColInRow;

        Destroy(goItem);
        for (i = 0; i < nMaxItem; ++i)
        {
            goItem = GetListItem();
            GameListItem itemList = goItem.GetComponent<GameListItem>();
            goItem.transform.parent = m_Drag.transform;
            goItem.transform.localScale = vLocalScale;
            GameUtil.ChangeLayers(m_Drag.gameObject.layer, goItem);

            m_listItemBuffer.Add(itemList);
        }
        m_vMinPosY = (fHeight + m_fOffsetY) * (nMaxRow);
        

        Vector3 vProcessPos = vPos;
        bool bRef = false;
        int nItemIdNow = 0;
        i = 0;
        for (int j = 0; j < m_nDataCount; ++j)
        {
            if (vPos.y < (vPosRef.y + fHeight) && !bRef)
            {
                nItemIdNow = j;
                bRef = true;
                vProcessPos = vPos;
            }
            vPos.x += fWidth + m_fOffsetX;
            i++;

            if (vPos.y - fHeight > vListTopLimit.y || m_bOverFlowPrefab)
			{
                m_Drag.bProcess = true;
			}

            if (i > m_nNumColInRow - 1)
            {
                vPos.y -= fHeight + m_fOffsetY;
                fLineHeight -= fHeight + m_fOffsetY;
                vPos.x = vStartPosLimit.x;
                i = 0;
            }
            if (j == m_nDataCount - 1 && i != 0)
            {
                fLineHeight -= fHeight + m_fOffsetY;
            }
        }
        i = 0;

        for (int j = 0; j < m_listItemBuffer.Count; ++j)
        {
            GameListItem item = m_listItemBuffer[j];
            item.name = item.GetName() + (nItemIdNow + j);
            item.transform.position = vProcessPos;
            item.ItemId = nItemIdNow + j;
            UpdateListItem(item);
            vProcessPos.x += fWidth + m_fOffsetX;
            i++;

            if (i > m_nNumColInRow - 1)
            {
                vProcessPos.y -= fHeight + m_fOffsetY;
                vProcessPos.x = vStartPosLimit.x;
                i = 0;
            }
        }

        m_allHudInput = GetComponentsInChildren<HudInput>();
        if (m_allHudInput != null)
        {
            foreach (HudInput go in m_allHudInput)
            {
                go.m_Drag = m_Drag;
            }
        }

        float fSlide = m_listItemBuffer[0].GetExtend();
        float fGoodBottomLimit = m_listItemBuffer[0].GetBottom();
        if (m_bOverFlowPrefab)
            m_Drag.vMaxPos.y = fGoodBottomLimit - m_Drag.transform.localPosition.y;
        else
            m_Drag.vMaxPos.y = fLineHeight + fSlide;
    }

    protected void RefreshList()
    {
        if (m_listItemBuffer == null)
            return;
        for (int i = 0; i < m_listItemBuffer.Count; ++i)
            UpdateListItem(m_listItemBuffer[i]);
    }

    public virtual bool IsShow()
    {
        return gameObject.activeSelf;
    }

    void OnStartDrag()
    {
        m_allHudInput = GetComponentsInChildren<HudInput>();
        if (m_allHudInput != null)
        {
            foreach (HudInput go in m_allHudInput)
            {
                go.m_bEnable = false;
            }
        }
    }

    void OnEndDrag()
    {
        m_allHudInput = GetComponentsInChildren<HudInput>();
        if (m_allHudInput != null)
        {
            foreach (HudInput go in m_allHudInput)
            {
                go.m_bEnable = true;
            }
        }
    }

    public void LockDrag()
    {
        m_Drag.bProcess = false;
    }

    public void UnlockDrag()
    {
        m_Drag.bProcess = true;
    }
}
