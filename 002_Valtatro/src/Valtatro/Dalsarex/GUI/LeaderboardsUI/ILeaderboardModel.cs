/// <summary>
/// A leaderboard model with only a Select command; it is not an IGUIModel.
/// </summary>
public interface ILeaderboardModel
{
	void Select();
}
