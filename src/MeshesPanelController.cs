/*
 * Keeps the MESHES list in step with the paint engine. Initialize adds an empty list to the meshes
 * section. Update rebuilds the list only when the engine's first manager or submesh count differs
 * from what it last showed. Each row's Transparent toggle reads and writes the opacity
 * controller's flags, and any opacity change sets shownCount to -1 so that the next frame
 * rebuilds.
 */
using UnityEngine;
using UnityEngine.UIElements;
using XDPaint;

public class MeshesPanelController : MonoBehaviour
{
    public PaintEngine paintEngine;
    public SubmeshVisibilityController submeshVisibility;
    public UVPreviewController uvPreview;
    public SubmeshSelectionController submeshSelection;
    public AppManager appManager;
    public UVUnwrapController uvUnwrapController;
    public ModeController modeController;
    public SubmeshPriorityController submeshPriority;
    public ModelOpacityController modelOpacity;
    VisualElement list;
    /// <summary>
    /// The first manager and the submesh count the list was last built for; comparing them each
    /// frame is the cheap change test.
    /// </summary>
    PaintManager shownFirst;
    int shownCount;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, SubmeshVisibilityController submeshVisibilityController)
    {
        this.paintEngine = paintEngine;
        VisualElement section = doc.rootVisualElement.Q("section-meshes");
        if (section == null) return;
        list = new VisualElement { name = "meshes-list" };
        section.Add(list);
        // Flags set elsewhere (an opened project) show at the next rebuild.
        if (modelOpacity != null) modelOpacity.OnChanged += () => shownCount = -1;
    }

    // One row a submesh, in the paint engine's manager order, with its Transparent flag; rebuilt
    // when another model's managers come.
    void Update()
    {
        if (list == null || paintEngine == null) return;
        PaintManager first = paintEngine.GetPaintManagerByIndex(0);
        // Example: with the same first manager and 3 submeshes as last frame, nothing is rebuilt.
        // The -1 set by the opacity handler never equals a real count, so the rows are redrawn.
        if (first == shownFirst && paintEngine.GetSubmeshCount() == shownCount) return;
        shownFirst = first;
        shownCount = paintEngine.GetSubmeshCount();
        list.Clear();
        for (int i = 0; i < shownCount; i++)
        {
            // Copied into a local so that each toggle's callback keeps its own index; a for loop's
            // variable is shared by every closure made in the loop.
            int submesh = i;
            var row = new VisualElement { name = "mesh-row-" + i };
            row.Add(new Label(paintEngine.GetProperSubmeshName(i)));
            var transparent = new Toggle("Transparent") { name = "mesh-transparent-" + i };
            // Set without notify, so that showing the stored flag does not call back into the
            // opacity controller.
            transparent.SetValueWithoutNotify(modelOpacity != null && modelOpacity.IsSubmeshTransparent(i));
            transparent.RegisterValueChangedCallback(evt =>
            {
                if (modelOpacity != null) modelOpacity.SetSubmeshTransparent(submesh, evt.newValue);
            });
            row.Add(transparent);
            list.Add(row);
        }
    }
}
