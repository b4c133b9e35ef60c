using System;
using System.IO;

// Start folder of the image file dialogs: the remembered textures folder, else the loaded
// model's folder, else the user's pictures (or home).
public static class ImageDialogFolder
{
    public static ModelImporter modelImporter;

    public static string Start()
    {
        string tex = UserPreferences.GetTexturesFolder();
        if (!string.IsNullOrEmpty(tex) && Directory.Exists(tex)) return tex;
        if (modelImporter != null && !string.IsNullOrEmpty(modelImporter.currentFilePath))
        {
            string dir = Path.GetDirectoryName(modelImporter.currentFilePath);
            if (Directory.Exists(dir)) return dir;
        }
        string pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        return Directory.Exists(pictures) ? pictures : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    }

    public static string StartOr(string preferred)
    {
        return !string.IsNullOrEmpty(preferred) && Directory.Exists(preferred) ? preferred : Start();
    }
}
