/*
 * Adds an export target dropdown and an Export PBR Set button to the sidebar element named
 * section-file, doing nothing if that element, the target settings or the window controller is
 * missing. The saved target is read first, given the current one, and the dropdown lists the enum
 * names with each index cast straight to TargetEngine. Picking an entry sets and saves the target,
 * and OnChanged moves the dropdown back in step when the target is set elsewhere.
 */
using System;
using System.Collections.Generic;
using MechaPaint.AssetForge;
using UnityEngine;
using UnityEngine.UIElements;

public class ExportSettingsPanel : MonoBehaviour
{
    // In the sidebar's File section: the target engine, and the PBR set export for it.
    public void Initialize(UIDocument doc, ExportTargetSettings exportTargetSettings, ExportWindowController exportWindowController)
    {
        var section = doc != null ? doc.rootVisualElement.Q("section-file") : null;
        if (section == null || exportTargetSettings == null || exportWindowController == null) return;
        exportTargetSettings.target = (TargetEngine)UserPreferences.GetExportTarget((int)exportTargetSettings.target);
        var dropdown = new DarkDropdown { name = "export-target-dropdown", tooltip = "Export target engine" };
        dropdown.SetChoices(new List<string>(Enum.GetNames(typeof(TargetEngine))));
        dropdown.SetIndex((int)exportTargetSettings.target);
        dropdown.onIndexChanged += i =>
        {
            exportTargetSettings.Set((TargetEngine)i);
            UserPreferences.SaveExportTarget(i);
        };
        exportTargetSettings.OnChanged += () => dropdown.SetIndex((int)exportTargetSettings.target);
        section.Add(dropdown);
        section.Add(new Button(exportWindowController.ExportPbrSet) { name = "export-pbr-btn", text = "Export PBR Set..." });
    }
}
