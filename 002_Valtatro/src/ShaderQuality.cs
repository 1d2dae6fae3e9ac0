/*
 * Sets Shader.globalMaximumLOD from the current quality level, once at Start and again whenever
 * QualityManager raises OnQualityLevelChanged.
 */
using UnityEngine;

public class ShaderQuality : MonoBehaviour
{
    public int VeryLowLOD = 200;
	public int LowLOD = 200;
	public int MediumLOD = 200;
	public int HighLOD = 300;
	public int VeryHighLOD = 400;

	public void Start()
	{
		UpdateShaderDetail();
		Singleton<Quality.QualityManager>.Instance.OnQualityLevelChanged += OnQualityLevelChanged;
	}
	
	public void OnQualityLevelChanged()
	{
		UpdateShaderDetail();
	}
	
	private void UpdateShaderDetail()
	{
		int level = QualitySettings.GetQualityLevel();
		// Each case matches only if the Quality.Level values equal Unity's quality indices; any
		// other index gets the VeryHigh LOD.
		switch (level)
		{
        case (int)Quality.Level.VeryLow:
            Shader.globalMaximumLOD = VeryLowLOD;
            break;
		case (int)Quality.Level.Low:
			Shader.globalMaximumLOD = LowLOD;
			break;
		case (int)Quality.Level.Medium:
			Shader.globalMaximumLOD = MediumLOD;
			break;
		case (int)Quality.Level.High:
			Shader.globalMaximumLOD = HighLOD;
			break;
		case (int)Quality.Level.VeryHigh:
			Shader.globalMaximumLOD = VeryHighLOD;
			break;
		default:
			Shader.globalMaximumLOD = VeryHighLOD;
			break;
		}
	}
}
