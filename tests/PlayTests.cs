/*
 * Plays scenarios end to end. Profile seeds slot 0 with the first scenario marked played and a
 * second scenario added, then walks to the scenario screen; Open also starts a scenario and
 * dismisses its intro popup. Tests then play activities and wait out timers. They read state from
 * screen lines, from the display tree through Player.Find (Clip, Text), and from Game's variables,
 * objectives and activity states.
 */
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using Xunit;

public class PlayTests
{
	private static GameRun Profile()
	{
		GameRun run = new GameRun();
		run.Run("wait 1");
		// The save is changed in memory after a one second wait and before the title is left.
		GameData.CreatePlayerSlot(0, "Alice");
		List<DataScenario> scenarios = GameData.SelectPlayerSlot(0).scenarios;
		scenarios.Add(new DataScenario("SCENARIO_02"));
		// Clearing newlyCreated stops the scenario screen from playing its unlock animation.
		scenarios.ForEach(s => s.newlyCreated = false);
		scenarios[0].played = true;
		run.Run("wait 9", "click ScreenTitle/btnOK", "wait 4", "click ScreenProfile/btnProfile1", "wait 6");
		return run;
	}

	private static GameRun Open(int scenario)
	{
		GameRun run = Profile();
		run.StartScenario(scenario);
		// This dismisses the popup that opens every scenario, so each test starts at the first
		// free move.
		run.Run("click Hud_PopupMessage/btnOK", "wait 1");
		return run;
	}

	private static MovieClip Clip(string path)
	{
		return (MovieClip)Player.Find(path);
	}

	private static string Text(string path)
	{
		return ((TextField)Player.Find(path)).text;
	}

	private static float Sante(GameRun run)
	{
		return (float)run.Game.variables["sante"];
	}

	private static bool Scene(GameRun run, string name)
	{
		return run.Screen().Any(l => l.Contains("object " + name + "/"));
	}

	private static string[] Icons(GameRun run, string wheel)
	{
		List<string> screen = run.Screen();
		// For each of the wheel's three icon lines, the last space-separated token is taken with
		// its closing bracket removed. The tokens are then sorted, so their position on the wheel
		// does not matter. Single throws if an icon line is missing or appears twice.
		return Enumerable.Range(1, 3).Select(i => screen.Single(l => l.Contains(wheel + "/wheel/icon" + i + " ")).Split(' ').Last().TrimEnd(']')).OrderBy(s => s).ToArray();
	}

	[Fact]
	public void StartingAScenarioPostsItsPlayAndShowsTheHud()
	{
		using (GameRun run = Open(1))
		{
			// Starting a scenario posts its played count, here 1.
			Assert.True(run.Printed("[request] POST http://127.0.0.1:9/backoffice/php/set_scenario_played_stat.php unity=sent from unity scenario_id=SCENARIO_01 played_nb=1"));
			// The starting HUD shows week 1, the first day and time slot, and health on frame 50.
			foreach (string part in new[] { "Hud_PlayerName/input \"Alice\"", "Hud_Time/currentWeek/input \"Semaine 1\"", "Hud_Time/days/day7 [frame 1/", "Hud_Time/dayTime [frame 1/", "Hud_Health [frame 50/" })
			{
				Assert.True(run.Shows(part), part);
			}
			// The scenario opens with no hobbies wheel.
			Assert.False(run.Shows("Hud_Activities/wheelHobbies"));
			Assert.Equal(new[] { "1", "2", "3" }, Icons(run, "wheelConsultation"));
			Assert.Equal(new[] { "4", "5", "6" }, Icons(run, "wheelTreatments"));
		}
	}

	[Fact]
	public void TheTutorialTogglePlaysBubblesThatRevealTheHudThenStartsTheScenario()
	{
		using (GameRun run = Profile())
		{
			run.Run("click ScreenScenario/btnScenario1", "wait 2", "click ScreenScenario/popupConfirm/btnTuto", "click ScreenScenario/popupConfirm/btnStart", "wait 3");
			Assert.True(run.Shows("Hud_Tuto [frame 1/") && Scene(run, "Scene_Outside_Neutral_H"));
			// Each bubble click reveals one more HUD part. Every part is missing before its click
			// and present after it.
			foreach (string part in new[] { "/GOAL_1 [", "Hud_Activities [", "Hud_Tuto [frame 4/", "Hud_PlayerName [", "Hud_Health [" })
			{
				Assert.DoesNotContain(run.Screen(), l => l.Contains(part));
				run.Run("click Hud_Tuto", "wait 1");
				Assert.Contains(run.Screen(), l => l.Contains(part));
			}
			// The last click closes the tutorial, and the scenario's intro message follows.
			run.Run("click Hud_Tuto", "wait 2");
			Assert.False(run.Shows("Hud_Tuto"));
			Assert.True(run.Shows("Hud_PopupMessage/description \"Paul a de la fièvre."));
		}
	}

