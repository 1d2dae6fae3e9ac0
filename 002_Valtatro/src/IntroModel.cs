/*
 * Counts real time from Start, and at LoadGameTime or on Skip it begins loading the Game scene and
 * animates a loading bar through IntroViewModel's Root context, which must be assigned before
 * Start. Real time is used because LoadGame sets Time.timeScale to zero.
 */
using System.Linq;

using UnityEngine;

using Intro;

public class IntroModel : MonoBehaviour, IIntroModel
{
	public float LoadGameTime;
	public float StartFadeInTime = 2.0f;

	float startTime = 0.0f;

	float loadingStartTime = 0.0f;
	float loadingBarHalfLife = 4.0f;
	float progress = 0.0f;

	AsyncOperation LoadingOperation;

	public IntroViewModel ViewModel { get; set; }

	public void Start()
	{
		startTime = Time.realtimeSinceStartup;

		ViewModel.context.Loading = false;
		ViewModel.context.LoadingBarScale = new Vector2(0.0f, 1.0f);
		ViewModel.context.Starting = true;
	}
	public void Update()
	{
		float elapsed = Time.realtimeSinceStartup - startTime;

		if (elapsed >= LoadGameTime && !ViewModel.context.Loading)
			LoadGame();

		if (elapsed > StartFadeInTime)
			ViewModel.context.Starting = false;

		if (ViewModel.context.Loading)
			UpdateLoading();
	}

	void UpdateLoading()
	{
		float elapsed = Time.realtimeSinceStartup - loadingStartTime;

		if (elapsed < 0.0f)
			return;

		if (LoadingOperation == null)
			LoadingOperation = Application.LoadLevelAsync("Game");

		float opProgress = LoadingOperation != null ? LoadingOperation.progress : 0.0f;

		opProgress = Mathf.Min(1.0f, opProgress * 1.2f);

		float alpha = 1.0f - Mathf.Pow(0.5f, elapsed / loadingBarHalfLife);

		float opActive = LoadingOperation != null ? opProgress : 0.0f;

		// Blends the eased fake progress with the real progress, weighted by the real progress
		// itself, and Max keeps the bar from shrinking. For example, alpha 0.5 and op progress 0.5
		// (scaled to 0.6) give 0.6*0.6 + 0.5*0.4 = 0.56.
		progress = Mathf.Max(progress, opProgress * opActive + alpha * (1.0f - opActive));

		ViewModel.context.LoadingBarScale = new Vector2(progress, 1.0f);
	}

	public void Skip()
	{
		LoadGame();
	}

	public void LoadGame()
	{
		Time.timeScale = 0.0f;

		// The bar and the async load both wait 2 seconds, because UpdateLoading returns while
		// elapsed is still negative.
		loadingStartTime = Time.realtimeSinceStartup + 2.0f;

		ViewModel.context.Loading = true;
		ViewModel.context.LoadingBarScale = new Vector2(0.0f, 1.0f);

		ViewModel.context.Starting = false;

		Singleton<IntroMusicController>.Instance.FadeOut();
	}
}
