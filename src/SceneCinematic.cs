/*
 * Plays a cinematic from the asset bundle named in a static field, then moves on. Other code sets
 * the static name, next scene, music and optional Cinematic script before this scene loads. If the
 * loaded object has no AnimationCallBack, one is added and Update polls the Animator to find the
 * end. EndAnimation then hands off to the Cinematic script if one is set, or else fades to the
 * next scene name.
 */
using System;
using UnityEngine;

public class SceneCinematic : MonoBehaviour
{
	public static string m_strCinematicName;

	public static string m_strNextScene = "SceneBattle";

	public static string m_strMusic = string.Empty;

	public static Cinematic m_CinematicScript;

	private GameObject m_cinematic;

	private AnimationCallBack m_animCallback;

	private bool m_bNoCallBackMode;

	private Animator m_anim;

	private int m_nState;

	private string m_strCinematicUse;

	private void Start()
	{
		SceneManage.PlayBGMusic(string.Empty, true, 0f);
		// The bundle name and the asset name are both the lower-cased cinematic name.
		// LoadCinematic receives the instance.
		StartCoroutine(ABLoader.InstFromAssetBundleAsync(SceneCinematic.m_strCinematicName.ToLower(), SceneCinematic.m_strCinematicName.ToLower(), new Action<GameObject, int>(this.LoadCinematic), 0, null));
		SceneManage.m_bMainSceneInit = true;
	}

	private void LoadCinematic(GameObject go, int nTag)
	{
		this.m_cinematic = go;
		this.m_animCallback = this.m_cinematic.GetComponentInChildren<AnimationCallBack>();
		if (this.m_animCallback == null)
		{
			// Without a built-in callback, this mode caches the Animator so Update can poll its
			// progress.
			this.m_bNoCallBackMode = true;
			this.m_animCallback = this.m_cinematic.AddComponent<AnimationCallBack>();
			this.m_anim = this.m_cinematic.GetComponentInChildren<Animator>();
		}
		this.m_animCallback.m_cbEndAnimate = new Action(this.EndAnimation);
		StoryRuntime.Get().RunStory();
		if (!SceneCinematic.m_strMusic.Equals(string.Empty))
		{
			SceneManage.PlayBGMusic(SceneCinematic.m_strMusic, true, 0f);
		}
		// Passing false unloads only the bundle and keeps the instantiated cinematic alive.
		ABLoader.Unload(SceneCinematic.m_strCinematicName.ToLower(), false);
	}

	private void Update()
	{
		if (!ABLoader.IsReady())
		{
			return;
		}
		// In polling mode, a normalized time of 0.98 or more on layer 0 counts as finished.
		if (this.m_bNoCallBackMode && this.m_cinematic != null && this.m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.98f)
		{
			this.EndAnimation();
		}
		StoryRuntime.Get().Update();
	}

	public void EndAnimation()
	{
		// Ending waits while story dialogue is running. In polling mode, Update retries on the
		// next frame.
		if (StoryRuntime.Get().IsTalking())
		{
			return;
		}
		this.m_bNoCallBackMode = false;
		SceneManage.StopSound();
		StorySystem.SendGameMessage("cinematic_end");
		// Music and script are reset so the next cinematic starts clean. m_strNextScene keeps its
		// value.
		SceneCinematic.m_strMusic = string.Empty;
		if (SceneCinematic.m_CinematicScript != null)
		{
			SceneCinematic.m_CinematicScript.NextScene();
		}
		else if (!SceneCinematic.m_strNextScene.Equals(string.Empty))
		{
			SceneManage.SetNextSceneNameFade(SceneCinematic.m_strNextScene, false, false);
		}
		SceneCinematic.m_CinematicScript = null;
	}
}
