/*
 * Per-step marker that TryAgain reads to set the restart indices.
 */
using UnityEngine;

public class TutorialRestart : MonoBehaviour
{
    public int SequenceIndex;
    public int StepIndex;
    public GameObject RestartNotification;
}
