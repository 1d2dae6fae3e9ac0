/*
 * Exercises the track's layout tools and streaming. Layouts are written to .bytes files and
 * compared with the shipped ones, read back prop by prop and segment by segment, analysed for
 * density, streamed as props around the rider, and played from the scene in test mode. Other tests
 * run editor helpers on the loaded game: prop replacement, prefab rebuilding, ragdoll copying, the
 * object pool report and the physics scene. InEditor restores the working directory and Logged
 * restores the console writer in finally, so a failing action leaves both as they were for the
 * next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Valtatro.Tests
{
	/// <summary>
	/// The track: the scene's layouts written, analysed and read back, streamed along the path in a
	/// run and played in test mode, and the developer tools beside them.
	/// </summary>
	public class TrackTests : Play
	{
		/// <summary>
		/// The expected layout files sit beside the test assembly, while Written is where editor
		/// actions put their output inside the data folder.
		/// </summary>
		static readonly string Shipped = Path.Combine(AppContext.BaseDirectory, "Resources", "Layouts");

		string Written { get { return Path.Combine(Data, "Assets", "Resources", "Layouts"); } }

		// The scene's "LayoutManagers" object (inactive in game mode, so not found by name).
		static LayoutManagers Managers()
		{
			return Engine.Objects.First(o => o.name == "LayoutManagers").GetComponent<LayoutManagers>();
		}

		/// <summary>
		/// The first layout manager is the city one, matching the order of the serialization log
		/// lines.
		/// </summary>
		static LayoutManager City { get { return Managers().LayoutManagerList[0]; } }

		static float RiderZ { get { return Track.Instance.Target.TrackPosition.z; } }

		static Prop[] ActiveProps()
		{
			return (Prop[])UnityEngine.Object.FindObjectsOfType(typeof(Prop));
		}

		static string[] Describe(Transform props)
		{
			// Each child becomes its name plus its position, sorted ordinally, so two prop sets
			// compare equal whatever the order of the children.
			return props.Cast<Transform>().Select(t => t.name + t.position).OrderBy(s => s, StringComparer.Ordinal).ToArray();
		}

		// Runs an editor action from the project folder (the data folder, holding Assets/Resources/Layouts).
		void InEditor(System.Action action)
		{
			// The output folder is created first so the action can write into it, and the old
			// working directory comes back even if the action throws.
			Directory.CreateDirectory(Written);
			string current = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(Data);
			try
			{
				action();
			}
			finally
			{
				Directory.SetCurrentDirectory(current);
			}
		}

		static string Logged(System.Action action)
		{
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			// Carriage returns are stripped so logs compare equal under either line-ending
			// convention.
			return log.ToString().Replace("\r", "");
		}


		[Fact]
		public void SerializeLayoutsWritesTheShippedLayoutFiles()
		{
			StartGame();
			string log = "";
			InEditor(() => log = Logged(Managers().SerializeLayouts));
			// City is written before tutorial, with one completion line each.
			Assert.Equal("city layout serialization complete.\ntutorial layout serialization complete.\n", log);
			foreach (string file in new[] { "city.bytes", "tutorial.bytes" })
				Assert.Equal(File.ReadAllBytes(Path.Combine(Shipped, file)), File.ReadAllBytes(Path.Combine(Written, file)));
		}

		[Fact]
		public void AWrittenLayoutFileReadsBackIntoTheSceneLayoutsSegmentsPropsAndZones()
		{
			StartGame();
			LayoutManager city = City;
			InEditor(city.Serialize);
			using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(Written, "city.bytes"))))
			{
				// The file opens with a layout count, followed by one LayoutData record per layout
				// in the scene's order.
				Assert.Equal(city.Layouts.Length, reader.ReadInt32());
				foreach (Layout layout in city.Layouts)
				{
					LayoutData data = new LayoutData();
					data.Deserialize(reader, city.PropManager, city.SegmentManager);
					List<LayoutPartitionData> partitions = new List<LayoutPartitionData>();
					// Partitions are read at offsets 0, Size, 2×Size and so on, stopping at the
					// first offset with no partition.
					for (int k = 0; data.GetPartition(k * LayoutPartition.Size) != null; k++)
						partitions.Add(data.GetPartition(k * LayoutPartition.Size));

					Assert.Equal(layout.name, data.Name);
					Assert.Equal(Describe(layout.transform.Find("Props")),
						partitions.SelectMany(p => p.Props).Select(p => p.Prop.name + p.Position).OrderBy(s => s, StringComparer.Ordinal));
					// Each segment is described by its first child's name, its position and each
					// zone's box corners: min = position + center - size/2 and max = position +
					// center + size/2. For example, position (0,0,20), a zero center and size
					// (4,2,6) give (-2,-1,17) and (2,1,23).
					Assert.Equal(layout.transform.Find("Segments").Cast<Transform>().Select(c => c.GetChild(0).name + c.position + string.Concat(
							c.Find("Zones").Cast<Transform>().Select(z => z.GetComponent<BoxCollider>()).Select(b => (b.transform.position + b.center - b.size * 0.5f) + "" + (b.transform.position + b.center + b.size * 0.5f)))),
						partitions.SelectMany(p => p.Segments).Select(s => s.Segment.name + s.Position + string.Concat(s.Zones.Select(z => z.Min + "" + z.Max))));
				}
			}
		}

		[Fact]
		public void AnalyzeLayoutsLogsEachFilesDensityTableDensestFirst()
		{
			StartGame();
			string[] lines = Logged(Managers().AnalyzeLayouts).Split('\n');
			// This header, spelled as it is, opens the first table and appears once for each
			// layout file; its rows hold the name, the maximum density and the average density.
			Assert.Equal("Name,Max Density,Average Densisty", lines[0]);
			Assert.Contains("Bonus,0.083333336,0.018518519", lines);
			Assert.Equal(2, lines.Count(l => l == "Name,Max Density,Average Densisty"));
			Assert.Contains("Transition,0.027777778,0.00077160494", lines);
			Assert.Contains("TutorialTransition,0,0", lines);
			// The seven rows after the first header form the city table. Parsing with the
			// invariant culture reads '.' as the decimal point, and the rows must already be
			// sorted densest first.
			float[] city = lines.Skip(1).Take(7).Select(l => float.Parse(l.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			Assert.Equal(city.OrderByDescending(d => d), city);
		}

		[Fact]
		public void TheTrackStreamsLayoutsAlongThePathAsTheRiderGoes()
		{
			StartGame();
			StartRun();
			// Once the rider is past 150, the props must form a window: at least one prop more
			// than 60 ahead, and none outside 14 behind to 102 ahead.
			Until(() => RiderZ > 150, 10);
			float z = RiderZ;
			Prop[] props = ActiveProps();
			Assert.Contains(props, p => p.TrackPosition.z > z + 60);
			Assert.All(props, p => Assert.InRange(p.TrackPosition.z, z - 14, z + 102));
			TrackPath path = Track.Instance.Path;
			// Props more than 5 ahead must sit on the path at their track x and z, raised by their
			// height offset, to within 0.01.
			Assert.All(props.Where(p => p.TrackPosition.z > z + 5), p =>
				Assert.True((path.GetPoint(p.TrackPosition.z, p.TrackPosition.x, 0, 1) + Vector3.up * p.HeightOffset - p.transform.position).magnitude < 0.01f, p.name + p.transform.position));
		}

		[Fact]
		public void TestModePlaysTheScenesLayoutObjectsAfterTheStart()
		{
			// The scene's Start layout, edited before the run: its theme trigger moved from 30 to 50.
			StartGame(built: () =>
			{
				// These edits are made in the built hook, ahead of StartRun, so the run plays the
				// edited scene.
				ThemeManager.Instance.Mode = ThemeManager.ThemeMode.Test;
				Managers().gameObject.SetActive(true);
				Transform trigger = City.Layouts[0].transform.Find("Props/ThemeTrigger");
				trigger.localPosition = new Vector3(0, 0, 50);
				// A prop or segment the managers don't list is written as index -1 and skipped.
				GameObject unlisted = (GameObject)UnityEngine.Object.Instantiate(trigger.gameObject);
				unlisted.name = "Unlisted";
				unlisted.transform.parent = trigger.parent;
				Transform segments = City.Layouts[0].transform.Find("Segments");
				GameObject extra = (GameObject)UnityEngine.Object.Instantiate(segments.GetChild(0).gameObject);
				extra.name = "Extra";
				extra.transform.GetChild(0).name = "Unlisted";
				extra.transform.parent = segments;
			});
			StartRun();
			// The file's Start layout (0-108), then the scene's layouts in order: its Start from 108.
			Until(() => RiderZ > 65, 10);
			float[] triggers = ActiveProps().OfType<ThemeTrigger>().Select(p => p.TrackPosition.z).ToArray();
			// The moved trigger stands at 108 + 50 = 158, and the unlisted prop and segment do not
			// stop the run from reaching it.
			Assert.Contains(158, triggers);
		}

		// Issue 17: the scene's layout props stand still and have no rigidbody, so they raise no
		// triggers among themselves.
		[Fact]
		public void PropsThatNeverMovedRaiseNoTriggers()
		{
			string log = Logged(() => StartGame(built: () =>
			{
				ThemeManager.Instance.Mode = ThemeManager.ThemeMode.Test;
				Managers().gameObject.SetActive(true);
			}));
			// The captured log must hold no NullReferenceException, and no achievement may have
			// been recorded.
			Assert.DoesNotContain("NullReferenceException", log);
			Assert.Empty(GameManager.Instance.Game.Achievements);
		}

		[Fact]
		public void TestSceneLoadsTheGameBesideItAndRemovesThemesCopsAndTheTestLight()
		{
			// The Test scene holds only a light and a TestScene set to Game, and two frames are
			// enough for Game to load beside it.
			Engine.RegisterScene("Test", () =>
			{
				new GameObject("TestLight");
				new GameObject("TestScene").AddComponent<TestScene>().SceneName = "Game";
			});
			Load("Test");
			Engine.Frames(2);
			Assert.Equal("Game", Engine.LoadedScene);
			Assert.NotNull(GameObject.Find("TestScene"));
			Assert.NotNull(GameObject.Find("Track"));
			Assert.Null(GameObject.Find("Themes"));
			Assert.Null(GameObject.Find("Cops"));
			Assert.Null(GameObject.Find("TestLight"));
		}

		[Fact]
		public void ReplacePropAndGetNewPrefabRebuildPropsWhereTheOldOnesWere()
		{
			StartGame();
			LayoutManager city = City;
			// Prop 0 will be replaced by prop 1 in layout 1. The first child's ProbabilityGroup
			// and HillScale get non-default values so that their copying to the new prop can be
			// checked.
			city.PropToReplace = city.PropManager.Props[0].gameObject;
			city.PropReplaceWith = city.PropManager.Props[1].gameObject;
			Transform props = city.Layouts[1].transform.Find("Props");
			Prop first = props.GetChild(0).GetComponent<Prop>();
			first.ProbabilityGroup = 2;
			first.HillScale = 0.5f;
			string[] before = Describe(props);

			city.Layouts[1].ReplaceProp(city.PropToReplace, city.PropReplaceWith, 2);
			// Every position stays the same; only the Coin names become Ruby.
			Assert.Equal(before.Select(s => s.Replace("Coin", "Ruby")).OrderBy(s => s, StringComparer.Ordinal), Describe(props));
			Prop ruby = props.Cast<Transform>().Single(t => t.position == new Vector3(-6, 0, 10)).GetComponent<Prop>();
			Assert.Equal("Ruby", ruby.name);
			// The scale argument 2 becomes a local scale of (2,2,2).
			Assert.Equal(new Vector3(2, 2, 2), ruby.transform.localScale);
			Assert.Equal(2, ruby.ProbabilityGroup);
			Assert.Equal(0.5f, ruby.HillScale);

			// The prop list is initialised again before a prefab is built from layout 2.
			city.PropManager.Initialize();
			Layout powerUps = city.Layouts[2];
			Transform[] old = powerUps.transform.Find("Props").Cast<Transform>().ToArray();
			GameObject copy = powerUps.GetNewPrefab(city);
			Assert.Equal("PowerUps", copy.name);
			Assert.Equal(Describe(powerUps.transform.Find("Props")), Describe(copy.transform.Find("Props")));
			Assert.Equal(old.Select(t => t.GetComponent<PowerUpPickup>()).Where(p => p).Select(p => p.Type + " " + p.AlwaysActive),
				copy.GetComponentsInChildren<PowerUpPickup>().Select(p => p.Type + " " + p.AlwaysActive));
			// The layout's own prop transforms stay in place, and the copy is a separate object
			// with the same names, positions and pickups.
			Assert.Equal(old, powerUps.transform.Find("Props").Cast<Transform>());
		}

		[Fact]
		public void CopyRagdollCopiesCollidersBodiesAndJointsByBoneName()
		{
			StartGame();
			Character[] riders = CharacterManager.Instance.GetComponentsInChildren<Character>();
			GameObject source = (GameObject)UnityEngine.Object.Instantiate(riders[0].RagdollCharacter);
			// The source bone gets a rotation, a capsule, a body and a joint with distinct values,
			// so each copied field can be checked on the destination bone of the same name.
			Transform body = source.transform.Find("Root/Body");
			body.localRotation = Quaternion.Euler(0, 0, 30);
			CapsuleCollider capsule = body.gameObject.AddComponent<CapsuleCollider>();
			capsule.radius = 0.3f;
			capsule.direction = 2;
			body.gameObject.AddComponent<Rigidbody>().mass = 30;
			body.gameObject.AddComponent<CharacterJoint>().swing1Limit = new SoftJointLimit { limit = 40 };

			CopyRagdoll tool = new GameObject("CopyRagdoll").AddComponent<CopyRagdoll>();
			tool.Source = source;
			tool.Dest = riders[1].RagdollCharacter;
			// Empty prefixes make bones match on identical names.
			tool.SourcePrefix = tool.DestPrefix = "";
			tool.Copy();

			// The result is found by Unity's "(Clone)" suffix on the destination's name.
			GameObject copy = GameObject.Find(riders[1].RagdollCharacter.name + "(Clone)");
			Transform copied = copy.transform.Find("Root/Body");
			Assert.Equal(body.localRotation, copied.localRotation);
			Assert.Equal(0.3f, copied.GetComponent<CapsuleCollider>().radius);
			Assert.Equal(2, copied.GetComponent<CapsuleCollider>().direction);
			Assert.Equal(30, copied.GetComponent<Rigidbody>().mass);
			Assert.Equal(40, copied.GetComponent<CharacterJoint>().swing1Limit.limit);
			// The joint is reconnected to the clone's own Root body, not to the source's.
			Assert.Same(copy.transform.Find("Root").GetComponent<Rigidbody>(), copied.GetComponent<CharacterJoint>().connectedBody);
			Assert.NotNull(copied.GetComponent<EnhancedCharacterJoint>());
			Assert.Equal(10, copy.transform.Find("Board").GetComponent<Rigidbody>().mass);
		}

		[Fact]
		public void PoolReportIsLoggedAndAPreinstantiatorIsGenerated()
		{
			StartGame();
			string report = Logged(ObjectPool.Instance.Report);
			Assert.Contains("Coin\t", report);
			// The total is the number after the report's last '='. For example, "Total = 120"
			// gives 120, and the second report must then end with "Total = 240".
			int total = int.Parse(report.Substring(report.LastIndexOf('=') + 1));
			Assert.True(total > 0, report);
			ObjectPool.Instance.GeneratePreinstantiator();
			Assert.NotNull(GameObject.Find("Preinstantiator").GetComponent<Preinstantiator>());
			// The frame that runs the preinstantiator must log nothing.
			Assert.Equal("", Logged(Engine.Frame));
			// The preinstantiator made as many again of each.
			report = Logged(ObjectPool.Instance.Report);
			Assert.EndsWith("Total = " + 2 * total + "\n", report);
		}

		[Fact]
		public void PhysicsTestFlipsFiftyPropsAFrame()
		{
			Engine.RegisterScene("Physics", () =>
			{
				GameObject tree = Engine.MakePrefab("Tree");
				// A kinematic body is not moved by physics, so the props stay where they are
				// placed.
				tree.AddComponent<Rigidbody>().isKinematic = true;
				new GameObject("PhysicsTest").AddComponent<PhysicsTest>().Prop = tree;
			});
			Load("Physics");
			Engine.Frame();
			// 100x100 props, of which the 300 trees start hidden and the first 50 show.
			Assert.Equal(10000 - 300 + 50, UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)).Length);
		}
	}
}
