/*
 * Keeps reusable Lightmap objects grouped by size, with one stack per "widthxheight" key.
 * GetLightmap pops a pooled lightmap of the requested size. When that stack is empty, it builds a
 * new lightmap around a freshly instantiated, inactive camera. ReturnLightmap pushes a lightmap
 * back onto the stack for its own size, so a later request for that size reuses it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LightmapPool : Singleton<LightmapPool>
{
	public LightmapCamera LightmapCameraTemplate;

	private Dictionary<string, Stack<Lightmap>> lightmapLists;

	private GameObject parentNode;

	public LightmapPool()
	{
		this.lightmapLists = new Dictionary<string, Stack<Lightmap>>();
	}

	public Lightmap GetLightmap(int width, int height)
	{
		// For example, 512 and 256 give "512x256". ReturnLightmap builds the same key from the
		// lightmap's Width and Height.
		string key = string.Empty + width + "x" + height;

		Stack<Lightmap> lightmapList = this.GetLightmapList(key);

		if (lightmapList.Count <= 0)
		{
			LightmapCamera camera = this.CreateCamera(key);

			return new Lightmap(width, height, camera);	
		}

		return lightmapList.Pop();
	}

	public void ReturnLightmap(Lightmap lightmap)
	{
		if (lightmap == null) { return; }

		string key = string.Empty + lightmap.Width + "x" + lightmap.Height;

		Stack<Lightmap> lightmapList = this.GetLightmapList(key);

		lightmapList.Push(lightmap);
	}

	private LightmapCamera CreateCamera(string key)
	{
		if (this.parentNode == null)
		{
			// A scene object named Cameras must exist; it is looked up once and then cached.
			this.parentNode = GameObject.Find("Cameras");
		}

		LightmapCamera camera = (LightmapCamera)Instantiate(this.LightmapCameraTemplate);
		camera.name = "LightmapCamera (" + key + ")";
		camera.transform.parent = this.parentNode.transform;
		camera.gameObject.SetActive(false);

		return camera;
	}

	private Stack<Lightmap> GetLightmapList(string key)
	{
		Stack<Lightmap> lightmapList;

		if (this.lightmapLists.ContainsKey(key) == false)
		{
			lightmapList = new Stack<Lightmap>();
			this.lightmapLists.Add(key, lightmapList);
		}
		else
		{
			lightmapList = this.lightmapLists[key];
		}

		return lightmapList;
	}
}
