// Stand-in for TriLib's TriLibCore.SFB file dialogs: instead of the operating system's dialog it
// prints the title and filters on the console and reads the answer from Console.In as one line.
// Several paths (multi-select) are separated by '|'. An empty line or end of input cancels.
// Relative paths are taken from the dialog's folder; a saved name without extension gets it.
using System;
using System.Collections.Generic;
using System.IO;

namespace TriLibCore.SFB
{
    public class ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public class ItemWithStream
    {
        public string Name { get; set; }
        public bool HasData => !string.IsNullOrEmpty(Name);
    }

    public static class StandaloneFileBrowser
    {
        public static IList<ItemWithStream> OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            var filters = new List<string>();
            if (extensions != null)
                foreach (var f in extensions)
                    if (f != null) filters.Add(f.Name + " (" + string.Join(", ", f.Extensions ?? new string[0]) + ")");
            string line = Ask(title, directory, "filters: " + string.Join("; ", filters)
                + (multiselect ? "; several paths separated by '|'" : ""));
            if (line == null) return new List<ItemWithStream>();
            var items = new List<ItemWithStream>();
            foreach (var part in line.Split('|'))
            {
                string p = part.Trim();
                if (p.Length == 0) continue;
                items.Add(new ItemWithStream { Name = FullPath(directory, p) });
                if (!multiselect) break;
            }
            return items;
        }

        public static ItemWithStream SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            string line = Ask(title, directory, "save as (suggested: " + defaultName
                + (string.IsNullOrEmpty(extension) ? "" : "." + extension) + ")");
            if (line == null) return null;
            string path = FullPath(directory, line);
            if (!string.IsNullOrEmpty(extension) && Path.GetExtension(path).Length == 0) path += "." + extension;
            return new ItemWithStream { Name = path };
        }

        static string Ask(string title, string directory, string hint)
        {
            Console.WriteLine("[" + title + "] folder: " + (string.IsNullOrEmpty(directory) ? Directory.GetCurrentDirectory() : directory));
            Console.WriteLine("  " + hint + "; empty line cancels");
            Console.Write("> ");
            string line = Console.In.ReadLine();
            return string.IsNullOrWhiteSpace(line) ? null : line.Trim();
        }

        static string FullPath(string directory, string path) =>
            string.IsNullOrEmpty(directory) ? Path.GetFullPath(path) : Path.GetFullPath(path, Path.GetFullPath(directory));
    }
}
