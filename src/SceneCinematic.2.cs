/*
 * Plays a cinematic loaded from an asset bundle and, when it ends, moves on to the next scene.
 * Completion comes either from an AnimationCallBack already in the prefab or by polling the
 * Animator when the prefab has none. The next scene and the music are static, so they must be set
 * before this scene loads.
 */
using System;
using UnityEngine;

public partial class SceneCinematic : MonoBehaviour
{
	private GameObject m_cinematic;

	private Animator m_anim;

	private AnimationCallBack m_animCallback;

	private bool m_bNoCallBackMode;

	public static string m_strNextScene = "SceneBattle";

	public static string m_strMusic = string.Empty;

	private void Start()
	{
		SceneManage.PlayBGMusic(string.Empty, true, 0f);
		// The bundle name and the asset name are both the lowercased cinematic name, and
		// LoadCinematic receives the instance.
		StartCoroutine(ABLoader.InstFromAssetBundleAsync(m_strCinematicName.ToLower(), m_strCinematicName.ToLower(), LoadCinematic));
		SceneManage.m_bMainSceneInit = true;
	}

	private void LoadCinematic(GameObject go, int nTag)
	{
		m_cinematic = go;
		m_animCallback = m_cinematic.GetComponentInChildren<AnimationCallBack>();
		if (m_animCallback == null)
		{
			// When the prefab has no callback component, one is added so EndAnimation stays wired,
			// and Update polls the Animator instead.
			m_bNoCallBackMode = true;
			m_animCallback = m_cinematic.AddComponent<AnimationCallBack>();
			m_anim = m_cinematic.GetComponentInChildren<Animator>();
		}
		m_animCallback.m_cbEndAnimate = EndAnimation;
		StoryRuntime.Get().RunStory();
		if (!m_strMusic.Equals(string.Empty))
		{
			SceneManage.PlayBGMusic(m_strMusic, true, 0f);
		}
		ABLoader.Unload(m_strCinematicName.ToLower(), false);
	}

	private void Update()
	{
		if (!ABLoader.IsReady())
		{
			return;
		}
		// Layer 0 counting as finished at 98 % normalized time; EndAnimation is called on every
		// such frame until it goes through.
		if (m_bNoCallBackMode && m_cinematic != null && m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98f)
		{
			EndAnimation();
		}
		StoryRuntime.Get().Update();
	}

	public void EndAnimation()
	{
		// Does nothing while story dialogue is talking, so the scene waits for the conversation to
		// finish.
		if (!StoryRuntime.Get().IsTalking())
		{
			SceneManage.StopSound();
			StorySystem.SendGameMessage("cinematic_end");
			m_strMusic = string.Empty;
			if (m_CinematicScript != null)
			{
				m_CinematicScript.NextScene();
			}
			else if (!m_strNextScene.Equals(string.Empty))
			{
				SceneManage.SetNextSceneNameFade(m_strNextScene, false);
			}
			m_CinematicScript = null;
		}
	}
}
