// Stand-in of the web view plug-in (UniWebView): there is no browser, so a page loads and shows
// nothing and sends no message. A view that is shown closes at the next frame, as when the player
// presses back: it asks OnWebViewShouldClose and, on true, removes itself.
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public struct UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top;
		this.left = left;
		this.bottom = bottom;
		this.right = right;
	}
}

/// <summary>A message a page sends through a uniwebview:// link: its path.</summary>
public class UniWebViewMessage
{
	public string path;
}

public class UniWebView : MonoBehaviour
{
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

	public event WebViewShouldCloseDelegate OnWebViewShouldClose;
	public event ReceivedMessageDelegate OnReceivedMessage;

	public string url;
	public UniWebViewEdgeInsets insets;

	private bool m_shown;

	public void SetSpinnerLabelText(string text) { }

	public void Load() { }

	public void Load(string url) { this.url = url; }

	public void CleanCache() { }

	public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f)
	{
		m_shown = true;
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f)
	{
		m_shown = false;
	}

	private void Update()
	{
		if (!m_shown)
			return;
		m_shown = false;
		if (OnWebViewShouldClose != null && OnWebViewShouldClose(this))
			Destroy(this);
	}
}
