/*
 * Builds the game scene in code by creating named GameObjects and setting the fields of the
 * components added to them. BuildServices, BuildContent and BuildWorld each fill their own part of
 * the hierarchy, and BuildContent calls the power-up, character and tutorial builders in turn.
 * Most managers follow one pattern: create a parent object, fill its children, then add the
 * manager component last. Several managers also read their children back with
 * GetComponentsInChildren, so those lists hold only what was created earlier in the same method.
 * The nested World class holds the shared builders, and the only shared state is the RiderLayer
 * constant.
 */
using AndroidDeviceDetection;
using Leaderboards;
using Quality;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The rider's layer. The ground raycasts use the Default layer only (PlayerState.RaycastMask),
	/// so the rider never stands on itself; pickups and trigger-only props belong on a layer outside
	/// that mask (Ignore Raycast).
	/// </summary>
	const int RiderLayer = 8;

	/// <summary>
	/// The service singletons, in the order their Awake and Start need.
	/// </summary>
	static void BuildServices()
	{
		// The components are added in the order of these lines, so moving a line changes the order
		// in which the services appear in the scene.
		Object("SaveManager").AddComponent<SaveManager>();
		Object("SettingsManager").AddComponent<SettingsManager>();
		Object("ConfigManager").AddComponent<ConfigManager>();
		Object("AnalyticsManager").AddComponent<AnalyticsManager>();

		// One object carries the detector and the three quality components, so they sit side by
		// side on the same GameObject.
		GameObject quality = Object("QualityManager");
		AndroidDeviceDetector detector = quality.AddComponent<AndroidDeviceDetector>();
		// Resources.Load returns null when the asset is missing, and casting null to TextAsset
		// still gives null, so a missing list leaves the field empty rather than throwing here.
		detector.DeviceList = (TextAsset)Resources.Load("DeviceList", typeof(TextAsset));
		detector.GPUList = (TextAsset)Resources.Load("GPUList", typeof(TextAsset));
		// The four thresholds rise in steps of 20, one per tier from Low to VeryHigh. What they
		// are compared against is decided inside AndroidDeviceDetector.
		detector.LowThreshold = 20;
		detector.MediumThreshold = 40;
		detector.HighThreshold = 60;
		detector.VeryHighThreshold = 80;
		quality.AddComponent<QualityManager>().MinLightmapLevel = Level.Medium;
		quality.AddComponent<FramerateQuality>();
		quality.AddComponent<ShaderQuality>();

		// Both music tracks are created as children before MusicManager is added. Only MenuMusic
		// gets PlayOnAwake set to true.
		Object("AudioManager").AddComponent<AudioManager>();
		GameObject music = Object("MusicManager");
		World.Music("GameMusic", music.transform, false);
		World.Music("MenuMusic", music.transform, true);
		music.AddComponent<MusicManager>();

		Object("ObjectPool").AddComponent<ObjectPool>();
		// This holder gets no component; it only takes a place in the hierarchy.
		Object("Cameras");
		// The prefab gets an orthographic Camera. Its LightmapCamera component, not the
		// GameObject, is handed to LightmapPool as the template.
		GameObject lightmapCamera = Engine.MakePrefab("LightmapCamera");
		lightmapCamera.AddComponent<Camera>().orthographic = true;
		Object("LightmapPool").AddComponent<LightmapPool>().LightmapCameraTemplate = lightmapCamera.AddComponent<LightmapCamera>();
		Object("MaterialPool").AddComponent<MaterialPool>().TransitionMaterialTemplate = World.Material("Transition");

		Object("ReviewManager").AddComponent<ReviewManager>();
		Object("GameManager").AddComponent<GameManager>().SessionPlayLimit = 3;
		Object("ScreenManager").AddComponent<ScreenManager>();
		Object("FramerateTracker").AddComponent<FramerateTracker>();
		Object("PrewarmShaders").AddComponent<PrewarmShaders>();
		Object("AltaLorManager").AddComponent<AltaLorManager>();

		// Friends and Global are one platform board read with and without the social filter.
		const string platformBoard = "distance";
		// The single board id here is the same constant that every Board call below stores in its
		// ProviderId field, so renaming it in one place renames it everywhere.
		Object("GooglePlayManager").AddComponent<GooglePlayManager>().LeaderboardIds = new string[] { platformBoard };

		GameObject products = Object("ProductManager");
		// Details is derived in World.Product. For example, coins_pack_1 gives "5000 coins" and
		// lives_pack_1 gives "10 lives", while double_coins, with both amounts zero, falls back to
		// its name "Double Coins".
		World.Product("coins_pack_1", "Pile of Coins", 5000, 0, products.transform);
		World.Product("coins_pack_2", "Bag of Coins", 20000, 0, products.transform);
		World.Product("coins_pack_3", "Chest of Coins", 50000, 0, products.transform);
		World.Product("lives_pack_1", "Handful of Lives", 0, 10, products.transform);
		World.Product("lives_pack_2", "Heap of Lives", 0, 30, products.transform);
		World.Product("double_coins", "Double Coins", 0, 0, products.transform).Description = "Every coin counts twice, forever.";
		World.Product("fusion_pack", "Fusion Pack", 0, 0, products.transform).Description = "Play as often as you like: no more board charging.";
		ProductManager productManager = products.AddComponent<ProductManager>();
		// These two ids repeat the product ids given above; changing one without the other breaks
		// the match between them.
		productManager.DoubleCoinsIabId = "double_coins";
		productManager.FusionPackIabId = "fusion_pack";

		GameObject leaderboards = Object("LeaderboardManager");
		// Each of the three providers gets the same pair of boards: Friends with social set to
		// true, and Global with social set to false. Only the mock boards are seeded with entries.
		GameObject googlePlay = World.Provider<GooglePlayLeaderboardProvider>("GooglePlay", "Google Play", leaderboards.transform);
		World.Board<Leaderboard>("Friends", platformBoard, true, googlePlay.transform);
		World.Board<Leaderboard>("Global", platformBoard, false, googlePlay.transform);
		GameObject gameCenter = World.Provider<GameCenterLeaderboardProvider>("GameCenter", "Game Center", leaderboards.transform);
		World.Board<Leaderboard>("Friends", platformBoard, true, gameCenter.transform);
		World.Board<Leaderboard>("Global", platformBoard, false, gameCenter.transform);
		GameObject mock = World.Provider<MockLeaderboardProvider>("Mock", "Mock", leaderboards.transform);
		GameObject friends = World.Board<MockLeaderboard>("Friends", platformBoard, true, mock.transform);
		// Dana appears on both mock boards with the same score. Each entry is a separate child
		// object under its own board, so the repeated name does not clash.
		World.Entry("Dana", 900, friends.transform);
		World.Entry("Kit", 400, friends.transform);
		World.Entry("Sam", 150, friends.transform);
		GameObject global = World.Board<MockLeaderboard>("Global", platformBoard, false, mock.transform);
		World.Entry("Ace", 25000, global.transform);
		World.Entry("Dana", 900, global.transform);
		// The manager is added after every provider and board already exists under this object.
		leaderboards.AddComponent<LeaderboardManager>();
	}

	/// <summary>
	/// The game's content: achievements, actions, stats, power-ups, riders, tutorial and cops.
	/// </summary>
	static void BuildContent()
	{
		Object("AccountManager").AddComponent<AccountManager>();

		GameObject achievements = Object("AchievementManager");
		Transform a = achievements.transform;
		// Goal 1 makes ShowProgress false in World.Achievement, while smash10 and jumpOver10, with
		// goal 10, get ShowProgress true.
		Achievement bigAir1 = World.Achievement("bigAir1", "Big Air", "Stay in the air for 2 seconds", 1, a);
		bigAir1.Coins = 100;
		// ParentId chains the three air-time tiers: bigAir2 points to bigAir1, and bigAir3 points
		// to bigAir2.
		World.Achievement("bigAir2", "Bigger Air", "Stay in the air for 3 seconds", 1, a).ParentId = "bigAir1";
		World.Achievement("bigAir3", "Biggest Air", "Stay in the air for 4 seconds", 1, a).ParentId = "bigAir2";
		Achievement newHighScore = World.Achievement("newHighScore", "New High Score", "Beat your best score", 1, a);
		newHighScore.SaveComplete = false;
		newHighScore.Primary = true;
		Achievement passFriend = World.Achievement("passFriend", "Passed", "Pass a friend's score", 1, a);
		passFriend.SaveComplete = false;
		// This id is repeated as Gopher's AchievementId in BuildCharacters, which links the
		// achievement to that rider.
		Achievement unlockGopher = World.Achievement("unlockGopher", "Rocket Collector", "Collect 3 rockets to unlock Gopher", 3, a);
		unlockGopher.SaveProgress = true;
		unlockGopher.ProgressNotificationInterval = 1;
		World.Achievement("city1", "City Rider", "Ride into the city", 1, a);
		Achievement smash10 = World.Achievement("smash10", "Wrecking Ball", "Smash 10 obstacles", 10, a);
		Achievement jumpOver10 = World.Achievement("jumpOver10", "Hurdler", "Jump over 10 obstacles", 10, a);
		smash10.SaveProgress = true;
		jumpOver10.SaveProgress = true;
		// Group creates two tiers and returns only the second. Here coins1 is "Collect 100 coins"
		// with goal 100, and coins2 is "Coin Collector II", "Collect 1000 coins", with goal 1000.
		// The Coins = 250 reward is therefore set on coins2 alone, and the same holds for the
		// rubies and distance groups.
		World.Group("coins", "Coin Collector", "Collect {0} coins", 100, 1000, a).Coins = 250;
		World.Group("rubies", "Ruby Hunter", "Collect {0} rubies", 5, 25, a).Lives = 3;
		World.Group("distance", "Long Hauler", "Ride {0} meters", 1000, 5000, a).Coins = 500;
		AchievementManager achievementManager = achievements.AddComponent<AchievementManager>();
		// AddRange needs Achievements to already hold a list. GetComponentsInChildren returns
		// every Achievement created above, including the group tiers, since all of them are
		// children of this object.
		achievementManager.Achievements.AddRange(achievements.GetComponentsInChildren<Achievement>());
		achievementManager.NotificationTemplate = NotificationPrefab("AchievementNotification");

		GameObject actions = Object("ActionManager");
		// The three boost actions pass no stat ids, so params gives them an empty array.
		World.Action("boost", "Boost", 10, 0, actions.transform);
		World.Action("boostPad", "Boost Pad", 25, 0, actions.transform);
		World.Action("boostRamp", "Boost Ramp", 50, 0, actions.transform);
		// Every stat id named in these calls (cleanGetaways, jumpOvers, copsOutrun, slideUnders,
		// smashes, copsSurvived) has a matching entry in statList below.
		World.Action("cleanGetaway", "Clean Getaway", 500, 0, actions.transform, "cleanGetaways");
		// jumpOver and slideUnder are the only actions with a non-zero combine time, 0.5 seconds.
		// The jump and smash actions also link their ten-count achievements.
		World.Action("jumpOver", "Jump Over", 50, 0.5f, actions.transform, "jumpOvers").Achievements = new Achievement[] { jumpOver10 };
		World.Action("outrunCop", "Outrun", 250, 0, actions.transform, "copsOutrun");
		World.Action("slideUnder", "Slide Under", 50, 0.5f, actions.transform, "slideUnders");
		World.Action("smash", "Smash", 100, 0, actions.transform, "smashes").Achievements = new Achievement[] { smash10 };
		World.Action("surviveCop", "Survivor", 250, 0, actions.transform, "copsSurvived");
		ActionManager actionManager = actions.AddComponent<ActionManager>();
		// This is read after all nine actions exist as children, so the array holds every one of
		// them.
		actionManager.Actions = actions.GetComponentsInChildren<Action>();
		actionManager.NotificationTemplate = NotificationPrefab("ActionNotification");

		GameObject stats = Object("StatManager");
		// The list is flat triples of id, display name and units. That makes 26 stats in 78
		// strings. Its length must stay a multiple of three, or the loop reads past the end at i +
		// 1 or i + 2.
		string[] statList =
		{
			"distance", "Distance", "m", "bestDistance", "Best Distance", "m", "plays", "Plays", "",
			"coins", "Coins", "", "rubies", "Rubies", "", "airTime", "Air Time", "s", "bestAirTime", "Best Air Time", "s",
			"jumps", "Jumps", "", "ducks", "Ducks", "", "laneChanges", "Lane Changes", "", "crashes", "Crashes", "",
			"revives", "Revives", "", "boostPickUps", "Boosts Collected", "", "boostUses", "Boosts Used", "",
			"shieldPickUps", "Shields Collected", "", "coinMagnetPickUps", "Coin Magnets Collected", "",
			"fluxPickUps", "Flux Resistors Collected", "", "fluxUses", "Flux Resistors Used", "",
			"copsSpawned", "Cops Spotted", "", "hitByCop", "Cop Hits", "", "copsOutrun", "Cops Outrun", "",
			"copsSurvived", "Cops Survived", "", "cleanGetaways", "Clean Getaways", "", "jumpOvers", "Jump Overs", "",
			"slideUnders", "Slide Unders", "", "smashes", "Smashes", "",
		};
		StatManager statManager = stats.AddComponent<StatManager>();
		// The loop steps by three. At i = 0 it reads "distance", "Distance", "m", and at i = 3 it
		// reads "bestDistance", "Best Distance", "m". Each stat becomes a child object named by
		// its id.
		for (int i = 0; i < statList.Length; i += 3)
		{
			Stat stat = Object(statList[i], stats.transform).AddComponent<Stat>();
			stat.Id = statList[i];
			stat.Name = statList[i + 1];
			stat.Units = statList[i + 2];
			statManager.Stats.Add(stat);
		}

		// The power-ups, riders and tutorial are built after the stats. The cops come last, and
		// their template is built by CopPrefab.
		BuildPowerUps();
		BuildCharacters();
		BuildTutorial();
		Object("Cops").AddComponent<CopManager>().CopTemplate = CopPrefab();
	}

	/// <summary>
	/// The five power-ups, each with its levels as children (child order = level index; the
	/// player starts on level 0, so its cost is 0).
	/// </summary>
	static void BuildPowerUps()
	{
		GameObject manager = Object("PowerUpManager");
		// costs and slots both have six entries, and each loop indexes slots with the same i it
		// uses for costs. The two arrays must keep the same length.
		int[] costs = { 0, 250, 500, 1000, 2500, 5000 };
		int[] slots = { 2, 2, 3, 3, 4, 4 };

		PowerUp boost = World.PowerUp("Boost", manager.transform);
		for (int i = 0; i < costs.Length; i++)
		{
			// The description uses the same expressions as the fields below. Level 0 reads "Holds
			// 2 boosts, each lasting 2 seconds", and level 5 reads "Holds 4 boosts, each lasting
			// 4.5 seconds". Changing Duration or Slots without changing the text makes them
			// disagree.
			BoostLevel level = World.Level<BoostLevel>(boost, i, costs[i], "Holds " + slots[i] + " boosts, each lasting " + (2 + 0.5f * i) + " seconds");
			level.Slots = slots[i];
			level.Acceleration = 60;
			// MaxSpeedIncrease rises from 15 at level 0 to 25 at level 5. Boost levels get no
			// Spawning call, so their spawn fields keep PowerUpLevel's defaults.
			level.MaxSpeedIncrease = 15 + 2 * i;
			level.Tilt = -10;
			level.Duration = 2 + 0.5f * i;
		}

		PowerUp shield = World.PowerUp("Shield", manager.transform);
		shield.HeldObject = World.Held("ShieldHeld");
		shield.EffectObject = ShieldEffectPrefab();
		for (int i = 0; i < costs.Length; i++)
		{
			// 1 + i / 2 uses integer division. Levels 0 and 1 absorb 1 hit, levels 2 and 3 absorb
			// 2, and levels 4 and 5 absorb 3.
			ShieldLevel level = World.Level<ShieldLevel>(shield, i, costs[i], "Absorbs " + (1 + i / 2) + " hits");
			// The gap between pickups shrinks from 800 at level 0 to 400 at level 5, while the
			// probability grows from 0.3 to 0.55.
			World.Spawning(level, 300, 800 - 80 * i, 300, 0.3f + 0.05f * i);
			level.MaxHits = 1 + i / 2;
			level.HitDuration = 1;
		}

		PowerUp coinMagnet = World.PowerUp("CoinMagnet", manager.transform);
		coinMagnet.HeldObject = World.Held("CoinMagnetHeld");
		for (int i = 0; i < costs.Length; i++)
		{
			CoinMagnetLevel level = World.Level<CoinMagnetLevel>(coinMagnet, i, costs[i], "Pulls in coins for " + (5 + 2 * i) + " seconds");
			World.Spawning(level, 200, 700 - 70 * i, 300, 0.3f + 0.05f * i);
			// Only the z reach of the range grows, from 20 at level 0 to 45 at level 5. The
			// duration goes from 5 to 15 seconds.
			level.Range = new Vector3(12, 20, 20 + 5 * i);
			level.TravelTime = 0.4f;
			level.Duration = 5 + 2 * i;
			// Rubies are attracted from level 3 upward, so levels 3, 4 and 5 have this set.
			level.AttractRubies = i >= 3;
		}

		PowerUp fluxResistor = World.PowerUp("FluxResistor", manager.transform);
		for (int i = 0; i < costs.Length; i++)
		{
			FluxResistorLevel level = World.Level<FluxResistorLevel>(fluxResistor, i, costs[i], "Slows time for " + (3 + i) + " seconds");
			// The gap runs from 1200 down to 700. The duration goes from 3 seconds at level 0 to 8
			// seconds at level 5.
			World.Spawning(level, 500, 1200 - 100 * i, 500, 0.3f + 0.05f * i);
			level.Duration = 3 + i;
		}

		// Double Coins is bought, not upgraded: one level, and no saved player level.
		PowerUp coins2x = World.PowerUp("Coins2x", manager.transform);
		coins2x.SaveState = false;
		// The single level has index 0 and cost 0. It is given zero for both the until and after
		// distances, a 1500 gap, and a probability of 0.3.
		World.Spawning(World.Level<Coins2xLevel>(coins2x, 0, 0, "Every coin counts twice"), 0, 1500, 0, 0.3f);

		// PowerUpManager is added only after all five power-ups and their levels exist as
		// children.
		manager.AddComponent<PowerUpManager>();
	}

	/// <summary>
	/// Three riders in carousel order: Fox (free), Panther (bought with coins) and Gopher
	/// (unlocked by the rocket achievement).
	/// </summary>
	static void BuildCharacters()
	{
		GameObject manager = Object("CharacterManager");
		// Name is set from the id, so the ids Fox, Panther and Gopher double as display names. Fox
		// sets neither Coins nor AchievementId.
		World.Rider("Fox", "A quick-witted courier who never misses a delivery.", manager.transform);
		World.Rider("Panther", "Smooth, silent and always first across the line.", manager.transform).Coins = 5000;
		// This id matches the achievement created with id "unlockGopher" in BuildContent.
		World.Rider("Gopher", "Digs up rockets wherever he rides.", manager.transform).AchievementId = "unlockGopher";
		manager.AddComponent<CharacterManager>();
	}

	/// <summary>
	/// One step per TutorialTrigger in the tutorial theme's sequence: layout k starts with the
	/// trigger that shows step k, and a crash while practising step k restarts at layout k. The
	/// last step checks that the rider is boosting, or sends the rider back to the boost layout.
	/// </summary>
	static void BuildTutorial()
	{
		// The steps array is sized from texts. The code below indexes steps[3] and steps[4]
		// directly, so texts must keep at least five entries, with the boost prompt fourth.
		string[] texts =
		{
			"Swipe left or right\nto change lanes",
			"Swipe up to jump",
			"Swipe down to duck",
			"Double tap to boost",
			"You're ready to ride!",
		};
		// One retry notification object is shared by every step's TutorialRestart.
		GameObject restart = NotificationPrefab("TutorialRetry");
		restart.GetComponent<Notification>().Text = "Try again!";
		GameObject[] steps = new GameObject[texts.Length];
		for (int i = 0; i < steps.Length; i++)
		{
			// Each step gets its own notification object, named TutorialStep0 to TutorialStep4 by
			// index.
			steps[i] = NotificationPrefab("TutorialStep" + i);
			steps[i].GetComponent<Notification>().Text = texts[i];
			TutorialRestart checkpoint = steps[i].AddComponent<TutorialRestart>();
			// SequenceIndex and StepIndex are both set to i, so step k restarts at layout k.
			checkpoint.SequenceIndex = i;
			checkpoint.StepIndex = i;
			checkpoint.RestartNotification = restart;
		}
		// Only the boost step allows boosting. The final step then requires it, and on failure
		// goes back to index 3, the boost step.
		steps[3].AddComponent<TutorialCondition>().AllowBoost = true;
		TutorialCondition boosting = steps[4].AddComponent<TutorialCondition>();
		boosting.RequireBoost = true;
		boosting.RevertToSequenceIndex = 3;
		boosting.FailNotification = NotificationPrefab("TutorialBoostAgain");
		boosting.FailNotification.GetComponent<Notification>().Text = "Double tap to boost\nthrough the finish!";
		Object("TutorialManager").AddComponent<TutorialManager>().Steps = steps;
	}

	/// <summary>
	/// The world objects found by name: the rider's holder, input, camera, dropship and the
	/// leaderboard signs.
	/// </summary>
	static void BuildWorld()
	{
		GameObject player = Object("Player");
		// 1 << 0 is 1, the bit for the Default layer. RiderLayer 8 would be bit 256, which is not
		// in the mask.
		player.AddComponent<PlayerState>().RaycastMask = 1 << 0;
		Object("Shadow", player.transform).AddComponent<TrackShadow>();

		Object("SwipeInput").AddComponent<SwipeInput>();
		Object("TouchInput").AddComponent<TouchInput>();

		GameObject cameraObject = Object("CameraController");
		// Unity's Camera.main looks up the camera tagged MainCamera, so this tag is how that
		// lookup finds this object.
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		// The camera behaviours share one object. CameraController is added last, after all the
		// components it sits alongside.
		CameraFollowTrack followTrack = cameraObject.AddComponent<CameraFollowTrack>();
		followTrack.RotateSpeed = 0.2f;
		followTrack.TrackTargetStart = new Vector3(0, 0, 30);
		cameraObject.AddComponent<CameraFollowPlayer>();
		cameraObject.AddComponent<CameraFixedPosition>().TargetHeight = 2.0f;
		cameraObject.AddComponent<CameraTransition>();
		cameraObject.AddComponent<CameraShake>();
		cameraObject.AddComponent<CameraController>();

		GameObject dropship = Object("Dropship");
		// The dropship sits 12 up, at the same z of 30 that the camera's TrackTargetStart uses.
		dropship.transform.position = new Vector3(0, 12, 30);
		Object("DropshipCharacter", dropship.transform).AddComponent<DropshipCharacterController>();
		dropship.AddComponent<Dropship>();

		GameObject sign = Engine.MakePrefab("LeaderboardSign");
		GameObject display = Object("DisplaySurface", sign.transform);
		// The display surface is a child of the sign prefab. The same child object is passed to
		// LeaderboardSign as DisplaySurface below.
		display.AddComponent<MeshRenderer>().sharedMaterial = World.Material("LeaderboardDisplay");
		LeaderboardSign leaderboardSign = sign.AddComponent<LeaderboardSign>();
		leaderboardSign.TrackPlacementOffset = new Vector3(12, 3, 0);
		leaderboardSign.DisplaySurface = display;
		// The tint is white with alpha 0.8.
		leaderboardSign.DisplayTintColor = new Color(1, 1, 1, 0.8f);
		Object("LeaderboardSigns").AddComponent<LeaderboardSigns>().SignPrefab = sign;
	}

	/// <summary>
	/// The shield's bubble: flickers while whole, pulses once on its last hit and empties when
	/// spent; the pulse and empty clips end with the events ShieldEffect listens for.
	/// </summary>
	static GameObject ShieldEffectPrefab()
	{
		GameObject effect = Engine.MakePrefab("ShieldEffect");
		Object("Field", effect.transform).AddComponent<MeshRenderer>().sharedMaterial = World.Material("ShieldField");
		Animation animation = effect.AddComponent<Animation>();
		// Only the flicker clip has no end event. The pulse and empty clips each end with a named
		// event at 0.5 seconds.
		animation.AddClip(World.Clip(2.0f, null), "ShieldFlicker");
		animation.AddClip(World.Clip(0.5f, "PulseComplete"), "ShieldPulse");
		animation.AddClip(World.Clip(0.5f, "EmptyComplete"), "ShieldEmpty");
		ShieldEffect shieldEffect = effect.AddComponent<ShieldEffect>();
		// MinColor and MaxColor are the two colours handed to ShieldEffect.
		shieldEffect.MinColor = new Color(1.0f, 0.3f, 0.2f, 0.5f);
		shieldEffect.MaxColor = new Color(0.3f, 0.7f, 1.0f, 0.8f);
		return effect;
	}

	/// <summary>
	/// The chasing cop: pulls out along its spline, weaves behind the rider between the
	/// TargetOffsets and rams from the first one. Every offset is nearer than ClearDistance, so a
	/// rider who keeps pace is not counted as escaping, and the weaving ones are no farther than
	/// the first, so the cop closes to ramming distance.
	/// </summary>
	static GameObject CopPrefab()
	{
		GameObject spline = Engine.MakePrefab("CopSpline");
		// The spline has three points, starting at the cop's origin and veering 8 units left and
		// 10 forward. Each point becomes a child named Point0 to Point2.
		Vector3[] points = { new Vector3(0, 0, 0), new Vector3(-3, 0, 6), new Vector3(-8, 0, 10) };
		for (int i = 0; i < points.Length; i++)
			Object("Point" + i, spline.transform).transform.localPosition = points[i];

		GameObject cop = Engine.MakePrefab("Cop");
		Object("Lights", cop.transform);
		Object("Body", cop.transform).AddComponent<MeshRenderer>().sharedMaterial = World.Material("Cop");
		cop.AddComponent<AudioSource>().playOnAwake = false;
		cop.AddComponent<SplineController>();
		CopController controller = cop.AddComponent<CopController>();
		controller.SirenIn = AudioClip.Create("SirenIn", 1.5f);
		controller.SplineTemplate = spline;
		// The first offset is straight behind at z 4. The other two sit 3 to each side at z 3.
		controller.TargetOffsets = new Vector3[] { new Vector3(0, 0, 4), new Vector3(-3, 0, 3), new Vector3(3, 0, 3) };
		// Every field of MaxAttackHit is larger than the matching field of MinAttackHit:
		// acceleration 150 vs 100, speed 10 vs 5, tilt 15 vs 10, duration 0.4 vs 0.3, and shake
		// 0.3 vs 0.2.
		controller.MinAttackHit = new CopController.AttackHit { Acceleration = 100, MaxSpeedIncrease = 5, Tilt = 10, Duration = 0.3f, CameraShake = 0.2f };
		controller.MaxAttackHit = new CopController.AttackHit { Acceleration = 150, MaxSpeedIncrease = 10, Tilt = 15, Duration = 0.4f, CameraShake = 0.3f };
		// Each sound group is a child with its own AudioSource. Cluck gets one clip, and the
		// others get two.
		controller.SirenSound = World.Sounds("Siren", cop.transform, 2, 3.0f);
		controller.CrowSound = World.Sounds("Crow", cop.transform, 2, 1.0f);
		controller.CackleSound = World.Sounds("Cackle", cop.transform, 2, 1.0f);
		controller.CluckSound = World.Sounds("Cluck", cop.transform, 1, 1.0f);
		controller.CrashSound = World.Sounds("Crash", cop.transform, 2, 0.5f);
		return cop;
	}

	/// <summary>
	/// Small builders for the repeated shapes above; kept in their own class so their names do
	/// not meet the other scene parts' helpers.
	/// </summary>
	static class World
	{
		public static Material Material(string name)
		{
			// Every call makes a new Material, so two calls with one name give two separate
			// instances. For example, the halo's renderer and its controller's first material are
			// different objects, even though both are named BoostHalo0.
			Material material = new Material(Shader.Find("Unlit/Transparent"));
			material.name = name;
			return material;
		}

		/// <summary>
		/// A legacy animation clip of the given length, with an event at its end when named.
		/// </summary>
		public static AnimationClip Clip(float length, string endEvent)
		{
			AnimationClip clip = new AnimationClip();
			clip.length = length;
			// The event is placed at time = length, so it fires as the clip ends. A null name
			// leaves the clip without events.
			if (endEvent != null)
				clip.AddEvent(new AnimationEvent { functionName = endEvent, time = length });
			return clip;
		}

		public static void Music(string name, Transform parent, bool playOnAwake)
		{
			GameObject track = Object(name, parent);
			AudioSource source = track.AddComponent<AudioSource>();
			// The blank clip is 120 seconds long and loops. The AudioSource itself never plays on
			// awake; the start is left to the Music component's flag.
			source.clip = AudioClip.Create(name, 120.0f);
			source.loop = true;
			source.playOnAwake = false;
			// Off until Pause muffles the track.
			track.AddComponent<AudioLowPassFilter>().enabled = false;
			// Inside World, the name Music refers to this method, so global:: is needed to reach
			// the component type. The same holds for Product, Achievement, Action, PowerUp and
			// Explosion below.
			track.AddComponent<global::Music>().PlayOnAwake = playOnAwake;
		}

		public static global::Product Product(string id, string name, int coins, int lives, Transform parent)
		{
			global::Product product = Object(id, parent).AddComponent<global::Product>();
			// Both store ids are set to the same product id.
			product.IapId = id;
			product.IabId = id;
			product.Name = name;
			// Coins take precedence over lives. With both amounts zero, the product's name is used
			// as its details text.
			product.Details = coins > 0 ? coins + " coins" : lives > 0 ? lives + " lives" : name;
			product.Coins = coins;
			product.Lives = lives;
			return product;
		}

		public static GameObject Provider<T>(string id, string name, Transform parent) where T : LeaderboardProvider
		{
			// The GameObject is returned rather than the component, so callers can parent boards
			// under it.
			GameObject provider = Object(id, parent);
			T component = provider.AddComponent<T>();
			component.Id = id;
			component.Name = name;
			return provider;
		}

		public static GameObject Board<T>(string id, string providerId, bool social, Transform parent) where T : Leaderboard
		{
			GameObject board = Object(id, parent);
			T leaderboard = board.AddComponent<T>();
			// Every board gets the AllTime scope. Friends and Global differ only in id and the
			// Social flag.
			leaderboard.Id = id;
			leaderboard.ProviderId = providerId;
			leaderboard.Social = social;
			leaderboard.TimeScope = TimeScope.AllTime;
			return board;
		}

		public static void Entry(string name, int score, Transform board)
		{
			MockLeaderboardEntry entry = Object(name, board).AddComponent<MockLeaderboardEntry>();
			entry.Name = name;
			entry.Score = score;
		}

		public static global::Achievement Achievement(string id, string name, string description, int goal, Transform parent)
		{
			// LinkedAchievements is set to an empty array rather than left unset.
			global::Achievement achievement = Object(id, parent).AddComponent<global::Achievement>();
			achievement.Id = id;
			achievement.Name = name;
			achievement.Description = description;
			achievement.Goal = goal;
			achievement.ShowProgress = goal > 1;
			achievement.LinkedAchievements = new global::Achievement[0];
			return achievement;
		}

		/// <summary>
		/// A two-tier achievement group ("coins1", "coins2"); progress is kept across runs and the
		/// second tier shows once the first is complete. Returns the second tier.
		/// </summary>
		public static global::Achievement Group(string group, string name, string description, int goal1, int goal2, Transform parent)
		{
			// description must contain {0}. For example, "Ride {0} meters" with goals 1000 and
			// 5000 gives "Ride 1000 meters" for the first tier and "Ride 5000 meters" for the
			// second.
			global::Achievement first = Achievement(group + "1", name, string.Format(description, goal1), goal1, parent);
			global::Achievement second = Achievement(group + "2", name + " II", string.Format(description, goal2), goal2, parent);
			// The second tier points at the first through ParentId. Both tiers share GroupId and
			// have SaveProgress set.
			second.ParentId = first.Id;
			foreach (global::Achievement tier in new global::Achievement[] { first, second })
			{
				tier.GroupId = group;
				tier.SaveProgress = true;
			}
			return second;
		}

		public static global::Action Action(string id, string name, int score, float combineTime, Transform parent, params string[] statIds)
		{
			global::Action action = Object(id, parent).AddComponent<global::Action>();
			action.Id = id;
			action.Name = name;
			action.Score = score;
			action.CombineTime = combineTime;
			action.StatIds = statIds;
			// Achievements starts as an empty array. Callers replace it when an action counts
			// toward one.
			action.Achievements = new global::Achievement[0];
			return action;
		}

		public static global::PowerUp PowerUp(string id, Transform parent)
		{
			global::PowerUp powerUp = Object(id, parent).AddComponent<global::PowerUp>();
			powerUp.Id = id;
			// The four clips are named from the power-up id, for example BoostActivate and
			// BoostFail.
			powerUp.ActivateSound = AudioClip.Create(id + "Activate", 0.5f);
			powerUp.DeactivateSound = AudioClip.Create(id + "Deactivate", 0.5f);
			powerUp.UseSound = AudioClip.Create(id + "Use", 0.5f);
			powerUp.FailSound = AudioClip.Create(id + "Fail", 0.3f);
			return powerUp;
		}

		public static T Level<T>(global::PowerUp powerUp, int index, int cost, string description) where T : PowerUpLevel
		{
			// The index only names the child. The child order comes from the order of the calls,
			// so each loop calling with ascending i keeps Level0 to Level5 in both name and order.
			T level = Object("Level" + index, powerUp.transform).AddComponent<T>();
			level.Cost = cost;
			level.Description = description;
			return level;
		}

		/// <summary>
		/// When the level's pickup may appear: not before `until` metres, `between` metres after the
		/// last one, `after` metres after the power-up ran out, then with the given probability.
		/// </summary>
		public static void Spawning(PowerUpLevel level, float until, float between, float after, float probability)
		{
			level.DistanceUntil = until;
			level.DistanceBetween = between;
			level.DistanceAfter = after;
			level.Probability = probability;
		}

		/// <summary>
		/// An object held in the rider's hand while its power-up runs (pooled by name).
		/// </summary>
		public static GameObject Held(string name)
		{
			// Each held object gets its own material, named after the prefab.
			GameObject held = Engine.MakePrefab(name);
			held.AddComponent<MeshRenderer>().sharedMaterial = Material(name);
			return held;
		}

		/// <summary>
		/// A one-shot particle effect that returns itself to the pool once it has played.
		/// </summary>
		public static GameObject Effect(string name)
		{
			GameObject effect = Engine.MakePrefab(name);
			ParticleSystem particles = effect.AddComponent<ParticleSystem>();
			particles.loop = false;
			// A particle emitted as late as 0.5 seconds lives 0.5 seconds, so all of them are gone
			// by 1.0 seconds, which is the cleanup Duration.
			particles.duration = 0.5f;
			particles.startLifetime = 0.5f;
			effect.AddComponent<PooledEffectCleanup>().Duration = 1.0f;
			return effect;
		}

		/// <summary>
		/// A burst that plays its child particles and recycles itself; `follow` makes it stay on a
		/// target (dropped coins, the burning ragdoll).
		/// </summary>
		public static GameObject Burst(string name, bool follow)
		{
			GameObject burst = Engine.MakePrefab(name);
			// The particles sit on a child named Particles rather than on the burst root.
			// FollowTarget is added only when follow is true.
			ParticleSystem particles = Object("Particles", burst.transform).AddComponent<ParticleSystem>();
			particles.loop = false;
			particles.duration = 1.0f;
			particles.startLifetime = 1.0f;
			if (follow)
				burst.AddComponent<FollowTarget>();
			burst.AddComponent<global::Explosion>();
			return burst;
		}

		/// <summary>
		/// A child with a RandomSound choosing among `count` blank clips, played on the given
		/// source (or its own).
		/// </summary>
		public static RandomSound Sounds(string name, Transform parent, int count, float length)
		{
			GameObject holder = Object(name, parent);
			holder.AddComponent<AudioSource>().playOnAwake = false;
			RandomSound sound = holder.AddComponent<RandomSound>();
			// The clips are named from the group name and index, for example Siren0 and Siren1,
			// each of the given length.
			sound.Sounds = new AudioClip[count];
			for (int i = 0; i < count; i++)
				sound.Sounds[i] = AudioClip.Create(name + i, length);
			return sound;
		}

		/// <summary>
		/// A rider and its models: the game rider, the title preview, the dropship figure, the
		/// crash ragdoll and the boards.
		/// </summary>
		public static Character Rider(string id, string bio, Transform parent)
		{
			Character character = Object(id, parent).AddComponent<Character>();
			character.Id = id;
			character.Name = id;
			character.Bio = bio;
			// One id yields five prefabs: Game, UI, Dropship and Ragdoll variants of the rider,
			// plus Board and UIBoard.
			character.GameCharacter = GameRider(id);
			character.UICharacter = Animated("UI" + id);
			character.DropshipCharacter = DropshipRider(id);
			character.RagdollCharacter = Ragdoll(id);
			character.Board = Engine.MakePrefab("Board" + id);
			character.UIBoard = Engine.MakePrefab("UIBoard" + id);
			character.SelectSound = AudioClip.Create(id + "Select", 1.0f);
			return character;
		}

		/// <summary>
		/// A prefab whose model child carries the Animator the code drives.
		/// </summary>
		static GameObject Animated(string name)
		{
			GameObject prefab = Engine.MakePrefab(name);
			GameObject model = Object("Model", prefab.transform);
			model.AddComponent<MeshRenderer>().sharedMaterial = Material(name);
			// The Animator is on the Model child, not on the prefab root.
			model.AddComponent<Animator>();
			return prefab;
		}

		/// <summary>
		/// The rider in a run: tagged "Player" with a kinematic body and trigger colliders (the
		/// whole rider, plus front and side colliders), the controller with its slots, sounds and
		/// effects, the IK rig and the boost visuals.
		/// </summary>
		static GameObject GameRider(string id)
		{
			GameObject rider = Engine.MakePrefab("Game" + id);
			Transform r = rider.transform;
			Transform board = Object("Board", r).transform;
			Transform body = Object("Body", r).transform;
			body.localPosition = new Vector3(0, 1.2f, 0);
			// The hands are children of Body, so they move with it. Their IK targets are children
			// of the rider root instead.
			Transform leftHand = Object("LeftHand", body).transform;
			leftHand.localPosition = new Vector3(-0.4f, 0.2f, 0);
			Transform rightHand = Object("RightHand", body).transform;
			rightHand.localPosition = new Vector3(0.4f, 0.2f, 0);
			Transform leftHandTarget = Object("LeftHandTarget", r).transform;
			leftHandTarget.localPosition = new Vector3(-0.5f, 1.3f, 0.1f);
			Transform rightHandTarget = Object("RightHandTarget", r).transform;
			rightHandTarget.localPosition = new Vector3(0.5f, 1.3f, 0.1f);
			Transform lookAtTarget = Object("LookAtTarget", r).transform;
			Transform duckTarget = Object("BodyDuckTarget", r).transform;
			duckTarget.localPosition = new Vector3(0, 0.7f, 0);
			Transform leftHandSlot = Object("LeftHandSlot", leftHand).transform;
			Transform rightHandSlot = Object("RightHandSlot", rightHand).transform;
			Transform effectSlot = Object("EffectSlot", r).transform;
			effectSlot.localPosition = new Vector3(0, 1.0f, 0);
			Object("Mesh", body).AddComponent<MeshRenderer>().sharedMaterial = Material(id);

			// locations and centres are indexed together and must stay the same length. The
			// colliders are named from the enum values, giving FrontCollider, LeftCollider and
			// RightCollider.
			PlayerCollider.ColliderLocation[] locations = { PlayerCollider.ColliderLocation.Front, PlayerCollider.ColliderLocation.Left, PlayerCollider.ColliderLocation.Right };
			// The front box sits 0.6 ahead, and the side boxes sit 0.4 to each side. All three are
			// 0.8 up.
			Vector3[] centres = { new Vector3(0, 0.8f, 0.6f), new Vector3(-0.4f, 0.8f, 0), new Vector3(0.4f, 0.8f, 0) };
			for (int i = 0; i < locations.Length; i++)
			{
				GameObject part = Object(locations[i] + "Collider", r);
				part.tag = "Player";
				part.layer = RiderLayer;
				BoxCollider box = part.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.center = centres[i];
				box.size = new Vector3(0.3f, 1.2f, 0.3f);
				part.AddComponent<PlayerCollider>().Location = locations[i];
			}

			GameObject flare = Object("BoostFlare", r);
			flare.AddComponent<LensFlare>();
			// There are four flares and four halo materials, one per entry.
			flare.AddComponent<BoostFlareController>().Flares = new Flare[] { new Flare(), new Flare(), new Flare(), new Flare() };
			GameObject halo = Object("BoostHalo", r);
			halo.AddComponent<MeshRenderer>().sharedMaterial = Material("BoostHalo0");
			halo.AddComponent<BoostHaloController>().Materials = new UnityEngine.Material[] { Material("BoostHalo0"), Material("BoostHalo1"), Material("BoostHalo2"), Material("BoostHalo3") };
			GameObject streak = Object("BoostStreak", r);
			streak.AddComponent<ParticleSystem>().enableEmission = false;
			streak.AddComponent<BoostStreakController>();

			rider.tag = "Player";
			rider.layer = RiderLayer;
			// Unity trigger events need a Rigidbody on one of the two colliders. Being kinematic
			// keeps the physics engine from moving the rider.
			rider.AddComponent<Rigidbody>().isKinematic = true;
			BoxCollider collider = rider.AddComponent<BoxCollider>();
			collider.isTrigger = true;
			// With centre 0.9 and height 1.8, the root trigger spans from the ground up to 1.8.
			collider.center = new Vector3(0, 0.9f, 0);
			collider.size = new Vector3(1.0f, 1.8f, 1.4f);
			rider.AddComponent<AudioSource>().playOnAwake = false;
			rider.AddComponent<Player>();

			PlayerController controller = rider.AddComponent<PlayerController>();
			controller.DropSpeed = 30;
			controller.DownForce = 0.25f;
			controller.Smashes = 1;
			controller.SmashDuration = 0.5f;
			controller.EngineSound = AudioClip.Create("Engine", 2.0f);
			controller.WindSound = AudioClip.Create("Wind", 2.0f);
			controller.TurnSound = AudioClip.Create("Turn", 0.3f);
			controller.HeartbeatSound = AudioClip.Create("Heartbeat", 1.0f);
			controller.Board = board;
			controller.LeftHandSlot = leftHandSlot;
			controller.RightHandSlot = rightHandSlot;
			controller.EffectSlot = effectSlot;
			controller.JumpEffect = Effect("JumpEffect");
			controller.CopsSpottedEffect = Effect("CopsSpottedEffect");
			controller.OutrunCopEffect = Effect("OutrunCopEffect");
			controller.BoostPickupEffect = Effect("BoostPickupEffect");
			controller.FluxResistorPickupEffect = Effect("FluxResistorPickupEffect");
			controller.ShieldPickupEffect = Effect("ShieldPickupEffect");
			controller.CoinMagnetPickupEffect = Effect("CoinMagnetPickupEffect");
			controller.Coins2xPickupEffect = Effect("Coins2xPickupEffect");
			controller.HitEffect = Effect("HitEffect");
			// Only these two use Burst. DropCoinsEffect follows a target, while Explosion does
			// not.
			controller.DropCoinsEffect = Burst("DropCoinsEffect", true);
			controller.Explosion = Burst("Explosion", false);

			IKEffectors ik = rider.AddComponent<IKEffectors>();
			ik.Body = body;
			ik.LeftHand = leftHand;
			ik.RightHand = rightHand;
			ik.LeftHandTarget = leftHandTarget;
			ik.RightHandTarget = rightHandTarget;
			ik.LookAtTarget = lookAtTarget;
			ik.BodyDuckTarget = duckTarget;
			// The IK fields are the transforms built at the top of this method, so their names and
			// parenting are set here.
			ik.BodyUp = Vector3.up;
			return rider;
		}

		/// <summary>
		/// The rider waiting in the dropship hatch with the board in hand, or on its charging cable
		/// while the board recharges.
		/// </summary>
		static GameObject DropshipRider(string id)
		{
			GameObject rider = Animated("Dropship" + id);
			Transform r = rider.transform;
			// Find("Model") relies on Animated having named its child "Model". Transform.Find
			// returns null when no child has that name.
			Transform root = Object("Root", r.Find("Model")).transform;
			GameObject shadow = Object("Shadow", r);
			shadow.AddComponent<MeshRenderer>().sharedMaterial = Material("DropshipShadow");
			// The held dummy is under the animated Root, so the board moves with the animation.
			// The charging dummy is on the prefab root, offset (1, 0.5, 0).
			Transform held = Object("BoardHeldDummy", root).transform;
			Transform charging = Object("BoardChargingDummy", r).transform;
			charging.localPosition = new Vector3(1.0f, 0.5f, 0);
			Transform board = Object("Board", held).transform;
			GameObject boardShadow = Object("BoardShadow", r);
			GameObject cable = Object("Cable", r);

			DropshipCharacter character = rider.AddComponent<DropshipCharacter>();
			character.Root = root;
			character.Shadow = shadow.transform;
			character.Board = board;
			character.BoardHeldDummy = held;
			character.BoardChargingDummy = charging;
			character.BoardShadow = boardShadow;
			character.Cable = cable;
			character.JumpEffect = Effect("DropshipJumpEffect");
			// The two shake strengths are 0.4 and 0.9.
			character.StepShakes = new float[] { 0.4f, 0.9f };
			return rider;
		}

		/// <summary>
		/// The crash ragdoll: its bones carry the game rider's names so the pose can be copied; the
		/// burn clip animates BurnValue, and the burn explosion follows the body.
		/// </summary>
		static GameObject Ragdoll(string id)
		{
			GameObject ragdoll = Engine.MakePrefab("Ragdoll" + id);
			Transform r = ragdoll.transform;
			GameObject root = Object("Root", r);
			Transform body = Object("Body", root.transform).transform;
			Object("LeftHand", body);
			Object("RightHand", body);
			Object("Mesh", body).AddComponent<MeshRenderer>().sharedMaterial = Material("Ragdoll" + id);
			GameObject board = Object("Board", r);
			board.AddComponent<MeshRenderer>().sharedMaterial = Material("RagdollBoard");
			GameObject shield = Object("Shield", r);
			GameObject coinMagnet = Object("CoinMagnet", r);
			// masses and parts are indexed together: root 60, board 10, shield 5, coin magnet 5.
			// Body is a child of Root and gets no Rigidbody of its own.
			float[] masses = { 60, 10, 5, 5 };
			GameObject[] parts = { root, board, shield, coinMagnet };
			for (int i = 0; i < parts.Length; i++)
				parts[i].AddComponent<Rigidbody>().mass = masses[i];

			ragdoll.AddComponent<AudioSource>().playOnAwake = false;
			RandomSound yell = ragdoll.AddComponent<RandomSound>();
			yell.Sounds = new AudioClip[] { AudioClip.Create(id + "Crash0", 1.0f), AudioClip.Create(id + "Crash1", 1.0f) };
			ragdoll.AddComponent<Animation>().AddClip(Clip(1.5f, null), "Burn");
			RagdollCharacter character = ragdoll.AddComponent<RagdollCharacter>();
			// These GetComponent calls return the Rigidbodies added in the loop above.
			character.Root = root.GetComponent<Rigidbody>();
			character.Board = board.GetComponent<Rigidbody>();
			character.Shield = shield.GetComponent<Rigidbody>();
			character.CoinMagnet = coinMagnet.GetComponent<Rigidbody>();
			character.BurnGradient = new Gradient();
			// The burn gradient runs from white to a dark brown while alpha stays at 1 throughout.
			character.BurnGradient.SetKeys(
				new GradientColorKey[] { new GradientColorKey(Color.white, 0), new GradientColorKey(new Color(0.2f, 0.1f, 0.05f), 1) },
				new GradientAlphaKey[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
			character.BurnExplosion = Burst("BurnExplosion", true);
			return ragdoll;
		}
	}
}
