/*
 * Shows notifications one at a time under this object. While one is active, new ones are hidden
 * and queued; the queue is capped at QueueSize by returning the oldest to the pool. When the
 * active popup calls NextNotification, the next one is dequeued and activated, or the active flag
 * clears when none are left.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationController : Singleton<NotificationController>
{

	public int QueueSize = 4;
	public Transform ScoreTarget;

  private UIRoot root;
  private Queue<Notification> queue;
  private bool notificationActive;

	void Awake ()
	{
    root = NGUITools.FindInParents<UIRoot>(gameObject);
    queue = new Queue<Notification>();
	}

	public void ResetState ()
	{
		while (queue.Count > 0) DiscardNotification();
		notificationActive = false;
	}

	public void AddNotification (Notification n)
	{
		if (notificationActive)
		{
			n.gameObject.SetActive(false);
			queue.Enqueue(n);
			// With QueueSize 4, enqueuing a fifth waiting popup discards the oldest one.
			if (queue.Count > QueueSize) DiscardNotification();
		}
		else
		{
			ActivateNotification(n);
		}
	}

	public void NextNotification ()
	{
		if (queue.Count > 0)
		{
			Notification n = queue.Dequeue();
			ActivateNotification(n);
		}
		else
		{
			notificationActive = false;
		}
	}

	private void DiscardNotification ()
	{
		Notification n = queue.Dequeue();
		Singleton<ObjectPool>.Instance.ReturnObject(n.gameObject, false);
	}

	private void ActivateNotification (Notification n)
	{
		// Placement and the Root and ScoreTarget references are set before Activate, which reads
		// ScoreTarget to aim the score tween.
		n.transform.parent = transform;
		n.transform.position = transform.position;
		n.transform.localScale = transform.localScale;
    n.Root = root;
    n.ScoreTarget = ScoreTarget;
		n.Activate(this);
		notificationActive = true;
	}
}
