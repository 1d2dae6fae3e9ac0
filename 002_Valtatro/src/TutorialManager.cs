/*
 * A singleton steps through an ordered array of step objects. AdvanceTutorial checks the current
 * step's optional TutorialCondition, shows the step through the object pool, raises
 * OnTutorialStepChanged, and then either finishes the tutorial or moves the index forward. A
 * failed condition rewinds both the theme sequence and the step index. TryAgain records restart
 * indices from the previous step's TutorialRestart, and ResetState later starts from those
 * indices. ResetToStart sets them back to zero.
 */
using UnityEngine;

public class TutorialManager : Singleton<TutorialManager> {

    public GameObject[] Steps;
    public float BoostDuration = 5f;
    
    /// <summary>
    /// Index into Steps of the step the next AdvanceTutorial call will test.
    /// </summary>
    private int stepIndex;
    private bool allowBoost;
    private int sequenceStartIndex;
    private int stepStartIndex;
    private int retrys;

    public event TutorialStepEventHandler OnTutorialStepChanged;
    public event TutorialCompleteEventHandler OnTutorialComplete;

    public bool Active { get; private set; }
    public bool AllowBoost { get { return allowBoost; } }
    public int SequenceStartIndex { get { return sequenceStartIndex; } }
    public bool JustCompleted { get; private set; }

    void Start()
    {
        ResetState();
    }

    void Update()
    {

    }

    public void ResetState()
    {
        // The start index is whatever TryAgain last recorded, or 0 after ResetToStart.
        stepIndex = stepStartIndex;
        allowBoost = false;
        JustCompleted = false;

        Settings settings = SettingsManager.Instance.Settings;
        // Both the settings flag and the theme's game mode must be true for any step to run.
        Active = settings.TutorialActive && ThemeManager.Instance.GameMode;
    }

    public void ResetToStart()
    {
        sequenceStartIndex = 0;
        stepStartIndex = 0;
        retrys = 0;
        JustCompleted = false;
    }

    public void SetAllowBoost(bool allow)
    {
        allowBoost = allow;
    }

    public void AdvanceTutorial()
    {
        if (!Active)
        {
            return;
        }

        if (GameManager.Instance.Player.Dead)
        {
            return;
        }
        
        // Fetches the current step, or null once the index reaches Steps.Length.
        GameObject step = Steps.Length > stepIndex ? Steps[stepIndex] : null;
        
        if (!TestCondition(step))
        {
            return;
        }

        ShowNotification(step);

        if (TutorialComplete())
        {
            return;
        }

        // The index advances only after a passed condition on a non-final step.
        stepIndex++;
    }

    public void TryAgain()
    {
        // Uses the step just shown, because AdvanceTutorial has already incremented the index past
        // it.
        GameObject step = stepIndex > 0 && Steps.Length > stepIndex ? Steps[stepIndex - 1] : null;
        if (step == null)
        {
            return;
        }
        TutorialRestart restart = step.GetComponent<TutorialRestart>();
        if (restart != null)
        {
            sequenceStartIndex = restart.SequenceIndex;
            stepStartIndex = restart.StepIndex;
            retrys++;

            ShowNotification(restart.RestartNotification);
        }
    }

    private bool TestCondition(GameObject step)
    {
        TutorialCondition condition = step.GetComponent<TutorialCondition>();
        if (condition == null)
        {
            return true;
        }
        else if (!condition.Test())
        {
            ThemeManager.Instance.CurrentTheme.SetSequenceIndex(condition.RevertToSequenceIndex);
            // AdvanceTutorial returns without incrementing, so the index moves back one overall: a
            // failure at step 3 leaves the next test on step 2.
            stepIndex--;

            ShowNotification(condition.FailNotification);

            return false;
        }
        return true;
    }

    private bool TutorialComplete()
    {
        // With 5 steps, this fires after step 4 is shown, so the index never passes the last step.
        if (stepIndex >= Steps.Length - 1)
        {
            Active = false;

            if (OnTutorialComplete != null)
            {
                OnTutorialComplete();
            }

            SendTutorialCompleteAnalyticsEvent();

            // Ensure we start from scratch if not just going back in the pause menu
            ResetToStart();
            ThemeManager.Instance.SetToStart();

            // This is set after ResetToStart, which clears the flag.
            JustCompleted = true;

            return true;
        }
        return false;
    }

    private void ShowNotification(GameObject notification)
    {
        if (notification == null)
        {
            return;
        }
        
        GameObject obj = ObjectPool.Instance.GetObject(notification, true);
        Notification note = obj.GetComponent<Notification>();

        if (OnTutorialStepChanged != null)
        {
            OnTutorialStepChanged(note);
        }
    }

    private void SendTutorialCompleteAnalyticsEvent()
    {
        TutorialCompleteEvent evt = new TutorialCompleteEvent();
        evt.Retrys = retrys;
        AnalyticsManager.Instance.LogEvent(evt, false);
    }
}
