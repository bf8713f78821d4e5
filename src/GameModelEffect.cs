/*
 * Drives a spawned model's lifetime: Start matches its animator speed to the global play speed,
 * StartFadeOut begins a fade to transparent gray lasting about one second that ends by destroying
 * the parent (or the object itself), and a separate ten-second timer destroys the whole root
 * hierarchy whether or not a fade started.
 */
using System.Collections.Generic;

using UnityEngine;

public class GameModelEffect : MonoBehaviour
{
    private bool  m_bFadeOut;
    private float m_fAlpha  = 1.0f;
    private float m_fTime;

    Renderer[] fbxRenderers;
    List<Material> m_listMat;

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
            // Alpha drops by elapsed seconds, so a fade that starts at 1.0 goes below zero after
            // about one second of frames.
            m_fAlpha -= Time.deltaTime;

            if (m_fAlpha < 0f)
            {
                m_fAlpha = 0f;

                if (transform.parent != null)
                { 
                    GameObject.Destroy(transform.parent.gameObject);
                }
                else
                {
                    GameObject.Destroy(gameObject);
                }
            }
            else
            {
                Color cl = Color.gray;
                cl.a = m_fAlpha;
                ChangeColor(cl);
            }
        }

        // limit time to delete, if something wrong -> this stay on game -> remove 
        m_fTime += Time.deltaTime;
        // This timer runs from the first Update regardless of the fade, so an instance that never
        // fades is still removed after ten seconds of updates.
        if (m_fTime > 10f)
        {
            DestroyRoot();
        }
    }

    void ChangeColor(Color cl)
    {
        Material mat;
        // Materials are gathered once, on the first color change, and reused on later frames, so
        // renderers added afterwards are not tinted.
        if (fbxRenderers == null)
        {
            fbxRenderers = gameObject.GetComponentsInChildren<Renderer>();

            m_listMat = new List<Material>();
            foreach (Renderer fbx in fbxRenderers)
            {
                foreach (Material mat1 in fbx.materials)
                {
                    mat = mat1;
                    m_listMat.Add(mat);
                }
            }
        }

        for (int i = 0; i < m_listMat.Count; i++)
        {
            mat = m_listMat[i];

            if (mat != null)
                mat.color = cl;
        }
    }

    public void DestroyRoot()
    {
        if (transform.root == null)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        
        GameObject.Destroy(transform.root.gameObject);
    }

    public void StartFadeOut()
    {
        m_fAlpha = 1.0f;
        m_bFadeOut = true;
    }
}
