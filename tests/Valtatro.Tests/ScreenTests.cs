/*
 * Checks the Game scene's screens through the host's text commands. Click sends a command and
 * insists the host echoes it, Now reads the GUI state, and Shown finds a view's data context among
 * the views the host reports. Tests reach each screen the way the game does, through title menus,
 * runs, pause, the continue countdown after a crash, and game over. They assert both the state
 * reached and the values the views expose. Crash splats the rider and waits for the continue
 * screen, so the continue and game over tests start from there.
 */
using System;
using System.Linq;
using EZData;
using UnityEngine;
using Xunit;
using AccountUI = Valtatro.Dalsarex.GUI.AccountUI;
using AchievementsUI = Valtatro.Dalsarex.GUI.AchievementsUI;
using BankUI = Valtatro.Dalsarex.GUI.BankUI;
using CharactersUI = Valtatro.Dalsarex.GUI.CharactersUI;
using ContinueUI = Valtatro.Dalsarex.GUI.ContinueUI;
using CountdownUI = Valtatro.Dalsarex.GUI.CountdownUI;
using GameOverUI = Valtatro.Dalsarex.GUI.GameOverUI;
using GameUI = Valtatro.Dalsarex.GUI.GameUI;
using PausedUI = Valtatro.Dalsarex.GUI.PausedUI;
using PowerUpsUI = Valtatro.Dalsarex.GUI.PowerUpsUI;
using SettingsUI = Valtatro.Dalsarex.GUI.SettingsUI;
using StatsUI = Valtatro.Dalsarex.GUI.StatsUI;
using State = GUIController.GUIState;
using TitleUI = Valtatro.Dalsarex.GUI.TitleUI;

namespace Valtatro.Tests
{
	/// <summary>
	/// The screens of the Game scene: each opens from where the game leads to it, shows its values
	/// and acts on its commands, as the host clicks them.
	/// </summary>
	public class ScreenTests : Play
	{
		[Theory]
		[InlineData("ShowCharacters", State.Characters, typeof(CharactersUI.Root))]
		[InlineData("ShowPowerUps", State.PowerUps, typeof(PowerUpsUI.Root))]
		[InlineData("ShowAchievements", State.Achievements, typeof(AchievementsUI.Root))]
		[InlineData("ShowSettings", State.Settings, typeof(SettingsUI.Root))]
		public void TitleCommandsOpenTheirScreenAndBackReturnsToTheTitle(string command, State state, Type root)
		{
			StartGame();
			// The title view shows on load. The command's view replaces it, and Back hides that
			// view and brings the title back.
			Assert.Contains("view " + typeof(TitleUI.Root).FullName, Do("screen"));
			Click(command);
			Assert.Equal(state, Now);
			string screen = Do("screen");
			Assert.Contains("view " + root.FullName, screen);
			Assert.DoesNotContain(typeof(TitleUI.Root).FullName, screen);
			Click("Back");
			Assert.Equal(State.Title, Now);
			Assert.NotNull(Shown<TitleUI.Root>());
			Assert.Null(Shown(root));
		}

		[Fact]
		public void PlayLeapsIntoARunUnlessTheBoardIsCharging()
		{
			StartGame();
			Account account = AccountManager.Instance.Account;
			// Session plays filled up to SessionPlayLimit keep Play from starting a run; two
			// seconds later the state is still Title.
			for (int i = 0; i < GameManager.Instance.SessionPlayLimit; i++)
				account.AddSessionPlay();
			Click("Play");
			Engine.Wait(2.0f);
			Assert.Equal(State.Title, Now);
			Assert.False(GameManager.Instance.Game.Started);

			// Once the plays are reset, a run starts, and of these views only the HUD remains.
			account.ResetSessionPlays();
			StartRun();
			Assert.Equal(State.Game, Now);
			Assert.NotNull(Shown<GameUI.Root>());
			Assert.Null(Shown<TitleUI.Root>());
			Assert.Null(Shown<AccountUI.Root>());
		}

