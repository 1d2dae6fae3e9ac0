/*
 * Links one LeaderboardManager provider to its UILeaderboardProvider context. Init, called by
 * LeaderboardsModel, fills the context's name and connection flags, then initializes every child
 * LeaderboardModel. Those children read Provider, Context and ViewModel from this object, so these
 * must be set first. Select shows one child leaderboard and hides the rest.
 */
using UnityEngine;

using Leaderboards;

namespace Valtatro.Dalsarex.GUI.LeaderboardsUI
{
	public class LeaderboardProviderModel : MonoBehaviour, ILeaderboardProviderModel
	{
		public string ProviderId;
		public string ContextId;

		public LeaderboardProvider Provider { get; private set; }
		public LeaderboardModel[] Leaderboards { get; private set; }
		public UILeaderboardProvider Context { get; private set; }

		public LeaderboardsViewModel ViewModel { get; private set; }

		public void Init(LeaderboardsModel parent)
		{
			ViewModel = parent.ViewModel;

		    Provider = Singleton<LeaderboardManager>.Instance.GetProvider(ProviderId);
			Provider.ConnectedChanged += OnProviderConnectedChange;

			Context = ViewModel.Context.GetProviderContext(ContextId);
			Context.Model = this;
			Context.Name = Provider.Name;
			Context.Connected = Provider.Connected;
			Context.CanConnect = Provider.IsAvailable();
			Context.ShowConnectButton = Provider.ShowConnectButton();

			Leaderboards = GetComponentsInChildren<LeaderboardModel>();
			foreach(LeaderboardModel leaderboard in Leaderboards)
			{
				leaderboard.Init(this);
			}
		}

		public void Connect()
		{
			Provider.Connect();
		}

		public void Refresh()
		{
			Provider.Refresh();
		}

		public void Select(LeaderboardModel model)
		{
			if (model.Context.Visible)
				return;

			foreach(LeaderboardModel leaderboard in Leaderboards)
			{
				leaderboard.Context.Visible = false;
			}

			model.Context.Visible = true;
		}

		void OnProviderConnectedChange(LeaderboardProvider provider)
		{
			// Only Connected follows connection changes, while CanConnect and ShowConnectButton
			// keep the values set in Init.
			Context.Connected = Provider.Connected;
		}
	}

} //namespace
