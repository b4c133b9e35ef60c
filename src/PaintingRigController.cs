/*
 * Switches a set of brush components on while the app is in the Painting state and off in every
 * other state. Initialize stores the app and engine, subscribes to state changes and applies the
 * current state at once, and OnDestroy unsubscribes. Components that are missing are created when
 * first needed, given the paint engine, and linked into the cursor.
 */
using UnityEngine;

public class PaintingRigController : MonoBehaviour
{
    public AppManager      appManager;
    public PaintEngine     paintEngine;
    public BrushCursor     brushCursor;
    public BrushAngleCorrector brushAngleCorrector;
    public BrushRotationSolver brushRotationSolver;

    public void Initialize(AppManager app, PaintEngine engine)
    {
        appManager  = app;
        paintEngine = engine;

        appManager.OnStateChanged += HandleStateChanged;

        // Sync to current state immediately in case we're already in Painting
        HandleStateChanged(appManager.currentState);
    }

    private void OnDestroy()
    {
        // appManager stays null if Initialize never ran and nothing was assigned, so the
        // unsubscribe is guarded.
        if (appManager != null)
            appManager.OnStateChanged -= HandleStateChanged;
    }

    private void HandleStateChanged(AppManager.AppState state)
    {
        if (state == AppManager.AppState.Painting)
            EnableRig();
        else
            DisableRig();
    }

    private void EnableRig()
    {
        // Components that are already assigned are kept as they are; only a null slot gets a new
        // GameObject.
        if (brushCursor == null)
        {
            GameObject go = new GameObject("BrushCursor");
            brushCursor = go.AddComponent<BrushCursor>();
            brushCursor.paintEngine = paintEngine;
        }
        brushCursor.enabled = true;

        if (brushAngleCorrector == null)
        {
            GameObject go = new GameObject("BrushAngleCorrector");
            brushAngleCorrector = go.AddComponent<BrushAngleCorrector>();
            brushAngleCorrector.paintEngine = paintEngine;
        }
        brushAngleCorrector.enabled = true;

        if (brushRotationSolver == null)
        {
            // Unlike the cursor and corrector, the rotation solver is first looked up in the
            // scene, so an existing one is reused before a new one is built.
            brushRotationSolver = FindObjectOfType<BrushRotationSolver>();
            if (brushRotationSolver == null)
            {
                GameObject go = new GameObject("BrushRotationSolver");
                brushRotationSolver = go.AddComponent<BrushRotationSolver>();
                brushRotationSolver.paintEngine = paintEngine;
            }
        }
        brushRotationSolver.enabled = true;

        // Wire corrector references into cursor if not already wired
        if (brushCursor.angleCorrector == null)
            brushCursor.angleCorrector = brushAngleCorrector;
        if (brushCursor.rotationSolver == null)
            brushCursor.rotationSolver = brushRotationSolver;
    }

    private void DisableRig()
    {
        if (brushCursor != null)
            brushCursor.enabled = false;

        // Leaving Painting also calls ClearCache on the corrector and the solver; the cursor is
        // only disabled.
        if (brushAngleCorrector != null)
        {
            brushAngleCorrector.enabled = false;
            brushAngleCorrector.ClearCache();
        }

        if (brushRotationSolver != null)
        {
            brushRotationSolver.enabled = false;
            brushRotationSolver.ClearCache();
        }
    }
}
