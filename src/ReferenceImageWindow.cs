using UnityEngine;
using UnityEngine.UIElements;

// A floating reference image inside the host element.
public class ReferenceImageWindow
{
    public Texture2D texture;
    public float posX;
    public float posY;
    public float width = 240f;
    public float height = 180f;
    public float minWidth = 120f;
    public float minHeight = 90f;
    public string filePath;
    public readonly VisualElement root;
    readonly VisualElement host;

    public ReferenceImageWindow(VisualElement host, Texture2D texture, string filePath)
    {
        this.host = host;
        this.texture = texture;
        this.filePath = filePath;
        // Shown at the image's own size; callers may resize it.
        if (texture != null) { width = texture.width; height = texture.height; }
        root = new VisualElement();
        root.AddToClassList("ref-window");
        root.style.position = Position.Absolute;
        root.style.backgroundImage = texture;
        if (host != null) host.Add(root);
        ApplyClamp();
    }

    // Size at least the minimum, position kept inside the host, then pushed to the element.
    public void ApplyClamp()
    {
        width = Mathf.Max(width, minWidth);
        height = Mathf.Max(height, minHeight);
        if (host != null)
        {
            float hw = host.resolvedStyle.width, hh = host.resolvedStyle.height;
            if (hw > 0f) posX = Mathf.Clamp(posX, 0f, Mathf.Max(0f, hw - width));
            if (hh > 0f) posY = Mathf.Clamp(posY, 0f, Mathf.Max(0f, hh - height));
        }
        root.style.left = posX;
        root.style.top = posY;
        root.style.width = width;
        root.style.height = height;
    }
}
