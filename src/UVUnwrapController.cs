/*
 * Runs the UV rebuild as a chain of callbacks and per-frame polling. BeginFlow picks a mode from
 * the app state and opens a settings modal. Continue stores the choices and starts the baker,
 * whose OnFinished event arrives in HandleUnwrapFinished. That handler saves new OBJ files and
 * reloads them. When paint exists, it first writes the old painted composites and old-layout
 * meshes to a temp folder and fills the pending fields. Update then waits up to ten seconds for
 * the reloaded model to have layers, and DoPendingTransfer bakes the paint across and deletes the
 * temp folder.
 */
using System.Collections.Generic;
using System.IO;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UIElements;

// Orchestrates the UV rebuild: confirm modal (target texture size) -> background unwrap -> save the
// rebuilt model with a SAVE FILE BROWSER -> load it back -> baked transfer of the model's existing
// painted layers onto the new layout. Every failure keeps the current model, so nothing is lost.
public class UVUnwrapController : MonoBehaviour
{
    public AppManager appManager;
    public UVUnwrapBaker baker;
    public UVTransferBaker transferBaker;
    public LayeredTextureExporter layeredExporter;
    public ModelImporter modelImporter;
    /// <summary>
    /// Initialize does not set statusBar or consoleWindow. When they are null, Report only logs,
    /// and the failure modal leaves out its Open Console button.
    /// </summary>
    public StatusBarController statusBar;
    public ConsoleWindowController consoleWindow;

    /// <summary>
    /// ResOptions and ResLabels are parallel arrays indexed by selRes. Index 0 passes a resolution
    /// of 0 to the baker, which the modal text describes as matching the current paint resolution.
    /// </summary>
    static readonly int[] ResOptions = { 0, 512, 1024, 2048, 4096 };   // 0 = Auto
    static readonly string[] ResLabels = { "Auto", "512", "1024", "2048", "4096" };
    /// <summary>
    /// Indexed by selPad. The confirm modal builds its padding buttons from its own literal labels,
    /// so those labels must stay in step with this array.
    /// </summary>
    static readonly int[] PadOptions = { 2, 4, 8 };
    /// <summary>
    /// Index 1 is Best; StartUnwrap tests selQuality == 1 to choose the slower settings.
    /// </summary>
    static readonly string[] QualityLabels = { "Fast", "Best" };
    /// <summary>
    /// PlayerPrefs stores the selected indices under these keys, not the pixel values, so
    /// reordering ResOptions or PadOptions changes what saved preferences mean.
    /// </summary>
    const string KeyRes = "smp.uvatlas.resolution";
    const string KeyPad = "smp.uvatlas.padding";
    const int DefaultQuality = 0;   // Fast; the quality choice is not remembered between rebuilds.

    VisualElement appRoot;
    VisualElement confirmOverlay;
    VisualElement failureOverlay;
    VisualElement progressOverlay;
    Label progressLabel;
    VisualElement progressBarFill;
    /// <summary>
    /// These are indices into the option arrays. The segment-button callbacks write them while the
    /// modal is open, and StartUnwrap reads them.
    /// </summary>
    int selRes;
    int selPad;
    int selQuality;
    /// <summary>
    /// Keeps a second Initialize call from adding HandleUnwrapFinished twice, and lets OnDestroy
    /// remove it only if it was added.
    /// </summary>
    bool subscribed;

    // Deferred read-back state (the transfer runs on a later frame, once the reloaded model is ready to paint).
    bool pendingTransfer;
    /// <summary>
    /// Uses real time, so the ten-second timeout in Update is not affected by Time.timeScale.
    /// </summary>
    float pendingSince;
    /// <summary>
    /// These three lists are parallel by submesh index: the temp old-layout OBJ, the saved
    /// new-layout OBJ, and the temp PNG of that submesh's painted composite.
    /// </summary>
    List<string> pendingOldObjs, pendingNewObjs, pendingTex;
    string pendingTempDir;
    string pendingSummary;
    string pendingSavedName;

    /// <summary>
    /// BeginFlow sets this flag. The modal text, StartUnwrap and HandleUnwrapFinished all read it
    /// to choose between the transfer path and the no-paint path.
    /// </summary>
    bool noPaintMode;   // true when the model has no paint yet - reload and leave it ready to paint

    public void Initialize(UIDocument doc, AppManager app, UVUnwrapBaker unwrapBaker,
                           UVTransferBaker xfer, LayeredTextureExporter exporter, ModelImporter importer)
    {
        appManager = app;
        baker = unwrapBaker;
        transferBaker = xfer;
        layeredExporter = exporter;
        modelImporter = importer;
        // Prefers a child named "app" and falls back to the document root. Without a document,
        // appRoot stays null and every modal is skipped.
        if (doc != null && doc.rootVisualElement != null)
        {
            var root = doc.rootVisualElement;
            appRoot = root.Q("app", null) ?? root;
        }
        // The baker is expected to raise OnFinished(ok, summary) once per BeginUnwrap, including
        // after Cancel. The progress overlay is removed only in that handler.
        if (baker != null && !subscribed)
        {
            baker.OnFinished += HandleUnwrapFinished;
            subscribed = true;
        }
    }

