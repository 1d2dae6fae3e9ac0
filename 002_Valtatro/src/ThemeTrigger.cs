using UnityEngine;

/// <summary>
/// Awards an achievement named after the current theme id plus how many times that theme has come
/// up.
/// </summary>
public class ThemeTrigger : Prop
{
    void OnTriggerEnter(Collider other)
    {
        // Not apropriate for this prop?
        if (!Trigger())
        {
            return;
        }

        // Find the id of the current theme
        ThemeManager tm = Singleton<ThemeManager>.Instance;
        Theme theme = tm.CurrentTheme;
        string name = theme.Id;

        // Get how many times we've had this theme
        int count = tm.GetThemeCount(name);

        // Notate the achievement
        string achievement = name + count;
        Singleton<AchievementManager>.Instance.CompleteAchievement(achievement);
    }
}
