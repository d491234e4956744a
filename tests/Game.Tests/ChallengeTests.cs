// Through the start: the challenge against a bot opens from its island icon and is scored from the player's level results.
using System;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

public class ChallengeTests
{
    const string Icon = "tap UIRoot/Level/top_ui(Clone)/activity_icons/right/challenge_icon(Clone)", Window = "UIRoot/Pop/challenge/Prefabs/cooking_challenge";

    static string Date(int days) { return DateTime.UtcNow.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss"); }

    [Fact]
    public void AChallengeAgainstABotIsScoredFromThePlayersLevelResults()
    {
        using (Server server = Server.Start(0, -1))
        {
            // The challenge is a timed event: the server's login config gives it its window.
            server.Activities = new JsonArray { new JsonObject { ["activityType"] = 3, ["openLimit"] = 1021, ["begin"] = Date(-1), ["end"] = Date(6) } };
            using (GameProcess game = GameProcess.LoggedIn(GameProcess.PlayedOnce(save => GameProcess.Pass(save, "1011"), server.Url), server.Url))
            {
                // The first open draws the task (the activity's args: pass 3 levels) and the bot; its clock starts when the name roll ends.
                game.Run(Icon);
                game.Run("frames 120");
                Assert.Matches("goal \"Pass 3 levels\"\\n +self\\n +progress\\n +fg\\n +count \"0/3\"", game.Run("tree"));
                game.Run("tap " + Window + "/close");
                game.Run("frames 30");
                Assert.Matches("cooking_challenge_in_level\\(Clone\\)(\\n .*)*?\\n +progress \"1/3\"(\\n .*)*?\\n +Level/Prefabs/level_successful", game.RobotPlaysTheNextLevel());
                game.Run("tap UIRoot/Pop/Level/Prefabs/level_successful/continue");
                game.Run("frames 400");
                game.Run(Icon);
                game.Run("frames 60");
                Assert.Matches("self\\n +progress\\n +fg\\n +count \"1/3\"(\\n .*)*?\\n +oppo\\n +progress\\n +fg\\n +count \"0/3\"", game.Run("tree"));
                game.Quit();
                Assert.Equal(1, (int)game.Save()["activity"]["challenge"]["sProgress"]);
            }
        }
    }
}
