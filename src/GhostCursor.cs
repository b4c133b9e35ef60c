/*
 * Holds a view camera, the ghost tool and brush settings, and nothing more.
 */
using UnityEngine;

public class GhostCursor : MonoBehaviour
{
    public Camera viewCamera;
    public GhostToolController ghostTool;
    public DecalSettings brushSettings;
}
