using UnityEngine;
using UnityEngine.UIElements;

public class StatusBarController : MonoBehaviour
{
    public string lastStatus;

    public void Initialize(UIDocument doc, AppManager appManager) { }

    public void SetStatus(string message)
    {
        lastStatus = message;
        Debug.Log("[Status] " + message);
    }
}
