/*
 * Initializes lazily on GUI state changes. The first time the leaderboards screen is current, it
 * initializes every child provider and selects the first provider's Global board. On any state
 * change while the screen is current, it refreshes all providers.
 */
using System.Linq;

using UnityEngine;

using Leaderboards;

namespace Valtatro.Dalsarex.GUI.LeaderboardsUI
{
	public class LeaderboardsModel : Singleton<LeaderboardsModel>, ILeaderboardsModel
	{
	    public LeaderboardsViewModel ViewModel { get; set; }

	    public LeaderboardProviderModel[] Providers { get; private set; }

		bool initialized = false;

	    void Awake()
	    {
			Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
		}

		void OnGUIStateChanged(GUIController controller)
		{
			ViewModel.UpdateVisibility();

			if (ViewModel.IsCurrent && !initialized)
				Init();

			if(ViewModel.IsCurrent)
				Refresh();
		}

	    void Init()
	    {
	    	if (initialized)
				return;

		    Providers = GetComponentsInChildren<LeaderboardProviderModel>();
			foreach(LeaderboardProviderModel provider in Providers)
			{
				provider.Init(this);
			}
		
			// Requires at least one child provider, since Providers[0] throws when there are none.
			Providers[0].Context.Global.Select();

			initialized = true;
	    }

		public void Refresh()
		{
			foreach(LeaderboardProviderModel provider in Providers)
			{
				provider.Refresh();
			}
		}

		public void Back()
		{
			Singleton<GUIController>.Instance.Back();
		}

	}
} // namespace
