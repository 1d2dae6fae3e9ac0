/*
 * Exercises core services and small helpers: AnalyticsManager's calls are read back from the
 * recorded FlurryAndroid.Events, StatManager persists through SaveManager across an Engine.Reset
 * onto the same Data folder, and device detection and quality come from a loaded Game scene.
 * PlayerDuck, SplineController and VectorUtils are driven directly with Engine.Wait. SystemInfo
 * strings that tests overwrite are kept per instance and put back on dispose, before the base
 * class deletes the data folder.
 */
using System;
using System.IO;
using System.Linq;
using AndroidDeviceDetection;
using Quality;
using UnityEngine;
using Xunit;

namespace Valtatro.Tests
{
	/// <summary>
	/// Core services (analytics, stats, quality) and the easing and spline helpers, on objects made
	/// at run time.
	/// </summary>
	public class CoreTests : Play, IDisposable
	{
		static readonly string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>
		/// SystemInfo's values are shared by every test, so the originals are kept here for Dispose
		/// to restore.
		/// </summary>
		readonly string deviceModel = SystemInfo.deviceModel;
		readonly string graphicsDeviceName = SystemInfo.graphicsDeviceName;

		public CoreTests()
		{
			Engine.Reset(Data, ResourcesPath);
			FlurryAndroid.Events.Clear();
		}

		/// <summary>
		/// This explicit implementation is what xUnit reaches through IDisposable: it restores
		/// SystemInfo first, then calls Play.Dispose to delete the data folder.
		/// </summary>
		void IDisposable.Dispose()
		{
			SystemInfo.deviceModel = deviceModel;
			SystemInfo.graphicsDeviceName = graphicsDeviceName;
			Dispose();
		}

		static T Add<T>(string name) where T : Component
		{
			return new GameObject(name).AddComponent<T>();
		}

		// A restart of the Game scene keeping the data folder: its QualityManager, whose detector has
		// the shipped device lists.
		QualityManager StartQuality()
		{
			// Load clears statics and resets the engine onto the same Data folder, so anything
			// saved by an earlier start survives into this one.
			Load("Game");
			return QualityManager.Instance;
		}

		static string Logged(FlurryAndroid.Entry entry)
		{
			// Name, then " key=value" per parameter in order, the form the expected strings below
			// use.
			return entry.Name + string.Concat(entry.Parameters.Select(p => " " + p.Key + "=" + p.Value));
		}

		[Fact]
		public void AnalyticsSessionFollowsTheAppPausingAndQuitting()
		{
			Add<AnalyticsManager>("AnalyticsManager");
			Engine.Frame();
			// A second pause or resume in a row sends nothing, so the four calls yield one end and
			// one start between the opening start and the end sent on quit.
			Engine.Pause(true);
			Engine.Pause(true);
			Engine.Pause(false);
			Engine.Pause(false);
			Application.Quit();
			Assert.Equal(new[] { "onStartSession", "onEndSession", "onStartSession", "onEndSession" },
				FlurryAndroid.Events.Select(e => e.Method));
		}

		[Fact]
		public void AnalyticsEventsReachFlurryWithTheirParameters()
		{
			// A Nexus 5 is rated VeryHigh, which the performance event reports as quality=Very
			// High.
			SystemInfo.deviceModel = "LGE Nexus 5";
			StartQuality();
			AnalyticsManager analytics = AnalyticsManager.Instance;
			Engine.Frames(2);
			GUIController.Instance.SetState(GUIController.GUIState.Game);
			Engine.Wait(0.6f);
			FlurryAndroid.Events.Clear();

			TutorialCompleteEvent tutorial = new TutorialCompleteEvent { Retrys = 2 };
			analytics.LogEvent(new UpgradePowerUpEvent { PowerUpId = "Shield", UpgradeLevel = 3 }, false);
			analytics.LogEvent(new UnlockCharacterEvent { CharacterId = "Robot" }, false);
			analytics.LogEvent(tutorial, true);
			analytics.LogEvent(new PerformanceEvent(), false);
			// Values are logged as ranges: 12345 falls in 12000-12499, 1234 in 1000-1499, and
			// 60000 in the open 50000+ bucket; Retrys goes out as retries.
			analytics.LogEvent(new PassFriendEvent { FriendHighScore = 12345 }, false);
			analytics.LogEvent(new NewHighScoreEvent { NewHighScore = 60000, OldHighScore = 1234 }, false);
			analytics.EndTimedEvent(tutorial);

			Assert.Equal(new[]
			{
				"upgrade_power_up power_up_id=Shield upgrade_level=3",
				"unlock_character character_id=Robot",
				"tutorial_complete retries=2",
				"performance fps=50-54 fps_min=50-54 fps_max=50-54 fps_avg=50-54 quality=Very High",
				"pass_friend friend_high_score=12000-12499",
				"new_high_score new_high_score=50000+ old_high_score=1000-1499"
			}, FlurryAndroid.Events.Where(e => e.Method == "logEvent").Select(Logged));
			// Only the event logged with true is timed, and EndTimedEvent closes it as the last
			// call.
			Assert.Equal(new[] { "tutorial_complete" }, FlurryAndroid.Events.Where(e => e.IsTimed).Select(e => e.Name));
			Assert.Equal("endTimedEvent tutorial_complete", FlurryAndroid.Events.Last().Method + " " + FlurryAndroid.Events.Last().Name);
		}

