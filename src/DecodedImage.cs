using UnityEngine;

/// <summary>An image decode result: pixels in display order (top row first), or a message for the user.</summary>
public class DecodedImage
{
    public int width;
    public int height;
    public Color32[] pixels;
    /// <summary>Null when the decode succeeded.</summary>
    public string error;

    public static DecodedImage Fail(string message)
    {
        return new DecodedImage { error = message };
    }

    public static DecodedImage From(int width, int height, Color32[] pixels)
    {
        return new DecodedImage { width = width, height = height, pixels = pixels };
    }
}
