/*
 * Mirrors one provider leaderboard into a UILeaderboard context. Init, called by
 * LeaderboardProviderModel, looks up the leaderboard and its context by Id and subscribes to
 * changes. After that, each change rebuilds the entry list. Names are cleaned and truncated, and
 * icons load through coroutines started with staggered delays.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;

using UnityEngine;

using Leaderboards;

namespace Valtatro.Dalsarex.GUI.LeaderboardsUI
{
	public class LeaderboardModel : MonoBehaviour, ILeaderboardModel
	{
		public string Id; // set in inspector
		public string Name; // set in inspector
		public int MaxEntries = 10;

		float iconLoadDelay = 1.5f;
		float iconLoadInterval = 0.25f;
		int MaxNameLength = 25;
		Regex normalRegex = new Regex(@"^[A-Za-z0-9 _\.\,\-\&\']*$");
		/// <summary>
		/// Regex alternation, and every match (direction marks and curly double quotes) is deleted
		/// from entry names.
		/// </summary>
		string stripQuotes = "\u200E|“|”|\u202A|\u202C";

		LeaderboardProviderModel parent;

		public Leaderboard Leaderboard { get; private set; }
		public UILeaderboard Context { get; private set; }

		public LeaderboardsViewModel ViewModel { get; private set; }

		public void Init(LeaderboardProviderModel parent)
		{
			this.parent = parent;
			ViewModel = parent.ViewModel;

			Leaderboard = parent.Provider.GetLeaderboard(Id);
			Leaderboard.Changed += OnLeaderboardChanged;

			Context = parent.Context.Lookup(Id);
			Context.Model = this;
			Context.Name = Name.ToLower();
		}

		public void Select()
		{
			parent.Select(this);
		}

		void OnLeaderboardChanged(Leaderboard leaderboard)
		{
			UpdateEntries();
		}

		void UpdateEntries()
		{
			if (Context == null)
				return;

			Context.Entries.Clear();

			float loadDelay = iconLoadDelay;

			foreach(LeaderboardEntry entry in Leaderboard.Entries)
			{
				string entryName = Regex.Replace(entry.Name, stripQuotes, string.Empty);
				// A 30-character name keeps its first 25 characters, trimmed, plus "...", so it is
				// at most 28 characters long.
				if (entryName.Length > MaxNameLength)
					entryName = entryName.Substring(0, MaxNameLength).Trim() + "...";

				var ui = new UILeaderboardEntry();
				ui.Name = entryName;
				ui.NameIsNormal = normalRegex.IsMatch(entryName);
				ui.Score = entry.Score;
				ui.Rank = entry.Rank;
				ui.Loading = true;

				if (entry.Icon.Texture != null)
					ui.Icon = entry.Icon.Texture;

				// The first icon waits 1.75 s, the second 2.0 s, and so on.
				loadDelay += iconLoadInterval;

				// StartCoroutine cannot run on an inactive object, so entries skipped here keep
				// Loading set to true.
				if (gameObject.activeInHierarchy)
					StartCoroutine(LoadEntryIcon(entry, ui, loadDelay));

				Context.Entries.Add(ui);

				if (Context.Entries.Count >= MaxEntries)
					break;
			}
		}

		IEnumerator LoadEntryIcon(LeaderboardEntry entry, UILeaderboardEntry ui, float delay)
		{
			yield return new WaitForSeconds(delay);

			yield return StartCoroutine(entry.Icon.Load());

			if (entry.Icon.Texture != null)
				ui.Icon = entry.Icon.Texture;

			ui.Loading = false;

			yield return null;
		}
	}

} //namespace
