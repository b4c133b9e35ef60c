using UnityEngine;
using UnityEngine.UIElements;

// The controls legend popover, toggled by the ? button.
public class HelpLegendController : ToggledWindow
{
    public void Initialize(UIDocument doc) { Bind(doc, "help-button", "help-legend"); }
}
