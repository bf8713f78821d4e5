/*
 * Destroys its GameObject once the attached AudioSource stops playing, or on the first frame if it
 * has none, while nNum counts the live instances that found an AudioSource.
 */
using UnityEngine;

public class AutoDestroySound : MonoBehaviour {
	public static int nNum = 0;
	AudioSource audioUse;
	void Start()
	{
		audioUse = GetComponent<AudioSource>();
		if(audioUse != null)
		{
			AutoDestroySound.nNum++;
			m_bRef = true;
		}
	}

	void Update()
	{
		if(audioUse != null)
		{
			if(audioUse.isPlaying == false)
			{
				Destroy(this.gameObject);
			}
		}else
		{
			Destroy (this.gameObject);
		}
	}
	/// <summary>
	/// Set only when Start incremented nNum, so OnDestroy decrements it at most once per increment.
	/// </summary>
	bool m_bRef = false;
	void OnDestroy()
	{
		if(m_bRef)
		{
			AutoDestroySound.nNum--;
		}
	}
}
