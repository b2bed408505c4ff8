/*
 * Drives the main menu from the console and checks its printed screens by splitting the output on
 * a label that each screen of interest prints.
 */
using Xunit;

public class MenuTests
{
	[Fact]
	public void MainMenuShowsTitleAndFiveButtonsAndCreditsGoesBack()
	{
		string output = Play.FromMenu("screen", "click Credits", "screen", "click Back", "screen");
		// Four pieces mean three screens: menu, credits and menu again.
		string[] pages = output.Split("Label 0 40 1024 728 \"Clash\"");
		Assert.Equal(4, pages.Length);
		foreach (string button in new[] { "How to Play", "Singleplayer", "Multiplayer (Host)", "Multiplayer (Join)", "Credits" })
		{
			Assert.Contains("300 40 \"" + button + "\"", pages[1]);
			Assert.Contains("300 40 \"" + button + "\"", pages[3]);
		}
		Assert.Contains("\"Sam Carter\"", pages[2]);
		Assert.Contains("Button 362 489 300 40 \"Back\"", pages[2]);
	}

	[Fact]
	public void HowToPlayPagesThroughHintsAndClosesToMenu()
	{
		string output = Play.FromMenu("click How to Play", "screen", "click >>", "screen", "click >>", "screen", "click <<", "screen",
			"click Close Tutorial", "screen");
		// The closing menu shows no page counter, so pages[4] holds both the second hint page and
		// the menu after it, hence its two checks.
		string[] pages = output.Split("Label 949 25 50 25 ");
		Assert.Equal(5, pages.Length);
		Assert.StartsWith("\"1/3\"", pages[1]);
		Assert.DoesNotContain("\"<<\"", pages[1]);
		// 409.6 and 307.2 are 0.4 of 1024 and 768, the width and bottom edge of the title label;
		// 51.2 and 38.4 are 0.05 of them.
		Assert.Contains("Texture 409.6 307.2 99 99 arrow", pages[1]);
		Assert.StartsWith("\"2/3\"", pages[2]);
		Assert.Contains("\"<<\"", pages[2]);
		Assert.Contains("Texture 51.2 38.4 99 99 arrow", pages[2]);
		Assert.StartsWith("\"3/3\"", pages[3]);
		Assert.DoesNotContain("\">>\"", pages[3]);
		Assert.StartsWith("\"2/3\"", pages[4]);
		Assert.Contains("\"Multiplayer (Host)\"", pages[4]);
	}

	[Fact]
	public void SingleplayerLevelSelectLoadsLevelWithAi()
	{
		string output = Play.FromMenu("click Singleplayer", "screen", "click Level 1", "objects");
		Assert.Contains("Label 362 264 300 40 \"Level Select\"", output);
		Assert.Contains("Button 362 314 145 100 Level1", output);
		Assert.Contains("Button 517 414 145 40 \"Level 2\"", output);
		Assert.Contains("Button 362 464 300 40 \"Back\"", output);
		Assert.Contains("Enable AI", output);
		Assert.Contains("\nAI (", output);
		Assert.False(UnityEngine.Network.isServer);
	}

	[Fact]
	public void MenuSquireWalksAtSpeedFour()
	{
		// With no command typed, the menu's squire stands at the origin playing Walk at speed 4.
		Assert.Contains("Squire (0.00, 0.00, 0.00), Animation Walk x4", Play.FromMenu("objects"));
	}
}
