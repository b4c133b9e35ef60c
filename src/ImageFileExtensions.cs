/*
 * The image extensions the file dialogs accept, offered as one "Images" filter.
 */
using TriLibCore.SFB;

public static class ImageFileExtensions
{
    public static readonly string[] All = { "png", "jpg", "jpeg", "tga", "psd" };

    public static ExtensionFilter[] Filters()
    {
        return new[] { new ExtensionFilter("Images", All) };
    }
}
