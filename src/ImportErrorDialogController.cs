using UnityEngine;
using UnityEngine.UIElements;

public class ImportErrorDialogController : MonoBehaviour
{
    public bool isOpen;
    public string title;
    public string message;

    public void Initialize(UIDocument doc) { }

    public void Show(string title, string message)
    {
        this.title = title;
        this.message = message;
        isOpen = true;
    }
}
