/*
 * Builds an in-memory menu tree of menus, commands, separators and selectors and turns it into
 * JSON by hand. Every node writes the same five keys. A menu uses "title" instead of "label" and a
 * selector uses "selector" instead of "token", and only menus write their children. Separators and
 * missing fields come out as JSON null.
 */
using System.Collections.Generic;
using System.Text;

public class CWMenuNode
{
    public string kind;
    public string label;
    public string token;
    public string key;
    public string modifiers;
    public readonly List<CWMenuNode> children = new List<CWMenuNode>();

    /// <summary>
    /// The title is stored in label; Write emits it under the key "title".
    /// </summary>
    public static CWMenuNode Menu(string title) { return new CWMenuNode { kind = "menu", label = title }; }

    public static CWMenuNode Command(string label, string token, string key, string modifiers)
    {
        return new CWMenuNode { kind = "command", label = label, token = token, key = key, modifiers = modifiers };
    }

    public static CWMenuNode Separator() { return new CWMenuNode { kind = "separator" }; }

    /// <summary>
    /// The selector name is stored in token and emitted under the key "selector".
    /// </summary>
    public static CWMenuNode Selector(string label, string selector, string key, string modifiers)
    {
        return new CWMenuNode { kind = "selector", label = label, token = selector, key = key, modifiers = modifiers };
    }

    public void Add(CWMenuNode child)
    {
        children.Add(child);
    }

    /// <summary>
    /// The output is always a JSON array; an empty list gives "[]".
    /// </summary>
    public static string MenusToJson(List<CWMenuNode> menus)
    {
        var sb = new StringBuilder();
        WriteList(sb, menus);
        return sb.ToString();
    }

    static void WriteList(StringBuilder sb, List<CWMenuNode> nodes)
    {
        sb.Append('[');
        for (int i = 0; i < nodes.Count; i++)
        {
            if (i > 0) sb.Append(',');
            nodes[i].Write(sb);
        }
        sb.Append(']');
    }

    void Write(StringBuilder sb)
    {
        sb.Append("{\"kind\":").Append(Str(kind));
        sb.Append(",\"").Append(kind == "menu" ? "title" : "label").Append("\":").Append(Str(label));
        sb.Append(",\"").Append(kind == "selector" ? "selector" : "token").Append("\":").Append(Str(token));
        sb.Append(",\"key\":").Append(Str(key)).Append(",\"modifiers\":").Append(Str(modifiers));
        // Children added to a non-menu node are kept in the list but never written.
        if (kind == "menu")
        {
            sb.Append(",\"children\":");
            WriteList(sb, children);
        }
        sb.Append('}');
    }

    static string Str(string s)
    {
        if (s == null) return "null";
        var sb = new StringBuilder("\"");
        foreach (char c in s)
        {
            if (c == '"' || c == '\\') sb.Append('\\').Append(c);
            else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
            else sb.Append(c);
        }
        return sb.Append('"').ToString();
    }
}
