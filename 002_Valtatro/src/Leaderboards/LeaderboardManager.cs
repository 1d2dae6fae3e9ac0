/*
 * Combines several leaderboard providers into one list. Awake gathers the LeaderboardProvider
 * components under this object and subscribes to their Changed events. It loads the saved
 * PlayerPasses and schedules a first Refresh. Whenever a provider changes, the provider entries
 * are merged, sorted and announced through Changed. A coroutine then loads leaderboard icons one
 * at a time while no game is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Leaderboards
{

    public delegate void LeaderboardManagerEvent(LeaderboardManager manager);

    public class LeaderboardManager : Singleton<LeaderboardManager>
    {

        // Public

        // In seconds
        public float IconPreloadStartDelay = 3.0f;
        public float IconPreloadInterval = 3.0f;


        // Public accessors

        public event LeaderboardManagerEvent Changed;

        public List<LeaderboardProvider> Providers
        {
            get;
            private set;
        }

        public PlayerPasses PlayerPasses
        {
            get;
            private set;
        }

        public List<LeaderboardEntry> Entries
        {
            get;
            private set;
        }


        // Awake

        void Awake()
        {
            Entries = new List<LeaderboardEntry>();

            LeaderboardProvider[] providerArray = GetComponentsInChildren<LeaderboardProvider>();
            Providers = new List<LeaderboardProvider>(providerArray);

            foreach (LeaderboardProvider provider in Providers)
            {
                // Every provider change rebuilds the merged list, so a change in any provider
                // reaches Changed listeners.
                provider.Changed += OnProviderChanged;
            }

            LoadPlayerPasses();

            // Refresh after a small delay
            Invoke("Refresh", 1.0f);

            // Coroutines cannot run on an inactive object, so if the manager is inactive at Awake,
            // icons are never preloaded.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(PreloadIcons());
            }
        }


        // Methods

        public LeaderboardProvider GetProvider(string id)
        {
            foreach (LeaderboardProvider provider in Providers)
            {
                if (provider.Id == id)
                {
                    return provider;
                }
            }

            // Returns null when no provider has the id, and returns the first match if ids repeat.
            return null;
        }

        public void Refresh()
        {
            foreach (LeaderboardProvider provider in Providers)
            {
                provider.Refresh();
            }
        }

        public void SubmitScore(int score)
        {
            foreach (LeaderboardProvider provider in Providers)
            {
                provider.SubmitScore(score);
            }
        }

        public void SavePlayerPasses()
        {
            PlayerPasses.Save();
        }

        public void ResetPlayerPasses()
        {
            PlayerPasses.Reset();
        }

        void LoadPlayerPasses()
        {
            PlayerPasses = new PlayerPasses();
            PlayerPasses.Load();
        }

        void OnProviderChanged(LeaderboardProvider provider)
        {
            UpdateEntries();
        }

        void UpdateEntries()
        {
            Entries.Clear();

            foreach (LeaderboardProvider provider in Providers)
            {
                Entries.AddRange(provider.Entries);
            }

            // Sorts with the default comparer of LeaderboardEntry, so the order comes from that
            // type.
            Entries.Sort();

            if (Changed != null)
            {
                Changed(this);
            }
        }

        IEnumerator PreloadIcons()
        {
            // Wait a longer delay at first
            yield return new WaitForSeconds(IconPreloadStartDelay);

            while (true)
            {
                // Find a leaderboard icon to load
                LeaderboardIcon icon = null;
                // Polls every half second until GetIconToPreload finds an icon, which yields
                // nothing while a game is active.
                while (icon == null)
                {
                    icon = GetIconToPreload();
                    yield return new WaitForSeconds(0.5f);
                }

                Debug.Log("Starting load - Current thread = " + System.Threading.Thread.CurrentThread.Name);

                // Load it
                yield return StartCoroutine(icon.Load());

                // Wait a bit before loading another icon
                yield return new WaitForSeconds(IconPreloadInterval);
            }
        }

        LeaderboardIcon GetIconToPreload()
        {
            if (Singleton<GameManager>.Instance.Game.Active)
            {
                return null;
            }

            int count = Entries.Count;
            // Scans from the end of the sorted list, so the last entry that can be passed and
            // whose icon can load is chosen first.
            for (int i = count - 1; i >= 0; --i)
            {
                LeaderboardEntry entry = Entries[i];
                LeaderboardIcon icon = entry.Icon;
                if (entry.CanPass && icon.CanLoad)
                {
                    return icon;
                }
            }

            return null;
        }

    }
}
