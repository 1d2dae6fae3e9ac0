/*
 * Keeps one lightmap size template per layer. UpdateLightmaps takes a pooled lightmap for each
 * template and sets its layout, which marks it dirty. Later calls render the lightmaps, hand them
 * to a partition or return them to LightmapPool.
 */
using UnityEngine;
using System.Collections.Generic;

public struct LightmapTemplate
{
    public int Width;
    public int Height;
    public int Layer;

    public LightmapTemplate(int width, int height, int layer)
    {
        Width = width;
        Height = height;
        Layer = layer;
    }
}

public class LightmapGroup
{

    // Private

    Dictionary<int, LightmapTemplate> templates;
    Dictionary<int, Lightmap> lightmaps;


    // Constructor

    public LightmapGroup()
    {
        templates = new Dictionary<int, LightmapTemplate>();
        lightmaps = new Dictionary<int, Lightmap>();
    }


    // Public methods

    public void AddLightmapTemplate(int width, int height, int layer)
    {
        // Only add layers once
        if (templates.ContainsKey(layer))
        {
            return;
        }

        // Need at least two pixels for partition lookups
        int width2 = Mathf.Max(width, 2);
        int height2 = Mathf.Max(height, 2);

        LightmapTemplate template = new LightmapTemplate(width2, height2, layer);
        templates.Add(layer, template);
    }

    public bool HasLightmapTemplate(int layer)
    {
        return templates.ContainsKey(layer);
    }

    public void UpdateLightmaps(LayoutData layoutData)
    {
        // The dictionary is cleared, then refilled with one pooled lightmap per template.
        lightmaps.Clear();

        foreach (LightmapTemplate template in templates.Values)
        {
            Lightmap lightmap = LightmapPool.Instance.GetLightmap(template.Width, template.Height);
            lightmap.SetLayout(layoutData);

            lightmaps.Add(template.Layer, lightmap);
        }
    }

    public void ReturnToPool()
    {
        foreach (Lightmap lightmap in lightmaps.Values)
        {
            LightmapPool.Instance.ReturnLightmap(lightmap);
        }

        lightmaps.Clear();
    }

    public void RenderLightmaps()
    {
        foreach (Lightmap lightmap in lightmaps.Values)
        {
            lightmap.Render();
        }
    }

    public void AddLightmapsToPartition(LayoutPartition partition)
    {
        // Add lightmaps
        foreach (Lightmap lightmap in lightmaps.Values)
        {
            partition.AddLightmap(lightmap);
        }
    }

    public Lightmap GetLightmap(int layer)
    {
        // Throws KeyNotFoundException when the layer has no lightmap.
        return lightmaps[layer];
    }

}
