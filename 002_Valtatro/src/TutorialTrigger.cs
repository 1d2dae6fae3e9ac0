/*
 * Advances the tutorial when a collider enters this prop's trigger and the inherited Trigger()
 * check passes.
 */
using UnityEngine;

public class TutorialTrigger : Prop
{
    void OnTriggerEnter(Collider other)
    {
        // Not apropriate for this prop?
        if (!Trigger())
        {
            return;
        }

        Singleton<TutorialManager>.Instance.AdvanceTutorial();
    }
}
