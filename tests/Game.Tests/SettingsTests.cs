/*
 * Tests the settings window of a player on the island. OnTheIsland prepares, in one run, a save
 * that has passed level 1011. It can hand the guest id the game wrote to a callback, then returns
 * a second, logged-in run on the same directory. Again is that second step alone, for a later
 * restart. OpenSettings taps the top-bar button and returns the scene tree the tests match on.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class SettingsTests
{
    const string Panel = "UIRoot/Pop/setting/Prefabs/setting/panel";

    /// <summary>A player who has passed level 1011 and stands on the island (online when a server is given).</summary>
    public static GameProcess OnTheIsland(string dir, string serverUrl = null, System.Action<string> beforeReturn = null)
    {
        GameProcess.PlayedOnce(save => GameProcess.Pass(save, "1011"), serverUrl, null, dir);
        // The guest id file is written by the first run, so the callback can only run after
        // PlayedOnce.
        if (beforeReturn != null) beforeReturn(System.IO.File.ReadAllText(System.IO.Path.Combine(dir, Device.Phone.GuestIdFile)).Trim());
        return Again(dir, serverUrl);
    }

    public static GameProcess Again(string dir, string serverUrl = null) { return GameProcess.LoggedIn(dir, serverUrl); }

    static string OpenSettings(GameProcess game)
    {
        game.Run("tap UIRoot/Level/top_ui(Clone)/setting");
        game.Run("frames 60");
        return game.Run("tree");
    }

    [Fact]
    public void SharingFromTheSettingsShowsTheLevelAndCapturesThePictureToShare()
    {
        using (GameProcess game = OnTheIsland(GameProcess.NewDataDir()))
        {
            OpenSettings(game);
            game.Run("tap " + Panel + "/share");
            game.Run("frames 60");
            const string Share = "UIRoot/Pop/share/Prefabs/share/";
            // globals.json: ratingNum 98, sharecoinsNum 5 (shown while today's share is not yet made)
            string tree = game.Run("tree");
            Assert.Matches("rating \"98% of players like it\"\n +reward\n +num \"5\"", tree);
            // The shared picture is expected at this path under the run's data directory once the
            // share window's own share button is tapped.
            string picture = System.IO.Path.Combine(game.DataDir, "cknetcache", "share.png");
            game.Run("tap " + Share + "display/share");
            game.Run("frames 60");
            Assert.DoesNotContain("share/Prefabs/share", game.Run("tree"));
            Assert.True(System.IO.File.Exists(picture));
        }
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
            // Contact opens a mail link and rate opens the store page; both show only in the
            // printed log.
            Assert.True(game.Printed("OpenURL: mailto:"));
            game.Run("tap " + Panel + "/rate_us");
            Assert.True(game.Printed("OpenURL: https://play.example.com/store/apps/jaldatix"));
            game.Run("tap " + Panel + "/language");
            game.Run("frames 60");
            // the language in use (the first) changes nothing
            game.Run("tap UIRoot/Pop/setting/Prefabs/choose_language/list/content/item(Clone)");
            game.Run("frames 60");
            Assert.Contains("> tree: scene Island", game.Run("tree"));
            // The second language item reloads the game into the Login scene, now in German.
            game.Run("tap UIRoot/Pop/setting/Prefabs/choose_language/list/content/item(Clone)[1]");
            game.Run("frames 300");
            string login = game.Run("tree");
            Assert.Contains("> tree: scene Login", login);
            Assert.Contains("label \"Spielen\"", login);
            game.Quit();
        }
        // A fresh run on the same directory shows the German texts with both switches still off,
        // so the settings were saved.
        using (GameProcess game = Again(dir))
        {
            string settings = OpenSettings(game);
            Assert.Contains("title \"Einstellungen\"", settings);
            Assert.Matches("sound\\n +off\\n +music\\n +off", settings);
        }
    }
}
