/*
 * A component with a highlight reference. Its Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class AutoSelectSettingsPanel : MonoBehaviour
{
    public SelectedSubmeshHighlight highlight;

    public void Initialize(UIDocument doc, SubmeshSelectionController submeshSelectionController) { }
}
