/// <summary>
/// Hold start, hold stop and double tap, reported by TouchInput.
/// </summary>
public enum TouchAction
{
	Start,
	Stop,
	DoubleTap
}
