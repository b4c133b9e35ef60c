/*
 * Starts a project from an image taken from the clipboard or from a file. If the scene has no
 * model, it loads the app's square, stretches it to the image's aspect ratio, sets the image as
 * the renderers' main texture and rebuilds the paint managers. If a model is already loaded, a
 * file image goes to the reference images instead.
 */
using UnityEngine;

public class ClipboardStarterController : MonoBehaviour
{
    public AppManager appManager;
    public ImportErrorDialogController alertDialog;
    public NewProjectWindowController newProjectWindow;
    public ReferenceImageController referenceImages;

    /// <summary>
    /// True only when the app manager, its importer and the importer's current model all exist.
    /// </summary>
    public bool SceneHasModel()
    {
        return appManager != null && appManager.modelImporter != null && appManager.modelImporter.currentModel != null;
    }

    /// <summary>
    /// A failed read and a null texture both show the same dialog and return false.
    /// </summary>
    public bool TryStartFromClipboard()
    {
        Texture2D tex;
        if (!CWClipboardBridge.TryGetImageTexture(out tex) || tex == null)
        {
            if (alertDialog != null) alertDialog.Show("Nothing to start from", "The clipboard holds no image.");
            return false;
        }
        return StartPlane(tex);
    }

    /// <summary>
    /// Returns true only if the image was used, either as a reference or as a new plane.
    /// </summary>
    public bool RouteImage(string path)
    {
        if (SceneHasModel())
            return referenceImages != null && referenceImages.LoadReferenceFromFile(path) != null;
        var tex = ImageFileLoader.Load(path);
        if (tex == null)
        {
            // The loader's last error gives the reason, since Load itself only returns null.
            Debug.LogWarning("[ClipboardStarter] Could not load image: " + ImageFileLoader.LastError);
            return false;
        }
        return StartPlane(tex);
    }

    // A square shaped to the image; the image is its base, so the paint layers are set up again from it.
    bool StartPlane(Texture2D tex)
    {
        if (appManager == null) return false;
        appManager.LoadSquare();
        // Checked again after LoadSquare, because loading the square is what sets the current
        // model.
        var model = SceneHasModel() ? appManager.modelImporter.currentModel : null;
        if (model == null) return false;
        // Multiplies the existing X scale by the aspect ratio. A 1920×1080 image makes X about
        // 1.78 times its old value, while Y and Z stay as they were.
        model.transform.localScale = Vector3.Scale(model.transform.localScale, new Vector3((float)tex.width / tex.height, 1f, 1f));
        // Setting sharedMaterial changes the material asset, so every renderer that uses the same
        // material also shows the image.
        foreach (var r in model.GetComponentsInChildren<Renderer>())
            if (r.sharedMaterial != null) r.sharedMaterial.mainTexture = tex;
        if (appManager.paintEngine != null) appManager.paintEngine.SetupPaintManagers(model, appManager.defaultResolution);
        return true;
    }
}
