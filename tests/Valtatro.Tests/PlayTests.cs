/*
 * Drives the Game scene through the Play base class's helpers. StartGame loads the scene, StartRun
 * leaves the title, Do sends the host's text commands, and Engine.Wait and Until advance simulated
 * time until a condition holds. Each test starts its own scene, so the static shortcuts below read
 * the singletons again on every access. Positions are in track space: x is the lane offset, with
 * lanes 6 apart and the centre at 0; y is height; z is distance along the track. The distances
 * passed to RideTo are where the city layouts place their coins, pickups, pads and obstacles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Valtatro.Tests
{
	/// <summary>
	/// The Game scene and a run, played as the host does: Play on the title, swipes and taps, the
	/// track's layouts (city.bytes: Start, Coins, PowerUps, Obstacles) and the screens' commands.
	/// </summary>
	public class PlayTests : Play
	{
		/// <summary>
		/// Read through GameManager on every access, so after StartGame reloads the scene this
		/// returns the new run's player rather than an earlier one.
		/// </summary>
		static PlayerState Player { get { return GameManager.Instance.Player; } }

		static PlayerController Rider { get { return Player.Controller; } }

		static GUIController.GUIState State { get { return GUIController.Instance.CurrentState; } }

		/// <summary>
		/// Ids of every action the ActionManager reports once Ride has subscribed. xUnit builds a
		/// new instance for each test, so each test starts with an empty list.
		/// </summary>
		readonly List<string> actions = new List<string>();

		// The lane the rider was last swiped to, as x.
		float lane;

		[Fact]
		public void TheGameSceneComesUpOnTheTitleWithTheAttractTrackAndTheDropship()
		{
			StartGame();
			Assert.False(GameManager.Instance.Game.Started);
			Assert.Equal(CameraMode.FollowTrack, CameraController.Instance.Mode);
			Assert.Same(CameraController.Instance.FollowTrack, Track.Instance.Target);
			Assert.True(Dropship.Instance.gameObject.activeInHierarchy);
			Assert.NotNull(Dropship.Instance.Character.GetComponentInChildren<DropshipCharacter>());
			Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType(typeof(Segment)));
			// Records where the title camera and the farthest prop are, so that after the wait
			// both can be shown to have moved on by more than 30 m.
			float z = Track.Instance.Target.TrackPosition.z;
			float farthest = Farthest();
			Assert.True(farthest > 70, "the start layout's props are out");

			Engine.Wait(4);
			Assert.True(Track.Instance.Target.TrackPosition.z > z + 30, "the title camera flies along the track");
			Assert.True(Farthest() > farthest + 30, "props stream in ahead of it");
			Assert.Equal(GUIController.GUIState.Title, State);
		}

		[Fact]
		public void PlayOnTheTitleLeapsFromTheDropshipAndStartsARun()
		{
			StartGame();
			// Do returns the host's reply. A successful click echoes "clicked", the command and a
			// newline, and any other reply fails this equality.
			Assert.Equal("clicked Play" + Environment.NewLine, Do("click Play"));
			// The leap from the dropship takes time, so Started is polled for up to three seconds
			// rather than asserted at once.
			Until(() => GameManager.Instance.Game.Started, 3);
			Assert.Equal(GUIController.GUIState.Game, State);
			Assert.Same(GameObject.Find("Player").transform.Find("GameCharacter").GetComponent<PlayerController>(), Rider);
			Assert.False(Dropship.Instance.gameObject.activeSelf);
			Assert.Contains(FlurryAndroid.Events, e => e.Name == "game_start");
			Assert.Contains("view Valtatro.Dalsarex.GUI.GameUI.Root", Do("screen"));
		}

		[Fact]
		public void SwipesChangeLaneUpToTheOuterLanesButNotDuringTheDropIn()
		{
			StartGame();
			StartRun();
			// This swipe comes while the rider is still dropping in, so once the drop ends x is
			// still the centre lane, 0.
			Do("swipe left");
			Until(() => !Rider.Dropping, 1);
			Engine.Wait(0.5f);
			Assert.Equal(0, Player.TrackPosition.x, 1);

			// Two lefts from 0 reach -6, and the second is held at the outer lane. Three rights
			// from -6 go to 0, then 6, then stay at 6, which GetLaneFromCenter reports as 2. The
			// count of 5 matches the five swipes made after the drop-in, including the two made at
			// an outer lane.
			Do("swipe left");
			Do("swipe left");
			Engine.Wait(0.5f);
			Assert.Equal(-6, Player.TrackPosition.x, 1);
			Do("swipe right");
			Do("swipe right");
			Do("swipe right");
			Engine.Wait(0.5f);
			Assert.Equal(6, Player.TrackPosition.x, 1);
			Assert.Equal(2, Track.Instance.GetLaneFromCenter(Player.TrackPosition.x));
			Assert.Equal(5, Stat("laneChanges"));
		}

		[Fact]
		public void SwipeUpJumpsAndTheRiderLands()
		{
			Ride();
			// The jump is only tried once the rider is near riding height. The test then waits for
			// the climb above 3 and the landing below 1.5.
			Until(() => Clearance < 1.5f, 2);
			Do("swipe up");
			Assert.Equal(1, Stat("jumps"));
			Until(() => Clearance > 3, 1);
			Until(() => Clearance < 1.5f, 2);
			Assert.True(Stat("bestAirTime") > 0.3, "air time " + Stat("bestAirTime"));
			Assert.False(Player.Dead);
		}

		[Fact]
		public void SwipeDownDucks()
		{
			Ride();
			Do("swipe down");
			Assert.True(Rider.Ducking);
			Assert.True(Rider.DuckValue > 0);
			Assert.Equal(1, Stat("ducks"));
			Until(() => !Rider.Ducking, 1);
		}

		[Fact]
		public void DoubleTapBoostsOnlyWithACanister()
		{
			Ride();
			// With no canister the double tap does nothing and no use is counted.
			Do("doubletap");
			Assert.False(Player.Boost.Active);
			Assert.Equal(0, Stat("boostUses"));

			// AddCanister gives one canister. The double tap spends it, counts one use, reports
			// the boost action, and keeps speed more than 1 above MaxSpeed until the boost ends
			// within 3 s.
			Player.Boost.AddCanister();
			Do("doubletap");
			Assert.True(Player.Boost.Active);
			Assert.Equal(0, Player.Boost.Canisters);
			Assert.Equal(1, Stat("boostUses"));
			Assert.Contains("boost", actions);
			Until(() => Rider.TrackSpeed > Rider.MaxSpeed + 1, 2);
			Until(() => !Player.Boost.Active, 3);
		}

		[Fact]
		public void TheRiderDropsInAndFollowsTheTrackPath()
		{
			StartGame();
			StartRun();
			// The rider starts at StartDistance, well above the road. After 1.5 s it has landed at
			// riding height, passed 50 m and reached MaxSpeed.
			Assert.Equal(Rider.StartDistance, Player.TrackPosition.z, 1);
			Assert.True(Clearance > 5, "drops in from above");
			Engine.Wait(1.5f);
			Assert.InRange(Clearance, 0.5f, 1.5f);
			Assert.True(Player.TrackPosition.z > 50, "z " + Player.TrackPosition.z);
			Assert.Equal(Rider.MaxSpeed, Rider.TrackSpeed, 1);
			// The rider's world x and z must equal the path's point for its track x and z, so the
			// rider follows the curved path.
			Vector3 track = Player.TrackPosition;
			Vector3 onPath = Track.Instance.Path.GetPoint(track.z, track.x, 0, 1, 1);
			Assert.Equal(onPath.x, Rider.transform.position.x, 2);
			Assert.Equal(onPath.z, Rider.transform.position.z, 2);
		}

		[Fact]
		public void RidingThroughThePickupsCollectsCoinsRubiesAndEachPowerUp()
		{
			Ride();
			RideTo(80);
			Assert.Equal(10, Player.Coins);

			// Coins layout: a lane of 6 coins ending in a ruby; pad and ramp are in the centre.
			Lane(Live("Ruby").TrackPosition.x);
			RideTo(150);
			// 26 is the 10 start-lane coins plus 16 more from the Coins layout, and the ruby is
			// counted once.
			Assert.Equal(26, Player.Coins);
			Assert.Equal(1, Stat("rubies"));
			Assert.Equal(16, Stat("coins"));

			// PowerUps layout: one pickup every 15 m, lane by lane.
			Collect("BoostPickup", () => Player.Boost.Canisters == 1);
			Collect("ShieldPickup", () => Player.Shield.Active);
			Collect("CoinMagnetPickup", () => Player.CoinMagnet.Active);
			Collect("Coins2xPickup", () => Player.HasCoins2x);
			Collect("FluxResistorPickup", () => Player.FluxResistor.Available);
			Collect("RocketPickup", () => AchievementManager.Instance.GetPlayerAchievement("unlockGopher").Progress == 1);
			string screen = Do("screen");
			Assert.Contains("ShieldActive = True", screen);
			Assert.Contains("HasCoins2x = True", screen);
			Assert.Contains("FluxResistorAvailable = True", screen);
		}

		[Fact]
		public void TheCoinMagnetPullsCoinsFromTheNextLaneAndCoins2xDoublesThem()
		{
			Ride();
			Player.CoinMagnet.Activate();
			Player.AddCoins2x();
			// One swipe right leaves the centre lane of 10 coins, so every coin comes from the
			// magnet's pull. Coins2x doubles them to 20, both in hand and in the coins stat.
			Do("swipe right");
			RideTo(85);
			Assert.Equal(20, Player.Coins);
			Assert.Equal(20, Stat("coins"));
			Assert.Contains("Coins = 20", Do("screen"));
		}

		[Fact]
		public void CoinsOnTheirWayWhenTheMagnetRunsOutStillArrive()
		{
			Ride();
			Player.CoinMagnet.Activate();
			// A zero duration ends the magnet almost at once. Coins already pulled still land, so
			// between 1 and 9 of the 10 arrive.
			Player.CoinMagnet.Level.Duration = 0;
			Do("swipe right");
			RideTo(85);
			Assert.False(Player.CoinMagnet.Active);
			Assert.InRange(Player.Coins, 1, 9);
		}

		[Fact]
		public void TheHudsFluxResistorSlowsTimeUntilItRunsOut()
		{
			Ride();
			Do("click ToggleFluxResistor");
			Assert.False(Player.FluxResistor.Active);

			Player.FluxResistor.SetAvailable();
			Assert.Contains("FluxResistorAvailable = True", Do("screen"));
			Do("click ToggleFluxResistor");
			Assert.True(Player.FluxResistor.Active);
			Assert.Equal(1, Stat("fluxUses"));
			// After 1.1 s the active resistor holds time at half speed. Once it is used up, normal
			// speed returns within 1.1 s.
			Engine.Wait(1.1f);
			Assert.Equal(0.5f, Time.timeScale, 2);

			Until(() => !Player.FluxResistor.Available, 3);
			Engine.Wait(1.1f);
			Assert.Equal(1.0f, Time.timeScale, 2);
			Assert.Contains("FluxResistorActive = False", Do("screen"));
		}

		[Fact]
		public void BoostPadsAndRampsSpeedTheRiderUp()
		{
			Ride();
			RideTo(150);
			// Nothing before 150 m performs an action. The pad comes before 170 m and the ramp
			// before 200 m, in that order.
			Assert.Empty(actions);
			Assert.Equal(Rider.MaxSpeed, Rider.TrackSpeed, 1);
			RideTo(170);
			Assert.Equal(new[] { "boostPad" }, actions);
			Assert.True(Rider.TrackSpeed > Rider.MaxSpeed + 1, "speed " + Rider.TrackSpeed);
			RideTo(200);
			Assert.Equal(new[] { "boostPad", "boostRamp" }, actions);
			Until(() => Clearance > 2, 1);
			// The ramp's flight earns the first big-air goal (2 s) on landing.
			Until(() => GameManager.Instance.Game.Achievements.ContainsKey("bigAir1"), 5);
			Assert.True(Stat("bestAirTime") > AchievementManager.Instance.BigAirTime1);
		}

		[Fact]
		public void AShieldAbsorbsTheBarrierAndTheLaserCrashesTheRider()
		{
			Ride();
			// Around the ramp, whose flight would pass over the shield.
			RideTo(170);
			// Dodging to -6 between 170 and 205 m skips the ramp. Back in the centre, the rider
			// picks up the shield by 250 m.
			Lane(-6);
			RideTo(205);
			Lane(0);
			RideTo(250);
			Assert.True(Player.Shield.Active);
			Until(() => actions.Contains("smash"), 5);
			// The barrier is met between 380 and 392 m. The shield takes it without counting a
			// hit, and the rider lives.
			Assert.InRange(Player.TrackPosition.z, 380, 392);
			Assert.Equal(0, Player.Shield.Hits);
			Assert.False(Player.Dead);
			Until(() => !Player.Shield.Active, 1.5f);
			Assert.True(Rider.CanSmash, "the shield took the hit, not the rider's smash");

			// Nothing protects from the laser, which crashes the rider between 440 and 452 m.
			Until(() => Player.Dead, 3);
			Assert.InRange(Player.TrackPosition.z, 440, 452);
			Assert.Equal(1, Stat("crashes"));
		}

		[Fact]
		public void WithoutAShieldTheBarrierUsesTheRidersSmashAndTheLaserIsDuckedUnder()
		{
			Ride();
			// Leaving the centre between 232 and 250 m passes the shield by, so the barrier uses
			// the rider's own smash, which is spent after SmashDuration.
			RideTo(232);
			Lane(-6);
			RideTo(250);
			Lane(0);
			RideTo(330);
			Assert.False(Player.Shield.Active);
			Until(() => actions.Contains("smash"), 4);
			Assert.False(Player.Dead);
			Engine.Wait(Rider.SmashDuration + 0.1f);
			Assert.False(Rider.CanSmash);

			RideTo(440);
			Do("swipe down");
			RideTo(455);
			Assert.False(Player.Dead);
			Until(() => actions.Contains("slideUnder"), 1);
		}

		[Theory]
		[InlineData(PlayerController.CrashType.Fly)]
		[InlineData(PlayerController.CrashType.Splat)]
		[InlineData(PlayerController.CrashType.Fall)]
		[InlineData(PlayerController.CrashType.Burn)]
		public void ACrashEndsInTheContinueScreen(PlayerController.CrashType type)
		{
			Ride();
			// Every crash type kills the rider, hides the controller's object, leaves a
			// RagdollCharacter, counts one crash and reaches the continue screen within 3.5 s.
			Rider.Crash(type);
			Assert.True(Player.Dead);
			Assert.False(Rider.gameObject.activeSelf);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(RagdollCharacter)));
			Assert.Equal(1, Stat("crashes"));
			Until(() => State == GUIController.GUIState.Continue, 3.5f);
			Assert.Contains("Use 1 life to continue?", Do("screen"));
		}

		[Fact]
		public void TheCameraFliesTheTrackOnTheTitleFollowsTheRiderAndSwoopsOnASplat()
		{
			StartGame();
			Transform camera = Camera.main.transform;
			Assert.Equal(CameraMode.FollowTrack, CameraController.Instance.Mode);
			Vector3 start = camera.position;
			Engine.Wait(1);
			Assert.True((start - camera.position).magnitude > 5, "the title camera moves");

			StartRun();
			Assert.Equal(CameraMode.FollowPlayer, CameraController.Instance.Mode);
			Assert.Same(Rider, Track.Instance.Target);
			Engine.Wait(1);
			// During the run the camera trails the rider by 1 to 30 m, and that gap holds to the
			// nearest metre half a second later.
			float behind = Rider.transform.position.z - camera.position.z;
			Assert.InRange(behind, 1, 30);
			Engine.Wait(0.5f);
			Assert.Equal(behind, Rider.transform.position.z - camera.position.z, 0);

			// A splat starts the camera's transition, which within 1.2 s ends about 6 above the
			// crash point.
			Rider.Crash(PlayerController.CrashType.Splat);
			Assert.Equal(CameraMode.Transition, CameraController.Instance.Mode);
			Vector3 above = Rider.transform.position + Vector3.up * 6;
			Engine.Wait(1.2f);
			Assert.True((above - camera.position).magnitude < 1.5f, "camera at " + camera.position + ", above the crash " + above);
		}

		/// <summary>
		/// Loads the Game scene, starts a run and waits for the drop-in to end; records the actions.
		/// </summary>
		void Ride()
		{
			StartGame();
			StartRun();
			// Subscribing here records only actions performed from this point on.
			ActionManager.Instance.OnActionPerformed += a => actions.Add(a.Id);
			Until(() => !Rider.Dropping, 1);
		}

		static void RideTo(float z)
		{
			// Allows one second per 30 m still to go, plus one second; from 50 m to 80 m that is 2
			// s. If z is already passed, the condition holds at once.
			Until(() => Player.TrackPosition.z >= z, (z - Player.TrackPosition.z) / 30 + 1);
		}

		/// <summary>
		/// Swipes to the lane at x.
		/// </summary>
		void Lane(float x)
		{
			// Each swipe moves 6, and the ±1 slack stops at the lane nearest x. From 0 to -6: 0 >
			// -5, so it swipes left once and lane becomes -6. The lane field counts swipes; it
			// never reads the rider's position.
			for (; lane > x + 1; lane -= 6)
				Do("swipe left");
			for (; lane < x - 1; lane += 6)
				Do("swipe right");
		}

		/// <summary>
		/// Steers into the lane of the next pickup of that name and rides until it has been taken.
		/// </summary>
		void Collect(string name, Func<bool> taken)
		{
			Prop pickup = Live(name);
			Assert.True(pickup != null, name + " ahead");
			Lane(pickup.TrackPosition.x);
			// Stops when the pickup is taken or once the rider is 2 m past it, so a miss fails the
			// next assert with the rider's x.
			Until(() => taken() || Player.TrackPosition.z > pickup.TrackPosition.z + 2, 2);
			Assert.True(taken(), name + " taken at x " + Player.TrackPosition.x);
		}

		/// <summary>
		/// The nearest active prop of that name ahead of the rider (or of the title camera).
		/// </summary>
		static Prop Live(string name)
		{
			// With no controller, as on the title, everything past z 0 counts as ahead; null is
			// returned when no match lies ahead.
			float z = Player.Controller != null ? Player.TrackPosition.z : 0;
			return UnityEngine.Object.FindObjectsOfType(typeof(Prop)).Cast<Prop>()
				.Where(p => p.name == name && p.gameObject.activeInHierarchy && p.TrackPosition.z > z)
				.OrderBy(p => p.TrackPosition.z).FirstOrDefault();
		}

		/// <summary>
		/// The rider's height over the road beneath (riding: RideHeight, 1).
		/// </summary>
		static float Clearance
		{
			get { return Player.TrackPosition.y - Track.Instance.GetPoint(Player.TrackPosition).y; }
		}

		static float Farthest()
		{
			// Max throws on an empty sequence, so at least one Prop must exist.
			return UnityEngine.Object.FindObjectsOfType(typeof(Prop)).Cast<Prop>().Max(p => p.TrackPosition.z);
		}

		static double Stat(string id)
		{
			// A stat the manager does not return reads as 0.
			PlayerStat stat = StatManager.Instance.GetPlayerStat(id);
			return stat == null ? 0 : stat.Value;
		}
	}
}
