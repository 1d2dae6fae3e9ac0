/*
 * Bindable row for a single leaderboard entry, filled in by LeaderboardModel.UpdateEntries. Each
 * value sits in an EZData property the view can bind to, with a plain get/set wrapper beside it.
 */
using EZData;

using UnityEngine;

namespace Valtatro.Dalsarex.GUI.LeaderboardsUI
{
	public class UILeaderboardEntry : Context
	{
		/// <summary>
		/// Holds the cleaned name, possibly truncated with a "..." suffix.
		/// </summary>
		readonly EZData.Property<string> _privateNameProperty = new EZData.Property<string>();
		/// <summary>
		/// True when the shown name contains only ASCII letters, digits, spaces and the characters
		/// _ . , - &amp; ' as tested by LeaderboardModel.
		/// </summary>
		readonly EZData.Property<bool> _privateNameIsNormalProperty = new EZData.Property<bool>();
		readonly EZData.Property<int> _privateScoreProperty = new EZData.Property<int>();
		readonly EZData.Property<int> _privateRankProperty = new EZData.Property<int>();
		/// <summary>
		/// Stays null until a texture exists, and is set at once if the icon already has one,
		/// otherwise after the icon coroutine loads it.
		/// </summary>
		readonly EZData.Property<Texture2D> _privateIconProperty = new EZData.Property<Texture2D>();
		/// <summary>
		/// True from creation in UpdateEntries until that entry's icon coroutine finishes, whether
		/// or not a texture arrived.
		/// </summary>
		readonly EZData.Property<bool> _privateLoadingProperty = new EZData.Property<bool>();

		public EZData.Property<string> NameProperty
		{
			get { return _privateNameProperty; }
		}

		public string Name
		{
			get { return NameProperty.GetValue(); }
			set { NameProperty.SetValue(value); }
		}

		public EZData.Property<bool> NameIsNormalProperty
		{
			get { return _privateNameIsNormalProperty; }
		}

		public bool NameIsNormal
		{
			get { return NameIsNormalProperty.GetValue(); }
			set { NameIsNormalProperty.SetValue(value); }
		}

		public EZData.Property<int> ScoreProperty
		{
			get { return _privateScoreProperty; }
		}

		public int Score
		{
			get { return ScoreProperty.GetValue(); }
			set { ScoreProperty.SetValue(value); }
		}

		public EZData.Property<int> RankProperty
		{
			get { return _privateRankProperty; }
		}

		public int Rank
		{
			get { return RankProperty.GetValue(); }
			set { RankProperty.SetValue(value); }
		}

		public EZData.Property<Texture2D> IconProperty
		{
			get { return _privateIconProperty; }
		}

		public Texture2D Icon
		{
			get { return IconProperty.GetValue(); }
			set { IconProperty.SetValue(value); }
		}

		public EZData.Property<bool> LoadingProperty
		{
			get { return _privateLoadingProperty; }
		}

		public bool Loading
		{
			get { return LoadingProperty.GetValue(); }
			set { LoadingProperty.SetValue(value); }
		}
	}

}
