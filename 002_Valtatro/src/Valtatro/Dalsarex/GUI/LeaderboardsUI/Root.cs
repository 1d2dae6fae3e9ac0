/*
 * Holds the single provider context, which GetProviderContext returns only for the id "Provider"
 * and null otherwise, and forwards Back to the model.
 */
namespace Valtatro.Dalsarex.GUI.LeaderboardsUI
{
	public class Root : GUIRoot
	{
		ILeaderboardsModel model;

		public Root(ILeaderboardsModel model)
		{
			this.model = model;
			Provider = new UILeaderboardProvider();
		}

		public UILeaderboardProvider Provider { get; private set; }

		public UILeaderboardProvider GetProviderContext(string id)
		{
			if (id == "Provider")
				return Provider;

			return null;
		}

		public void Back()
		{
			model.Back();
		}
	}
}
