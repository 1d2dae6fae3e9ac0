/*
 * Loads a theme's layouts from a binary resource and hands them out one per GetLayout call.
 * Initialize reads the mode, deserializes every layout and sorts it into start, bonus, transition
 * or per-difficulty lists, plus a lookup by name. In Test mode it also builds test layouts from
 * the Layout objects in the scene. Selection state (start flag, sequence index, test index)
 * persists across calls until ResetState.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Supplies track layouts for one visual theme: the start layout first, then the named
/// LayoutSequence in order, then random layouts by difficulty. In Test mode it serves test
/// layouts instead.
/// </summary>
public class Theme : MonoBehaviour
{
	public string Id;
	public string LayoutResourceName;
	public Material SegmentMaterial;
	public Texture SegmentColor;
	public Color AmbientLight;
	public string[] LayoutSequence;
	public bool Tutorial;
	public bool IncludeStartInSequence;

    /// <summary>
    /// Ordinary layouts keyed by difficulty; lists are created on first use by GetLayouts with
    /// addIfNotFound.
    /// </summary>
    private Dictionary<int, List<LayoutData>> layoutLists;
    private Dictionary<string, LayoutData> layoutMap;
    private LayoutData[] layouts;
    private List<LayoutData> bonusLayouts;
	private List<LayoutData> testLayouts;

    private bool start = true;
    private LayoutData startLayout;
    private LayoutData transitionLayout;

    private ThemeManager.ThemeMode Mode;
    private int sequenceIndex;
    /// <summary>
    /// Stays -1 until test setup or ResetState sets it to 0.
    /// </summary>
    private int testLayoutIndex = -1;

    public int SequenceIndex { get { return sequenceIndex; } }

    public void Initialize(ThemeManager themeManager)
    {
        Mode = themeManager.Mode;
        // Order matters: InitializeLayouts reads the array LoadLayouts fills, and test setup
        // checks the Mode set just above.
        LoadLayouts(themeManager);
        InitializeLayouts();
        InitializeTestLayouts(themeManager);
    }

    /// <summary>
    /// Order matters: the mode check comes first, so in Test mode the start and sequence
    /// branches are never reached from here.
    /// </summary>
    public LayoutData GetLayout()
    {
        if (Mode != ThemeManager.ThemeMode.Game)
            return GetTestLayout();
        else if (start && startLayout != null)
            return GetStartLayout();
        else if (sequenceIndex < LayoutSequence.Length)
            return GetSequenceLayout();
        else
            return GetRandomLayout();
    }

    public LayoutData GetTransitionLayout()
    {
        return transitionLayout;
    }

    public void SetSequenceIndex(int index)
    {
        // Out-of-range indices are ignored, so with an empty sequence the index never changes
        // here.
        if (index >= 0 && index < LayoutSequence.Length)
            sequenceIndex = index;
    }

    public void SetLayoutSequence(List<string> layoutNames)
    {
        // sequenceIndex is left as is; if it is at or past the new length, GetLayout goes to
        // random layouts.
        LayoutSequence = layoutNames.ToArray();
    }

    public void ResetState()
    {
        start = true;
        testLayoutIndex = 0;
        sequenceIndex = 0;
    }

    private void InitializeLayouts()
    {
        start = true;
        startLayout = null;
        layoutLists = new Dictionary<int, List<LayoutData>>();
        layoutMap = new Dictionary<string, LayoutData>();
        bonusLayouts = new List<LayoutData>();

        // Each layout lands in only the first category it matches, in this order; with several
        // start or transition layouts, the last one wins. Every layout is also put in the name
        // map, a later duplicate name replacing an earlier one.
        foreach (LayoutData layout in layouts)
        {
            if (layout.IsStart)
            {
                startLayout = layout;
            }
            else if (layout.IsBonus)
            {
                bonusLayouts.Add(layout);
            }
            else if (layout.IsTransition)
            {
                transitionLayout = layout;
            }
            else
            {
                List<LayoutData> layoutList = GetLayouts(layout.Difficulty, true);
                layoutList.Add(layout);
            }

            layoutMap[layout.Name] = layout;
        }
    }

    private void InitializeTestLayouts(ThemeManager themeManager)
    {
        if (Mode != ThemeManager.ThemeMode.Test)
            return;

        testLayoutIndex = 0;
        testLayouts = new List<LayoutData>();

		// Each scene layout is serialized to memory and read back with the same Deserialize call
		// LoadLayouts uses.
		Layout[] layouts = (Layout[])FindObjectsOfType(typeof(Layout));
		PropManager propManager = themeManager.PropManager;
		SegmentManager segmentManager = themeManager.SegmentManager;
		propManager.Initialize();
		segmentManager.Initialize();

		foreach (Layout layout in layouts)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				BinaryWriter writer = new BinaryWriter(ms);
				layout.Initialize();
				layout.Serialize(writer, propManager, segmentManager);
				writer.Flush();
				// Rewinds the stream so the reader starts at what was just written.
				ms.Position = 0;

				using (BinaryReader reader = new BinaryReader(ms))
				{
					LayoutData data = new LayoutData();
					data.Deserialize(reader, propManager, segmentManager);
					testLayouts.Add(data);
				}
			}
		}
	}

	private int GetDifficultyLevel()
	{
		GameDirector director = Singleton<GameManager>.Instance.Director;
		int layoutDifficulty = director.GetLayoutDifficulty();

		// Falls back to the lowest level from 0 to 9 that has layouts: asking for 4 with layouts
		// only at 2 and 6 yields 2. If none match, the requested value is returned unchanged.
		if (!HasLayouts(layoutDifficulty))
		{
			for (int i = 0; i <= 9; i++)
			{
				if (HasLayouts(i))
				{
					layoutDifficulty = i;
					break;
				}
			}
		}

		return layoutDifficulty;
	}

	private bool HasLayouts(int difficulty)
	{
		List<LayoutData> layouts = GetLayouts(difficulty, false);
		return (layouts != null) && (layouts.Count > 0);
	}

	private List<LayoutData> GetLayouts(int difficulty, bool addIfNotFound = false)
	{
		if (!layoutLists.ContainsKey(difficulty))
		{
			if (addIfNotFound)
			{
				List<LayoutData> layouts = new List<LayoutData>();
				layoutLists.Add(difficulty, layouts);
				return layouts;
			}
			else
				return null;
		}

		return layoutLists[difficulty];
	}

    private LayoutData GetTestLayout()
    {
        // Even in Test mode the start layout is served once before the test layouts.
        if (start && startLayout != null)
        {
            start = false;
            return startLayout;
        }
        else if (testLayouts.Count <= 0)
        {
            Debug.LogWarning("No test layouts available - falling back to random.");
            return GetRandomLayout();
        }
        else
        {
            // Round-robin: with 3 test layouts the order is 0, 1, 2, 0, and so on.
            LayoutData layout = testLayouts[testLayoutIndex];
            testLayoutIndex++;

            if (testLayoutIndex >= testLayouts.Count)
                testLayoutIndex = 0;

            return layout;
        }
    }

    private LayoutData GetStartLayout()
    {
        // no longer starting
        start = false;
        return startLayout;
    }

    private LayoutData GetSequenceLayout()
    {
        string layoutName = LayoutSequence[this.sequenceIndex];
        // The Dictionary indexer throws KeyNotFoundException for a sequence name with no loaded
        // layout.
        LayoutData layout = layoutMap[layoutName];
        sequenceIndex++;

        // The index stays at LayoutSequence.Length here, so GetLayout turns to random layouts
        // unless the index is reset.
        if (sequenceIndex >= LayoutSequence.Length)
        {
            ThemeManager themeManager = Singleton<ThemeManager>.Instance;
            themeManager.SetToStart();
        }

		return layout;
	}

	private LayoutData GetRandomLayout()
	{
		GameDirector director = Singleton<GameManager>.Instance.Director;

        // if we're in bonus mode, then use a bonus layout
		if (director.BonusLayout && bonusLayouts.Count > 0)
		{
            director.ClearBonus();
            int index = UnityEngine.Random.Range(0, bonusLayouts.Count);
            return bonusLayouts[index];
        }

		int layoutLevel = GetDifficultyLevel();
		List<LayoutData> layouts = GetLayouts(layoutLevel);

		// Random.Range with int arguments excludes the upper bound, so the index is always within
		// the list.
		int layoutIndex = UnityEngine.Random.Range(0, layouts.Count);
		return layouts[layoutIndex];
	}

	private void LoadLayouts(ThemeManager themeManager)
	{
		// The resource is "Layouts/" plus LayoutResourceName, loaded as a TextAsset whose bytes
		// hold the layout data.
		string resPath = "Layouts/" + LayoutResourceName;
        TextAsset asset = (TextAsset)Resources.Load(resPath, typeof(TextAsset));
		PropManager propManager = themeManager.PropManager;
		SegmentManager segmentManager = themeManager.SegmentManager;

		MemoryStream ms = new MemoryStream(asset.bytes);
        using (BinaryReader reader = new BinaryReader(ms))
        {
			// The format is an Int32 count followed by that many serialized layouts, read in
			// order.
			int numLayouts = reader.ReadInt32();
			layouts = new LayoutData[numLayouts];

			for (int i = 0; i < numLayouts; i++)
			{
				LayoutData layout = new LayoutData();
				layout.Deserialize(reader, propManager, segmentManager);
				layouts[i] = layout;
			}
        }
    }
}
