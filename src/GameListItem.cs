/*
 * A list entry with an id and a Drag reference that measures itself from all renderers beneath it.
 * GetTop, GetBottom and GetExtend rescan the renderers on every call and use the one with the
 * largest bounds height; they return 0 when none is taller than zero. GetHeight and GetWidth share
 * one cache. Whichever runs first collects the renderers and the largest height and width. Later
 * calls return those stored values without rescanning, so size changes after that first call are
 * not reflected.
 */
using UnityEngine;

public class GameListItem : MonoBehaviour
{
    public int ItemId { get; set; }
    internal Drag m_Drag = null;

    void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    private Renderer m_bigestRW = null;
    private Renderer m_bigestRH = null;

    private Renderer[] arrR = null;
    private float		m_fMaxY = 0;
    private float		m_fMaxX = 0;


    /// <summary>
    /// Virtual so that subclasses can return their own name.
    /// </summary>
    public virtual string GetName()
    {
        return "list_";
    }

    public float GetTop()
    {
        Renderer[] arrRenderer = this.GetComponentsInChildren<Renderer>();

        float fMaxY = 0;
        Renderer	showR = null;

        foreach (var r in arrRenderer)
        {
            if (r.bounds.size.y > fMaxY)
            {
                fMaxY = r.bounds.size.y;
                showR = r;
            }
        }

        if (showR == null)
            return 0;

        // Adds the tallest renderer's full height, not its half extent. With position y 2 and
        // height 1.5, the result is 3.5.
        return this.transform.position.y + showR.bounds.size.y;
    }

    public float GetBottom()
    {
        Renderer[] arrRenderer = this.GetComponentsInChildren<Renderer>();

        float fMaxY = 0;
        Renderer showR = null;

        foreach (var r in arrRenderer)
        {
            if (r.bounds.size.y > fMaxY)
            {
                fMaxY = r.bounds.size.y;
                showR = r;
            }
        }

        if (showR == null)
            return 0;

        // Mirrors GetTop: with position y 2 and height 1.5, the result is 0.5.
        return this.transform.position.y - showR.bounds.size.y;
    }

    public float GetExtend()
    {
        Renderer[] arrRenderer = this.GetComponentsInChildren<Renderer>();

        float fMaxY = 0;
        Renderer showR = null;

        foreach (var r in arrRenderer)
        {
            if (r.bounds.size.y > fMaxY)
            {
                fMaxY = r.bounds.size.y;
                showR = r;
            }
        }

        if (showR == null)
            return 0;

        // Half the tallest renderer's height, independent of the item's position.
        return showR.bounds.extents.y;
    }

    public virtual float GetHeight()
    {
        // A null arrR means nothing has been measured yet; once it is filled, neither size is
        // recomputed.
        if(arrR == null)
        {
            arrR = this.GetComponentsInChildren<Renderer>();

            m_fMaxY = 0;

            foreach (var r in arrR)
            {
                if (r.bounds.size.y > m_fMaxY)
                    m_fMaxY = r.bounds.size.y;
                if (r.bounds.size.x > m_fMaxX)
                    m_fMaxX = r.bounds.size.x;
            }
        }

        return m_fMaxY;
    }

    public float GetWidth()
    {
        if (arrR == null)
        {
            arrR = this.GetComponentsInChildren<Renderer>();

            m_fMaxY = 0;

            foreach (var r in arrR)
            {
                if (r.bounds.size.y > m_fMaxY)
                    m_fMaxY = r.bounds.size.y;
                if (r.bounds.size.x > m_fMaxX)
                    m_fMaxX = r.bounds.size.x;
            }
        }

        return m_fMaxX;
    }

}
