/*
 * Runs the example as two separate dotnet processes, a host and a client, and plays them against
 * each other over a real TCP port. Peer writes commands to a process's standard input and reads
 * its output up to a marker command, so each Read returns what one batch of typed commands
 * printed. Connect gets a free port, hosts a level on it, joins from the client and lets both run
 * before the tests check screens, objects and sounds on each side. The last two tests run the
 * example in this process through Play instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The example as its own process, typed into and read as in a terminal.
class Peer : IDisposable
{
	/// <summary>
	/// The process starts as soon as the Peer is built; only its standard input and output are
	/// redirected.
	/// </summary>
	readonly Process process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
	{
		RedirectStandardInput = true,
		RedirectStandardOutput = true,
	});
	int marks;

	public void Type(params string[] commands)
	{
		foreach (string command in commands)
			process.StandardInput.WriteLine(command);
		// The numbered mark is not a command the example knows, so its rejection line tells Read
		// where this batch's output ends.
		process.StandardInput.WriteLine("mark " + ++marks);
	}

	// What the peer printed up to the end of the commands typed last.
	public string Read()
	{
		var output = new StringBuilder();
		// A null line means the process closed its output; the exception carries what was read so
		// far.
		for (string line; (line = process.StandardOutput.ReadLine()) != "unknown command: mark " + marks;)
			output.AppendLine(line ?? throw new EndOfStreamException(output.ToString()));
		return output.ToString();
	}

	public string Do(params string[] commands)
	{
		Type(commands);
		return Read();
	}

	// Both peers run the commands at the same time.
	public static (string, string) Both(Peer a, Peer b, params string[] commands)
	{
		a.Type(commands);
		b.Type(commands);
		// Both batches are typed before either is read, so the two processes run them side by side
		// rather than one after the other.
		return (a.Read(), b.Read());
	}

	public void Dispose() => process.Kill();
}

public class NetworkTests
{
	static int FreePort()
	{
		// Port 0 lets the OS pick a free port, which is read back and released for the example to
		// bind.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static bool Listening(int port) => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == port);

	/// <summary>
	/// The 55763 click selects the port field, which shows that number until another is typed.
	/// </summary>
	static string[] Host(int port) => new[] { "click Multiplayer (Host)", "click 55763", "type " + port, "click Host", "click Level 1", "screen" };

	// A host in the lobby and a client that joins it; both then play for a while.
	static (Peer host, Peer client, string hostOutput, string clientOutput) Connect()
	{
		int port = FreePort();
		Peer host = new Peer(), client = new Peer();
		string hostOutput = host.Do(Host(port));
		string clientOutput = client.Do("click Multiplayer (Join)", "click 55763", "type " + port, "click Join", "screen");
		var (hostLevel, clientLevel) = Peer.Both(host, client, "wait 1.5", "screen", "objects");
		return (host, client, hostOutput + hostLevel, clientOutput + clientLevel);
	}

	[Fact]
	public void HostWaitsInLobbyThenPlaysRedWhenPlayerJoins()
	{
		var (host, client, output, _) = Connect();
		using (host)
		using (client)
		{
			Assert.Contains("Label 362 339 300 40 \"Waiting for players...\"", output);
			Assert.Contains("Texture 5 5 70 40 TextFrameRedTexture", output);
			Assert.Contains("36 64 ButtonTextureRed", output);
			Assert.Contains("Main Camera (-5.00, 20.00, -10.00)", output);
		}
	}

	[Fact]
	public void ClientConnectsThenPlaysBlueFromBlueSpawn()
	{
		var (host, client, _, output) = Connect();
		using (host)
		using (client)
		{
			Assert.Contains("Label 362 339 300 40 \"Connecting...\"", output);
			Assert.Contains("Texture 5 5 70 40 TextFrameBlueTexture", output);
			Assert.Contains("Texture 944 5 70 40 TextFrameRedTexture", output);
			Assert.Contains("36 64 ButtonTextureBlue", output);
			Assert.Contains("Main Camera (5.00, 20.00, 10.00)", output);
		}
	}

	[Fact]
	public void SpawnsUpgradesAndDeathsReachBothPeers()
	{
		var (host, client, _, _) = Connect();
		using (host)
		using (client)
		{
			Peer.Both(host, client, "wait 3.3");
			host.Type("click ButtonTextureRed", "wait 4.5", "objects");
			client.Type("wait 4", "click ButtonTextureBlue", "screen", "objects");
			var (hostSees, clientSees) = (host.Read(), client.Read());
			Assert.Equal(2, Squires.X(hostSees).Length);
			Assert.Equal(2, Squires.X(clientSees).Length);
			Assert.Contains("Label 35 60 100 20 \"2\"", clientSees);
			(hostSees, _) = Peer.Both(host, client, "wait 4", "objects");
			// Three BoxTexture clicks raise the selected squire's weapon to level 3, whose hits
			// sound as hitLaser, as SquireTests also checks.
			host.Do("click " + Squires.Point(hostSees), "click BoxTexture", "click BoxTexture", "click BoxTexture", "click Skill3");
			(hostSees, clientSees) = Peer.Both(host, client, "wait 5", "objects");
			Assert.Contains("sound: hitLaser", clientSees);
			Assert.Single(Squires.X(hostSees));
			Assert.Single(Squires.X(clientSees));
			Assert.Contains("\"Multiplayer (Host)\"", host.Do("click End Game", "screen"));
		}
	}

	[Fact]
	public void LobbyBackStopsTheServer()
	{
		int port = FreePort();
		using var host = new Peer();
		host.Do(Host(port));
		Assert.True(Listening(port));
		Assert.Contains("\"Multiplayer (Join)\"", host.Do("click Back", "screen"));
		Assert.False(Listening(port));
	}

	[Fact]
	public void JoinWithNobodyListeningStaysConnectingUntilBack()
	{
		string output = Play.FromMenu("click Multiplayer (Join)", "click 55763", "type " + FreePort(), "click Join", "wait 1", "screen",
			"click Back", "screen");
		Assert.Contains("Error: Failed to connect", output);
		Assert.Contains("\"Connecting...\"", output.Split("Failed to connect")[1]);
		Assert.Contains("\"Multiplayer (Join)\"", output.Split("\"Connecting...\"").Last());
		Assert.False(UnityEngine.Network.isClient);
	}

	[Fact]
	public void NonNumericPortLeavesThePort()
	{
		string output = Play.FromMenu("click Multiplayer (Host)", "click 55763", "type 12x", "screen");
		// Typing 12x leaves the field at 55763 and prints no FormatException.
		Assert.DoesNotContain("FormatException", output);
		Assert.Contains("TextField 517 339 145 40 \"55763\"", output);
	}
}
