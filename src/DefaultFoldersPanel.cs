/*
 * Connects the default models and textures folder buttons and labels in the UI document to the
 * stored preferences. Initialize looks the elements up by name, turns any stored value that points
 * to an existing file into its directory, wires the buttons and shows the current paths. Set opens
 * a folder picker and saves the result, while clear saves an empty string, which the label shows
 * as "Not set". Each handler rereads the preference to refresh its label.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;

public class DefaultFoldersPanel : MonoBehaviour
{
    private Button modelsSetBtn;
    private Button modelsClearBtn;
    private Label modelsPathLabel;
    private Button texturesSetBtn;
    private Button texturesClearBtn;
    private Label texturesPathLabel;

    public void Initialize(UIDocument doc)
    {
        if (doc == null)
        {
            return;
        }
        VisualElement root = doc.rootVisualElement;

        // Elements that aren't found stay null; each one is checked before use.
        modelsSetBtn = root.Q<Button>("models-folder-set-btn");
        modelsClearBtn = root.Q<Button>("models-folder-clear-btn");
        modelsPathLabel = root.Q<Label>("models-folder-path");
        texturesSetBtn = root.Q<Button>("textures-folder-set-btn");
        texturesClearBtn = root.Q<Button>("textures-folder-clear-btn");
        texturesPathLabel = root.Q<Label>("textures-folder-path");

        // Runs before the labels are refreshed, so they show the converted folder rather than the
        // file path.
        MigrateFilePrefToFolder(false);
        MigrateFilePrefToFolder(true);

        if (modelsSetBtn != null)
        {
            modelsSetBtn.clicked += OnPickModelsFolder;
        }
        if (modelsClearBtn != null)
        {
            modelsClearBtn.clicked += OnClearModelsFolder;
        }
        if (texturesSetBtn != null)
        {
            texturesSetBtn.clicked += OnPickTexturesFolder;
        }
        if (texturesClearBtn != null)
        {
            texturesClearBtn.clicked += OnClearTexturesFolder;
        }

        RefreshModelsLabel();
        RefreshTexturesLabel();
    }

    public void OnPickModelsFolder()
    {
        string current = UserPreferences.GetModelsFolder();
        string picked = PickFolder("Choose Default Models Folder", current);
        // A null result is taken as a cancelled pick and leaves the preference untouched.
        if (picked != null)
        {
            UserPreferences.SaveModelsFolder(picked);
            RefreshModelsLabel();
        }
    }

    public void OnClearModelsFolder()
    {
        UserPreferences.SaveModelsFolder("");
        RefreshModelsLabel();
    }

    public void OnPickTexturesFolder()
    {
        string current = UserPreferences.GetTexturesFolder();
        string picked = PickFolder("Choose Default Textures Folder", current);
        if (picked != null)
        {
            UserPreferences.SaveTexturesFolder(picked);
            RefreshTexturesLabel();
        }
    }

    public void OnClearTexturesFolder()
    {
        UserPreferences.SaveTexturesFolder("");
        RefreshTexturesLabel();
    }

    public string PickFolder(string title, string startDir)
    {
        return ModernFolderPicker.PickFolder(title, startDir);
    }

    public void RefreshModelsLabel()
    {
        SetPathLabel(modelsPathLabel, UserPreferences.GetModelsFolder());
    }

    public void RefreshTexturesLabel()
    {
        SetPathLabel(texturesPathLabel, UserPreferences.GetTexturesFolder());
    }

    public void MigrateFilePrefToFolder(bool textures)
    {
        string file = textures ? UserPreferences.GetTexturesFolder() : UserPreferences.GetModelsFolder();
        // Only values naming an existing file are converted; folders, empty values and paths that
        // no longer exist are left as they are. For example, a stored path to a model file is
        // replaced by the folder that contains it.
        if (string.IsNullOrEmpty(file) || !File.Exists(file))
        {
            return;
        }
        string dir = Path.GetDirectoryName(file);
        // GetDirectoryName gives null for a root path and an empty string for a bare file name,
        // and in either case nothing is saved.
        if (string.IsNullOrEmpty(dir))
        {
            return;
        }
        if (textures)
        {
            UserPreferences.SaveTexturesFolder(dir);
        }
        else
        {
            UserPreferences.SaveModelsFolder(dir);
        }
    }

    private void SetPathLabel(Label label, string path)
    {
        if (label == null)
        {
            return;
        }
        label.text = string.IsNullOrEmpty(path) ? "Not set" : path;
    }
}
