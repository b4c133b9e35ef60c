/*
 * Reloads the current model file. Initialize keeps only the app manager, importer and status bar
 * from its arguments. ReloadNow passes the importer's current path back through the app manager's
 * load.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;

public class ModelReloadController : MonoBehaviour
{
    AppManager appManager;
    ModelImporter modelImporter;
    StatusBarController statusBar;

    public void Initialize(UIDocument doc, AppManager appManager, ModelImporter modelImporter, PaintEngine paintEngine, LayerManager layerManager,
        StatusBarController statusBar, ModelFileWatcher watcher, ModelSurfaceSnapshot snapshot, ModelReloadTransferBaker transferBaker)
    {
        this.appManager = appManager;
        this.modelImporter = modelImporter;
        this.statusBar = statusBar;
    }

    // Loads the current model file again from disk.
    public void ReloadNow()
    {
        string path = modelImporter != null ? modelImporter.currentFilePath : null;
        // An empty path, a file removed since it was loaded, or a missing app manager ends in a
        // status message instead of a load.
        if (appManager == null || string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            if (statusBar != null) statusBar.SetStatus("No model file to reload.");
            return;
        }
        appManager.LoadModelFromPath(path);
    }
}
