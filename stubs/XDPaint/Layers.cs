// Stands in for the XDPaint asset (XDPaint.Core.Layers): a layer stack whose pixels live on the CPU.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace XDPaint.Core.Layers
{
    public interface ILayer
    {
        string Name { get; }
        bool Enabled { get; set; }
        float Opacity { get; }
        BlendingMode BlendingMode { get; }
        RenderTexture RenderTexture { get; }
    }

    public interface ILayersController
    {
        ReadOnlyCollection<ILayer> Layers { get; }
        ILayer ActiveLayer { get; }
        int ActiveLayerIndex { get; }
        void SetActiveLayer(int index);
        ILayer AddNewLayer(string name);
    }

    public class Layer : ILayer
    {
        public string Name { get; set; }
        public bool Enabled { get; set; } = true;
        public float Opacity { get; set; } = 1f;
        public BlendingMode BlendingMode { get; set; }
        public RenderTexture RenderTexture { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        // Row-major, bottom row first, like Texture2D.GetPixels.
        public Color[] Pixels { get; private set; }

        public Layer(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
            Pixels = new Color[width * height];
            RenderTexture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
            RenderTexture.Create();
            Apply();
        }

        // Pushes Pixels into the layer's RenderTexture.
        public void Apply()
        {
            for (int i = 0; i < Pixels.Length; i++) RenderTexture.SetPx(i, Pixels[i]);
        }

        public void Release()
        {
            RenderTexture.Release();
        }
    }

    public class LayersController : ILayersController
    {
        private readonly List<ILayer> layers = new List<ILayer>();
        private readonly int width, height;
        private Color[] composite;

        public LayersController(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public ReadOnlyCollection<ILayer> Layers => layers.AsReadOnly();
        public int ActiveLayerIndex { get; private set; } = -1;
        public ILayer ActiveLayer => ActiveLayerIndex >= 0 && ActiveLayerIndex < layers.Count ? layers[ActiveLayerIndex] : null;

        public void SetActiveLayer(int index)
        {
            if (index >= 0 && index < layers.Count) ActiveLayerIndex = index;
        }

        public ILayer AddNewLayer(string name)
        {
            var layer = new Layer(name, width, height);
            layers.Add(layer);
            ActiveLayerIndex = layers.Count - 1;
            return layer;
        }

        // Normal blending of the enabled layers, bottom to top, each at its opacity (a reused buffer).
        public Color[] Composite()
        {
            if (composite == null) composite = new Color[width * height];
            var result = composite;
            Array.Clear(result, 0, result.Length);
            foreach (Layer layer in layers)
            {
                if (!layer.Enabled || layer.Opacity <= 0f) continue;
                var src = layer.Pixels;
                for (int i = 0; i < result.Length; i++)
                    result[i] = Over(result[i], src[i], layer.Opacity);
            }
            return result;
        }

        public static Color Over(Color dst, Color src, float opacity)
        {
            float sa = src.a * opacity;
            if (sa <= 0f) return dst;
            float oa = sa + dst.a * (1f - sa);
            float k = dst.a * (1f - sa);
            return new Color((src.r * sa + dst.r * k) / oa, (src.g * sa + dst.g * k) / oa, (src.b * sa + dst.b * k) / oa, oa);
        }

        public void Release()
        {
            foreach (Layer layer in layers) layer.Release();
        }
    }
}
