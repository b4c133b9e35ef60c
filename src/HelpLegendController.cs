using UnityEngine;
using UnityEngine.UIElements;

public class HelpLegendController : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
