/*
 * Holds the gradient fill settings: an on flag, two stop colours, a fill mode and which stop is
 * being edited. Each setter stores its value and saves it to UserPreferences straight away.
 * LoadFromPrefs reads all four saved values back, passing the current ones as defaults.
 */
using UnityEngine;

public class GradientManager : MonoBehaviour
{
    public enum FillMode { Linear, Radial, Bucket }

    public bool gradientOn;
    public Color startColor = Color.black;
    public Color endColor = Color.white;
    public FillMode fillMode = FillMode.Linear;
    /// <summary>
    /// editingEnd is neither saved nor loaded, so it starts false each session.
    /// </summary>
    public bool editingEnd;

    public void SetStartColor(Color c) { startColor = c; UserPreferences.SaveGradientStart(c); }

    public void SetEndColor(Color c) { endColor = c; UserPreferences.SaveGradientEnd(c); }

    public void SetFillMode(FillMode mode) { fillMode = mode; UserPreferences.SaveGradientFillMode((int)mode); }

    public void SetGradientOn(bool on) { gradientOn = on; UserPreferences.SaveGradientOn(on); }

    // The picked colour goes to whichever stop is being edited.
    public void SetActiveEditColor(Color c)
    {
        if (editingEnd) SetEndColor(c);
        else SetStartColor(c);
    }

    public void LoadFromPrefs()
    {
        gradientOn = UserPreferences.GetGradientOn(gradientOn);
        // The mode is stored as its int: Linear is 0, Radial 1 and Bucket 2.
        fillMode = (FillMode)UserPreferences.GetGradientFillMode((int)fillMode);
        startColor = UserPreferences.GetGradientStart(startColor);
        endColor = UserPreferences.GetGradientEnd(endColor);
    }
}
