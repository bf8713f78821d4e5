/*
 * Manages a one-shot stage particle effect. Awake sets the playback speed of every particle system
 * under the hierarchy root to the global play speed. Start plays a hit sound unless bNoSound is
 * set and works out how long the effect should live, and Update destroys the object once that time
 * has passed. PlaySound is a separate coroutine that loads the clip asynchronously and plays it on
 * its own audio object that persists across scene loads.
 */
using System.Collections;

using UnityEngine;

// Class for Stage Particle
public class GameParticle : MonoBehaviour
{
    public bool bNoSound = false;
    public string m_strSound = string.Empty;

    ParticleSystem[] m_arrPar;

    float fTime = 0f;
    float fMaxTime = 0f;

    void Awake()
    {
        GameObject particleHolder = this.gameObject;

        if (transform.root != null)
            particleHolder = transform.root.gameObject;

        ParticleSystem[] par = particleHolder.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem p in par)
        {
            p.playbackSpeed = GamePlay.s_staticSpeed;
        }
    }

    void Start()
    {
        m_arrPar = GetComponentsInChildren<ParticleSystem>();

        if (!bNoSound)
        {
            if (m_strSound == string.Empty)
                m_strSound = "hit";

            SceneManage.PlaySound(m_strSound, false);
        }

        fTime = 0f;
        fMaxTime = 0f;

        foreach (ParticleSystem p in m_arrPar)
        {
            if (p != null)
            {
                // Lifetime is the longest duration plus start delay among child systems: a 2 s
                // system with a 0.5 s delay beats a 2.4 s system with no delay, giving 2.5 s. With
                // no systems it stays 0, and the object is destroyed on the first frame that has
                // elapsed time.
                if (fMaxTime < (p.duration + p.startDelay))
                {
                    fMaxTime = (p.duration + p.startDelay);
                }
            }
        }

        if (fMaxTime > 10f)
            fMaxTime = 10f;
    }

    /// <summary>
    /// Play sound when load particle
    /// </summary>
    /// <returns></returns>
    public System.Collections.IEnumerator PlaySound()
    {
        if (!bNoSound)
        {
            string strSound = "sound/SFX/";

            if (m_strSound == string.Empty)
            {
                strSound += "hit";
                m_strSound = "hit";
            }
            else strSound += m_strSound;

            // The bundle lookup uses the lowercased sound name, while the Resources fallback uses
            // the folder path with the name in its original case.
            AssetBundleRequest rq = ABLoader.LoadAsync("sound_effect", m_strSound.ToLower(), typeof(AudioClip));

            if (rq != null)
            {
                while (!rq.isDone)
                    yield return new WaitForEndOfFrame();

                GameObject go = new GameObject();
                AudioSource au = go.AddComponent<AudioSource>();
                go.AddComponent<AutoDestroySound>();
                au.dopplerLevel = 0f;

                au.PlayOneShot(rq.asset as AudioClip);

                // The player object is kept across a scene load, so a sound started just before a
                // scene change keeps playing.
                DontDestroyOnLoad(go);
            }
            else
            {
                ResourceRequest rq2 = Resources.LoadAsync(strSound, typeof(AudioClip));

                while (!rq2.isDone)
                    yield return new WaitForEndOfFrame();

                GameObject go = new GameObject();
                AudioSource au = go.AddComponent<AudioSource>();
                go.AddComponent<AutoDestroySound>();
                au.dopplerLevel = 0f;

                au.PlayOneShot(rq2.asset as AudioClip);

                DontDestroyOnLoad(go);
            }
        }
    }

    void Update()
    {
        fTime += Time.deltaTime;

        if (fTime > fMaxTime)
        {
            GameObject.Destroy(gameObject);
        }
    }
}
