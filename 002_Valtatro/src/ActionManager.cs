/*
 * Routes action IDs to the Action components listed in Actions and merges rapid repeats. An action
 * with a positive CombineTime is held in actionTimes and performed once, from Update, after
 * CombineTime passes with no further request for it. Every perform, queued or immediate, goes
 * through the private PerformAction, so OnActionPerformed listeners see it. Requests are ignored
 * while the tutorial is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionManager : Singleton<ActionManager>
{
	public GameObject NotificationTemplate;
	public Action[] Actions;
	
	private Dictionary<string, Action> actionMap;
	private Dictionary<string, float> actionTimes;
	private List<string> removePending;
	
	public event ActionEventHandler OnActionPerformed;
	
	private void Awake()
	{
		PopulateActionMap();
		actionTimes = new Dictionary<string, float>();
		removePending = new List<string>();
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Removals are collected in removePending and applied after the loop because a Dictionary
		// cannot be changed while it is being enumerated.
		foreach (KeyValuePair<string, float> pair in actionTimes)
		{
			float time = pair.Value;
			Action action = actionMap[pair.Key];
			
			if (Time.time > time + action.CombineTime)
			{
				PerformAction(action);
				
				// Queue for removal
				removePending.Add(action.Id);
			}
		}
		
		// Remove queued actions
		foreach (string actionId in removePending) {
			actionTimes.Remove(actionId);
		}
		
		removePending.Clear();
	}
	
	public void PerformAction(string id)
	{
		if (TutorialManager.Instance.Active) {
			return;
		}
		
		if (!actionMap.ContainsKey(id)) {
			Debug.LogWarning("The action with ID " + id + " was not found.");
			return;
		}
		
		Action action = actionMap[id];
		
		// Check for combination
		if (QueueAction(action)) {
			return;
		}
		
		PerformAction(action);
	}
	
	private void PerformAction(Action action)
	{
		action.Perform();
		
		// Notify listeners
		if (OnActionPerformed != null) {
			OnActionPerformed(action);
		}
	}
	
	// returns true if the action has been queued
	private bool QueueAction(Action action)
	{
		float time = Time.fixedTime;
		string id = action.Id;
		
		// With CombineTime 0.5, requests at 0.0, 0.3 and 0.6 each refresh the stored time, so
		// Update performs the action once, just after 1.1.
		if (actionTimes.ContainsKey(id))
		{
			float lastTime = actionTimes[id];
			
			// Check if they are close enough to combine
			if (time - lastTime < action.CombineTime) {
				// Update entry
				actionTimes[id] = time;
				
				// Action queued
				return true;
			}
		}
		else if (action.CombineTime > 0)
		{
			actionTimes[id] = time;
			return true;
		}
		
		return false;
	}
	
	private void PopulateActionMap()
	{
		actionMap = new Dictionary<string, Action>();
		
		foreach (Action action in Actions) {
			actionMap.Add(action.Id, action);
		}
	}
}
