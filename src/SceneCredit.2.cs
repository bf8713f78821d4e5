/*
 * Shows the credits over another scene. The first mouse release unloads this level and calls the
 * static return callback.
 */
using System;
using UnityEngine;

public partial class SceneCredit : MonoBehaviour
{
	public static Action s_acAfterLoadDone;

	public static Action s_acBackToOriginScene;

	private void Start()
	{
		SceneManage.PlayBGMusic("title");
		if (s_acAfterLoadDone != null)
		{
			s_acAfterLoadDone();
		}
		m_nstate = 0;
	}

	private void Update()
	{
		if (m_nstate == 0)
		{
			if (Input.GetMouseButtonUp(0))
			{
				m_nstate = 1;
			}
		}
		else if (m_nstate == 1)
		{
			// Reached one frame after the click, and repeated on every later frame while this
			// object still exists.
			Application.UnloadLevel("SceneCredit");
			if (s_acBackToOriginScene != null)
			{
				s_acBackToOriginScene();
			}
		}
	}
}
