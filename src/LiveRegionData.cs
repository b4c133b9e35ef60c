using System.Collections.Generic;
using UnityEngine;

/// <summary>One Live Photo region as saved in a project: its outline, camera view, paint fill and overlay.</summary>
public class LiveRegionData
{
    public string name = "Region";
    public int shapeMode;
    public List<Vector2> points = new List<Vector2>();

    public bool hasCamera;
    public Vector3 camOffset;
    public float camDistance;
    public float camYaw;
    public float camPitch;
    public bool camOrtho;
    public float camOrthoSize = 1f;

    public int fillType;
    public Color solidColor = Color.white;
    public Color gradStart = Color.white;
    public Color gradEnd = Color.black;
    public int gradMode;
    public float gradAngleRad;
    public float gradManualExtentPx = -1f;
    public bool gradRadialCenterSet;
    public Vector2 gradRadialCenter;
    public float gradRadialRadiusPx = -1f;
    public float featherPx;
    public bool invert;
    public bool paintThrough;

    public string overlayFile = "";
    public Vector2 overlayCenter;
    public Vector2 overlaySize;
    public float overlayRotRad;
    public bool overlayTiled;
    public float overlayOpacity = 1f;
}