		// Issue 14: a second Play during the leap, or Play while the first-play leap is due, starts
		// no second run.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PlayStartsOneRunPerLeap(bool firstPlay)
		{
			StartGame(firstPlay);
			// The second click lands 0.5 s into the leap. With or without firstPlay, game_start
			// must be logged exactly once, checked 3 s after the run begins.
			Click("Play");
			Engine.Wait(0.5f);
			Click("Play");
			Until(() => GameManager.Instance.Game.Started, 5);
			Engine.Wait(3);
			Assert.Single(FlurryAndroid.Events, e => e.Name == "game_start");
		}

		[Fact]
		public void AccountHeaderFollowsTheAccountAndTogglesTheBank()
		{
			StartGame();
			Account account = AccountManager.Instance.Account;
			AccountUI.Root header = Shown<AccountUI.Root>();
			// The header mirrors the account: Lives matches, and added coins appear in the screen
			// output.
			Assert.Equal(account.Lives, header.Lives);
			account.AddCoins(250);
			Assert.Contains("Coins = 250", Do("screen"));

			Click("ToggleBank");
			Assert.Equal(State.Bank, Now);
			Assert.NotNull(Shown<BankUI.Root>());
			Click("ToggleBank");
			Assert.Equal(State.Title, Now);
			Assert.Null(Shown<BankUI.Root>());

			StartRun();
			// During a run the lives toggle is not visible, so the host refuses it. Once paused,
			// it flips between Paused and the in-game bank.
			Assert.StartsWith("no visible command", Do("click ToggleLives"));
			Click("Pause");
			Click("ToggleLives");
			Assert.Equal(State.BankInGame, Now);
			Assert.NotNull(Shown<BankUI.Root>());
			Click("ToggleLives");
			Assert.Equal(State.Paused, Now);
		}

		[Fact]
		public void PausedStopsTimeTogglesMusicAndQuitsToTheTitle()
		{
			StartGame();
			StartRun();
			Click("Pause");
			Assert.Equal(State.Paused, Now);
			// Pause stops time and hides the HUD. The music toggle changes both the paused
			// screen's value and the saved setting.
			Assert.Equal(0.0f, Time.timeScale);
			Assert.Null(Shown<GameUI.Root>());
			Click("ToggleMusic");
			Assert.True(Shown<PausedUI.Root>().MusicMute);
			Assert.True(SettingsManager.Instance.Settings.MusicMute);

			// Quitting to the title ends the run and restores normal time.
			Click("ShowTitle");
			Assert.Equal(State.Title, Now);
			Assert.False(GameManager.Instance.Game.Started);
			Assert.Equal(1.0f, Time.timeScale);
		}

		[Fact]
		public void ResumeAfterACrashGoesStraightBackWithoutACountdown()
		{
			StartGame();
			StartRun();
			// The rider is already dead when paused, so Resume returns straight to Game at full
			// time without a countdown, and the crash still leads to Continue.
			GameManager.Instance.Player.Controller.Crash(PlayerController.CrashType.Splat);
			Click("Pause");
			Click("Resume");
			Assert.Equal(State.Game, Now);
			Assert.Equal(1.0f, Time.timeScale);
			Until(() => Now == State.Continue, 3.0f);
		}

		[Fact]
		public void BackKeyMovesEachRunScreenOn()
		{
			StartGame();
			StartRun();
			// Back from Game pauses, back from Paused starts the countdown, and back from the
			// countdown pauses again.
			Do("back");
			Assert.Equal(State.Paused, Now);
			Do("back");
			Assert.Equal(State.Countdown, Now);
			Do("back");
			Assert.Equal(State.Paused, Now);

			Click("Resume");
			Until(() => Now == State.Game, 4.0f);
			// On Continue, back ends the run in game over; back again goes to the title with no
			// run started.
			Crash();
			Do("back");
			Assert.Equal(State.GameOver, Now);
			Do("back");
			Assert.Equal(State.Title, Now);
			Assert.False(GameManager.Instance.Game.Started);
		}

