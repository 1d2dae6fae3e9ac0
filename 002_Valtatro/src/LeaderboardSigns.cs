/*
 * Places a sign for each leaderboard entry above the player's score, at a track distance ahead
 * equal to the score gap. On game start it subscribes to leaderboard changes, asks for a refresh
 * and rebuilds a stack of upcoming entries. Each frame, UpdateSpawns spawns the top entry once its
 * position is within the visible window. After each spawn, the next sign is kept at least
 * MinimumInterval further along. Game reset unsubscribes and returns the spacing to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Leaderboards;

public class LeaderboardSigns : TrackSigns
{
	public int MaxSigns = 100;
    public float MinimumInterval = 150.0f;

    private float nextEntryZ;
    private Stack<LeaderboardEntry> upcoming = new Stack<LeaderboardEntry>();

    protected override void Start()
    {
        base.Start();
        Singleton<GameManager>.Instance.Game.OnGameStart += OnGameStart;
    }

	protected override void UpdateSpawns()
    {
        if (upcoming.Count == 0)
            return;

		// is this sign ready to be added to the track?
		LeaderboardEntry entry = upcoming.Peek();
        Vector3 p = GetTrackPositionForEntry(entry);
        if (p.z < nextEntryZ)
            return;

		if (IsSignVisible(p))
		{
			LeaderboardSign sign = Spawn(p) as LeaderboardSign;
			sign.Configure(entry);
			nextEntryZ = sign.TrackPosition.z + MinimumInterval;
			// Popped only after spawning, so an entry not yet in view stays on top and holds back
			// the rest.
			upcoming.Pop();
		}
	}

	protected override void GameReset()
	{
		base.GameReset();

		Singleton<LeaderboardManager>.Instance.Changed -= OnEntriesChanged;
		nextEntryZ = 0;
	}

    private void OnGameStart(GameState game)
    {
        Singleton<LeaderboardManager>.Instance.Changed += OnEntriesChanged;
        Singleton<LeaderboardManager>.Instance.Refresh();
        UpdateUpcoming();
    }

    private void OnEntriesChanged(LeaderboardManager source)
    {
        UpdateUpcoming();
    }

    private void UpdateUpcoming()
    {
        upcoming.Clear();

        int score = Singleton<GameManager>.Instance.Player.Score;
		List<LeaderboardEntry> entries = Singleton<LeaderboardManager>.Instance.Entries;

        // Entries are pushed in list order, so the last one pushed is popped first. The list is
        // capped at the MaxSigns entries nearest above the score.
        int skip = entries.FindAll(e => e.Score > score && e.CanPass).Count - MaxSigns;
        foreach (LeaderboardEntry entry in entries)
        {
            if (entry.Score > score && entry.CanPass && skip-- <= 0)
                upcoming.Push(entry);

            if (upcoming.Count >= MaxSigns)
                break;
        }
    }

	private Vector3 GetTrackPositionForEntry(LeaderboardEntry entry)
    {
        int score = Singleton<GameManager>.Instance.Player.Score;
        // Entries at or below the score get a gap of 0, placing them at the player's position.
        int deltaScore = Mathf.Max(0, entry.Score - score);

        float playerTrackZ = Singleton<GameManager>.Instance.Player.Controller.TrackPosition.z;
        // Spacing wins over score: 40 points above with the player at z 1000 gives 1040, but if
        // nextEntryZ is 1100 the sign goes at 1100.
        float trackZ = Mathf.Max(nextEntryZ, playerTrackZ + deltaScore);

        return new Vector3(0, 0, trackZ);
    }
}
