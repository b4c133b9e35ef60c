using System;
using System.IO;
using UnityEngine;

public static class ImageFileLoader
{
    public static string LastError;

    // Decodes an image file to an upright texture; null (with LastError) when it cannot.
    public static Texture2D Load(string path)
    {
        LastError = null;
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            LastError = "File not found: " + path;
            return null;
        }
        byte[] bytes = File.ReadAllBytes(path);
        if (string.Equals(Path.GetExtension(path), ".tga", StringComparison.OrdinalIgnoreCase))
        {
            var img = TgaDecoder.Decode(bytes);
            if (img.error != null)
            {
                LastError = img.error;
                return null;
            }
            var flipped = new Color32[img.pixels.Length];
            for (int y = 0; y < img.height; y++)
                Array.Copy(img.pixels, y * img.width, flipped, (img.height - 1 - y) * img.width, img.width);
            var tga = new Texture2D(img.width, img.height, TextureFormat.RGBA32, false);
            tga.SetPixels32(flipped);
            tga.Apply();
            return tga;
        }
        var tex = new Texture2D(2, 2);
        if (!tex.LoadImage(bytes))
        {
            UnityEngine.Object.Destroy(tex);
            LastError = "Not a readable image: " + Path.GetFileName(path);
            return null;
        }
        return TextureOrientation.Correct(tex, bytes);
    }
}
