/*
 * Runs a set of layouts: Analyze logs a CSV table of their densities sorted by maximum density,
 * and Serialize writes them all into one binary asset under Assets/Resources/Layouts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LayoutManager : MonoBehaviour
{
	private const string Path = "Assets/Resources/Layouts/";
	
	public Layout[] Layouts;
	public string FileName;
	public GameObject PropToReplace;
	public GameObject PropReplaceWith;

	public PropManager PropManager;
	public SegmentManager SegmentManager;
	
	public void Analyze()
	{
		List<LayoutAnalysis> analysisList = new List<LayoutAnalysis>();
		foreach (Layout layout in Layouts)
		{
			analysisList.Add(layout.Analyze());
		}
		analysisList.Sort();
		
		string log = "Name,Max Density,Average Densisty\n";
		foreach (LayoutAnalysis analysis in analysisList)
		{
			log += analysis.Entry;
			log += "\n";
		}

		Debug.Log(log);
	}
	
	public void Serialize()
	{
		// Both managers are initialized first because each layout serializes its props and
		// segments through them.
		PropManager.Initialize();
		SegmentManager.Initialize();
		
		string filePath = Path + FileName + ".bytes";
		// FileMode.Create overwrites any existing file; the file starts with the layout count,
		// followed by each layout, and disposing the writer closes the stream.
		FileStream file = File.Open(filePath, FileMode.Create);
		using (BinaryWriter writer = new BinaryWriter(file))
		{
			writer.Write(Layouts.Length);
			foreach (Layout layout in Layouts)
			{
				layout.Serialize(writer, PropManager, SegmentManager);
			}
		}

		Debug.Log(FileName + " layout serialization complete.");
	}

}
