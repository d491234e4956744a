using System;
using System.IO;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

public class PromotionTests
{
    [Fact]
    public void APromotionFromTheLoginShowsFromTheTopBarAndOpensItsLink()
    {
        string pic = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(pic, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 1, 0, 0, 0, 1 });
        try
        {
            using (Server server = Server.Start(0, -1))
            {
                server.CrossPromotions = new JsonArray { new JsonObject
                {
                    ["id"] = 1, ["appName"] = "Other Town", ["appId"] = "com.example.other", ["scheme"] = "othertown://",
                    ["platform"] = new JsonArray { 3 }, ["picture"] = new Uri(pic).AbsoluteUri,
                    ["url"] = "https://play.example.com/store/apps/other", ["autoOpen"] = -1
                } };
                using (GameProcess game = SettingsTests.OnTheIsland(GameProcess.NewDataDir(), server.Url))
                {
                    game.Run("tap UIRoot/Level/top_ui(Clone)/promotion");
                    game.Run("frames 30");
                    game.Run("tap UIRoot/Pop/popup/Prefabs/Promotion/open");
                    game.Run("frames 30");
                    Assert.True(game.Printed("OpenURL: https://play.example.com/store/apps/other"));
                    Assert.DoesNotContain("Promotion", game.Run("tree"));
                    game.Quit();
                    Assert.Equal("Other Town", (string)game.Save()["promotion"]["cur"][0]);
                }
            }
        }
        finally
        {
            File.Delete(pic);
        }
    }
}
