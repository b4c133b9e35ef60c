using TriLibCore.SFB;

public static class ModernFolderPicker
{
    public static string PickFolder(string title, string startDir)
    {
        var picked = StandaloneFileBrowser.OpenFolderPanel(title, startDir, false);
        return picked != null && picked.Count > 0 && picked[0].HasData ? picked[0].Name : null;
    }
}
