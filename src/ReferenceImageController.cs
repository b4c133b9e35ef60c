/*
 * Loads image files into ReferenceImageWindows hosted on the UI document's root element, keeps
 * them in the windows list and raises OnWindowAdded for each. AddReferenceImage first asks for a
 * file through the open dialog. Initialize must run first so Host is set before any window is
 * made. activeOverlay is only read here, and ClearActiveOverlay resets it to null.
 */
using System;
using System.Collections.Generic;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UIElements;

public class ReferenceImageController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public PaintInputBlocker paintInputBlocker;
    public OrbitCamera orbitCamera;
    public StampManager stampManager;
    public StampsPanel stampsPanel;
    public TextureLibraryManager textureLibrary;
    public TexturesPanel texturesPanel;
    public ToolsPanel toolsPanel;
    public ReferenceProjectionPainter projectionPainter;
    public ReferenceDecalStamp decalStamp;
    public RefsLibraryPanel libraryPanel;
    public PaintMask paintMask;
    public MaskPanel maskPanel;
    public readonly List<ReferenceImageWindow> windows = new List<ReferenceImageWindow>();
    public ReferenceImageWindow activeOverlay;
    public event Action OnWindowAdded;

    public VisualElement Host { get; private set; }

    public void Initialize(UIDocument doc, AppManager appManager)
    {
        this.appManager = appManager;
        Host = doc != null ? doc.rootVisualElement : null;
    }

    public ReferenceImageWindow LoadReferenceFromFile(string path)
    {
        var tex = ImageFileLoader.Load(path);
        // A failed load logs ImageFileLoader's last error and returns null; no window is added and
        // no event is raised.
        if (tex == null)
        {
            Debug.LogWarning("[ReferenceImage] " + ImageFileLoader.LastError);
            return null;
        }
        var win = new ReferenceImageWindow(Host, tex, path);
        windows.Add(win);
        // The event fires after the window is in the list, so handlers can already find it there.
        if (OnWindowAdded != null) OnWindowAdded();
        return win;
    }

    public void AddReferenceImage()
    {
        var picked = StandaloneFileBrowser.OpenFilePanel("Open Reference Image", ImageDialogFolder.Start(), ImageFileExtensions.Filters(), false);
        if (picked != null && picked.Count > 0 && picked[0].HasData) LoadReferenceFromFile(picked[0].Name);
    }

    public void ClearActiveOverlay() { activeOverlay = null; }
}
