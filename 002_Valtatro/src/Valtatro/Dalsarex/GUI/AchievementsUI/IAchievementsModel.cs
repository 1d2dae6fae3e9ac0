/// <summary>
/// A GUI model extended with commands for stats, leaderboards and AltaLor.
/// </summary>
public interface IAchievementsModel : IGUIModel
{
	void ShowStats();
	void ShowLeaderboards();
	void ShowAltaLor();
}
