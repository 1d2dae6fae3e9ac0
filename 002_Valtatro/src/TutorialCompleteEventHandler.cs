/// <summary>
/// Raised when the last tutorial step is reached.
/// </summary>
public delegate void TutorialCompleteEventHandler();
