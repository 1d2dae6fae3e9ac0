/*
 * Scene component that defines one achievement's goal, rewards, grouping and display settings.
 * Transient means neither progress nor completion is saved, and Redeemable means it carries a coin
 * or life reward. AddProgress forwards one unit by Id to AchievementManager.
 */
using UnityEngine;

public class Achievement : MonoBehaviour {
	public string Id;
	public string ParentId;
	public string GroupId;
	public string Name;
	public string Description;
	public bool Primary;
	public int SortOrder;
	public int ProgressNotificationInterval;
	public int Goal = 1;

	public bool ShowProgress = true;
	public bool SaveProgress;
	public bool SaveComplete = true;
	public int Coins;
	public int Lives;
	public GameObject Icon;
	public Achievement[] LinkedAchievements;

	public bool Transient { get { return !SaveProgress && !SaveComplete; } }
	public bool Redeemable { get { return Coins > 0 || Lives > 0; } }

	private void Start() {
	
	}

	private void Update() {
	
	}

	public void AddProgress() {
		Singleton<AchievementManager>.Instance.AddAchievementProgress(Id, 1);
	}
}
