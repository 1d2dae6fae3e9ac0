/*
 * Manages which Theme is current and tells registered observers when it changes. Start splits
 * Themes into one tutorial theme and a list of game themes, then picks the starting theme. Every
 * path that changes the theme goes through SetCurrentTheme. That method skips a repeat of the
 * current theme, counts how often each theme id has become current, and notifies observers in the
 * order they registered.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeManager : Singleton<ThemeManager> {
    public enum ThemeMode { Game, Test };

    public Theme[] Themes;
    public ThemeMode Mode;
    public Theme TestTheme;
    public PropManager PropManager;
    public SegmentManager SegmentManager;

    public Theme CurrentTheme {
        get { return currentTheme; }
    }
    public bool GameMode {
        get { return Mode == ThemeMode.Game; }
    }
    public bool TestMode {
        get { return Mode == ThemeMode.Test; }
    }

    List<ThemeObserver> observers;
    List<Theme> gameThemes;
    /// <summary>
    /// Number of times each theme id has become current; ResetState clears it.
    /// </summary>
    Dictionary<string, int> themeCounts;
    /// <summary>
    /// If several themes have Tutorial set, the loop keeps the last one.
    /// </summary>
    Theme tutorialTheme;
    Theme currentTheme;

    void Awake() {
        observers = new List<ThemeObserver>();
        themeCounts = new Dictionary<string, int>();
    }

    void Start() {
        InitializeThemes();
        SetToStart();
    }

    public void ResetState() {
        foreach (var theme in Themes) {
            theme.ResetState();
        }
        themeCounts.Clear();
        // Clearing this stops SetCurrentTheme from skipping the starting theme when it matches the
        // old one, so observers are notified again and its count restarts at 1.
        currentTheme = null;
        SetToStart();
    }

    public void SetTheme(int index) {
        var theme = GetTheme(index);
        SetCurrentTheme(theme);
    }

    public void SetRandomTheme() {
        var theme = GetRandomTheme();
        SetCurrentTheme(theme);
    }

    public void SetToStart() {
        var theme = GetInitialTheme();
        if (TutorialManager.Instance.Active) {
            // The sequence index is set before SetCurrentTheme, so observers already see it when
            // notified.
            theme.SetSequenceIndex(TutorialManager.Instance.SequenceStartIndex);
        }
        SetCurrentTheme(theme);
    }

    public void RegisterObserver(ThemeObserver observer) {
        observers.Add(observer);
    }

    public int GetThemeCount(string themeId) {
        if (!themeCounts.ContainsKey(themeId)) {
            return 0;
        }
        return themeCounts[themeId];
    }

    void InitializeThemes() {
        gameThemes = new List<Theme>();
        foreach (Theme theme in Themes) {
            theme.Initialize(this);
            if (theme.Tutorial) {
                tutorialTheme = theme;
            } else {
                gameThemes.Add(theme);
            }
        }
    }

    void SetCurrentTheme(Theme theme) {
        if (theme == currentTheme) {
            return;
        }
        currentTheme = theme;
        IncrementThemeCount(theme.Id);
        NotifyObservers(currentTheme);
    }

    void NotifyObservers(Theme theme) {
        foreach (ThemeObserver observer in observers) {
            observer.ThemeChanged(theme);
        }
    }

    Theme GetInitialTheme() {
        if (TestTheme != null && Mode == ThemeMode.Test) {
            return TestTheme;
        }
        if (TutorialManager.Instance.Active) {
            return tutorialTheme;
        }
        // Throws if every theme is a tutorial theme.
        return gameThemes[0];
    }

    Theme GetTheme(int index) {
        // Out-of-range indexes are clamped to the ends; with 3 game themes, 5 gives index 2 and -1
        // gives index 0.
        index = Mathf.Clamp(index, 0, gameThemes.Count - 1);
        return gameThemes[index];
    }

    Theme GetRandomTheme() {
        if (TestTheme != null && Mode == ThemeMode.Test) {
            return TestTheme;
        }
        Theme theme;
        int ctr = 0;
        // Redraws up to 10 times to avoid repeating the current theme; with a single game theme it
        // returns that same theme.
        do {
            int index = Random.Range(0, gameThemes.Count);
            theme = gameThemes[index];
            ctr += 1;
        } while (theme == currentTheme && ctr < 10);
        return theme;
    }

    void IncrementThemeCount(string themeId) {
        if (themeCounts.ContainsKey(themeId)) {
            var count = themeCounts[themeId];
            themeCounts[themeId] = count + 1;
        } else {
            themeCounts[themeId] = 1;
        }
    }
}
