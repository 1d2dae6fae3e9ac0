/*
 * Bindable context for one leaderboard provider. It holds the name and connection flags set by
 * LeaderboardProviderModel, plus two child boards, Friends and Global, created in the constructor.
 * Lookup maps the ids "Friends" and "Global" to those boards and returns null for any other id.
 */
using System.Linq;

using EZData;

namespace Valtatro.Dalsarex.GUI.LeaderboardsUI
{
	public class UILeaderboardProvider : Context
	{
		readonly Property<string> _privateNameProperty = new Property<string>();
		/// <summary>
		/// Refreshed each time the provider reports a connection change.
		/// </summary>
		readonly Property<bool> _privateConnectedProperty = new Property<bool>();
		/// <summary>
		/// Set once in Init from Provider.IsAvailable.
		/// </summary>
		readonly Property<bool> _privateCanConnectProperty = new Property<bool>();
		/// <summary>
		/// Set once in Init from Provider.ShowConnectButton.
		/// </summary>
		readonly Property<bool> _privateShowConnectButtonProperty = new Property<bool>();

		public ILeaderboardProviderModel Model;

		public UILeaderboardProvider()
		{
			Friends = new UILeaderboard();
			Global = new UILeaderboard();
		}

		public Property<string> NameProperty
		{
			get { return _privateNameProperty; }
		}

		public string Name
		{
			get { return NameProperty.GetValue(); }
			set { NameProperty.SetValue(value); }
		}

		public Property<bool> ConnectedProperty
		{
			get { return _privateConnectedProperty; }
		}

		public bool Connected
		{
			get { return ConnectedProperty.GetValue(); }
			set { ConnectedProperty.SetValue(value); }
		}

		public Property<bool> CanConnectProperty
		{
			get { return _privateCanConnectProperty; }
		}

		public bool CanConnect
		{
			get { return CanConnectProperty.GetValue(); }
			set { CanConnectProperty.SetValue(value); }
		}

		public Property<bool> ShowConnectButtonProperty
		{
			get { return _privateShowConnectButtonProperty; }
		}

		public bool ShowConnectButton
		{
			get { return ShowConnectButtonProperty.GetValue(); }
			set { ShowConnectButtonProperty.SetValue(value); }
		}

		
		public UILeaderboard Friends { get; private set; }
		public UILeaderboard Global { get; private set; }

		/// <summary>
		/// View action, and Model must be set by LeaderboardProviderModel.Init before this is
		/// invoked.
		/// </summary>
		public void Connect()
		{
			Model.Connect();
		}

		public UILeaderboard Lookup(string id)
		{
			if (id == "Friends")
				return Friends;
			if (id == "Global")
				return Global;

			return null;
		}
	}
} // namespace
