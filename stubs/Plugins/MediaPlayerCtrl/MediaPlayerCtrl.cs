// Stand-in of the video player plug-in (MediaPlayerCtrl): there is no video to play, so a movie
// that is played ends at the next frame (OnEnd) and its position stays 0.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public delegate void VideoEnd();

	public string m_strFileName;
	public VideoEnd OnEnd;

	private bool m_playing;

	public void Play()
	{
		m_playing = true;
	}

	/// <summary>Milliseconds played.</summary>
	public int GetSeekPosition() { return 0; }

	private void Update()
	{
		if (!m_playing)
			return;
		m_playing = false;
		OnEnd?.Invoke();
	}
}
