/*
 * Applies the inspector-set fog switch, fog color, density and mode, and ambient light to Unity's
 * global RenderSettings when the object starts, and switches fog off again when it is destroyed.
 */
using UnityEngine;

public class GameRenderSetting : MonoBehaviour
{
    public bool m_bFog;

    public Color m_fogColor = Color.white;

    public float m_fogDen = 0.001f;

    public FogMode m_fogMode = FogMode.ExponentialSquared;

    public Color m_clAmbient = Color.white;

    public GameRenderSetting()
    {
    }

    private void Start()
    {
        RenderSettings.fog = this.m_bFog;
        RenderSettings.fogColor = this.m_fogColor;
        RenderSettings.fogDensity = this.m_fogDen;
        RenderSettings.fogMode = this.m_fogMode;
        RenderSettings.ambientLight = this.m_clAmbient;
    }

    private void OnDestroy()
    {
        RenderSettings.fog = false;
    }
}
