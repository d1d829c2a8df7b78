using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The start as a person runs it: the host program twice on one client's saved data and one server's.</summary>
[Collection("game")]
public class StartTests
{
	[Fact]
	public void firstRunSignsUpSecondRunLogsInBothRunEveryStartUpTask()
	{
		string root = newRoot("start");
		string address = "127.0.0.1:" + freePort();

		string first = runHost(root, address);
		Assert.Contains("start-up task done: SignUpTask", first);
		Assert.Contains("start-up task done: UnLoadLoadingSceneTask", first);
		// A new player's village is loaded, then the game opens the tutorial battle.
		Assert.Contains("[host] in the tutorial", first);

		string second = runHost(root, address);
		Assert.DoesNotContain("SignUpTask", second);
		Assert.Contains("start-up task done: LoginTask", second);
		Assert.Contains("start-up task done: UnLoadLoadingSceneTask", second);
	}

	/// <summary>The host program with its input closed: it starts the game, then ends.</summary>
	public static string runHost(string root, string address, string commands = "")
	{
		var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "host.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		info.Environment["GAME_SERVER"] = address;
		info.Environment["GAME_DATA"] = Path.Combine(root, "client");
		info.Environment["GAME_SERVER_DATA"] = Path.Combine(root, "server");
		using (Process host = Process.Start(info))
		{
			host.StandardInput.Write(commands);
			host.StandardInput.Close();
			var error = host.StandardError.ReadToEndAsync();
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output + error.Result;
		}
	}

	/// <summary>
	/// A new player's folder (its client's and its server's data) under the system temp folder; with tutorialDone, its
	/// client holds the step a finished tutorial saves, as GameFixture starts its game.
	/// </summary>
	public static string newRoot(string name, bool tutorialDone = false)
	{
		string root = Path.Combine(Path.GetTempPath(), name + "-test-" + Guid.NewGuid().ToString("N"));
		if (tutorialDone)
		{
			Directory.CreateDirectory(Path.Combine(root, "client"));
			File.WriteAllText(Path.Combine(root, "client", "PlayerPrefs.txt"), "s\tTUTURIAL_STEPS\t5\n");
		}
		return root;
	}

	/// <summary>A new root with copies of the given "client" and "server" folders: a run on it logs in on what they saved.</summary>
	public static string copyOf(string name, params string[] folders)
	{
		string copy = newRoot(name);
		foreach (string folder in folders)
		{
			string to = Directory.CreateDirectory(Path.Combine(copy, Path.GetFileName(folder))).FullName;
			foreach (string file in Directory.GetFiles(folder).Where(f => !f.EndsWith(".tmp")))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}
		return copy;
	}

	/// <summary>Changes each user that root's server stored, before a run reads them.</summary>
	public static void editUsers(string root, Action<JsonNode> edit)
	{
		string data = Path.Combine(root, "server", "gameserver.json");
		var stored = JsonNode.Parse(File.ReadAllText(data));
		foreach (var user in stored["users"].AsObject())
			edit(user.Value);
		File.WriteAllText(data, stored.ToJsonString());
	}

	public static int freePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
