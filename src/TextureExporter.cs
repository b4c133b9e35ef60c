/*
 * Writes paint textures out as PNG files, either through a folder picker, a save dialog, or
 * straight into a folder and stem the caller already knows. The batch writers take ownership of
 * their list: after the write loop each non-null texture is destroyed and the list is cleared, and
 * the named-export paths also do this when validation fails or the dialog is cancelled. In the
 * batch paths the trial watermark is drawn onto each texture in place before encoding, while the
 * single-texture export watermarks a temporary copy instead. Results are reported through the two
 * events and lastExportPath.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using TriLibCore.SFB;

public class TextureExporter : MonoBehaviour
{
    /// <summary>
    /// Receives a summary such as "Exported 2 texture(s) to: folder"; batch exports raise it even
    /// when no file was saved.
    /// </summary>
    public event Action<string> OnExportComplete;
    /// <summary>
    /// Within a batch this can fire once per failed file, and OnExportComplete still fires
    /// afterwards.
    /// </summary>
    public event Action<string> OnExportError;

    // Applied to exports while the trial is active (see TrialWatermark).
    public TrialWatermark trialWatermark;

    /// <summary>
    /// Holds a folder after batch exports but the full file path after ExportSingleTexture.
    /// </summary>
    public string lastExportPath = "";

    public void ExportTextures(List<Texture2D> textures, string modelName)
    {
        if (textures == null || textures.Count == 0)
        {
            string message = "No textures to export.";
            Debug.LogWarning("[TextureExporter] " + message);
            if (OnExportError != null)
            {
                OnExportError(message);
            }

            return;
        }

        // A cancelled picker returns here before any texture is touched, so the caller still owns
        // the list in that case.
        string folder = ModernFolderPicker.PickFolder("Choose Export Folder", "");
        if (string.IsNullOrEmpty(folder))
        {
            return;
        }

        ExportTexturesToFolder(textures, modelName, folder);
    }

    /// <summary>
    /// Writes a list of textures to a folder the caller has already chosen,
    /// without asking anything. Files are named after the model.
    /// </summary>
    public void ExportTexturesToFolder(List<Texture2D> textures, string modelName, string folder)
    {
        if (textures == null || textures.Count == 0)
        {
            string message = "No textures to export.";
            Debug.LogWarning("[TextureExporter] " + message);
            if (OnExportError != null)
            {
                OnExportError(message);
            }

            return;
        }

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        // Each character in the platform's invalid-file-name set becomes '_', so "a/b" gives file
        // names like "a_b_Paint_0.png".
        string safeName = SanitizeFilename(modelName);
        int savedCount = 0;

        for (int i = 0; i < textures.Count; i++)
        {
            Texture2D tex = textures[i];
            if (tex == null)
            {
                continue;
            }

            string filename = safeName + "_Paint_" + i + ".png";
            string path = Path.Combine(folder, filename);

            // Existing files are never overwritten: if "Car_Paint_0.png" exists the loop tries
            // "Car_Paint_0_1.png", then "Car_Paint_0_2.png", until a free name is found.
            int counter = 1;
            while (File.Exists(path))
            {
                filename = safeName + "_Paint_" + i + "_" + counter + ".png";
                path = Path.Combine(folder, filename);
                counter++;
            }

            try
            {
                // The watermark is drawn into the texture itself; that is harmless here only
                // because the texture is destroyed right after.
                ApplyTrialWatermark(tex);
                byte[] pngData = tex.EncodeToPNG();
                File.WriteAllBytes(path, pngData);
                savedCount++;
                Debug.Log("[TextureExporter] Saved: " + path);
            }
            catch (Exception e)
            {
                Debug.LogError("[TextureExporter] Failed to save " + path + ": " + e.Message);
                if (OnExportError != null)
                {
                    OnExportError(e.Message);
                }
            }

            // Runs whether or not the save succeeded, so a failed file's texture is gone too.
            Destroy(tex);
        }

        // Clearing leaves the caller's list empty instead of holding destroyed textures.
        textures.Clear();
        lastExportPath = folder;

        string result = "Exported " + savedCount + " texture(s) to: " + folder;
        Debug.Log("[TextureExporter] " + result);
        if (OnExportComplete != null)
        {
            OnExportComplete(result);
        }
    }

    /// <summary>
    /// Exports named textures through a single save dialog, with baseName as the default
    /// file name. Texture i takes suffixes[i]; the file names are composed by ExportFileNamer.
    ///
    /// When `watermark` is true the trial watermark is applied as in ExportTextures.
    /// </summary>
    public void ExportNamedTextures(List<Texture2D> textures, List<string> suffixes, string baseName)
    { ExportNamedTextures(textures, suffixes, baseName, true); }

    /// <summary>
    /// Callers that do not need the chosen folder and stem use this overload, which discards them.
    /// </summary>
    public void ExportNamedTextures(List<Texture2D> textures, List<string> suffixes,
                                    string baseName, bool watermark)
    {
        string folder; string stem;
        ExportNamedTexturesAsk(textures, suffixes, baseName, watermark, out folder, out stem);
    }

    public bool ExportNamedTexturesAsk(List<Texture2D> textures, List<string> suffixes,
                                       string baseName, bool watermark,
                                       out string chosenFolder, out string chosenStem)
    {
        // The base name doubles as the mesh-name fallback passed on to ExportFileNamer.
        return ExportNamedTexturesAsk(textures, suffixes, baseName, baseName, watermark,
                                      out chosenFolder, out chosenStem);
    }

    /// <summary>
    /// Save as: shows the save dialog, writes, and reports the chosen folder and stem.
    ///
    /// Returns false when the user cancelled or nothing was written.
    /// </summary>
    public bool ExportNamedTexturesAsk(List<Texture2D> textures, List<string> suffixes,
                                       string baseName, string meshNameFallback, bool watermark,
                                       out string chosenFolder, out string chosenStem)
    {
        chosenFolder = "";
        chosenStem = "";

        // Counts must match because texture i is named with suffixes[i]; a mismatch rejects the
        // whole batch and destroys the textures.
        if (textures == null || textures.Count == 0
            || suffixes == null || suffixes.Count != textures.Count)
        {
            string message = "Nothing to export.";
            Debug.LogWarning("[TextureExporter] " + message);
            if (OnExportError != null) OnExportError(message);
            CleanupTextures(textures);
            return false;
        }

        // A null or empty base name becomes "Texture" before being offered as the default file
        // name.
        string tmplBase = SanitizeFilename(string.IsNullOrEmpty(baseName) ? "Texture" : baseName);
        var dlg = StandaloneFileBrowser.SaveFilePanel("Save Textures",  ImageDialogFolder.Start(), tmplBase, "png");
        // A null result or one without data means the user cancelled; the textures are still
        // destroyed.
        if (dlg == null || !dlg.HasData)
        {
            CleanupTextures(textures);
            return false;
        }

        string chosen = dlg.Name;
        // A path with no directory part falls back to the process's current directory.
        string folder = Path.GetDirectoryName(chosen);
        if (string.IsNullOrEmpty(folder)) folder = Directory.GetCurrentDirectory();
        // The extension is dropped, so choosing "out/Car.png" yields folder "out" and stem "Car";
        // the per-texture suffixes are added to that stem later.
        string stem = Path.GetFileNameWithoutExtension(chosen);
        if (string.IsNullOrEmpty(stem)) stem = tmplBase;

        // On false the out values stay empty even though a folder was chosen, so callers cannot
        // link a save-in-place target to a batch that wrote nothing.
        if (!WriteNamedTextures(textures, suffixes, stem, folder, watermark, meshNameFallback))
            return false;

        chosenFolder = folder;
        chosenStem = stem;
        return true;
    }

    /// <summary>
    /// Save in place: rewrites the textures into a known folder and stem with no dialog.
    /// </summary>
    public bool ExportNamedTexturesToFolder(List<Texture2D> textures, List<string> suffixes,
                                            string stem, string folder, bool watermark)
    {
        // The stem also serves as the mesh-name fallback for ExportFileNamer.
        return ExportNamedTexturesToFolder(textures, suffixes, stem, folder, watermark, stem);
    }

    public bool ExportNamedTexturesToFolder(List<Texture2D> textures, List<string> suffixes,
                                            string stem, string folder, bool watermark,
                                            string meshNameFallback)
    {
        if (textures == null || textures.Count == 0
            || suffixes == null || suffixes.Count != textures.Count)
        {
            string message = "Nothing to export.";
            Debug.LogWarning("[TextureExporter] " + message);
            if (OnExportError != null) OnExportError(message);
            CleanupTextures(textures);
            return false;
        }

        // Save in place needs both values, such as the folder and stem an earlier
        // ExportNamedTexturesAsk reported.
        if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(stem))
        {
            string message = "No export file is linked.";
            Debug.LogWarning("[TextureExporter] " + message);
            if (OnExportError != null) OnExportError(message);
            CleanupTextures(textures);
            return false;
        }

        return WriteNamedTextures(textures, suffixes, stem, folder, watermark, meshNameFallback);
    }

    // The single write loop both save paths end in.
    private bool WriteNamedTextures(List<Texture2D> textures, List<string> suffixes,
                                    string stem, string folder, bool watermark,
                                    string meshNameFallback)
    {
        // A folder that cannot be created is reported through OnExportError, and the batch is
        // destroyed before returning false.
        try
        {
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
        }
        catch (Exception e)
        {
            string message = "Could not open the export folder: " + e.Message;
            Debug.LogError("[TextureExporter] " + message);
            if (OnExportError != null) OnExportError(message);
            CleanupTextures(textures);
            return false;
        }

        int savedCount = 0;
        for (int i = 0; i < textures.Count; i++)
        {
            Texture2D tex = textures[i];
            // A null entry is skipped but still uses up its index, so suffixes keep pairing with
            // textures by position.
            if (tex == null) continue;

            // Unlike ExportTexturesToFolder there is no free-name search here, so a file already
            // at this name is replaced by WriteAllBytes.
            string filename = ExportFileNamer.Compose(stem, suffixes[i], meshNameFallback)
                            + ".png";
            string path = Path.Combine(folder, filename);

            try
            {
                if (watermark) ApplyTrialWatermark(tex);
                byte[] pngData = tex.EncodeToPNG();
                // An empty encode still produces a zero-byte file without an exception,
                // so the encoded size and the file on disk are both reported.
                File.WriteAllBytes(path, pngData);
                savedCount++;
                // -1 marks a null encode result, distinct from a zero-length array.
                long encodedBytes = pngData == null ? -1L : pngData.Length;
                string diskEvidence;
                try
                {
                    // Refresh makes FileInfo read the file's current state; a failure while
                    // re-reading only changes the log text and does not count as a failed save.
                    FileInfo info = new FileInfo(path);
                    info.Refresh();
                    diskEvidence = info.Exists
                        ? info.Length.ToString() + " bytes on disk, written " + info.LastWriteTime.ToString()
                        : "NOT ON DISK after a write that did not throw";
                }
                catch (Exception read)
                {
                    diskEvidence = "could not be re-read: " + read.Message;
                }
                Debug.Log("[TextureExporter] Saved: " + path
                          + "\n  encoded: " + encodedBytes + " bytes   |   " + diskEvidence);
                // The file still counts toward savedCount even though it is empty.
                if (encodedBytes <= 0L)
                {
                    Debug.LogWarning("[TextureExporter] EncodeToPNG produced " + encodedBytes
                                     + " bytes for " + filename + " - the file on disk is empty. "
                                     + "The texture was not readable.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[TextureExporter] Failed to save " + path + ": " + e.Message);
                if (OnExportError != null) OnExportError(e.Message);
            }
        }

        // Runs after per-file failures as well, so the caller never gets the textures back.
        CleanupTextures(textures);
        lastExportPath = folder;

        string result = "Exported " + savedCount + " texture(s) to: " + folder;
        Debug.Log("[TextureExporter] " + result);
        if (OnExportComplete != null) OnExportComplete(result);
        // True only when at least one file was written without throwing.
        return savedCount > 0;
    }

    /// <summary>
    /// Destroys every non-null texture and empties the list; a null list is ignored.
    /// </summary>
    private void CleanupTextures(List<Texture2D> textures)
    {
        if (textures == null) return;
        for (int i = 0; i < textures.Count; i++)
        {
            if (textures[i] != null) Destroy(textures[i]);
        }
        textures.Clear();
    }

    public void ExportSingleTexture(Texture2D texture, string defaultName)
    { ExportSingleTexture(texture, defaultName, "", "Save Texture", false); }

    /// <summary>
    /// Opens the save dialog at startFolder and writes the texture. Returns whether a file
    /// was actually written. With rememberFolder the folder is stored for the next save.
    /// </summary>
    public bool ExportSingleTexture(Texture2D texture, string defaultName, string startFolder,
                                    string dialogTitle, bool rememberFolder)
    {
        // No dialog is shown for a null texture.
        if (texture == null)
        {
            if (OnExportError != null) OnExportError("Texture is null.");
            return false;
        }

        var dlg = StandaloneFileBrowser.SaveFilePanel(
            string.IsNullOrEmpty(dialogTitle) ? "Save Texture" : dialogTitle,
            ImageDialogFolder.StartOr(startFolder), defaultName, "png");

        if (dlg == null || !dlg.HasData) return false;

        // The chosen name goes through SaveFileExtension.EnsurePng before anything is written.
        string path = SaveFileExtension.EnsurePng(dlg.Name);

        Texture2D toWrite = null;
        bool wrote = false;
        try
        {
            Texture2D source = texture;
            // ShouldWatermark decides here, whereas the batch paths call ApplyIfTrial on the
            // texture itself.
            if (trialWatermark != null && trialWatermark.ShouldWatermark())
            {
                // Work on a copy so the on-screen paint target stays clean.
                toWrite = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
                toWrite.SetPixels32(texture.GetPixels32());
                trialWatermark.ApplyWatermark(toWrite);
                source = toWrite;
            }

            byte[] pngData = source.EncodeToPNG();
            File.WriteAllBytes(path, pngData);
            // Set only once the write has returned, so a failed save keeps the previous path.
            lastExportPath = path;
            wrote = true;
            // The preferred folder is saved only after a successful write.
            if (rememberFolder)
            {
                // Remember the folder so the next save opens here.
                string folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder)) UserPreferences.SaveTexturesFolder(folder);
            }
            Debug.Log("[TextureExporter] Saved: " + path);
            if (OnExportComplete != null) OnExportComplete("Saved: " + path);
        }
        catch (Exception e)
        {
            Debug.LogError("[TextureExporter] " + e.Message);
            if (OnExportError != null) OnExportError(e.Message);
        }
        finally
        {
            // The finally block destroys the temporary copy even when encoding or writing throws;
            // the caller's texture is never destroyed by this method.
            if (toWrite != null) Destroy(toWrite);
        }

        // False after a cancelled dialog or an exception, true only once WriteAllBytes has
        // returned.
        return wrote;
    }

    private void ApplyTrialWatermark(Texture2D tex)
    {
        // With no TrialWatermark assigned, batch exports are written without any watermark.
        if (trialWatermark != null) trialWatermark.ApplyIfTrial(tex);
    }

    public static string SanitizeFilename(string name)
    {
        // The invalid set comes from Path.GetInvalidFileNameChars, so it depends on the platform
        // the build runs on.
        char[] invalidChars = Path.GetInvalidFileNameChars();
        foreach (char c in invalidChars)
        {
            name = name.Replace(c, '_');
        }
        return name;
    }
}
