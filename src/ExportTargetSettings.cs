using System;
using MechaPaint.AssetForge;
using UnityEngine;

// The engine the PBR set is exported for: remembered in the preferences, kept in each project.
public class ExportTargetSettings : MonoBehaviour
{
    public TargetEngine target;
    public event Action OnChanged;

    public void Set(TargetEngine engine)
    {
        target = engine;
        if (OnChanged != null) OnChanged();
    }
}
