/*
 * A component holding the app manager and model importer; the reload controller receives it in
 * Initialize.
 */
using UnityEngine;

public class ModelFileWatcher : MonoBehaviour
{
    public AppManager appManager;
    public ModelImporter modelImporter;
}