		[Fact]
		public void ContinueSpendsLivesToRideOnOrEndsTheRun()
		{
			StartGame();
			StartRun();
			Account account = AccountManager.Instance.Account;
			int lives = account.Lives;
			Crash();
			ContinueUI.Root screen = Shown<ContinueUI.Root>();
			// The first continue costs 1 life, and its countdown starts at 9.
			Assert.Equal(1, screen.Lives);
			Assert.Equal(9, screen.Count);
			Assert.Equal("Your score so far is " + GameManager.Instance.Player.Score + ".\nUse 1 life to continue?", screen.Message);

			// Continuing returns to Game, spends the life and counts a revive. Once the camera
			// follows the rider again, the run goes on past the crash.
			Click("ContinueGame");
			Assert.Equal(State.Game, Now);
			Assert.Equal(lives - 1, account.Lives);
			PlayerState player = GameManager.Instance.Player;
			float z = player.TrackPosition.z;
			Until(() => !player.Dead, 3.0f);
			Assert.Equal(1, StatManager.Instance.GetPlayerStat("revives").Value);
			Until(() => CameraController.Instance.Mode == CameraMode.FollowPlayer, 1);
			Engine.Wait(1.5f);
			Assert.True(player.TrackPosition.z > z + 20, "the run goes on");

			Crash();
			// The second crash raises the price to 2 lives. EndGame spends nothing, so the account
			// stays one life down.
			Assert.Equal(2, screen.Lives);
			Assert.Contains("Use 2 lives to continue?", screen.Message);
			Click("EndGame");
			Assert.Equal(State.GameOver, Now);
			Assert.NotNull(Shown<GameOverUI.Root>());
			Assert.Equal(lives - 1, account.Lives);
		}

		// Issue 16: each row's clip shows it and ends in its AnimationComplete, which moves the
		// list on to the next row.
		[Fact]
		public void GameOverAchievementRowsAnimateOneAfterAnother()
		{
			StartGame();
			StartRun();
			// Three achievements completed during the run give three rows on the game over screen.
			foreach (string id in new[] { "bigAir1", "city1", "newHighScore" })
				AchievementManager.Instance.CompleteAchievement(id);
			Crash();
			Click("EndGame");
			Collection<AchievementsUI.AchievementContext> rows = Shown<GameOverUI.Root>().Achievements;
			Assert.Equal(3, rows.Count);
			// Up to 8 s are allowed for every row to become visible and finish its clip; each row
			// must hand on to the next.
			Until(() => Enumerable.Range(0, 3).All(i => rows.GetItem(i).Visible && rows.GetItem(i).AnimationComplete), 8);
		}

		[Fact]
		public void ContinueCountdownRunsOutIntoGameOver()
		{
			StartGame();
			StartRun();
			Crash();
			// The count falls from 9 to 1 within 9 s, and the next tick ends in game over.
			Until(() => Shown<ContinueUI.Root>().Count == 1, 9.0f);
			Until(() => Now == State.GameOver, 1.1f);
		}

		[Theory]
		[InlineData("Yes", State.BankInGame)]
		[InlineData("No", State.GameOver)]
		public void ContinueWithoutLivesOffersTheBank(string answer, State state)
		{
			StartGame();
			StartRun();
			Account account = AccountManager.Instance.Account;
			// With every life removed, ContinueGame opens the more-lives alert instead of
			// continuing.
			account.RemoveLives(account.Lives);
			Crash();
			Click("ContinueGame");
			Alert.Root alert = Shown<Alert.Root>();
			Assert.Equal("Get More Lives?", alert.Title);
			Assert.StartsWith("You need 1 life ", alert.Message);
			Assert.True(Shown<ContinueUI.Root>().DialogVisible);
			// While the alert is open the countdown cannot run out; 9.5 s later the state is still
			// Continue.
			Engine.Wait(9.5f);
			Assert.Equal(State.Continue, Now);

			// Either answer closes the alert. Yes leads to the in-game bank, and No lets the
			// countdown end in game over within 10 s.
			Click(answer);
			Assert.Null(DialogManager.Dialog);
			Assert.Null(Shown<Alert.Root>());
			Engine.Wait(10.0f);
			Assert.Equal(state, Now);
		}

