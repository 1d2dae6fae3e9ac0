/*
 * Forwards Initialize to the first PlayerController found on this object or its children.
 */
using UnityEngine;

public class Player : MonoBehaviour
{

    public void Initialize()
    {
        PlayerController player = GetComponentInChildren<PlayerController>();
        player.Initialize();
    }

}
