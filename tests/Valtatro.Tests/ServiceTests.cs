/*
 * Plays whole runs and the menus around them to check scoring, persistence and the game's
 * services, using the host's commands and the managers' singletons. View, Rows and Row read shown
 * views' contexts and their list rows. A row index from Row can build commands such as
 * "Achievements 2 RedeemReward". RideTo allows a fixed 15 s, and Crash only waits for the continue
 * screen. Some tests retune a manager before StartRun, such as the cop spawn interval, so that
 * rare events happen early in a run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EZData;
using UnityEngine;
using Xunit;
using AchievementsScreen = Valtatro.Dalsarex.GUI.AchievementsUI.Root;
using CharactersScreen = Valtatro.Dalsarex.GUI.CharactersUI.Root;
using CountdownScreen = Valtatro.Dalsarex.GUI.CountdownUI.Root;
using GameOverScreen = Valtatro.Dalsarex.GUI.GameOverUI.Root;
using PowerUpsScreen = Valtatro.Dalsarex.GUI.PowerUpsUI.Root;
using SettingsScreen = Valtatro.Dalsarex.GUI.SettingsUI.Root;

namespace Valtatro.Tests
{
	/// <summary>
	/// The end and the edges of a run (scoring, quitting, pausing, actions, cops, triggers) and the
	/// services around it (saves, achievements, riders, power-ups, settings, quality, tutorial,
	/// notifications, play limit, music, pooling), played through the Game scene as the host does.
	/// </summary>
	public class ServiceTests : Play
	{
		/// <summary>
		/// This shortcut returns the PlayerState; the controller is reached through its Controller.
		/// </summary>
		static PlayerState Rider
		{
			get { return GameManager.Instance.Player; }
		}

		static Account Account
		{
			get { return AccountManager.Instance.Account; }
		}

		static GUIController.GUIState State
		{
			get { return GUIController.Instance.CurrentState; }
		}

		/// <summary>
		/// The context of the shown view of type T (what the host's screen prints).
		/// </summary>
		static T View<T>() where T : Context
		{
			// OfType also matches subclasses, and Single throws unless exactly one view matches,
			// so a missing screen fails here instead of giving null.
			return Host.Commands.Views().OfType<T>().Single();
		}

		static IEnumerable<T> Rows<T>(Collection<T> list) where T : Context
		{
			for (int i = 0; i < list.Count; i++)
				yield return list.GetItem(i);
		}

		static int Row<T>(Collection<T> list, Func<T, bool> match) where T : Context
		{
			// Returns -1 when no row matches, which shows an achievement is not listed.
			return Rows(list).ToList().FindIndex(r => match(r));
		}

		static void RideTo(float z)
		{
			// The 15 s limit is the same for any distance.
			Until(() => Rider.TrackPosition.z >= z, 15);
		}

		/// <summary>
		/// The rider hits a wall; the run goes on to the continue screen.
		/// </summary>
		static void Crash()
		{
			Rider.Controller.Crash(PlayerController.CrashType.Splat);
			Until(() => State == GUIController.GUIState.Continue, 5);
		}

		static double Stat(string id)
		{
			PlayerStat stat = StatManager.Instance.GetPlayerStat(id);
			return stat == null ? 0 : stat.Value;
		}

		/// <summary>
		/// The texts of the in-game notifications on show.
		/// </summary>
		static string[] Shown()
		{
			// Only notifications active in the hierarchy count as on show, in
			// GetComponentsInChildren order.
			return GameObject.Find("Notifications").GetComponentsInChildren<Notification>()
				.Where(n => n.gameObject.activeInHierarchy).Select(n => n.Text).ToArray();
		}

		/// <summary>
		/// The track's copies of a segment or prop (not the layout sources kept under LayoutManagers).
		/// </summary>
		static GameObject[] Streamed(string name)
		{
			// Ordering by hash code gives one order for one set of objects, so two calls over the
			// same pooled objects compare equal as arrays.
			return Engine.Objects.Where(o => o.name == name && o.transform.root.name != "LayoutManagers").OrderBy(o => o.GetHashCode()).ToArray();
		}

		static float Volume(string track)
		{
			return GameObject.Find(track).GetComponent<AudioSource>().volume;
		}

		// 3.13
		[Fact]
		public void EndingARunScoresBanksAndRecordsIt()
		{
			StartGame();
			StartRun();
			// Score and coins are read before the crash; the game over screen and the account must
			// carry exactly these.
			RideTo(230);
			int score = Rider.Score;
			int coins = Rider.Coins;
			Crash();
			Assert.Equal("clicked EndGame" + Environment.NewLine, Do("click EndGame"));

			Assert.Equal(GUIController.GUIState.GameOver, State);
			GameOverScreen screen = View<GameOverScreen>();
			Assert.Equal(score, screen.Score);
			Assert.Equal(coins, screen.Coins);
			Assert.True(screen.NewHighScore);
			Assert.Equal(new[] { score, coins }, new[] { Account.HighScore, Account.Coins });
			Assert.Equal(1, Stat("plays"));
			// bestDistance must match the distance travelled to 3 places, and the run counts as
			// one play.
			Assert.Equal(Rider.DistanceTravelled, Stat("bestDistance"), 3);
			Assert.Equal(1, Account.SessionPlays);
			Assert.Contains("city1", Rows(screen.Achievements).Select(a => a.Id));
			Assert.Contains("newHighScore", Rows(screen.Achievements).Select(a => a.Id));

			// Coming back to the screen banks nothing more (issue 15).
			Do("click ToggleBank");
			// Opening the bank and coming back shows game over again, without changing the account
			// totals or the high score flag.
			Do("click Back");
			Assert.Equal(GUIController.GUIState.GameOver, State);
			Assert.Equal(new[] { score, coins }, new[] { Account.HighScore, Account.Coins });
			Assert.True(screen.NewHighScore);
		}

		// 3.14
		[Fact]
		public void QuittingFromPauseOrGameOverGoesHomeAndResetsTheRun()
		{
			StartGame();
			// One StartGame serves both quits; the second StartRun begins from the title the first
			// quit led to.
			foreach (string quit in new[] { "paused", "game over" })
			{
				StartRun();
				RideTo(60);
				if (quit == "paused")
				{
					Do("click Pause");
					Do("click ShowTitle");
				}
				else
				{
					Crash();
					Do("click EndGame");
					Do("click Home");
				}
				// One frame lets the quit finish before the reset is checked.
				Engine.Frame();
				Assert.Equal(GUIController.GUIState.Title, State);
				Assert.False(GameManager.Instance.Game.Started);
				Assert.Equal(1.0f, Time.timeScale);
				Assert.Equal(0, Rider.Coins);
				Assert.Null(GameObject.Find("Player").transform.Find("GameCharacter"));
				Assert.Equal(CameraMode.FollowTrack, CameraController.Instance.Mode);
			}
		}

		// 3.15
		[Fact]
		public void PauseStopsTimeAndTheCountdownResumesTheRun()
		{
			StartGame();
			StartRun();
			RideTo(40);
			// The low-pass filter on the game music is the pause's muffling: off while riding, on
			// while paused.
			AudioLowPassFilter muffle = GameObject.Find("GameMusic").GetComponent<AudioLowPassFilter>();
			Assert.False(muffle.enabled);
			Do("click Pause");
			Assert.Equal(GUIController.GUIState.Paused, State);
			Assert.Equal(0.0f, Time.timeScale);
			Assert.True(muffle.enabled);
			float z = Rider.TrackPosition.z;
			Engine.Wait(1);
			Assert.Equal(z, Rider.TrackPosition.z);

			Do("click Resume");
			// Resume counts down from 3, one step per second, with time still stopped. After 1 the
			// game runs again at full speed, the filter is off, the countdown is gone and the
			// rider moves more than 10 m in half a second.
			Assert.Equal(GUIController.GUIState.Countdown, State);
			Assert.Equal(3, View<CountdownScreen>().Count);
			Engine.Wait(1.1f);
			Assert.Equal(2, View<CountdownScreen>().Count);
			Assert.Equal(0.0f, Time.timeScale);
			Until(() => View<CountdownScreen>().Count == 1, 1.1f);
			Until(() => State == GUIController.GUIState.Game, 1.1f);
			Assert.Equal(1.0f, Time.timeScale);
			Assert.False(GameManager.Instance.Game.Paused);
			Assert.False(muffle.enabled);
			Assert.DoesNotContain(Host.Commands.Views(), v => v is CountdownScreen);
			Assert.True(GameManager.Instance.Game.Active);
			Engine.Wait(0.5f);
			Assert.True(Rider.TrackPosition.z > z + 10);
		}

		// 3.16
		[Fact]
		public void ActionsAddTheirScoreAndRepeatsCombine()
		{
			StartGame();
			StartRun();
			ActionManager.Instance.PerformAction("jumpOver");
			ActionManager.Instance.PerformAction("jumpOver");
			// Subtracting the floored distance leaves only action points. It is 0 right after the
			// two jumpOvers, and 50 after 0.6 s, counted as one jumpOver.
			Assert.Equal(0, Rider.Score - Mathf.FloorToInt(Rider.DistanceTravelled));
			Engine.Wait(0.6f);
			Assert.Equal(50, Rider.Score - Mathf.FloorToInt(Rider.DistanceTravelled));
			Assert.Equal(1, Stat("jumpOvers"));

			// The boost pad in the centre lane at 158 m.
			RideTo(175);
			// The pad adds 25, giving 75.
			Assert.Equal(75, Rider.Score - Mathf.FloorToInt(Rider.DistanceTravelled));
		}

		// 3.17: the job's spawn interval (800-1200 m) is lowered so the cop comes on the first stretch.
		[Fact]
		public void ACopChasesTheRiderAndKnocksCoinsLoose()
		{
			StartGame();
			// Zero intervals bring a cop in as the run starts, checked one frame later.
			CopManager.Instance.MinSpawnInterval = 0;
			CopManager.Instance.MaxSpawnInterval = 0;
			StartRun();
			Engine.Frame();
			Assert.True(CopManager.Instance.CopActive);
			RideTo(180);
			Assert.True(CopManager.Instance.ActiveCop.InPursuit);

			// The HUD's arrow, in the units of a UI twice the screen's height, sits mid-screen
			// under a cop held straight ahead of the camera.
			((UIRoot)UnityEngine.Object.FindObjectOfType(typeof(UIRoot))).manualHeight = 1440;
			CopIndicator arrow = (CopIndicator)UnityEngine.Object.FindObjectOfType(typeof(CopIndicator));
			// UpdateSpeed times one Engine.Step is 1, so the single frame below is enough to read
			// the arrow's place.
			arrow.UpdateSpeed = 1 / Engine.Step;
			CopController cop = CopManager.Instance.ActiveCop;
			// Disabled, the cop stays on the spot 20 m in front of the camera until it is enabled
			// again after the check.
			cop.enabled = false;
			Transform eye = CameraController.Instance.camera.transform;
			cop.transform.position = eye.position + eye.forward * 20;
			Engine.Frame();
			Assert.InRange(arrow.transform.localPosition.x, -100, 100);
			cop.enabled = true;

			RideTo(430);
			// Ducking at 430 m gets under the laser, so the run lasts until the cop hits.
			Do("swipe down");
			int coins = 0;
			// Coins are sampled each frame until the first hit is counted, so coins holds the
			// amount just before it; the hit takes exactly 5.
			Until(() =>
			{
				if (Stat("hitByCop") == 0)
					coins = Rider.Coins;
				return Stat("hitByCop") > 0;
			}, 5);
			Assert.True(coins > 5);
			Assert.Equal(coins - 5, Rider.Coins);
			Assert.False(Rider.Dead);
		}

		// A cop that never comes within ClearDistance is outrun OutrunClearTime after its pursuit
		// begins, however late in the game that is.
		[Fact]
		public void ACopLeftBehindIsOutrunOnlyAfterOutrunClearTime()
		{
			StartGame();
			CopManager.Instance.MinSpawnInterval = 0;
			CopManager.Instance.MaxSpawnInterval = 0;
			StartRun();
			Engine.Frame();
			CopController cop = CopManager.Instance.ActiveCop;
			cop.ClearDistance = 0;
			cop.OutrunClearTime = 3;
			cop.PursuitStartDuration = cop.PursuitCatchupDuration = 0.5f;
			Until(() => cop.InPursuit, 10);
			// The pursuit begins more than OutrunClearTime into the game. Counting from the
			// pursuit's start, no cop is outrun after 2 s and one is outrun within the next 3 s.
			Assert.True(Time.time > cop.OutrunClearTime);
			Engine.Wait(2);
			Assert.Equal(0, Stat("copsOutrun"));
			Until(() => Stat("copsOutrun") == 1, cop.OutrunClearTime);
		}

		[Fact]
		public void ACopTakesNoMoreCoinsThanTheRiderHoldsSoNoneLeaveTheBank()
		{
			StartGame();
			// 100 coins are in the bank and 2 in hand. A 5-coin hit leaves 0 in hand, not -3, and
			// EndGame leaves the bank at 100.
			AccountManager.Instance.Account.AddCoins(100);
			StartRun();
			Rider.AddCoins(2);
			Rider.Controller.CopHit(5);
			Assert.Equal(0, Rider.Coins);
			Crash();
			Do("click EndGame");
			Assert.Equal(100, AccountManager.Instance.Account.Coins);
		}

		// 3.19 (the tutorial trigger: TheTutorialRunsOnAFirstPlayAndTurnsItselfOff)
		[Fact]
		public void ThemeAndBonusTriggersFire()
		{
			StartGame();
			StartRun();
			// city1 completes by 45 m; the bonus set here pays off past 500 m.
			GameManager.Instance.Director.SetBonus(1);
			RideTo(45);
			Assert.True(AchievementManager.Instance.IsAchievementComplete("city1"));
			// Themed audio made while its theme is on plays at once.
			GameObject ambience = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("CityAmbience"));
			// One frame after the copy is made, its AudioSource is already playing.
			Engine.Frame();
			Assert.True(ambience.GetComponent<AudioSource>().isPlaying);

			RideTo(430);
			// Ducking at 430 m passes the laser. The Bonus notification is absent at 500 m and
			// appears after 515 m.
			Do("swipe down");
			RideTo(500);
			Assert.DoesNotContain("Bonus!", Shown());
			RideTo(515);
			Until(() => Shown().Contains("Bonus!"), 5);
		}

		// 4.1
		[Fact]
		public void ARunsCoinsScoreAchievementsRidersAndPowerUpsAreThereAfterARestart()
		{
			StartGame();
			StartRun();
			RideTo(80);
			int score = Rider.Score;
			Crash();
			Do("click EndGame");
			Do("click Home");
			Assert.Equal(10, Account.Coins);
			// 10 + 5250 = 5260 coins. Panther, row 1, costs 5000 and the first Boost level costs
			// 250, leaving the 10 the reloaded account must show.
			Account.AddCoins(5250);
			Do("click ShowCharacters");
			Do("click Characters 1 Select");
			Do("click Choose");
			Do("click Back");
			Do("click ShowPowerUps");
			Do("click UpgradeBoost");

			// StartGame reloads the scene, so everything asserted next was kept across the
			// restart.
			StartGame();
			Assert.Equal(new[] { 10, score }, new[] { Account.Coins, Account.HighScore });
			Assert.True(AchievementManager.Instance.IsAchievementComplete("city1"));
			Assert.True(CharacterManager.Instance.GetPlayerCharacter("Panther").Unlocked);
			Assert.Equal(1, PowerUpManager.Instance.GetPlayerPowerUp("Boost").CurrentLevel);
		}

		// 4.6
		[Fact]
		public void AchievementsProgressCompleteAndPayOutOnTheirScreen()
		{
			StartGame();
			StartRun();
			RideTo(80);
			Do("click Pause");
			Do("click ShowTitle");
			AchievementManager.Instance.AddGroupProgress("rubies", 25);
			AchievementManager.Instance.CompleteAchievement("bigAir1");
			Do("click ShowAchievements");

			AchievementsScreen screen = View<AchievementsScreen>();
			Collection<Valtatro.Dalsarex.GUI.AchievementsUI.AchievementContext> rows = screen.Achievements;
			// Quitting banked nothing, so the account holds 0. The coins1 row counts the run's 10
			// pickups against 100.
			Assert.Equal("10/100", rows.GetItem(Row(rows, a => a.Id == "coins1")).ProgressDescription);
			int rubies = Row(rows, a => a.Id == "rubies2");
			int bigAir = Row(rows, a => a.Id == "bigAir1");
			Assert.Equal("tap for reward!", rows.GetItem(rubies).ProgressDescription);
			Assert.Equal("tap for reward!", rows.GetItem(bigAir).ProgressDescription);
			// bigAir3 has no row at all.
			Assert.Equal(-1, Row(rows, a => a.Id == "bigAir3"));
			int lives = Account.Lives;
			// rubies2 pays 3 lives and bigAir1 pays 100 coins. The repeated bigAir1 click pays and
			// logs nothing more.
			Do("click Achievements " + rubies + " RedeemReward");
			Do("click Achievements " + bigAir + " RedeemReward");
			Do("click Achievements " + bigAir + " RedeemReward");
			Assert.Equal(lives + 3, Account.Lives);
			Assert.Equal(100, Account.Coins);
			Assert.Equal("complete!", rows.GetItem(rubies).ProgressDescription);
			Assert.Equal("complete!", rows.GetItem(bigAir).ProgressDescription);
			Assert.True(AchievementManager.Instance.GetPlayerAchievement("rubies2").Redeemed);
			// Each redeemed reward is logged once (issue 15).
			Assert.Equal(new[] { "rubies2 0 3", "bigAir1 100 0" }, FlurryAndroid.Events.Where(e => e.Name == "achievement_redeem")
				.Select(e => e.Parameters["achievement_id"] + " " + e.Parameters["reward_coins"] + " " + e.Parameters["reward_lives"]));

			// Back walks from Leaderboards to Achievements, then to the title.
			Do("click ShowLeaderboards");
			Assert.Equal(GUIController.GUIState.Leaderboards, State);
			Do("click Back");
			Assert.Equal(GUIController.GUIState.Achievements, State);
			Do("click Back");
			Assert.Equal(GUIController.GUIState.Title, State);
		}

		// 4.7
		[Fact]
		public void RidersAreChosenOrBoughtOnTheCharactersScreen()
		{
			StartGame();
			Do("click ShowCharacters");
			CharactersScreen screen = View<CharactersScreen>();
			Assert.Equal(new[] { "fox", "panther", "gopher" }, Rows(screen.Characters).Select(c => c.Name));
			Assert.True(screen.Characters.GetItem(0).Selected);
			// Choosing row 2 opens no dialog and starts no selection.
			Assert.Equal("clicked Select" + Environment.NewLine, Do("click Characters 2 Select"));
			Do("click Choose");
			Assert.Null(DialogManager.Dialog);
			Assert.False(screen.SelectingCharacter);

			Do("click Characters 1 Select");
			Assert.True(screen.Characters.GetItem(1).Selected);
			// Short of coins, Choose on locked Panther offers more coins; No leaves Panther locked
			// and Fox current.
			Do("click Choose");
			Assert.Equal("Get More Coins?", ((Alert.Root)DialogManager.Dialog.GetComponent<NguiRootContext>().GetContext()).Title);
			Do("click No");
			Assert.Null(DialogManager.Dialog);
			Assert.Equal(GUIController.GUIState.Characters, State);
			Assert.False(screen.Characters.GetItem(1).Unlocked);
			Assert.Equal("Fox", CharacterManager.Instance.GetCurrentCharacter().Id);

			// With 5000 coins, Choose buys Panther for all of them. A second Choose selects it,
			// and the title returns within 5 s.
			Account.AddCoins(5000);
			Do("click Choose");
			Assert.True(screen.Characters.GetItem(1).Unlocked);
			Assert.Equal(0, Account.Coins);
			Do("click Choose");
			Assert.True(screen.SelectingCharacter);
			Until(() => State == GUIController.GUIState.Title, 5);
			Assert.Equal("Panther", CharacterManager.Instance.GetCurrentCharacter().Id);
		}

		// 4.8
		[Fact]
		public void PowerUpsAreUpgradedWithCoinsOrOfferMoreCoins()
		{
			StartGame();
			Do("click ShowPowerUps");
			PowerUpsScreen screen = View<PowerUpsScreen>();
			// Boost costs 250. Without coins the upgrade offers coins, and Yes opens the bank.
			Assert.Equal("250", screen.BoostCost);
			Do("click UpgradeBoost");
			Assert.Equal("Get More Coins?", ((Alert.Root)DialogManager.Dialog.GetComponent<NguiRootContext>().GetContext()).Title);
			Do("click Yes");
			Assert.Equal(GUIController.GUIState.Bank, State);

			// 300 coins buy level 1 and leave 50. The next level costs 500, and only the first
			// marker is active.
			Account.AddCoins(300);
			Do("click Back");
			Do("click UpgradeBoost");
			Assert.Equal(1, PowerUpManager.Instance.GetPlayerPowerUp("Boost").CurrentLevel);
			Assert.Equal(50, Account.Coins);
			Assert.Equal("500", screen.BoostCost);
			Assert.True(screen.BoostLevels.GetItem(0).Active);
			Assert.False(screen.BoostLevels.GetItem(1).Active);
		}

		// 4.9
		[Fact]
		public void SettingsTogglesTakeEffect()
		{
			StartGame();
			Do("click ShowSettings");
			Engine.Wait(1);
			Assert.Equal(1.0f, Volume("MenuMusic"));
			Do("click ToggleSound");
			Do("click ToggleMusic");
			Engine.Wait(1.1f);
			// Sound mute zeroes the listener volume, and music mute fades MenuMusic to 0 within
			// 1.1 s. Both are stored in the settings.
			Assert.Equal(0.0f, AudioListener.volume);
			Assert.Equal(0.0f, Volume("MenuMusic"));
			Settings settings = SettingsManager.Instance.Settings;
			Assert.True(View<SettingsScreen>().Mute && settings.Mute);
			Assert.True(View<SettingsScreen>().MusicMute && settings.MusicMute);

			// Turning the tutorial on makes the next run a tutorial with the tutorial theme.
			Do("click ToggleTutorial");
			Assert.True(View<SettingsScreen>().TutorialActive && settings.TutorialActive);
			Do("click Back");
			StartRun();
			Assert.True(TutorialManager.Instance.Active);
			Assert.Equal("tutorial", ThemeManager.Instance.CurrentTheme.Id);

			Do("click Pause");
			Do("click ShowTitle");
			Do("click ShowSettings");
			Do("click ToggleIntro");
			Assert.False(View<SettingsScreen>().IntroActive || settings.IntroActive);
			// With the intro off, the restarted game must reach Game within 5 s.
			Start();
			WaitFor("Game", 5);
		}

		// 4.11 and 3.19's TutorialTrigger
		[Fact]
		public void TheTutorialRunsOnAFirstPlayAndTurnsItselfOff()
		{
			// With firstPlay, the run starts on its own within 5 s as a tutorial.
			StartGame(firstPlay: true);
			List<string> steps = new List<string>();
			TutorialManager.Instance.OnTutorialStepChanged += n => steps.Add(n.Text);
			Until(() => GameManager.Instance.Game.Started, 5);
			Assert.True(TutorialManager.Instance.Active);
			Assert.Equal("tutorial", ThemeManager.Instance.CurrentTheme.Id);

			string[] moves = { "swipe left", "swipe up", "swipe down", "doubletap" };
			// Each move is made once its distance is passed. Five step changes follow in all,
			// ending on the ready text, and the theme returns to city.
			float[] at = { 60, 160, 272, 360 };
			for (int i = 0; i < moves.Length; i++)
			{
				RideTo(at[i]);
				Do(moves[i]);
			}
			Until(() => !TutorialManager.Instance.Active, 5);
			Assert.Equal(5, steps.Count);
			Assert.Equal("You're ready to ride!", steps.Last());
			Assert.Equal("city", ThemeManager.Instance.CurrentTheme.Id);

			Do("click Pause");
			Do("click ShowTitle");
			// Finishing the tutorial turns its setting off.
			Assert.False(SettingsManager.Instance.Settings.TutorialActive);
		}

		// 4.12
		[Fact]
		public void NotificationsShowOneAtATimeAndAdvanceWhenDone()
		{
			StartGame();
			StartRun();
			RideTo(40);
			// city1's notification shows first. Boost and smash queue behind it, each showing only
			// after the previous one goes, within 2 s.
			Assert.Equal(new[] { "City Rider" }, Shown());
			ActionManager.Instance.PerformAction("boost");
			ActionManager.Instance.PerformAction("smash");
			Engine.Frame();
			Assert.Equal(new[] { "City Rider" }, Shown());
			Until(() => !Shown().Contains("City Rider"), 2);
			Assert.Equal(new[] { "Boost" }, Shown());
			Until(() => !Shown().Contains("Boost"), 2);
			Assert.Equal(new[] { "Smash" }, Shown());
		}

		// 4.14
		[Fact]
		public void ThePlayLimitHoldsUntilTheFusionPackIsBought()
		{
			StartGame();
			StartRun();
			// At the limit, PlayAgain opens the cooldown dialog and stays on game over. Unity's
			// "(Clone)" suffix is stripped before comparing the name.
			for (int i = 0; i < GameManager.Instance.SessionPlayLimit; i++)
				Account.AddSessionPlay();
			Crash();
			Do("click EndGame");
			Do("click PlayAgain");
			Assert.Equal(GUIController.GUIState.GameOver, State);
			Assert.Equal("CooldownDialog", DialogManager.Dialog.name.Replace("(Clone)", ""));
			Do("click No");
			Do("click Home");
			// While the limit holds, Play on the title starts nothing either.
			Do("click Play");
			Engine.Wait(2);
			Assert.False(GameManager.Instance.Game.Started);

			Do("click ShowPowerUps");
			// After Store.Pay for fusion_pack, BuyFusionPack sets UnlimitedPlays and a run starts
			// again.
			Store.Pay("fusion_pack");
			Do("click BuyFusionPack");
			Assert.True(Account.UnlimitedPlays);
			Do("click Back");
			StartRun();
		}

		// 4.15
		[Fact]
		public void MusicSwitchesBetweenMenuAndGame()
		{
			StartGame();
			Engine.Wait(1);
			// Each switch between title and run fully swaps the two tracks' volumes within 1.1 s.
			Assert.Equal(new[] { 1.0f, 0.0f }, new[] { Volume("MenuMusic"), Volume("GameMusic") });
			StartRun();
			Engine.Wait(1.1f);
			Assert.Equal(new[] { 0.0f, 1.0f }, new[] { Volume("MenuMusic"), Volume("GameMusic") });
			Do("click Pause");
			Do("click ShowTitle");
			Engine.Wait(1.1f);
			Assert.Equal(new[] { 1.0f, 0.0f }, new[] { Volume("MenuMusic"), Volume("GameMusic") });
		}

		// 4.19
		[Fact]
		public void TheTrackReusesPooledSegmentsAsItStreams()
		{
			StartGame();
			StartRun();
			GameObject[] first = Streamed("SegmentFlat");
			RideTo(300);
			// 280 m is 15 segments of 18 m; the same few objects carry them all.
			Assert.InRange(first.Length, 1, 10);
			// After 300 m the same objects still make up the whole set, so segments are reused
			// rather than created anew.
			Assert.Equal(first, Streamed("SegmentFlat"));
		}
	}
}
