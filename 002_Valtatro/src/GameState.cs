/*
 * Drives a single run through its lifecycle and exposes values derived from it. Initialize sets up
 * the menu camera and achievement callbacks. Start resets every manager, spawns the character and
 * logs analytics. GameOver only opens the continue screen, after which Continue resumes the run or
 * End records scores, stats and analytics. Stop returns to the menu. Pauses are timed on the wall
 * clock so PlayTime can subtract them, separately from Time.timeScale, which Update eases toward
 * targets set by SetTimeScale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GameState : UnityEngine.Object
{
	public event GameStateEventHandler OnStateChanged;
	public event GameStateEventHandler OnGameStart;
	public event GameStateEventHandler OnGameOver;
	public event GameStateEventHandler OnGameReset;
	
	public DateTime StartTime;
	
	public bool Started { get; private set; }
	
	private bool _paused;
	/// <summary>
	/// Pause spans are timed only while a run is started. For example, pausing at 10:00:00 and
	/// resuming at 10:00:30 adds 30 s to PausedTime. A repeated identical value is ignored, so
	/// pauseStart is not overwritten.
	/// </summary>
	public bool Paused
	{ 
		get
		{ return _paused; }
		set
		{ 
			// Ignore if paused state isn't changing
			if (_paused == value)
				return;
			
			_paused = value;
			
			// Ignore if game isn't currently started
			if (!Started)
				return;
			
			// Add to total paused time
			if (value)
				pauseStart = DateTime.Now;
			else
				PausedTime += (DateTime.Now - pauseStart);
		}
	}
	
    public bool Active 
	{ 
		get
		{ return Started && !Paused; }
	}
	
	/// <summary>
	/// The lives cost of the next continue: 1 for the first continue, 2 for the second, and so on.
	/// </summary>
	public int ContinueCost
	{
		get
		{ return continues + 1; }
	}
	
	/// <summary>
	/// Total lives paid for continues so far, 1 + 2 + ... + continues. After three continues this
	/// is 6.
	/// </summary>
	public int LivesSpent
	{
		get
		{
		    // Calculate sum of a series of continue costs that can be spent per run
			int sum = 0;
			for (int i=0; i<continues; i++)
				sum += (i + 1);
			return sum;
		}
	}
	
	public Dictionary<string, PlayerAchievement> Achievements { get; private set; }
	
	public bool NewHighScore
	{
		get
		{ 
			PlayerState player = GameManager.Instance.Player;
			Account account = AccountManager.Instance.Account;
			return (player.Score > account.HighScore);
		}
	}
	
	public bool FTU
	{
        get
		{ return AccountManager.Instance.Account.FTU && 
			   SettingsManager.Instance.Settings.TutorialActive;}
	}
	
	/// <summary>
	/// Reading this property has a side effect: once TimeSinceLastPlay reaches the cooldown
	/// duration, the account's session plays are reset. CooldownTimeRemaining and CooldownProgress
	/// can therefore trigger that reset too.
	/// </summary>
	public bool CoolingDown
	{
        get
		{               
			Account account = AccountManager.Instance.Account;
			
			// Paying users always play
			if (account.UnlimitedPlays)
				return false;

			// Reset session plays once the cooldown has elapsed
			if (account.TimeSinceLastPlay >= GameManager.Instance.SessionCooldownDuration)
				account.ResetSessionPlays();

			// We've hit the session play limit, cool down
			return (account.SessionPlays >= GameManager.Instance.SessionPlayLimit);
		}
	}
	
	public int CooldownTimeRemaining
	{
        get
		{    
			// Ignore if we're not cooling down
			if (!CoolingDown)
				return 0;

			Account account = AccountManager.Instance.Account;
			int duration = GameManager.Instance.SessionCooldownDuration;
			// With a cooldown of 600 and 450 elapsed this returns 150, and the result never drops
			// below zero.
			return Mathf.Max(0, duration - account.TimeSinceLastPlay);
		}
	}
	
	public float CooldownProgress
	{
        get
		{              
			float totalDuration = GameManager.Instance.SessionCooldownDuration;
			// The int remaining time is divided by a float, so the result is fractional: 150 of
			// 600 gives 1 - 0.25 = 0.75. When not cooling down, the remaining time is 0 and
			// progress is 1.
			return (1.0f - Mathf.Clamp(CooldownTimeRemaining / totalDuration, 0.0f, 1.0f));
		}
	}
	
	public bool ShowStorePrompt
	{
        get
		{               
			Account account = AccountManager.Instance.Account;
			
			// Don't show store prompt if we're not due it
			if (!account.IsDueForStorePrompt)
                return false;

			// Show if there are upgradable power-ups to sell 
			return PowerUpManager.Instance.PlayerPowerUps.HasUpgradeable;
		}
	}
		
	public TimeSpan PausedTime { get; private set; }

	/// <summary>
	/// A StartTime of zero ticks means no run has started. For example, with a start at 10:00:00,
	/// 30 s of earlier pauses, and the current time 10:05:00 while paused since 10:04:50, the
	/// result is 5:00 - 0:30 - 0:10 = 4:20.
	/// </summary>
	public TimeSpan PlayTime
	{
		get
		{                
			// Ignore if timer hasn't started
			if (StartTime.Ticks == 0)
				return new TimeSpan(0);
			
			// Don't include paused time, nor the pause going on
			return DateTime.Now - StartTime - PausedTime - (Paused && Started ? DateTime.Now - pauseStart : TimeSpan.Zero);
		}
	}
	
	public GameState()
	{
        // The Track, TrackController and CameraController objects must already exist in the scene
        // when the state is constructed.
        track = GameObject.Find("Track").GetComponent<Track>();
        trackController = GameObject.Find("TrackController").GetComponent<TrackController>();
        trackCamera = GameObject.Find("CameraController").GetComponent<CameraFollowTrack>();
		
		// Hashes by id -> PlayerAchievement
		Achievements = new Dictionary<string, PlayerAchievement>(); 
	}
	
	public void Initialize()
	{
		// Setup time scale
		timeScale = 1.0f;
		oldTimeScale = 1.0f;
		newTimeScale = 1.0f;
		
		CameraController.Instance.SetMode(CameraMode.FollowTrack);
        track.Target = CameraController.Instance.FollowTrack;
		
		// These subscriptions are added on every call, so running Initialize twice would deliver
		// each callback twice.
		AchievementManager.Instance.PlayerAchievements.OnAchievementProgress += OnAchievementProgress;
		AchievementManager.Instance.PlayerAchievements.OnAchievementComplete += OnAchievementComplete;
		
		StateChanged();
	}
	
	public void Update()
	{
		// Update time scale
		UpdateTimeScale();
	}
	
	public void Start()
	{
		Started = true;
		StartTime = DateTime.Now;
		// Started is already true at this point, so clearing a pending pause adds its span to
		// PausedTime. The next line then zeroes PausedTime to discard it.
		Paused = false;
		PausedTime = TimeSpan.Zero;
		Time.timeScale = 1.0f;
		
		// Must run before CreateGameCharacter, because Reset destroys any Player child named
		// GameCharacter, and that would include the new one.
		Reset();
		
		CreateGameCharacter();
		
        track.Target = GameManager.Instance.Player.Controller;
		
		CameraController.Instance.SetMode(CameraMode.FollowPlayer);
		
		// Log analytics event
		GameStartEvent gameStartEvent = new GameStartEvent();
		AnalyticsManager.Instance.LogEvent(gameStartEvent, false);
		
		MusicManager.Instance.PlayTrack("GameMusic", true);
		
		GameStarted();
		StateChanged();
	}
	
	public void Stop()
	{
		Started = false;
		Paused = false;
		Time.timeScale = 1.0f;

		// Reset to normal time
		SetTimeScale(1.0f, 0.0f);
		AudioManager.Instance.SetPitch(1.0f);
		
		// UpdateTutorial reads TutorialManager.JustCompleted, so it has to run before Reset calls
		// TutorialManager.ResetState.
		UpdateTutorial();
		SaveAchievements();
		
		Reset();
		
		track.Target = this.trackCamera;
		CameraController.Instance.SetMode(CameraMode.FollowTrack);
		
		MusicManager.Instance.PlayTrack("MenuMusic", true);
		
		StateChanged();
	}
	
	public void Pause()
	{
		Paused = true;
		Time.timeScale = 0.0f;
		
		StateChanged();
	}
	
	public void Resume()
	{
		Paused = false;
		Time.timeScale = 1.0f;
		
		StateChanged();
	}

	/// <summary>
	/// Eases from the current eased value rather than the last target, so changing the target
	/// mid-transition causes no jump. Timing uses realtimeSinceStartup, which Time.timeScale does
	/// not slow down.
	/// </summary>
	public void SetTimeScale(float scale, float duration=1.0f)
	{
		oldTimeScale = timeScale;
		newTimeScale = scale;
		timeScaleStartTime = Time.realtimeSinceStartup;
		timeScaleDuration = duration;
	}
	
	/// <summary>
	/// Does not end the run. Outside the tutorial it switches the GUI to the continue screen and
	/// removes the cop. Inside the tutorial it restarts the run at once.
	/// </summary>
	public void GameOver()
	{
		if (TutorialManager.Instance.Active)
		{
			Start();
			return;
		}
		
		// Show continue or game over screen
		GUIController.Instance.SetState(GUIController.GUIState.Continue);
		
		// Remove cop if present
		CopManager.Instance.RemoveCop();
	}
	
	/// <summary>
	/// The LivesSpent parameter hides the property with the same name, so the analytics event
	/// receives the argument. continues++ then raises ContinueCost and the LivesSpent total.
	/// </summary>
	public void Continue(int LivesSpent)
	{
		Started = true;
		Paused = false;
		Time.timeScale = 1.0f;
		continues++;
		
		trackController.Continue();
		track.Target = GameManager.Instance.Player.Controller;
		
		// Log analytics event
		GameContinueEvent gameContinueEvent = new GameContinueEvent();
		gameContinueEvent.LayoutData = trackController.GetOldestLayoutData();
		gameContinueEvent.LivesSpent = LivesSpent;
		AnalyticsManager.Instance.LogEvent(gameContinueEvent, false);
		
		StateChanged();
	}
	
	public void End()
	{
		// Trigger game over event
		if (OnGameOver != null)
			OnGameOver(this);
		
		PlayerState player = GameManager.Instance.Player;
		
		// Notify of high score if beaten by player
		if (NewHighScore)
		{
			AchievementManager.Instance.CompleteAchievement("newHighScore");
			ReviewManager.Instance.AskForReview(true);
			SendNewHighScoreAnalyticsEvent();
		}
		
		// Submit leaderboard score
		Leaderboards.LeaderboardManager.Instance.SubmitScore(player.Score);
			
		// Register distance to all tiers of distance achievements
		int roundedDistance = Mathf.RoundToInt(player.DistanceTravelled);
		AchievementManager.Instance.AddGroupProgress("distance", roundedDistance);
		
		UpdateTutorial();
		SaveAchievements();

		// Store leaderboard playthrough
		Leaderboards.LeaderboardManager.Instance.SavePlayerPasses();
		
		// Record session play
		if (player.DistanceTravelled >= GameManager.Instance.SessionDistanceThreshold)
			AccountManager.Instance.Account.AddSessionPlay();
		
		// Save player stats
		StatManager.Instance.Add("plays", 1); // # of play sessions
		StatManager.Instance.Add("distance", player.DistanceTravelled);
		StatManager.Instance.Maximize("bestDistance", player.DistanceTravelled);
		StatManager.Instance.SavePlayerStats();
		
		// Reset power-up effects
		player.ResetPowerUps();
		
		SendGameOverAnalyticsEvent();
		SendPerformanceAnalyticsEvent();
		
		MusicManager.Instance.PlayTrack("MenuMusic", true);
		
		StateChanged();
	}
	
	/// <summary>
	/// Shared by Start and Stop. OnGameReset subscribers run before any manager is reset;
	/// afterwards continues and the achievement cache are cleared and the spawned character is
	/// destroyed.
	/// </summary>
	public void Reset()
	{
		if (OnGameReset != null)
			OnGameReset(this);
		
		// Reset state of game data
		TutorialManager.Instance.ResetState();
		GameManager.Instance.Player.ResetState();
		GameManager.Instance.Director.ResetState();
		CopManager.Instance.ResetState();
		ThemeManager.Instance.ResetState();
		CameraController.Instance.ResetState();
		NotificationController.Instance.ResetState();
		
		SwipeInput swipeInput = GameObject.Find("SwipeInput").GetComponent<SwipeInput>();
		swipeInput.ResetState();
		
		continues = 0;
		Achievements.Clear();
		
        // Reset state of track
        trackController.ResetState();

		RemoveGameCharacter();
	}

    /// <summary>
    /// Progress is cached only for achievements that show a progress notification and are marked
    /// SaveProgress. Completed achievements are always cached.
    /// </summary>
    private void OnAchievementProgress(PlayerAchievement achievement)
	{
		if (!achievement.ShowProgressNotification)
			return;
		
		// Save progress of cached achievement if needed
		if (achievement.Achievement.SaveProgress)
			AddAchievement(achievement);
	}
	
	private void OnAchievementComplete(PlayerAchievement achievement)
	{
		AddAchievement(achievement);
	}
	
	// Smoothly transitions between different time scales
	private void UpdateTimeScale()
	{		
		float now = Time.realtimeSinceStartup;
		float difference = (now - timeScaleStartTime);
		
		// We've reached our new time scale
		if (difference > timeScaleDuration)
		{
			timeScale = newTimeScale;
		}
		// Transition to new time scale
		else
		{
			float step = (difference / timeScaleDuration);
			// The ease is linear. For example, going from 1.0 to 0.5 over 1 s, at 0.4 s in, gives
			// Lerp(1, 0.5, 0.4) = 0.8. Once the duration has passed, the target value is set
			// exactly.
			timeScale = Mathf.Lerp(oldTimeScale, newTimeScale, step);
		}
		
		// Don't update game and audio time scales if paused
		if (!Paused)
		{
			Time.timeScale = timeScale;
			AudioManager.Instance.SetPitch(timeScale);
		}
	}
	
	private void UpdateTutorial()
	{
		// Disable tutorial if it's just beat
		if (TutorialManager.Instance.JustCompleted)
		{
			Settings settings = SettingsManager.Instance.Settings;
			settings.TutorialActive = false;
			settings.Save();	
		}
		
		// The tutorial setting is switched off only on the run that completed it, but the tutorial
		// is rewound to its start on every call.
		TutorialManager.Instance.ResetToStart();
	}
	
	private void AddAchievement(PlayerAchievement achievement)
	{
		string achievementId = achievement.Id;
		
		// Keeps one entry per id, replacing any earlier entry with achievement.Clone() rather than
		// storing the live object.
		if (this.Achievements.ContainsKey(achievementId))
			this.Achievements.Remove(achievementId);

		this.Achievements.Add(achievementId, achievement.Clone());
	}
	
	private void SaveAchievements()
	{
		AchievementManager.Instance.SavePlayerAchievements();
		CharacterManager.Instance.UnlockAchievementCharacters();
	}
	
	private void CreateGameCharacter()
	{
		Character playerCharacter = CharacterManager.Instance.GetCurrentCharacter();
		GameObject instance = (GameObject)Instantiate(playerCharacter.GameCharacter);
		GameObject player = GameObject.Find("Player");
		
		instance.transform.parent = player.transform;
		// RemoveGameCharacter finds the character by this name under Player.
		instance.name = "GameCharacter";
		
		Player playerController = instance.GetComponent<Player>();
		playerController.Initialize();
	}
	
	private void RemoveGameCharacter()
	{
		GameObject player = GameObject.Find("Player");
		Transform gameCharacter = player.transform.Find("GameCharacter");
		if (gameCharacter != null)
			Destroy(gameCharacter.gameObject);
	}
	
	private void SendNewHighScoreAnalyticsEvent()
	{
		NewHighScoreEvent newHighScoreEvent = new NewHighScoreEvent();
		newHighScoreEvent.NewHighScore = GameManager.Instance.Player.Score;
		newHighScoreEvent.OldHighScore = AccountManager.Instance.Account.HighScore;
		AnalyticsManager.Instance.LogEvent(newHighScoreEvent, false);
	}
	
	private void SendGameOverAnalyticsEvent()
	{
		// Log game over event
		LayoutData layoutData = trackController.GetOldestLayoutData();
		GameOverEvent gameOverEvent = new GameOverEvent();
		gameOverEvent.Layout = (layoutData.Name != null) ? layoutData.Name : "Not Found";
		gameOverEvent.LivesSpent = LivesSpent;
		AnalyticsManager.Instance.LogEvent(gameOverEvent, false);
	}
	
	private void SendPerformanceAnalyticsEvent()
	{
		// Log performance event
		PerformanceEvent performanceEvent = new PerformanceEvent();
		AnalyticsManager.Instance.LogEvent(performanceEvent, false);
	}
	
	private void GameStarted()
	{
		// Trigger game start event
		if (OnGameStart != null)
			OnGameStart(this);
	}
	
	private void StateChanged()
	{
		if (OnStateChanged != null)
			OnStateChanged(this);
	}

	private Track track;
	private TrackController trackController;
	
	private CameraFollowTrack trackCamera;
	
	/// <summary>
	/// Continues taken during this run. Reset zeroes it and Continue increments it, and
	/// ContinueCost and LivesSpent are both derived from it.
	/// </summary>
	private int continues;
	
	private float timeScale;
	private float oldTimeScale;
	private float newTimeScale;
	private float timeScaleStartTime;
	private float timeScaleDuration;
	private DateTime pauseStart;
}
