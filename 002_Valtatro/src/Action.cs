/*
 * Applies one game action: Perform adds the fixed Score to the player, advances every listed
 * achievement by one step and adds 1.0 to each listed stat. The Notification property fills a
 * pooled notification object with the action's name and score.
 */
using UnityEngine;

public class Action : MonoBehaviour
{
	public string Id;
	public string Name;
	public int Score;
	public float CombineTime;
	public Achievement[] Achievements;
	public string[] StatIds;
	
	/// <summary>
	/// Every read calls the pool again and rewrites the text and score on whatever object the pool
	/// hands back.
	/// </summary>
	public Notification Notification
	{
		get { return GetNotification(); }
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	void Update ()
	{
	}
	
	// Perform the action specified
	public void Perform()
	{
		AddScore();
		AddAchievementProgress();
		AddStatProgress();
	}
	
	private void AddScore()
	{
		// A zero Score skips the player lookup entirely.
		if (Score == 0) return;
		
		PlayerState state = GameManager.Instance.Player;
		state.AddScore(Score);
	}
	
	private void AddAchievementProgress()
	{
		foreach (Achievement achievement in Achievements) {
			achievement.AddProgress();
		}
	}
	
	private void AddStatProgress()
	{
		foreach (string statId in StatIds) {
			StatManager.Instance.Add(statId, 1.0);
		}
	}
	
	// Returns a notification from the pool and sets its values
	private Notification GetNotification()
	{
		ActionManager actionManager = ActionManager.Instance;
		GameObject template = actionManager.NotificationTemplate;
		
		GameObject instance = ObjectPool.Instance.GetObject(template, false);
		Notification notification = instance.GetComponent<Notification>();
		
		notification.Text = Name;
		notification.Score = Score.ToString();
		
		return notification;
	}
}