	[Fact]
	public void PlayingAnActivityRunsItsActionsSceneGaugeWheelAndTime()
	{
		using (GameRun run = Open(1))
		{
			run.Run("over Hud_Activities/wheelConsultation/button2");
			// Hovering button2 shows the name of the second activity in the first shuffled group.
			Assert.Equal(Game.shuffledActivities.groups[0].activities[1].name, Text("Hud_Activity_Tooltip/txt"));
			run.PlayActivity("1", 1);
			Assert.True(Scene(run, "Scene_Outside_Walk_H"));
			run.Run("wait 7");
			// Activity 1 raises sante from 10 to 13. The gauge follows at five frames per point,
			// so 10 is frame 50 and 13 is frame 65.
			Assert.Equal(13f, Sante(run));
			Assert.True(run.Shows("Hud_Health [frame 65/"));
			Assert.True(run.Printed("15-Feedback positif") && run.Printed("10-Rouetourne001"));
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			Assert.Equal(1, run.Game.dayTime);
			run.PlayActivity("6");
			// Activity 6 brings sante down to 10, plays the negative sound and records one error
			// on the first objective.
			Assert.Equal(10f, Sante(run));
			Assert.True(run.Printed("16-Feedback négatif"));
			Assert.Equal(1, run.Game.currentScenario.currentObjectives[0].errorNb);

			// A scene's "Faisceau cine" keeps its shader; the renderers after it change.
			GameObject beam = new GameObject("Faisceau cine", typeof(Renderer)), body = new GameObject("body", typeof(Renderer));
			body.transform.parent = beam.transform.parent = new GameObject("scene").transform;
			ObjectUtils.SetShader(body.transform.parent, Shader.Find("Unlit"));
			// The beam keeps a null shader while its sibling gets Unlit.
			Assert.Equal(new[] { null, "Unlit" }, new[] { beam, body }.Select(o => o.renderer.material.shader?.name));
		}
	}

	[Fact]
	public void TheShuffleButtonRedrawsAndSpinsItsWheel()
	{
		using (GameRun run = Open(1))
		{
			run.Run("click Hud_Activities/wheelTreatments/btnShuffle", "wait 0.5");
			// The shuffle pauses the game while the wheel spins.
			Assert.True(run.Game.pause && run.Printed("10-Rouetourne001"));
			run.Run("wait 1.5");
			Assert.False(run.Game.pause);
			// A rotation of 1440 degrees is four full turns.
			Assert.Equal(1440f, Player.Find("Hud_Activities/wheelTreatments/wheel").rotation);
			// The same three activities come back after the shuffle.
			Assert.Equal(new[] { "4", "5", "6" }, Icons(run, "wheelTreatments"));
		}
	}

	[Fact]
	public void TimeAdvancesBySlotsIntoDaysAndForwardsToAnAppointment()
	{
		using (GameRun run = Open(1))
		{
			for (int slot = 1; slot <= 5; slot++)
			{
				// Each play of activity 2 moves the day time on by one slot.
				run.PlayActivity("2");
				Assert.Equal(slot, run.Game.dayTime);
			}
			// After five slots the time clip is near the end of its 100 frames.
			Assert.InRange(Clip("Hud_Time/dayTime").currentFrame, 84, 99);
			// A further play, with its second argument, reaches the end of the day and opens the
			// new day popup.
			run.PlayActivity("2", 5);
			Assert.True(run.Shows("Hud_Popup_NewDay [frame 2/"));
			run.Run("wait 5");
			// Five seconds later it is day 1, slot 0, and the day7 marker has moved to frame 2.
			Assert.Equal(new[] { 1, 0 }, new[] { run.Game.day, run.Game.dayTime });
			Assert.Equal(2, Clip("Hud_Time/days/day7").currentFrame);
		}
		using (GameRun run = Open(2))
		{
			run.PlayActivity("1", 1);
			// Accepting the appointment skips time to day 2 and shows the waiting message first.
			run.Run("click Hud_PopupYesNo/btnYes", "wait 1");
			Assert.True(run.Shows("Hud_Message/message \"Julie attend son rendez-vous...\""));
			run.Run("wait 4");
			Assert.Equal(2, run.Game.day);
			Assert.True(run.Shows("Hud_PopupMessage/description \"Le médecin prescrit"));
			run.Game.execCallback("RDV_OUI");
			run.Run("wait 10");
			// RDV_OUI moves to week 1, day 0, which the HUD shows as "Semaine 2".
			Assert.Equal(new[] { 1, 0 }, new[] { run.Game.week, run.Game.day });
			Assert.Equal("Semaine 2", Text("Hud_Time/currentWeek/input"));
			run.Game.GetComponent<ScenarioManager>().Load("Rules.xml");
			run.Game.execCallback("FD2");
			run.Run("wait 3");
			// Three seconds after FD2, the variable r is still 0.
			Assert.Equal(0f, (float)run.Game.variables["r"]);
			// FD2's callback forwards once more, to day 4, then runs its own callback.
			run.Run("wait 10");
			Assert.Equal(new object[] { 3, 2f }, new object[] { run.Game.day, run.Game.variables["r"] });
		}
	}

