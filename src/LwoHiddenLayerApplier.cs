using UnityEngine;

public class LwoHiddenLayerApplier : MonoBehaviour
{
    public PaintEngine paintEngine;
    public SubmeshVisibilityController submeshVisibility;

    public void Initialize() { }
}
