/*
 * Binds the gradient toggle and builds a fill-mode dropdown inside the gradient panel. User
 * changes go to GradientManager, which saves them. ApplyGradientPreset and TurnOffToSolid change
 * the manager from code, and Sync then pushes its values back into the controls without raising
 * change events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class GradientPanel : MonoBehaviour
{
    GradientManager manager;
    Toggle toggle;
    DarkDropdown modeDropdown;

    // The gradient on/off toggle and its fill mode; the colour panel edits the active stop.
    public void Initialize(UIDocument doc, GradientManager manager, ColorPanel colorPanel, PaintEngine paintEngine)
    {
        this.manager = manager;
        VisualElement box = doc.rootVisualElement.Q("gradient-panel");
        toggle = doc.rootVisualElement.Q<Toggle>("gradient-toggle");
        // If any of the three is missing, no callbacks or dropdown are set up; Sync later still
        // updates whatever control exists.
        if (manager == null || box == null || toggle == null) return;
        toggle.RegisterValueChangedCallback(evt => manager.SetGradientOn(evt.newValue));
        modeDropdown = new DarkDropdown { name = "gradient-mode-dropdown" };
        // Choices follow enum order, so a dropdown index casts straight to FillMode: index 1 is
        // Radial.
        modeDropdown.SetChoices(new List<string>(Enum.GetNames(typeof(GradientManager.FillMode))));
        modeDropdown.onIndexChanged += i => manager.SetFillMode((GradientManager.FillMode)i);
        box.Add(modeDropdown);
        Sync();
    }

    public void ApplyGradientPreset(Color start, Color end, GradientManager.FillMode mode)
    {
        if (manager == null) return;
        manager.SetStartColor(start);
        manager.SetEndColor(end);
        manager.SetFillMode(mode);
        // Turned on last, after both colours and the mode are saved.
        manager.SetGradientOn(true);
        Sync();
    }

    public void TurnOffToSolid()
    {
        if (manager != null) manager.SetGradientOn(false);
        Sync();
    }

    void Sync()
    {
        if (manager == null) return;
        // Setting without notify keeps the toggle from calling SetGradientOn a second time.
        if (toggle != null) toggle.SetValueWithoutNotify(manager.gradientOn);
        if (modeDropdown != null) modeDropdown.SetIndex((int)manager.fillMode);
    }
}
