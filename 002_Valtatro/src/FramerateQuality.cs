/*
 * Sets Application.targetFrameRate from the current quality level, once at Start and again
 * whenever QualityManager raises OnQualityLevelChanged.
 */
using UnityEngine;

public class FramerateQuality : MonoBehaviour
{
	public int VeryLowTargetFramerate = 60;
    public int LowTargetFramerate = 60;
	public int MediumTargetFramerate = 60;
	public int HighTargetFramerate = 60;
	public int VeryHighTargetFramerate = 60;
	
	public void Start()
	{
		UpdateFramerate();
		Singleton<Quality.QualityManager>.Instance.OnQualityLevelChanged += OnQualityLevelChanged;
	}
	
	public void OnQualityLevelChanged()
	{
		UpdateFramerate();
	}
	
	private void UpdateFramerate()
	{
		int level = QualitySettings.GetQualityLevel();
		// Compares Unity's quality index with Quality.Level values cast to int, so each case
		// matches only if those values equal the project's quality indices; any other index gets
		// the VeryHigh rate.
		switch (level)
		{
        case (int)Quality.Level.VeryLow:
            Application.targetFrameRate = VeryLowTargetFramerate;
            break;
        case (int)Quality.Level.Low:
			Application.targetFrameRate = LowTargetFramerate;
			break;
		case (int)Quality.Level.Medium:
			Application.targetFrameRate = MediumTargetFramerate;
			break;
		case (int)Quality.Level.High:
			Application.targetFrameRate = HighTargetFramerate;
			break;
		case (int)Quality.Level.VeryHigh:
			Application.targetFrameRate = VeryHighTargetFramerate;
			break;
		default:
			Application.targetFrameRate = VeryHighTargetFramerate;
			break;
		}
	}
}
