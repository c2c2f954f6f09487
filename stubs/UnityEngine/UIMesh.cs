// Stand-in for the engine's UI mesh: vertices, the vertex helper and mesh effects, and the text mesh
// that a Text hands to its effects (a quad of six vertices a character).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> stream = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(this.stream);
        }

        public void Clear() { stream.Clear(); }

        public void AddUIVertexTriangleStream(List<UIVertex> verts) { stream.AddRange(verts); }

        /// <summary>
        /// Host: the text's mesh as the engine lays it out, then passed through the object's active
        /// mesh effects. Every character, the line breaks too, gets a quad of six vertices: a glyph is
        /// fontSize / 2 wide, lines are fontSize apart, each line placed left of, around or right of x = 0
        /// by the alignment.
        /// </summary>
        public static List<UIVertex> TextMesh(Text text)
        {
            var vh = new VertexHelper();
            float w = text.fontSize / 2f, h = text.fontSize;
            float align = AlignmentFactor(text.alignment);
            string[] lines = text.text.Split('\n');
            for (int l = 0; l < lines.Length; l++)
            {
                int quads = lines[l].Length + (l < lines.Length - 1 ? 1 : 0);
                float x = -lines[l].Length * w * align, y = -l * h;
                for (int c = 0; c < quads; c++, x += w)
                {
                    float gw = c < lines[l].Length ? w : 0;
                    var q = new[] { new Vector3(x, y, 0), new Vector3(x + gw, y, 0), new Vector3(x + gw, y - h, 0), new Vector3(x, y - h, 0) };
                    foreach (int i in new[] { 0, 1, 2, 2, 3, 0 })
                        vh.stream.Add(new UIVertex { position = q[i] });
                }
            }
            foreach (var effect in text.GetComponents<BaseMeshEffect>())
                effect.ModifyMesh(vh);
            return vh.stream;
        }

        static float AlignmentFactor(TextAnchor a)
        {
            switch (a)
            {
                case TextAnchor.UpperCenter: case TextAnchor.MiddleCenter: case TextAnchor.LowerCenter: return 0.5f;
                case TextAnchor.UpperRight: case TextAnchor.MiddleRight: case TextAnchor.LowerRight: return 1f;
                default: return 0f;
            }
        }
    }

    public abstract class BaseMeshEffect : EventSystems.UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
