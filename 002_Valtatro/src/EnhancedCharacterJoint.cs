using UnityEngine;

/// <summary>
/// Marker added next to each copied CharacterJoint by the ragdoll copy tool.
/// </summary>
public class EnhancedCharacterJoint : MonoBehaviour
{
}
