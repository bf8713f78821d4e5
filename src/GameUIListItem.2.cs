/*
 * Wraps a UI list item's RectTransform and child renderers so a list view can read and move the
 * item. The RectTransform is cached in Start, and each getter also caches it on first use, so
 * reads work even before Start has run. Position reads come in two spaces: fX and fY give world
 * position, while vPos and SetPos use the anchored position inside the parent. Vertical extent
 * comes from whichever child renderer has the tallest world-space bounds.
 */
#define MAIN_MENU
using UnityEngine;

public partial class GameUIListItem : MonoBehaviour
{
    public int ItemId { set; get; }
    void Start()
    {
        m_rctTrans = GetComponent<RectTransform>();
    }

    void Update()
    {

    }
    public float fY
	{
		get { 
            if (m_rctTrans == null)
                m_rctTrans = GetComponent<RectTransform>();
            return m_rctTrans.position.y;
        }
	}
    public float fX
    {
        get { 
            if (m_rctTrans == null)
                m_rctTrans = GetComponent<RectTransform>();
            return m_rctTrans.position.x;
        }
    }

    public Vector2 vPos
    {
        get
        {
            if (m_rctTrans == null)
                m_rctTrans = GetComponent<RectTransform>();
            return m_rctTrans.anchoredPosition;
        }
    }

    /// <summary>
    /// Uses the cached RectTransform directly, so it needs Start or one of the getters to have run
    /// first.
    /// </summary>
    public void SetPos(Vector2 vPos)
    {
        m_rctTrans.anchoredPosition = vPos;
    }

    public float GetTop()
    {
        // Picks the child renderer with the tallest bounds. The comparison is strict, so on a tie
        // the first one found wins.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        float fHeight = 0;
        Renderer renderTarget = null;
        foreach (Renderer render in renderers)
        {
            if (render.bounds.size.y > fHeight)
            {
                fHeight = render.bounds.size.y;
                renderTarget = render;
            }
        }
        if (renderTarget == null)
            return 0;
        // Adds the full renderer height to the pivot, not half of it. For example, a pivot at y 5
        // with a 2-unit renderer gives 7.
        return transform.position.y + renderTarget.bounds.size.y;
    }

    public float GetBottom()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        float fHeight = 0;
        Renderer renderTarget = null;
        foreach (Renderer render in renderers)
        {
            if (render.bounds.size.y > fHeight)
            {
                fHeight = render.bounds.size.y;
                renderTarget = render;
            }
        }
        if (renderTarget == null)
            return 0;
        // Mirrors GetTop. With a pivot at y 5 and a 2-unit renderer, this gives 3.
        return transform.position.y - renderTarget.bounds.size.y;
    }

    public float GetExtend()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        float fHeight = 0;
        Renderer renderTarget = null;
        foreach (Renderer render in renderers)
        {
            if (render.bounds.size.y > fHeight)
            {
                fHeight = render.bounds.size.y;
                renderTarget = render;
            }
        }
        if (renderTarget == null)
            return 0;
        // Returns half the tallest height, so the same 2-unit renderer gives 1. Like the other
        // two, it returns 0 when no child renders anything taller than zero.
        return renderTarget.bounds.extents.y;
    }

    public float GetHeight()
    {
        if (m_rctTrans == null)
            m_rctTrans = GetComponent<RectTransform>();
        // Rect height is in the RectTransform's local units, not world units like fY.
        return m_rctTrans.rect.height;
    }

    public float GetWidth()
    {
        if (m_rctTrans == null)
            m_rctTrans = GetComponent<RectTransform>();
        return m_rctTrans.rect.width;
    }
}
