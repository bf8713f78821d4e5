/*
 * Copies this component's fog and ambient light settings into the global RenderSettings on Start,
 * and turns fog off when destroyed.
 */
using UnityEngine;

public partial class GameRenderSetting : MonoBehaviour
{
    void Start()
    {
        RenderSettings.fog = m_bFog;
        RenderSettings.fogColor = m_fogColor;
        RenderSettings.fogDensity = m_fogDen;
        RenderSettings.fogMode = m_fogMode;
        RenderSettings.ambientLight = m_clAmbient;
    }

    void OnDestroy()
    {
        RenderSettings.fog = false;
    }

}
