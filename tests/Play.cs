using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Types commands into the example's console in this process, as a user would, and returns what it printed.
static class Play
{
	static Play() => Program.Register();

	public static string Run(params string[] commands)
	{
		TextWriter standard = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Engine.Run(new StringReader(string.Join("\n", commands)));
		}
		finally
		{
			Console.SetOut(standard);
		}
		return output.ToString();
	}

	public static string FromMenu(params string[] commands)
	{
		Application.LoadLevel("Menu");
		return Run(commands);
	}

	// A level loaded straight away, with the AI idle.
	public static void Level(string name)
	{
		Config.isSingleplayerModeActive = false;
		Config.isTutorial = false;
		Application.LoadLevel(name);
	}
}

static class Squires
{
	// Sends a squire from that team's first spawner, as the AI and the network do.
	public static LemmingController Spawn(int team) =>
		GameObject.Find(team == 1 ? "Red Spawner" : "Blue Spawner").GetComponent<LemmingSpawner>().__doSpawnLemming(team).GetComponent<LemmingController>();

	// The screen point of the first squire that `objects` printed, as `click` takes it.
	public static string Point(string output) =>
		System.Text.RegularExpressions.Regex.Match(output, @"Squire\(Clone\) \([^)]*\) screen (\d+ \d+)").Groups[1].Value;

	// The x of each squire that `objects` printed, in order.
	public static float[] X(string output) =>
		System.Text.RegularExpressions.Regex.Matches(output, @"Squire\(Clone\) \((-?[\d.]+),").Select(m => float.Parse(m.Groups[1].Value)).ToArray();
}