		[Fact]
		public void StatsSavedInOneRunAreReadBackByTheNext()
		{
			Add<SaveManager>("SaveManager");
			StatManager stats = Add<StatManager>("StatManager");
			stats.Add("plays");
			stats.Add("plays");
			stats.Add("distance", 1200.5);
			stats.Maximize("bestDistance", 1200.5);
			stats.Maximize("bestDistance", 800);
			// Saved after two plays, so the third Add is lost; Maximize kept 1200.5 over the
			// smaller 800.
			stats.SavePlayerStats();
			stats.Add("plays");

			Engine.Reset(Data, ResourcesPath);
			Add<SaveManager>("SaveManager");
			stats = Add<StatManager>("StatManager");
			Assert.Equal(2.0, stats.GetPlayerStat("plays").Value);
			Assert.Equal(1200.5, stats.GetPlayerStat("distance").Value);
			Assert.Equal(1200.5, stats.GetPlayerStat("bestDistance").Value);
			stats.Add("plays");
			Assert.Equal(3.0, stats.GetPlayerStat("plays").Value);
		}

		[Fact]
		public void DeviceDetectionPicksTheClosestListedDeviceAndRatesIt()
		{
			AndroidDeviceDetector detector = StartQuality().GetComponent<AndroidDeviceDetector>();
			// An unlisted model is rated by its graphics chip, Mali-400 as Medium and Adreno 320
			// as High, while an unknown or empty chip gives no match; a longer model name ending
			// GT-I9100P resolves to the listed GT-I9100.
			string[][] cases =
			{
				// model, graphics chip, expected match
				new[] { "Samsung GT-I9000", "", "Samsung GT-I9000(rating = 15, quality = VeryLow)" },
				new[] { "Samsung Galaxy S II Plus International GT-I9100P", "", "Samsung GT-I9100(rating = 35, quality = Low)" },
				new[] { "HTC One X+", "", "HTC One X(rating = 50, quality = Medium)" },
				new[] { "LGE Nexus 5", "", "LGE Nexus 5(rating = 80, quality = VeryHigh)" },
				new[] { "Acme Phone 7", "Mali-400", "Acme Phone 7(rating = 40, quality = Medium)" },
				new[] { "Acme Phone 7", "Adreno 320", "Acme Phone 7(rating = 60, quality = High)" },
				new[] { "Acme Phone 7", "Quantum Render Engine XYZ-9000 Ultra Pro", null },
				new[] { "Acme Phone 7", "", null }
			};
			foreach (string[] c in cases)
			{
				SystemInfo.deviceModel = c[0];
				SystemInfo.graphicsDeviceName = c[1];
				AndroidDevice device = detector.Detect();
				Assert.Equal(c[2], device == null ? null : device.ToString());
			}
		}

		[Fact]
		public void QualityManagerAppliesTheDetectedOrSavedLevel()
		{
			QualitySettings.SetQualityLevel(0);
			SystemInfo.deviceModel = "Samsung GT-I9505";
			// The GT-I9505 is detected as High, applied as quality index 3 over the 0 set before.
			QualityManager quality = StartQuality();
			Assert.Equal(Level.High, quality.CurrentLevel);
			Assert.Equal(3, QualitySettings.GetQualityLevel());

			int changes = 0;
			quality.OnQualityLevelChanged += () => changes++;
			// Setting the same level twice raises the event once; Low is index 1.
			quality.CurrentLevel = Level.Low;
			quality.CurrentLevel = Level.Low;
			Assert.Equal(1, changes);
			Assert.Equal(1, QualitySettings.GetQualityLevel());

			// The next run keeps the chosen level; detection (no match here) only recommends.
			QualitySettings.SetQualityLevel(0);
			SystemInfo.deviceModel = "Acme Phone 7";
			SystemInfo.graphicsDeviceName = "";
			quality = StartQuality();
			Assert.Equal(Level.Medium, quality.RecommendedLevel);
			// No match recommends Medium, but the Low saved by the previous start is what gets
			// applied.
			Assert.Equal(Level.Low, quality.CurrentLevel);
			Assert.Equal(1, QualitySettings.GetQualityLevel());
		}

