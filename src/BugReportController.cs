using UnityEngine;
using UnityEngine.UIElements;

public class BugReportController : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
