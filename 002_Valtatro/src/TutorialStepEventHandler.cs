/// <summary>
/// Raised with the notification shown for a tutorial step.
/// </summary>
public delegate void TutorialStepEventHandler(Notification n);