		[Fact]
		public void DuckEasesDownHoldsThenEasesBackUp()
		{
			PlayerDuck duck = new PlayerDuck(0.1f, 0.2f, 0.1f);
			duck.Duck();
			Engine.Wait(0.06f);
			duck.Update();
			// 0.84 fits an ease-out over a 0.1 s descent: 1 - (1 - 0.06 / 0.1)² = 0.84.
			Assert.Equal(0.84f, duck.DuckValue, 3);
			Engine.Wait(0.2f);
			duck.Update();
			Assert.Equal(1.0f, duck.DuckValue, 3);
			Assert.Equal(-0.75f, duck.Position.y, 3);
			Engine.Wait(0.08f);
			duck.Update();
			Assert.Equal(0.68f, duck.DuckValue, 3);
			Engine.Wait(0.08f);
			duck.Update();
			Assert.Equal(0.0f, duck.DuckValue, 3);
			Assert.False(duck.Ducking);

			// Interrupted while down, the duck eases back up at once.
			duck.Duck();
			Engine.Wait(0.12f);
			// Interrupted 0.12 s in, the duck is back at 0 only 0.12 s later, where the
			// uninterrupted duck was still fully down at 0.26 s.
			duck.Interrupt();
			Engine.Wait(0.12f);
			duck.Update();
			Assert.Equal(0.0f, duck.DuckValue, 3);
			Assert.False(duck.Ducking);
		}

		[Fact]
		public void CopPullsOutAlongItsSplineToTheLastPoint()
		{
			// As CopController.InitializeSpline: the spline root at the cop's world pose, mirrored
			// for the right side; the cop moves in its parent's (the track's) space.
			GameObject track = new GameObject("Track");
			track.transform.position = new Vector3(0, 0, 100);
			GameObject cop = new GameObject("Cop");
			cop.transform.parent = track.transform;
			cop.transform.localPosition = new Vector3(3, 0, 0);
			SplineController controller = cop.AddComponent<SplineController>();
			controller.Duration = 1.0f;

			GameObject spline = new GameObject("CopSpline");
			foreach (Vector3 point in new[] { Vector3.zero, new Vector3(2, 0, 4), new Vector3(2, 0, 10) })
			{
				GameObject p = new GameObject("Point");
				p.transform.parent = spline.transform;
				p.transform.localPosition = point;
			}
			spline.transform.localScale = new Vector3(-1, 1, 1);
			spline.transform.localPosition = cop.transform.position;
			controller.SplineRoot = spline;
			controller.Recalculate();
			controller.FollowSpline();

			// Trace: with the mirror the points sit at world (3, 0, 100), (1, 0, 104) and (1, 0,
			// 110), which in the track's space are (3, 0, 0), (1, 0, 4) and (1, 0, 10); halfway
			// through the 1 s run the cop is at the middle point, and past the end it rests on the
			// last.
			Engine.Wait(0.5f);
			Assert.Equal(1.0f, cop.transform.localPosition.x, 2);
			Assert.Equal(4.0f, cop.transform.localPosition.z, 2);
			Engine.Wait(0.6f);
			Assert.Equal(1.0f, controller.GetLastPoint().x, 3);
			Assert.Equal(10.0f, controller.GetLastPoint().z, 3);
			Assert.True(cop.transform.localPosition == controller.GetLastPoint());
		}

		// The ragdoll's random torque: RandomVector3(max) spans 0 to max on each axis.
		[Fact]
		public void RandomVectorsFallBetweenTheirBounds()
		{
			for (int i = 0; i < 50; i++)
			{
				Vector3 v = VectorUtils.RandomVector3(2.0f);
				Assert.All(new[] { v.x, v.y, v.z }, c => Assert.InRange(c, 0.0f, 2.0f));
			}
		}
	}
}
