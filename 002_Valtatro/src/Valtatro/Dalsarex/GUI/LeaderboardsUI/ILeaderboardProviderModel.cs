/// <summary>
/// A leaderboard provider model with one Connect command; it is not an IGUIModel.
/// </summary>
public interface ILeaderboardProviderModel
{
	void Connect();
}
