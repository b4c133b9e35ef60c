using UnityEngine;
using UnityEngine.UIElements;

public class StampsWindowController : MonoBehaviour
{
    public StampsPanel stampsPanel;
    public bool isOpen;

    public void Initialize(UIDocument doc) { }
    public void SetOpen(bool open) { isOpen = open; }
}
