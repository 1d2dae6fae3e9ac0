/*
 * Marks a trigger collider with where it sits on the player, front, left or right; the trigger
 * handlers have empty bodies.
 */
using UnityEngine;

public class PlayerCollider : MonoBehaviour {
    public enum ColliderLocation{
        Front,
        Left,
        Right
    };

    public ColliderLocation Location;

    // Use this for initialization
    void Start () {
    }
    
    void OnTriggerEnter(Collider other) {
    }
    
    void OnTriggerExit(Collider other) {
    }

    protected virtual void PerformCollision(Collider other) {
    }            
}