    void OnDestroy()
    {
        // Unsubscribes so the baker does not call back into a destroyed controller.
        if (baker != null && subscribed) baker.OnFinished -= HandleUnwrapFinished;
    }

    // ---------- entry (called by the Tools menu) ----------

    public void BeginFlow()
    {
        // Clears a failure modal left over from an earlier attempt. A rebuild that is already
        // running makes the call return without any message.
        HideFailureModal();
        if (baker == null) { Report("UV rebuild is not available."); return; }
        if (baker.isRunning) return;
        if (appManager == null) { Report("Load a model before rebuilding UVs."); return; }

        // A model in the Painting state takes the paint-transfer path. Any other loaded model
        // takes the no-paint path. With no model loaded, the flow stops here.
        if (appManager.currentState == AppManager.AppState.Painting) noPaintMode = false;
        else if (appManager.modelImporter != null && appManager.modelImporter.currentModel != null) noPaintMode = true;
        else { Report("Load a model before rebuilding UVs."); return; }

        ShowConfirmModal();
    }

    // ---------- confirm modal ----------

    void ShowConfirmModal()
    {
        HideConfirmModal();
        // Without a UI root, the rebuild starts at once with whatever the sel fields hold. On a
        // first run that is 0, 0 and 0, which means Auto, 2 px padding and Fast.
        if (appRoot == null) { StartUnwrap(); return; }

        // Stored indices are clamped, so a bad pref such as 9 becomes 4, giving 4096. The defaults
        // are index 2 (1024) and pad index 1 (4 px).
        selRes = Mathf.Clamp(PlayerPrefs.GetInt(KeyRes, 2), 0, ResOptions.Length - 1);
        selPad = Mathf.Clamp(PlayerPrefs.GetInt(KeyPad, 1), 0, PadOptions.Length - 1);
        selQuality = DefaultQuality;

        confirmOverlay = new VisualElement();
        confirmOverlay.AddToClassList("modal-overlay");
        // The overlay is focusable and is focused at the end of this method, so Escape reaches
        // this callback. StopPropagation keeps the same key press from reaching other handlers.
        confirmOverlay.focusable = true;
        StretchFull(confirmOverlay);
        confirmOverlay.style.alignItems = Align.Center;
        confirmOverlay.style.justifyContent = Justify.FlexStart;
        confirmOverlay.style.paddingTop = new Length(6f, LengthUnit.Percent);
        confirmOverlay.RegisterCallback<KeyDownEvent>(evt =>
        {
            if (evt.keyCode == KeyCode.Escape) { HideConfirmModal(); evt.StopPropagation(); }
        });

        var box = new VisualElement();
        box.AddToClassList("modal-box");
        box.style.minWidth = 440f; box.style.maxWidth = 460f;
        box.style.paddingLeft = 20f; box.style.paddingRight = 20f;
        box.style.paddingTop = 18f; box.style.paddingBottom = 18f;
        confirmOverlay.Add(box);

        var title = new Label("Rebuild UVs");
        title.AddToClassList("modal-title");
        box.Add(title);

        var info = new Label(noPaintMode
            ? "This model has no UVs. Generates a fresh UV unwrap with xAtlas, saves a NEW OBJ, and loads it back ready to paint. Skinned models are saved as a static OBJ. The original file is not touched."
            : "Generates a fresh UV unwrap with xAtlas, saves a NEW OBJ, reloads it, and re-applies your paint as a new layer. Skinned models are saved as a static OBJ.");
        info.AddToClassList("modal-message");
        info.style.whiteSpace = WhiteSpace.Normal;
        box.Add(info);

        // Each row starts highlighted at the current field value, and its callback writes the new
        // choice straight back into that field.
        box.Add(BuildSegmentRow("Texture size", "Pixel size of the new texture. Auto matches your current paint resolution. Bigger = sharper but heavier.", ResLabels, selRes, i => selRes = i));
        box.Add(BuildSegmentRow("Island padding", "Empty pixels left between UV islands so edges do not bleed into each other. More = safer, slightly less space.", new[] { "2", "4", "8" }, selPad, i => selPad = i));
        box.Add(BuildSegmentRow("Quality", "Best packs the islands tighter but is EXTREMELY slow - minutes instead of seconds, and it grows with texture size, not model size. Use Fast unless you need every last pixel of texture space. This one is not remembered - Best applies to this rebuild only, and the window reopens on Fast.", QualityLabels, selQuality, i => selQuality = i));

        var row = new VisualElement();
        row.AddToClassList("modal-buttons");
        row.style.flexDirection = FlexDirection.Row;
        row.style.justifyContent = Justify.FlexEnd;
        row.style.marginTop = 14f;
        box.Add(row);

        var cancel = new Button { text = "Cancel" };
        cancel.AddToClassList("modal-btn");
        cancel.style.minWidth = 74f;
        cancel.clicked += HideConfirmModal;
        row.Add(cancel);

        var go = new Button { text = "Continue..." };
        go.AddToClassList("modal-btn");
        go.AddToClassList("save-opt-confirm");
        go.AddToClassList("modal-btn-default");
        go.style.minWidth = 74f;
        go.style.marginLeft = 8f;
        // Only resolution and padding are saved; quality is reset from DefaultQuality on every
        // open. The modal is removed before StartUnwrap so the progress overlay is not stacked
        // under it.
        go.clicked += () =>
        {
            PlayerPrefs.SetInt(KeyRes, selRes);
            PlayerPrefs.SetInt(KeyPad, selPad);
            PlayerPrefs.Save();
            HideConfirmModal();
            StartUnwrap();
        };
        row.Add(go);

        appRoot.Add(confirmOverlay);
        confirmOverlay.Focus();
    }

