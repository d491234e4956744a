/*
 * Drives the game as a separate process through text commands: tap to press an object by its path,
 * frames to advance time, and tree to print the scene. Each test starts from a returning player's
 * patched save, then checks the island's level list, starting a level and buying food upgrades. It
 * asserts against the printed tree while the game runs, and against the written save after Quit.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class IslandTests
{
    const string Begin = "UIRoot/Pop/Level/Prefabs/start_group";

    /// <summary>A player who has passed level 1011, with the given coins, medals and energy.</summary>
    static GameProcess ReturningPlayer(int coins, int medals, int energy)
    {
        return GameProcess.LoggedIn(GameProcess.PlayedOnce(save =>
        {
            GameProcess.Pass(save, "1011");
            JsonNode sc = save["currency"]["sc"];
            // Every second field is set to 0, so each pair that GameProcess.Sum adds (c1+c2,
            // f1+f2, e1+e2) equals exactly the given coins, medals or energy.
            sc["c1"] = coins; sc["c2"] = 0; sc["f1"] = medals; sc["f2"] = 0; sc["e1"] = energy; sc["e2"] = 0;
        }));
    }

    [Fact]
    public void TheIslandListsLevelsFromTheSaveAndStartSpendsEnergyIntoTheLevel()
    {
        using (GameProcess game = ReturningPlayer(300, 3, 5))
        {
            Assert.Contains("> tree: scene Island", game.Run("tree"));
            game.Run("tap World1(Clone)/island/restaurants/map1/restaurant");
            game.Run("frames 60");
            string begin = game.Run("tree");
            // The first level item is named "1", is unlocked and shows a star because 1011 is
            // passed; a later item, "3", is still locked.
            Assert.Matches("level_item\\(Clone\\)\\n +name \"1\"\\n +unlocked\\n +star1", begin);
            Assert.Matches("name \"3\"\\n +locked", begin);
            Assert.Contains("title \"Level 2-1\"", begin);

            game.Run("tap " + Begin + "/level_group/level_begin/start");
            game.Run("frames 300");
            Assert.Contains("> tree: scene Level", game.Run("tree"));
            game.Run("tap UIRoot/Level/StoryFrame(Clone)/skip");
            game.Run("frames 120");
            game.Quit();
            // The player started with 5 energy, and starting the level spends one, so e1+e2 comes
            // to 4.
            Assert.Equal(4, GameProcess.Sum(game.Save()["currency"]["sc"], "e1", "e2"));
        }
    }

    [Fact]
    public void WithNoEnergyStartOpensTheEnergyStore()
    {
        // With energy 0, the start tap cannot enter a level.
        using (GameProcess game = ReturningPlayer(300, 3, 0))
        {
            game.StartTheNextLevel();
            game.Run("frames 60");
            string tree = game.Run("tree");
            Assert.Contains("store/Prefabs/Buy_life", tree);
            // The store opens over the island, so the scene stays Island instead of switching to
            // Level.
            Assert.Contains("> tree: scene Island", tree);
        }
    }

    [Fact]
    public void AnUpgradeTakesItsPriceAndOneTooDearIsRefused()
    {
        using (GameProcess game = ReturningPlayer(300, 3, 5))
        {
            game.Run("tap World1(Clone)/island/restaurants/map1/restaurant");
            game.Run("frames 60");
            game.Run("tap " + Begin + "/tabs/food");
            game.Run("frames 30");
            // Bread (upgrade rows 1000-1003): level 1 to 2 costs nothing, 2 to 3 costs 100 coins,
            // 3 to 4 costs 250 coins and a medal, more than the 200 coins left.
            for (int i = 0; i < 3; i++)
            {
                // The same button is tapped three times. The first two taps succeed (free, then
                // 100 coins). The third tap asks for 250 coins, but only 200 are left.
                game.Run("tap " + Begin + "/upgrade_group/detail/normal/upgrade");
                game.Run("frames 60");
            }
            Assert.Contains("Common/Prefabs/coin_not_enough_and_buy", game.Run("tree"));
            game.Quit();
            JsonNode save = game.Save();
            // 300 coins minus 0 and 100 leaves 200. The medals stay at 3 because the refused
            // upgrade took nothing.
            Assert.Equal(200, GameProcess.Sum(save["currency"]["sc"], "c1", "c2"));
            Assert.Equal(3, GameProcess.Sum(save["currency"]["sc"], "f1", "f2"));
            // Finds map 1 in the save, then the food with id 1 in that map (bread).
            JsonNode bread = save["mapProxy"]["maps"].AsArray().First(m => (int)m["mapId"] == 1)["foods"].AsArray().First(f => (int)f["id"] == 1);
            Assert.Equal(3, (int)bread["lv"]);
        }
    }
}
