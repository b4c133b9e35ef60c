using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using TriLibCore.SFB;

public class TextureLibraryManager : MonoBehaviour
{
    public DecalSettings decalSettings;

    public List<Texture2D> textures = new List<Texture2D>();
    /// <summary>
    /// A value of -1 means no texture is selected.
    /// </summary>
    public int currentTextureIndex = -1;

    /// <summary>
    /// These are the textures this component destroys; built-ins are never added here, so scene
    /// assets are never destroyed.
    /// </summary>
    private List<Texture2D> runtimeTextures = new List<Texture2D>();

    // Scene-owned textures, kept at the front of the list; they survive ClearAll.
    public List<Texture2D> builtIns = new List<Texture2D>();

    public event Action OnTextureChanged;

    /// <summary>Fires after a texture is added, loaded, or cleared.</summary>
    public event Action OnLibraryChanged;

    private void RaiseLibraryChanged()
    {
        if (OnLibraryChanged != null)
            OnLibraryChanged();
    }

    public void SelectTexture(int index)
    {
        if (index < 0 || index >= textures.Count) return;

        currentTextureIndex = index;

        if (decalSettings != null)
        {
            decalSettings.patternTexture = textures[index];
        }

        if (OnTextureChanged != null) OnTextureChanged();
    }

    public void ClearTexture()
    {
        currentTextureIndex = -1;

        if (decalSettings != null)
        {
            decalSettings.patternTexture = null;
        }

        if (OnTextureChanged != null) OnTextureChanged();
    }

    public int LoadImageTextureFromDialog()
    {
        var extensions = ImageFileExtensions.Filters();
        string startFolder = ImageDialogFolder.Start();
        var paths = StandaloneFileBrowser.OpenFilePanel("Load Texture", startFolder, extensions, false);

        if (paths == null || paths.Count == 0 || !paths[0].HasData)
            return -1;

        return LoadImageTexture(paths[0].Name);
    }

    public int LoadImageTexture(string filePath)
    {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            return -1;

        try
        {
            Texture2D tex = ImageFileLoader.Load(filePath);
            if (tex == null) return -1;

            tex.wrapMode = TextureWrapMode.Repeat;
            tex.filterMode = FilterMode.Bilinear;

            // Loaded images are appended after the built-ins, and the returned index is their
            // position in textures.
            runtimeTextures.Add(tex);
            textures.Add(tex);
            RaiseLibraryChanged();

            Debug.Log("[TextureLibraryManager] Loaded texture: " + filePath);
            return textures.Count - 1;
        }
        catch (Exception e)
        {
            Debug.LogError("[TextureLibraryManager] Failed to load texture: " + e.Message);
            return -1;
        }
    }

    /// <summary>
    /// Adds a copy of a texture to the library without writing anything to disk.
    /// </summary>
    public int AddTextureFromTexture(Texture2D source, string name)
    {
        if (source == null)
            return -1;

        // Blit renders the source through its own read path, so the stored
        // texture is RGBA regardless of how the source was imported.
        int w = Mathf.Max(1, source.width);
        int h = Mathf.Max(1, source.height);
        // Depth 0 is used because the blit only copies colour.
        RenderTexture rt = RenderTexture.GetTemporary(w, h, 0);
        RenderTexture previous = RenderTexture.active;
        Graphics.Blit(source, rt);
        // Activation happens after the blit so ReadPixels reads the blitted result.
        RenderTexture.active = rt;

        Texture2D tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        tex.Apply(false);

        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(rt);

        tex.name = string.IsNullOrEmpty(name) ? "Texture" : name;
        tex.wrapMode = TextureWrapMode.Repeat;
        tex.filterMode = FilterMode.Bilinear;

        runtimeTextures.Add(tex);
        textures.Add(tex);
        RaiseLibraryChanged();

        Debug.Log("[TextureLibraryManager] Added texture: " + tex.name);
        return textures.Count - 1;
    }

    /// <summary>
    /// Adds the texture itself to the library, unmodified: no copy and no
    /// wrapMode/filterMode change.
    /// </summary>
    public int AddRestoredTexture(Texture2D texture)
    {
        if (texture == null)
            return -1;

        // The caller passes ownership, so the texture is destroyed by ClearAll or OnDestroy.
        runtimeTextures.Add(texture);
        textures.Add(texture);
        RaiseLibraryChanged();
        return textures.Count - 1;
    }

    /// <summary>
    /// Adds a scene-owned texture behind the other built-ins at the front of the list.
    /// Returns its index.
    /// </summary>
    public int AddBuiltInTexture(Texture2D texture)
    {
        if (texture == null)
            return -1;

        // A texture already in the list is not moved; it is only marked as built-in, so it may sit
        // behind user textures.
        int existing = textures.IndexOf(texture);
        if (existing >= 0)
        {
            if (!builtIns.Contains(texture))
                builtIns.Add(texture);
            return existing;
        }

        builtIns.Add(texture);
        // New built-ins go straight after the existing ones; with 2 built-ins the third is
        // inserted at index 2.
        int insertIndex = builtIns.Count - 1;
        textures.Insert(insertIndex, texture);
        // A selection at or after the insert point shifts by one so it still names the same
        // texture.
        if (currentTextureIndex >= insertIndex)
            currentTextureIndex++;
        RaiseLibraryChanged();
        return insertIndex;
    }

    /// <summary>Returns true when this texture is scene-owned (never a user import).</summary>
    public bool IsBuiltIn(Texture2D texture)
    {
        return texture != null && builtIns.Contains(texture);
    }

    public void ClearAll()
    {
        // The selection is cleared first so that decalSettings stops referring to textures about
        // to be destroyed.
        ClearTexture();

        foreach (Texture2D tex in runtimeTextures)
        {
            if (tex != null) Destroy(tex);
        }
        runtimeTextures.Clear();
        textures.Clear();
        // Built-ins are put back in their original order, and destroyed (null) entries are
        // dropped.
        for (int i = 0; i < builtIns.Count; i++)
        {
            if (builtIns[i] != null) textures.Add(builtIns[i]);
        }
        RaiseLibraryChanged();
    }

    void OnDestroy()
    {
        foreach (Texture2D tex in runtimeTextures)
        {
            if (tex != null) Destroy(tex);
        }
        runtimeTextures.Clear();
    }
}
