// Stand-in for TextMesh Pro (TMP_Text, TextMeshPro, TMP_FontAsset, TextAlignmentOptions): the text settings and
// an estimated layout for textBounds after ForceMeshUpdate; no mesh and no rendering.
using System;
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft, Center
    }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MonoBehaviour
    {
        public virtual string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public Color color { get; set; } = Color.white;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping { get; set; } = true;
        public Bounds textBounds { get; private set; }

        // World text: one em is fontSize / 10 units; glyphs take about 0.55 em across and lines 1.2 em apart.
        // The bounds are centred on the alignment point; no visible glyph gives empty bounds.
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            string[] lines = (text ?? "").Replace("\r", "").Split('\n');
            int longest = 0;
            bool visible = false;
            foreach (string l in lines)
            {
                longest = Math.Max(longest, l.TrimEnd().Length);
                visible |= l.Trim().Length > 0;
            }
            if (font == null || !visible)
            {
                textBounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            float em = fontSize * 0.1f;
            textBounds = new Bounds(Vector3.zero, new Vector3(longest * 0.55f * em, (lines.Length * 1.2f - 0.3f) * em, 0f));
        }
    }

    public class TextMeshPro : TMP_Text { }
}
