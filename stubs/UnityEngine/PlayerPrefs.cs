// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a key=value text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // File: $PAINTTOOL_PLAYERPREFS, else persistentDataPath/playerprefs.txt; one "type<TAB>key<TAB>value" line per key.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        /// <summary>
        /// Prefs live in a text file here, while Unity keeps them in a platform store, such as the
        /// registry on Windows.
        /// </summary>
        static string FilePath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("PAINTTOOL_PLAYERPREFS");
                return !string.IsNullOrEmpty(env) ? Path.GetFullPath(env) : Path.Combine(Application.persistentDataPath, "playerprefs.txt");
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && path == loadedFrom) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), v = Unescape(p[2]);
                        int i; float f;
                        if (p[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
                        else if (p[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
                        else if (p[0] == "s") values[key] = v;
                    }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save()
        {
            var vals = Values;
            var sb = new StringBuilder();
            foreach (var kv in vals)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
                string tmp = loadedFrom + ".tmp";
                File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
                File.Move(tmp, loadedFrom, true);
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs.Save failed: " + e.Message); }
        }
    }
}
