using UnityEngine;

/// <summary>
/// Fills the quality dialog's flags and, on Yes, applies the selected level.
/// </summary>
public class QualityDialogModel : AlertDialogModel
{
	private Quality.Level selectedLevel;

	/// <summary>
	/// Setting it moves the Selected flags.
	/// </summary>
	public Quality.Level SelectedLevel
	{
		get { return selectedLevel; }
		set
		{
			selectedLevel = value;
			Dialogs.Quality.Root root = (Dialogs.Quality.Root)ViewModel.Context;
			root.VeryLowSelected = value == Quality.Level.VeryLow;
			root.LowSelected = value == Quality.Level.Low;
			root.MediumSelected = value == Quality.Level.Medium;
			root.HighSelected = value == Quality.Level.High;
			root.VeryHighSelected = value == Quality.Level.VeryHigh;
		}
	}

	/// <summary>
	/// Opens on the current level. Recommended is the auto-detected level; every level is
	/// available.
	/// </summary>
	private void Start()
	{
		Quality.QualityManager quality = Singleton<Quality.QualityManager>.Instance;
		Dialogs.Quality.Root root = (Dialogs.Quality.Root)ViewModel.Context;
		root.VeryLowRecommended = quality.RecommendedLevel == Quality.Level.VeryLow;
		root.LowRecommended = quality.RecommendedLevel == Quality.Level.Low;
		root.MediumRecommended = quality.RecommendedLevel == Quality.Level.Medium;
		root.HighRecommended = quality.RecommendedLevel == Quality.Level.High;
		root.VeryHighRecommended = quality.RecommendedLevel == Quality.Level.VeryHigh;
		root.VeryLowAvailable = true;
		root.LowAvailable = true;
		root.MediumAvailable = true;
		root.HighAvailable = true;
		root.VeryHighAvailable = true;
		root.Processing = false;
		SelectedLevel = quality.CurrentLevel;
	}

	public override void Yes()
	{
		Singleton<Quality.QualityManager>.Instance.CurrentLevel = SelectedLevel;
		base.Yes();
	}
}