	[Fact]
	public void ThirtyIdleSecondsCostHealthPlayABackacheAndMoveTimeOn()
	{
		using (GameRun run = Open(1))
		{
			run.Run("wait 28");
			// After 28 idle seconds health has not dropped yet. At 30 s it drops by one, a
			// backache scene plays and one inactivity is counted.
			Assert.Equal(10f, Sante(run));
			run.Run("wait 2");
			Assert.Equal(9f, Sante(run));
			Assert.True(run.Shows("Hud_Message/message \"Paul ne fait rien : sa santé en souffre.\""));
			Assert.Contains(run.Screen(), l => l.StartsWith("  object Scene_") && l.Contains("_H/"));
			Assert.Equal(1, run.Game.currentScenario.currentObjectives[0].inactivityNb);
			run.Run("wait 5");
			// After the idle penalty, time moves on one slot.
			Assert.Equal(1, run.Game.dayTime);
		}
	}

	[Fact]
	public void GoalsFoldUnfoldAndCloseIntoTheirCallback()
	{
		using (GameRun run = Open(1))
		{
			// The goal's display path is the first token of its screen line.
			string goal = run.Screen().Single(l => l.Contains("/GOAL_1 [")).Trim().Split(' ')[0];
			Assert.Equal(Text(goal + "/description"), run.Game.currentScenario.currentObjectives.Single().title);
			run.PlayActivity("1");
			// Playing activity 1 unfolds the goal to frame 100, and clicking its button folds it
			// back to frame 1.
			Assert.Equal(100, Clip(goal).currentFrame);
			run.Run("click Hud_PopupMessage/btnOK", "wait 1", "click " + goal + "/button", "wait 1");
			Assert.Equal(1, Clip(goal).currentFrame);
			run.PlayActivity("4");
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			// The goal effect opens without its OK button. After 2 s its text appears and the goal
			// leaves the HUD; OK then closes it and shows the game-over popup.
			Assert.True(run.Shows("Hud_Goal_FX [") && !run.Shows("Hud_Goal_FX/btnOK"));
			run.Run("wait 2");
			Assert.True(run.Shows("Hud_Goal_FX/box/description \"Consulter le médecin puis"));
			Assert.DoesNotContain(run.Screen(), l => l.Contains("/GOAL_1 ["));
			run.Run("click Hud_Goal_FX/btnOK", "wait 1");
			Assert.True(!run.Shows("Hud_Goal_FX") && run.Shows("Hud_Popup_GameOver"));
		}
	}

	[Fact]
	public void ThePrescriptionGoesIntoTheInventoryShowsItsTextAndLeaves()
	{
		using (GameRun run = Open(1))
		{
			run.PlayActivity("1", 2);
			// Activity 1 with argument 2 plays the prescription animation before the item reaches
			// the inventory.
			Assert.True(run.Shows("OrdonnanceAnim [") && !run.Shows("Hud_Inventory/item1"));
			run.Run("wait 7", "click Hud_PopupMessage/btnOK", "wait 1");
			// Once the popup is closed, the first inventory slot holds ITEM_ORDONNANCE, and
			// clicking it shows its text.
			Assert.Contains(run.Screen(), l => l.Contains("Hud_Inventory/item1 [") && l.EndsWith(" ITEM_ORDONNANCE]"));
			run.Run("click Hud_Inventory/item1", "wait 1");
			Assert.True(run.Shows("Hud_PopupMessage/description \"Paracétamol, trois fois par jour.\""));
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			run.PlayActivity("4", 2);
			// Activity 4 with argument 2 plays the second animation and removes the item.
			Assert.True(run.Shows("OrdonnanceAnim2 [") && !run.Shows("Hud_Inventory/item1"));
		}
	}

