/*
 * Waits just over one second, then calls the optional end-load callback, runs the story and
 * destroys itself.
 */
using UnityEngine;

public partial class AdLoading : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		m_fTime = 0;
		int rand = Random.Range(0, 3);
	}

	void Update()
	{
		m_fTime += Time.deltaTime;
		if (m_fTime > 1)
		{
			if (m_acEndLoad != null)
				m_acEndLoad();

			StoryRuntime.Get().RunStory();
			Destroy(gameObject);
		}
	}
}
