/*
 * Plays a one-shot particle effect. Awake sets the playback speed of every particle system under
 * the root to GamePlay.s_staticSpeed. Start plays the effect's sound, using "hit" when none is
 * set, and sets the lifetime to the longest duration plus start delay among the child systems,
 * capped at ten seconds. Update destroys the object once that time has passed. PlaySound is a
 * coroutine that loads the clip asynchronously and plays it on a new object that survives scene
 * loads.
 */
using System.Collections;
using UnityEngine;

public partial class GameParticle : MonoBehaviour
{
   
    void Awake()
    {
        GameObject goParRoot = gameObject;
        if (transform.root != null)
        {
            goParRoot = transform.root.gameObject;
        }
        ParticleSystem[] parList = goParRoot.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in parList)
        {
            ps.playbackSpeed = GamePlay.s_staticSpeed;
        }

    }

    void Start()
    {
        
        m_arrPar = GetComponentsInChildren<ParticleSystem>();
        if (!bNoSound)
        {
            if (m_strSound == string.Empty)
            {
                m_strSound = "hit";
            }
            SceneManage.PlaySound(m_strSound, false);

            
        }
        fTime = 0;
        fMaxTime = 0;
        ParticleSystem part;
        for (int i = 0; i < m_arrPar.Length; i++)
        {
            part = m_arrPar[i];
            // For example, systems lasting 2 + 0.5 and 3 + 0 seconds give a lifetime of 3. A
            // result of 12 is cut to 10 below.
            if (part != null && fMaxTime < part.duration + part.startDelay)
            {
                fMaxTime = part.duration + part.startDelay;
            }
        }
        if (fMaxTime > 10)
        {
            fMaxTime = 10;
        }
    }


    public IEnumerator PlaySound()
    {
        if (!bNoSound)
        {
            string strSound = "sound/SFX/";
            if (m_strSound == string.Empty)
            {
                strSound += "hit";
                m_strSound = "hit";
            }
            else
            {
                strSound += m_strSound;
            }
            // The bundle lookup uses the lowercased name. When LoadAsync returns null, the clip is
            // loaded from Resources under the sound/SFX/ path instead.
            AssetBundleRequest rq = ABLoader.LoadAsync("sound_effect", m_strSound.ToLower(), typeof(AudioClip));
            if (rq != null)
            {
                while (!rq.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                GameObject go = new GameObject();
                AudioSource au = go.AddComponent<AudioSource>();
                go.AddComponent<AutoDestroySound>();
                au.dopplerLevel = 0.0f;
                au.PlayOneShot((AudioClip)rq.asset);
                // Each playback creates its own audio object, with AutoDestroySound attached, that
                // survives scene loads.
                DontDestroyOnLoad(go);
            }
            else
            {
                ResourceRequest rq2 = Resources.LoadAsync(strSound, typeof(AudioClip));
                while (!rq2.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                GameObject go = new GameObject();
                AudioSource au = go.AddComponent<AudioSource>();
                go.AddComponent<AutoDestroySound>();
                au.dopplerLevel = 0.0f;
                au.PlayOneShot((AudioClip)rq2.asset);
                DontDestroyOnLoad(go);
            }
        }
    }

    void Update()
    {
        fTime += Time.deltaTime;
        if (fTime > fMaxTime)
            Destroy(gameObject);
    }





}
