/*
 * Turns particle emission on only while the assigned Theme is current, checked at start and on
 * each theme change.
 */
using UnityEngine;

public class ThemedParticles : ThemeObserver
{
	public Theme Theme;
	
	public void Start()
	{
		Singleton<ThemeManager>.Instance.RegisterObserver(this);
		UpdateSystem(Singleton<ThemeManager>.Instance.CurrentTheme);
	}

	public override void ThemeChanged(Theme theme)
	{
		UpdateSystem(theme);
	}
	
	private void UpdateSystem(Theme theme)
	{
		if (particleSystem != null)
			particleSystem.enableEmission = (theme == Theme);
	}
}
