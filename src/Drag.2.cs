/*
 * Scrolls or slides this object by touch. ProcessDrag runs a three-state machine of idle, pressed
 * and dragging, and records per-frame world deltas. Update applies those deltas: mode 0 moves
 * vertically with fling inertia and eases back into bounds, and mode 1 tracks the touch
 * horizontally within a clamp. DragReady must run first, because it caches the camera, the
 * screen-space touch area and the start position. Callbacks report clicks, drag start, progress
 * and end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Drag : MonoBehaviour {
	int m_nDragDir;
	bool bProcess = true;
	/// <summary>
	/// 0 is idle, 1 is pressed but not yet past the movement threshold, and 2 is dragging.
	/// </summary>
	int m_nDragState;
	Vector2 vecDeltaDrag;
	Camera mCamUI;
	Vector3 vOldPosMouse;
	bool bIsDrag = false;
	bool m_bAnimateToBase = false;
	float fSpeed = 0f;
	Vector2 m_vOldDis;
	public int nMode = 0;
	public Action<Vector2> acMouseClick;
	public Action acStartDrag;
	public Action acOnDrag;
	public Action acEndDrag;
	public Vector2 getDragPos
	{
		get
		{
			return vecDeltaDrag;
		}
	}
	public Transform m_areaDragRef1;
	public Transform m_areaDragRef2;
	/// <summary>
	/// Screen-space corners of the touchable area, filled in by DragReady; while both are zero, no
	/// touch can pass the bounds test.
	/// </summary>
	Vector2 vRef1;
	Vector2 vRef2;
	public Vector2 vMaxPos = new Vector2(0f, 0f);
	Vector3 vStartPos = new Vector3(0f, 0f, 0f);
	public Transform m_startPos;
	Vector3 m_vTargetPos;
	public float Top
	{
		get
		{
			return m_areaDragRef1.position.y;
		}
	}
	public float Bottom
	{
		get
		{
			return m_areaDragRef2.position.y;
		}
	}
	public float DisplaySize
	{
		get
		{
			return m_areaDragRef1.position.y - m_areaDragRef2.position.y;
		}
	}
	void Start()
	{
		GameObject goCam = GameObject.Find("UI_Camera");
		if (goCam == null)
		{
			goCam = GameObject.FindGameObjectWithTag("ui_cam");
		}
		mCamUI = goCam.GetComponent<Camera>();
	}
	
	void OnEnable()
	{
		m_nDragState = 0;
	}
	/// <summary>
	/// Holds at most the last five vertical drag deltas in one direction, which are averaged on
	/// release to set the fling speed.
	/// </summary>
	List<float> m_arrPosY = new List<float>();
	float fMoveSpeed = 0f;
	float m_fDragSpeed = 0f;
	float m_fTouchTime = 0f;
	bool m_bReady = false;
	void Update () {
		// Input is ignored while story dialogue, a "drag" lock, loading or a purchase is active.
		// The code below still runs, so inertia and easing back continue.
		if (bProcess && !StoryRuntime.Get().IsTalking() && !StoryRuntime.Get().IsLock("drag") && !CallService.Use(this).IsLoading() && !Purchase.bIsPurchasing)
		{
			ProcessDrag();
		}
		Vector3 vPos = transform.position;
		if (nMode == 0)
		{
			if (bIsDrag == false)
			{
				if (m_bAnimateToBase == true)
				{
					// The target is clamped between vStartPos.y, the lower bound, and
					// m_areaDragRef2.y minus vMaxPos.y, the upper bound, before easing toward it.
					if (m_vTargetPos.y > m_areaDragRef2.position.y - vMaxPos.y)
					{
						m_vTargetPos.y = m_areaDragRef2.position.y - vMaxPos.y;
					}
					if (m_vTargetPos.y < vStartPos.y)
					{
						m_vTargetPos.y = vStartPos.y;
					}
					if (m_vTargetPos.y > vPos.y)
					{
						m_nDragDir = -1;
					}
					else if (m_vTargetPos.y < vPos.y)
					{
						m_nDragDir = 1;
					}
					else
					{
						m_nDragDir = 0;
					}
					GameUtil.MoveToLimitForTiny(ref vPos.y, m_vTargetPos.y, 10.2f, 1.0f);
					// Easing back ends only once vPos.y equals the target exactly.
					if (vPos.y == m_vTargetPos.y)
					{
						m_fDragSpeed = 0f;
						m_bAnimateToBase = false;
					}
				}
				else
				{
					// Fling speed decays linearly by 5 units per second toward zero; e.g. a speed
					// of 5 stops after one second and moves the object 2.5 units in total.
					float fDes = 5.0f;
					if (m_fDragSpeed > 0f)
					{
						m_nDragDir = 1;
						m_fDragSpeed -= fDes * Time.deltaTime;
						if (m_fDragSpeed < 0f)
						{
							m_fDragSpeed = 0f;
						}
					}
					else if (m_fDragSpeed < 0f)
					{
						m_nDragDir = -1;
						m_fDragSpeed += fDes * Time.deltaTime;
						if (m_fDragSpeed > 0f)
						{
							m_fDragSpeed = 0f;
						}
					}
					vPos.y += (-m_fDragSpeed) * Time.deltaTime;
					// Overshooting either bound hands control to the easing branch on the next
					// frame.
					if (vPos.y > m_areaDragRef2.position.y - vMaxPos.y)
					{
						m_vTargetPos.y = m_areaDragRef2.position.y - vMaxPos.y;
						m_bAnimateToBase = true;
					}
					if (vPos.y < vStartPos.y)
					{
						m_vTargetPos.y = vStartPos.y;
						m_bAnimateToBase = true;
					}
				}
			}
			else
			{
				if (vecDeltaDrag.y > 0f)
				{
					m_nDragDir = 1;
				}
				else if (vecDeltaDrag.y < 0f)
				{
					m_nDragDir = -1;
				}
				else
				{
					m_nDragDir = 0;
				}
				// The delta is the old world point minus the new one, so subtracting it makes the
				// object follow the finger.
				vPos.y -= vecDeltaDrag.y;
			}
		}
		else if (nMode == 1)
		{
			if (m_bReady)
			{
				if (mCamUI != null)
				{
					if (vecDeltaDrag.x != 0f)
					{
						// In slider mode, x jumps to the touch's world x whenever a horizontal
						// delta exists and is then clamped to the travel range.
						Vector3 v = mCamUI.ScreenToWorldPoint(GameUtil.TouchPos);
						vPos.x = v.x;
					}
				}
				else
				{
					vPos.x -= vecDeltaDrag.x * fSpeed * Time.deltaTime;
				}
				if (vPos.x > m_areaDragRef2.position.x - vMaxPos.x)
				{
					vPos.x = m_areaDragRef2.position.x - vMaxPos.x;
				}
				if (vPos.x < vStartPos.x)
				{
					vPos.x = vStartPos.x;
				}
			}
		}
		transform.position = vPos;
	}
	/// <summary>
	/// Returns the fraction of horizontal travel covered; with start 0 and limit 10, x = 2.5
	/// returns 0.25. Mode 0 always returns 0.
	/// </summary>
	public float GetScale()
	{
		float fi = 0f;
		if (nMode == 1)
		{
			float fCur = transform.position.x - vStartPos.x;
			float fAll = (m_areaDragRef2.position.x - vMaxPos.x) - vStartPos.x;
			fi = fCur / fAll;
		}
		return fi;
	}

	float fStartScale = 0f;
	/// <summary>
	/// Inverse of GetScale: on that same range, 0.25 places x at 2.5.
	/// </summary>
	public void SetCurrentScale(float fScale)
	{
		fStartScale = fScale;
		Vector3 vPos = transform.position;
		if (nMode == 1)
		{
			float fAll = (m_areaDragRef2.position.x - vMaxPos.x) - vStartPos.x;
			float fVecUse = 0f;
				fVecUse = vStartPos.x + (fScale * fAll);
				vPos.x = fVecUse;
		}
		transform.position = vPos;
	}
	
	public bool IsDrag() {
		return bIsDrag;
	}
	void ProcessDrag()
	{
		if (m_nDragState == 0)
		{
			// A press counts only strictly between the cached points, with vRef1 above and to the
			// left of vRef2 in screen space.
			if (GameUtil.IsTouchDown() && GameUtil.TouchPos.x > vRef1.x && GameUtil.TouchPos.x < vRef2.x
			    && GameUtil.TouchPos.y > vRef2.y && GameUtil.TouchPos.y < vRef1.y)
			{
				fMoveSpeed = 0f;
				m_fDragSpeed = 0f;
				m_nDragState = 1;
				vOldPosMouse = GameUtil.TouchPos;
				m_bAnimateToBase = false;
			}
			bIsDrag = false;
			// Mouse wheel scrolling shifts the target directly and lets the easing branch move
			// there.
			float mouse = Input.GetAxis("Mouse ScrollWheel");
			if (mouse != 0f)
			{
				m_vTargetPos.y -= mouse * 70f * Time.deltaTime;
				m_bAnimateToBase = true;
			}
		}
		else if (m_nDragState == 1)
		{
			bIsDrag = false;
			Vector2 deltaSlide = vOldPosMouse - GameUtil.TouchPos;
			if (GameUtil.IsTouchDown() == false)
			{
				m_nDragState = 0;
				if (acMouseClick != null)
				{
					acMouseClick((Vector2)GameUtil.TouchPos);
				}
				vOldPosMouse = GameUtil.TouchPos;
			}
			else
			{
				if (nMode == 0)
				{
					// While GameUtil.gd is set, presses in mode 0 never become drags.
					if (GameUtil.gd != null)
					{
						return;
					}
					// The threshold scales with screen height at 5 pixels per 640, so it is 10
					// pixels on a 1280-pixel-high screen.
					if (Mathf.Abs(deltaSlide.y) > 5f * ((float)Screen.height / 640f))
					{
						m_nDragState = 2;
						m_vTargetPos = this.transform.position;
						vOldPosMouse = GameUtil.TouchPos;
						if (acStartDrag != null)
						{
							acStartDrag();
						}
					}
				}
				else if (nMode == 1)
				{
					if (Mathf.Abs(deltaSlide.x) > 5f * ((float)Screen.height / 640f))
					{
						m_fDragSpeed = 0f;
						m_fTouchTime = 0f;
						m_nDragState = 2;
						vOldPosMouse = GameUtil.TouchPos;
						m_vOldDis = Vector2.zero;
						m_arrPosY.Clear();
					}
				}
			}
		}
		else if (m_nDragState == 2)
		{
			if (GameUtil.IsTouchDown() == false)
			{
				m_fDragSpeed = 0f;
				if (m_arrPosY.Count > 0)
				{
					for (int i = 0; i < m_arrPosY.Count; i++)
					{
						m_fDragSpeed += m_arrPosY[i];
					}
					// Example: samples of 0.1, 0.2 and 0.3 average to 0.2, and times 25 this gives
					// a fling speed of 5.
					m_fDragSpeed /= m_arrPosY.Count;
				}
				m_fDragSpeed *= 25f;
				m_arrPosY.Clear();
				m_nDragState = 0;
				vecDeltaDrag.x = 0f;
				vecDeltaDrag.y = 0f;
				if (acEndDrag != null)
				{
					acEndDrag();
				}
			}
			else
			{
				m_fTouchTime += Time.deltaTime;
				bIsDrag = true;
				vecDeltaDrag = (Vector2)(mCamUI.ScreenToWorldPoint(vOldPosMouse) - mCamUI.ScreenToWorldPoint(GameUtil.TouchPos));
				// Frames with under 2 pixels of vertical movement clear the samples, so pausing
				// before release gives no fling.
				if (System.Math.Abs(vOldPosMouse.y - GameUtil.TouchPos.y) < 2f)
				{
					m_fTouchTime = 0f;
					m_arrPosY.Clear();
				}
				else
				{
					// A change of direction drops the older samples, so the fling reflects only
					// the latest stroke.
					if (m_vOldDis.y < 0)
					{
						if (vecDeltaDrag.y > 0)
						{
							m_fTouchTime = 0f;
							m_arrPosY.Clear();
						}
					}
					else if (m_vOldDis.y > 0)
					{
						if (vecDeltaDrag.y < 0f)
						{
							m_fTouchTime = 0f;
							m_arrPosY.Clear();
						}
					}
					m_arrPosY.Add(vecDeltaDrag.y);
				}
				if (m_arrPosY.Count > 5)
				{
					m_arrPosY.RemoveAt(0);
				}
				m_vTargetPos.y -= vecDeltaDrag.y;
				vOldPosMouse = GameUtil.TouchPos;
				m_vOldDis = vecDeltaDrag;
				if (acOnDrag != null)
				{
					acOnDrag();
				}
			}
		}
	}
	internal Vector3 ItemStartPos()
	{
		// Expects a child named "pos_1"; the same holds for ItemStartScale.
		return transform.Find("pos_1").position;
	}
	internal Vector3 ItemStartScale()
	{
		return transform.Find("pos_1").localScale;
	}
	/// <summary>
	/// Runs only once; later calls return early, so moving the reference transforms afterwards does
	/// not update the cached area.
	/// </summary>
	internal void DragReady()
	{
		if (m_bReady)
		{
			return;
		}
		m_bReady = true;
		{
			GameObject goCam = GameObject.Find("UI_Camera");
			if (goCam == null)
			{
				goCam = GameObject.FindGameObjectWithTag("ui_cam");
			}
			mCamUI = goCam.GetComponent<Camera>();
		}
		vRef1 = GameUtil.GetScreenPointFromWorld(mCamUI, m_areaDragRef1.position);
		vRef2 = GameUtil.GetScreenPointFromWorld(mCamUI, m_areaDragRef2.position);
		vStartPos = m_startPos.position;
		m_vTargetPos = transform.position;
	}
	public void SetStart()
	{
		transform.position = vStartPos;
		m_vTargetPos = transform.position;
	}
	/// <summary>
	/// Jumps straight to the upper limit without easing and sets the target to match, so no easing
	/// follows.
	/// </summary>
	internal void ToMaxPos()
	{
		Vector3 pos = transform.position;
		m_vTargetPos.y = m_areaDragRef2.position.y - vMaxPos.y;
		pos.y = m_vTargetPos.y;
		transform.position = pos;
	}
}
