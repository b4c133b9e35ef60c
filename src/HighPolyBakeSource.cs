/*
 * Holds app and LOD resolver references; RefreshSources does nothing.
 */
using UnityEngine;

public class HighPolyBakeSource : MonoBehaviour
{
    public AppManager appManager;
    public LODResolver lodResolver;

    public void RefreshSources() { }
}
