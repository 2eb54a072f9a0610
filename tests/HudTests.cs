/*
 * Exercises the in-game HUD by driving a run from ScriptTests.Julie with text commands (click,
 * wait, keys, over, button) and then reading its screen lines, game variables and printed log.
 * Screen lines are compared as text, so a colour shows up as an RGBA suffix and an animation state
 * as a frame counter. Each run is disposed when its using block ends.
 */
using UnityEngine;
using Xunit;

public class HudTests
{
	/// <summary>
	/// These are the colour texts that follow a message on its screen line. The leading space
	/// separates each one from the closing quote of the message.
	/// </summary>
	const string Yellow = " RGBA(1.000, 0.920, 0.016, 1.000)", White = " RGBA(1.000, 1.000, 1.000, 1.000)";

	// Timed messages in yellow for 10 s each, then the permanent one in white.
	[Fact]
	public void TimedMessagesQueueInYellowThenThePermanentOneShowsInWhite()
	{
		using (GameRun run = ScriptTests.Julie())
		{
			// Before any rule is run, the permanent message is shown in white.
			Assert.True(run.Shows("Hud_Message/message \"Obtenir l'avis d'un médecin.\"" + White));
			run.Game.GetComponent<ScenarioManager>().Load("Rules.xml");
			run.Game.execCallback("MSG");
			// Trace of the timings: at 5 s the first timed message is up; at 11 s the first 10 s
			// slot has passed and the second shows; at 21 s both slots are over and the permanent
			// message returns in white.
			run.Run("wait 5");
			Assert.True(run.Shows("Hud_Message/message \"a\"" + Yellow));
			run.Run("wait 6");
			Assert.True(run.Shows("Hud_Message/message \"b\"" + Yellow));
			run.Run("wait 10");
			Assert.True(run.Shows("Hud_Message/message \"p\"" + White));
		}
	}

	// Yes/no, choice (OK without a pick does nothing) and activity popups.
	[Fact]
	public void PopupsRunThePickedCallbackOrActivity()
	{
		using (GameRun run = ScriptTests.Julie())
		{
			run.PlayActivity("1", 1);
			// Declining and then waiting 8 s lets the activity finish, which leaves sante at 7 and
			// closes the popup.
			run.Run("click Hud_PopupYesNo/btnNo", "wait 8");
			Assert.Equal(7f, run.Game.variables["sante"]);
			Assert.False(run.Shows("Hud_PopupYesNo"));
			run.PlayActivity("5", 1);
			// Pressing OK with no choice picked must leave the popup open. The next assert proves
			// this by finding its third choice label still on screen.
			run.Run("click Hud_PopupChoice3/btnOK");
			Assert.True(run.Shows("Hud_PopupChoice3/btnChoice3/txt \"Doubler les doses\""));
			run.Run("click Hud_PopupChoice3/btnChoice1", "click Hud_PopupChoice3/btnOK", "wait 1");
			// The variables hold boxed floats, so both sides are compared as object arrays.
			Assert.Equal(new object[] { 8f, 1f }, new[] { run.Game.variables["sante"], run.Game.variables["conseil"] });
			Assert.False(run.Shows("Hud_PopupChoice3"));
			Assert.True(run.Shows("Hud_PopupMessage/description \"Exact !\""));
			run.Run("click Hud_PopupMessage/btnOK", "wait 1");
			run.PlayActivity("2", 1);
			// Cancel must close the choice popup and also lift the pause it set.
			run.Run("click Hud_PopupChoice/btnCancel");
			Assert.False(run.Shows("Hud_PopupChoice "));
			Assert.False(run.Game.pause);
			run.PlayActivity("2", 1);
			run.Run("click Hud_PopupChoice/btnChoice6", "click Hud_PopupChoice/btnOK", "wait 8");
			Assert.Equal(9f, run.Game.variables["sante"]);
			Assert.Equal(1, run.Game.dayTime);
		}
	}

	// The HUD exit button; the next game starts with no message of this one.
	[Fact]
	public void ExitAsksThenNoResumesAndYesGoesToTheTitle()
	{
		using (GameRun run = ScriptTests.Julie())
		{
			run.Run("click Hud_Time/btnExit");
			Assert.True(run.Shows("Hud_PopupYesNo/description \"Voulez-vous quitter la partie ?\""));
			Assert.True(run.Game.pause);
			run.Run("click Hud_PopupYesNo/btnNo");
			Assert.False(run.Shows("Hud_PopupYesNo"));
			Assert.False(run.Game.pause);
			// An activity is played first, so the game being quit has messages and state to leave
			// behind.
			run.PlayActivity("3");
			run.Run("click Hud_Time/btnExit", "click Hud_PopupYesNo/btnYes", "wait 5");
			Assert.True(run.Shows("ScreenTitle/btnOK"));
			run.Run("click ScreenTitle/btnOK", "wait 4", "click ScreenProfile/btnProfile1", "wait 6");
			run.StartScenario(1);
			// The new game's message starts empty, with nothing carried over from the game that
			// was quit.
			Assert.True(run.Shows("Hud_Message/message \"\""));
		}
	}

	// The HUD settings popup.
	[Fact]
	public void SettingsToggleSoundMusicFullscreenAndOKResumes()
	{
		using (GameRun run = ScriptTests.Julie())
		{
			run.Run("click Hud_Time/btnSettings");
			Assert.True(run.Game.pause);
			foreach (string button in new[] { "btnSound", "btnMusic", "btnFullscreen" })
			{
				// The pointer hovers before it clicks, so after toggling each button rests on
				// frame 5.
				run.Run("over Hud_PopupSettings/" + button, "click Hud_PopupSettings/" + button);
				Assert.True(run.Shows("Hud_PopupSettings/" + button + " [frame 5/100]"));
			}
			// Both the effects flag and the music flag must be off.
			Assert.False(SoundManager2._bFXOn || SoundManager2._bMusicOn);
			Assert.True(Screen.fullScreen);
			Assert.True(run.Printed("[sound] stop eltatec-loop2"));
			run.Run("click Hud_PopupSettings/btnOK");
			Assert.False(run.Shows("Hud_PopupSettings"));
			Assert.False(run.Game.pause);
		}
	}

	// F2 debug overlay.
	[Fact]
	public void F2ShowsVariablesListenersAndLogThatResetClears()
	{
		using (GameRun run = ScriptTests.Julie())
		{
			run.Run("keys F2");
			string screen = string.Join("\n", run.Screen());
			// The overlay lists each variable on its own line as "name = value".
			Assert.Contains("gui text area \"sante = 10\netape = 0\nprises = 0\nconseil = 0\n\"", screen);
			Assert.Contains("gui text area \"L_JOUR (newDay)\nL_HEURE (newTime)\n\"", screen);
			Assert.Contains("check \"tuto\" > False\nexec \"openGoal(TEXT_GOAL_1)\"", screen);
			// Reset log empties the log area after a short wait.
			run.Run("button Reset log", "wait 0.1");
			Assert.True(run.Shows("gui text area \"\""));
			run.Run("keys F2");
			// A second F2 hides the overlay, so no gui line is left.
			Assert.DoesNotContain(run.Screen(), l => l.Contains("gui "));
		}
	}
}
