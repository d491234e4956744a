/*
 * Tests one cross-promotion that the in-process Server serves in its login config. Serve sets the
 * promotion and writes its picture to a temp file, whose path the caller deletes in a finally
 * block. OpenThePromotion taps the top-bar entry and then the window's open button. The second
 * test restarts on one data directory with the promoted app reported installed, and checks that
 * the reward is paid on the next start only.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

public class PromotionTests
{
    /// <summary>Serves one promotion (50 diamonds when installed) in the login config, its picture a file of its own.</summary>
    static string Serve(Server server)
    {
        // A unique file name per call, so two tests never share or delete each other's picture.
        string pic = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(pic, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 1, 0, 0, 0, 1 });
        server.CrossPromotions = new JsonArray { new JsonObject
        {
            // appId is the name the second test puts in GAME_INSTALLED_APPS to make the app count
            // as installed.
            ["id"] = 1, ["appName"] = "Other Town", ["appId"] = "com.example.other", ["scheme"] = "othertown://",
            ["platform"] = new JsonArray { 3 }, ["picture"] = new Uri(pic).AbsoluteUri,
            ["url"] = "https://play.example.com/store/apps/other", ["autoOpen"] = -1, ["reward"] = 50
        } };
        return pic;
    }

    static void OpenThePromotion(GameProcess game)
    {
        game.Run("tap UIRoot/Level/top_ui(Clone)/promotion");
        game.Run("frames 30");
        game.Run("tap UIRoot/Pop/popup/Prefabs/Promotion/open");
        game.Run("frames 30");
    }

    [Fact]
    public void APromotionFromTheLoginShowsFromTheTopBarAndOpensItsLink()
    {
        using (Server server = Server.Start(0, -1))
        {
            string pic = Serve(server);
            try
            {
                using (GameProcess game = SettingsTests.OnTheIsland(GameProcess.NewDataDir(), server.Url))
                {
                    OpenThePromotion(game);
                    Assert.True(game.Printed("OpenURL: https://play.example.com/store/apps/other"));
                    // After the link opens, the promotion window is gone from the tree.
                    Assert.DoesNotContain("Promotion", game.Run("tree"));
                    game.Quit();
                    Assert.Equal("Other Town", (string)game.Save()["promotion"]["cur"][0]);
                }
            }
            finally
            {
                File.Delete(pic);
            }
        }
    }

    [Fact]
    public void AnOpenedPromotionWhoseAppIsInstalledPaysItsRewardOnce()
    {
        string dir = GameProcess.NewDataDir();
        using (Server server = Server.Start(0, 0))
        {
            string pic = Serve(server);
            try
            {
                int diamonds;
                using (GameProcess game = SettingsTests.OnTheIsland(dir, server.Url))
                {
                    OpenThePromotion(game);
                    game.Quit();
                    // Diamonds before the reward, summed over the save fields d1 and d2.
                    diamonds = GameProcess.Sum(game.Save()["currency"]["sc"], "d1", "d2");
                }
                // Set before the second start so that run sees the promoted app as installed. It
                // is cleared in the finally block because environment variables last for the whole
                // test process.
                Environment.SetEnvironmentVariable("GAME_INSTALLED_APPS", "com.example.other");
                using (GameProcess game = SettingsTests.Again(dir, server.Url))
                {
                    Assert.Contains("Thank you for installing our new game! Here is your reward.", game.Run("tree"));
                    game.Run("tap UIRoot/MsgBox/Get_common(Clone)/ok");
                    game.Run("frames 60");
                    game.Quit();
                    Assert.Equal(diamonds + 50, GameProcess.Sum(game.Save()["currency"]["sc"], "d1", "d2"));
                    // Once paid, the promotion leaves the save's current list, so the third run
                    // shows no reward window and the total stays at the old count plus 50.
                    Assert.Empty(game.Save()["promotion"]["cur"].AsArray());
                }
                using (GameProcess game = SettingsTests.Again(dir, server.Url))
                {
                    Assert.DoesNotContain("Get_common", game.Run("tree"));
                    game.Quit();
                    Assert.Equal(diamonds + 50, GameProcess.Sum(game.Save()["currency"]["sc"], "d1", "d2"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_INSTALLED_APPS", null);
                File.Delete(pic);
            }
        }
    }
}
