/*
 * Relays trigger enter, stay and exit events from a child object to the Prop on its direct parent.
 * It passes its own collider as the local one, so the parent can tell which part was touched.
 */
using UnityEngine;

public class ChildCollider : MonoBehaviour
{
	Prop parent;

	void Awake() {
		GameObject parentGameObject = transform.parent.gameObject;
		parent = parentGameObject.GetComponent<Prop>();
	}

	void OnTriggerEnter(Collider other) {
		parent.OnChildTriggerEnter(collider, other);
	}

	void OnTriggerStay(Collider other) {
		parent.OnChildTriggerStay(collider, other);
	}

	void OnTriggerExit(Collider other) {
		parent.OnChildTriggerExit(collider, other);
	}
}
