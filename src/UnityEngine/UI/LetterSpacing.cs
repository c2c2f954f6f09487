using System;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseMeshEffect
    {
        [SerializeField] private float m_spacing = 0;

        protected LetterSpacing()
        {
        }

        #region IMeshModifier

        public float spacing
        {
            get { return m_spacing; }
            set
            {
                if (m_spacing == value)
                    return;

                m_spacing = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            ModifyVertices(verts);

            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }

        #endregion

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            var text = GetComponent<Text>();

            if (text == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }

            string[] lines = text.text.Split('\n');

            Vector3 pos;
            float letterOffset = spacing * text.fontSize / 100;
            float alignmentFactor = 0;

            int glyphIdx = 0;

            // Set first left
            switch (text.alignment)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    alignmentFactor = 0;
                    break;

                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    alignmentFactor = 0.5f;
                    break;

                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    alignmentFactor = 1f;
                    break;
            }

            for (int lineIdx = 0; lineIdx < lines.Length; lineIdx++)
            {
                string line = lines[lineIdx];

                float lineOffset = (line.Length - 1) * letterOffset * alignmentFactor;
                for (int charIdx = 0; charIdx < line.Length; charIdx++)
                {
                    int vidx0 = glyphIdx * 6;
                    int vidx1 = glyphIdx * 6 + 1;
                    int vidx2 = glyphIdx * 6 + 2;
                    int vidx3 = glyphIdx * 6 + 3;
                    int vidx4 = glyphIdx * 6 + 4;
                    int vidx5 = glyphIdx * 6 + 5;

                    if (vidx5 > verts.Count - 1)
                        return;

                    UIVertex v0 = verts[vidx0];
                    UIVertex v1 = verts[vidx1];
                    UIVertex v2 = verts[vidx2];
                    UIVertex v3 = verts[vidx3];
                    UIVertex v4 = verts[vidx4];
                    UIVertex v5 = verts[vidx5];

                    pos = Vector3.right * (letterOffset * charIdx - lineOffset);

                    v0.position += pos;
                    v1.position += pos;
                    v2.position += pos;
                    v3.position += pos;
                    v4.position += pos;
                    v5.position += pos;

                    verts[vidx0] = v0;
                    verts[vidx1] = v1;
                    verts[vidx2] = v2;
                    verts[vidx3] = v3;
                    verts[vidx4] = v4;
                    verts[vidx5] = v5;

                    glyphIdx++;
                }

                glyphIdx++;
            }
        }
    }
}
