/*
 * A list entry for a RectTransform-based list: it carries its data index and reports its position
 * and size so a list view can place and recycle it. Position comes from the RectTransform, which
 * is fetched lazily so the getters work before Start. The edge helpers instead measure the tallest
 * child renderer.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIListItem : MonoBehaviour {

    private Renderer m_bigestRW;
    private Renderer m_bigestRH;
    RectTransform m_rctTrans;

    Renderer[] arrR;

    float m_fMaxY, m_fMaxX;

    #region property
    /// <summary>
    /// Index into the list's data. A view may set it outside the data range, and then it hides the
    /// item.
    /// </summary>
    public int ItemId {
        get;
        set;
    }
    #endregion property

    // Use this for initialization
    void Start () {
        m_rctTrans = GetComponent<RectTransform>();
	}
    
	// Update is called once per frame
	void Update () {
	
	}

    public float fY {
        get {
            if (m_rctTrans == null) {
                m_rctTrans = GetComponent<RectTransform>();
            }
            return m_rctTrans.position.y;
        }
    }

    public float fX {
        get {
            if (m_rctTrans == null) {
                m_rctTrans = GetComponent<RectTransform>();
            }
            return m_rctTrans.position.x;
        }
    }

    public Vector2 vPos {
        get {
            if (m_rctTrans == null) {
                m_rctTrans = GetComponent<RectTransform>();
            }
            return m_rctTrans.anchoredPosition;
        }
    }

    /// <summary>
    /// Writes the anchored position through the cached RectTransform, so Start or one of the
    /// getters must have run first.
    /// </summary>
    public void SetPos(Vector2 vPos) {
        m_rctTrans.anchoredPosition = vPos;
    }

    /// <summary>
    /// Both edge helpers pick the child renderer with the greatest world bounds height and offset
    /// the item's y by that full height. With no renderer, or only zero-height ones, they return 0.
    /// </summary>
    public float GetTop() {
        Renderer[] allR = GetComponentsInChildren<Renderer>();
        float fExtend = 0f;
        Renderer rW = null;
        for (int i = 0; i < allR.Length; i++) {
            if (allR[i].bounds.size.y > fExtend) {
                fExtend = allR[i].bounds.size.y;
                rW = allR[i];
            }
        }
        if (rW == null) {
            return 0f;
        }
        return transform.position.y + rW.bounds.size.y;
    }

    public float GetBottom() {
        Renderer[] allR = GetComponentsInChildren<Renderer>();
        float fExtend = 0f;
        Renderer rW = null;
        for (int i = 0; i < allR.Length; i++) {
            if (allR[i].bounds.size.y > fExtend) {
                fExtend = allR[i].bounds.size.y;
                rW = allR[i];
            }
        }
        if (rW == null) {
            return 0f;
        }
        return transform.position.y - rW.bounds.size.y;
    }

    /// <summary>
    /// Returns half the tallest child renderer's height, or 0 when there is none.
    /// </summary>
    public float GetExtend() {
        Renderer[] allR = GetComponentsInChildren<Renderer>();
        float fExtend = 0f;
        Renderer rW = null;
        for (int i=0; i<allR.Length; i++) {
            if (allR[i].bounds.size.y > fExtend) {
                fExtend = allR[i].bounds.size.y;
                rW = allR[i];
            }
        }
        if (rW == null) {
            return 0f;
        }

        return rW.bounds.extents.y;
    }

    /// <summary>
    /// Height and width come from the RectTransform rect, in its local units.
    /// </summary>
    public float GetHeight() {
        if (m_rctTrans == null) {
            m_rctTrans = GetComponent<RectTransform>();
        }
        return m_rctTrans.rect.height;
    }

    public float GetWidth() {
        if (m_rctTrans == null) {
            m_rctTrans = GetComponent<RectTransform>();
        }
        return m_rctTrans.rect.width;
    }
}
