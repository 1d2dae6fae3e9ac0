/*
 * Runs the section cycle each frame and moves the section just rotated into current to the new
 * pylon index.
 */
using UnityEngine;

public class TrackPylonsManager : TrackSectionManager
{
	void Start()
	{
        this.InitializeSections();
	}

	void Update()
	{
        this.UpdateSections();
    }

    protected override void UpdateSection(int pathIndex)
    {
        TrackPylon pylon = (TrackPylon)GetCurrentSection();
        pylon.SetPathIndex(pathIndex);
    }
}
