using UnityEngine;

public class ClipboardStarterController : MonoBehaviour
{
    public AppManager appManager;
    public ImportErrorDialogController alertDialog;
    public NewProjectWindowController newProjectWindow;
    public ReferenceImageController referenceImages;

    public bool SceneHasModel()
    {
        return appManager != null && appManager.modelImporter != null && appManager.modelImporter.currentModel != null;
    }

    public bool TryStartFromClipboard()
    {
        Texture2D tex;
        if (!CWClipboardBridge.TryGetImageTexture(out tex) || tex == null)
        {
            Debug.Log("[ClipboardStarter] Clipboard has no image.");
            return false;
        }
        return StartPlane(tex);
    }

    public bool RouteImage(string path)
    {
        if (SceneHasModel())
            return referenceImages != null && referenceImages.LoadReferenceFromFile(path) != null;
        var tex = ImageFileLoader.Load(path);
        if (tex == null)
        {
            Debug.LogWarning("[ClipboardStarter] Could not load image: " + ImageFileLoader.LastError);
            return false;
        }
        return StartPlane(tex);
    }

    bool StartPlane(Texture2D tex)
    {
        if (appManager == null) return false;
        appManager.LoadSquare();
        var model = SceneHasModel() ? appManager.modelImporter.currentModel : null;
        if (model == null) return false;
        foreach (var r in model.GetComponentsInChildren<Renderer>())
            if (r.sharedMaterial != null) r.sharedMaterial.mainTexture = tex;
        return true;
    }
}
