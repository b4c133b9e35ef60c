using UnityEngine;
using UnityEngine.UIElements;

public class GradientPanel : MonoBehaviour
{
    GradientManager manager;

    public void Initialize(UIDocument doc, GradientManager manager, ColorPanel colorPanel, PaintEngine paintEngine)
    {
        this.manager = manager;
    }

    public void ApplyGradientPreset(Color start, Color end, GradientManager.FillMode mode)
    {
        if (manager == null) return;
        manager.SetStartColor(start);
        manager.SetEndColor(end);
        manager.SetFillMode(mode);
        manager.SetGradientOn(true);
    }

    public void TurnOffToSolid()
    {
        if (manager != null) manager.SetGradientOn(false);
    }
}
