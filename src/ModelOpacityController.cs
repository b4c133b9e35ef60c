using System;
using System.Collections.Generic;
using UnityEngine;

public class ModelOpacityController : MonoBehaviour
{
    public ModelImporter modelImporter;
    public AppManager appManager;
    public PaintEngine paintEngine;
    public StatusBarController statusBar;
    public event Action OnChanged;

    public void Initialize() { }
    public readonly HashSet<int> transparentSubmeshes = new HashSet<int>();
    public bool IsSubmeshTransparent(int submesh) { return transparentSubmeshes.Contains(submesh); }
}
