/*
 * Plays singleplayer levels through Play, mixing console commands with direct access to squires
 * and GameState through the Squires helpers. Squire positions come from parsing objects output
 * with Squires.X and Squires.Point, so the tests depend on its format; screens are told apart by
 * splitting on a label each one prints.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Singleplayer play, as a user plays it.
public class PlayTests
{
	[Fact]
	public void SpawnButtonCostsEnergyAndSquireWalksFromRedEnd()
	{
		// Four seconds give the 2 energy the button needs, which the click spends: energy 0, one
		// of three squires, a spawn sound and a squire at x -10.
		string output = Play.FromMenu("click Singleplayer", "click Level 1", "wait 4", "click ButtonTextureRed", "screen", "objects");
		Assert.Contains("sound: spawn", output);
		Assert.Contains("Label 35 60 100 20 \"0\"", output);
		Assert.Contains("Label 120 12 40 20 \"1/3\"", output);
		Assert.Contains(-10f, Squires.X(output));
		// A second later the squire is near x -9, about one unit per second toward blue.
		Assert.InRange(Squires.X(Play.Run("wait 1", "objects")).Min(), -9.1f, -8.9f);
	}

	[Fact]
	public void MarchTakesPointsAtThreeQuartersNearlyAllAndBase()
	{
		Play.Level("Level1");
		GameState.energyA = Config.cost_Squire;
		string output = Play.Run("wait 1", "click ButtonTextureRed", "wait 15.2", "screen", "wait 4", "screen", "wait 1", "screen", "objects");
		// Splitting on the blue score label makes each frame begin with that score: 499, then 497,
		// then 477, so the march takes 1, then 2 more, then 20 more points.
		string[] frames = output.Split("Label 974 16 50 20 ");
		Assert.StartsWith("\"499\"", frames[1]);
		Assert.StartsWith("\"497\"", frames[2]);
		Assert.StartsWith("\"477\"", frames[3]);
		Assert.Contains("\"0/3\"", frames[3]);
		Assert.Empty(Squires.X(frames[3]));
		Assert.Equal(Config.startScore, GameState.scoreA);
	}

	[Fact]
	public void SquiresThatMeetFightAndTheLifebarShowsIt()
	{
		Play.Level("Level1");
		LemmingController red = Squires.Spawn(1), blue = Squires.Spawn(2);
		red.TestWeapon = 2;
		string output = Play.Run("wait 10", "objects");
		Assert.Contains("sound: hit02", output);
		Assert.Contains("sound: hitNoDmg", output);
		Assert.Equal(4, blue.HitPoints);
		Assert.Equal(6, red.HitPoints);
		Assert.Equal(1, red.enemyKnowledge);
		Assert.Contains("Lifebar scale (0.07, 0.01, 0.00), GUITexture (0.33, 0.67, 0.00), GUIText \"-2\"", output);
		// Blue's x is kept so the check a second later shows the hit squire did not move.
		float stunned = blue.transform.position.x;
		Play.Run("wait 1");
		Assert.Equal(stunned, blue.transform.position.x);
	}

	[Fact]
	public void ClickingSquireOpensOverlayAndRightClickHidesIt()
	{
		Play.Level("Level1");
		Squires.Spawn(1);
		string screen = Squires.Point(Play.Run("objects"));
		string output = Play.Run("click " + screen, "screen", "rclick " + screen, "screen");
		string[] frames = output.Split("\"End Game\"\nTexture");
		Assert.Contains("BoxTexture", frames[1]);
		Assert.Contains("\"0/3\"", frames[1]);
		Assert.Contains("Skill1", frames[1]);
		Assert.DoesNotContain("BoxTexture", frames[2]);
	}

	[Fact]
	public void OverlayUpgradesWeaponArmorAndSkillAndTheModelShowsThem()
	{
		Play.Level("Level1");
		GameState.energyA = 10;
		LemmingController squire = Squires.Spawn(1);
		string output = Play.Run("click " + Squires.Point(Play.Run("objects")), "click BoxTexture", "click Resistance0", "click Skill3",
			"wait 2", "screen", "objects");
		Assert.Contains("Weapon1", output);
		Assert.Contains("Resistance1", output);
		// Two "1/3" labels: the weapon and the armor each raised one level.
		Assert.Equal(2, output.Split("60 30 \"1/3\"").Length - 1);
		Assert.Contains("Knife, Renderer on", output);
		Assert.Contains("Body, Renderer on armorBronze", output);
		// Skill3 is Brave, which shows here as a doubled model scale.
		Assert.Contains("scale (2.00, 2.00, 2.00)", output);
		Assert.Equal(LemmingController.Ability.Brave, squire.specialAbility);
	}

	[Fact]
	public void AiSpawnsFromBlueEndAndUpgradesIt()
	{
		string output = Play.FromMenu("click Singleplayer", "click Level 1", "wait 7", "objects", "wait 2");
		Assert.Contains("Create Squire", output);
		Assert.Contains(Squires.X(output), x => x > 5);
		Assert.Contains("Upgrade weapon", output);
	}

	[Fact]
	public void CameraPansZoomsAndStopsAtBorders()
	{
		Play.FromMenu("click Singleplayer", "click Level 1");
		Transform camera = GameObject.Find("Main Camera").transform;
		Assert.Equal(GameObject.Find("Cam Spawn Red").transform.position, camera.position);
		Vector3 start = camera.position;
		Play.Run("key W 0.1", "wait 0.1");
		Assert.True(camera.position.y > start.y && camera.position.z > start.z);
		float step = Vector3.Distance(start, start = camera.position);
		Play.Run("key LeftShift 0.1", "key W 0.1", "wait 0.1");
		// Holding LeftShift doubles the distance moved in the same 0.1 s, to three decimals.
		Assert.Equal(2 * step, Vector3.Distance(start, camera.position), 3);
		Play.Run("key D 10", "wait 10");
		// The ranges after the long D and A presses show the camera held at the level's side
		// borders.
		Assert.InRange(camera.position.x, 0, 10);
		Play.Run("key A 30", "wait 30");
		Assert.InRange(camera.position.x, -35, -25);
		start = camera.position;
		Play.Run("key Q 0.1", "wait 0.1", "scroll 1");
		Assert.True(camera.position.y < start.y);
		Play.Run("key E 0.1", "wait 0.1", "scroll -1");
		// Q with a scroll up lowers the camera, and E with a scroll down brings it back to the
		// same height.
		Assert.Equal(start.y, camera.position.y, 3);
		// The click leaves the pointer right of centre, so holding Mouse2 moves the camera to
		// larger x.
		Play.Run("click 1000 384", "key Mouse2 0.1", "wait 0.1");
		Assert.True(camera.position.x > start.x);
	}

	[Fact]
	public void FollowCameraFollowsSelectedSquireAndEscapeHidesIt()
	{
		Play.Level("Level1");
		LemmingController squire = Squires.Spawn(1);
		Camera follow = GameObject.Find("Follow Camera").camera;
		Assert.False(follow.enabled);
		Play.Run("click " + Squires.Point(Play.Run("objects")), "wait 1");
		Assert.True(follow.enabled);
		// The follow camera sits 3 up and 5 behind the squire in the squire's own frame, within
		// 0.2.
		Assert.InRange(Vector3.Distance(squire.transform.TransformPoint(new Vector3(0, 3, -5)), follow.transform.position), 0, 0.2f);
		Play.Run("key Escape 1", "wait 0.5");
		Assert.False(follow.enabled);
		Play.Run("wait 1");
		Assert.True(follow.enabled);
	}

	[Fact]
	public void TestSpawnerSendsArmedSquireEveryFiveSeconds()
	{
		Play.Level("Level1");
		LemmingSpawner spawner = GameObject.Find("Blue Spawner").GetComponent<LemmingSpawner>();
		spawner.testSpawns = true;
		Play.Run("wait 5.1");
		int spawned = GameState.squiresB;
		// The range allows one or two spawns in the first 5.1 s; the next 5 s must add exactly
		// one.
		Assert.InRange(spawned, 1, 2);
		Play.Run("wait 5");
		Assert.Equal(spawned + 1, GameState.squiresB);
		LemmingController prefab = spawner.lemmingPrefab.GetComponent<LemmingController>();
		Assert.InRange(prefab.TestWeapon, 0, 3);
		Assert.InRange(prefab.TestResistance, 0, 3);
	}
}
