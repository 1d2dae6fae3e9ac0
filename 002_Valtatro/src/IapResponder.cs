/// <summary>
/// Answer to one purchase or restore. Complete fires once when the store has answered, whatever
/// the outcome.
/// </summary>
public class IapResponder
{
	public event System.Action Complete;

	public void SignalComplete()
	{
		if (Complete != null)
			Complete();
	}
}
