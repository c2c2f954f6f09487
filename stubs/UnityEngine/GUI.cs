// Stand-in for the engine's immediate-mode GUI: the labels drawn in the current frame are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class GUI
    {
        public struct DrawnLabel
        {
            public Rect position;
            public string text;
            public GUIStyle style;
        }

        /// <summary>Host: the labels drawn by OnGUI in the last frame.</summary>
        public static readonly List<DrawnLabel> labels = new List<DrawnLabel>();

        internal static void BeginFrame() { labels.Clear(); }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add(new DrawnLabel { position = position, text = text, style = style });
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
}