		[Theory]
		[InlineData("PlayAgain", false, State.Game, true)]
		[InlineData("Home", false, State.Title, false)]
		[InlineData("PlayAgain", true, State.Title, false)]
		public void GameOverPlaysAgainOrGoesHome(string command, bool storePromptDue, State state, bool started)
		{
			StartGame();
			StartRun();
			Crash();
			Click("EndGame");
			Account account = AccountManager.Instance.Account;
			// Once a store prompt is due, PlayAgain goes to the title without a run. Every case
			// leaves a living player and no dialog.
			while (storePromptDue && !account.IsDueForStorePrompt)
				account.AddSessionPlay();
			Click(command);
			Assert.Equal(state, Now);
			Assert.Equal(started, GameManager.Instance.Game.Started);
			Assert.False(GameManager.Instance.Player.Dead);
			Assert.Null(DialogManager.Dialog);
		}

		// Issue 18: the stats in SortIndex order, with the values the run changed.
		[Fact]
		public void StatsListTheValuesOfARun()
		{
			StartGame();
			StartRun();
			Until(() => !GameManager.Instance.Player.Controller.Dropping, 1);
			// One jump after the drop-in makes the Jumps row read 1, read after quitting the run.
			Do("swipe up");
			Click("Pause");
			Click("ShowTitle");
			Click("ShowAchievements");
			Click("ShowStats");
			Collection<StatsUI.StatContext> rows = Shown<StatsUI.Root>().Stats;
			// Row names must be the manager's stats sorted by SortIndex, in that order.
			Assert.Equal(StatManager.Instance.Stats.OrderBy(s => s.SortIndex).Select(s => s.Name), Enumerable.Range(0, rows.Count).Select(i => rows.GetItem(i).Name));
			StatsUI.StatContext jumps = Enumerable.Range(0, rows.Count).Select(i => rows.GetItem(i)).Single(r => r.Name == "Jumps");
			Assert.Equal(1, jumps.Value);
			Click("Back");
			Assert.Equal(State.Achievements, Now);
		}

		// Issue 18: each Dev reset empties what it names, and the Stats and Achievements screens
		// show it.
		[Fact]
		public void DevResetsStatsAchievementsAndPasses()
		{
			StartGame();
			// Sets a stat, an achievement and a leaderboard pass, so each Dev reset has something
			// to empty.
			StatManager.Instance.Add("jumps", 2);
			AchievementManager.Instance.CompleteAchievement("bigAir1");
			Leaderboards.PlayerPasses passes = Leaderboards.LeaderboardManager.Instance.PlayerPasses;
			Leaderboards.LeaderboardEntry sam = new Leaderboards.LeaderboardEntry { Id = "sam" };
			passes.Pass(sam);
			Click("ShowSettings");
			Click("ShowDev");
			Click("ResetStats");
			Click("ResetAchievements");
			Click("ResetPasses");
			Assert.False(passes.HasPassed(sam));
			Click("Back");
			Click("Back");
			Click("ShowAchievements");
			Collection<AchievementsUI.AchievementContext> achievements = Shown<AchievementsUI.Root>().Achievements;
			Assert.Equal("0/1", Enumerable.Range(0, achievements.Count).Select(i => achievements.GetItem(i)).Single(a => a.Id == "bigAir1").ProgressDescription);
			Click("ShowStats");
			Collection<StatsUI.StatContext> stats = Shown<StatsUI.Root>().Stats;
			Assert.All(Enumerable.Range(0, stats.Count), i => Assert.Equal(0, stats.GetItem(i).Value));
		}

