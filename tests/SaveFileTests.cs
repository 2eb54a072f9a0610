using System.IO;
using Xunit;

public class SaveFileTests
{
	[Fact]
	public void ProfilesAreSavedToPlayerDatAndLoadedBack()
	{
		using (GameRun run = new GameRun())
		{
			run.Run("wait 1");
			GameData.CreatePlayerSlot(0, "Alice");
			GameData.Save();
			GameData.data = null;

			GameData.Load();

			Assert.True(File.Exists(run.SaveFile));
			Assert.Equal("Alice", GameData.SelectPlayerSlot(0).name);
			Assert.Equal("SCENARIO_01", GameData.SelectPlayerSlot(0).scenarios[0].id);
			Assert.Equal(1, GameData.GetNbFilledSlots());
		}
	}
}
