// Stand-in of the clipboard plug-in (UniPasteBoard): keeps the string in memory; there is no device clipboard.
public static class UniPasteBoard
{
	private static string s_clipboard = string.Empty;

	public static void SetClipBoardString(string text)
	{
		s_clipboard = text;
	}
}
