// The engine stand-in: text meshes, the immediate GUI and GUI elements keep what is set on them and draw nothing.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public int fontSize;
        public float characterSize = 1;
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>The immediate GUI: calls draw nothing.</summary>
    public static class GUI
    {
        public static Color color = Color.white;

        public static void Label(Rect position, string text, GUIStyle style) { }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
    }
}
