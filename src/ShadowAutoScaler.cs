/*
 * A MonoBehaviour whose Initialize method takes the ModelImporter.
 */
using UnityEngine;

public class ShadowAutoScaler : MonoBehaviour
{
    public void Initialize(ModelImporter modelImporter) { }
}
