using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaintHiddenScanner : MonoBehaviour
{
    public PaintEngine paintEngine;
    public ModelImporter modelImporter;
    public StatusBarController statusBar;
    public bool running;
    public int rayCount = 24;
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
        var dirs = new Vector3[rayCount];
        for (int i = 0; i < rayCount; i++)
        {
            float t = (i + 0.5f) / rayCount, phi = i * 2.39996f, r = Mathf.Sqrt(1f - t * t);
            dirs[i] = new Vector3(Mathf.Cos(phi) * r, t, Mathf.Sin(phi) * r);
        }
        int done = 0, hidden = 0;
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
                    if (n == Vector3.zero) continue;
                    Vector3 origin = (a + b + c) / 3f + n * 1e-4f;
                    Quaternion toNormal = Quaternion.FromToRotation(Vector3.up, n);
                    bool escapes = false;
                    for (int d = 0; d < dirs.Length && !escapes; d++)
                        escapes = !Physics.Raycast(origin, toNormal * dirs[d], 1e6f);
                    if (!escapes) { target.Add(PaintIssueKind.Hidden, s, tri[i], tri[i + 1], tri[i + 2]); hidden++; }
                    if (++done % 500 == 0)
                    {
                        if (statusBar != null) statusBar.SetStatus("Paint Hidden: " + done + " polygons checked...");
                        yield return null;
                        if (cancel) { running = false; if (statusBar != null) statusBar.SetStatus("Paint Hidden cancelled."); yield break; }
                    }
                }
            }
        }
        running = false;
        if (OnComplete != null) OnComplete(targets, "Paint Hidden: " + done + " polygons checked, " + hidden + " hidden.");
    }
}
