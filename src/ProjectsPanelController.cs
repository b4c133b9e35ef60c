using System.IO;
using System.IO.Compression;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UIElements;

public class ProjectsPanelController : MonoBehaviour
{
    const string DataFile = "project.txt";
    public ProjectManager projectManager;
    public AppManager appManager;
    public bool isOpen;
    public string currentProjectPath;

    public void Initialize(UIDocument doc, ProjectManager projectManager, AppManager appManager) { }

    public void Open() { isOpen = true; }

    // A .mpaint folder or a .mpaintz archive; its source model is loaded again.
    public void OpenFromDialog()
    {
        var picked = StandaloneFileBrowser.OpenFilePanel("Open Project", "", new[] { new ExtensionFilter("Projects", "mpaint", "mpaintz") }, false);
        if (picked == null || picked.Count == 0 || !picked[0].HasData) return;
        string path = picked[0].Name;
        string text = null;
        if (Directory.Exists(path) && File.Exists(Path.Combine(path, DataFile))) text = File.ReadAllText(Path.Combine(path, DataFile));
        else if (File.Exists(path))
            using (var zip = ZipFile.OpenRead(path))
            {
                var entry = zip.GetEntry(DataFile);
                if (entry != null) using (var r = new StreamReader(entry.Open())) text = r.ReadToEnd();
            }
        if (text == null)
        {
            Debug.LogWarning("[Projects] Not a project: " + path);
            return;
        }
        var data = ProjectData.Parse(text);
        currentProjectPath = path;
        if (appManager != null && File.Exists(data.sourceModelPath)) appManager.LoadModelFromPath(data.sourceModelPath);
    }

    public void SaveCurrentOrOpen()
    {
        if (string.IsNullOrEmpty(currentProjectPath)) SaveAs();
        else Save(currentProjectPath);
    }

    public void SaveAs()
    {
        var dlg = StandaloneFileBrowser.SaveFilePanel("Save Project As", "", "Untitled", "mpaint");
        if (dlg != null && dlg.HasData) Save(dlg.Name);
    }

    void Save(string path)
    {
        var data = new ProjectData { projectName = Path.GetFileNameWithoutExtension(path) };
        var importer = appManager != null ? appManager.modelImporter : null;
        if (importer != null && !string.IsNullOrEmpty(importer.currentFilePath))
        {
            data.sourceModelPath = importer.currentFilePath;
            data.sourceModelFileName = Path.GetFileName(importer.currentFilePath);
        }
        if (path.EndsWith(".mpaintz"))
        {
            if (File.Exists(path)) File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry(DataFile).Open())) w.Write(data.ToText());
        }
        else
        {
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, DataFile), data.ToText());
        }
        currentProjectPath = path;
    }
}
