/*
 * Shows a notification once per trigger: on the first entry it takes an instance from ObjectPool
 * and hands it to NotificationController.
 */
using UnityEngine;

public class BonusTrigger : Prop 
{
	public GameObject Notification;

	void OnTriggerEnter(Collider other) {
		if (!Trigger()) return;

		GameObject instance = ObjectPool.Instance.GetObject(Notification, true);
		Notification notification = instance.GetComponent<Notification>();
		NotificationController.Instance.AddNotification(notification);
	}	
}
