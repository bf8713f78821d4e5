// Stand-in of the font-drawing plug-in's text component (TypogenicText): keeps the text, size and
// colours set on it and draws nothing, so the drawn text measures 0 by 0. There is no dictionary
// of words for line breaks, so a line may break after any character.
using System.Linq;
using UnityEngine;

public class TypogenicText : MonoBehaviour
{
	public string Text = string.Empty;
	public float Size = 16f;
	public Color ColorTopLeft = Color.white;
	public Color ColorBottomLeft = Color.white;

	/// <summary>The size of the drawn text in world units.</summary>
	public float Width { get { return 0f; } }
	public float Height { get { return 0f; } }

	public void RebuildMesh() { }

	public void ChangeFont(string fontName, int language) { }

	public static void InitDict() { }

	/// <summary>The text cut where a line may break.</summary>
	public static string[] GetWordArr(string text)
	{
		return text.Select(c => c.ToString()).ToArray();
	}
}
