/*
 * Runs serialization or analysis on each listed LayoutManager, one after another in array order.
 */
using UnityEngine;

public class LayoutManagers : MonoBehaviour
{
	public LayoutManager[] LayoutManagerList;

	public void SerializeLayouts()
	{
		foreach (LayoutManager layoutManager in LayoutManagerList)
			layoutManager.Serialize();
	}

	public void AnalyzeLayouts()
	{
		foreach (LayoutManager layoutManager in LayoutManagerList)
			layoutManager.Analyze();
	}
}
