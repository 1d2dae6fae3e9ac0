/*
 * Starts loading the intro or game scene asynchronously, then each frame feeds a never-shrinking
 * fill value to the loading bar by blending real load progress with a time-based curve.
 */
using Preloader;
using UnityEngine;
public class PreloaderModel : MonoBehaviour, IPreloaderModel
{
    public PreloaderViewModel ViewModel
    {
        get;
        set;
    }
    private float progress;
	private AsyncOperation LoadingOperation;
	private float loadingBarHalfLife = 4f;
	public void Start()
	{
		bool IntroActive = Singleton<SettingsManager>.Instance.Settings.IntroActive;
		string levelName = (!IntroActive) ? "Game" : "Intro";
		LoadingOperation = Application.LoadLevelAsync(levelName);
		ViewModel.context.LoadingBarScale = Vector2.one;
	}
	public void Update()
	{
		float num = (this.LoadingOperation != null) ? this.LoadingOperation.progress : 0f;
		num = Mathf.Min(1f, num * 1.2f);
		float num2 = 1f - Mathf.Pow(0.5f, Time.time / this.loadingBarHalfLife);
		float num3 = (this.LoadingOperation != null) ? num : 0f;
		// The blend weight is the scaled progress itself. With progress 0.5 (scaled to 0.6) at 4 s
		// (curve 0.5), the value is 0.6·0.6 + 0.5·0.4 = 0.56, and Max stops the bar from
		// shrinking.
		this.progress = Mathf.Max(this.progress, num * num3 + num2 * (1f - num3));
		this.ViewModel.context.LoadingBarScale = new Vector2(this.progress, 1f);
	}
}
