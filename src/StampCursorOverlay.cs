/*
 * Holds the stamp tool, camera, input blocker and brush settings; Initialize receives the UI
 * document and the stamp tool.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class StampCursorOverlay : MonoBehaviour
{
    public StampToolController stampTool;
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc, StampToolController stampToolController) { }
}
