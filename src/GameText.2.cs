/*
 * Shows a floating 3D text that lasts one second and is then destroyed. SetText, AppendText and
 * SetStartColor must run before Start, because Start copies strTextUse and clStart into the first
 * TypogenicText child. Each frame the text faces the text camera and scales with its distance from
 * it.
 */
using UnityEngine;

public partial class GameText : MonoBehaviour 
{
    void Start()
    {
        TypogenicText[] arrText = GetComponentsInChildren<TypogenicText>();
        m_mesh = arrText[0];
        m_vPosUse = this.transform.localPosition;
        m_mesh.Text = strTextUse;
        // The top-left corner is 20% of the start color with full alpha, and the bottom-left
        // corner uses the full color.
        m_mesh.ColorTopLeft = clStart * 0.2f;
        m_mesh.ColorTopLeft.a = 1.0f;
        m_mesh.ColorBottomLeft = clStart;

        // It prefers a camera object named "3DText Camera" and falls back to Camera.main. Update
        // retries if neither was found.
        if (GameObject.Find("3DText Camera") != null)
            mCam = (Camera)GameObject.Find("3DText Camera").GetComponent<Camera>();
        else
            mCam = Camera.main;

        m_fTime = 0.0f;
    }

    void Update()
    {
        m_fTime += Time.deltaTime;
        if (m_fTime > 1.0f)
        {
            Destroy(gameObject);
        }
        else
        {


            if (mCam == null)
            {
                if (GameObject.Find("3DText Camera") != null)
                    mCam = (Camera)GameObject.Find("3DText Camera").GetComponent<Camera>();
                else
                    mCam = Camera.main;
            }
            else
            {

                fCamLenght = (mCam.transform.position - this.transform.position).magnitude;

                // Scale is the distance divided by 7, clamped to 0.5–1: at 3.5 units it is 0.5, at
                // 14 units 2 clamps to 1.
                fScale = (float)fCamLenght / 7.0f;

                if (fScale < 0.5f)
                    fScale = 0.5f;
                if (fScale > 1.0f)
                    fScale = 1.0f;
                this.transform.localScale = new Vector3(fScale, fScale, fScale);

                // Copying the camera's rotation keeps the text facing the camera.
                this.transform.rotation = mCam.transform.rotation;
            }
        }
    }

    public void SetStartColor(Color cl)
    {
        clStart = cl;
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

    public void AppendText(string strText)
    {
        strTextUse += strText;
    }

    /// <summary>
    /// Looks up the mesh and rebuilds it with the current text, so the height can be measured
    /// before Start runs.
    /// </summary>
    public float GetHeight()
    {
        TypogenicText[] arrText = GetComponentsInChildren<TypogenicText>();
        m_mesh = arrText[0];
        m_mesh.Text = strTextUse;
        m_mesh.RebuildMesh();
        return m_mesh.Height;
    }
}
