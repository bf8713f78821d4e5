/*
 * Fades in every child sprite from transparent to opaque while FadeMode is 0. Each frame the alpha
 * rises by fadeSpeed per second. Once the alpha passes 1 it is clamped and FadeMode becomes 100,
 * which stops further changes. Start caches the renderers in m_mat, and OnEnable reapplies the
 * current alpha, resetting it to 0 while still fading.
 */
using UnityEngine;
using System.Collections;

public partial class Fade : MonoBehaviour
{


    // Use this for initialization
    void Start()
    {
        m_mat = new ArrayList();
        if (FadeMode == 0)
        {
            fFadeIn = 0;
        }
        SpriteRenderer[] bundles = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < bundles.Length; i++)
        {
            m_mat.Add(bundles[i]);
            Color color = bundles[i].color;
            color.a = fFadeIn;
            bundles[i].color = color;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (FadeMode == 0)
        {
            foreach (SpriteRenderer m_Mat in m_mat)
            {
                Color CTemp = m_Mat.color;
                CTemp.a = fFadeIn;
                m_Mat.color = CTemp;
            }
            // For example, with fadeSpeed 2 the sprites reach full opacity after about half a
            // second.
            fFadeIn = fFadeIn + Time.deltaTime * fadeSpeed;
            if (fFadeIn > 1)
            {
                fFadeIn = 1;
                FadeMode = 100;
            }
        }
    }

    void OnEnable()
    {
        if (FadeMode == 0)
        {
            fFadeIn = 0;
        }
        // OnEnable can run before Start has built the renderer list, so the reapply step is
        // skipped then.
        if (m_mat == null)
            return;

        foreach (SpriteRenderer m_Mat in m_mat)
        {
            Color CTemp = m_Mat.color;
            CTemp.a = fFadeIn;
            m_Mat.color = CTemp;
        }
    }
}
