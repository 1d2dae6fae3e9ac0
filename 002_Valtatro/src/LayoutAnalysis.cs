/*
 * Holds one layout's density results; sorting a list of these orders the layouts from highest to
 * lowest maximum density.
 */
using System;

public class LayoutAnalysis : IComparable<LayoutAnalysis>
{
	public LayoutAnalysis(string name, float maxDensity, float averageDensity)
	{
		Name = name;
		
		MaxDensity = maxDensity;
		AverageDensity = averageDensity;
	}
	
	public string Name { get; private set; }

	public float MaxDensity { get; private set; }
	public float AverageDensity { get; private set; }
	
	/// <summary>
	/// One CSV row, in the column order of LayoutManager's header.
	/// </summary>
	public string Entry { get { return Name + "," + MaxDensity + "," + AverageDensity; } }
	
	public int CompareTo(LayoutAnalysis other)
	{
		// Sorts by max density, highest first.
		return other.MaxDensity.CompareTo(MaxDensity);
	}
}
