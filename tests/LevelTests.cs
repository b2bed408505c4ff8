/*
 * Two fixtures. LevelTests types menu clicks, waits and screen dumps through Play and checks the
 * printed HUD. GameStateTests loads a level straight away with Play.Level and reads or sets
 * GameState's static fields directly. Both rely on Play's wait command advancing game time, so the
 * asserted values depend on how long each wait runs.
 */
using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void HudShowsScoresEnergySquiresAndRedSide()
	{
		string output = Play.FromMenu("click Singleplayer", "click Level 2", "screen");
		Assert.Contains("Texture 5 5 70 40 TextFrameRedTexture", output);
		Assert.Contains("Label 35 16 50 20 \"500\"", output);
		Assert.Contains("Label 974 16 50 20 \"500\"", output);
		Assert.Contains("Label 35 60 100 20 \"0\"", output);
		Assert.Contains("Label 120 12 40 20 \"0/6\"", output);
		// Splitting on the text and subtracting one counts its occurrences, here two red button
		// textures.
		Assert.Equal(2, output.Split("36 64 ButtonTextureRed").Length - 1);
	}

	[Fact]
	public void EnergyGrowsEachTickAndEnablesSpawnAtSquireCost()
	{
		// The three screens come after 1.9, 2.1 and 4.1 s of waiting: energy reads 0, then 1, then
		// 2, and only at 2 does the red button lose its disabled mark.
		string output = Play.FromMenu("click Singleplayer", "click Level 1", "wait 1.9", "screen", "wait 0.2", "screen", "wait 2", "screen");
		string[] frames = output.Split("\"End Game\"\nTexture");
		Assert.Contains("Label 35 60 100 20 \"0\"", frames[1]);
		Assert.Contains("ButtonTextureRed disabled", frames[1]);
		Assert.Contains("Label 35 60 100 20 \"1\"", frames[2]);
		Assert.Contains("ButtonTextureRed disabled", frames[2]);
		Assert.Contains("Label 35 60 100 20 \"2\"", frames[3]);
		Assert.Contains("ButtonTextureRed\n", frames[3]);
	}

	[Fact]
	public void EndGameButtonsReturnToMenu()
	{
		string output = Play.FromMenu("click Singleplayer", "click Level 1", "click End Game", "screen",
			"click Singleplayer", "click Level 1", "click 512 320", "screen");
		// Three pieces mean two menu screens, so both End Game and the click at 512 320 returned
		// to the menu.
		Assert.Equal(3, output.Split("\"Multiplayer (Host)\"").Length);
		Assert.Null(GameObject.Find("GUI"));
	}
}

public class GameStateTests
{
	[Fact]
	public void CanSpawnNeedsEnergyRoomAndDelay()
	{
		Play.Level("Level1");
		Play.Run("wait 1.1");
		GameState.energyA = Config.cost_Squire;
		Assert.True(GameState.canSpawn(1));
		GameState.energyA = Config.cost_Squire - 1;
		Assert.False(GameState.canSpawn(1));
		GameState.energyA = Config.cost_Squire;
		// Team 1 at the squire cap cannot spawn, yet team 2 still can, so the cap is counted per
		// side.
		GameState.squiresA = Config.maxSquires;
		Assert.False(GameState.canSpawn(1));
		Assert.True(GameState.canSpawn(2));
		GameState.lastSpawnTime = Time.time - Config.spawnDelay / 2;
		Assert.False(GameState.canSpawn(2));
	}

	[Fact]
	public void LevelStartResetsAndEachTickFeedsBothSides()
	{
		GameState.scoreA = GameState.energyB = GameState.squiresB = 7;
		Play.Level("Level1");
		Assert.Equal(Config.startScore, GameState.scoreA);
		Assert.Equal(0, GameState.squiresB);
		Play.Run("wait 4.1");
		Assert.Equal(2 * Config.energyPerTick, GameState.energyA);
		Assert.Equal(2 * Config.energyPerTick, GameState.energyB);
	}

	[Fact]
	public void DecPlayerPointsTakesFromThatTeam()
	{
		Play.Level("Level1");
		GameState.Instance.DecPlayerPoints(1, 5);
		GameState.Instance.DecPlayerPoints(2, 7);
		Assert.Equal(Config.startScore - 5, GameState.scoreA);
		Assert.Equal(Config.startScore - 7, GameState.scoreB);
	}
}
