/*
 * Samples the painted result colour under the pointer and makes it the brush colour, on the paint
 * engine and in the brush settings. It acts only while painting, on a middle press without the
 * orbit modifier or a left press while the Eyedropper tool is on. The press must miss the UI and
 * hit a surface that the paint controller resolves to a manager and UV; the result texture is then
 * read, sampled and destroyed.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using XDPaint;
using XDPaint.Controllers;

public class EyedropperController : MonoBehaviour
{
    public OrbitCamera orbitCamera;
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public ToolsPanel toolsPanel;
    public DecalBrushController decalBrush;
    public DecalSettings brushSettings;
    PaintEngine paintEngine;

    public void Initialize(UIDocument doc, PaintEngine paintEngine)
    {
        this.paintEngine = paintEngine;
    }

    // A middle click (Alt/Cmd+Middle recenters instead), or a click with the Eyedropper tool, over
    // painted surface makes the painted colour under the pointer the brush colour.
    void Update()
    {
        var mouse = Mouse.current;
        if (mouse == null || paintEngine == null || !paintEngine.isPainting) return;
        bool middle = mouse.middleButton.wasPressedThisFrame && !OrbitCamera.ModifierHeld();
        bool tool = toolsPanel != null && toolsPanel.EyedropperActive && mouse.leftButton.wasPressedThisFrame;
        if (!middle && !tool) return;
        Vector2 pos = mouse.position.ReadValue();
        Camera cam = viewCamera != null ? viewCamera : Camera.main;
        RaycastHit hit;
        if (cam == null || OrbitCamera.OverUI(pos) || PaintController.Instance == null
            || !paintEngine.PaintRaycast(cam.ScreenPointToRay(pos), Mathf.Infinity, Physics.DefaultRaycastLayers, out hit)
            || !PaintController.Instance.TryGetHit(hit, out PaintManager pm, out Vector2 uv)) return;
        Texture2D painted = pm.GetResultTexture(true);
        // The UV scales to a pixel index by truncation, so uv.x 0.5 on a 1024-wide texture reads
        // column 512.
        Color c = painted.GetPixel((int)(uv.x * painted.width), (int)(uv.y * painted.height));
        Destroy(painted);
        paintEngine.SetBrushColorFromTool(c);
        if (brushSettings != null) brushSettings.color = c;
    }
}
