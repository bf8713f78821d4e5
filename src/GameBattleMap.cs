/*
 * Applies a battle map's fog and ambient settings and fades how dim the map looks through the game
 * camera. Start pushes the fog settings to RenderSettings and removes this component when no
 * ShaderUse object exists. The public fade methods only set a target and a state; Update steps
 * m_fColor toward the target and passes it to m_gCam.SetDimColor.
 */
using UnityEngine;
using System.Collections;

public partial class GameBattleMap : MonoBehaviour
{
    // Fog and ambient light of this map, set on the map prefab.
    public bool m_bFog;
    public Color m_clFog;
    public float m_fFogDencity;
    public FogMode m_fMode;
    public Color m_clAmbient;

    /// <summary>
    /// Must be assigned before any fade starts, since Update hands it the dim value every frame
    /// until the target is reached.
    /// </summary>
    internal GameCamera m_gCam;
    // Dimming of the map through the camera: 1 or 2 while m_fColor moves to m_fColorTarget, 0 when there.
    int m_bFadeState;
    float m_fColor;
    float m_fColorTarget;
    Color m_clTarget;
    Color m_clUse;
    Animator m_mapAnimator;

    // Use this for initialization
    void Awake()
    { 
    }
    void Start()
    {
        ShowFog(true);
        // Fog is applied before this check, so it stays in effect even when the component is
        // removed.
        if (GameObject.Find("ShaderUse") == null)
        {
            Destroy(this);
            return;
        }
        m_clTarget = Color.white;
        m_clUse = m_clTarget;
        m_mapAnimator = gameObject.GetComponent<Animator>();
    }

    internal void ShowFog(bool bTrue)
    {
        if (bTrue)
        {
            RenderSettings.fog = m_bFog;
            RenderSettings.fogColor = m_clFog;
            RenderSettings.fogDensity = m_fFogDencity;
            RenderSettings.fogMode = m_fMode;
        }
        else
        {
            RenderSettings.fog = false;
        }
        RenderSettings.ambientLight = m_clAmbient;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bFadeState == 1)
        {
            // The fade ends on the first frame m_fColor equals the target, and that frame still
            // sends the value to the camera.
            if (m_fColor == m_fColorTarget)
            {
                m_bFadeState = 0;
            }
            else
                GameUtil.MoveToLimitForTiny(ref m_fColor, m_fColorTarget, 2.0f, 0.02f);

            m_gCam.SetDimColor(m_fColor);
        }
        else if (m_bFadeState == 2)
        {
            if (m_fColor == m_fColorTarget)
            {
                m_bFadeState = 0;
            }
            else
                GameUtil.MoveToLimitForTiny(ref m_fColor, m_fColorTarget, 2.0f, 0.02f);

            m_gCam.SetDimColor(m_fColor);
        }
    }

    IEnumerator updateTheFog()
    {
        while(true)
        {
            yield return new WaitForSeconds(3);
            // Raises fog density by 0.01 every three seconds for as long as the coroutine runs.
            RenderSettings.fogDensity += 0.01f;
        }
    }

    public void DisableMap()
    {
        // The targets are 1 for DisableMap, 0 for EnableMap and UnDimColor, and 0.7 for DimColor;
        // calling one during a fade redirects it from the current value.
        m_fColorTarget = 1.0f;
        m_bFadeState = 1;
    }
    public void EnableMap()
    {
        m_fColorTarget = 0.0f;
        m_bFadeState = 1;
    }

    public void DimColor()
    {
        m_bFadeState = 1;
        m_fColorTarget = 0.7f;
    }
    public void UnDimColor()
    {
        m_bFadeState = 1;
        m_fColorTarget = 0.0f;
    }
}
