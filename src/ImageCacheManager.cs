/*
 * Writes bytes to a new uniquely named file under the persistent-data ImageCache folder and
 * returns its path. Null or empty input gives null, and so does any exception, which is logged as
 * a warning.
 */
using System;
using System.IO;
using UnityEngine;

public class ImageCacheManager : MonoBehaviour
{
    public string SaveBytes(byte[] data, string ext)
    {
        if (data == null || data.Length == 0) return null;
        try
        {
            string dir = Path.Combine(Application.persistentDataPath, "ImageCache");
            Directory.CreateDirectory(dir);
            // A 32-hex-digit GUID names the file. A null extension becomes png and a leading dot
            // is trimmed, so ".jpg" and "jpg" both end in .jpg.
            string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + "." + (ext ?? "png").TrimStart('.'));
            File.WriteAllBytes(path, data);
            return path;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ImageCache] " + e.Message);
            return null;
        }
    }
}
