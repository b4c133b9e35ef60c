using UnityEngine;
using UnityEngine.UIElements;

// Dresses the New / Import / Open / Save / Export buttons of the top toolbar with icons; the command
// names live in the tooltips. The New and Export buttons are injected here and wired to
// NewProjectWindowController, ExportWindowController and ExportMenu.
public class TopToolbarIcons : MonoBehaviour
{
    public MeshPanelController meshPanel;
    public ProjectsPanelController projectsPanel;
    public AppManager appManager;
    public PaintEngine paintEngine;
    public ExportWindowController exportWindow;
    public NewProjectWindowController newProjectWindow;
    public ExportMenu exportMenu;

    private Button exportCaret;   // dropdown caret beside Export, injected next to the button

    // Injects the two missing buttons (New, Export) next to the existing Import / Open / Save and
    // replaces every button's text with its icon.
    public void Initialize(UIDocument doc)
    {
        if (doc == null) return;
        VisualElement root = doc.rootVisualElement;
        Button import = root.Q<Button>("mesh-btn");
        Button open = root.Q<Button>("projects-btn");
        Button save = root.Q<Button>("project-save-btn");
        Button caret = root.Q<Button>("project-save-caret-btn");   // existing project save dropdown
        // Save and the save caret may be absent; only Import and Open are required, and the row is
        // taken from Import's parent.
        if (import == null || open == null) return;
        VisualElement row = import.parent;
        if (row == null) return;

        Iconize(import, "Icons/import", "Import... - pick any file: a 3D model, reference images, or Photoshop brushes.");
        Iconize(open, "Icons/open", "Open Project... - open the projects window to load or manage saved projects.");
        // New — via the NewProjectWindow.
        var newBtn = new Button(OnNew);
        newBtn.name = "tb-new-btn";
        newBtn.AddToClassList("tbtn");
        newBtn.AddToClassList("tbtn-edged");
        Iconize(newBtn, "Icons/new", "New Project... - start fresh: blank project, import files, or pick a starter object.");
        // Export — via ExportWindowController.
        var exportBtn = new Button(OnExport);
        exportBtn.name = "tb-export-btn";
        exportBtn.AddToClassList("tbtn");
        exportBtn.AddToClassList("tbtn-edged");
        Iconize(exportBtn, "Icons/export", "Export - write the texture. The first export asks where; after that it keeps writing the same file. Use the caret for Export As...");
        if (exportMenu != null)
        {
            // The caret exists only when there is a menu to toggle, so OnExportCaret's null check
            // covers a menu cleared later.
            exportCaret = ToolbarCaretButton.Create("tb-export-caret-btn", "Export options (Export, Export As...)");
            exportCaret.clicked += OnExportCaret;
        }
        // Row order after this loop is New, Open, Save, save caret, Import, Export, export caret;
        // Add on an element already in the row moves it to the end, so existing buttons are
        // reordered rather than duplicated.
        Button[] order = { newBtn, open, save, caret, import, exportBtn, exportCaret };
        foreach (var b in order)
            if (b != null) row.Add(b);
    }

    // One button in the toolbar icon style: a square 32px tile with no padding, the icon drawn on a
    // child glyph element that ignores picking so clicks go to the button itself.
    private void Iconize(Button btn, string iconResource, string tooltip)
    {
        if (btn == null) return;
        btn.text = string.Empty;                          // glyph-only — the name lives in the tooltip
        btn.tooltip = tooltip;
        btn.style.paddingLeft = 0f;                       // clear the default button padding
        btn.style.paddingRight = 0f;
        btn.style.paddingTop = 0f;
        btn.style.paddingBottom = 0f;
        btn.style.width = 32f;                            // square tile
        btn.style.height = 32f;
        // Reuses an existing glyph so calling Iconize twice on one button never stacks a second
        // icon.
        var glyph = btn.Q<VisualElement>(null, "btn-glyph");
        if (glyph == null)
        {
            glyph = new VisualElement();
            glyph.AddToClassList("btn-glyph");
            glyph.pickingMode = PickingMode.Ignore;        // clicks pass through to the button
            btn.Add(glyph);
        }
        glyph.style.width = Length.Percent(100);          // the glyph fills the tile
        glyph.style.height = Length.Percent(100);
        glyph.style.marginLeft = 0f;
        glyph.style.marginRight = 0f;
        glyph.style.marginTop = 0f;
        glyph.style.marginBottom = 0f;
        var icon = Resources.Load<Texture2D>(iconResource);
        // A missing resource leaves the tile blank but keeps its tooltip and click handler.
        if (icon != null) glyph.style.backgroundImage = new StyleBackground(icon);
    }

    private void OnExport()
    {
        if (exportWindow != null) exportWindow.Export();
    }
    private void OnExportCaret() { if (exportMenu != null) exportMenu.Toggle(exportCaret); }

    // The New button. Opens the NewProjectWindow when there is one; otherwise clears a painted scene,
    // or falls back to the generic app reset.
    private void OnNew()
    {
        // The window takes precedence over both clear paths, and Toggle closes it again on a
        // second click.
        if (newProjectWindow != null) { newProjectWindow.Toggle(); return; }
        // CanUndo stands in for "something was painted"; with nothing to undo, or without a mesh
        // panel, the generic reset runs instead.
        if (paintEngine != null && paintEngine.CanUndo() && meshPanel != null)
            meshPanel.ClearFromMenu();                            // painted scene -> Clear behaviour
        else if (appManager != null)
            appManager.ClearScene();
    }
}
