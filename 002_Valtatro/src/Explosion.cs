/*
 * Plays a one-shot explosion. Play restarts every child particle system from empty and plays the
 * optional RandomSound; after that, Update moves the object by its velocity, which SetVelocity
 * sets and which slows each frame. When AutoRecycle is on and no particle system is alive any
 * more, it stops updating and hands itself back to the ObjectPool.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public bool AutoRecycle = true;
    public float Deceleration = 5.0f;

    ParticleSystem[] particleSystems;
    RandomSound sound;

    bool playing;
    Vector3 velocity;

    private void Awake()
    {
        particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
        sound = GetComponent<RandomSound>();

        velocity = Vector3.zero;
    }

    private void Update()
    {
        if (!playing)
        {
            return;
        }

        UpdateParticleSystems();
        UpdatePosition();
    }

    public void Play()
    {
        playing = true;

        foreach (var ps in particleSystems)
        {
            // Stop and Clear first, so a reused pooled instance starts fresh instead of continuing
            // its old particles.
            ps.Stop();
            ps.Clear();
            ps.Play();
        }

        if (sound != null)
        {
            sound.Play(null);
        }
    }

    public void SetVelocity(Vector3 velocity)
    {
        this.velocity = velocity;
    }

    void UpdateParticleSystems()
    {
        if (!AutoRecycle)
        {
            return;
        }

        bool alive = false;

        // One live system is enough to keep the explosion playing.
        foreach (var ps in particleSystems)
        {
            if (ps.IsAlive())
            {
                alive = true;
            }
        }

        if (!alive)
        {
            playing = false;
            Singleton<ObjectPool>.Instance.ReturnObject(gameObject, true);
        }
    }

    void UpdatePosition()
    {
        transform.position += velocity * Time.deltaTime;
        // Speed drops by Deceleration per second. For example, 10 at 5 per second takes 2 s. A
        // zero velocity stays zero, and speed stops at zero.
        velocity -= velocity.normalized * Mathf.Min(velocity.magnitude, Deceleration * Time.deltaTime);
    }
}
