/*
 * Drives a scrollable panel from touch or mouse input. ProcessDrag runs an idle/pressed/dragging
 * state machine that turns pointer motion into a world-space delta and a release speed, and Update
 * applies them to the panel's position. In vertical mode the panel follows the finger, then coasts
 * with decaying speed and eases back into the range from vStartPos to the lower reference minus
 * vMaxPos. In horizontal mode x follows the touch and is clamped to the matching range. DragReady
 * must run before input is used, because it caches the screen-space drag area, start position and
 * target. Callbacks report click, drag start, each drag frame and drag end.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Drag : MonoBehaviour
{
    /// <summary>
    /// Judging from the hit test in ProcessDrag, Ref1 is the top-left corner of the touch area and
    /// Ref2 the bottom-right. Ref2 also sets the far scroll limit together with vMaxPos.
    /// </summary>
    public Transform m_areaDragRef1;
    public Transform m_areaDragRef2;
    public Transform m_startPos;

    //* 스타트 위치값
    internal Vector3 vStartPos;
    /// <summary>
    /// Offset subtracted from Ref2 to get the far scroll limit on each axis. This class only reads
    /// it.
    /// </summary>
    internal Vector3 vMaxPos;
    internal Camera mCamUI;

    /// <summary>
    /// Pointer movement in world units since the previous frame, computed as old minus new. Update
    /// subtracts it, so the panel moves with the finger. It is zeroed on release.
    /// </summary>
    private Vector2 vecDeltaDrag;
    public float fSpeed = 0.3f;
    private Vector2 vRef1;
    private Vector2 vRef2;

    public int nMode; //* 0:세로, 1:가로
    public float fStartScale;

    private bool bIsDrag;
    private int m_nDragState; //* 1:체크, 2:드래그 중
    private Vector3 vOldPosMouse;
    private Vector3 m_vTargetPos;
    internal int m_nDragDir; //* 1:아래에서 위, -1:위에서 아래, 0:정지

    internal bool bProcess = true;

    private float fMoveSpeed = 0;

    internal Action<Vector2> acMouseClick;
    internal Action acStartDrag;
    internal Action acOnDrag;
    internal Action acEndDrag;

    public Vector2 getDragPos { get { return vecDeltaDrag; } }

    //*스크롤 리스트 구성 변수
    List<float> m_arrPosY = new List<float>();

    /// <summary>
    /// Set once by DragReady, so the camera lookup and the cached references are computed a single
    /// time. Horizontal mode does nothing until it is set.
    /// </summary>
    bool m_bReady = false;

    public float Top
    {
        get
        {
            return this.m_areaDragRef1.position.y;
        }
    }

    public float Bottom
    {
        get
        {
            return this.m_areaDragRef2.position.y;
        }
    }

    public float DisplaySize
    {
        get
        {
            // Positive when Ref1 lies above Ref2, in world units.
            return this.m_areaDragRef1.position.y - this.m_areaDragRef2.position.y;
        }
    }

    /// <summary>
    /// When true, Update eases the panel toward m_vTargetPos instead of coasting.
    /// </summary>
    bool m_bAnimateToBase;

    /// <summary>
    /// Release speed in world units per second. Its sign follows vecDeltaDrag.y, and Update
    /// subtracts it from y, so the coast carries on in the direction the finger moved.
    /// </summary>
    float m_fDragSpeed;

    internal Vector3 ItemStartPos()
    {
        // Requires a child named pos_1; Transform.Find returns null otherwise.
        return this.transform.Find("pos_1").position;
    }

    internal Vector3 ItemStartScale()
    {
        return this.transform.Find("pos_1").localScale;
    }

    void Start()
    {
        GameObject ui_cam = GameObject.Find("UI_Camera");
        if (ui_cam == null)
        {
            ui_cam = GameObject.FindGameObjectWithTag("ui_cam");
        }
        this.mCamUI = ui_cam.GetComponent<Camera>();
    }

    void OnEnable()
    {
        // Returning to idle keeps a press that was cut off by disabling from resuming on
        // re-enable.
        this.m_nDragState = 0;
    }

    internal void DragReady()
    {
        if (this.m_bReady)
        {
            return;
        }

        this.m_bReady = true;

        GameObject ui_cam = GameObject.Find("UI_Camera");
        if (ui_cam == null)
        {
            ui_cam = GameObject.FindGameObjectWithTag("ui_cam");
        }
        this.mCamUI = ui_cam.GetComponent<Camera>();

        // Stored in screen pixels because ProcessDrag compares them with the raw touch position.
        // They are computed only here.
        this.vRef1 = GameUtil.GetScreenPointFromWorld(this.mCamUI, this.m_areaDragRef1.position);
        this.vRef2 = GameUtil.GetScreenPointFromWorld(this.mCamUI, this.m_areaDragRef2.position);

        this.vStartPos = this.m_startPos.position;

        // Starting the target at the current position keeps the first ease from pulling the panel
        // to a zero target.
        this.m_vTargetPos = this.transform.position;
    }

    public void SetStart()
    {
        this.transform.position = this.vStartPos;
        // The target is synced too; otherwise a pending ease would pull the panel back.
        this.m_vTargetPos = this.transform.position;
    }

    float m_fTouchTime;
    Vector2 m_vOldDis;

    void Update()
    {

        // Input is read only when no story talk, "drag" lock, loading or purchase is active. The
        // movement below still runs, so coasting and easing continue.
        if (this.bProcess && StoryRuntime.Get().IsTalking() == false && StoryRuntime.Get().IsLock("drag") == false
            && CallService.Use(this).IsLoading() == false && Purchase.bIsPurchasing == false)
        {
            ProcessDrag();
        }


        Vector3 pos = this.transform.position;

        if (this.nMode == 0)
        {
            if (this.bIsDrag == false)
            {
                if (m_bAnimateToBase)
                {
                    // Clamps the target into the scroll range, far limit first. For example,
                    // Ref2.y -4 and vMaxPos.y -12 give a limit of 8, so a target of 9.5 becomes 8.
                    // If vStartPos.y exceeds the limit, the start wins.
                    if (this.m_vTargetPos.y > this.m_areaDragRef2.position.y - this.vMaxPos.y)
                    {
                        this.m_vTargetPos.y = this.m_areaDragRef2.position.y - this.vMaxPos.y;
                    }

                    if (this.m_vTargetPos.y < this.vStartPos.y)
                    {
                        this.m_vTargetPos.y = this.vStartPos.y;
                    }

                    if (this.m_vTargetPos.y > pos.y)
                    {
                        this.m_nDragDir = -1;
                    }
                    else if (this.m_vTargetPos.y < pos.y)
                    {
                        this.m_nDragDir = 1;
                    }
                    else
                    {
                        this.m_nDragDir = 0;
                    }

                    // GameUtil.MoveToLimitForTiny updates pos.y by reference. The ease ends only
                    // when pos.y equals the target exactly, which also drops any leftover coast
                    // speed.
                    GameUtil.MoveToLimitForTiny(ref pos.y, this.m_vTargetPos.y, 10.2f, 1.0f);
                    if (pos.y == this.m_vTargetPos.y)
                    {
                        this.m_fDragSpeed = 0;
                        this.m_bAnimateToBase = false;
                    }
                }
                else
                {
                    // Speed falls by 5 per second toward zero without crossing it. A release speed
                    // of 2.5 stops after 0.5 s, moving the panel about 0.625 units down.
                    float speed = 5f;
                    if (this.m_fDragSpeed > 0)
                    {
                        this.m_nDragDir = 1;
                        this.m_fDragSpeed -= speed * Time.deltaTime;
                        if (this.m_fDragSpeed < 0)
                        {
                            this.m_fDragSpeed = 0;
                        }
                    }
                    else if (this.m_fDragSpeed < 0)
                    {
                        this.m_nDragDir = -1;
                        this.m_fDragSpeed += speed * Time.deltaTime;
                        if (this.m_fDragSpeed > 0)
                        {
                            this.m_fDragSpeed = 0;
                        }
                    }

                    pos.y -= this.m_fDragSpeed * Time.deltaTime;

                    // Coasting past either end hands over to the ease, which brings the panel back
                    // to that end.
                    if (pos.y > this.m_areaDragRef2.position.y - this.vMaxPos.y)
                    {
                        this.m_vTargetPos.y = this.m_areaDragRef2.position.y - this.vMaxPos.y;
                        this.m_bAnimateToBase = true;
                    }

                    if (pos.y < this.vStartPos.y)
                    {
                        this.m_vTargetPos.y = this.vStartPos.y;
                        this.m_bAnimateToBase = true;
                    }
                }
            }
            else
            {
                if (this.vecDeltaDrag.y > 0)
                {
                    this.m_nDragDir = 1;
                }
                else if (this.vecDeltaDrag.y < 0)
                {
                    this.m_nDragDir = -1;
                }
                else
                {
                    this.m_nDragDir = 0;
                }

                // Nothing is clamped while the finger is down; the range applies after release
                // through coasting and easing.
                pos.y -= this.vecDeltaDrag.y;
            }
        }
        else if (this.nMode == 1)
        {
            if (this.m_bReady == true)
            {
                if (this.mCamUI != null)
                {
                    // x jumps straight to the touch point's world x, not by a delta, on frames
                    // with a nonzero drag delta.
                    if (this.vecDeltaDrag.x != 0)
                    {
                        Vector3 sPos = this.mCamUI.ScreenToWorldPoint(GameUtil.TouchPos);
                        pos.x = sPos.x;
                    }
                }
                else
                {
                    // Without a camera, x moves by the delta scaled by fSpeed and frame time.
                    pos.x -= this.vecDeltaDrag.x * this.fSpeed * Time.deltaTime;
                }

                // Clamped every frame into the range from vStartPos.x to Ref2.x - vMaxPos.x.
                if (pos.x > this.m_areaDragRef2.position.x - this.vMaxPos.x)
                {
                    pos.x = this.m_areaDragRef2.position.x - this.vMaxPos.x;
                }

                if (pos.x < this.vStartPos.x)
                {
                    pos.x = this.vStartPos.x;
                }
            }
        }

        this.transform.position = pos;
    }

    /// <summary>
    /// Maps x to 0..1 across the horizontal range; for example, start 0, limit 4 and x 1 give 0.25.
    /// Vertical mode returns 0, and a zero-width range makes the float division return infinity or
    /// NaN.
    /// </summary>
    public float GetScale()
    {
        float fScale = 0;

        if (this.nMode == 1)
        {
            float fNum = this.transform.position.x - this.vStartPos.x;
            float fDen = (this.m_areaDragRef2.position.x - this.vMaxPos.x) - this.vStartPos.x;

            fScale = fNum / fDen;
        }

        return fScale;
    }

    /// <summary>
    /// The inverse of GetScale: 0.25 with start 0 and limit 4 puts x at 1. Nothing is clamped here,
    /// so values outside 0..1 hold until a ready Update clamps them.
    /// </summary>
    public void SetCurrentScale(float fScale)
    {
        fStartScale = fScale;

        Vector3 sPos = this.transform.position;

        if (this.nMode == 1)
        {
            float fDen = (this.m_areaDragRef2.position.x - this.vMaxPos.x) - this.vStartPos.x;
            float fMoveVal = this.vStartPos.x + (fScale * fDen);

            sPos.x = fMoveVal;
        }

        this.transform.position = sPos;
    }

    public bool IsDrag()
    {
        return this.bIsDrag;
    }

    internal void ToMaxPos()
    {
        Vector3 pos = this.transform.position;

        // The target is set along with the position, so an ease does not pull the panel back.
        this.m_vTargetPos.y = this.m_areaDragRef2.position.y - this.vMaxPos.y;

        pos.y = this.m_vTargetPos.y;

        this.transform.position = pos;
    }

    private void ProcessDrag()
    {
        // Idle: a press inside the area moves to state 1 and stops any coast or ease.
        if (this.m_nDragState == 0)
        {
            if (GameUtil.IsTouchDown() == true)
            {
                // Screen-pixel test against the rectangle cached by DragReady. Touches exactly on
                // an edge are outside.
                if (GameUtil.TouchPos.x > vRef1.x && GameUtil.TouchPos.x < vRef2.x && GameUtil.TouchPos.y > vRef2.y && GameUtil.TouchPos.y < vRef1.y)
                {
                    this.fMoveSpeed = 0;

                    this.m_fDragSpeed = 0;
                    this.m_nDragState = 1;
                    this.vOldPosMouse = GameUtil.TouchPos;
                    this.m_bAnimateToBase = false;
                }
            }

            this.bIsDrag = false;

            // The wheel shifts the target and starts the ease. A value of 0.1 at 60 fps moves the
            // target about 0.117 units down.
            float fWheelVal = Input.GetAxis("Mouse ScrollWheel");
            if(fWheelVal != 0)
            {
                this.m_vTargetPos.y -= fWheelVal * 70f * Time.deltaTime;
                this.m_bAnimateToBase = true;
            }
        }
        else if (this.m_nDragState == 1)
        {
            this.bIsDrag = false;

            Vector2 vecStart = this.vOldPosMouse - GameUtil.TouchPos;

            // A release before the movement threshold counts as a click at the touch position.
            if (GameUtil.IsTouchDown() == false)
            {
                this.m_nDragState = 0;

                if(this.acMouseClick != null)
                {
                    this.acMouseClick((Vector2) GameUtil.TouchPos);
                }

                this.vOldPosMouse = GameUtil.TouchPos;
            }
            else
            {
                if (this.nMode == 0)
                {
                    // While GameUtil.gd is non-null, a vertical press stays in state 1 and never
                    // becomes a drag.
                    if(GameUtil.gd != null)
                    {
                        return;
                    }

                    // The threshold scales with screen height: 5 px on a 640-high screen and
                    // 16.875 px on a 2160-high one.
                    if (Mathf.Abs(vecStart.y) > 5 * (Screen.height / 640f))
                    {
                        m_nDragState = 2;
                        // Syncing the target makes the drag build from where the panel is now.
                        this.m_vTargetPos = this.transform.position;
                        this.vOldPosMouse = GameUtil.TouchPos;

                        if(this.acStartDrag != null)
                        {
                            this.acStartDrag();
                        }
                    }
                }
                else if (this.nMode == 1)
                {
                    if (Mathf.Abs(vecStart.x) > 5 * (Screen.height / 640f))
                    {
                        this.m_fDragSpeed = 0;
                        this.m_fTouchTime = 0;

                        m_nDragState = 2;
                        this.vOldPosMouse = GameUtil.TouchPos;

                        this.m_vOldDis = Vector2.zero;

                        // Horizontal drags start with a cleared time, reversal memory and sample
                        // list.
                        this.m_arrPosY.Clear();
                    }
                }
            }
        }
        else if (this.m_nDragState == 2)
        {
            if (GameUtil.IsTouchDown() == false)
            {
                // On release, the coast speed is the average of the kept samples times 25. Samples
                // of 0.02, 0.03 and 0.04 give 0.75. With no samples the speed stays 0, so a paused
                // finger does not coast.
                this.m_fDragSpeed = 0;

                if (this.m_arrPosY.Count > 0)
                {
                    for (int i = 0; i < this.m_arrPosY.Count; ++i)
                    {
                        this.m_fDragSpeed += this.m_arrPosY[i];
                    }

                    this.m_fDragSpeed /= this.m_arrPosY.Count;
                }

                this.m_fDragSpeed *= 25;

                this.m_arrPosY.Clear();

                this.m_nDragState = 0;
                // Zeroing the delta stops the drag movement in Update, including horizontal
                // touch-following.
                this.vecDeltaDrag.x = 0;
                this.vecDeltaDrag.y = 0;

                if(this.acEndDrag != null)
                {
                    this.acEndDrag();
                }
            }
            else
            {
                this.m_fTouchTime += Time.deltaTime;

                this.bIsDrag = true;

                // Both points go through the camera, so the delta is in the same world units as
                // the panel position.
                this.vecDeltaDrag = this.mCamUI.ScreenToWorldPoint(this.vOldPosMouse) - this.mCamUI.ScreenToWorldPoint(GameUtil.TouchPos);

                bool bRefStop = false;
                // Moving under 2 pixels in a frame counts as a pause, and the samples are dropped.
                if (Math.Abs(this.vOldPosMouse.y - GameUtil.TouchPos.y) < 2)
                {
                    this.m_fTouchTime = 0;
                    this.m_arrPosY.Clear();

                    bRefStop = true;
                }
                else
                {
                    // A reversal since the last frame drops the samples, so the coast reflects
                    // only the latest stroke.
                    if (this.m_vOldDis.y < 0)
                    {
                        if (this.vecDeltaDrag.y > 0)
                        {
                            this.m_fTouchTime = 0;
                            this.m_arrPosY.Clear();
                        }
                    }
                    else if (this.m_vOldDis.y > 0)
                    {
                        if (this.vecDeltaDrag.y < 0)
                        {
                            this.m_fTouchTime = 0;
                            this.m_arrPosY.Clear();
                        }
                    }
                }

                if (bRefStop == false)
                {
                    this.m_arrPosY.Add(this.vecDeltaDrag.y);
                }

                //* Remove data
                if (this.m_arrPosY.Count > 5)
                {
                    // Keeps a sliding window of the five most recent samples; a sixth addition
                    // drops the oldest.
                    this.m_arrPosY.RemoveAt(0);
                }

                // The target follows the finger too, so a later ease starts from the dragged
                // position.
                this.m_vTargetPos.y -= this.vecDeltaDrag.y;

                this.vOldPosMouse = GameUtil.TouchPos;

                // Remembered so the next frame can detect a change of direction.
                this.m_vOldDis = this.vecDeltaDrag;

                if (this.acOnDrag != null)
                {
                    this.acOnDrag();
                }
            }
        }
    }
}
