using UnityEngine;
using UnityEngine.UIElements;

public class ResolutionChoiceDialogController : MonoBehaviour
{
    public PaintEngine paintEngine;

    public void Initialize(UIDocument doc) { }
}
