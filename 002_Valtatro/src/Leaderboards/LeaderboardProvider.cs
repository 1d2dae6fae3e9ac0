/*
 * Base component for a leaderboard source. Awake collects the child Leaderboard components.
 * UpdateEntries merges their entries into one sorted list and raises Changed, which
 * LeaderboardManager listens to. Subclasses override availability, connecting, refreshing and
 * score submission, and the base versions report unavailable and do nothing. Setting Connected
 * raises ConnectedChanged and refreshes on connect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Leaderboards
{
    public delegate void LeaderboardProviderEvent(LeaderboardProvider provider);

    public abstract class LeaderboardProvider : MonoBehaviour
    {

        // Public
        public string Id;
        public string Name;


        // Private
        private bool connected;


        // Public accessors

        public event LeaderboardProviderEvent ConnectedChanged;
        public event LeaderboardProviderEvent Changed;

        public bool Connected
        {
            get { return IsConnected(); }
            // Both sides go through virtual methods, so a subclass can change how connection state
            // is stored or read.
            protected set { SetConnected(value); }
        }

        public Leaderboard[] Leaderboards
        {
            get;
            private set;
        }

        public List<LeaderboardEntry> Entries
        {
            get;
            protected set;
        }


        // Awake

        protected virtual void Awake()
        {
            Entries = new List<LeaderboardEntry>();
            Leaderboards = GetComponentsInChildren<Leaderboard>();
        }


        // Methods

        public virtual bool IsAvailable()
        {
            return false;
        }

        public virtual bool ShowConnectButton()
        {
            return false;
        }

        public virtual void Connect()
        {
        }

        public Leaderboard GetLeaderboard(string id)
        {
            foreach (Leaderboard leaderboard in Leaderboards)
            {
                if (leaderboard.Id == id)
                {
                    return leaderboard;
                }
            }

            return null;
        }

        public virtual void Refresh()
        {
        }

        public virtual void SubmitScore(int score)
        {
        }

        protected virtual void SetConnected(bool value)
        {
            // Setting the same value again raises no event and starts no Refresh.
            if (connected == value)
            {
                return;
            }

            connected = value;

            if (ConnectedChanged != null)
            {
                ConnectedChanged(this);
            }

            // Becoming connected triggers Refresh right away. Disconnecting leaves the current
            // entries in place.
            if (connected)
            {
                Refresh();
            }
        }

        protected virtual bool IsConnected()
        {
            return connected;
        }

        /// <summary>
        /// Subclasses call this after their leaderboards refresh.
        /// </summary>
        protected void UpdateEntries()
        {
            Entries.Clear();

            foreach (Leaderboard leaderboard in Leaderboards)
            {
                Entries.AddRange(leaderboard.Entries);
            }

            Entries.Sort();

            if (Changed != null)
            {
                Changed(this);
            }
        }

        protected List<string> GetUniqueProviderIds()
        {
            // Iterate over all leaderboards from this provider
            Dictionary<string, Leaderboard> leaderboardMap = new Dictionary<string, Leaderboard>();
            foreach (Leaderboard leaderboard in Leaderboards)
            {
                // Keeps the first leaderboard seen for each ProviderId. Two leaderboards sharing
                // "A" yield a single "A".
                if (leaderboardMap.ContainsKey(leaderboard.ProviderId) == false)
                {
                    leaderboardMap.Add(leaderboard.ProviderId, leaderboard);
                }
            }

            return new List<string>(leaderboardMap.Keys);
        }

    }
}
