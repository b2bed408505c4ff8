/*
 * Checks squire rules by building fights and marches directly. Squire spawns a squire, parks it
 * away from the lanes and sets its weapon, armor and skill; Hit moves an enemy onto a target and
 * measures the hit points lost over one Play.Run. Other tests watch a cleric's march, a queue
 * behind a stopped ally, the upgrade limits and the AI's spending.
 */
using UnityEngine;
using Xunit;
using Ability = LemmingController.Ability;

// The rules the squires' play rests on.
public class SquireTests
{
	/// <summary>
	/// Counts squires placed across all tests, so each new one goes 2 units further along z, apart
	/// from the others.
	/// </summary>
	static int placed;
	static string printed;

	// A squire off the lanes, started, with these upgrades.
	static LemmingController Squire(int team, int weapon, int resistance, Ability ability = Ability.Standard)
	{
		LemmingController squire = Squires.Spawn(team);
		squire.transform.position = new Vector3(0, 0, 5 + 2 * placed++);
		// The empty run comes before the upgrades are set, so they are written after the squire
		// has started.
		Play.Run();
		squire.currentWeapon = weapon;
		squire.currentResistance = resistance;
		squire.specialAbility = ability;
		return squire;
	}

	// Brings the enemy to the target; returns the hit points the target lost.
	static int Hit(LemmingController target, LemmingController enemy)
	{
		int before = target.HitPoints;
		enemy.transform.position = target.transform.position;
		// Kept so a test can check the sounds of the last hit.
		printed = Play.Run();
		return before - target.HitPoints;
	}

	[Fact]
	public void DamageFollowsWeaponSkillsAndArmor()
	{
		Play.Level("Level1");
		LemmingController stunned = Squire(1, 0, 0);
		// Worked values: weapon 2 with Brave takes 4 from bare armor, an ally takes nothing, armor
		// 2 loses 1 to weapon 3 but 2 to weapon 1, and armor 3 loses nothing to weapon 3.
		Assert.Equal(4, Hit(stunned, Squire(2, 2, 0, Ability.Brave)));
		Assert.Equal(0, Hit(stunned, Squire(1, 1, 0)));
		Assert.Equal(2, Hit(Squire(1, 0, 0, Ability.Shy), Squire(2, 3, 0, Ability.Brave)));
		LemmingController armored = Squire(1, 0, 2);
		Assert.Equal(1, Hit(armored, Squire(2, 3, 0)));
		Assert.Equal(2, Hit(armored, Squire(2, 1, 0)));
		Assert.Equal(0, Hit(Squire(1, 0, 3), Squire(2, 3, 0)));
		Assert.Contains("sound: hitLaser", printed);
		Assert.Contains("sound: hitNoDmg", printed);
	}

	[Fact]
	public void ClericMarchingForBlueTakesDoublePointsFromRed()
	{
		Play.Level("Level1");
		LemmingController cleric = Squires.Spawn(2);
		Play.Run();
		cleric.specialAbility = Ability.Cleric;
		Play.Run("wait 15.2");
		// A cleric doubles the plain march in PlayTests: 2, then 4 more, then 40 more at the base,
		// while blue's score stays whole and its squire count returns to 0.
		Assert.Equal(Config.startScore - 2, GameState.scoreA);
		Play.Run("wait 4");
		Assert.Equal(Config.startScore - 6, GameState.scoreA);
		Play.Run("wait 1");
		Assert.Equal(Config.startScore - 46, GameState.scoreA);
		Assert.Equal(Config.startScore, GameState.scoreB);
		Assert.Equal(0, GameState.squiresB);
	}

	[Fact]
	public void SquireWaitsBehindAllyFurtherAlong()
	{
		Play.Level("Level1");
		LemmingController front = Squires.Spawn(1);
		Play.Run("wait 3");
		front.speed = 0;
		LemmingController back = Squires.Spawn(1);
		Play.Run("wait 3");
		float waiting = back.transform.position.x;
		// The back squire stops one unit behind the stopped one, to one decimal.
		Assert.Equal(front.transform.position.x - 1, waiting, 1);
		Play.Run("wait 1");
		Assert.Equal(waiting, back.transform.position.x);
		front.speed = 1;
		Play.Run("wait 2");
		Assert.True(back.transform.position.x > waiting + 1);
	}

	[Fact]
	public void UpgradesStopAtThreeAndOneSkill()
	{
		Play.Level("Level1");
		LemmingController squire = Squire(1, 0, 0);
		GameState.energyA = 20;
		for (int level = 1; level <= 3; level++)
		{
			Assert.True(squire.UpgradeWeapon());
			Assert.True(squire.UpgradeResistance());
		}
		Assert.False(squire.UpgradeWeapon());
		Assert.False(squire.UpgradeResistance());
		Assert.Equal(3, squire.currentWeapon);
		Assert.Equal(3, squire.currentResistance);
		// Energy fell from 20 to 14 over the six accepted and two refused upgrades.
		Assert.Equal(14, GameState.energyA);
		Assert.True(squire.SetAbility(Ability.Shy));
		Assert.False(squire.SetAbility(Ability.Brave));
		Assert.Equal(Ability.Shy, squire.specialAbility);
		Play.Run("wait 2");
		Assert.Equal(0.5f, squire.transform.localScale.x);
	}

	[Fact]
	public void AiNeedsTwoCreditsAndStaysUnderItsCap()
	{
		Config.isSingleplayerModeActive = true;
		Config.isTutorial = false;
		Application.LoadLevel("Level1");
		Assert.DoesNotContain("Create Squire", Play.Run("wait 3"));
		GameState.squiresB = Config.maxSquires;
		Assert.DoesNotContain("Create Squire", Play.Run("wait 4"));
		GameState.squiresB = 0;
		Assert.Contains("Create Squire", Play.Run("wait 2"));
	}

	[Fact]
	public void AiPaysForSpawnsFromItsCreditsAndLeavesPlayerEnergy()
	{
		// The menu's first 2 s let the AI act as soon as the level starts, then every 2 s.
		string output = Play.FromMenu("wait 2.1", "click Singleplayer", "click Level 1", "wait 21");
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "Create Squire"));
		Assert.Equal(10 * Config.energyPerTick, GameState.energyA);
	}

	[Fact]
	public void AiMovesOnFromItsGoneSquireWithoutPaying()
	{
		Play.FromMenu("wait 2.1", "click Singleplayer", "click Level 1", "wait 5");
		Object.Destroy(GameObject.Find("Squire(Clone)"));
		Assert.Contains("Upgrade resistance", Play.Run("wait 14"));
		// Nineteen seconds give blue exactly 9 ticks of energy, so the AI paid nothing from it for
		// the gone squire.
		Assert.Equal(9 * Config.energyPerTick, GameState.energyB);
	}
}
