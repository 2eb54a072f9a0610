/*
 * Checks that player profiles written by one GameRun are read back by another that shares its save
 * folder. It also checks that loading a save holding an object of any type outside the save types
 * logs a deserialize error and leaves play possible, and that deleting and trimming player slots
 * behave as expected. GameData is static, so these tests read and replace GameData.data directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

public class SaveFileTests
{
	[Fact]
	public void PlayerDatKeepsProfilesBetweenRunsAndRefusesOtherTypes()
	{
		using (GameRun first = new GameRun())
		{
			first.NewProfile("Alice");
			// Passing first.SaveFolder makes the second run load the profile the first run wrote,
			// so "Alice" must appear in slot 1.
			using (GameRun second = new GameRun(first.SaveFolder))
			{
				second.Run("wait 6", "click ScreenTitle/btnOK", "wait 3.5");
				Assert.True(second.Shows("ScreenProfile/btnProfile1/nom \"Alice\""));
			}
		}
		using (GameRun run = new GameRun())
		{
			// A Version is serializable but is not a save type, so the load must log an error
			// naming it and the title flow must still reach the profile screen.
			Write(run.SaveFile, new Version(1, 0));
			run.Run("wait 1");
			Assert.True(run.Printed("[error] Failed to deserialize. Reason: Unexpected type in save file: System.Version"));
			run.Run("wait 6", "click ScreenTitle/btnOK", "wait 3.5");
			Assert.True(run.Shows("ScreenProfile/btnProfile1 [frame 1/"));
		}
	}

	[Fact]
	public void SaveBinderAcceptsOnlyTheSaveTypes()
	{
		using (GameRun run = new GameRun())
		{
			run.Run("wait 1");
			// The third DataObjective argument is read back as inactivityNb, which proves the
			// nested player, scenario and objective graph survives a save, a clear and a load.
			GameData.data.players[0] = new DataPlayer("Alice") { scenarios = { new DataScenario("SCENARIO_01") { savedObjectives = { new DataObjective("A", 1, 2) } } } };
			GameData.Save();
			GameData.data = null;
			GameData.Load();
			Assert.Equal(2, GameData.SelectPlayerSlot(0).scenarios[0].savedObjectives[0].inactivityNb);

			// Each payload should log exactly one error: a list at the root and a DataPlayers
			// holding a DataPlayer subclass. The count of 2 also shows that the valid load above
			// logged none.
			foreach (object foreign in new object[] { new List<string>(), new DataPlayers { players = { new Foreign() } } })
			{
				Write(run.SaveFile, foreign);
				GameData.Load();
			}
			Assert.Equal(2, run.Lines.Count(l => l.StartsWith("[error] Failed to deserialize")));
		}
	}

	[Fact]
	public void TrimPacksFilledSlotsForwardInOrderAndDeleteLeavesAnEmptySlot()
	{
		// Slots 2, 3, 4 and 6 are filled and 4 is then deleted, leaving three filled slots.
		// Trimming moves P2, P3 and P6 to the front in their order, and the other five of the
		// eight slots stay null.
		GameData.data = new DataPlayers();
		GameData.CreateEmptySlots();
		foreach (int i in new[] { 2, 3, 4, 6 }) GameData.CreatePlayerSlot(i, "P" + i);
		GameData.DeletePlayerSlot(4);

		Assert.Null(GameData.SelectPlayerSlot(4));
		Assert.Equal(3, GameData.GetNbFilledSlots());
		GameData.TrimEmptySlots();
		Assert.Equal(new[] { "P2", "P3", "P6", null, null, null, null, null }, GameData.data.players.Select(p => p == null ? null : p.name));
	}

	private static void Write(string file, object content)
	{
		using (FileStream stream = File.Create(file)) new BinaryFormatter().Serialize(stream, content);
	}

	/// <summary>
	/// Foreign is type-compatible with DataPlayer, so only a binder that checks exact types can
	/// reject it.
	/// </summary>
	[Serializable]
	private class Foreign : DataPlayer
	{
		public Foreign() : base("Mallory") { }
	}
}
