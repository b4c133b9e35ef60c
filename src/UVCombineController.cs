/*
 * Holds the status bar; Initialize receives the document, app manager, combine baker and model
 * importer.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UVCombineController : MonoBehaviour
{
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, AppManager appManager, UVCombineBaker uvCombineBaker, ModelImporter modelImporter) { }
}
