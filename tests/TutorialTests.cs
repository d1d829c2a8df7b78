using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>A new player's start as host processes: the tutorial battle played by typed commands, then a log-in.</summary>
[Collection("game")]
public class TutorialTests
{
	const string TEXT = "Tutorial/GUI/Images/TextBoxRight/Text: ";

	[Fact]
	public void newPlayerWinsTheTutorialBattleAndTheNextLogInResumesTheTutorialInTheVillage()
	{
		string root = Path.Combine(Path.GetTempPath(), "tutorial-test-" + Guid.NewGuid().ToString("N"));
		string address = "127.0.0.1:" + StartTests.freePort();

		// The caged old guy talks (two taps on the dimmed background), the footman is selected for us, 30 taps on
		// cells south of the enemy base drop the 30 footmen, they destroy it; the end dialog leads to the big map.
		var battle = new List<string> { "run 3", "press Tutorial/GUI/Background", "run 1", "texts Tutorial", "press Tutorial/GUI/Background", "run 2" };
		for (int i = 0; i < 10; i++)
			battle.AddRange(new[] { "touch 80 60", "touch 70 62", "touch 90 62" });
		battle.AddRange(new[] { "run 60", "texts AttackObjects/AttackGUIManager/EndDialog", "press AttackObjects/AttackGUIManager/EndDialog/Dialog/Footer/Exit", "run 5", "texts Tutorial", "quit" });
		string first = runHost(root, address, battle);
		Assert.Contains("start-up task done: SignUpTask", first);
		Assert.Contains("[host] in the tutorial", first);
		Assert.Contains(TEXT + "Drop your troops to free me.", first);
		Assert.Contains("EndDialog/Dialog/Header/Text: Victory", first);
		Assert.Contains("EndDialog/Dialog/Content/StarCounter/Percentage: 100%", first);
		Assert.Contains(TEXT + "Prepare your army in the village.", first);

		string second = runHost(root, address, new List<string> { "run 3", "texts Tutorial", "quit" });
		Assert.DoesNotContain("SignUpTask", second);
		Assert.Contains("start-up task done: LoginTask", second);
		Assert.Contains("[host] in the village", second);
		Assert.Contains("Tutorial/GUI/Images/TextBox/Text: Train troops in the barrack.", second);
	}

	static string runHost(string root, string address, List<string> commands)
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
			var error = host.StandardError.ReadToEndAsync();
			var output = host.StandardOutput.ReadToEndAsync();
			foreach (string command in commands)
				host.StandardInput.WriteLine(command);
			host.StandardInput.Close();
			host.WaitForExit();
			return output.Result + error.Result;
		}
	}
}
