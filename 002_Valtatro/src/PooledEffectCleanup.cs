/*
 * Returns its object to the ObjectPool once any audio has stopped, any particles have died and
 * Duration seconds have passed since it was last enabled.
 */
using UnityEngine;

public class PooledEffectCleanup : MonoBehaviour
{
	public bool Unparent = true;
	public float Duration;

	private ParticleSystem particles;
	private float cleanupTime;

	public void Start()
	{
		this.particles = this.particleSystem;
	}

	public void OnEnable()
	{
		// Restarted on each enable, so each reuse from the pool waits a full Duration again.
		this.cleanupTime = Time.time + this.Duration;
	}

	private void Update()
	{
		if (this.audio && this.audio.isPlaying) { return; }

		if (this.particles && this.particles.IsAlive()) { return; }

		if (Time.time < this.cleanupTime) { return; }

		Singleton<ObjectPool>.Instance.ReturnObject(this.gameObject, this.Unparent);
	}
}
