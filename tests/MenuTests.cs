/*
 * Drives the front-end menus (logo intro, title, settings, credits, profile slots, tutor login,
 * scenario screen and report) with GameRun command scripts, then checks the screen text, the
 * printed log and the saved GameData. Most tests seed the save through Start, which replaces the
 * stored players with the given profiles and saves them before the menus read them. Profile builds
 * a player whose scenario results come from a list of strings, and ToProfiles walks from the intro
 * to the profile screen. Has matches trimmed screen lines by prefix, so a partial line such as a
 * frame counter with no total still counts.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Path prefixes for the title settings popup and for the profile, scenario and report screens.
	/// Tests append a child name to form the prefix that Has looks for.
	/// </summary>
	private const string Set = "ScreenTitle/popupSettings/", P = "ScreenProfile/", S = "ScreenScenario/", R = "ScreenReport/";

	[Fact]
	public void StartUpLoadsThenFadesTheLogosIntoTheTitle()
	{
		using (GameRun run = new GameRun())
		{
			// At 3.7 s the logos are fully shown. After 0.8 s more the title is fading in and has
			// no buttons yet. One second after that, the title buttons are up.
			run.Run("wait 3.7");
			List<string> logos = run.Screen();
			run.Run("wait 0.8");
			List<string> fading = run.Screen();
			run.Run("wait 1");

			Assert.True(run.Printed("[log] Chargement : 0%") && run.Printed("[sound] play eltatec-loop"));
			// Frame 100 of 100 means the logo animation has reached its end.
			Assert.True(Has(logos, "ScreenLogos [frame 100/100] alpha"));
			Assert.Contains(fading, l => l.Trim().StartsWith("ScreenTitle [") && l.Contains("alpha"));
			// While the title fades in, the logos are already gone and the OK button is not yet
			// there.
			Assert.False(Has(fading, "ScreenLogos") || Has(fading, "ScreenTitle/btnOK"));
			Assert.True(Has(run.Screen(), "ScreenTitle/btnOK", "ScreenTitle/btnQuit", "ScreenTitle/btnCredits", "ScreenTitle/btnSettings", "ScreenTitle/version \"version 1.0.2\""));
		}
	}

	[Fact]
	public void TitleSettingsMuteEffectsAndMusicAndToggleFullscreen()
	{
		using (GameRun run = new GameRun())
		{
			run.Run("wait 6", "click ScreenTitle/btnSettings");
			Assert.True(Has(run.Screen(), Set + "btnSound [frame 1/", Set + "btnMusic [frame 1/", Set + "btnFullscreen [frame 1/"));
			run.Run("over " + Set + "btnSound", "click " + Set + "btnSound");
			int muted = run.Lines.Count;
			run.Run("out " + Set + "btnSound", "over " + Set + "btnMusic", "click " + Set + "btnMusic", "over " + Set + "btnFullscreen", "click " + Set + "btnFullscreen");

			// btnSound sits on frame 4 rather than 5 because the pointer moved out of it before
			// the other clicks. The last two buttons are still hovered, or were hovered when
			// clicked.
			Assert.True(Has(run.Screen(), Set + "btnSound [frame 4/", Set + "btnMusic [frame 5/", Set + "btnFullscreen [frame 5/"));
			Assert.True(UnityEngine.Screen.fullScreen);
			// Muting the music stops the looping title track.
			Assert.Contains("[sound] stop eltatec-loop", run.Lines);
			run.Run("click " + Set + "btnOK");
			Assert.DoesNotContain(run.Lines.Skip(muted), l => l.StartsWith("[sound] once"));
			Assert.False(Has(run.Screen(), "ScreenTitle/popupSettings"));
		}
	}

	[Fact]
	public void CreditsAndLegalNoticeLeadBackToTheTitle()
	{
		using (GameRun run = new GameRun())
		{
			// Each screen is captured before the next click, and all of them are asserted at the
			// end. The order of the clicks is what walks title, credits, legal notice, credits and
			// title again.
			run.Run("wait 6", "click ScreenTitle/btnCredits");
			List<string> credits = run.Screen();
			run.Run("click ScreenCredits/btnMentionsLegales");
			List<string> legal = run.Screen();
			run.Run("click ScreenMentionsLegales/btnBack");
			List<string> back = run.Screen();
			run.Run("click ScreenCredits/btnBack");

			Assert.True(Has(credits, "ScreenCredits/animCredits") && !Has(credits, "ScreenTitle"));
			Assert.True(Has(legal, "ScreenMentionsLegales/animMentionsLegales") && !Has(legal, "ScreenCredits"));
			Assert.True(Has(back, "ScreenCredits/btnMentionsLegales") && !Has(back, "ScreenMentionsLegales"));
			Assert.True(Has(run.Screen(), "ScreenTitle/btnOK") && !Has(run.Screen(), "ScreenCredits"));
		}
	}

	[Fact]
	public void QuitFromTheTitleEndsTheProgram()
	{
		using (GameRun run = new GameRun())
		{
			run.Run("wait 6");
			// Player.Quit starts false, so the true value after the click comes from the Quit
			// button.
			Assert.False(Player.Quit);
			run.Run("click ScreenTitle/btnQuit");
			Assert.True(Player.Quit);
		}
	}

	[Fact]
	public void ProfilesShowTheSavedSlotsPackedAndTheTutor()
	{
		// The null profile leaves a hole between the two named ones in the seeded player list.
		using (GameRun run = Start(Profile("Alice"), null, Profile("Bob")))
		{
			// Clearing the scenario list means the count of 2 checked below must come from the
			// menus loading it again.
			ScenariosManager.scenarios = null;
			List<string> screen = ToProfiles(run);
			run.Run("click " + P + "btnBack", "wait 1");

			Assert.Equal(2, ScenariosManager.scenarios.scenarios.Count);
			// The slots are shown packed: the profile stored behind the empty entry appears in
			// slot 2, slot 3 shows as empty on frame 1, and slot 8 is the tutor.
			Assert.True(Has(screen, P + "btnProfile1/nom \"Alice\"", P + "btnProfile2/nom \"Bob\"", P + "btnProfile3 [frame 1/", P + "btnProfile8/nom \"Tuteur\""));
			Assert.True(Has(run.Screen(), "ScreenTitle/btnOK") && !Has(run.Screen(), "ScreenProfile"));
		}
	}

	[Fact]
	public void CreateAProfileInTheFirstFreeSlotUntilSevenAreTaken()
	{
		// Six profiles leave exactly one free slot out of the seven player slots.
		using (GameRun run = Start(Profile("P1"), Profile("P2"), Profile("P3"), Profile("P4"), Profile("P5"), Profile("P6")))
		{
			ToProfiles(run);
			// OK with an empty name does nothing, and the input stays open.
			run.Run("click " + P + "btnCreate", "wait 2", "click " + P + "popupCreate/btnOK");
			Assert.True(Has(run.Screen(), P + "popupCreate/input"));
			run.Run("click " + P + "popupCreate/btnCancel");
			Assert.False(Has(run.Screen(), P + "popupCreate"));
			run.Run("click " + P + "btnCreate", "wait 2", "type Alice", "click " + P + "popupCreate/btnOK", "wait 3");

			Assert.True(Has(run.Screen(), S + "btnScenario1"));
			Assert.Equal("Alice", run.Game.currentPlayer.name);
			GameData.Load();
			// The new profile lands in slot 6, zero-based, which is the first free slot after the
			// six seeded ones.
			Assert.Equal("Alice", GameData.SelectPlayerSlot(6).name);
			// With all seven slots now taken, Create shows a message popup instead of the create
			// popup.
			run.Run("click " + S + "btnBack", "wait 3.5", "click " + P + "btnCreate", "wait 2");
			Assert.True(Has(run.Screen(), P + "popupMessage") && !Has(run.Screen(), P + "popupCreate"));
			run.Run("click " + P + "popupMessage/btnOK");
			Assert.False(Has(run.Screen(), P + "popupMessage"));
		}
	}

	[Fact]
	public void ChooseAProfileOpensItsScenarioScreen()
	{
		using (GameRun run = Start(Profile("Alice"), Profile("Bob", "gameoverSuccess")))
		{
			ToProfiles(run);
			run.Run("click " + P + "btnProfile2", "wait 2.6");

			Assert.Equal("Bob", run.Game.currentPlayer.name);
			// A profile whose first result is gameoverSuccess shows the check mark on scenario 1.
			Assert.True(Has(run.Screen(), S + "btnScenario1/coche"));
		}
	}

	[Fact]
	public void DeleteAProfileAsksByNameThenPacksAndSaves()
	{
		using (GameRun run = Start(Profile("Alice"), Profile("Bob"), Profile("Carol")))
		{
			ToProfiles(run);
			run.Run("click " + P + "btnProfile2/btnDelete", "wait 1.5");
			// The confirmation names the profile being deleted.
			Assert.True(Has(run.Screen(), P + "popupDelete/description \"Confirmez-vous la suppression de votre profil, Bob ?\""));
			// Answering No keeps the profile. Delete is then asked again so that Yes can be
			// tested.
			run.Run("click " + P + "popupDelete/btnNo", "click " + P + "btnProfile2/btnDelete", "wait 1.5");
			Assert.True(Has(run.Screen(), P + "btnProfile2/nom \"Bob\""));
			run.Run("click " + P + "popupDelete/btnYes");

			List<string> screen = run.Screen();
			Assert.True(Has(screen, P + "btnProfile2/nom \"Carol\"", P + "btnProfile3 [frame 1/") && !Has(screen, P + "popupDelete"));
			GameData.Load();
			// After the deletion the later profile moves up one slot, and the third slot is stored
			// empty.
			Assert.Equal(new[] { "Alice", "Carol", null }, GameData.data.players.Take(3).Select(p => p == null ? null : p.name));
		}
	}

	[Fact]
	public void TutorSlotNeedsThePasswordAndUnlocksEveryScenario()
	{
		using (GameRun run = Start())
		{
			ToProfiles(run);
			run.Run("click " + P + "btnProfile8", "wait 1.5", "type abc", "click " + P + "popupPassword/btnOK");
			// A wrong password turns the masked input red.
			Assert.True(Has(run.Screen(), P + "popupPassword/input2 \"•••\" RGBA(1.000, 0.000, 0.000"));
			run.Run("wait 1");
			// One second later the red tint is gone, but the typed mask remains.
			Assert.True(Has(run.Screen(), P + "popupPassword/input2 \"•••\"") && !run.Screen().Any(l => l.Contains("input2") && l.Contains("RGBA")));
			// The TUTOR_PASSWORD setting replaces the built-in password.
			System.Environment.SetEnvironmentVariable("TUTOR_PASSWORD", "s3cret");
			// Once the setting is present, the built-in password is refused.
			run.Run("click " + P + "popupPassword/btnCancel", "click " + P + "btnProfile8", "type " + Constants.TUTOR_PASSWORD, "click " + P + "popupPassword/btnOK");
			Assert.True(Has(run.Screen(), P + "popupPassword/input2"));
			run.Run("click " + P + "popupPassword/btnCancel", "click " + P + "btnProfile8", "type s3cret", "click " + P + "popupPassword/btnOK", "wait 2.6");
			// Clearing the variable keeps the password setting from reaching later tests.
			System.Environment.SetEnvironmentVariable("TUTOR_PASSWORD", null);

			Assert.True(Has(run.Screen(), S + "btnScenario2/title") && !Has(run.Screen(), S + "btnScenario1/locker") && !Has(run.Screen(), S + "btnScenario2/locker"));
			Assert.Equal("Tuteur", run.Game.currentPlayer.name);
			// The tutor has both scenarios, and neither is newly created.
			Assert.Equal(new[] { "SCENARIO_01", "SCENARIO_02" }, run.Game.currentPlayer.scenarios.Where(s => !s.newlyCreated).Select(s => s.id));
			run.Run("click " + S + "btnScenario1", "wait 2");
			// The tutor's confirm popup has no tutorial toggle.
			Assert.True(Has(run.Screen(), S + "popupConfirm/btnStart") && !Has(run.Screen(), S + "popupConfirm/btnTuto"));
		}
	}

	[Fact]
	public void ScenarioScreenShowsProgressTooltipAndBriefing()
	{
		using (GameRun run = Start(Profile("Alice", "gameoverSuccess")))
		{
			ToProfiles(run);
			run.Run("click " + P + "btnProfile1", "wait 2.6", "over " + S + "btnScenario1");
			// Scenario 1 shows as succeeded, scenario 2 is still locked, and hovering scenario 1
			// shows its title in the tooltip.
			Assert.True(Has(run.Screen(), S + "btnScenario1/coche [frame 100/100]", S + "btnScenario1/goutte [frame 2/", S + "btnScenario2/locker", S + "tooltip/txt \"Cliquer pour le scénario :\\n\"Consulter et suivre une ordonnance\"\""));
			// Clicking a locked scenario plays the blocked sound and opens no popup.
			run.Run("click " + S + "btnScenario2");
			Assert.Contains("[sound] once 25-Scénario bloqué", run.Lines);
			Assert.False(Has(run.Screen(), S + "popupConfirm"));
			// The tutorial toggle moves to frame 2 and sets tutoEnabled on the game.
			run.Run("click " + S + "btnScenario1", "wait 2", "click " + S + "popupConfirm/btnTuto");
			Assert.True(Has(run.Screen(), S + "popupConfirm/description \"Paul a de la fièvre. Aidez-le à bien se soigner.\"", S + "popupConfirm/btnTuto [frame 2/"));
			Assert.True(run.Game.tutoEnabled);
			run.Run("click " + S + "popupConfirm/btnCancel");
			Assert.False(Has(run.Screen(), S + "popupConfirm"));
			run.Run("click " + S + "btnBack");
			Assert.True(Has(run.Screen(), P + "btnProfile1"));
		}
	}

	[Fact]
	public void ReportShowsThePickedScenarioObjectives()
	{
		DataPlayer alice = Profile("Alice", "gameoverSuccessAverage");
		// From the report assert, the two numbers are errors and then idle counts. The first
		// objective shows 2 and 1; the second has none and shows the valid icon.
		alice.scenarios[0].savedObjectives = new List<DataObjective> { new DataObjective("Consulter", 2, 1), new DataObjective("Se soigner", 0, 0) };
		using (GameRun run = Start(alice))
		{
			ToProfiles(run);
			run.Run("click " + P + "btnProfile1", "wait 2.6", "click " + S + "btnReport", "wait 1");
			List<string> report = run.Screen();
			// The locked scenario's report button plays the blocked sound.
			run.Run("click " + R + "reportBtn_1");
			Assert.Contains("[sound] once 25-Scénario bloqué", run.Lines);
			run.Run("click " + R + "btnArrowDown", "click " + R + "reportBtn_0");
			List<string> picked = run.Screen();
			run.Run("click " + R + "btnBack");

			// Before a pick, the down arrow is on frame 1 at alpha 0.2 and the title asks for a
			// scenario. Only one button has no lock, and there is no third button for two
			// scenarios.
			Assert.True(Has(report, R + "reportBtn_1/locker", R + "btnArrowDown [frame 1/100] alpha 0.2", R + "scenario_title \"Selectionnez un scénario\""));
			Assert.False(Has(report, R + "reportBtn_0/locker") || Has(report, R + "reportBtn_2"));
			Assert.True(Has(picked, R + "scenario_title \"La fièvre de Paul\"", R + "objective_0/objective_title \"Objectif 1 : Consulter\"", R + "objective_0/errorNb \"2\"", R + "objective_0/inactivityNb \"1\"", R + "objective_1/validIcon"));
			Assert.False(Has(picked, R + "objective_0/validIcon") || Has(picked, R + "objective_1/errorNb") || Has(picked, R + "objective_2"));
			Assert.True(Has(run.Screen(), S + "btnReport"));
		}
	}

	[Fact]
	public void CtrlShiftUMarksEveryScenarioFullySucceeded()
	{
		using (GameRun run = Start(Profile("Alice", "gameoverFailed")))
		{
			ToProfiles(run);
			run.Run("click " + P + "btnProfile1", "wait 2.6");
			run.StartScenario(1);
			// The scenario is started and then quit, so the shortcut below runs after a real play.
			run.Run("click Hud_PopupMessage/btnOK", "wait 1", "click Hud_Time/btnExit", "click Hud_PopupYesNo/btnYes", "wait 3");
			ToProfiles(run);
			// Ctrl+Shift+U on the scenario screen marks both scenarios as played with full
			// success, which also unlocks scenario 2.
			run.Run("click " + P + "btnProfile1", "wait 2.6", "keys LeftControl LeftShift U", "wait 2.6");

			Assert.Equal(2, run.Game.currentPlayer.scenarios.Count(s => s.played && s.success == Constants.GAMEOVER_SUCCESS));
			Assert.True(Has(run.Screen(), S + "btnScenario2/goutte [frame 2/") && !Has(run.Screen(), S + "btnScenario2/locker"));
		}
	}

	[Fact]
	public void ScenarioButtonsAnimateANewUnlockAndSuccessOnce()
	{
		// The null result leaves scenario 2 unplayed.
		DataPlayer alice = Profile("Alice", "gameoverSuccess", null);
		// The two flags ask the scenario screen to animate a success on scenario 1 and an unlock
		// on scenario 2.
		alice.scenarios[0].newlySuccess = true;
		alice.scenarios[1].newlyCreated = true;
		using (GameRun run = Start(alice))
		{
			ToProfiles(run);
			run.Run("click " + P + "btnProfile1", "wait 1");
			List<string> before = run.Screen();
			run.Run("wait 6");

			// Before the animations run, scenario 2 is still locked and scenario 1 has its first
			// drop frame with no check mark.
			Assert.True(Has(before, S + "btnScenario2/locker [frame 1/", S + "btnScenario1/goutte [frame 1/") && !Has(before, S + "btnScenario1/coche"));
			Assert.True(Has(run.Screen(), S + "btnScenario1/coche [frame 100/", S + "btnScenario1/goutte [frame 2/", S + "btnScenario2/goutte") && !Has(run.Screen(), S + "btnScenario2/locker"));
			Assert.True(run.Printed("[sound] once 21-ouverture popup importante") && run.Printed("[sound] once 15-Feedback positif"));
			GameData.Load();
			// Once both animations have played, their flags are cleared in the save, so they play
			// only once.
			Assert.False(GameData.SelectPlayerSlot(0).scenarios[0].newlySuccess || GameData.SelectPlayerSlot(0).scenarios[1].newlyCreated);
		}
	}

	/// <summary>
	/// The players replace whatever the save held, in the given order, with any nulls kept as
	/// entries. CreateEmptySlots then fills the rest, and Save writes everything before any menu
	/// reads it.
	/// </summary>
	private static GameRun Start(params DataPlayer[] players)
	{
		GameRun run = new GameRun();
		GameData.Init();
		GameData.data = new DataPlayers();
		GameData.data.players.AddRange(players);
		GameData.CreateEmptySlots();
		GameData.Save();
		return run;
	}

	/// <summary>
	/// Each result becomes scenario SCENARIO_0n, numbered from 1, with success set to that string;
	/// a null result means not played. For example, Profile("X", "gameoverSuccess", null) gives
	/// SCENARIO_01 played with success and SCENARIO_02 unplayed.
	/// </summary>
	private static DataPlayer Profile(string name, params string[] results)
	{
		DataPlayer player = new DataPlayer(name);
		for (int i = 0; i < results.Length; i++)
		{
			player.scenarios.Add(new DataScenario("SCENARIO_0" + (i + 1)) { newlyCreated = false, played = results[i] != null, success = results[i] });
		}
		return player;
	}

	private static List<string> ToProfiles(GameRun run)
	{
		// The 6 s wait covers the intro and the title fade-in. The 3.5 s wait covers the move to
		// the profile screen.
		run.Run("wait 6", "click ScreenTitle/btnOK", "wait 3.5");
		return run.Screen();
	}

	private static bool Has(List<string> screen, params string[] lines)
	{
		// This is true only when every given prefix starts some trimmed screen line. An empty list
		// of prefixes gives true.
		return lines.All(line => screen.Any(l => l.Trim().StartsWith(line)));
	}
}
