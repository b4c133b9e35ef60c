/// <summary>
/// Finds the layer named Diagnosis by walking indices until GetLayerName returns null, and Ensure
/// adds it when absent, makes it visible and active, then reports whether it really became active.
/// A null manager, or one with no layers, yields -1 or false.
/// </summary>
public static class DiagnosisLayerRule
{
    public const string LayerName = "Diagnosis";

    public static int Find(LayerManager layers)
    {
        if (layers == null) return -1;
        string name;
        for (int i = 0; (name = layers.GetLayerName(i)) != null; i++)
            if (name == LayerName) return i;
        return -1;
    }

    public static void Reveal(LayerManager layers, int index)
    {
        if (layers != null && index >= 0) layers.SetLayerVisible(index, true);
    }

    public static bool Ensure(LayerManager layers)
    {
        if (layers == null || !layers.HasLayers()) return false;
        int index = Find(layers);
        if (index < 0) index = layers.AddLayer(LayerName);
        if (index < 0) return false;
        Reveal(layers, index);
        // The fills paint into the active layer, so the Diagnosis layer becomes the active one.
        layers.SetActiveLayer(index);
        return layers.GetActiveLayerIndex() == index;
    }
}
