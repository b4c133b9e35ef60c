using System;
using UnityEngine;

public class WireframeOverlay : MonoBehaviour
{
    public bool isOn;
    public event Action<bool> OnEnabledChanged;

    public void Initialize(PaintEngine paintEngine) { }

    public void HandlePoseRebuilt() { }

    public void RequestEnable(bool on)
    {
        if (isOn == on) return;
        isOn = on;
        if (OnEnabledChanged != null) OnEnabledChanged(on);
    }
}
