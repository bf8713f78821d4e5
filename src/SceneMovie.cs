/*
 * Plays the cinematic named by the static m_strCinematicName with MediaPlayerCtrl. It adds
 * subtitles and a soundtrack in the current language, then hands off to the next scene. Start
 * loads a "_sub" JSON resource whose "sub_<language>" entry holds parallel start, end and text
 * arrays. It starts the video and swaps the background music for the cinematic track. Each frame,
 * Update shows the first subtitle whose range contains the player's seek position. When the video
 * ends or is skipped, OnSkip runs the story, sends "cinematic_end" and goes to the next scene. A
 * Cinematic script takes priority over m_strNextScene.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SceneMovie : MonoBehaviour
{
    /// <summary>
    /// Static settings read by this scene. m_CinematicScript is cleared after each hand-off;
    /// m_strNextScene is used only when no script is set.
    /// </summary>
    public static Cinematic m_CinematicScript = null;
    public static string m_strCinematicName = "intro.mp4";
    public static string m_strNextScene = string.Empty;

    private int m_nState = 0;
    private bool m_bEndMovie = false;

    private MediaPlayerCtrl m_mediaPlayer;
    private string m_strOldSong = string.Empty;
    
    private Text m_subtitle;
    private List<SubTitle> m_listSub;

    private void Start()
    {
        if (!ABLoader.IsReady()) return;
        
        m_mediaPlayer = gameObject.GetComponentInChildren<MediaPlayerCtrl>();
        m_subtitle = GameObject.Find("Canvas/subtitle").GetComponent<Text>();
        LoadSubTitleAndSound();
    }

    private void LoadSubTitleAndSound()
    {
        // For "intro.mp4" with language code L, the subtitle resource is "intro_sub" and the music
        // track is "intro_s_L".
        string subFileName = m_strCinematicName.Replace(".mp4", "_sub");
        string strLV = OptionSetting.GetCurLanguageCodeName();
        string strSoundName = m_strCinematicName.Replace(".mp4", "_s_" + strLV);

        JsonData data = GameUtil.GetJsonFromFileResources(subFileName);

        string key = "sub_" + OptionSetting.GetCurLanguageCodeName();

        // If the language key is missing, m_listSub stays null and Update skips subtitle handling.
        if( GameUtil.JsonDataContainsKey( data,key ) )
        {
            m_listSub = new List<SubTitle>();

            JsonData jsData = data[key];

            JsonData jsStart = jsData["start"];
            JsonData jsEnd = jsData["end"];
            JsonData jsText = jsData["text"];

            // The start array sets the count, so end and text need at least as many entries. Times
            // are parsed as long integers.
            for( int i = 0; i < jsStart.Count; i++ )
            {
                long start = long.Parse(jsStart[i].ToString());
                long end = long.Parse(jsEnd[i].ToString());
                string strText = jsText[i].ToString();

                m_listSub.Add(new SubTitle(start, end, strText ));
            }
        }

        m_mediaPlayer.m_strFileName = m_strCinematicName;
        m_mediaPlayer.Play();
        // The end callback routes a finished video through the same path as a manual skip.
        m_mediaPlayer.OnEnd = this.videoEnd;

        // The music playing before the cinematic is saved so OnSkip can restore it.
        m_strOldSong = SceneManage.s_strCurrentMusic;
        SceneManage.PlayBGMusic(strSoundName, false, 1.0f);
        SceneManage.m_bMainSceneInit = true;
    }

    /// <summary>
    /// Loads an audio file from streaming assets with a file URL and passes the clip to the
    /// callback, which may be null.
    /// </summary>
    public void LoadClip(string fileName, System.Action<AudioClip> onLoadingCompleted)
    {
        string appdataDir = Application.streamingAssetsPath;
        string file = Path.Combine(appdataDir, fileName);
        StartCoroutine(LoadClipCoroutine(file, onLoadingCompleted));
    }

    IEnumerator LoadClipCoroutine(String file, System.Action<AudioClip> onLoadingCompleted)
    {
        WWW request = new WWW("file:///" + file);
        while (!request.isDone)
        {
            yield return null;
        }

        if (onLoadingCompleted != null)
        {
            // The clip is requested as 3D and streamed; the request is disposed only after the
            // callback returns.
            onLoadingCompleted( request.GetAudioClip(true, true));
        }

        request.Dispose();
        request = null;
    }

    private void videoEnd()
    {
        OnSkip();
    }

    private void Update()
    {
        if (!ABLoader.IsReady()) return;
        
        if (m_bEndMovie)
        {
            // After the movie ends, only the story runtime is driven and subtitles stop updating.
            StoryRuntime.Get().Update();
        }
        else if ( m_listSub != null )
        {
            ProcessSubTitle();
        }
    }

    /// <summary>
    /// The first matching entry wins, so with ranges 0–1500 and 1500–3000 a time of 1500 shows the
    /// first text. When no entry matches, the subtitle is cleared.
    /// </summary>
    private void ProcessSubTitle()
    {
        int nCurIdx = -1;

        int nTime = m_mediaPlayer.GetSeekPosition();

        for (int i = 0; i < m_listSub.Count; i++)
        {
            if ( m_listSub[i].IsInTime(nTime) )
            {
                nCurIdx = i;
                break;
            }
        }

        if (m_subtitle != null)
        {
            if (nCurIdx > -1)
            {
                m_subtitle.text = m_listSub[nCurIdx].TEXTSHOW;
            }
            else
            {
                m_subtitle.text = string.Empty;
            }
        }
    }

    public void OnSkip()
    {
        m_bEndMovie = true;
        StoryRuntime.Get().RunStory();
        // If a story begins talking, the hand-off and music restore are skipped for this call.
        // m_bEndMovie is already true, so Update keeps the story running.
        if (StoryRuntime.Get().IsTalking()) return;

        StorySystem.SendGameMessage("cinematic_end");

        if (m_CinematicScript != null)
        {
            m_CinematicScript.NextScene();
        }
        else if (!m_strNextScene.Equals(string.Empty))
        {
            SceneManage.SetNextSceneNameFade(m_strNextScene);
        }

        // The saved track resumes looping and the cinematic script reference is dropped.
        SceneManage.PlayBGMusic( m_strOldSong, true, 0.0f);
        m_CinematicScript = null;
    }


    IEnumerator loadS()
    {
        string strFilePathLoad = Path.Combine(Application.streamingAssetsPath, "he0060kum");
        WWW w = new WWW("file:///" + strFilePathLoad);
        while (!w.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    protected IEnumerator CoroutinePlayMovie()
    {
        Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
        yield return new WaitForEndOfFrame();
        SceneManage.m_bMainSceneInit = true;
        StoryRuntime.Get().RunStory();
        m_bEndMovie = true;
    }

    /// <summary>
    /// One subtitle line, visible from m_nStart to m_nEnd inclusive, in the same units as the
    /// player's seek position.
    /// </summary>
    private class SubTitle
    {
        private long m_nStart;
        private long m_nEnd;
        private string m_strTextShow;

        public SubTitle(long start, long end, string strText)
        {
            m_nStart = start;
            m_nEnd = end;
            m_strTextShow = strText;
        }

        public string TEXTSHOW { get { return m_strTextShow; } }

        internal bool IsInTime(int nTime)
        {
            if (nTime >= m_nStart && nTime <= m_nEnd)
            {
                return true;
            }

            return false;
        }
    }
}
