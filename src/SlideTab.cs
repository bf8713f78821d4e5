/*
 * A stepped slider: a draggable bar plus plus and minus buttons that move between steps 0 and
 * mMaxStep - 1. Ready must run first, since Update returns until Ready has set up the Drag. The
 * drag's scale and the step are kept in sync in both directions.
 */
using UnityEngine;

public class SlideTab : MonoBehaviour {
    HudInput m_btMinus, m_btPluss, m_bar;
    Drag mDrag;
    bool bReady = false;
    internal int mMaxStep = 10;
    private int m_nCurrentStep = 0;


    // Use this for initialization
    void Start () {
        m_btPluss = transform.Find("icon_plus").GetComponent<HudInput>();
        m_btMinus = transform.Find("icon_minus").GetComponent<HudInput>();
        m_bar = transform.Find("icon_tap").GetComponent<HudInput>();
        
    }

    internal void Ready() {
        m_btPluss = transform.Find("icon_plus").GetComponent<HudInput>();
        m_btMinus = transform.Find("icon_minus").GetComponent<HudInput>();
        m_bar = transform.Find("icon_tap").GetComponent<HudInput>();
        
        bReady = true;
        mDrag = m_bar.GetComponent<Drag>();
        mDrag.DragReady();
        // Drag travel is limited to half the bar's width, and the slider starts at scale 0.
        mDrag.vMaxPos.x = m_bar.GetWidth() / 2f;
        mDrag.acEndDrag = UpdateStep;
        mDrag.acOnDrag = UpdateStep;
        GameObject camUI = GameObject.Find("UI_Camera_2");
        if (camUI == null) {
            camUI = GameObject.FindGameObjectWithTag("ui_cam");
        }
        mDrag.mCamUI = camUI.GetComponent<Camera>();
        mDrag.SetCurrentScale(0f);
    }

    void UpdateStep() {
        // Maps the drag scale onto steps. With 10 steps, scale 0.5 gives 4.5, which
        // Mathf.RoundToInt rounds to the even 4.
        m_nCurrentStep = Mathf.RoundToInt(mDrag.GetScale() * (mMaxStep - 1));
    }
	
	// Update is called once per frame
	void Update () {
        if (mDrag == null) {
            return;
        }
	    if (m_btPluss.Up) {
            m_nCurrentStep++;
            if (m_nCurrentStep > mMaxStep - 1) {
                m_nCurrentStep = mMaxStep - 1;
            }
            // Maps the step back to an evenly spaced scale: step 3 of 10 gives 3 / 9 = 0.333.
            float fScale = ((float)m_nCurrentStep / (float)(mMaxStep - 1));
            mDrag.SetCurrentScale(fScale);
        }
        if (m_btMinus.Up) {
            m_nCurrentStep--;
            if (m_nCurrentStep < 0) {
                m_nCurrentStep = 0;
            }
            float fScale = ((float)m_nCurrentStep / (float)(mMaxStep - 1));
            mDrag.SetCurrentScale(fScale);
        }

        m_btPluss.ClearBtn();
        m_btMinus.ClearBtn();
	}

    /// <summary>
    /// Does not clamp the current step to the new range.
    /// </summary>
    public void SetMaxStep(int nMax) {
        mMaxStep = nMax;
    }

    public int GetCurrentStep() {
        return m_nCurrentStep;
    }

    public float SlideScale() {
        return mDrag.GetScale();
    }
}
