using System;
using System.IO;

public static class ImageDialogFolder
{
    public static ModelImporter modelImporter;

    // The loaded model's folder, else the textures folder, else the user's pictures.
    public static string Start()
    {
        if (modelImporter != null && !string.IsNullOrEmpty(modelImporter.currentFilePath))
        {
            string dir = Path.GetDirectoryName(modelImporter.currentFilePath);
            if (Directory.Exists(dir)) return dir;
        }
        string tex = UserPreferences.GetTexturesFolder();
        if (!string.IsNullOrEmpty(tex) && Directory.Exists(tex)) return tex;
        return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
    }

    public static string StartOr(string preferred)
    {
        return !string.IsNullOrEmpty(preferred) && Directory.Exists(preferred) ? preferred : Start();
    }
}
