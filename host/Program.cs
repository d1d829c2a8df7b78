// Starts the game as the engine would, then reads typed commands from standard input until it ends.
// GAME_SERVER (host:port) is the game-server stand-in, GAME_DATA the client's saved data, GAME_SERVER_DATA the server's.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:18001";
		string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Path.GetTempPath(), "game-client");
		string serverData = Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? Path.Combine(Path.GetTempPath(), "gameserver-stand-in");
		GameHost.start(server, data, serverData);
		bool started = GameHost.runStart(180);
		bool village = started && SingletonMono<SceneManager>.Instance.isVillage();
		bool tutorial = started && SingletonMono<GameInfo>.Instance.playingTutorial;
		Console.WriteLine(village ? "[host] in the village" : tutorial ? "[host] in the tutorial" : started ? "[host] started" : "[host] the start-up did not finish");
		string line;
		while ((line = Console.ReadLine()) != null && GameHost.command(line, Console.Out))
		{
		}
		GameHost.stop();
		return started ? 0 : 1;
	}
}
