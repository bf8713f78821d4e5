/*
 * Places a tutorial arrow dialog as an ArrowScript describes and calls cbEndCallback on mouse
 * release. SetArrowScript either puts the dialog at fixed local coordinates or anchors it at a
 * scene object's viewport position, seen through a camera found by tag, and then shows only the
 * arrow child named by the script's type. When follow is on, Update re-anchors the dialog each
 * frame. While the target is missing, Update keeps searching and the canvas stays hidden until the
 * target appears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialArrow : MonoBehaviour
{
    UnityEngine.GameObject[] arrow;
    public Action cbEndCallback = null;
	
	RectTransform rUse;
	RectTransform tectDlg;
	
	Camera cmUse;
	bool m_bFollow;
    
    GameObject goTarget;
    ArrowScript m_arrowS;
    void Start()
    {
        this.InitCommponent();
    }
    void InitCommponent ()
    {
        arrow = new UnityEngine.GameObject[4];
        arrow[0] = transform.Find("Canvas/dialog/up").gameObject;
        arrow[1] = transform.Find("Canvas/dialog/right").gameObject;
        arrow[2] = transform.Find("Canvas/dialog/down").gameObject;
        arrow[3] = transform.Find("Canvas/dialog/left").gameObject;
    }
    
    // Update is called once per frame
    void Update()
    {
        // Fires on each release while this object exists, not just once.
        if (Input.GetMouseButtonUp(0))
        {
			if( cbEndCallback != null)
            {
                this.cbEndCallback.Invoke();
            }
        }
		if( m_bFollow )
        {
			if (goTarget != null)
			{
                // Viewport coordinates run from 0 to 1, so using them as both anchors pins the
                // dialog to that fraction of the canvas; a target at screen centre gives (0.5,
                // 0.5).
                Vector2 vec2Pos = cmUse.WorldToViewportPoint(goTarget.transform.position);
				tectDlg = transform.Find("Canvas/dialog").GetComponent<RectTransform>();
				tectDlg.anchorMin = vec2Pos;
				tectDlg.anchorMax = vec2Pos;
            }
			else
            {
                goTarget = UnityEngine.GameObject.Find(this.m_arrowS.POS_OBJ);
                if (goTarget != null)
                {
                    this.transform.Find("Canvas").gameObject.SetActive(true);
                    GameObject cam = GameObject.FindGameObjectWithTag(this.m_arrowS.CAM);
                    cmUse = cam.GetComponent<Camera>();
                }
            }
        }
    }
    
    public void SetArrowScript(ArrowScript arrowS)
    {
        this.InitCommponent();
        this.transform.position = Vector3.zero;
        this.m_arrowS = arrowS;

        // Type "none" destroys this object and skips all placement.
        if (arrowS.TYPE.Equals("none"))
		{
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }
        // An empty obj_target means fixed placement, and follow stays false.
        if (arrowS.POS_OBJ.Equals(string.Empty))
        {
            Vector3 vec3Dlg_pos = transform.Find("Canvas/dialog").GetComponent<RectTransform>().localPosition;
            vec3Dlg_pos.x = arrowS.POS_X;
            vec3Dlg_pos.y = arrowS.POS_Y;
            transform.Find("Canvas/dialog").GetComponent<RectTransform>().localPosition = vec3Dlg_pos;
        }
        else
        {
			goTarget = UnityEngine.GameObject.Find(arrowS.POS_OBJ);
			m_bFollow = arrowS.FOLLOW;
			rUse = transform.Find("Canvas").GetComponent<RectTransform>();
			// The canvas stays hidden until the target is found, either here or later in Update
			// when follow is on.
			transform.Find("Canvas").gameObject.SetActive(false);
			
			if (goTarget != null)
            {
				transform.Find("Canvas").gameObject.SetActive(true);
				GameObject cam = GameObject.FindGameObjectWithTag(this.m_arrowS.CAM);
			    cmUse = cam.GetComponent<Camera>();
			    
			    Vector3 fv = cmUse.WorldToViewportPoint(goTarget.transform.position);
			    tectDlg = transform.Find("Canvas/dialog").GetComponent<RectTransform>();
				tectDlg.anchorMin = fv;
				tectDlg.anchorMax = fv;
            }
        }
        // All four arrows are hidden and then only the child named by TYPE is shown, so TYPE must
        // name a child under Canvas/dialog.
        transform.Find("Canvas/dialog/up").gameObject.SetActive(false);
        transform.Find("Canvas/dialog/right").gameObject.SetActive(false);
        transform.Find("Canvas/dialog/down").gameObject.SetActive(false);
        transform.Find("Canvas/dialog/left").gameObject.SetActive(false);
        transform.Find("Canvas/dialog/" + arrowS.TYPE).gameObject.SetActive(true);
    }
}
