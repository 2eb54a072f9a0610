using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the player with a save folder of its own: typed commands in, printed lines out.
/// </summary>
public sealed class GameRun : IDisposable
{
	public readonly List<string> Lines = new List<string>();
	public readonly string SaveFolder;

	/// <summary>
	/// Statistics go to the stats stand-in at statsPort on this machine; by default to a closed
	/// port, where they fail as with no server.
	/// </summary>
	public GameRun(string saveFolder = null, int statsPort = 9)
	{
		Environment.SetEnvironmentVariable("PHP_SCRIPT_FOLDER", "http://127.0.0.1:" + statsPort + "/backoffice/php/");
		SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(SaveFolder);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
		Player.Output = Lines.Add;
		Player.Start();
	}

	public string SaveFile { get { return Path.Combine(SaveFolder, "player.dat"); } }

	public Game Game { get { return GameObject.Find("Game").GetComponent<Game>(); } }

	public void Run(params string[] commands)
	{
		foreach (string command in commands) Player.Run(command);
	}

	/// <summary>
	/// What `show` prints now.
	/// </summary>
	public List<string> Screen()
	{
		int from = Lines.Count;
		Player.Run("show");
		return Lines.Skip(from).ToList();
	}

	public bool Shows(string line)
	{
		return Screen().Any(l => l.Trim().StartsWith(line));
	}

	public bool Printed(string text)
	{
		return Lines.Any(l => l.Contains(text));
	}

	/// <summary>
	/// From the start to the scenario screen of a new profile.
	/// </summary>
	public void NewProfile(string name)
	{
		Run("wait 10", "click ScreenTitle/btnOK", "wait 4", "click ScreenProfile/btnCreate", "wait 2", "type " + name, "click ScreenProfile/popupCreate/btnOK", "wait 6");
	}

	/// <summary>
	/// From the scenario screen into scenario n, through the tutorial when it runs, up to the
	/// script's opening popup.
	/// </summary>
	public void StartScenario(int n)
	{
		Run("click ScreenScenario/btnScenario" + n, "wait 2", "click ScreenScenario/popupConfirm/btnStart", "wait 3");
		while (Game.tutoEnabled && Game.hud.tutoStep <= 6) Run("click Hud_Tuto", "wait 1");
		Run("wait 2");
	}

	/// <summary>
	/// Clicks the wheel button that holds the activity, waits for its scene to end.
	/// </summary>
	public void PlayActivity(string id, float seconds = 8)
	{
		foreach (Group group in Game.shuffledActivities.groups)
		{
			int index = group.activities.FindIndex(a => a.id == id);
			if (index < 0) continue;
			Run("click Hud_Activities/" + (group.id == "SANTE" ? "wheelConsultation" : "wheelTreatments") + "/button" + (index + 1), "wait " + seconds);
			return;
		}
		throw new InvalidOperationException("activity " + id + " is on no wheel");
	}

	public void Dispose()
	{
		Player.Output = Console.WriteLine;
		try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
	}
}
