/*
 * Shows status text in the status-bar label and writes each message to the Unity log; the last
 * message is kept, so Initialize can show one that arrived before the label was found.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class StatusBarController : MonoBehaviour
{
    public string lastStatus;
    Label label;

    public void Initialize(UIDocument doc, AppManager appManager)
    {
        label = doc != null ? doc.rootVisualElement.Q<Label>("status-bar") : null;
        if (label != null && lastStatus != null) label.text = lastStatus;
    }

    public void SetStatus(string message)
    {
        lastStatus = message;
        if (label != null) label.text = message;
        Debug.Log("[Status] " + message);
    }
}
