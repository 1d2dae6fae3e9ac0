using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Unity's "Ignore Raycast" layer: pickups, pads and triggers sit here, out of the rider's
	/// ground raycasts (PlayerState.RaycastMask is the Default layer, where the obstacles are).
	/// </summary>
	const int IgnoreRaycastLayer = 2;

	/// <summary>
	/// The track: path, themes, prop and segment prefabs, the streaming controller and the layouts
	/// the themes' files were written from. ThemeManager comes before TrackController, whose Awake
	/// registers with it.
	/// </summary>
	static void BuildTrack()
	{
		Track track = Object("Track").AddComponent<Track>();
		track.Width = 18;
		track.LaneCount = 3;
		track.SegmentWall = ColliderPrefab("SegmentWall", new Vector3(0, 5, 0), new Vector3(18, 10, 1));
		track.SegmentFloor = ColliderPrefab("SegmentFloor", new Vector3(0, -0.5f, 0), new Vector3(18, 1, 36));

		Object("TrackPath").AddComponent<TrackPath>();

		GameObject themes = Object("Themes");
		ThemeManager themeManager = themes.AddComponent<ThemeManager>();
		Theme city = NewTheme("City", themes.transform, "city", new Color(0.55f, 0.55f, 0.6f));
		city.LayoutSequence = new string[] { "Coins", "PowerUps", "Obstacles" };
		Theme tutorial = NewTheme("Tutorial", themes.transform, "tutorial", new Color(0.6f, 0.6f, 0.55f));
		tutorial.LayoutSequence = new string[] { "TutorialLanes", "TutorialJump", "TutorialDuck", "TutorialBoost" };
		tutorial.Tutorial = true;

		GameObject ambience = Object("CityAmbience", themes.transform);
		AudioSource sound = ambience.AddComponent<AudioSource>();
		sound.clip = AudioClip.Create("CityAmbience", 20.0f);
		sound.loop = true;
		sound.playOnAwake = false;
		ambience.AddComponent<ThemedAudio>().Theme = city;
		GameObject dust = Object("CityDust", themes.transform);
		dust.AddComponent<ParticleSystem>().loop = true;
		dust.AddComponent<ThemedParticles>().Theme = city;

		PropManager propManager = Object("PropManager").AddComponent<PropManager>();
		propManager.Props = TrackProps();
		SegmentManager segmentManager = Object("SegmentManager").AddComponent<SegmentManager>();
		segmentManager.Segments = new Segment[]
		{
			SegmentPrefab("SegmentFlat"),
			SegmentPrefab("SegmentBlock"),
		};

		themeManager.Themes = new Theme[] { city, tutorial };
		themeManager.TestTheme = city;
		themeManager.PropManager = propManager;
		themeManager.SegmentManager = segmentManager;
		themeManager.Mode = ThemeManager.ThemeMode.Game;

		TrackController controller = Object("TrackController").AddComponent<TrackController>();
		controller.Pylon = Engine.MakePrefab("Pylon");
		controller.Pylon.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		controller.Pylon.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Pylon"));
		controller.ThemeTransition = BuildLayouts(propManager, segmentManager, themeManager.TestMode);
	}

	static Theme NewTheme(string name, Transform parent, string id, Color ambient)
	{
		Theme theme = Object(name, parent).AddComponent<Theme>();
		theme.Id = id;
		theme.LayoutResourceName = id;
		theme.AmbientLight = ambient;
		theme.SegmentMaterial = new Material(Shader.Find("Segment"));
		theme.SegmentMaterial.name = name + "Segment";
		theme.SegmentColor = new Texture2D(1, 1);
		theme.SegmentColor.name = name + "Color";
		return theme;
	}

	/// <summary>
	/// A plain collider the ragdoll lands on after a crash; out of the rider's raycasts.
	/// </summary>
	static GameObject ColliderPrefab(string name, Vector3 center, Vector3 size)
	{
		GameObject prefab = Engine.MakePrefab(name);
		prefab.layer = IgnoreRaycastLayer;
		BoxCollider box = prefab.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		return prefab;
	}

	/// <summary>
	/// An 18 x 18 piece of road, flat in layout space and symmetric, so it is its own mirror. Its
	/// zones are placed beside it in each layout (see Layouts.cs).
	/// </summary>
	static Segment SegmentPrefab(string name)
	{
		GameObject prefab = Engine.MakePrefab(name);
		prefab.tag = "Segment";
		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = new Vector3[] { new Vector3(-9, 0, -9), new Vector3(9, 0, -9), new Vector3(-9, 0, 9), new Vector3(9, 0, 9) };
		mesh.normals = new Vector3[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
		mesh.triangles = new int[] { 0, 2, 1, 1, 2, 3 };
		prefab.AddComponent<MeshFilter>().sharedMesh = mesh;
		prefab.AddComponent<MeshRenderer>();
		Segment segment = prefab.AddComponent<Segment>();
		segment.MirrorSegment = segment;
		return segment;
	}

	/// <summary>
	/// Every prop prefab, in the order baked into the layout files.
	/// </summary>
	static Prop[] TrackProps()
	{
		AudioClip coinSound = AudioClip.Create("CoinSound", 0.3f);
		AudioClip pickupSound = AudioClip.Create("PickupSound", 0.5f);

		CoinPickup coin = PropPrefab<CoinPickup, CoinPickupTemplate>("Coin", IgnoreRaycastLayer, 2, 0, 2, 2);
		coin.Template.CollisionSound = coinSound;
		CoinPickup ruby = PropPrefab<CoinPickup, CoinPickupTemplate>("Ruby", IgnoreRaycastLayer, 2, 0, 2, 2);
		ruby.Template.CollisionSound = coinSound;
		((CoinPickupTemplate)ruby.Template).IsRuby = true;
		((CoinPickupTemplate)ruby.Template).Coins = 10;

		BoostPickup boost = PropPrefab<BoostPickup, PropTemplate>("BoostPickup", IgnoreRaycastLayer, 2, 0, 2, 2);
		boost.Probabilities = new float[] { 0.5f, 0.4f, 0.3f, 0.2f, 0.1f, 0.0f };
		boost.FailSound = AudioClip.Create("BoostFail", 0.5f);
		Prop[] pickups =
		{
			boost,
			PropPrefab<ShieldPickup, PropTemplate>("ShieldPickup", IgnoreRaycastLayer, 2, 0, 2, 2),
			PropPrefab<CoinMagnetPickup, PropTemplate>("CoinMagnetPickup", IgnoreRaycastLayer, 2, 0, 2, 2),
			PropPrefab<Coins2xPickup, PropTemplate>("Coins2xPickup", IgnoreRaycastLayer, 2, 0, 2, 2),
			PropPrefab<FluxResistorPickup, PropTemplate>("FluxResistorPickup", IgnoreRaycastLayer, 2, 0, 2, 2),
			PropPrefab<RocketPickup, PropTemplate>("RocketPickup", IgnoreRaycastLayer, 2, 0, 2, 2),
		};
		foreach (Prop pickup in pickups)
			pickup.Template.CollisionSound = pickupSound;
		((RocketPickup)pickups[5]).AchievementId = "unlockGopher";

		// The layouts' power-up placeholder: never spawned itself, it hands out one of the pickups.
		GameObject placeholder = Engine.MakePrefab("PowerUp");
		PowerUpPickupTemplate powerUps = placeholder.AddComponent<PowerUpPickupTemplate>();
		powerUps.PowerUps = pickups;
		placeholder.AddComponent<PowerUpPickup>().Template = powerUps;

		BoostPad pad = PropPrefab<BoostPad, BoostPadTemplate>("BoostPad", IgnoreRaycastLayer, 4, 0, 2, 3);
		pad.Template.CollisionSound = AudioClip.Create("BoostPadSound", 0.5f);

		// The ramp's trigger is a child collider that reports to the BoostPad on its parent. Its
		// lift gives 3.4 s of air, and jumps chained in the air take it past 4 s (the big-air goals).
		GameObject rampObject = Engine.MakePrefab("BoostRamp");
		GameObject rampTrigger = new GameObject("Trigger");
		rampTrigger.transform.parent = rampObject.transform;
		rampTrigger.layer = IgnoreRaycastLayer;
		Box(rampTrigger, 4, 0, 2, 3);
		rampTrigger.AddComponent<ChildCollider>();
		BoostPadTemplate rampTemplate = rampObject.AddComponent<BoostPadTemplate>();
		rampTemplate.Acceleration = new Vector3(0, 200, 40);
		rampTemplate.MaxSpeedIncrement = 10;
		rampTemplate.Duration = 1.25f;
		rampTemplate.Tilt = -25;
		rampTemplate.CollisionSound = pad.Template.CollisionSound;
		BoostPad ramp = rampObject.AddComponent<BoostPad>();
		ramp.Template = rampTemplate;

		// Obstacles, one per crash kind, on the Default layer the rider's raycasts see: jump the
		// barrier, change lane for the wall, jump the hole, duck under the laser.
		Obstacle barrier = ObstaclePrefab("Barrier", PlayerController.CrashType.Fly, true, 5, 0, 2);
		Obstacle wall = ObstaclePrefab("Wall", PlayerController.CrashType.Splat, false, 5, 0, 6);
		Obstacle hole = ObstaclePrefab("Hole", PlayerController.CrashType.Fall, false, 5, 0, 1.5f);
		Obstacle laser = ObstaclePrefab("Laser", PlayerController.CrashType.Burn, false, 5, 2.5f, 4);

		BonusTrigger bonus = PropPrefab<BonusTrigger, PropTemplate>("BonusTrigger", IgnoreRaycastLayer, 18, -1, 6, 1);
		bonus.Notification = NotificationPrefab("BonusNotification");
		bonus.Notification.GetComponent<Notification>().Text = "Bonus!";

		return new Prop[]
		{
			coin, ruby, placeholder.GetComponent<PowerUpPickup>(),
			pickups[0], pickups[1], pickups[2], pickups[3], pickups[4], pickups[5],
			pad, ramp,
			barrier, wall, hole, laser,
			bonus,
			PropPrefab<ThemeTrigger, PropTemplate>("ThemeTrigger", IgnoreRaycastLayer, 18, -1, 6, 1),
			PropPrefab<TutorialTrigger, PropTemplate>("TutorialTrigger", IgnoreRaycastLayer, 18, -1, 6, 1),
		};
	}

	/// <summary>
	/// A prop prefab with its template on the same object and a trigger box width x depth between
	/// the heights bottom and top over the road.
	/// </summary>
	static P PropPrefab<P, T>(string name, int layer, float width, float bottom, float top, float depth) where P : Prop where T : PropTemplate
	{
		GameObject prefab = Engine.MakePrefab(name);
		prefab.layer = layer;
		Box(prefab, width, bottom, top, depth);
		P prop = prefab.AddComponent<P>();
		prop.Template = prefab.AddComponent<T>();
		return prop;
	}

	static Obstacle ObstaclePrefab(string name, PlayerController.CrashType crash, bool destructible, float width, float bottom, float top)
	{
		Obstacle obstacle = PropPrefab<Obstacle, PropTemplate>(name, 0, width, bottom, top, 2);
		obstacle.Template.CrashType = crash;
		obstacle.Template.Destructible = destructible;
		obstacle.Template.ExplodeOnCrash = destructible;
		obstacle.Template.CollisionSound = AudioClip.Create(name + "Sound", 0.5f);
		if (destructible)
		{
			GameObject explosion = Engine.MakePrefab(name + "Explosion");
			ParticleSystem debris = explosion.AddComponent<ParticleSystem>();
			debris.duration = 1.0f;
			debris.startLifetime = 1.0f;
			explosion.AddComponent<global::Explosion>();
			obstacle.Template.Explosion = explosion;
		}
		return obstacle;
	}

	static void Box(GameObject go, float width, float bottom, float top, float depth)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0, (bottom + top) * 0.5f, 0);
		box.size = new Vector3(width, top - bottom, depth);
	}
}
