/*
 * Wraps a RenderTexture with no depth buffer and a LightmapCamera. SetLayout marks the lightmap
 * dirty, and Render activates the camera only while it is dirty.
 */
using UnityEngine;

public class Lightmap
{

    // Private
    RenderTexture target;
    float offset;


    // Private static
    static float nextOffset = 0.0f;


    // Component
    LightmapCamera camera;


    // State
    bool dirty = false;


    // Constructor

    public Lightmap(int width, int height, LightmapCamera camera)
    {
        target = new RenderTexture(width, height, 0);
        target.name = "Lightmap (" + width + " x " + height + ")";

        offset = nextOffset;
        // The first lightmap created gets 0, the second 100, and so on.
        nextOffset += 100.0f;

        this.camera = camera;
        // Called after target and offset are set, so both are already available to the camera.
        camera.Initialize(this);
    }


    // Accessors
    public RenderTexture Target { get { return target; } }
    public float Offset { get { return offset; } }
    public float Width { get { return target.width; } }
    public float Height { get { return target.height; } }


    // Public
    public void SetLayout(LayoutData layoutData)
    {
        camera.SetLayout(layoutData);
        SetDirty();
    }

    public void SetDirty()
    {
        dirty = true;
    }

    public void Render()
    {
        if (!dirty)
        {
            return;
        }

        // Only activates the camera, and it does so once per SetDirty.
        camera.gameObject.SetActive(true);

        dirty = false;
    }

}
