/*
 * Caches one material instance per template and lightmap Offset, and one per pair of transition
 * textures. Each is created on first request with its textures set, and the same instance is
 * returned afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialPool : Singleton<MaterialPool>
{
	public Material TransitionMaterialTemplate;

	private Dictionary<string, Material> materials;

	public MaterialPool()
	{
	}

	private void Start()
	{
		// Start must run before either getter is called, because the cache only exists from this
		// point on.
		this.materials = new Dictionary<string, Material>();
	}

	public Material GetLightmapMaterial(Material template, Lightmap lightmap)
	{
		// The key is the template name plus the lightmap's Offset, so lightmaps with equal Offset
		// share one material.
		string key = template.name + lightmap.Offset;

		if (this.materials.ContainsKey(key) == false)
		{
			Material material = (Material)Instantiate(template);
			material.SetTexture("_Lightmap", lightmap.Target);

			this.materials[key] = material;

			return material;
		}

		return this.materials[key];
	}

	public Material GetTransitionMaterial(Texture color1, Texture color2)
	{
		string key = this.TransitionMaterialTemplate.name + color1.name + color2.name;

		if (this.materials.ContainsKey(key) == false)
		{
			Material material = (Material)Instantiate(this.TransitionMaterialTemplate);
			material.SetTexture("_Color1", color1);
			material.SetTexture("_Color2", color2);

			this.materials[key] = material;
			
			return material;
		}

		return this.materials[key];
	}
}
