/*
 * Base type for components that receive the new Theme through ThemeChanged.
 */
using UnityEngine;

public abstract class ThemeObserver : MonoBehaviour
{
	public abstract void ThemeChanged(Theme theme);
}
