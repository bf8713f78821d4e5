/*
 * Applies the shared game speed to this object's Animator and to every particle system under its
 * root, so their effects run in step with gameplay.
 */
using UnityEngine;

public class ShaderControl : MonoBehaviour
{
    void Awake()
    {
        GameObject goRoot = gameObject;
        if (transform.root != null)
            goRoot = transform.root.gameObject;

        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.speed = GamePlay.s_staticSpeed;
        }

        ParticleSystem[] goConvert = goRoot.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem tap in goConvert)
        {
            tap.playbackSpeed = GamePlay.s_staticSpeed;
        }
    }
}