    /// <summary>
    /// Builds a label, a description and a row of buttons that act as a single-choice group.
    /// Clicking one reports its index and restyles every button in the group.
    /// </summary>
    VisualElement BuildSegmentRow(string label, string description, string[] options, int selected, System.Action<int> onSelect)
    {
        var wrap = new VisualElement();
        wrap.style.marginTop = 16f;

        var header = new Label(label);
        header.style.unityFontStyleAndWeight = FontStyle.Bold;
        header.style.color = new Color(0.93f, 0.93f, 0.95f, 1f);
        wrap.Add(header);

        var desc = new Label(description);
        desc.style.whiteSpace = WhiteSpace.Normal;
        desc.style.fontSize = 11f;
        desc.style.color = new Color(0.6f, 0.61f, 0.65f, 1f);
        desc.style.marginTop = 1f;
        desc.style.marginBottom = 7f;
        wrap.Add(desc);

        var row = new VisualElement();
        row.style.flexDirection = FlexDirection.Row;
        row.style.flexWrap = Wrap.Wrap;
        wrap.Add(row);

        var segBtns = new List<Button>();
        for (int i = 0; i < options.Length; i++)
        {
            // A per-iteration copy of the index. The for-loop variable is shared across
            // iterations, so capturing i would make every button report options.Length.
            int idx = i;
            var b = new Button { text = options[i] };
            b.AddToClassList("seg-btn");
            b.style.marginLeft = 0f;
            b.style.marginRight = 8f;
            b.style.marginTop = 0f;
            b.style.marginBottom = 0f;
            b.style.paddingLeft = 12f;
            b.style.paddingRight = 12f;
            b.style.paddingTop = 5f;
            b.style.paddingBottom = 5f;
            b.style.minWidth = 52f;
            b.style.unityTextAlign = TextAnchor.MiddleCenter;
            b.clicked += () =>
            {
                onSelect(idx);
                for (int j = 0; j < segBtns.Count; j++) StyleSeg(segBtns[j], j == idx);
            };
            segBtns.Add(b);
            row.Add(b);
        }
        // Applies the initial highlight, because no click has happened yet.
        for (int i = 0; i < segBtns.Count; i++) StyleSeg(segBtns[i], i == selected);
        return wrap;
    }

    /// <summary>
    /// Sets every border and colour property on each call, so switching a button between on and off
    /// leaves no leftover style.
    /// </summary>
    static void StyleSeg(Button b, bool on)
    {
        b.style.borderTopLeftRadius = 5f; b.style.borderTopRightRadius = 5f;
        b.style.borderBottomLeftRadius = 5f; b.style.borderBottomRightRadius = 5f;
        b.style.borderLeftWidth = 0f; b.style.borderRightWidth = 0f;
        b.style.borderTopWidth = 0f; b.style.borderBottomWidth = 0f;
        if (on)
        {
            b.style.backgroundColor = new Color(0.28f, 0.55f, 0.42f, 1f);
            b.style.color = Color.white;
        }
        else
        {
            b.style.backgroundColor = new Color(0.20f, 0.20f, 0.22f, 1f);
            b.style.color = new Color(0.85f, 0.85f, 0.85f, 1f);
        }
    }

    void HideConfirmModal()
    {
        if (confirmOverlay != null) { confirmOverlay.RemoveFromHierarchy(); confirmOverlay = null; }
    }

    // ---------- run ----------

