using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaintUnlitScanner : MonoBehaviour
{
    public PaintEngine paintEngine;
    public ModelImporter modelImporter;
    public StatusBarController statusBar;
    public bool running;
    public event Action<List<PaintIssueTarget>, string> OnComplete;
    bool cancel;

    public void BeginScan()
    {
        if (running) return;
        running = true;
        cancel = false;
        StartCoroutine(Run());
    }

    public void Cancel() { cancel = true; }

    IEnumerator Run()
    {
        var targets = PaintIssueScanner.NewTargets(paintEngine, modelImporter);
        Light[] lights = FindObjectsOfType<Light>();
        bool allOff = true;
        foreach (var l in lights) if (l.intensity > 0f) allOff = false;
        int done = 0, unlit = 0;
        foreach (var target in targets)
        {
            Mesh mesh = target.mesh;
            Vector3[] v = mesh.vertices;
            Matrix4x4 m = target.renderer.transform.localToWorldMatrix;
            for (int s = 0; s < mesh.subMeshCount; s++)
            {
                int[] tri = mesh.GetTriangles(s);
                for (int i = 0; i + 2 < tri.Length; i += 3)
                {
                    Vector3 a = m.MultiplyPoint3x4(v[tri[i]]), b = m.MultiplyPoint3x4(v[tri[i + 1]]), c = m.MultiplyPoint3x4(v[tri[i + 2]]);
                    Vector3 n = Vector3.Cross(b - a, c - a).normalized;
                    Vector3 origin = (a + b + c) / 3f + n * 1e-4f;
                    bool lit = false;
                    foreach (var l in lights)
                    {
                        bool directional = l.type == LightType.Directional;
                        Vector3 toLight = directional ? -l.transform.forward : l.transform.position - origin;
                        float dist = directional ? 1e6f : toLight.magnitude;
                        if (Vector3.Dot(n, toLight) <= 0f) continue;
                        if (!Physics.Raycast(origin, toLight.normalized, dist)) { lit = true; break; }
                    }
                    if (!lit) { target.Add(PaintIssueKind.Unlit, s, tri[i], tri[i + 1], tri[i + 2]); unlit++; }
                    if (++done % 500 == 0)
                    {
                        if (statusBar != null) statusBar.SetStatus("Paint Unlit: " + done + " polygons checked...");
                        yield return null;
                        if (cancel) { running = false; if (statusBar != null) statusBar.SetStatus("Paint Unlit cancelled."); yield break; }
                    }
                }
            }
        }
        running = false;
        string msg = "Paint Unlit: " + done + " polygons checked against " + lights.Length + " light(s), " + unlit + " unlit.";
        if (allOff && lights.Length > 0) msg += " (Every light is at zero brightness; the check uses where they point.)";
        if (OnComplete != null) OnComplete(targets, msg);
    }
}
