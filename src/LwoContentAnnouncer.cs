using UnityEngine;

public class LwoContentAnnouncer : MonoBehaviour
{
    public ModelImporter modelImporter;
    public StatusBarController statusBar;

    public void Subscribe() { }
}