    void StartUnwrap()
    {
        baker.snapshotFromRenderers = noPaintMode;
        // The index is clamped again because the sel fields may never have passed through the
        // modal. For example, selRes 3 maps to 2048 and selPad 2 maps to 8 px.
        baker.resolution = ResOptions[Mathf.Clamp(selRes, 0, ResOptions.Length - 1)];
        baker.padding = PadOptions[Mathf.Clamp(selPad, 0, PadOptions.Length - 1)];
        // Best turns on brute force with up to four iterations; Fast uses one pass without it.
        if (selQuality == 1) { baker.bruteForce = true; baker.maxIterations = 4; }  // Best: look harder
        else { baker.bruteForce = false; baker.maxIterations = 1; }                 // Fast: one attempt

        // The overlay is shown before BeginUnwrap. Update refreshes its text and bar only while
        // baker.isRunning is true.
        ShowProgressOverlay();
        Report("Rebuilding UVs...");
        baker.BeginUnwrap();
    }

    /// <summary>
    /// Every outcome removes the progress overlay first. On failure, the detailed modal appears
    /// only for diagnostic failures, the status bar gets the first line of the summary, and the
    /// unused result meshes are destroyed.
    /// </summary>
    void HandleUnwrapFinished(bool ok, string summary)
    {
        HideProgressOverlay();

        if (!ok)
        {
            if (baker != null && baker.lastFailureWasDiagnostic) ShowFailureModal(summary);
            Report(FirstLine(summary));
            DestroyResultMeshes();
            return;
        }

        if (noPaintMode) RunSaveReloadNoPaint(summary);
        else RunSaveReloadTransfer(summary);
    }

    // ---------- save -> reload -> transfer ----------

