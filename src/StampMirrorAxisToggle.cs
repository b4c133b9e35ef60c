using UnityEngine;

public class StampMirrorAxisToggle : MonoBehaviour
{
    public StampToolController stampTool;
    public SymmetrySettings symmetry;
}
