/*
 * Removes its GameObject once the attached AudioSource stops playing, or right away if there is
 * none. The static nNum counts live instances that had an AudioSource: Start increments it and
 * OnDestroy decrements it.
 */
using UnityEngine;

public class AutoDestroySound : MonoBehaviour
{
    public static int nNum;
	private AudioSource audioUse = null;
    private bool m_bRef = false;

	void Start ()
    {
		audioUse = this.GetComponent<AudioSource>();

        if (audioUse != null)
        {
            ++AutoDestroySound.nNum;
            // This flag lets OnDestroy decrement only for instances that incremented, keeping nNum
            // balanced.
            this.m_bRef = true;
        }
    }

    void Update()
    {
        if(this.audioUse != null)
        {
            if(this.audioUse.isPlaying == false)
            {
                Destroy(this.gameObject);
            }
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }
    }

    void OnDestroy()
    {
        if (this.m_bRef == true)
        {
            --AutoDestroySound.nNum;
        }

    }
}
