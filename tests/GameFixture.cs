using System;
using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// One game for the job tests, started once from the host's start against the server stand-in on a free port, as a
/// returning player whose tutorial is done (the saved step a finished tutorial leaves), so it ends in the village.
/// </summary>
public class GameFixture : IDisposable
{
	public readonly bool started;

	public GameFixture()
	{
		string root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Engine.DataPath = Path.Combine(root, "client");
		PlayerPrefs.SetString("TUTURIAL_STEPS", ((int)TutorialDirector.TutorialStates.FinishTutorial).ToString());
		PlayerPrefs.Save();
		GameHost.start("127.0.0.1:" + StartTests.freePort(), Engine.DataPath, Path.Combine(root, "server"));
		started = GameHost.runStart(120);
	}

	/// <summary>Runs typed commands as a person would at the host's prompt; returns what they printed.</summary>
	public string run(params string[] commands)
	{
		var output = new StringWriter();
		foreach (string command in commands)
			GameHost.command(command, output);
		return output.ToString();
	}

	public void Dispose()
	{
		GameHost.stop();
	}
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
