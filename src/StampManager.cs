/*
 * Keeps stamp textures and their preserve-colour flags in two parallel lists; AddStamp appends one
 * entry to each, raises OnLibraryChanged and returns the new index, e.g. 0 for the first stamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StampManager : MonoBehaviour
{
    /// <summary>
    /// Starts outside every list index; StampsPanel sets it only to an index inside stampTextures.
    /// </summary>
    public int currentStampIndex = -1;
    public event Action OnLibraryChanged;
    public PaintEngine paintEngine;
    public DecalSettings decalSettings;

    public List<Texture2D> stampTextures = new List<Texture2D>();
    public List<bool> stampPreserveColor = new List<bool>();

    public int AddStamp(Texture2D texture, bool preserveColor)
    {
        stampTextures.Add(texture);
        stampPreserveColor.Add(preserveColor);
        if (OnLibraryChanged != null) OnLibraryChanged();
        return stampTextures.Count - 1;
    }
}
