/*
 * Checks the statistics sent to a local stats server and the results and unlocks that a game over
 * records on the current player. A free loopback port is found first, and StatsServer records each
 * request it receives on that port as one line. The game over is then raised three times, and the
 * third one happens after the server has stopped. Over builds a fake player with a chosen number
 * of unlocked scenarios and raises a game over on one of them. Json parses the objective
 * statistics that a scenario would send.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

public class StatsTests
{
	/// <summary>
	/// current is 1-based, and every unlocked scenario starts with the same success value. The
	/// "SCENARIO_0" prefix covers scenario numbers 1 to 9 only.
	/// </summary>
	private static DataScenario Over(GameRun run, string result, string success, int current, int unlocked)
	{
		run.Game.currentPlayer = new DataPlayer("Alice");
		for (int i = 1; i <= unlocked; i++) run.Game.currentPlayer.scenarios.Add(new DataScenario("SCENARIO_0" + i) { success = success });
		run.Game.currentScenario = run.Game.currentPlayer.scenarios[current - 1];
		run.Game.hud.SetGameOver("Fin", result);
		return run.Game.currentScenario;
	}

	private static JsonElement Json(DataScenario scenario)
	{
		return JsonDocument.Parse(scenario.GetSavedObjectivesToJsonNode().ToString()).RootElement;
	}

	[Fact]
	public void StatisticsReachTheStatsServerAndTheGamePlaysOnWithoutIt()
	{
		// Binding to port 0 lets the system pick a free port. The probe is stopped at once so that
		// StatsServer can bind that port instead.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		List<string> received = new List<string>();
		// The callback can run off the test thread, so adding to the list is done under a lock.
		HttpListener listener = StatsServer.Start(port, line => { lock (received) received.Add(line); });
		try
		{
			using (GameRun run = new GameRun(statsPort: port))
			{
				run.NewProfile("Alice");
				run.StartScenario(1);
				run.Game.hud.SetGameOver("Fin", "gameoverSuccess");
				run.Run("wait 1");
				run.Game.hud.SetGameOver("Fin", "gameoverFailed");
				run.Run("wait 1");
				listener.Stop();
				// With the listener stopped, this game over must fail its request, print the
				// failure and still show the quit button. The two earlier game overs account for
				// the three recorded requests, in the order asserted below.
				run.Game.hud.SetGameOver("Fin", "gameoverFailed");
				run.Run("wait 5");
				Assert.Equal(3, received.Count);
				Assert.Equal("set_scenario_played_stat.php unity=sent from unity scenario_id=SCENARIO_01 played_nb=1", received[0]);
				Assert.StartsWith("set_scenario_detailed_stat.php unity=sent from unity scenario_id=SCENARIO_01 json_detailed_stat={", received[1]);
				Assert.Equal("set_scenario_game_over_stat.php unity=sent from unity scenario_id=SCENARIO_01", received[2]);
				Assert.True(run.Printed("scenario game over update failed!"));
				Assert.True(run.Shows("Hud_Popup_GameOver/btnQuit"));
			}
		}
		finally
		{
			listener.Stop();
		}
	}

	[Fact]
	public void GameOverRecordsResultsAndUnlocksByItsRules()
	{
		using (GameRun run = new GameRun())
		{
			run.Run("wait 10", "click ScreenTitle/btnOK", "wait 4");
			// A success on the last unlocked scenario unlocks the next one, giving 2 scenarios. A
			// success with two already unlocked adds no third, whether it is on scenario 1 or 2.
			// An average success on the only scenario unlocks nothing.
			DataScenario scenario = Over(run, "gameoverSuccess", null, 1, 1);
			Assert.True(scenario.played && scenario.newlySuccess && scenario.success == "gameoverSuccess");
			Assert.Equal(2, run.Game.currentPlayer.scenarios.Count);
			Over(run, "gameoverSuccess", null, 1, 2);
			Assert.Equal(2, run.Game.currentPlayer.scenarios.Count);
			Over(run, "gameoverSuccess", null, 2, 2);
			Assert.Equal(2, run.Game.currentPlayer.scenarios.Count);
			Assert.Equal("gameoverSuccessAverage", Over(run, "gameoverSuccessAverage", null, 1, 1).success);
			Assert.Single(run.Game.currentPlayer.scenarios);
			// The stored result never gets worse: gameoverSuccess beats gameoverSuccessAverage,
			// which beats gameoverFailed. A weaker new result keeps the old one and does not count
			// as a new success.
			Assert.Equal("gameoverSuccess", Over(run, "gameoverSuccessAverage", "gameoverSuccess", 1, 1).success);
			Assert.False(run.Game.currentScenario.newlySuccess);
			Assert.Equal("gameoverFailed", Over(run, "gameoverFailed", null, 1, 1).success);
			Assert.Equal("gameoverSuccessAverage", Over(run, "gameoverFailed", "gameoverSuccessAverage", 1, 1).success);
		}
	}

	[Fact]
	public void ObjectivesAreReplacedByIndexSavedAsCopiesAndSentAsJson()
	{
		DataScenario scenario = new DataScenario("SCENARIO_02");
		// With no index, A is appended. Index 5 is past the end, so B is appended too. Index 0
		// replaces A with C, which leaves C, B.
		scenario.AddCurrentObjective(new DataObjective("A"));
		scenario.AddCurrentObjective(new DataObjective("B"), 5);
		scenario.AddCurrentObjective(new DataObjective("C"), 0);
		Assert.Equal(new[] { "C", "B" }, scenario.currentObjectives.Select(o => o.title));
		// Objective 0 is now C, so it takes the inactivity increment. B, at index 1, takes its
		// error after the first save.
		scenario.IncrementCurrentObjectiveInactivityNb(0);
		scenario.SaveCurrentObjectives();
		scenario.IncrementCurrentObjectiveErrorNb(1);
		JsonElement json = Json(scenario);
		Assert.Equal("SCENARIO_02", json.GetProperty("scenario_id").GetString());
		Assert.Equal("1", json.GetProperty("scenario_success_type").GetString());
		Assert.Equal("1", json.GetProperty("objectives_stat")[0].GetProperty("inactivityNb").GetString());
		// After one more save, a clear and a save of the empty list, scenario_success_type reads
		// 0, and the second stat entry has index 1, one error and no inactivity.
		scenario.SaveCurrentObjectives();
		scenario.ClearCurrentObjectives();
		scenario.SaveCurrentObjectives();
		json = Json(scenario);
		Assert.Equal("0", json.GetProperty("scenario_success_type").GetString());
		JsonElement second = json.GetProperty("objectives_stat")[1];
		Assert.Equal(new[] { "1", "1", "0" }, new[] { "index", "errorNb", "inactivityNb" }.Select(k => second.GetProperty(k).GetString()));
	}
}
