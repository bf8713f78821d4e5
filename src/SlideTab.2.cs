/*
 * Drives a stepped slider made of a draggable bar and plus and minus buttons. Ready must be called
 * first, because Update does nothing while mDrag is null. Steps run from 0 to mMaxStep-1. Step and
 * drag scale stay in sync in both directions.
 */
using UnityEngine;

public partial class SlideTab : MonoBehaviour
{
    void Start()
    {
        m_btPluss = transform.Find("icon_plus").GetComponent<HudInput>();
        m_btMinus = transform.Find("icon_minus").GetComponent<HudInput>();
        m_bar = transform.Find("icon_tap").GetComponent<HudInput>();
    }

    internal void Ready()
    {
        // Looks the buttons up again so Ready works even if it is called before Start.
        m_btPluss = transform.Find("icon_plus").GetComponent<HudInput>();
        m_btMinus = transform.Find("icon_minus").GetComponent<HudInput>();
        m_bar = transform.Find("icon_tap").GetComponent<HudInput>();
        bReady = true;
        mDrag = m_bar.GetComponent<Drag>();
        mDrag.DragReady();
        // Sets the drag range to half the bar's width.
        mDrag.vMaxPos.x = m_bar.GetWidth() / 2;
		mDrag.acEndDrag = UpdateStep;
		mDrag.acOnDrag = UpdateStep;
        // Prefers the object named "UI_Camera_2" and falls back to the "ui_cam" tag.
        GameObject go = GameObject.Find("UI_Camera_2");
        if (go == null)
            go = GameObject.FindGameObjectWithTag("ui_cam");

        mDrag.mCamUI = go.GetComponent<Camera>();
        mDrag.SetCurrentScale( 0f );
    }

    void UpdateStep()
    {
        // Rounds the 0–1 drag scale to a step. With mMaxStep 5, a scale of 0.6 gives 2.4, which
        // rounds to 2.
        m_nCurrentStep = Mathf.RoundToInt(mDrag.GetScale() * (mMaxStep-1));
    }
	
	void Update () 
    {
        if (mDrag == null)
            return;

		if(m_btPluss.Up) {
            m_nCurrentStep++;

			if(m_nCurrentStep > mMaxStep-1)
                m_nCurrentStep = mMaxStep - 1;
				
            // Converts the step back to a scale. Step 3 of 5 gives 0.75.
            float f = (float)m_nCurrentStep / (float)(mMaxStep - 1);
            mDrag.SetCurrentScale(f);
		}
		
		if(m_btMinus.Up) {
			int nowGemCount = m_nCurrentStep;
			nowGemCount--;
			
			if(nowGemCount < 0)
				nowGemCount = 0;
			
			m_nCurrentStep = nowGemCount;

            float f = (float)m_nCurrentStep / (float)(mMaxStep - 1);
            mDrag.SetCurrentScale(f);
		}
		
        // Both buttons are cleared after the checks every frame, whether or not they were pressed.
        m_btPluss.ClearBtn();
        m_btMinus.ClearBtn();
	}

    public void SetMaxStep(int nMax)
    {
        mMaxStep = nMax;
    }

    public int GetCurrentStep()
    {
        return m_nCurrentStep;
    }

    public float SlideScale()
    {
        return mDrag.GetScale();
    }
}
