// The engine stand-in: UI graphics (text, images) keep what is set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UILineInfo
    {
        public int startCharIdx;
    }

    /// <summary>Lays out no glyphs: a line starts after each line break.</summary>
    public class TextGenerator
    {
        public IList<UILineInfo> lines { get; } = new List<UILineInfo>();

        internal TextGenerator(string text)
        {
            lines.Add(new UILineInfo());
            for (int i = 0; i < (text ?? "").Length; i++)
                if (text[i] == '\n') lines.Add(new UILineInfo { startCharIdx = i + 1 });
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";

        public TextGenerator cachedTextGenerator => new TextGenerator(text);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}
