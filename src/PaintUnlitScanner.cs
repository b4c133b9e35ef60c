using System;
using System.Collections.Generic;
using UnityEngine;

public class PaintUnlitScanner : MonoBehaviour
{
    public PaintEngine paintEngine;
    public ModelImporter modelImporter;
    public StatusBarController statusBar;
    public bool running;
    public int polygonsPerFrame = 200;
    public event Action<List<PaintIssueTarget>, string> OnComplete;
    bool cancel;
    readonly List<Light> lights = new List<Light>();

    public void BeginScan()
    {
        // A call while a scan runs is ignored.
        if (running) return;
        running = true;
        cancel = false;
        lights.Clear();
        // Lights are captured once here; disabled lights are left out, and lights destroyed later
        // are skipped by the null checks.
        foreach (var l in FindObjectsOfType<Light>()) if (l.enabled) lights.Add(l);
        StartCoroutine(PaintHiddenScanner.Walk(PaintIssueScanner.NewTargets(paintEngine, modelImporter), PaintIssueKind.Unlit,
            IsUnlit, polygonsPerFrame, () => cancel, "Paint Unlit", Say, Finish));
    }

    public void Cancel() { cancel = true; }

    void Finish(List<PaintIssueTarget> targets, int done, int unlit)
    {
        running = false;
        // Null targets means the walk was cancelled.
        if (targets == null) { Say("Paint Unlit cancelled - nothing was marked."); return; }
        bool allOff = true;
        // allOff stays true when every captured light is gone or at zero intensity.
        foreach (var l in lights) if (l != null && l.intensity > 0f) allOff = false;
        string msg = "Paint Unlit: " + done + " polygons checked against " + lights.Count + " light(s), " + unlit + " unlit.";
        if (lights.Count == 0) msg += " (There is no light in the scene, so nothing is lit.)";
        else if (allOff) msg += " (Every light is at zero brightness - this shows where they point.)";
        if (OnComplete != null) OnComplete(targets, msg);
    }

    void Say(string message)
    {
        if (statusBar != null) statusBar.SetStatus(message);
    }

    // Unlit when the face turns away from every light or something blocks each path; ambient is ignored.
    bool IsUnlit(Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3 n = PaintIssueScanner.FaceNormal(a, b, c);
        // The start point is lifted off the face along its normal so the ray does not hit the face
        // it leaves from.
        Vector3 origin = (a + b + c) / 3f + n * 1e-4f;
        foreach (var l in lights)
        {
            if (l == null) continue;
            bool directional = l.type == LightType.Directional;
            Vector3 toLight = directional ? -l.transform.forward : l.transform.position - origin;
            // A light behind or edge-on to the face cannot light it, so it neither lights nor
            // blocks.
            if (Vector3.Dot(n, toLight.normalized) <= 1e-4f) continue;
            // Directional lights have no position, so the ray runs 1e6 units; other lights stop at
            // the light. Range, spot angle and intensity are not checked.
            if (!Physics.Raycast(origin, toLight.normalized, directional ? 1e6f : toLight.magnitude)) return false;
        }
        // With no captured lights every face is unlit.
        return true;
    }
}
