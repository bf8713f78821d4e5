/*
 * Plays title music, runs an optional static callback once loaded, and on a mouse release unloads
 * the credits scene and runs an optional return callback.
 */
using System;
using UnityEngine;

public class SceneCredit : MonoBehaviour
{
	internal static Action s_acAfterLoadDone;

	internal static Action s_acBackToOriginScene;

	private int m_nstate;

	private void Start()
	{
		SceneManage.PlayBGMusic("title", true, 0f);
		if (SceneCredit.s_acAfterLoadDone != null)
		{
			SceneCredit.s_acAfterLoadDone();
		}
		this.m_nstate = 0;
	}

	private void Update()
	{
		// m_nstate 0 waits for a click. State 1 unloads the scene and calls the return callback.
		if (this.m_nstate == 0)
		{
			if (Input.GetMouseButtonUp(0))
			{
				this.m_nstate = 1;
			}
		}
		else if (this.m_nstate == 1)
		{
			Application.UnloadLevel("SceneCredit");
			if (SceneCredit.s_acBackToOriginScene != null)
			{
				SceneCredit.s_acBackToOriginScene();
			}
		}
	}
}
