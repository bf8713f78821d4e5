/*
 * Shows floating combat text built from sprites. The caller sets the text before Start, because
 * Start builds the sprites once through GenerateText. Each newline-separated row becomes either
 * digit sprites from the critical, heal or normal set, or one named effect sprite. The rows are
 * stacked downward. Each frame the object is scaled by its distance to the camera and turned to
 * face it. It fades out between 0.7 s and 1.3 s and is destroyed after 1.3 s.
 */
using UnityEngine;
using System.Collections;

public class DamageText : MonoBehaviour {
    private string strTextUse = string.Empty;
    private float m_fTime;
    Color clBorder;

    internal Vector3 m_vPosUse;
    internal bool m_bCri = false;
    internal bool m_bHeal = false;
    private Camera mCam;
    private GameObject m_goRootShow;
    private SpriteRenderer[] m_splr;
    private Vector3 vPosValue;

    private float fCamLenght;
    private float fScale;
	// Use this for initialization
	void Start () {
        m_vPosUse = transform.localPosition;
        // A camera named "3DText Camera" is used when present; otherwise Camera.main is used.
        if (GameObject.Find("3DText Camera") != null)
            mCam = GameObject.Find("3DText Camera").GetComponent<Camera>();
        else
            mCam = Camera.main;
        m_fTime = 0;
        GenerateText();
        fCamLenght = (mCam.transform.position - this.transform.position).magnitude;
        // Scale is the distance divided by 20, clamped to the range 0.1 to 0.5. A distance of 6
        // gives 0.3, a distance of 1 gives 0.1, and a distance of 15 gives 0.5.
        fScale = fCamLenght / 20;
        if (fScale < 0.1f)
            fScale = 0.1f;

        if (fScale > 0.5f)
            fScale = 0.5f;

        transform.localScale = new Vector3(fScale, fScale, fScale);
        // Copying the camera's rotation keeps the sprites facing the camera.
        this.transform.rotation = mCam.transform.rotation;
	}
    private void GenerateText()
    {
        char[] chDelimiterRow = { '\n' };
        string[] strSplitRow = strTextUse.Split(chDelimiterRow);
        m_goRootShow = transform.Find("text_show").gameObject;
        // Rows start at y 0, and each drawn row moves fPosY down by its own height.
        float fPosY = 0;
        float fHeightUse = 0;
        for(int i=0;i<strSplitRow.Length;i++)
        {
            // Empty rows, such as one left by a trailing newline, draw nothing.
            if (strSplitRow[i] == string.Empty)
                continue;
            int nTemp = 0;
            
            if(int.TryParse(strSplitRow[i],out nTemp))
            {
                char[] chNum = strSplitRow[i].ToCharArray();
                
                int nUse = 0;
                GameObject goUse;
                
                Vector3 vlocalPos = Vector3.zero;
                float fPosXUse = 0;
                float fWidthTotal = 0;
                System.Collections.ArrayList arArrSp = new System.Collections.ArrayList();
                GameObject goTemp;
                for (int j = 0; j < chNum.Length; j++)
                {
                    // Each character picks child index 0 to 9 of the chosen digit set.
                    nUse = int.Parse(string.Empty+chNum[j]);
                    // Critical takes precedence over heal when both flags are set.
                    if (m_bCri)
                    {
                        goUse = transform.Find("num_set_cri").GetChild(nUse).gameObject;
                    }
                    else if (m_bHeal)
                    {
                        goUse = transform.Find("num_set_heal").GetChild(nUse).gameObject;
                    }
                    else
                    {
                        goUse = transform.Find("num_set_normal").GetChild(nUse).gameObject;
                    }
                    goTemp = Instantiate(goUse);
                    goTemp.transform.parent = m_goRootShow.transform;
                    goTemp.transform.localPosition = vlocalPos;
                    goTemp.name = string.Empty + nUse;
                    
                    Vector3 vSizeUse;
                    vSizeUse = goTemp.GetComponent<SpriteRenderer>().bounds.size;
                    // Each digit advances by 0.85 of its scaled width, so digits overlap slightly.
                    // Row height is 1.1 times the last digit's height.
                    fPosXUse = vSizeUse.x * goTemp.transform.localScale.x * 0.85f;
                    fHeightUse = vSizeUse.y * goTemp.transform.localScale.y * 1.1f ;
                    arArrSp.Add(goTemp);
                    vlocalPos.x += fPosXUse;
                    fWidthTotal += fPosXUse;
                }
                // This shifts the row left by half its total advance to centre it. Three digits at
                // 0.5 each sit at 0, 0.5 and 1 and move to -0.75, -0.25 and 0.25.
                for(int j=0;j<arArrSp.Count;j++)
                {
                    Vector3 vTemp = ((GameObject)arArrSp[j]).transform.localPosition;
                    vTemp.x = vTemp.x - (fWidthTotal / 2);
                    vTemp.y = fPosY;
                    ((GameObject)arArrSp[j]).transform.localPosition = vTemp;
                }
                fPosY -= fHeightUse;
                continue;
            }
            else
            {
                
                vPosValue = Vector3.zero;
                vPosValue.y = fPosY;
                // "Stun!" becomes "stun", which is looked up in text_eff, then buff, then debuff.
                string strTextShow = strSplitRow[i].Replace("!",string.Empty).ToLower();
                GameObject goTemp;
                Transform tTemp = transform.Find("text_eff").Find(strTextShow);
                if(tTemp==null)
                {
                    tTemp = transform.Find("buff").Find(strTextShow);
                }
                if (tTemp == null)
                {
                    tTemp = transform.Find("debuff").Find(strTextShow);
                }
                // A name found in none of the three groups draws nothing and does not move fPosY.
                if (tTemp != null)
                {
                    goTemp = Instantiate(tTemp.gameObject);
                    goTemp.transform.parent = m_goRootShow.transform;
                    goTemp.transform.localPosition = vPosValue;
                    Vector3 vSizeUse;
                    vSizeUse = goTemp.GetComponent<SpriteRenderer>().bounds.size;
                    fHeightUse = vSizeUse.y * goTemp.transform.localScale.y * 1.1f;

                    fPosY -= fHeightUse;
                }
                
                continue;
            }
            
        }
        // All renderers are collected once so that Update can fade them together.
        m_splr = m_goRootShow.GetComponentsInChildren<SpriteRenderer>();
       
    }
    // Update is called once per frame
	void Update () {
        m_fTime += Time.deltaTime;
        if (m_fTime > 1.3f)
        {
            Destroy(gameObject);
        }
        else
        {
            // The camera is found again if the cached one no longer exists.
            if (mCam == null)
            {
                if (GameObject.Find("3DText Camera") != null)
                    mCam = GameObject.Find("3DText Camera").GetComponent<Camera>();
                else
                    mCam = Camera.main;
            }
            fCamLenght = (mCam.transform.position - this.transform.position).magnitude;
            fScale = fCamLenght / 20;
            if (fScale < 0.1f)
            {
                fScale = 0.1f;
            }

            if (fScale > 0.5f)
            {
                fScale = 0.5f;
            }

            transform.localScale = new Vector3(fScale, fScale, fScale);
            this.transform.rotation = mCam.transform.rotation;
            if (m_splr != null)
            {
                if (m_fTime > 0.7f)
                {
                    Color cl;
                        // Alpha falls linearly from 1 at 0.7 s to 0 at 1.3 s, so at 1.0 s it is 1
                        // - 0.3 / 0.6 = 0.5.
                        float fAlp = 1 - ((m_fTime - 0.7f) / (1.3f - 0.7f));
                        if (fAlp <= 0)
                            fAlp = 0;
                        for (int i = 0; i < m_splr.Length; i++)
                        {
                            cl = m_splr[i].color;
                            cl.a = fAlp;
                            m_splr[i].color = cl;
                        }
                }
            }
        }
	}

    /// <summary>
    /// The color and size setters have empty bodies, and GetHeight returns 0, so they change
    /// nothing.
    /// </summary>
    public void SetStartColor(Color cl)
    {
    }
    public void SetColor(Color cl)
    {
    }
    public void SetSize(int nSize)
    {
    }
    public void SetText(string strText)
    {
        strTextUse = strText;
    }
    /// <summary>
    /// To start a new row, the appended text must include '\n'. Text appended after Start is not
    /// drawn.
    /// </summary>
    public void AppendText(string strText)
    {
        strTextUse+=strText;
        
    }
    public float GetHeight()
    {
        return 0;
    }
}
