using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Lane centres with Track.Width 18 and three lanes.
	/// </summary>
	const float LeftLane = -6, CentreLane = 0, RightLane = 6;

	/// <summary>
	/// The layouts as the editor scene held them: one LayoutManager per theme file under
	/// "LayoutManagers". LayoutManagers.SerializeLayouts writes them to city.bytes and
	/// tutorial.bytes (shipped in Resources/Layouts). The objects stay inactive unless the themes
	/// are in test mode, which plays these Layout objects: in game mode their props would sit on
	/// the road by the origin. Returns the transition layout for TrackController.
	/// </summary>
	static Layout BuildLayouts(PropManager props, SegmentManager segments, bool testMode)
	{
		GameObject root = Object("LayoutManagers");
		root.SetActive(testMode);
		LayoutManager city = LayoutFile("city", root.transform, props, segments);
		LayoutManager tutorial = LayoutFile("tutorial", root.transform, props, segments);
		root.AddComponent<LayoutManagers>().LayoutManagerList = new LayoutManager[] { city, tutorial };

		Layout start = NewLayout(city, "Start", 0, "FFFFFF");
		start.IsStart = true;
		PropAt(start, "ThemeTrigger", CentreLane, 30);
		Row(start, "Coin", CentreLane, 40, 76, 4);

		Layout coins = NewLayout(city, "Coins", 0, "FFFFFF");
		Row(coins, "Coin", LeftLane, 10, 30, 4);
		PropAt(coins, "Ruby", LeftLane, 36);
		PropAt(coins, "BoostPad", CentreLane, 50);
		Row(coins, "Coin", RightLane, 60, 80, 4);
		PropAt(coins, "BoostRamp", CentreLane, 90);

		Layout powerUps = NewLayout(city, "PowerUps", 0, "FFFFFFFF");
		PowerUpAt(powerUps, PowerUpProp.PowerUpType.Boost, LeftLane, 15);
		PowerUpAt(powerUps, PowerUpProp.PowerUpType.Shield, CentreLane, 30);
		PowerUpAt(powerUps, PowerUpProp.PowerUpType.CoinMagnet, RightLane, 45);
		PowerUpAt(powerUps, PowerUpProp.PowerUpType.Coins2x, LeftLane, 60);
		PowerUpAt(powerUps, PowerUpProp.PowerUpType.FluxResistor, CentreLane, 75);
		PowerUpAt(powerUps, PowerUpProp.PowerUpType.Rocket, RightLane, 90);
		PowerUpAt(powerUps, PowerUpProp.PowerUpType.Random, CentreLane, 105);
		Row(powerUps, "Coin", CentreLane, 115, 135, 5);

		Layout obstacles = NewLayout(city, "Obstacles", 1, "FFFFFFBF");
		PropAt(obstacles, "Barrier", CentreLane, 30);
		PropAt(obstacles, "Wall", LeftLane, 50);
		PropAt(obstacles, "Hole", RightLane, 70);
		PropAt(obstacles, "Laser", CentreLane, 90);
		Row(obstacles, "Coin", CentreLane, 100, 130, 5);

		Layout hard = NewLayout(city, "Hard", 2, "FFFFFBFF");
		PropAt(hard, "Barrier", LeftLane, 20);
		PropAt(hard, "Barrier", CentreLane, 20);
		PropAt(hard, "Wall", CentreLane, 50);
		PropAt(hard, "Wall", RightLane, 50);
		PropAt(hard, "Laser", LeftLane, 70);
		PropAt(hard, "Laser", CentreLane, 70);
		PropAt(hard, "Laser", RightLane, 70);
		PropAt(hard, "Hole", LeftLane, 120);
		PropAt(hard, "Hole", RightLane, 120);
		PropAt(hard, "Ruby", CentreLane, 130);

		Layout bonus = NewLayout(city, "Bonus", 0, "FFFFFF");
		bonus.IsBonus = true;
		PropAt(bonus, "BonusTrigger", CentreLane, 10);
		Row(bonus, "Ruby", CentreLane, 20, 60, 10);
		Row(bonus, "Coin", LeftLane, 20, 90, 5);
		Row(bonus, "Coin", RightLane, 20, 90, 5);

		Layout transition = NewLayout(city, "Transition", 0, "FFFF");
		transition.IsTransition = true;
		PropAt(transition, "ThemeTrigger", CentreLane, 36);

		// Tutorial layout k starts with the trigger of tutorial step k; the last one also ends
		// with the final step's trigger.
		Layout lanes = NewLayout(tutorial, "TutorialLanes", 0, "FFFFFF");
		PropAt(lanes, "TutorialTrigger", CentreLane, 40);
		Row(lanes, "Coin", LeftLane, 60, 84, 6);
		Row(lanes, "Coin", RightLane, 60, 84, 6);
		PropAt(lanes, "Wall", CentreLane, 90);

		Layout jump = NewLayout(tutorial, "TutorialJump", 0, "FFFFFF");
		PropAt(jump, "TutorialTrigger", CentreLane, 10);
		PropAt(jump, "Barrier", LeftLane, 70);
		PropAt(jump, "Barrier", CentreLane, 70);
		PropAt(jump, "Barrier", RightLane, 70);

		Layout duck = NewLayout(tutorial, "TutorialDuck", 0, "FFFFFF");
		PropAt(duck, "TutorialTrigger", CentreLane, 10);
		PropAt(duck, "Laser", LeftLane, 70);
		PropAt(duck, "Laser", CentreLane, 70);
		PropAt(duck, "Laser", RightLane, 70);

		Layout boost = NewLayout(tutorial, "TutorialBoost", 0, "FFFFFF");
		PropAt(boost, "TutorialTrigger", CentreLane, 10);
		PowerUpAt(boost, PowerUpProp.PowerUpType.Boost, LeftLane, 30);
		PowerUpAt(boost, PowerUpProp.PowerUpType.Boost, CentreLane, 30);
		PowerUpAt(boost, PowerUpProp.PowerUpType.Boost, RightLane, 30);
		PropAt(boost, "TutorialTrigger", CentreLane, 90);

		// Every theme needs a transition layout: when the scene starts, the theme change sent by
		// ThemeManager.Start is still pending, so TrackController's second layout is a transition.
		Layout tutorialTransition = NewLayout(tutorial, "TutorialTransition", 0, "FFFF");
		tutorialTransition.IsTransition = true;

		city.Layouts = new Layout[] { start, coins, powerUps, obstacles, hard, bonus, transition };
		tutorial.Layouts = new Layout[] { lanes, jump, duck, boost, tutorialTransition };
		return transition;
	}

	static LayoutManager LayoutFile(string fileName, Transform parent, PropManager props, SegmentManager segments)
	{
		LayoutManager manager = Object(fileName, parent).AddComponent<LayoutManager>();
		manager.FileName = fileName;
		manager.PropManager = props;
		manager.SegmentManager = segments;
		return manager;
	}

	/// <summary>
	/// A layout with one 18-long segment per letter of `segments` (F flat road, B road with a
	/// block in the left lane), so its length is 18 per letter. Each segment sits in a container
	/// beside its zones: the ground, 4 deep with its top at the road, and the block, 3 high.
	/// </summary>
	static Layout NewLayout(LayoutManager manager, string name, int difficulty, string segments)
	{
		Layout layout = Object(name, manager.transform).AddComponent<Layout>();
		layout.Difficulty = difficulty;
		layout.ProbabilityGroups = new float[0];
		layout.ExclusiveProbabilities = new Layout.ExclusiveProbabilityGroups[0];
		Object("Props", layout.transform);
		Transform parent = Object("Segments", layout.transform).transform;
		for (int i = 0; i < segments.Length; i++)
		{
			// Filled at the origin and then moved, as Object keeps a new child's world position.
			Transform container = Object("Segment", parent).transform;
			Segment prefab = manager.SegmentManager.Segments[segments[i] == 'B' ? 1 : 0];
			Instance(prefab.gameObject, container, Vector3.zero);
			Transform zones = Object("Zones", container).transform;
			ZoneBox(zones, "Ground", new Vector3(0, -2, 0), new Vector3(18, 4, 18));
			if (segments[i] == 'B')
				ZoneBox(zones, "Block", new Vector3(LeftLane, 1.5f, 0), new Vector3(6, 3, 18));
			container.localPosition = new Vector3(0, 0, 9 + 18 * i);
		}
		return layout;
	}

	static void ZoneBox(Transform zones, string name, Vector3 center, Vector3 size)
	{
		BoxCollider box = Object(name, zones).AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
	}

	static Prop PropAt(Layout layout, string propName, float x, float z)
	{
		Prop[] props = layout.transform.parent.GetComponent<LayoutManager>().PropManager.Props;
		Prop prefab = System.Array.Find(props, prop => prop.name == propName);
		return Instance(prefab.gameObject, layout.transform.Find("Props"), new Vector3(x, 0, z)).GetComponent<Prop>();
	}

	static void Row(Layout layout, string propName, float x, float fromZ, float toZ, float step)
	{
		for (float z = fromZ; z <= toZ; z += step)
			PropAt(layout, propName, x, z);
	}

	/// <summary>
	/// A power-up placeholder; a chosen type always spawns, a Random one rolls for its type.
	/// </summary>
	static void PowerUpAt(Layout layout, PowerUpProp.PowerUpType type, float x, float z)
	{
		PowerUpPickup pickup = (PowerUpPickup)PropAt(layout, "PowerUp", x, z);
		pickup.Type = type;
		pickup.AlwaysActive = type != PowerUpProp.PowerUpType.Random;
	}

	/// <summary>
	/// A prefab instance in the layout, named like its prefab as the managers look it up by name.
	/// </summary>
	static GameObject Instance(GameObject prefab, Transform parent, Vector3 position)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}
}
