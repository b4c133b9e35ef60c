// Stand-in for UIDocument, PanelSettings, StyleSheet and VisualTreeAsset. A VisualTreeAsset reads its UXML file
// (elements by tag name, attributes, inline style) when cloned; style sheets are kept but not applied.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public enum PanelScaleMode { ConstantPixelSize, ScaleWithScreenSize }

    public class PanelSettings : ScriptableObject
    {
        private Panel m_Panel;

        public PanelScaleMode scaleMode { get; set; } = PanelScaleMode.ConstantPixelSize;
        public Vector2Int referenceResolution { get; set; } = new Vector2Int(1200, 800);

        internal Panel panel => m_Panel ?? (m_Panel = new Panel(this));
    }

    public class StyleSheet : ScriptableObject
    {
        public StyleSheet(string fullPath) { name = Path.GetFileNameWithoutExtension(fullPath); }
    }

    // The tree is built from visualTreeAsset while the component is enabled, attached to the panel of
    // panelSettings, and torn down in OnDisable (as Unity does); setting either property rebuilds at once.
    public class UIDocument : MonoBehaviour
    {
        private VisualTreeAsset m_Asset;
        private VisualTreeAsset built;
        private PanelSettings m_PanelSettings;
        private TemplateContainer root;

        public VisualTreeAsset visualTreeAsset { get => m_Asset; set { m_Asset = value; Refresh(); } }
        public PanelSettings panelSettings { get => m_PanelSettings; set { m_PanelSettings = value; Refresh(); } }

        public VisualElement rootVisualElement
        {
            get
            {
                Refresh();
                return root;
            }
        }

        void OnEnable() => Refresh();

        void OnDisable()
        {
            if (root == null) return;
            root.RemoveFromHierarchy();
            root.Clear();
            built = null;
        }

        private void Refresh()
        {
            if (root == null)
            {
                root = new TemplateContainer { name = gameObject.name + "-container", pickingMode = PickingMode.Ignore };
                root.style.position = Position.Absolute;
                root.style.left = 0f;
                root.style.top = 0f;
                root.style.right = 0f;
                root.style.bottom = 0f;
            }
            if (!isActiveAndEnabled) return;
            if (!ReferenceEquals(built, m_Asset))
            {
                root.Clear();
                built = m_Asset;
                if (m_Asset != null) m_Asset.CloneTree(root);
            }
            Panel p = m_PanelSettings != null ? m_PanelSettings.panel : null;
            if (root.elementPanel != p || (p != null && root.parent != p.visualTree))
            {
                root.RemoveFromHierarchy();
                p?.visualTree.Add(root);
            }
        }
    }

    // UXML: elements by tag (any prefix) as UnityEngine.UIElements types or project VisualElement types, else a
    // plain VisualElement; attributes set the matching property (kebab-case to camelCase), plus name, class,
    // style (inline declarations) and enabled. <Style> and <Template> are ignored.
    public class VisualTreeAsset : ScriptableObject
    {
        private readonly string path;


        public VisualTreeAsset(string fullPath)
        {
            path = fullPath;
            name = Path.GetFileNameWithoutExtension(fullPath);
        }

        public void CloneTree(VisualElement target)
        {
            if (path == null || target == null) return;
            foreach (XElement x in XDocument.Load(path).Root.Elements())
            {
                VisualElement e = Create(x);
                if (e != null) target.Add(e);
            }
        }

        private static VisualElement Create(XElement x)
        {
            string tag = x.Name.LocalName;
            if (tag == "Style" || tag == "Template") return null;
            Assembly asm = typeof(VisualElement).Assembly;
            Type t = asm.GetType("UnityEngine.UIElements." + tag) ?? asm.GetType(tag);
            if (t == null || !typeof(VisualElement).IsAssignableFrom(t) || t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null) t = typeof(VisualElement);
            var e = (VisualElement)Activator.CreateInstance(t);
            string value = null;
            foreach (XAttribute a in x.Attributes())
            {
                string n = a.Name.LocalName;
                if (a.IsNamespaceDeclaration) continue;
                if (n == "value") value = a.Value;
                else if (n == "class") foreach (string c in a.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) e.AddToClassList(c);
                else if (n == "style") ApplyInlineStyle(e.style, a.Value);
                else if (n == "enabled") e.SetEnabled(bool.Parse(a.Value));
                else SetProperty(e, Camel(n), a.Value);
            }
            if (value != null) SetProperty(e, "value", value);
            foreach (XElement c in x.Elements())
            {
                VisualElement child = Create(c);
                if (child != null) e.Add(child);
            }
            return e;
        }

        private static void SetProperty(object target, string member, string text)
        {
            foreach (PropertyInfo p in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.Name != member || p.GetSetMethod() == null) continue;
                Type pt = p.PropertyType;
                object v = pt == typeof(string) ? text
                    : pt.IsEnum ? Enum.Parse(pt, Pascal(text), true)
                    : pt == typeof(List<string>) ? new List<string>(text.Split(','))
                    : Convert.ChangeType(text, pt, CultureInfo.InvariantCulture);
                p.SetValue(target, v);
                return;
            }
        }

        // "low-value" -> "lowValue", "-unity-text-align" -> "unityTextAlign".
        private static string Camel(string kebab)
        {
            string p = Pascal(kebab.TrimStart('-'));
            return p.Length == 0 ? p : char.ToLowerInvariant(p[0]) + p.Substring(1);
        }

        private static string Pascal(string kebab)
        {
            var sb = new StringBuilder();
            foreach (string part in kebab.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries)) sb.Append(char.ToUpperInvariant(part[0])).Append(part.Substring(1));
            return sb.ToString();
        }

        // Inline "prop: value;" pairs for the longhand properties IStyle has (lengths, numbers, colours, keywords).
        internal static void ApplyInlineStyle(IStyle style, string css)
        {
            foreach (string decl in css.Split(';'))
            {
                int i = decl.IndexOf(':');
                if (i < 0) continue;
                string prop = decl.Substring(0, i).Trim(), val = decl.Substring(i + 1).Trim();
                SetStyle(style, prop == "-unity-font-style" ? "-unity-font-style-and-weight" : prop, val);
            }
        }

        private static void SetStyle(IStyle style, string prop, string val)
        {
            PropertyInfo p = typeof(IStyle).GetProperty(Camel(prop));
            if (p == null) return;
            Type t = p.PropertyType;
            object v = null;
            // Lengths take px, % or auto. Colours go through ColorUtility.TryParseHtmlString,
            // which reads only hex and named colours, so a value such as rgb() or rgba() is
            // silently dropped here, while Unity's style parser accepts it.
            if (t == typeof(StyleLength)) v = val == "auto" ? new StyleLength(StyleKeyword.Auto) : val.EndsWith("%") ? new StyleLength(Length.Percent(Num(val))) : new StyleLength(Num(val));
            else if (t == typeof(StyleFloat)) v = new StyleFloat(Num(val));
            else if (t == typeof(StyleColor) && ColorUtility.TryParseHtmlString(val, out Color c)) v = new StyleColor(c);
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(StyleEnum<>)) v = Activator.CreateInstance(t, Enum.Parse(t.GetGenericArguments()[0], Pascal(val), true));
            if (v != null) p.SetValue(style, v);
        }

        private static float Num(string s) => float.Parse(s.Replace("px", "").TrimEnd('%').Trim(), CultureInfo.InvariantCulture);
    }
}
