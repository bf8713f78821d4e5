// Stand-in of the in-app browser plug-in (InAppBrowser): there is no browser; opening a page shows nothing.
public static class InAppBrowser
{
	public class DisplayOptions
	{
		public bool displayURLAsPageTitle;
		public bool hidesTopBar;
		public string browserBackgroundColor;
		public string pageTitle;
	}

	public static void OpenURL(string url, DisplayOptions options) { }

	public static void ClearCache() { }
}
