/*
 * Plays scenario 2 by feeding GameRun clicks and timed waits, then checks script variables, the
 * day counter, activity states and the texts on screen. Julie builds the common starting point. It
 * creates a profile, unlocks SCENARIO_02, returns to the profile screen and reselects the profile,
 * starts scenario 2 and dismisses its opening popup. It can also load Rules.xml, whose callbacks
 * the last two tests trigger by name. The asserts depend on the exact wait lengths and click
 * order, because popups and messages only appear after their delays.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class ScriptTests
{
	/// <summary>
	/// With rules set, Rules.xml is loaded through the ScenarioManager into the scenario that is
	/// already running, so the callbacks and variables it defines sit next to those of scenario 2.
	/// </summary>
	internal static GameRun Julie(bool rules = false)
	{
		GameRun run = new GameRun();
		run.NewProfile("Alice");
		run.Game.currentPlayer.scenarios.Add(new DataScenario("SCENARIO_02"));
		run.Run("click ScreenScenario/btnBack", "wait 4", "click ScreenProfile/btnProfile1", "wait 12");
		run.StartScenario(2);
		run.Run("click Hud_PopupMessage/btnOK", "wait 1");
		if (rules) run.Game.GetComponent<ScenarioManager>().Load("Rules.xml");
		return run;
	}

	/// <summary>
	/// Var unboxes directly to float. A missing name throws KeyNotFoundException, and a value
	/// stored as another type throws InvalidCastException.
	/// </summary>
	static float Var(GameRun run, string name)
	{
		return (float)run.Game.variables[name];
	}

	// Scenario 2 plays through its script (variables, listeners, callbacks, nested ifs) to a full success.
	[Fact]
	public void Scenario2ScriptPlaysThroughToFullSuccess()
	{
		// sante is traced through the game: it starts at 10 and rises to 12 after the doctor
		// visit, to 13 after choice 1, to 15 after the first dose and to 17 at the end, and 17
		// leads to the perfect game-over text.
		using (GameRun run = Julie())
		{
			Assert.Equal(new object[] { 10f, 0f, 0f, 0f }, run.Game.variables.Values.ToArray());
			// Answering yes to the doctor popup moves the game to day 2 and sets etape to 1.
			run.PlayActivity("1", 1);
			Assert.True(run.Shows("Hud_PopupYesNo/description \"Prendre rendez-vous chez le médecin ?\""));
			run.Run("click Hud_PopupYesNo/btnYes", "wait 5");
			Assert.Equal(2, run.Game.day);
			Assert.Equal(new object[] { 12f, 1f }, new[] { run.Game.variables["sante"], run.Game.variables["etape"] });
			Assert.True(run.Shows("Hud_PopupMessage/description \"Le médecin prescrit un antibiotique.\""));
			run.Run("click Hud_PopupMessage/btnOK", "wait 1", "click Hud_PopupChoice2/btnChoice1", "click Hud_PopupChoice2/btnOK", "wait 8");
			Assert.Equal(13f, Var(run, "sante"));
			run.Run("click Hud_PopupMessage/btnOK", "wait 3");
			Assert.True(run.Shows("Hud_Goal_FX/box/description \"Obtenir l'avis d'un médecin.\""));
			// Dismissing the goal popup is required before activity 4, which the goal gives
			// priority 1, can be played.
			Assert.Equal(1, run.Game.activitiesState.Find(s => s.id == "4").priority);
			run.Run("click Hud_Goal_FX/btnOK", "wait 1");
			// The reminder message replaces the first-dose message only after the 5 second wait.
			run.PlayActivity("4");
			Assert.Equal(new object[] { 15f, 1f }, new[] { run.Game.variables["sante"], run.Game.variables["prises"] });
			Assert.True(run.Shows("Hud_Message/message \"Première prise faite.\""));
			run.Run("wait 5");
			Assert.True(run.Shows("Hud_Message/message \"N'oubliez pas la prochaine prise.\""));
			// The second dose uses up inventory item1 and, once its popup is dismissed, starts day
			// 3.
			run.PlayActivity("4");
			Assert.False(run.Shows("Hud_Inventory/item1"));
			run.Run("click Hud_PopupMessage/btnOK", "wait 3");
			Assert.Equal(3, run.Game.day);
			Assert.True(run.Shows("Hud_Message/message \"Un nouveau jour commence.\""));
			run.Run("click Hud_Goal_FX/btnOK", "wait 3");
			Assert.Equal(17f, Var(run, "sante"));
			Assert.True(run.Shows("Hud_Popup_GameOver/description \"Julie est guérie : parfait !\""));
		}
	}

	// Rules: each condition form, unset variable, spaces, unknown instruction, nbUses/nbDayUses, forwardToDay.
	[Fact]
	public void ConditionsPickTheirBranchAndForwardToDayWalksTheDays()
	{
		// The test expects the IFS callback to throw KeyNotFoundException. Flags c1 to c6 record
		// the branch each condition form took, as 0 or 1, and the unknown instruction "jump" is
		// only logged.
		using (GameRun run = Julie(true))
		{
			Assert.Throws<KeyNotFoundException>(() => run.Game.execCallback("IFS"));
			Assert.Equal("0 1 1 0 1 0", string.Join(" ", new[] { "c1", "c2", "c3", "c4", "c5", "c6" }.Select(c => Var(run, c))));
			Assert.Equal(0f, Var(run, "r"));
			Assert.True(run.Printed("instruction inconnue : jump"));
			// Before forwardToDay, two uses of activity 3 leave u and du at 0. After it, one use
			// sets both to 1, which is the change in the uses counters that the test pins down.
			run.Game.DoActivity("3");
			run.Game.DoActivity("3");
			Assert.Equal(new object[] { 0f, 0f }, new[] { run.Game.variables["u"], run.Game.variables["du"] });
			// The FD callback starts the day walk. After 2 seconds the game is on day 1, paused,
			// and shows a white "a" with r still 0. After 2.5 more seconds it is unpaused, r is 1
			// and the message is blank.
			run.Game.execCallback("FD");
			run.Run("wait 2");
			Assert.Equal(1, run.Game.day);
			Assert.True(run.Game.pause);
			Assert.True(run.Shows("Hud_Message/message \"a\" RGBA(1.000, 1.000, 1.000, 1.000)"));
			Assert.Equal(0f, Var(run, "r"));
			run.Run("wait 2.5");
			Assert.False(run.Game.pause);
			Assert.Equal(1f, Var(run, "r"));
			Assert.True(run.Shows("Hud_Message/message \"\""));
			run.Game.DoActivity("3");
			Assert.Equal(new object[] { 1f, 1f }, new[] { run.Game.variables["u"], run.Game.variables["du"] });
		}
	}

	// Rules: setPopup2 with 1, 2 and 3 arguments; forwardTime waits for the popup; callback before or after time.
	[Fact]
	public void MessagePopupFormsRunCallbackAndTimeInOrder()
	{
		// setPopup2 callbacks are traced by dayTime and r. P2 advances time first and its callback
		// sets r to 1 one second later. P3 runs only a callback, so r becomes 2 and dayTime stays
		// 2. P4 only advances time, to 3. P1 takes one argument and changes neither value, but a
		// yellow "b" message follows it.
		using (GameRun run = Julie(true))
		{
			run.Game.execCallback("P2");
			run.Run("click Hud_PopupMessage/btnOK");
			Assert.Equal(new object[] { 1, 0f }, new object[] { run.Game.dayTime, run.Game.variables["r"] });
			run.Run("wait 1");
			Assert.Equal(new object[] { 2, 1f }, new object[] { run.Game.dayTime, run.Game.variables["r"] });
			run.Game.execCallback("P3");
			run.Run("click Hud_PopupMessage/btnOK");
			Assert.Equal(new object[] { 2, 2f }, new object[] { run.Game.dayTime, run.Game.variables["r"] });
			run.Game.execCallback("P4");
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			Assert.Equal(new object[] { 3, 2f }, new object[] { run.Game.dayTime, run.Game.variables["r"] });
			run.Game.execCallback("P1");
			Assert.True(run.Shows("Hud_PopupMessage/description \"a\""));
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			Assert.True(run.Shows("Hud_Message/message \"b\" RGBA(1.000, 0.920, 0.016, 1.000)"));
			Assert.Equal(new object[] { 3, 2f }, new object[] { run.Game.dayTime, run.Game.variables["r"] });
			// No callback may have raised an exception, because GameRun would print it with an
			// "[exception]" prefix.
			Assert.False(run.Printed("[exception]"));
		}
	}
}
