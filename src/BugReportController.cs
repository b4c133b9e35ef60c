using UnityEngine;
using UnityEngine.UIElements;

// The bug report window, toggled by the ! button.
public class BugReportController : ToggledWindow
{
    public void Initialize(UIDocument doc) { Bind(doc, "bug-report-button", "bug-report-window"); }
}
