// Stand-in for the Unity engine (UnityEngine): the player loop host (not a Unity API) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<double, Object>> timedDestroy = new List<KeyValuePair<double, Object>>();

        // Raised at the start of each frame, before any Start/Update.
        public static event Action FrameStarting;
        // Fixed frame time in seconds used by Step.
        public static float DeltaTime = 1f / 60f;
        // Errors, exceptions and failed asserts logged since start or the last Reset.
        public static int ErrorCount;
        // Set by Application.Quit.
        public static bool QuitRequested;
        // Read by Application.isFocused.
        public static bool IsFocused = true;
        // Last URL given to Application.OpenURL.
        public static string LastOpenedUrl;

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        /// <summary>
        /// Unlike Unity's player loop, a step runs no FixedUpdate, physics, OnGUI or rendering: it
        /// runs Start, Update, coroutines, LateUpdate, end-of-frame coroutines and queued destroys,
        /// then advances time by the fixed DeltaTime rather than the measured frame time.
        /// WaitForEndOfFrame therefore resumes straight after LateUpdate, with no rendering in
        /// between.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            try { FrameStarting?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            RunPendingStarts();
            foreach (var b in behaviours.ToArray())
                if (b.startCalled && b.Msgs.Update != null && Alive(b) && b.enabledCalled) Messages.Call(b, b.Msgs.Update);
            RunCoroutines(false);
            foreach (var b in behaviours.ToArray())
                if (b.startCalled && b.Msgs.LateUpdate != null && Alive(b) && b.enabledCalled) Messages.Call(b, b.Msgs.LateUpdate);
            RunCoroutines(true);
            foreach (var kv in timedDestroy.ToArray())
                if (kv.Key <= Time.timeAsDouble) { timedDestroy.Remove(kv); DestroyLater(kv.Value); }
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            Time.Advance(DeltaTime);
        }

        static bool Alive(Object o) { return !o.destroyed && !o.destroyPending; }

        static void RunPendingStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in list)
                {
                    if (b.startCalled || !Alive(b) || !b.enabledCalled) continue;
                    b.startCalled = true;
                    Messages.Call(b, b.Msgs.Start);
                }
            }
        }

        // Destroys every object at once, clears the scene, coroutines and Time; for tests.
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            foreach (var go in gameObjects.ToArray()) DestroyNow(go);
            gameObjects.Clear(); behaviours.Clear(); pendingStart.Clear(); pendingDestroy.Clear(); coroutines.Clear(); timedDestroy.Clear();
            Time.Reset();
            RenderTexture.active = null;
            Shader.ResetGlobals();
            Resources.ClearCache();
            ErrorCount = 0;
            QuitRequested = false;
            IsFocused = true;
            LastOpenedUrl = null;
            UnityEngine.InputSystem.InputDevice.ResetAll();
            UnityEngine.UIElements.Panel.ResetAll();
        }

        // Sends OnApplicationQuit to every behaviour, saves PlayerPrefs, then destroys everything.
        public static void Quit()
        {
            foreach (var b in behaviours.ToArray()) if (!b.destroyed) Messages.Call(b, b.Msgs.OnApplicationQuit);
            PlayerPrefs.Save();
            Reset();
        }

        internal static void DestroyLater(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed || o.destroyPending) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            o.destroyPending = true;
            var go = o as GameObject;
            if (go != null) MarkPending(go.transform);
            pendingDestroy.Add(o);
        }

        static void MarkPending(Transform t)
        {
            foreach (var c in t.gameObject.components) c.destroyPending = true;
            t.gameObject.destroyPending = true;
            foreach (var ch in t.children) MarkPending(ch);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            var go = o as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go.transform, true);
                DestroyTree(go.transform);
                go.transform.DetachFromParent();
                return;
            }
            var c = o as Component;
            if (c != null)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                if (c.gameObject != null && c.gameObject.activeInHierarchy) c.Deactivate();
                DestroyComponent(c);
                return;
            }
            o.destroyed = true;
            o.OnDestroyed();
        }

        static void DestroyTree(Transform t)
        {
            foreach (var ch in t.children.ToArray()) DestroyTree(ch);
            var go = t.gameObject;
            for (int i = go.components.Count - 1; i >= 0; i--) if (!(go.components[i] is Transform)) DestroyComponent(go.components[i]);
            t.destroyed = true;
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                foreach (var co in coroutines.ToArray()) if (co.owner == (object)mb) Finish(co);
                if (mb.awakeCalled) Messages.Call(mb, mb.Msgs.OnDestroy);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            c.OnDetach();
        }

        internal static void PropagateActive(GameObject go, bool active)
        {
            if (active) Activate(go.transform, true); else Deactivate(go.transform, true);
        }

        static void Activate(Transform t, bool root)
        {
            if ((!root && !t.gameObject.activeSelf) || t.destroyed) return;
            foreach (var c in t.gameObject.components.ToArray()) if (!c.destroyed && t.gameObject.activeInHierarchy) c.Activate();
            foreach (var ch in t.children.ToArray()) Activate(ch, false);
        }

        static void Deactivate(Transform t, bool root)
        {
            if (!root && !t.gameObject.activeSelf) return;
            foreach (var ch in t.children.ToArray()) Deactivate(ch, false);
            foreach (var c in t.gameObject.components.ToArray())
            {
                c.Deactivate();
                var mb = c as MonoBehaviour;
                if (mb != null) foreach (var co in coroutines.ToArray()) if (co.owner == (object)mb) Finish(co);
            }
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var go in gameObjects)
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Coroutines: run the routine until its next yield; nested IEnumerators run inline.
        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        foreach (var waiter in coroutines.ToArray()) if (waiter.waitFor == (object)co && !waiter.done) Advance(waiter);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.resumeFrame = Time.frameCount + 1;
                var w = y as WaitForSeconds;
                if (w != null) co.resumeTime = Time.timeAsDouble + w.seconds;
                return;
            }
        }

        internal static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!Alive(co.owner) || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                bool eof = co.waitFor is WaitForEndOfFrame;
                if (eof != endOfFrame) continue;
                bool ready;
                if (eof) ready = true;
                else if (co.waitFor is Coroutine) ready = ((Coroutine)co.waitFor).done;
                else if (co.waitFor is WaitForSeconds) ready = Time.timeAsDouble >= co.resumeTime && Time.frameCount >= co.resumeFrame;
                else ready = Time.frameCount >= co.resumeFrame;
                if (ready) Advance(co);
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double now;
        public static double timeAsDouble => now;
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is always the fixed EngineHost.DeltaTime times timeScale, for example 1/60 × 0.5 ≈
        /// 0.00833 s at half speed. Unity instead measures each frame's real duration.
        /// </summary>
        public static float deltaTime => EngineHost.DeltaTime * timeScale;
        public static float unscaledDeltaTime => EngineHost.DeltaTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// The stopwatch starts the first time the Time class is used, not at process start as in
        /// Unity. EngineHost.Reset does not restart it.
        /// </summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void Advance(float dt) { now += dt * timeScale; unscaledTime += dt; }
        internal static void Reset() { now = 0; unscaledTime = 0f; frameCount = 0; timeScale = 1f; }
    }
}