    void RunSaveReloadTransfer(string summary)
    {
        // lastResults belongs to the baker. Each entry carries the new mesh, the source mesh and
        // submesh index, the root-local transform, a base name and a resolution.
        var results = baker.lastResults;
        if (results == null || results.Count == 0)
        {
            Report("UV rebuild produced no meshes.");
            return;
        }

        // Save dialog FIRST (before any files are written), so cancel leaves nothing behind:
        //    new OBJ(s) at the chosen path + NEW blank .mtl/.png pairs, one per submesh.
        string defaultName = DefaultModelName();
        // The dialog opens before any file is written. A null item or empty name counts as cancel,
        // and nothing is left on disk.
        var saveItem = StandaloneFileBrowser.SaveFilePanel("Rebuild UVs - Save New Model", "", defaultName, "obj");
        if (saveItem == null || string.IsNullOrEmpty(saveItem.Name))
        {
            Report("UV rebuild cancelled (no file chosen).");
            DestroyResultMeshes();
            return;
        }
        string objPath = saveItem.Name;
        string dir = Path.GetDirectoryName(objPath);
        // A bare file name gives an empty directory, so the files go to the process's current
        // directory.
        if (string.IsNullOrEmpty(dir)) dir = Directory.GetCurrentDirectory();
        string baseName = Path.GetFileNameWithoutExtension(objPath);
        int n = results.Count;

        // Adding the tick count gives each run its own temp folder, so leftovers from an earlier
        // run cannot mix with this one.
        var tempDir = Path.Combine(Application.temporaryCachePath, "uvrebuild_" + System.DateTime.Now.Ticks);
        var outObjs = new List<string>();     // new layout, model order - what gets loaded
        var oldObjs = new List<string>();     // old layout + temp paths, for reverse-projection
        var oldTex = new List<string>();      // per-submesh painted album, for reverse-projection
        var outMtlNames = new List<string>(); // per-submesh MTL name, in sync with outObjs

        try
        {
            Directory.CreateDirectory(tempDir);
            for (int i = 0; i < n; i++)
            {
                // The composite for exporter submesh i is paired with results[i] by index alone.
                // Any missing composite aborts the whole rebuild before an OBJ is written.
                var t = layeredExporter != null ? layeredExporter.GetSubmeshComposite(i, true) : null;
                if (t == null)
                {
                    Report($"UV rebuild aborted: could not read painted layers for submesh {i + 1}.");
                    DestroyResultMeshes();
                    SafeDeleteDir(tempDir);
                    return;
                }
                var texPath = Path.Combine(tempDir, "merge_" + i + ".png");
                File.WriteAllBytes(texPath, t.EncodeToPNG());
                // Only the PNG file is needed later, so the texture is destroyed right after
                // encoding.
                Object.Destroy(t);
                oldTex.Add(texPath);
            }
            // Per submesh: the old layout to a temp OBJ, then the new layout to the chosen location.
            for (int i = 0; i < n; i++)
            {
                var r = results[i];
                var oldPath = Path.Combine(tempDir, "olduv_" + i + ".obj");
                // The old layout comes from the source mesh's original submesh and is written
                // without material files. It serves only as the reference UV layout for the
                // transfer.
                if (!ProjectMeshIO.WriteSubmeshObj(r.sourceMesh, r.sourceSubmeshIndex, r.toRootLocal,
                                                   oldPath, null, null, true))
                {
                    Report($"UV rebuild aborted: could not write old-layout OBJ for submesh {i + 1}.");
                    DestroyResultMeshes();
                    SafeDeleteDir(tempDir);
                    return;
                }
                oldObjs.Add(oldPath);

                // Naming example: choosing chair.obj with three results writes chair_1.obj,
                // chair_2.obj and chair_3.obj. With one result it writes chair.obj.
                string objOut = n == 1 ? Path.Combine(dir, baseName + ".obj")
                                       : Path.Combine(dir, baseName + "_" + (i + 1) + ".obj");
                // Generic submesh names are replaced by names taken from the chosen file;
                // meaningful names from the source are kept.
                string mtlName = PaintEngine.IsGenericSubmeshName(r.baseName) ? (n == 1 ? baseName : baseName + "_" + (i + 1))
                                                                              : r.baseName;
                string matFileName, texFileName;
                // If the blank material could not be written, the OBJ is still written, but
                // without material or texture references.
                bool wrote = ObjMaterialWriter.WriteBlankMaterial(objOut, mtlName, r.resolution, out matFileName, out texFileName);
                if (!ProjectMeshIO.WriteSubmeshObj(r.newMesh, 0, r.toRootLocal, objOut,
                                                   wrote ? matFileName : null, wrote ? texFileName : null, true))
                {
                    Report($"UV rebuild aborted: could not write new OBJ for submesh {i + 1}.");
                    DestroyResultMeshes();
                    SafeDeleteDir(tempDir);
                    return;
                }
                outObjs.Add(objOut);
                outMtlNames.Add(mtlName);
            }
        }
        catch (System.Exception ex)
        {
            Report("UV rebuild aborted: " + ex.Message);
            DestroyResultMeshes();
            SafeDeleteDir(tempDir);
            return;
        }

        // Keep the placement the model was loaded with.
        Vector3 savedPos = Vector3.zero, savedScale = Vector3.one;
        Quaternion savedRot = Quaternion.identity;
        if (modelImporter != null && modelImporter.currentModel != null)
        {
            var cur = modelImporter.currentModel.transform;
            savedPos = cur.localPosition; savedRot = cur.localRotation; savedScale = cur.localScale;
        }

        // The model is built from the written files, with outObjs and outMtlNames kept as parallel
        // lists. That lets the in-memory result meshes be destroyed whether the build succeeds or
        // not.
        var modelRoot = ProjectMeshIO.BuildModelFromObjPaths(outObjs, outMtlNames, baseName, true);
        DestroyResultMeshes();
        if (modelRoot == null)
        {
            Report("UV rebuild aborted: could not rebuild the model from the new OBJs (original kept).");
            SafeDeleteDir(tempDir);
            return;
        }
        modelRoot.transform.localPosition = savedPos;
        modelRoot.transform.localRotation = savedRot;
        modelRoot.transform.localScale = savedScale;

        // After the swap the painting layers are not ready yet, so the transfer cannot run here.
        // Update polls until it can.
        appManager.LoadRebuiltModel(modelRoot, objPath);

        // Hand the paint transfer to a deferred step - it runs once the reloaded model is ready to paint.
        pendingOldObjs = oldObjs;
        pendingNewObjs = outObjs;
        pendingTex = oldTex;
        pendingTempDir = tempDir;
        pendingSummary = summary;
        // With several submeshes, the reported name is the chosen path itself, such as chair.obj,
        // even though the files on disk are chair_1.obj and so on.
        pendingSavedName = Path.GetFileName(n == 1 ? outObjs[0] : objPath);
        pendingSince = Time.realtimeSinceStartup;
        pendingTransfer = true;
        Report("UV rebuild: reloading model...");
    }

