/*
 * Manages project files for the UI. It tracks the path of the open project, shows a modal with
 * recent projects, and opens or saves projects through ProjectManager. A path ending in .mpaintz
 * is a zip file: it is extracted to, or built from, a temporary folder. Any other path is used as
 * the project folder itself. The recent list lives in PlayerPrefs as up to ten pipe-separated
 * paths, newest first. The loading flag keeps the model-loaded event fired during a project load
 * from clearing the current path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UIElements;

public class ProjectsPanelController : MonoBehaviour
{
    /// <summary>
    /// The PlayerPrefs key for the recent list.
    /// </summary>
    const string RecentKey = "projects.recent";
    public ProjectManager projectManager;
    public AppManager appManager;
    public bool isOpen;
    /// <summary>
    /// Null or empty means the next plain save asks for a place through SaveAs.
    /// </summary>
    public string currentProjectPath;
    VisualElement root;
    VisualElement window;
    /// <summary>
    /// True only while LoadFrom runs inside OpenPath.
    /// </summary>
    bool loading;

    public void Initialize(UIDocument doc, ProjectManager projectManager, AppManager appManager)
    {
        this.projectManager = projectManager;
        this.appManager = appManager;
        root = doc != null ? doc.rootVisualElement : null;
        // The top bar's Projects button opens the window.
        var open = root != null ? root.Q<Button>("projects-btn") : null;
        if (open != null) open.clicked += Open;
        // Another model makes a new project: Save then asks for a place again.
        if (appManager != null && appManager.modelImporter != null)
            appManager.modelImporter.OnModelLoaded += m => { if (!loading) currentProjectPath = null; };
    }

    // The Projects window: the recent projects, each opened by a click.
    public void Open()
    {
        // isOpen is set before the guard, so opening again while the window exists keeps the
        // single window built earlier.
        isOpen = true;
        if (root == null || window != null) return;
        window = new VisualElement();
        window.AddToClassList("modal-overlay");
        var box = new VisualElement();
        box.AddToClassList("modal-box");
        window.Add(box);
        box.Add(new Label("Projects"));
        foreach (string path in Recent())
        {
            string p = path;
            // Each button closes the window before opening its project.
            box.Add(new Button(() => { Close(); OpenPath(p); }) { text = Path.GetFileNameWithoutExtension(p), tooltip = p });
        }
        box.Add(new Button(() => { Close(); OpenFromDialog(); }) { text = "Open..." });
        box.Add(new Button(Close) { text = "Close" });
        root.Add(window);
    }

    void Close()
    {
        isOpen = false;
        if (window != null) window.RemoveFromHierarchy();
        window = null;
    }

    // A .mpaint folder or a .mpaintz file.
    public void OpenFromDialog()
    {
        var picked = StandaloneFileBrowser.OpenFilePanel("Open Project", "", new[] { new ExtensionFilter("Projects", "mpaint", "mpaintz") }, false);
        if (picked != null && picked.Count > 0 && picked[0].HasData) OpenPath(picked[0].Name);
    }

    public void OpenPath(string path)
    {
        if (projectManager == null) return;
        string folder = path;
        // A file is taken as a zipped project and extracted to a new temp folder named by the
        // current ticks. A directory path skips this and is loaded in place.
        if (File.Exists(path))
        {
            folder = Path.Combine(Application.temporaryCachePath, "project_" + DateTime.Now.Ticks);
            try { ZipFile.ExtractToDirectory(path, folder); }
            catch (Exception e) { Debug.LogWarning("[Projects] Not a project file: " + path + " (" + e.Message + ")"); return; }
        }
        loading = true;
        bool ok;
        // The finally block resets loading even if LoadFrom throws, so later model loads clear the
        // path again.
        try { ok = projectManager.LoadFrom(folder); }
        finally { loading = false; }
        // On failure the current path and the recent list stay as they were.
        if (!ok) return;
        currentProjectPath = path;
        Remember(path);
    }

    public void SaveCurrentOrOpen()
    {
        if (string.IsNullOrEmpty(currentProjectPath)) SaveAs();
        else Save(currentProjectPath);
    }

    public void SaveAs()
    {
        string name = appManager != null && !string.IsNullOrEmpty(appManager.currentModelName) ? appManager.currentModelName : "Untitled";
        // The suggested name is the current model's name, or "Untitled" when there is none.
        var dlg = StandaloneFileBrowser.SaveFilePanel("Save Project As", "", name, "mpaint");
        if (dlg != null && dlg.HasData) Save(dlg.Name);
    }

    void Save(string path)
    {
        if (projectManager == null) return;
        // Zipping is chosen by extension alone, with case ignored, so "Robot.MPAINTZ" is zipped.
        bool zip = path.EndsWith(".mpaintz", StringComparison.OrdinalIgnoreCase);
        string folder = zip ? Path.Combine(Application.temporaryCachePath, "project_" + DateTime.Now.Ticks) : path;
        if (!projectManager.SaveTo(folder)) return;
        if (zip)
        {
            // An existing file is deleted first because ZipFile.CreateFromDirectory throws when
            // the target exists. The temp folder is deleted after zipping.
            if (File.Exists(path)) File.Delete(path);
            ZipFile.CreateFromDirectory(folder, path);
            Directory.Delete(folder, true);
        }
        // The path and recent list are updated only after SaveTo succeeds.
        currentProjectPath = path;
        Remember(path);
        Debug.Log("[Projects] Saved " + path);
    }

    static List<string> Recent()
    {
        // RemoveEmptyEntries turns an unset key into an empty list. Paths that no longer exist as
        // a file or a folder are dropped.
        var list = new List<string>(PlayerPrefs.GetString(RecentKey, "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
        list.RemoveAll(p => !File.Exists(p) && !Directory.Exists(p));
        return list;
    }

    static void Remember(string path)
    {
        var list = Recent();
        // Removing and re-inserting moves a known path to the front without duplicating it. With
        // ten entries already, a new path pushes out the oldest.
        list.Remove(path);
        list.Insert(0, path);
        if (list.Count > 10) list.RemoveRange(10, list.Count - 10);
        PlayerPrefs.SetString(RecentKey, string.Join("|", list));
        // Saving at once keeps the list even if the app exits without saving PlayerPrefs.
        PlayerPrefs.Save();
    }
}