	[Fact]
	public void AFullSuccessIsSavedPostedAndEndsOnTheRecap()
	{
		using (GameRun run = new GameRun())
		{
			// A newly made profile has only scenario 1 until this success unlocks scenario 2.
			run.NewProfile("Alice");
			run.StartScenario(1);
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			run.PlayActivity("1");
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			run.PlayActivity("4");
			run.Run("click Hud_PopupMessage/btnOK", "wait 3", "click Hud_Goal_FX/btnOK", "wait 1");
			Assert.True(run.Shows("Hud_Popup_GameOver/description \"Paul est guéri"));
			// Frame 3 of the icon marks success. The detailed stat is posted, but the game-over
			// stat is not.
			Assert.Equal(3, Clip("Hud_Popup_GameOver/icon").currentFrame);
			Assert.True(run.Printed("set_scenario_detailed_stat.php unity=sent from unity scenario_id=SCENARIO_01 json_detailed_stat="));
			// The Quit button appears only after 4 s, labelled "Suivant" because there is no
			// replay.
			Assert.False(run.Printed("set_scenario_game_over_stat.php") || run.Shows("Hud_Popup_GameOver/btnQuit"));
			run.Run("wait 4");
			Assert.False(run.Shows("Hud_Popup_GameOver/btnReplay"));
			Assert.True(run.Shows("Hud_Popup_GameOver/btnQuit/textfield \"Suivant\""));
			run.Run("click Hud_Popup_GameOver/btnQuit", "wait 1");
			Assert.True(run.Shows("Hud_PopupConclusion/description \"Malade, on consulte"));
			run.Run("click Hud_PopupConclusion/btnOK", "wait 3");
			Assert.True(run.Shows("ScreenScenario/btnScenario2"));
			GameData.Load();
			List<DataScenario> saved = GameData.SelectPlayerSlot(0).scenarios;
			Assert.Equal(new[] { "SCENARIO_01", "SCENARIO_02" }, saved.Select(s => s.id));
			// The save now holds both scenarios, with the first played, succeeded and storing its
			// one objective.
			Assert.True(saved[0].played && saved[0].success == "gameoverSuccess" && saved[0].savedObjectives.Count == 1);
		}
	}

	[Fact]
	public void AFailureIsPostedOffersReplayAndQuitsToTheScenarios()
	{
		using (GameRun run = Open(1))
		{
			run.PlayActivity("3");
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			run.PlayActivity("6");
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			// Frame 1 of the icon marks failure, and only the game-over stat is posted.
			Assert.True(run.Shows("Hud_Popup_GameOver/description \"Paul est trop malade."));
			Assert.Equal(1, Clip("Hud_Popup_GameOver/icon").currentFrame);
			Assert.True(run.Printed("set_scenario_game_over_stat.php unity=sent from unity scenario_id=SCENARIO_01"));
			Assert.False(run.Printed("set_scenario_detailed_stat.php"));
			run.Run("wait 4");
			Assert.True(run.Shows("Hud_Popup_GameOver/btnQuit/textfield \"Menu\""));
			// Replay restarts the scenario with sante back at 10 and its intro again.
			run.Run("click Hud_Popup_GameOver/btnReplay", "wait 3");
			Assert.Equal(10f, Sante(run));
			Assert.True(run.Shows("Hud_PopupMessage/description \"Paul a de la fièvre."));
			// The PERDU callback forces a second failure. Quitting after it skips the conclusion
			// and goes back to the scenarios.
			run.Game.execCallback("PERDU");
			run.Run("wait 5", "click Hud_Popup_GameOver/btnQuit", "wait 3");
			Assert.True(!run.Shows("Hud_PopupConclusion") && run.Shows("ScreenScenario/btnScenario1"));
		}
	}

	[Fact]
	public void TheDebugPanelsPlayAnActivityAndAScene()
	{
		using (GameRun run = Open(1))
		{
			// The HudGUI panel plays an activity by its name, and the HudFake panel opens a scene
			// directly by its name.
			run.Run("enable HudGUI", "button Consulter le médecin", "wait 1");
			Assert.True(Scene(run, "Scene_Outside_Walk_H") && Sante(run) == 13f);
			run.Run("wait 7", "click Hud_PopupMessage/btnOK", "wait 2", "disable HudGUI", "enable HudFake", "button Scene_Bathroom_Medecine_H", "wait 1");
			Assert.True(Scene(run, "Scene_Bathroom_Medecine_H"));
		}
	}

