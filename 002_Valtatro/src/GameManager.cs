using UnityEngine;

/// <summary>
/// Root of a run: owns the GameState and the director, keeps the registered player and holds the
/// play-limit tuning. Game is created in Awake so that other Start methods can read it.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// Seconds since the last counted play after which the session play count starts over.
	/// </summary>
	public int SessionCooldownDuration = 600;
	public int SessionPlayLimit = 5;
	/// <summary>
	/// A run counts as a session play once the player has travelled this far.
	/// </summary>
	public float SessionDistanceThreshold = 200f;

	public GameState Game { get; private set; }
	public GameDirector Director { get; private set; }
	public PlayerState Player { get; private set; }

	void Awake()
	{
		// GameState finds Track, TrackController and CameraController by name, so it is created
		// here rather than in a field initializer.
		Game = new GameState();
		Director = new GameDirector();
	}

	void Start()
	{
		// Initialize uses CameraController and AchievementManager, which are set up in their own
		// Awake.
		Game.Initialize();
	}

	void Update()
	{
		// Eases Time.timeScale and the audio pitch.
		Game.Update();
	}

	public void RegisterPlayer(PlayerState player)
	{
		Player = player;
	}
}
