using System;
using System.Collections.Generic;
using UnityEngine;

public class ModelOpacityController : MonoBehaviour
{
    public ModelImporter modelImporter;
    public AppManager appManager;
    public PaintEngine paintEngine;
    public StatusBarController statusBar;
    public event Action OnChanged;

    // Positional submesh indices (the paint engine's manager order) the user flagged Transparent.
    public readonly HashSet<int> transparentSubmeshes = new HashSet<int>();

    public void Initialize()
    {
        if (modelImporter != null) modelImporter.OnModelLoaded += OnModelLoaded;
    }

    void OnDestroy()
    {
        if (modelImporter != null) modelImporter.OnModelLoaded -= OnModelLoaded;
    }

    public bool IsSubmeshTransparent(int submesh) { return transparentSubmeshes.Contains(submesh); }

    // The MESHES list's Transparent toggle.
    public void SetSubmeshTransparent(int submesh, bool transparent)
    {
        bool changed = transparent ? transparentSubmeshes.Add(submesh) : transparentSubmeshes.Remove(submesh);
        if (changed && OnChanged != null) OnChanged();
    }

    // A new model starts with no flags.
    void OnModelLoaded(GameObject model)
    {
        transparentSubmeshes.Clear();
        if (OnChanged != null) OnChanged();
    }
}
