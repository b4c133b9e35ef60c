using System.IO;
using UnityEngine;

public class AbrImporter : MonoBehaviour
{
    public StampManager stampManager;
    public BrushPresetLibrary brushPresetLibrary;
    public DecalSettings decalSettings;

    public int ImportFromFile(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return -1;
        Debug.LogWarning("[AbrImporter] No brush tips could be read from " + Path.GetFileName(path));
        return -1;
    }
}