		[Fact]
		public void QualityDialogAppliesTheChosenLevelOnlyOnOk()
		{
			StartGame();
			Quality.QualityManager quality = Quality.QualityManager.Instance;
			Quality.Level level = quality.CurrentLevel;
			Click("ShowSettings");
			// Medium is both the starting and the recommended level.
			Assert.Equal("Medium", Shown<SettingsUI.Root>().Quality);
			Click("SelectQualityLevel");
			// The open dialog covers the screen (issue 17).
			Assert.StartsWith("no visible command", Do("click SelectQualityLevel"));
			Dialogs.Quality.Root dialog = Shown<Dialogs.Quality.Root>();
			Assert.Equal("Graphics Quality", dialog.Title);
			Assert.True(dialog.MediumSelected);
			Assert.True(dialog.MediumRecommended);
			// A choice followed by Cancel closes the dialog and keeps the old level.
			Click("SelectHigh");
			Click("Cancel");
			Assert.Null(DialogManager.Dialog);
			Assert.Equal(level, quality.CurrentLevel);

			Click("SelectQualityLevel");
			// Low takes the selection from Medium. Yes then closes the dialog, applies Low, stores
			// it in the settings as its int value and updates the settings screen's name.
			Click("SelectLow");
			Assert.True(Shown<Dialogs.Quality.Root>().LowSelected);
			Assert.False(Shown<Dialogs.Quality.Root>().MediumSelected);
			Click("Yes");
			Assert.Null(Shown<Dialogs.Quality.Root>());
			Assert.Equal(Quality.Level.Low, quality.CurrentLevel);
			Assert.Equal((int)Quality.Level.Low, SettingsManager.Instance.Settings.Quality);
			Assert.Equal(quality.CurrentLevelName, Shown<SettingsUI.Root>().Quality);
			Assert.NotEqual(quality.GetQualityName(level), Shown<SettingsUI.Root>().Quality);
		}

		[Fact]
		public void CreditsCopFlashesItsLightsForTwoSeconds()
		{
			StartGame();
			Click("ShowSettings");
			Click("ShowCredits");
			Assert.Equal(State.Credits, Now);
			CreditsCop cop = (CreditsCop)UnityEngine.Object.FindObjectOfType(typeof(CreditsCop));
			// The command lights the cop and starts its sound; the lights go off again after 2 s.
			Click("ActivateCop");
			Assert.True(cop.Lights.activeSelf);
			Assert.True(cop.audio.isPlaying);
			Engine.Wait(2.0f);
			Assert.False(cop.Lights.activeSelf);
		}

		[Fact]
		public void BackReturnsThroughTheScreensInTurn()
		{
			StartGame();
			Click("ShowSettings");
			Click("ShowCredits");
			// Back returns to the screen that opened the current one, such as Settings from
			// Credits or PowerUps from Bank, rather than to the title.
			Click("Back");
			Assert.Equal(State.Settings, Now);
			Click("ShowCredits");
			Click("Back");
			Click("Back");
			Assert.Equal(State.Title, Now);

			Click("ShowPowerUps");
			Click("ShowBank");
			Assert.Equal(State.Bank, Now);
			Click("Back");
			Assert.Equal(State.PowerUps, Now);
			Click("Back");
			Assert.Equal(State.Title, Now);
		}

		static State Now
		{
			get { return GUIController.Instance.CurrentState; }
		}

		static T Shown<T>() where T : Context
		{
			// The cast holds because Shown(Type) matches the exact type; the result is null if no
			// such view is shown.
			return (T)Shown(typeof(T));
		}

		/// <summary>
		/// The shown view whose context is exactly of this type, or null.
		/// </summary>
		static Context Shown(Type type)
		{
			// A subclass does not match, and two shown views of the same type make SingleOrDefault
			// throw.
			return Host.Commands.Views().SingleOrDefault(c => c.GetType() == type);
		}

		static void Click(string command)
		{
			// A command the host cannot perform, such as a hidden one, gets another reply and
			// fails here with that reply.
			Assert.Equal("clicked " + command + Environment.NewLine, Do("click " + command));
		}

		/// <summary>
		/// The rider splats and, a few seconds later, the continue screen shows its first count.
		/// </summary>
		static void Crash()
		{
			GameManager.Instance.Player.Controller.Crash(PlayerController.CrashType.Splat);
			// One more frame runs after the state change, before callers read the continue
			// screen's values.
			Until(() => Now == State.Continue, 4.0f);
			Engine.Frame();
		}
	}
}
