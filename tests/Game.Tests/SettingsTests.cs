using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class SettingsTests
{
    public const string Guest = "tap LoginLoader/login_copy(Clone)/login/guest";
    const string Panel = "UIRoot/Pop/setting/Prefabs/setting/panel";

    /// <summary>A player who has passed level 1011 and stands on the island (online when a server is given).</summary>
    public static GameProcess OnTheIsland(string dir, string serverUrl = null, System.Action<string> beforeReturn = null)
    {
        string guestId;
        using (var first = new GameProcess(dir, serverUrl))
        {
            first.Run("frames 200");
            first.Run(Guest);
            first.Run("frames 300");
            first.Quit();
            guestId = first.GuestId();
        }
        GameProcess.PatchSave(dir, save =>
        {
            JsonNode map = save["mapProxy"]["maps"].AsArray().First(m => (int)m["mapId"] == 1);
            map["levs"]["1011"] = new JsonObject { ["p"] = 1, ["t"] = 1, ["fls"] = 0 };
        });
        if (beforeReturn != null) beforeReturn(guestId);
        return Again(dir, serverUrl);
    }

    public static GameProcess Again(string dir, string serverUrl = null)
    {
        var game = new GameProcess(dir, serverUrl);
        game.Run("frames 200");
        game.Run(Guest);
        game.Run("frames 400");
        return game;
    }

    static string OpenSettings(GameProcess game)
    {
        game.Run("tap UIRoot/Level/top_ui(Clone)/setting");
        game.Run("frames 60");
        return game.Run("tree");
    }

    [Fact]
    public void SoundAndMusicSwitchesStickAcrossARestartAndALanguageChangeReloadsTheTexts()
    {
        string dir = GameProcess.NewDataDir();
        using (GameProcess game = OnTheIsland(dir))
        {
            Assert.Matches("sound\\n +on\\n +music\\n +on", OpenSettings(game));
            game.Run("tap " + Panel + "/sound");
            game.Run("tap " + Panel + "/music");
            game.Run("tap " + Panel + "/contact_us");
            Assert.True(game.Printed("OpenURL: mailto:"));
            game.Run("tap " + Panel + "/rate_us");
            Assert.True(game.Printed("OpenURL: https://play.example.com/store/apps/jaldatix"));
            game.Run("tap " + Panel + "/language");
            game.Run("frames 60");
            game.Run("tap UIRoot/Pop/setting/Prefabs/choose_language/list/content/item(Clone)[1]");
            game.Run("frames 300");
            string login = game.Run("tree");
            Assert.Contains("> tree: scene Login", login);
            Assert.Contains("label \"Spielen\"", login);
            game.Quit();
        }
        using (GameProcess game = Again(dir))
        {
            string settings = OpenSettings(game);
            Assert.Contains("title \"Einstellungen\"", settings);
            Assert.Matches("sound\\n +off\\n +music\\n +off", settings);
        }
    }
}
