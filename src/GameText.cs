/*
 * Shows floating 3D text that lives for one second. Callers buffer the string and the start color
 * before the first frame, and Start copies them into the child TypogenicText. Each Update then
 * turns the text to match the camera and scales it by distance, until the object destroys itself.
 */
using System;
using UnityEngine;
public class GameText : MonoBehaviour
{
    private float m_fTime;
    private string strTextUse = string.Empty;

    private int m_nState;

    internal Vector3 m_vPosUse;

    private TypogenicText m_mesh;

    private Color clStart;

    private Color clBorder;

    private Camera mCam;

    private Camera mCam3D;

    private Vector3 vPosValue;

    private float fCamLenght;

    private float fScale;

    private void Start()
    {
        this.m_mesh = base.GetComponentsInChildren<TypogenicText>()[0];
        this.m_vPosUse = base.transform.localPosition;
        this.m_mesh.Text = this.strTextUse;
        // The left edge runs from 20 percent of the start color at the top, with alpha forced back
        // to 1, to the full color at the bottom.
        this.m_mesh.ColorTopLeft = this.clStart * 0.2f;
        this.m_mesh.ColorTopLeft.a = 1f;
        this.m_mesh.ColorBottomLeft = this.clStart;
        // A camera named 3DText Camera is preferred, otherwise the main camera; Update retries the
        // lookup while none is found.
        if (GameObject.Find("3DText Camera") != null)
        {
            this.mCam = GameObject.Find("3DText Camera").GetComponent<Camera>();
        }
        else
        {
            this.mCam = Camera.main;
        }
        this.m_fTime = 0f;
    }

    private void Update()
    {
        this.m_fTime += Time.deltaTime;
        if (this.m_fTime > 1f)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            if (this.mCam == null)
            {
                if (GameObject.Find("3DText Camera") != null)
                {
                    this.mCam = GameObject.Find("3DText Camera").GetComponent<Camera>();
                }
                else
                {
                    this.mCam = Camera.main;
                }
            }
            else
            {
                this.fCamLenght = (this.mCam.transform.position - base.transform.position).magnitude;
                // Scale is distance divided by 7, held between 0.5 and 1: 2 units gives 0.5, 5
                // units gives about 0.71, and 10 units gives 1.
                this.fScale = this.fCamLenght / 7f;
                if (this.fScale < 0.5f)
                {
                    this.fScale = 0.5f;
                }
                if (this.fScale > 1f)
                {
                    this.fScale = 1f;
                }
                base.transform.localScale = new Vector3(this.fScale, this.fScale, this.fScale);
                base.transform.rotation = this.mCam.transform.rotation;
            }
        }
    }

    public void SetStartColor(Color cl)
    {
        this.clStart = cl;
    }

    public void SetColor(Color cl)
    {
    }

    public void SetSize(int nSize)
    {
    }

    /// <summary>
    /// Text set after Start no longer reaches the mesh, except through GetHeight.
    /// </summary>
    public void SetText(string strText)
    {
        this.strTextUse = strText;
    }

    public void AppendText(string strText)
    {
        this.strTextUse += strText;
    }

    public float GetHeight()
    {
        // Pushes the buffered text and rebuilds the mesh at once, so the height can be measured
        // even before Start has run.
        this.m_mesh = base.GetComponentsInChildren<TypogenicText>()[0];
        this.m_mesh.Text = this.strTextUse;
        m_mesh.RebuildMesh();
        return m_mesh.Height;
    }
}
