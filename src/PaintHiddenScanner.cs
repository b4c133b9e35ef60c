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
    public int polygonsPerFrame = 200;
    public event Action<List<PaintIssueTarget>, string> OnComplete;
    bool cancel;
    Vector3[] dirs;

    public void BeginScan()
    {
        if (running) return;
        running = true;
        cancel = false;
        dirs = new Vector3[rayCount];
        for (int i = 0; i < rayCount; i++)
        {
            float t = (i + 0.5f) / rayCount, phi = i * 2.39996f, r = Mathf.Sqrt(1f - t * t);
            dirs[i] = new Vector3(Mathf.Cos(phi) * r, t, Mathf.Sin(phi) * r);
        }
        StartCoroutine(Walk(PaintIssueScanner.NewTargets(paintEngine, modelImporter), PaintIssueKind.Hidden, IsHidden,
            polygonsPerFrame, () => cancel, "Paint Hidden", Say, Finish));
    }

    public void Cancel() { cancel = true; }

    void Finish(List<PaintIssueTarget> targets, int done, int hidden)
    {
        running = false;
        if (targets == null) { Say("Paint Hidden cancelled - nothing was marked."); return; }
        if (OnComplete != null) OnComplete(targets, "Paint Hidden: " + done + " polygons checked, " + hidden + " hidden.");
    }

    void Say(string message)
    {
        if (statusBar != null) statusBar.SetStatus(message);
    }

    // Hidden when, from the centre or from near any corner, not one ray of the spread escapes:
    // a partly buried face is marked, and one escaping ray is enough to call a point visible.
    bool IsHidden(Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3 n = PaintIssueScanner.FaceNormal(a, b, c);
        Quaternion toNormal = Quaternion.FromToRotation(Vector3.up, n);
        Vector3 centre = (a + b + c) / 3f;
        for (int p = 0; p < 4; p++)
        {
            Vector3 point = (p == 0 ? centre : Vector3.Lerp(centre, p == 1 ? a : p == 2 ? b : c, 0.8f)) + n * 1e-4f;
            bool escapes = false;
            for (int d = 0; d < dirs.Length && !escapes; d++)
                escapes = !Physics.Raycast(point, toNormal * dirs[d], 1e6f);
            if (!escapes) return true;
        }
        return false;
    }

    // Walks every face of the targets in world space over frames, perFrame faces a frame, marking
    // those `test` picks as `kind`. Rays hit back faces too, so a shell's inside blocks them.
    // finish gets null targets when cancelled. Shared with PaintUnlitScanner.
    public static IEnumerator Walk(List<PaintIssueTarget> targets, PaintIssueKind kind, Func<Vector3, Vector3, Vector3, bool> test,
        int perFrame, Func<bool> cancelled, string label, Action<string> say, Action<List<PaintIssueTarget>, int, int> finish)
    {
        int total = 0, done = 0, marked = 0;
        foreach (var t in targets)
            for (int s = 0; s < t.mesh.subMeshCount; s++) total += (int)t.mesh.GetIndexCount(s) / 3;
        say(label + ": checking " + total + " polygons - press the button again to cancel.");
        yield return null;
        foreach (var t in targets)
        {
            Vector3[] v = t.mesh.vertices;
            for (int s = 0; s < t.mesh.subMeshCount; s++)
            {
                int[] tri = t.mesh.GetTriangles(s);
                for (int i = 0; i + 2 < tri.Length; i += 3)
                {
                    if (cancelled() || t.renderer == null) { finish(null, done, marked); yield break; }
                    Matrix4x4 m = t.renderer.transform.localToWorldMatrix;
                    Vector3 a = m.MultiplyPoint3x4(v[tri[i]]), b = m.MultiplyPoint3x4(v[tri[i + 1]]), c = m.MultiplyPoint3x4(v[tri[i + 2]]);
                    bool backfaces = Physics.queriesHitBackfaces;
                    Physics.queriesHitBackfaces = true;
                    // Broken faces have no side to test; they are Bad geometry's.
                    if (!PaintIssueScanner.Broken(a, b, c) && test(a, b, c))
                    {
                        t.Add(kind, s, tri[i], tri[i + 1], tri[i + 2]);
                        marked++;
                    }
                    Physics.queriesHitBackfaces = backfaces;
                    if (++done % Mathf.Max(1, perFrame) == 0)
                    {
                        say(label + ": " + done + " of " + total + " polygons checked...");
                        yield return null;
                    }
                }
            }
        }
        finish(targets, done, marked);
    }
}
