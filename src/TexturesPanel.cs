/*
 * Shows the texture library as a list of buttons inside the textures section; Initialize wires the
 * two buttons and both library events to Rebuild, which recreates the list and marks the current
 * entry.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class TexturesPanel : MonoBehaviour
{
    public TexturesWindowController texturesWindow;
    TextureLibraryManager library;
    VisualElement list;

    // The textures section: the library's patterns (a click picks one), Load... and Clear.
    public void Initialize(UIDocument doc, TextureLibraryManager textureLibraryManager)
    {
        library = textureLibraryManager;
        VisualElement root = doc.rootVisualElement;
        VisualElement section = root.Q("section-textures");
        // Stops before any wiring, so a missing library or section leaves Rebuild uncalled.
        if (library == null || section == null) return;
        list = new VisualElement { name = "textures-list" };
        section.Insert(0, list);
        root.Q<Button>("textures-load-btn").clicked += () =>
        {
            int index = library.LoadImageTextureFromDialog();
            // Only a non-negative index is selected; a negative result leaves the selection as it
            // was.
            if (index >= 0) library.SelectTexture(index);
        };
        root.Q<Button>("textures-clear-btn").clicked += library.ClearTexture;
        library.OnLibraryChanged += Rebuild;
        library.OnTextureChanged += Rebuild;
        Rebuild();
    }

    void Rebuild()
    {
        // Cleared first so each rebuild replaces the old buttons rather than appending to them.
        list.Clear();
        for (int i = 0; i < library.textures.Count; i++)
        {
            // A per-pass copy: the lambda would otherwise capture the shared loop variable i, and
            // every button would select textures.Count.
            int index = i;
            var item = new Button(() => library.SelectTexture(index)) { name = "texture-item-" + i, text = library.textures[i].name };
            if (i == library.currentTextureIndex) item.AddToClassList("texture-item-selected");
            list.Add(item);
        }
    }
}
