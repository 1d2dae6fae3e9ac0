/*
 * PlayParticles starts every particle system in the Particles list; an empty list does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementRedeemAnimationEventHandler : MonoBehaviour {

    public List<ParticleSystem> Particles = new List<ParticleSystem>();

    public void PlayParticles()
    {
        foreach (var psys in Particles)
        {
            psys.Play();
        }
    }
}
