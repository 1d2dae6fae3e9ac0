/*
 * PlayStarburst starts every particle system listed in StartBursts; an empty list does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementAnimationEventHandler : MonoBehaviour {

    public List<ParticleSystem> StartBursts = new List<ParticleSystem>();

    public void PlayStarburst()
    {
        foreach(var sb in StartBursts)
        {
            sb.Play();
        }
    }
}
