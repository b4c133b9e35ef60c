/*
 * Opens a native dialog for an FBX, GLB, glTF or BVH animation. For a picked file it only reports
 * on the status bar that the file cannot be played; nothing is loaded.
 */
using System.IO;
using TriLibCore.SFB;
using UnityEngine;

public class AnimationFileLoader : MonoBehaviour
{
    public ModelAnimationController modelAnimation;
    public AnimationRigMatcher rigMatcher;
    public AnimationPoseLocker poseLocker;
    public StatusBarController statusBar;
    public ImportErrorDialogController errorDialog;

    public void OpenFileDialog()
    {
        var picked = StandaloneFileBrowser.OpenFilePanel("Load Animation", ImageDialogFolder.Start(),
            new[] { new ExtensionFilter("Animation", "fbx", "glb", "gltf", "bvh") }, false);
        // A cancelled dialog yields no items or an empty name, and then nothing is reported.
        if (picked == null || picked.Count == 0 || string.IsNullOrEmpty(picked[0].Name)) return;
        if (statusBar != null) statusBar.SetStatus("Animation files cannot be played on this model: " + Path.GetFileName(picked[0].Name));
    }
}
