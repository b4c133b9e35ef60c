// Stand-in for the Unity engine (UnityEngine): Application, Debug, Screen, Resources, TextAsset, GUIUtility.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert = 1, which this stub leaves out.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always true here, while in the Unity Editor it is false outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isFocused => EngineHost.IsFocused;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// These are fixed names here, whereas Unity takes both from the Player Settings.
        /// persistentDataPath and temporaryCachePath below are built from them.
        /// </summary>
        public static string productName => "PaintTool";
        public static string companyName => "DefaultCompany";

        // The Assets folder: $PAINTTOOL_ASSETS, else the nearest ancestor of the working or program directory holding Assets/.
        public static string dataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("PAINTTOOL_ASSETS");
                if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
                return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("PAINTTOOL_DATA");
                string p = !string.IsNullOrEmpty(env) ? Path.GetFullPath(env)
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string p = Path.Combine(Path.GetTempPath(), companyName, productName);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// Unity hands the URL to the system's default handler. This stub records and logs it, and
        /// only tries xdg-open when DISPLAY or WAYLAND_DISPLAY is set.
        /// </summary>
        public static void OpenURL(string url)
        {
            EngineHost.LastOpenedUrl = url;
            Debug.Log("OpenURL: " + url);
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")) && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WAYLAND_DISPLAY"))) return;
            try { Process.Start(new ProcessStartInfo("xdg-open", url) { UseShellExecute = false }); }
            catch (Exception e) { Debug.LogWarning("OpenURL failed: " + e.Message); }
        }

        [ThreadStatic] static bool inLog;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (inLog) return;
            inLog = true;
            try { logMessageReceived?.Invoke(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine("logMessageReceived handler threw: " + e); }
            finally { inLog = false; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            EngineHost.ErrorCount++;
            string msg = exception.GetType().Name + ": " + exception.Message;
            var trace = new StringBuilder();
            foreach (var line in (exception.ToString()).Split('\n'))
                if (!line.TrimStart().StartsWith("at System.Reflection.") && !line.Contains("InvokeStub_")) trace.Append(line.TrimEnd('\r')).Append('\n');
            Console.Error.Write("[Exception] " + trace);
            Application.RaiseLog(msg, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Log: Console.Out.WriteLine(text); break;
                case LogType.Warning: Console.Out.WriteLine("[Warning] " + text); break;
                default: EngineHost.ErrorCount++; Console.Error.WriteLine("[" + type + "] " + text); break;
            }
            Application.RaiseLog(text, "", type);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, while Unity reports the current window or screen size. Camera
        /// pixel sizes without a target texture follow these values.
        /// </summary>
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }

    public static class GUIUtility
    {
        /// <summary>
        /// This is an in-memory string, not the operating system clipboard that Unity reads and
        /// writes.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, string> extByTypeName = new Dictionary<string, string>
        {
            { "VisualTreeAsset", ".uxml" }, { "StyleSheet", ".uss" }, { "ThemeStyleSheet", ".tss" },
        };
        static readonly HashSet<string> imageExt = new HashSet<string> { ".png", ".jpg", ".jpeg", ".tga", ".bmp" };

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // Reads Application.dataPath/Resources/<path>.<ext>; null when no file fits the type.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            // Unity loads Resources from its built asset data. This stub reads loose files from
            // disk, caches each hit by path and type, and builds other types through a constructor
            // that takes the file path.
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string key = full + "|" + systemTypeInstance.FullName;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached != null) return cached;
            string folder = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(folder)) return null;
            var files = new List<string>();
            foreach (var f in Directory.GetFiles(folder, stem + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) files.Add(f);
            files.Sort(StringComparer.Ordinal);
            foreach (var f in files)
            {
                Object o = TryLoad(f, stem, systemTypeInstance);
                if (o != null) { cache[key] = o; return o; }
            }
            return null;
        }

        static Object TryLoad(string file, string stem, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            try
            {
                if (imageExt.Contains(ext) && type.IsAssignableFrom(typeof(Texture2D)))
                {
                    var tex = new Texture2D(2, 2);
                    if (!tex.LoadImage(File.ReadAllBytes(file))) return null;
                    tex.name = stem;
                    return tex;
                }
                if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file)) { name = stem };
                string want;
                if (extByTypeName.TryGetValue(type.Name, out want) && want != ext) return null;
                var ctor = type.GetConstructor(new[] { typeof(string) });
                if (ctor == null || type.IsAbstract) return null;
                var o = (Object)ctor.Invoke(new object[] { file });
                if (string.IsNullOrEmpty(o.name)) o.name = stem;
                return o;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Resources.Load: could not load '" + file + "' as " + type.Name + ": " + (e.InnerException ?? e).Message);
                return null;
            }
        }

        internal static void ClearCache() { cache.Clear(); }
    }
}
