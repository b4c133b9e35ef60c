/*
 * Holds public references to the paint engine and submesh selection controller.
 */
using UnityEngine;

public class SelectedSubmeshHighlight : MonoBehaviour
{
    public PaintEngine paintEngine;
    public SubmeshSelectionController selection;

    public void Initialize() { }
}
