/*
 * Inspector settings for a prop: placement offset, scale jitter, shadow prefab with scale and
 * offset, crash, destruction and explosion behaviour, and a quality level.
 */
using UnityEngine;

public class PropTemplate : MonoBehaviour
{
    public float HeightOffset = 0;
    public float ScaleJitter = 0;
    public GameObject Shadow;
    public Vector2 ShadowScale = Vector2.one;
    public Vector2 ShadowOffset = Vector2.zero;
    public bool AdjustScale = true;
    public bool Mirror = true;
    public PlayerController.CrashType CrashType;
    public bool Destructible = true;
    public AudioClip CollisionSound;
    public bool ExplodeOnCrash = true;
    public GameObject Explosion;
    public Quality.Level QualityThreshold;
}
