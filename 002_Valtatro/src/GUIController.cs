using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The GUI state machine. Every screen model follows OnStateChanged and shows itself in its own
/// state; Back returns to the state before the last SetState.
/// </summary>
public class GUIController : Singleton<GUIController>
{
	public enum GUIState
	{
		None,
		Title,
		Game,
		Paused,
		Countdown,
		Continue,
		GameOver,
		Bank,
		BankInGame,
		Stats,
		Achievements,
		Leaderboards,
		AltaLor,
		PowerUps,
		Characters,
		Settings,
		Credits,
		Dev
	}

	private const string ConfigSectionKey = "gui";
	private GUIConfig config = new GUIConfig();
	private Stack<GUIState> history = new Stack<GUIState>();

	public event GUIControllerEventHandler OnStateChanged;

	public event GUIControllerEventHandler OnConfigChanged;

	public GUIState CurrentState { get; private set; }

	public GUIConfig GUIConfig
	{
		get { return config; }
	}

	private void Start()
	{
		ReadConfigSection();
		Singleton<Config>.Instance.OnConfigChanged += OnGUIConfigChanged;
		StartCoroutine(ShowTitle());
	}

	/// <summary>
	/// The state left is kept, so Back can return to it.
	/// </summary>
	public void SetState(GUIState state)
	{
		history.Push(CurrentState);
		ChangeState(state);
	}

	public void Back()
	{
		ChangeState(history.Pop());
	}

	/// <summary>
	/// Waits one frame, so every screen model has run Start and follows OnStateChanged before the
	/// first state is set.
	/// </summary>
	private IEnumerator ShowTitle()
	{
		yield return null;
		SetState(GUIState.Title);
	}

	private void ChangeState(GUIState state)
	{
		CurrentState = state;
		if (OnStateChanged != null)
			OnStateChanged(this);
	}

	private void OnGUIConfigChanged()
	{
		ReadConfigSection();
	}

	private void ReadConfigSection()
	{
		Singleton<Config>.Instance.LoadSection(ConfigSectionKey, config);
		if (OnConfigChanged != null)
			OnConfigChanged(this);
	}
}
