/*
 * A scene object holding one leaderboard's query settings and its entries; assigning Entries
 * notifies Changed subscribers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Leaderboards
{
	public delegate void LeaderboardEvent(Leaderboard leaderboard);

	public class Leaderboard : MonoBehaviour
	{
		public event LeaderboardEvent Changed;
		
		public string Id;
		public string ProviderId;
		public TimeScope TimeScope;
		public bool Social;
		public bool PersonalWindow;

		/// <summary>
		/// Only assigning a new list raises Changed; editing the returned list in place does not.
		/// </summary>
		List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
		public List<LeaderboardEntry> Entries 
		{
			get
			{
				return entries;
			}
			set
			{
				entries = value;
				SignalChanged();
			}
		}

		private void SignalChanged()
		{
			if (Changed != null)
				Changed(this);
		}
	}
}
