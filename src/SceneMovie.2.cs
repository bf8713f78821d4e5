/*
 * Plays the cinematic named by m_strCinematicName through a MediaPlayerCtrl child, with a song and
 * an optional subtitle track picked by the current language. Before the end, each frame shows the
 * subtitle whose time range holds the player's seek position. The video's end, or OnSkip, sets
 * m_bEndMovie and runs the story. Unless dialogue starts, it then moves to the next scene and
 * restores the music that played before.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.IO;
using UnityEngine.UI;
using napkin;

public partial class SceneMovie : MonoBehaviour {

    /// <summary>
    /// Static, so values set before this scene loads are read by Start and OnSkip.
    /// </summary>
    static public string m_strCinematicName = "intro.mp4";
    static public string m_strNextScene = "";

    private partial class SubTitle
    {
        public SubTitle(long start, long end, string strText)
        {
            m_nStart = start;
            m_nEnd = end;
            m_strTextShow = strText;
        }

        public string TEXTSHOW { get { return m_strTextShow; } }

        internal bool IsInTime(int nTime)
        {
            // Both ends are inclusive, in whatever time unit GetSeekPosition returns.
            if (nTime >= m_nStart && nTime <= m_nEnd) return true;
            else return false;
        }
    }

    private void Start()
    {
        if (!ABLoader.IsReady()) return;

        m_mediaPlayer = GetComponentInChildren<MediaPlayerCtrl>();
        m_subtitle = GameObject.Find("Canvas/subtitle").GetComponent<Text>();

        LoadSubTitleAndSound();
    }

    void LoadSubTitleAndSound()
    {
        // Names come from the video name: for intro.mp4 and a language code en, strSub is
        // intro_sub, strSong is intro_s_en and the JSON key is sub_en.
        string strSub = m_strCinematicName.Replace(".mp4", "_sub");
        string strSubLang = OptionSetting.GetCurLanguageCodeName();
        string strSong = m_strCinematicName.Replace(".mp4", "_s_" + strSubLang);

        JsonData subDataRoot = GameUtil.GetJsonFromFileResources(strSub);

        string strLabelJD = "sub_" + OptionSetting.GetCurLanguageCodeName();

        // Without a key for the current language, m_listSub stays null and Update shows no
        // subtitles.
        if (GameUtil.JsonDataContainsKey(subDataRoot, strLabelJD))
        {
            m_listSub = new List<SubTitle>();

            JsonData jdSpec = subDataRoot[strLabelJD];

            JsonData jdStart = jdSpec["start"];
            JsonData jdEnd = jdSpec["end"];
            JsonData jdText = jdSpec["text"];

            // start, end and text are parallel arrays read by index, and the length of start sets
            // the count, so end and text need at least as many entries.
            for (int i = 0; i < jdStart.Count; i++)
            {
                long start = long.Parse(jdStart[i].ToString());
                long end = long.Parse(jdEnd[i].ToString());
                string strText = jdText[i].ToString();

                SubTitle sb = new SubTitle(start, end, strText);
                m_listSub.Add(sb);
            }
        }

        // movie container
        m_mediaPlayer.m_strFileName = m_strCinematicName;
        m_mediaPlayer.Play();

        m_mediaPlayer.OnEnd = videoEnd;

        //Sound
        m_strOldSong = SceneManage.s_strCurrentMusic;
        // The current music is saved first so OnSkip can restore it; the movie song plays once
        // with a one-second fade.
        SceneManage.PlayBGMusic(strSong,loop:false,fadeTime:1);
        
        SceneManage.m_bMainSceneInit = true;
    }

    public void LoadClip(string fileName, Action<AudioClip> onLoadingCompleted)
    {
        string filePath = Application.streamingAssetsPath;
        var file = Path.Combine(filePath, fileName);
        StartCoroutine(LoadClipCoroutine(file, onLoadingCompleted));
    }

    /// <summary>
    /// Polls the request once a frame until it is done, hands the clip to the callback if one was
    /// given, then disposes the request.
    /// </summary>
    IEnumerator LoadClipCoroutine(string file, Action<AudioClip> onLoadingCompleted)
    {
        WWW request = new WWW("file:///" + file);

        while (!request.isDone)
            yield return null;

        if (onLoadingCompleted != null)
            onLoadingCompleted(request.GetAudioClip(true, true));

        request.Dispose();
        request = null;
    }

    void videoEnd()
    {
        OnSkip();
    }
    
    // Update is called once per frame
    void Update ()
    {
        if (!ABLoader.IsReady()) return;

        if (m_bEndMovie)
        {
            StoryRuntime.Get().Update();
        }
        else
        {
            // After the end, the story runtime takes over and subtitles stop updating.
            if (m_listSub != null) ProcessSubTitle();
        }
	}

    void ProcessSubTitle()
    {
        int index = -1;
        int time =  m_mediaPlayer.GetSeekPosition();

        // The first subtitle whose range holds the time wins; if none does, the text is cleared.
        for (int i = 0; i < m_listSub.Count; i++)
        {
            if (m_listSub[i].IsInTime(time))
            {
                index = i;
                break;
            }
        }

        if (m_subtitle != null)
        {
            if (index > -1) m_subtitle.text = m_listSub[index].TEXTSHOW;
            else m_subtitle.text = "";
        }
    }

    public void OnSkip()
    {
        m_bEndMovie = true;

        StoryRuntime.Get().RunStory();
        // If the story starts dialogue, this call skips the scene change and the music restore.
        if (StoryRuntime.Get().IsTalking()) return;

        StorySystem.SendGameMessage("cinematic_end");
       
        // A cinematic script, when set, moves to the next scene; otherwise m_strNextScene is used
        // unless it is empty, and with neither the scene stays.
        if (m_CinematicScript != null)
        {
            m_CinematicScript.NextScene();
        }
        else if (!m_strNextScene.Equals(""))
        {
            SceneManage.SetNextSceneNameFade(m_strNextScene);
        }

        // The music saved before the movie plays again, looping.
        SceneManage.PlayBGMusic(m_strOldSong, true,0f);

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
}