    // No-paint flavor: save and reload, but skip paint reverse-projection and transfer. The
    // model is left ready to paint on still-blank layers.
    void RunSaveReloadNoPaint(string summary)
    {
        // Follows the same save, build and placement steps as RunSaveReloadTransfer, but with no
        // temp folder, no composites and no pending state.
        var results = baker.lastResults;
        if (results == null || results.Count == 0)
        {
            Report("UV rebuild produced no meshes.");
            return;
        }

        string defaultName = DefaultModelName();
        var saveItem = StandaloneFileBrowser.SaveFilePanel("Rebuild UVs - Save New Model", "", defaultName, "obj");
        if (saveItem == null || string.IsNullOrEmpty(saveItem.Name))
        {
            Report("UV rebuild cancelled (no file chosen).");
            DestroyResultMeshes();
            return;
        }
        string objPath = saveItem.Name;
        string dir = Path.GetDirectoryName(objPath);
        if (string.IsNullOrEmpty(dir)) dir = Directory.GetCurrentDirectory();
        string baseName = Path.GetFileNameWithoutExtension(objPath);
        int n = results.Count;

        var outObjs = new List<string>();
        var outMtlNames = new List<string>();
        try
        {
            for (int i = 0; i < n; i++)
            {
                var r = results[i];
                string objOut = n == 1 ? Path.Combine(dir, baseName + ".obj")
                                       : Path.Combine(dir, baseName + "_" + (i + 1) + ".obj");
                string mtlName = PaintEngine.IsGenericSubmeshName(r.baseName) ? (n == 1 ? baseName : baseName + "_" + (i + 1))
                                                                              : r.baseName;
                string matFileName, texFileName;
                // No source texture in this flavor - always a blank album.
                bool wrote = ObjMaterialWriter.WriteBlankMaterial(objOut, mtlName, r.resolution, out matFileName, out texFileName);
                if (!ProjectMeshIO.WriteSubmeshObj(r.newMesh, 0, r.toRootLocal, objOut,
                                                   wrote ? matFileName : null, wrote ? texFileName : null, true))
                {
                    Report($"UV rebuild aborted: could not write new OBJ for submesh {i + 1}.");
                    DestroyResultMeshes();
                    return;
                }
                outObjs.Add(objOut);
                outMtlNames.Add(mtlName);
            }
        }
        catch (System.Exception ex)
        {
            Report("UV rebuild aborted: " + ex.Message);
            DestroyResultMeshes();
            return;
        }

        Vector3 savedPos = Vector3.zero, savedScale = Vector3.one;
        Quaternion savedRot = Quaternion.identity;
        if (modelImporter != null && modelImporter.currentModel != null)
        {
            var cur = modelImporter.currentModel.transform;
            savedPos = cur.localPosition; savedRot = cur.localRotation; savedScale = cur.localScale;
        }

        var modelRoot = ProjectMeshIO.BuildModelFromObjPaths(outObjs, outMtlNames, baseName, true);
        DestroyResultMeshes();
        if (modelRoot == null)
        {
            Report("UV rebuild aborted: could not rebuild the model from the new OBJs (original kept).");
            return;
        }
        modelRoot.transform.localPosition = savedPos;
        modelRoot.transform.localRotation = savedRot;
        modelRoot.transform.localScale = savedScale;

        appManager.LoadRebuiltModel(modelRoot, objPath);
        // Reports the actual file for a single submesh and the chosen name for several, matching
        // the transfer path.
        string savedName = Path.GetFileName(n == 1 ? outObjs[0] : objPath);
        Report("UV rebuild complete - " + summary + " Saved " + savedName + ". The model now has UVs and is ready to paint.");
    }

    /// <summary>
    /// Loops over the submeshes. Each one gets a transfer texture baked from its old layout, new
    /// layout and old composite. Submesh 1's texture becomes a new layer, and later submeshes write
    /// into that same layer at their own index. Each baked texture is also saved as the albedo of
    /// its OBJ.
    /// </summary>
    void DoPendingTransfer()
    {
        // The flag is cleared first, so Update cannot call this a second time.
        pendingTransfer = false;
        int n = pendingNewObjs.Count;
        int layerIdx = -1;
        int applied = 0;
        int albumsWritten = 0;
        for (int i = 0; i < n; i++)
        {
            string dbg;
            var tex = transferBaker.BuildTransferTexture(pendingOldObjs[i], pendingNewObjs[i], pendingTex[i], out dbg);
            if (tex == null)
            {
                Debug.LogWarning($"[UVUnwrapController] Transfer submesh {i + 1} failed: {dbg}");
                // Later submeshes need the layer created from submesh 1. If submesh 1 fails, the
                // loop stops, and applied and albumsWritten stay 0.
                if (i == 0) break;   // no first layer was added to reuse
                continue;
            }

            bool ok;
            if (i == 0)
            {
                layerIdx = transferBaker.AddTransferLayer(tex);
                ok = layerIdx >= 0;
                if (!ok) Debug.LogWarning("[UVUnwrapController] Transfer submesh 1 could not be added as a layer.");
            }
            else
            {
                ok = transferBaker.ApplyTransferToSubmeshLayer(tex, layerIdx, i);
                if (!ok) Debug.LogWarning($"[UVUnwrapController] Transfer submesh {i + 1} could not be applied.");
            }
            if (ok) applied++;

            // Each submesh OBJ gets its own albedo texture written from the transfer.
            if (ObjMaterialWriter.WriteAlbedoTexture(pendingNewObjs[i], tex)) albumsWritten++;

            Object.Destroy(tex);
            if (i == 0 && layerIdx < 0) break;  // could not create the first layer -> nothing to apply to
        }

        // The temp OBJs and PNGs are no longer needed once every submesh has been tried.
        SafeDeleteDir(pendingTempDir);
        Report("UV rebuild complete - " + pendingSummary +
               " Paint re-applied to " + applied + "/" + n + " submesh(es), texture saved for " +
               albumsWritten + "/" + n + ". Saved " + pendingSavedName + ".");
        ClearPending();
    }

