/*
 * Measures a list entry from its child renderers. GetTop and GetBottom offset the item's y
 * position by the height of the tallest renderer, and GetExtend returns that renderer's half
 * height. GetHeight and GetWidth return the largest height and width, cached on the first call.
 */
using UnityEngine;

public class GameListItem : MonoBehaviour {
    public int          ItemId
    {
        get;
        set;
    }

    void    Start()
	{

	}

	void    Update()
	{
	}

    public virtual string GetName()
    {
        return "list_";
    }

	public float	GetTop()
	{
		Renderer[] arrR = GetComponentsInChildren<Renderer> ();
		float maxY = 0;
		Renderer rMax = null;
		foreach (Renderer r in arrR) {
			if(r.bounds.size.y > maxY)
			{
				maxY = r.bounds.size.y;
				rMax = r;
			}
		}

		// With no renderer, or only renderers of zero height, the result is 0.
		if (rMax == null)
			return 0.0f;
		
		// Adds the full height, not the half extent: at y 2 with a renderer 1.5 tall, this gives
		// 3.5.
		return transform.position.y + rMax.bounds.size.y;
	}

	public float	GetBottom()
	{
		Renderer[] arrR = GetComponentsInChildren<Renderer> ();
		float maxY = 0;
		Renderer rMax = null;
		foreach (Renderer r in arrR) {
			if(r.bounds.size.y > maxY)
			{
				maxY = r.bounds.size.y;
				rMax = r;
			}
		}

		if (rMax == null)
			return 0.0f;
		
		// Mirrors GetTop: at y 2 with a renderer 1.5 tall, this gives 0.5.
		return transform.position.y - rMax.bounds.size.y;
	}

	public float	GetExtend()
	{
		Renderer[] arrR = GetComponentsInChildren<Renderer> ();
		float maxY = 0;
		Renderer rMax = null;
		foreach (Renderer r in arrR) {
			if(r.bounds.size.y > maxY)
			{
				maxY = r.bounds.size.y;
				rMax = r;
			}
		}

		if (rMax == null)
			return 0.0f;
		
		return rMax.bounds.extents.y;
	}
	
	/// <summary>
	/// Filled on the first GetHeight or GetWidth call and never refreshed, so children added later
	/// are not measured.
	/// </summary>
	Renderer[]	arrR = null;
	float		m_fMaxY;
	float		m_fMaxX;

	public virtual float	GetHeight()
	{
		if (arrR == null) {

			arrR = GetComponentsInChildren<Renderer>();
			
			m_fMaxY = 0f;
			foreach(Renderer render in arrR)
			{
				if(render.bounds.size.y > m_fMaxY)
				{
					m_fMaxY = render.bounds.size.y;			
				}
				// m_fMaxX is not reset here but starts at 0, and this block runs only once.
				if(render.bounds.size.x > m_fMaxX)
					m_fMaxX = render.bounds.size.x;			
			}
		}

		return m_fMaxY;
	}

	public float	GetWidth()
	{
		if (arrR == null) {
			
			arrR = GetComponentsInChildren<Renderer>();

			m_fMaxY = 0;
			foreach(Renderer render in arrR) {
				if(render.bounds.size.y > m_fMaxY) {
					m_fMaxY = render.bounds.size.y;			
				}
				if(render.bounds.size.x > m_fMaxX) {
					m_fMaxX = render.bounds.size.x;			
				}
			
			}
		}
		
		return m_fMaxX;
	}
}
