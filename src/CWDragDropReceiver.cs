/*
 * Awake makes the first instance the singleton and passes its backend to the bridge before Start
 * installs the hook. Start subscribes to the bridge's drop event. The native handler only enqueues
 * batches under a lock, and Update drains them on the main thread and hands each one to
 * FilesDropped. Update also re-applies the frame rate when focus changes and keeps retrying the
 * install at RetryInterval until the retry budget runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity bridge for native file drops: installs the native hook (retrying for a while if needed),
/// forwards dropped paths to Unity's main thread and keeps the app running while unfocused.
/// </summary>
public class CWDragDropReceiver : MonoBehaviour
{
    /// <summary>
    /// Set by the first receiver to wake; any later one removes its own component, and OnDestroy
    /// clears this only if it still points here.
    /// </summary>
    public static CWDragDropReceiver Instance;

    public bool AutoInstall = true;
    /// <summary>
    /// Used up as a budget: each retry subtracts RetryInterval. With 5 and 0.25, Update makes 20
    /// attempts after the first one in Start.
    /// </summary>
    public float RetrySeconds = 5f;
    public float RetryInterval = 0.25f;
    public bool KeepRunningInBackground = true;
    public int ForegroundFrameRate = 60;
    public int BackgroundFrameRate = 10;
    public CWDragDropBackend Backend;
    /// <summary>
    /// Invoked on Unity's main thread for each drop batch (never from the native callback thread).
    /// </summary>
    public Action<string[]> FilesDropped;

    /// <summary>
    /// Filled from the native callback's thread and emptied in Update, so every access goes through
    /// pendingLock.
    /// </summary>
    readonly Queue<string[]> pending = new Queue<string[]>();
    readonly object pendingLock = new object();
    /// <summary>
    /// Batches are moved here under the lock and delivered after it is released, so slow handlers
    /// never block the native callback.
    /// </summary>
    readonly List<string[]> drainBuffer = new List<string[]>();
    /// <summary>
    /// False until the first Update, which forces one frame-rate change even if focus never
    /// changes.
    /// </summary>
    bool focusStateKnown;
    bool lastFocused;

    bool installed;
    float retryTimer;

    public void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Destroys only this component, not its GameObject.
            Destroy(this);
            return;
        }
        Instance = this;
        // Set before Start calls TryInstallNow, so the first install attempt already resolves the
        // right backend.
        CWDragDropBridge.Backend = Backend;
        if (KeepRunningInBackground) Application.runInBackground = true;
    }

    void ApplyFrameRate(bool focused)
    {
        Application.targetFrameRate = focused ? ForegroundFrameRate : BackgroundFrameRate;
    }

    public void Start()
    {
        // Subscribing before the install means no drop raised right after the hook goes in is
        // missed.
        CWDragDropBridge.OnFilesDropped += HandleNativeDrop;

        if (AutoInstall)
            TryInstallNow();
    }

    public void OnDestroy()
    {
        CWDragDropBridge.OnFilesDropped -= HandleNativeDrop;
        // The plugin is unhooked only if an install succeeded, so a receiver that never installed
        // leaves the native side alone.
        if (installed)
            CWDragDropBridge.Uninstall();

        if (Instance == this)
            Instance = null;
    }

    public void Update()
    {
        if (KeepRunningInBackground)
        {
            bool focused = Application.isFocused;
            // Application.targetFrameRate is written only on a focus change, not on every frame.
            if (!focusStateKnown || focused != lastFocused)
            {
                focusStateKnown = true;
                lastFocused = focused;
                ApplyFrameRate(focused);
            }
        }

        if (!installed && AutoInstall)
        {
            // Unscaled time keeps retries going even when Time.timeScale is 0.
            retryTimer += Time.unscaledDeltaTime;
            if (retryTimer >= RetryInterval)
            {
                retryTimer = 0f;
                // The timer keeps resetting once the budget is spent, but no further install is
                // attempted.
                if (RetrySeconds > 0f)
                {
                    RetrySeconds -= RetryInterval;
                    TryInstallNow();
                }
            }
        }

        // Drain native callbacks on Unity's main thread.
        drainBuffer.Clear();
        lock (pendingLock)
        {
            if (pending.Count > 0)
            {
                while (pending.Count > 0)
                    drainBuffer.Add(pending.Dequeue());
            }
        }

        if (drainBuffer.Count > 0)
        {
            // Batches drained while no handler is set are discarded, not kept for later.
            var cb = FilesDropped;
            if (cb != null)
            {
                for (int i = 0; i < drainBuffer.Count; i++)
                    cb(drainBuffer[i]);
            }
            drainBuffer.Clear();
        }
    }

    public bool TryInstallNow()
    {
        // Once installed is true it stays true, so this returns true on later calls whatever the
        // plugin reports.
        if (CWDragDropBridge.Install() == 1)
        {
            installed = true;
            Debug.Log("[CWDragDropReceiver] Installed native hook. " + CWDragDropBridge.GetVersion());
        }
        return installed;
    }

    void HandleNativeDrop(string[] paths)
    {
        // Null or empty batches are never queued, so FilesDropped always receives at least one
        // path.
        if (paths == null || paths.Length == 0)
            return;

        lock (pendingLock)
        {
            pending.Enqueue(paths);
        }
    }
}
