/// <summary>
/// Direction of a swipe reported by SwipeInput.
/// </summary>
public enum SwipeDirection
{
	Left,
	Right,
	Up,
	Down
}
