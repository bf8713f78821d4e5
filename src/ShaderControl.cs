/*
 * Matches this object's Animator and every particle system under the root object to the shared
 * GamePlay.s_staticSpeed. This happens once, at Awake, so later changes to that speed do not reach
 * them.
 */
using UnityEngine;

public class ShaderControl : MonoBehaviour {
	// Use this for initialization
    void Awake() {
        
        GameObject root = this.gameObject;
        if (transform.root != null) {
            root = transform.root.gameObject;
        }
        
        Animator ator = GetComponent<Animator>();
        if (ator != null) {
            ator.speed = GamePlay.s_staticSpeed;
        }

        ParticleSystem[] ps = root.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in ps) {
            p.playbackSpeed = GamePlay.s_staticSpeed;
        }
    }
}
