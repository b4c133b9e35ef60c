/*
 * Holds the status bar; Initialize receives the document, app manager, transfer baker and model
 * importer.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UVTransferController : MonoBehaviour
{
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, AppManager appManager, UVTransferBaker uvTransferBaker, ModelImporter modelImporter) { }
}
