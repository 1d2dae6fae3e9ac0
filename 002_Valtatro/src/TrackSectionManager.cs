/*
 * Keeps a ring of SectionCount sections moving ahead of the player along the path. Each time the
 * target index changes, UpdatePathIndex applies any pending theme and takes the next section from
 * the queue. It creates new sections until the count is reached, then hands the index to the
 * subclass's UpdateSection. A theme change is stored as nextTheme and applied at once or on the
 * next index change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class TrackSectionManager : ThemeObserver
{
	public int SectionCount = 10;
	public TrackSection SectionPrefab;
	public Transform SectionParent;

    protected Theme currentTheme;
    protected Theme previousTheme;
    protected Theme nextTheme;
    protected bool transitionNext;
    private float themePathDistance;

    private int pathIndex = -1;
    protected TrackSection currentSection;
    protected TrackSection previousSection;
    protected Queue sectionQueue;

    protected void InitializeSections()
    {
        sectionQueue = new Queue();

        // Sets up indices 0 to SectionCount-1 so the ring starts full.
        for (int i = 0; i < SectionCount; i++)
            UpdatePathIndex(i);
    }

    protected void UpdateSections()
    {
        PlayerState player = Singleton<GameManager>.Instance.Player;
        if (player.Controller == null)
            return;

        float sectionDepth = SectionPrefab.GetSectionDepth();
        float pathIndex = player.Controller.TrackPosition.z;
        float pathRemainder = pathIndex % sectionDepth;
        float pathIndexMin = pathIndex - pathRemainder;
        // Index of the farthest section: depth 200, SectionCount 10 and player z 650 give
        // floor(600/200) = 3, so 12; negative z clamps to 0, giving 9.
        int sectionIndex = (int)Mathf.Floor(Mathf.Max(pathIndexMin / sectionDepth, 0)) + SectionCount - 1;

        UpdatePathIndex(sectionIndex);
    }

    protected abstract void UpdateSection(int pathIndex);

    protected TrackSection GetCurrentSection()
    {
        return currentSection;
    }

    protected TrackSection GetPreviousSection()
    {
        return previousSection;
    }

    public override void ThemeChanged(Theme theme)
    {
        themePathDistance = 0;
        nextTheme = theme;

        UpdateTheme();
    }

    private void UpdateTheme()
    {
        if (currentTheme == nextTheme)
            return;

        float sectionDepth = SectionPrefab.GetSectionDepth();
        float trackPosition = Mathf.Max(0, pathIndex) * sectionDepth;

        if (trackPosition >= themePathDistance)
        {
            previousTheme = currentTheme;
            currentTheme = nextTheme;

            // transitionNext is set only when replacing an earlier theme, not for the first one.
            if (previousTheme != null)
                transitionNext = true;
        }
    }

    private void UpdateSectionQueue()
    {
        TrackSection section;
        if (sectionQueue.Count < SectionCount)
        {
            section = (TrackSection)Instantiate(SectionPrefab);
            section.Initialize(SectionCount);
            section.transform.parent = SectionParent;
            sectionQueue.Enqueue(section);
        }
        else
        {
            // Once full, the oldest section is reused by moving it from the front to the back.
            section = (TrackSection)sectionQueue.Dequeue();
            sectionQueue.Enqueue(section);
        }

        previousSection = currentSection;
        currentSection = section;
    }

    private void UpdatePathIndex(int pathIndex)
    {
        if (pathIndex == this.pathIndex)
            return;

        this.pathIndex = pathIndex;
        // Order: theme first, then the rotation, then the subclass update, so UpdateSection sees
        // the new currentSection.
        UpdateTheme();
        UpdateSectionQueue();
        UpdateSection(pathIndex);
    }
}
