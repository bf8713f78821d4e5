/*
 * Shows star ratings by switching on some of the first six children of this object. ShowStar and
 * UpdateChar keep exactly one child active, while ShowStarEachStar activates a leading run of
 * children. SetColor tints the SpriteRenderers below this object.
 */
using UnityEngine;

public partial class StarShow : MonoBehaviour 
{
	void Awake () 
	{
	
	}
	
	void Start () 
	{
	
	}

    // Update is called once per frame
    void Update()
    {

    }

    internal void ShowStar(int nNum)
    {
        GameObject goTarget;
        int nChildCount = transform.childCount;
        // Children beyond the sixth are never touched.
        if (nChildCount > 6) nChildCount = 6;
        for (int idxStar = 0; idxStar < nChildCount; idxStar++)
        {
            goTarget = transform.GetChild(idxStar).gameObject;

            // Only child nNum-1 stays active: 3 activates child 2 alone, and 0 or anything above 6
            // hides them all.
            if ( idxStar == nNum-1 )
            {
                goTarget.SetActive(true);
            }
            else
            {
                goTarget.SetActive(false);
            }
        }
    }

    internal void ShowStarEachStar(int nNum)
    {
        GameObject goTarget;
        int nChildCount = transform.childCount;
        if (nChildCount > 6) nChildCount = 6;
        for (int idxStar = 0; idxStar < nChildCount; idxStar++)
        {
            goTarget = transform.GetChild(idxStar).gameObject;

            // nNum 4 activates children 0 to 3 and hides the rest.
            if ( idxStar < nNum)
            {
                goTarget.SetActive(true);
            }
            else 
            {
                goTarget.SetActive(false);
            }
            
        }
    }

    internal void UpdateChar(CharacterSlot cs)
    {
        GameObject goTarget;
        int nChildCount = transform.childCount;
        if (nChildCount > 6) nChildCount = 6;
        for (int idxStar = 0; idxStar < nChildCount; idxStar++)
        {
            goTarget = transform.GetChild(idxStar).gameObject;

            if ( idxStar == cs.Star - 1 )
            {
                goTarget.SetActive(true);
            }
            else
            {
                goTarget.SetActive(false);
            }
        }
    }

    internal void SetColor(Color cl)
    {
        // Without includeInactive, renderers on inactive children are skipped, so hidden stars
        // keep their old color.
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

        foreach(SpriteRenderer sprite in sprites)
        {
            sprite.color = cl;
        }
    }

    /// <summary>
    /// Unity calls OnMouseOver every frame the pointer is over the collider, so the action can run
    /// many times per hover.
    /// </summary>
    void OnMouseOver()
    {
        if (onMouseDown != null)
            onMouseDown();
    }
}