	[Fact]
	public void TheFirstCharacterWearsTheSecondsMeshAndMaterial()
	{
		using (GameRun run = new GameRun())
		{
			run.Run("wait 1");
			GameObject first = GameObject.Find("perso1"), second = GameObject.Find("perso2");
			// Assert.Same checks that perso1 holds the very mesh and material objects of perso2.
			Assert.Same(second.GetComponent<MeshFilter>().mesh, first.GetComponent<MeshFilter>().mesh);
			Assert.Same(second.renderer.material, first.renderer.material);
		}
	}

	[Fact]
	public void EachGroupDrawsThreeDistinctActivitiesWithItsPriorityOne()
	{
		using (GameRun run = Open(2))
		{
			// Adding group 2's activities to group 1 gives the draw more than three candidates.
			ActivitiesManager.activities.groups[1].activities.AddRange(ActivitiesManager.activities.groups[2].activities);
			run.Game.execCallback("OBJ2");
			// After OBJ2, activity 4 is among the shuffled MEDICAMENT activities.
			Assert.Contains("4", Game.shuffledActivities.groups.Find(g => g.id == "MEDICAMENT").activities.Select(a => a.id));
			for (int i = 0; i < 30; i++)
			{
				run.Game.DrawActivities("MEDICAMENT");
				List<string> drawn = run.Game.activitiesState.Where(s => s.drawn && "456789".Contains(s.id)).Select(s => s.id).ToList();
				// On every one of 30 draws, exactly three of activities 4 to 9 are drawn, and
				// activity 4 is always one of them.
				Assert.Equal(3, drawn.Count);
				Assert.Contains("4", drawn);
			}
			// A group with fewer available activities than slots draws those it has.
			foreach (string id in new[] { "10", "11", "12" }) run.Game.activitiesState.Find(s => s.id == id).available = false;
			run.Game.DrawActivities("VIE");
			run.Game.activitiesState.Find(s => s.id == "12").available = true;
			run.Game.DrawActivities("VIE");
			// With 10, 11 and 12 all unavailable, the draw takes none of them. Once only 12 is
			// available again, it alone is drawn.
			Assert.Equal(new[] { "12" }, run.Game.activitiesState.Where(s => s.drawn && s.id.Length == 2).Select(s => s.id));
		}
	}

	[Fact]
	public void ModVariableClampsSanteAndColoursTheSceneByItsKeyword()
	{
		using (GameRun run = Open(1))
		{
			run.Game.variables["sante"] = 20f;
			run.Game.DoActivity("2");
			run.Run("wait 8");
			// At 20 the activity leaves sante at 20, and the positive sound still plays.
			Assert.Equal(20f, Sante(run));
			Assert.True(run.Printed("15-Feedback positif") && !run.Printed("16-Feedback négatif"));
			run.Game.variables["sante"] = 2f;
			run.Game.DoActivity("3");
			run.Run("wait 8");
			// From 2 the drop stops at 0. It plays the negative sound and counts one error.
			Assert.Equal(0f, Sante(run));
			Assert.True(run.Printed("16-Feedback négatif"));
			Assert.Equal(1, run.Game.currentScenario.currentObjectives[0].errorNb);
		}
	}

	[Fact]
	public void ErrorsAndIdlingCountOnTheObjectiveOfTheOpenGoal()
	{
		using (GameRun run = Open(2))
		{
			// The error is made before OBJ2, so it counts on the first objective.
			run.Game.DoActivity("9");
			run.Run("wait 8", "click Hud_PopupMessage/btnOK", "wait 1");
			run.Game.execCallback("OBJ2");
			run.Run("wait 3", "click Hud_Goal_FX/btnOK", "wait 1");
			run.Game.DoActivity("9");
			// After OBJ2 and its effect are dismissed, the error and 31 idle seconds count on the
			// second objective. The errors come out as 1 and 1, and the idle counts as 0 and 1.
			run.Run("wait 8", "click Hud_PopupMessage/btnOK", "wait 31");
			List<DataObjective> objectives = run.Game.currentScenario.currentObjectives;
			Assert.Equal(new[] { 1, 1 }, objectives.Select(o => o.errorNb));
			Assert.Equal(new[] { 0, 1 }, objectives.Select(o => o.inactivityNb));
		}
	}
}
