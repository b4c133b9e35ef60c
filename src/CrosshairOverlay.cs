/*
 * Draws a screen-space crosshair of four bars at the mouse position whenever one of the fill tools
 * reports itself active, and adds a ring while polygon fill is on. Initialize supplies the UI
 * document and builds the elements once; Update retries the build each frame until the document
 * has a root. Each frame Update converts the mouse position to panel coordinates. It hides
 * everything when no tool is active, there is no mouse or panel, or a UI element lies under the
 * cursor, and otherwise repositions the bars in the theme accent colour. The ring's size comes
 * from projecting the brush radius at the raycast hit point into panel pixels.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.InputSystem;

public class CrosshairOverlay : MonoBehaviour
{
    public float armLength = 9f;
    public float thickness = 1f;
    public float gap = 3f;
    public float minCircleRadius = 5f;
    public float maxCircleRadius = 600f;
    public PolygonFillController polygonFill;
    public PaintBucketController bucketTool;
    public SeedFillController seedFill;
    public RegionFillController regionFill;
    public UIThemeController theme;
    public Camera viewCamera;
    public DecalSettings brushSettings;

    /// <summary>
    /// Last radius in panel pixels measured by TryScreenRadius; used as the ring size whenever the
    /// camera lookup or raycast fails.
    /// </summary>
    private float lastRadiusPanel = 40f;
    private UIDocument uiDocument;
    private VisualElement left, right, up, down, ring;
    /// <summary>
    /// Guards Build so the elements are added to the root only once.
    /// </summary>
    private bool built;

    public void Initialize(UIDocument doc, PolygonFillController fill)
    {
        uiDocument = doc;
        polygonFill = fill;
        Build();
    }

    private void Build()
    {
        // Returns without setting built when the document or its root is missing, so Update keeps
        // retrying.
        if (built || uiDocument == null || uiDocument.rootVisualElement == null) return;
        VisualElement root = uiDocument.rootVisualElement;

        ring = new VisualElement();
        // Ignoring picking keeps the ring and bars out of panel.Pick in Update; otherwise the
        // crosshair would count as UI under the cursor and hide itself.
        ring.pickingMode = PickingMode.Ignore;
        ring.style.position = Position.Absolute;
        ring.style.display = DisplayStyle.None;
        root.Add(ring);

        left = MakeBar();
        right = MakeBar();
        up = MakeBar();
        down = MakeBar();
        root.Add(left);
        root.Add(right);
        root.Add(up);
        root.Add(down);

        built = true;
        SetVisible(false);
    }

    private VisualElement MakeBar()
    {
        return new VisualElement()
        {
            pickingMode = PickingMode.Ignore,
            style = { position = Position.Absolute, display = DisplayStyle.None }
        };
    }

    private void Update()
    {
        if (!built)
        {
            Build();
            if (!built) return;
        }

        bool polygonActive = polygonFill != null && polygonFill.fillActive;
        bool active = polygonActive
                   || (bucketTool != null && bucketTool.bucketActive)
                   || (seedFill != null && seedFill.seedFillActive)
                   || (regionFill != null && regionFill.regionActive);

        Mouse mouse = Mouse.current;
        if (!active || mouse == null)
        {
            SetVisible(false);
            return;
        }

        IPanel panel = uiDocument.rootVisualElement.panel;
        if (panel == null)
        {
            SetVisible(false);
            return;
        }

        Vector2 screen = mouse.position.ReadValue();
        // Mouse positions count y from the bottom of the screen, so y is flipped to the top-down
        // form the panel conversion takes.
        Vector2 center = RuntimePanelUtils.ScreenToPanel(panel, new Vector2(screen.x, Screen.height - screen.y));

        // A non-null pick means the cursor is over some pickable UI element, and the crosshair is
        // hidden there.
        VisualElement pick = panel.Pick(center);
        if (pick != null)
        {
            SetVisible(false);
            return;
        }

        // Until theme is found the colour stays white; the lookup below only takes effect from the
        // next frame.
        Color c = theme != null ? theme.GetAccent() : Color.white;
        if (theme == null)
        {
            theme = FindObjectOfType<UIThemeController>(true);
        }

        // Example: center (100, 50), gap 3, arm 9 and thickness 1 give a left bar from x 88 to 97
        // and a right bar from 103 to 112, both at top 49.5, so they straddle the center line.
        Place(left, center.x - gap - armLength, center.y - thickness * 0.5f, armLength, thickness, c);
        Place(right, center.x + gap, center.y - thickness * 0.5f, armLength, thickness, c);
        Place(up, center.x - thickness * 0.5f, center.y - gap - armLength, thickness, armLength, c);
        Place(down, center.x - thickness * 0.5f, center.y + gap, thickness, armLength, c);

        if (polygonActive)
        {
            PlaceRing(center, screen, c);
        }
        else if (ring != null)
        {
            ring.style.display = DisplayStyle.None;
        }

        SetVisible(true);
    }

    private void PlaceRing(Vector2 centerPanel, Vector2 screenPos, Color c)
    {
        if (ring == null)
        {
            return;
        }
        float r;
        // The return value is ignored; on failure r keeps the last measured radius, which is 40 at
        // first.
        TryScreenRadius(screenPos, out r);
        // Example: a projected radius of 2 becomes 5, and one of 900 becomes 600.
        r = Mathf.Clamp(r, minCircleRadius, maxCircleRadius);
        float d = r * 2f;
        IStyle s = ring.style;
        s.left = centerPanel.x - r;
        s.top = centerPanel.y - r;
        s.width = d;
        s.height = d;
        s.borderTopLeftRadius = r;
        s.borderTopRightRadius = r;
        s.borderBottomLeftRadius = r;
        s.borderBottomRightRadius = r;
        s.borderTopWidth = thickness;
        s.borderBottomWidth = thickness;
        s.borderLeftWidth = thickness;
        s.borderRightWidth = thickness;
        s.borderTopColor = c;
        s.borderBottomColor = c;
        s.borderLeftColor = c;
        s.borderRightColor = c;
        // A transparent fill leaves only the rounded border visible, so the element shows as a
        // circle outline.
        s.backgroundColor = new Color(0f, 0f, 0f, 0f);
        s.display = DisplayStyle.Flex;
    }

    private bool TryScreenRadius(Vector2 screenPos, out float panelRadius)
    {
        panelRadius = lastRadiusPanel;
        if (viewCamera == null)
        {
            viewCamera = Camera.main;
        }
        if (viewCamera == null)
        {
            return false;
        }

        Ray ray = viewCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (!Physics.Raycast(ray, out hit, Mathf.Infinity, OrientationGizmo.PaintRaycastMask()))
        {
            return false;
        }

        // Brush radius in world units comes from brushSettings, else from the polygon fill radius,
        // else 0.25.
        float br = brushSettings != null ? brushSettings.radius : polygonFill != null ? polygonFill.fillRadius : 0.25f;
        Vector3 sp0 = viewCamera.WorldToScreenPoint(hit.point);
        // Offsetting along the camera's right axis keeps the offset parallel to the screen, so its
        // projected length approximates the radius in pixels.
        Vector3 sp1 = viewCamera.WorldToScreenPoint(hit.point + viewCamera.transform.right * br);
        IPanel panel = uiDocument.rootVisualElement.panel;
        Vector2 p0 = RuntimePanelUtils.ScreenToPanel(panel, new Vector2(sp0.x, Screen.height - sp0.y));
        Vector2 p1 = RuntimePanelUtils.ScreenToPanel(panel, new Vector2(sp1.x, Screen.height - sp1.y));
        // The distance between the two projected points is the on-screen radius; it is also stored
        // so that later failed raycasts reuse it.
        panelRadius = Mathf.Max(minCircleRadius, Vector2.Distance(p0, p1));
        lastRadiusPanel = panelRadius;
        return true;
    }

    private static void Place(VisualElement e, float x, float y, float w, float h, Color c)
    {
        if (e == null) return;
        e.style.left = x;
        e.style.top = y;
        e.style.width = w;
        e.style.height = h;
        e.style.backgroundColor = c;
        e.style.display = DisplayStyle.Flex;
    }

    private void SetVisible(bool visible)
    {
        DisplayStyle d = visible ? DisplayStyle.Flex : DisplayStyle.None;
        if (left != null) left.style.display = d;
        if (right != null) right.style.display = d;
        if (up != null) up.style.display = d;
        if (down != null) down.style.display = d;
        // Hiding also hides the ring, but showing leaves the ring to Update, which displays it
        // only for polygon fill.
        if (!visible && ring != null) ring.style.display = DisplayStyle.None;
    }
}
