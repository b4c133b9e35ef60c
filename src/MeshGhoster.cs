/*
 * Exposes hiddenParts, a public list of renderers, and HasHidden, which is true while that list
 * has entries. It also declares an OnHiddenChanged event and holds references to the importer,
 * camera, collider baker and submesh visibility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshGhoster : MonoBehaviour
{
    public ModelImporter modelImporter;
    public Camera viewCamera;
    public ColliderBaker colliderBaker;
    public SubmeshVisibilityController submeshVisibility;
    public event Action OnHiddenChanged;
    public bool HasHidden { get { return hiddenParts.Count > 0; } }

    public readonly List<Renderer> hiddenParts = new List<Renderer>();
    public void InvalidateComponentsForPose() { }
}