    /// <summary>
    /// Does not touch pendingTransfer; both callers clear it themselves.
    /// </summary>
    void ClearPending()
    {
        pendingOldObjs = null; pendingNewObjs = null; pendingTex = null;
        pendingTempDir = null; pendingSummary = null; pendingSavedName = null;
    }

    void Update()
    {
        // Copies the baker's label and fraction each frame. For example, progress01 of 0.37 sets
        // the bar to 37% width, and values outside 0 to 1 are clamped.
        if (progressOverlay != null && baker != null && baker.isRunning)
        {
            if (progressLabel != null) progressLabel.text = baker.progressLabel;
            if (progressBarFill != null) progressBarFill.style.width = Length.Percent(Mathf.Clamp01(baker.progress01) * 100f);
        }

        if (pendingTransfer)
        {
            // The transfer waits until the app is painting again and the layer manager has at
            // least one layer, because AddTransferLayer and the submesh writes need existing
            // layers.
            bool paintReady = appManager != null && appManager.currentState == AppManager.AppState.Painting
                              && transferBaker != null && transferBaker.layerManager != null
                              && transferBaker.layerManager.HasLayers();
            if (paintReady)
            {
                DoPendingTransfer();
            }
            else if (Time.realtimeSinceStartup - pendingSince > 10f)
            {
                pendingTransfer = false;
                SafeDeleteDir(pendingTempDir);
                Report("UV rebuild: model reloaded, but paint was not ready to transfer.");
                ClearPending();
            }
        }
    }

    // ---------- progress overlay ----------

    void ShowProgressOverlay()
    {
        HideProgressOverlay();
        if (appRoot == null) return;

        progressOverlay = new VisualElement();
        progressOverlay.AddToClassList("modal-overlay");
        StretchFull(progressOverlay);
        progressOverlay.style.alignItems = Align.Center;
        progressOverlay.style.justifyContent = Justify.Center;
        // Position picking makes the full-screen overlay catch clicks, so the UI underneath cannot
        // be used during the unwrap.
        progressOverlay.pickingMode = PickingMode.Position;

        var box = new VisualElement();
        box.AddToClassList("modal-box");
        box.style.minWidth = 320f;
        box.style.paddingLeft = 18f; box.style.paddingRight = 18f;
        box.style.paddingTop = 16f; box.style.paddingBottom = 16f;
        progressOverlay.Add(box);

        var title = new Label("Rebuilding UVs");
        title.AddToClassList("modal-title");
        box.Add(title);

        progressLabel = new Label("Preparing...");
        progressLabel.AddToClassList("modal-message");
        box.Add(progressLabel);

        var track = new VisualElement();
        track.style.height = 8f;
        track.style.marginTop = 10f;
        track.style.backgroundColor = new Color(0.18f, 0.18f, 0.20f, 1f);
        box.Add(track);

        progressBarFill = new VisualElement();
        progressBarFill.style.height = 8f;
        progressBarFill.style.width = Length.Percent(0f);
        progressBarFill.style.backgroundColor = new Color(0.28f, 0.55f, 0.42f, 1f);
        track.Add(progressBarFill);

        var row = new VisualElement();
        row.style.flexDirection = FlexDirection.Row;
        row.style.justifyContent = Justify.FlexEnd;
        row.style.marginTop = 14f;
        box.Add(row);

        var cancel = new Button { text = "Cancel" };
        cancel.AddToClassList("modal-btn");
        // Cancel only asks the baker to stop. The overlay stays until the baker's OnFinished
        // reaches HandleUnwrapFinished.
        cancel.clicked += () => { if (baker != null) baker.Cancel(); };
        row.Add(cancel);

        appRoot.Add(progressOverlay);
    }

    void HideProgressOverlay()
    {
        if (progressOverlay != null) { progressOverlay.RemoveFromHierarchy(); progressOverlay = null; }
        // Nulling these makes Update's null checks skip the refresh once the overlay is gone.
        progressLabel = null;
        progressBarFill = null;
    }

    /// <summary>
    /// Destroys only the generated meshes, not the source meshes, which still belong to the loaded
    /// model. It then empties the list, so a second call does nothing.
    /// </summary>
    void DestroyResultMeshes()
    {
        if (baker == null || baker.lastResults == null) return;
        for (int i = 0; i < baker.lastResults.Count; i++)
        {
            var r = baker.lastResults[i];
            if (r != null && r.newMesh != null) Object.Destroy(r.newMesh);
        }
        baker.lastResults.Clear();
    }

