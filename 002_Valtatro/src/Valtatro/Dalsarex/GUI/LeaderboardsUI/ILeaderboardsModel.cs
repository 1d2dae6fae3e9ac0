/// <summary>
/// The leaderboards screen model type, which adds nothing to IGUIModel.
/// </summary>
public interface ILeaderboardsModel : IGUIModel
{
}
