/*
 * Registers a builder for each scene name, loads the menu, and hands stdin to the engine's console
 * loop, which runs frames as commands arrive. Each builder creates its scene's objects in code and
 * sets their public fields, with blank named textures and fresh default styles. The level builder
 * makes one squire prefab that every spawner shares, puts two opposing spawners on each lane, and
 * wires up the GUI, cameras, terrain, game state and optional AI player; the tutorial reuses it
 * without the AI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Plays the host's part: builds the scenes that Unity's scene files would hold and starts the engine on "Menu".
public static class Program
{
	public static void Main()
	{
		// Must come before the first LoadLevel, which looks the name up among the registered
		// builders and bases the scene's view ids on its position among them, so both peers need
		// the same registrations.
		Register();
		// No frame is running yet, so the menu is built at once; the first frame in Run then sends
		// Start to its scripts.
		Application.LoadLevel("Menu");
		Engine.Run(Console.In);
	}

	public static void Register()
	{
		Engine.Register("Menu", BuildMenu);
		Engine.Register("Tutorial", BuildTutorial);
		Engine.Register("Level1", () => BuildLevel(1, true));
		Engine.Register("Level2", () => BuildLevel(2, true));
	}

	static Texture2D Blank(string name) => new Texture2D(128, 128) { name = name };

	/// <summary>
	/// Blanks("Skill", 4) gives textures named Skill0 to Skill3.
	/// </summary>
	static Texture2D[] Blanks(string name, int count) => Enumerable.Range(0, count).Select(i => Blank(name + i)).ToArray();

	static GameObject Make(string name, Vector3 position, Transform parent = null)
	{
		var o = new GameObject(name);
		o.transform.position = position;
		o.transform.parent = parent;
		return o;
	}

	static void BuildMenu()
	{
		Menu menu = new GameObject("Menu").AddComponent<Menu>();
		menu.elementHeight = 40;
		menu.elementWidth = 300;
		menu.elementSpacing = 10;
		menu.levels = new[] {
			new Menu.Level { name = "Level 1", scene = "Level1", image = Blank("Level1") },
			new Menu.Level { name = "Level 2", scene = "Level2", image = Blank("Level2") },
		};
		menu.titleStyle = new GUIStyle();
		menu.headerStyle = new GUIStyle();
		menu.defaultStyle = new GUIStyle();
		menu.locationStyle = new GUIStyle();
		menu.buttonStyle = new GUIStyle();

		// NetworkManager's RPC goes through the NetworkView on its own object, so the two must
		// share it.
		GameObject manager = new GameObject("NetworkManager");
		manager.AddComponent<NetworkManager>();
		manager.AddComponent<NetworkView>();

		GameObject squire = new GameObject("Squire");
		squire.AddComponent<Animation>().AddClip(new AnimationClip(), "Walk");
		squire.AddComponent<MainMenuSquire>();
	}

	static void BuildTutorial()
	{
		BuildLevel(1, false);
		Tutorial tutorial = new GameObject("Tutorial").AddComponent<Tutorial>();
		tutorial.arrow = Blank("arrow");
		tutorial.buttonStyle = new GUIStyle();
		tutorial.tutorialHints = new[] {
			new Tutorial.Hint { message = "Click your spawn button to send a squire down the lane.", arrow = new Vector2(0.4f, 0.4f) },
			new Tutorial.Hint { message = "Squires cost energy; it grows over time.", arrow = new Vector2(0.05f, 0.05f) },
			new Tutorial.Hint { message = "Click a squire to upgrade its weapon, armor or skill.", arrow = new Vector2(0.5f, 0.5f) },
		};
	}

	// Each lane runs along x, red end at -10 and blue end at +10; level 2 adds a lane at z = 10.
	static void BuildLevel(int lanes, bool ai)
	{
		// As a prefab, the template gets no messages and stays out of the scene; every spawner on
		// every lane clones this same object.
		GameObject squire = Engine.Prefab(BuildSquire);
		var markers = new List<Transform>();
		for (int lane = 0; lane < lanes; lane++)
		{
			// Lane n runs at z = 10n: lane 0 at z 0 and lane 1 at z 10, each through x = -10, 0
			// and 10.
			GameObject[] path = { Waypoint(-10, 10 * lane), Waypoint(0, 10 * lane), Waypoint(10, 10 * lane) };
			markers.Add(Marker("Red", 1, path, squire));
			// Blue walks the same waypoints backwards, so its marker sits at x = +10; markers are
			// ordered red then blue for each lane, giving four in Level2.
			markers.Add(Marker("Blue", 2, path.Reverse(), squire));
		}

		Gui gui = new GameObject("GUI").AddComponent<Gui>();
		gui.Lanes = markers.ToArray();
		// Each public Texture2D field gets a blank named after the field; the Texture2D[] fields
		// fail the type test and are filled below.
		foreach (var field in typeof(Gui).GetFields().Where(f => f.FieldType == typeof(Texture2D)))
			field.SetValue(gui, Blank(field.Name));
		gui.Weapon = Blanks("Weapon", 4);
		gui.Resistance = Blanks("Resistance", 4);
		gui.Skill = Blanks("Skill", 4);
		gui.EnemyWeapon = Blanks("EnemyWeapon", 5);
		gui.EnemyResistance = Blanks("EnemyResistance", 5);
		gui.EnemySkill = Blanks("EnemySkill", 2);
		gui.myQuitButtonStyle = new GUIStyle();

		CameraController controller = new GameObject("Main Camera").AddComponent<CameraController>();
		gui.camera = controller.camera;
		controller.borderMarkersBotLeft = Make("Border BotLeft", new Vector3(-40, 0, -30));
		controller.borderMarkersTopRight = Make("Border TopRight", new Vector3(40, 0, 50));
		// Both spawn cameras look 60 degrees down (tan 60° ≈ 1.732): from height 20 the view
		// centre meets the ground about 11.55 units ahead, so red at z -10 looks at z ≈ 1.5, and
		// blue, at z 20 in Level2, at z ≈ 8.5.
		controller.camSpawnRed = Make("Cam Spawn Red", new Vector3(-5, 20, -10));
		controller.camSpawnRed.transform.rotation = Quaternion.LookRotation(new Vector3(0, -1.732f, 1));
		controller.camSpawnBlue = Make("Cam Spawn Blue", new Vector3(5, 20, 10 * lanes));
		controller.camSpawnBlue.transform.rotation = Quaternion.LookRotation(new Vector3(0, -1.732f, -1));

		GameObject follow = new GameObject("Follow Camera");
		follow.AddComponent<Camera>().enabled = false;
		CamFollow camFollow = follow.AddComponent<CamFollow>();
		camFollow.guiScript = gui;
		camFollow.followDistance = new Vector3(0, 3, -5);
		camFollow.dampingFactor = 4;

		// Terrain grows from its corner in +x and +z, so 100 by 120 covers x -50..50 and z
		// -50..70, around the camera borders of x -40..40 and z -30..50.
		Make("Terrain", new Vector3(-50, 0, -50)).AddComponent<Terrain>().terrainData = new TerrainData { size = new Vector3(100, 10, 120) };
		new GameObject("GameState").AddComponent<GameState>();
		if (ai)
			new GameObject("AI").AddComponent<AiPlayer>();
		new GameObject("BackToMenu").AddComponent<BackToMenu>().buttonStyle = new GUIStyle();
	}

	static GameObject Waypoint(float x, float z)
	{
		GameObject waypoint = Make("Waypoint", new Vector3(x, 0, z));
		waypoint.tag = "Waypoint";
		Collider collider = waypoint.AddComponent<Collider>();
		collider.isTrigger = true;
		collider.radius = 0.25f;
		return waypoint;
	}

	/// <summary>
	/// Team 1 is red and team 2 blue, matching GameState's sides A and B; the GUI receives the
	/// marker, not the spawner under it.
	/// </summary>
	static Transform Marker(string side, int team, IEnumerable<GameObject> path, GameObject squire)
	{
		GameObject marker = Make(side + " Marker", path.First().transform.position);
		LemmingSpawner spawner = Make(side + " Spawner", marker.transform.position, marker.transform).AddComponent<LemmingSpawner>();
		spawner.teamID = team;
		spawner.waypoints = path.ToList();
		spawner.lemmingPrefab = squire;
		return marker.transform;
	}

	static GameObject BuildSquire()
	{
		GameObject squire = new GameObject("Squire");
		squire.tag = "Lemming";
		squire.AddComponent<Collider>().isTrigger = true;
		squire.AddComponent<Animation>().AddClip(new AnimationClip(), "Walk");
		squire.AddComponent<NetworkView>();
		squire.AddComponent<LemmingController>();
		// No LemmingVisual is added here; this relies on one being on the object once
		// LemmingController has been added.
		LemmingVisual visual = squire.GetComponent<LemmingVisual>();
		visual.armorDefault = Blank("armorDefault");
		visual.armorBronze = Blank("armorBronze");
		visual.armorSilver = Blank("armorSilver");
		visual.armorGold = Blank("armorGold");
		squire.AddComponent<LemmingSoundManager>();

		GameObject body = Make("Body", Vector3.zero, squire.transform);
		body.AddComponent<Renderer>();
		body.AddComponent<ParticleSystem>();
		foreach (string weapon in new[] { "Knife", "Morningstar", "Griff", "Laser" })
			Make(weapon, Vector3.zero, squire.transform).AddComponent<Renderer>().enabled = false;
		Make("Light", Vector3.zero, squire.transform).AddComponent<Light>().enabled = false;

		GameObject bar = Make("Lifebar", Vector3.zero, squire.transform);
		bar.transform.localScale = new Vector3(0.1f, 0.01f, 1);
		Lifebar lifebar = bar.AddComponent<Lifebar>();
		lifebar.fullHealthColor = Color.green;
		lifebar.zeroHealthColor = Color.red;
		lifebar.offset = new Vector3(0, 0.05f, 0);
		bar.AddComponent<GUITexture>();
		bar.AddComponent<GUIText>();
		bar.AddComponent<Animation>();

		foreach (string sound in new[] { "spawn", "hit01", "hit02", "hitLaser", "hitNoDmg" })
			Make(sound, Vector3.zero, squire.transform).AddComponent<AudioSource>();
		return squire;
	}
}
