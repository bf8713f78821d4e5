/*
 * Fades all child SpriteRenderers from transparent to opaque. Start gathers the renderers and sets
 * their alpha to zero, and Update raises the alpha by fadeSpeed per second. OnEnable restarts the
 * fade only if it has not finished.
 */
using UnityEngine;
using System.Collections;

public class Fade : MonoBehaviour
{
    /// <summary>
    /// Mode 0 fades in; Update sets it to 100 once alpha reaches 1, which stops further fading.
    /// </summary>
    public int FadeMode = 0; //0 Fade In

    private System.Collections.ArrayList m_mat;
    private float fFadeIn;
    public float fadeSpeed = 0.5f;

    void Start()
    {
        m_mat = new System.Collections.ArrayList();
        if (FadeMode == 0)
        {
            fFadeIn = 0;
        }

        SpriteRenderer[] mats = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < mats.Length; i++)
        {
            m_mat.Add(mats[i]);
            Color c = mats[i].color;
            c.a = fFadeIn;
            mats[i].color = c;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (FadeMode == 0)
        {
            foreach (SpriteRenderer mat in m_mat)
            {
                Color c = mat.color;
                c.a = fFadeIn;
                mat.color = c;
            }
            // At the default speed of 0.5, the fade takes two seconds.
            fFadeIn += Time.deltaTime * fadeSpeed;
            if (fFadeIn > 1)
            {
                fFadeIn = 1;
                FadeMode = 100;
            }
        }

    }

    private void OnEnable()
    {
        // After the fade completes, FadeMode is 100, so re-enabling keeps the sprites at their
        // current alpha instead of fading again.
        if (FadeMode == 0)
        {
            fFadeIn = 0;
        }

        // OnEnable can run before Start, when the renderer list does not exist yet.
        if (m_mat == null)
            return;

        foreach (SpriteRenderer mat in m_mat)
        {
            Color c = mat.color;
            c.a = fFadeIn;
            mat.color = c;
        }
    }
}
