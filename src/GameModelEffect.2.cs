/*
 * Runs a spawned model effect. Start matches the Animator speed to GamePlay.s_staticSpeed.
 * StartFadeOut starts a roughly one-second fade toward transparent gray, after which the parent,
 * or the object itself, is destroyed. Separately, the whole root hierarchy is destroyed ten
 * seconds after the first Update.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class GameModelEffect : MonoBehaviour
{

    void Awake()
    {
     }
    void Start()
    {
        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.speed = GamePlay.s_staticSpeed;
        }

    }
    void Update()
    {
        if (m_bFadeOut)
        {
            m_fAlpha -= Time.deltaTime;
            if (m_fAlpha < 0)
            {
                m_fAlpha = 0;
                if (transform.parent != null)
                    Destroy(transform.parent.gameObject);
                else
                    Destroy(gameObject);
            }
            else
            {
                // The whole colour is replaced, not just its alpha, so faded materials also turn
                // gray.
                Color cl = Color.gray;
                cl.a = m_fAlpha;
                ChangeColor(cl);
            }

        }


        // This timer runs whether or not a fade is in progress.
        m_fTime += Time.deltaTime;
        if (m_fTime > 10)
        { 
            DestroyRoot();
        }
    }
    void ChangeColor(Color cl)
    {
        if (fbxRenderers == null)
        {
            // Renderers and all of their materials are collected on the first call only; renderers
            // added later are not recoloured.
            fbxRenderers = gameObject.GetComponentsInChildren<Renderer>();
            m_listMat = new List<Material>();
            Renderer fbxRenderer;
            int k;
            for (k = 0; k < fbxRenderers.Length; k++)
            {
                fbxRenderer = fbxRenderers[k];

                foreach (Material m in fbxRenderer.materials)
                {
                    Material mat = m;
                    m_listMat.Add(mat);
                }
            }
        }
        for (int i = 0; i < m_listMat.Count; i++)
        {
            Material mat = m_listMat[i];
            if (mat != null)
            {
                mat.color = cl;
            }
        }
    }
    public void DestroyRoot()
    {
        if (transform.root == null)
            Destroy(gameObject);
        else
            Destroy(transform.root.gameObject);
    }
    public void StartFadeOut()
    {
        m_fAlpha = 1;
        m_bFadeOut = true;
    }
}
