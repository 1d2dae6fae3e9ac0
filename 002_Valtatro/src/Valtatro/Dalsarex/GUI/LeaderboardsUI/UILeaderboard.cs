/*
 * Bindable context for one leaderboard, holding its display name, its entry rows and whether it is
 * the visible board. Select is forwarded to the model so the provider can switch which board
 * shows.
 */
using System.Linq;

using EZData;

namespace Valtatro.Dalsarex.GUI.LeaderboardsUI
{
	public class UILeaderboard : Context
	{
		readonly Property<string> _privateNameProperty = new Property<string>();
		readonly Collection<UILeaderboardEntry> _privateEntries = new Collection<UILeaderboardEntry>(false);
		readonly Property<bool> _privateVisibleProperty = new Property<bool>();

		/// <summary>
		/// Set by LeaderboardModel.Init, and Select throws until then.
		/// </summary>
		public ILeaderboardModel Model;

		public Property<string> NameProperty
		{
			get { return _privateNameProperty; }
		}

		public string Name
		{
			get { return NameProperty.GetValue(); }
			set { NameProperty.SetValue(value); }
		}

		public Collection<UILeaderboardEntry> Entries
		{
			get { return _privateEntries; }
		}

		public Property<bool> VisibleProperty
		{
			get { return _privateVisibleProperty; }
		}

		public bool Visible
		{
			get { return VisibleProperty.GetValue(); }
			set { VisibleProperty.SetValue(value); }
		}

		public void Select()
		{
			Model.Select();
		}
	}
}