    string DefaultModelName()
    {
        // For example, a current file of chair.fbx suggests chair_uv. With no file path, the
        // suggestion is model_uv.
        if (modelImporter != null && !string.IsNullOrEmpty(modelImporter.currentFilePath))
            return Path.GetFileNameWithoutExtension(modelImporter.currentFilePath) + "_uv";
        return "model_uv";
    }

    /// <summary>
    /// Null, empty or missing paths do nothing. Exceptions are only logged, so a cleanup failure
    /// never stops the flow or the report that follows.
    /// </summary>
    static void SafeDeleteDir(string dir)
    {
        try { if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir)) Directory.Delete(dir, true); }
        catch (System.Exception ex) { Debug.LogWarning("[UVUnwrapController] Temp cleanup failed: " + ex.Message); }
    }

    static void StretchFull(VisualElement e)
    {
        e.style.position = Position.Absolute;
        e.style.left = 0f; e.style.right = 0f; e.style.top = 0f; e.style.bottom = 0f;
    }

    /// <summary>
    /// Every status message goes to the Unity log with a prefix, and also to the status bar when
    /// one is assigned.
    /// </summary>
    void Report(string msg)
    {
        Debug.Log("[UVUnwrapController] " + msg);
        if (statusBar != null) statusBar.SetStatus(msg);
    }

    /// <summary>
    /// Keeps the status bar to one line, for example "No room\nmeasurements..." becomes "No room".
    /// A null or empty summary gives a generic failure message.
    /// </summary>
    static string FirstLine(string msg)
    {
        if (string.IsNullOrEmpty(msg)) return "Rebuild UVs failed.";
        int nl = msg.IndexOf('\n');
        return nl >= 0 ? msg.Substring(0, nl) : msg;
    }

    /// <summary>
    /// Shows the full, multi-line message that the status bar shortens with FirstLine. It replaces
    /// any failure modal already open.
    /// </summary>
    public void ShowFailureModal(string message)
    {
        HideFailureModal();
        if (appRoot == null) return;

        failureOverlay = new VisualElement();
        failureOverlay.AddToClassList("modal-overlay");
        failureOverlay.focusable = true;
        StretchFull(failureOverlay);
        failureOverlay.style.alignItems = Align.Center;
        failureOverlay.style.justifyContent = Justify.FlexStart;
        failureOverlay.style.paddingTop = new Length(8f, LengthUnit.Percent);
        failureOverlay.RegisterCallback<KeyDownEvent>(evt =>
        {
            if (evt.keyCode == KeyCode.Escape) { HideFailureModal(); evt.StopPropagation(); }
        });

        var box = new VisualElement();
        box.AddToClassList("modal-box");
        box.style.minWidth = 480f; box.style.maxWidth = 560f;
        box.style.paddingLeft = 20f; box.style.paddingRight = 20f;
        box.style.paddingTop = 18f; box.style.paddingBottom = 18f;
        failureOverlay.Add(box);

        var title = new Label("Rebuild UVs failed");
        title.AddToClassList("modal-title");
        box.Add(title);

        var msg = new Label(message ?? "");
        msg.AddToClassList("modal-message");
        msg.style.whiteSpace = WhiteSpace.Normal;
        box.Add(msg);

        var row = new VisualElement();
        row.AddToClassList("modal-buttons");
        row.style.flexDirection = FlexDirection.Row;
        row.style.justifyContent = Justify.FlexEnd;
        row.style.marginTop = 14f;
        box.Add(row);

        // The text is captured once, so Copy puts exactly the shown message on the system
        // clipboard.
        string copyText = message ?? "";
        var copy = new Button { text = "Copy" };
        copy.tooltip = "Copy this report, including the measurements, to the clipboard";
        copy.AddToClassList("modal-btn");
        copy.style.minWidth = 74f;
        copy.clicked += () => { GUIUtility.systemCopyBuffer = copyText; };
        row.Add(copy);

        if (consoleWindow != null)
        {
            var openConsole = new Button { text = "Open Console" };
            openConsole.tooltip = "Show the full log, including the diagnostics behind this failure";
            openConsole.AddToClassList("modal-btn");
            openConsole.style.minWidth = 74f;
            // The modal closes first so the console window is not covered by it.
            openConsole.clicked += () => { HideFailureModal(); consoleWindow.OpenShowingErrors(); };
            row.Add(openConsole);
        }

        var close = new Button { text = "Close" };
        close.AddToClassList("modal-btn");
        close.AddToClassList("save-opt-confirm");
        close.style.minWidth = 74f;
        close.clicked += HideFailureModal;
        row.Add(close);

        appRoot.Add(failureOverlay);
        failureOverlay.Focus();
    }

    void HideFailureModal()
    {
        if (failureOverlay != null) { failureOverlay.RemoveFromHierarchy(); failureOverlay = null; }
    }
}
