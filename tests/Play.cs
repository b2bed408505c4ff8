using System;
using System.IO;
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
