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

	public GameRun(string saveFolder = null)
	{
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

	public void Dispose()
	{
		Player.Output = Console.WriteLine;
		try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
	}
}
