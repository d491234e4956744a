/*
 * Checks rewards handed out by a local Server: a letter addressed to a guest, and a reward key
 * typed into the debug console. Each must appear as a thanks_letter popup, pay its item on collect
 * and never pay twice. The letter test keeps one data directory across two game runs, so the
 * second run shows whether a claimed letter returns after a restart.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

public class LettersTests
{
    const string Letter = "UIRoot/Pop/popup/Prefabs/thanks_letter";

    [Fact]
    public void ALetterFromTheServerShowsOnTheIslandAndIsClaimedOnce()
    {
        string dir = GameProcess.NewDataDir();
        // Declared outside the first run because the second run compares against the same starting
        // coin count.
        int coins = 0;
        using (Server server = Server.Start(0, -1))
        {
            using (GameProcess game = SettingsTests.OnTheIsland(dir, server.Url, guest =>
                {
                    // The letter is added from the callback given to OnTheIsland, which receives
                    // the guest. It carries item 2 × 50, and the assertions count that item as
                    // coins (c1+c2).
                    server.AddLetter(guest, new Dictionary<int, int> { { 2, 50 } }, "Thank you", "For playing");
                }))
            {
                string tree = game.Run("tree");
                Assert.Contains("title \"Thank you\"", tree);
                Assert.Contains("count \"50\"", tree);
                // Coins are read before collecting, so the later check isolates the letter's 50.
                coins = GameProcess.Sum(game.Save()["currency"]["sc"], "c1", "c2");
                game.Run("tap " + Letter + "/collect");
                game.Run("frames 120");
                Assert.DoesNotContain("thanks_letter", game.Run("tree"));
                game.Quit();
                Assert.Equal(coins + 50, GameProcess.Sum(game.Save()["currency"]["sc"], "c1", "c2"));
            }
            // A fresh process on the same directory. The collected letter must not show again, and
            // the coins must not change.
            using (GameProcess game = SettingsTests.Again(dir, server.Url))
            {
                Assert.DoesNotContain("thanks_letter", game.Run("tree"));
                game.Quit();
                Assert.Equal(coins + 50, GameProcess.Sum(game.Save()["currency"]["sc"], "c1", "c2"));
            }
        }
    }

    [Fact]
    public void AFanPageRewardKeyTypedInTheConsolePaysItsItemsOnce()
    {
        using (Server server = Server.Start(0, -1))
        using (GameProcess game = SettingsTests.OnTheIsland(GameProcess.NewDataDir(), server.Url))
        {
            // The key is valid until a day from now. Its item 1 × 7 is checked as diamonds
            // (d1+d2).
            server.AddRewardKey("FANS1", new Dictionary<int, int> { { 1, 7 } }, DateTime.UtcNow.AddDays(1));
            int diamonds = GameProcess.Sum(game.Save()["currency"]["sc"], "d1", "d2");
            // The key is typed twice: the first time shows a letter paying 7, the second time
            // shows no letter.
            for (int i = 0; i < 2; i++)
            {
                game.Run("tap UIRoot/Level/top_ui(Clone)/debugger");
                game.Run("frames 60");
                game.Run("type UIRoot/Pop/Debugger/Prefabs/DebuggerFrame/gm/input link.FANS1");
                game.Run("tap UIRoot/Pop/Debugger/Prefabs/DebuggerFrame/gm/run");
                game.Run("frames 120");
                string tree = game.Run("tree");
                if (i == 0)
                {
                    Assert.Contains("count \"7\"", tree);
                    game.Run("tap " + Letter + "/collect");
                    game.Run("frames 120");
                }
                else
                {
                    Assert.DoesNotContain("thanks_letter", tree);
                }
            }
            game.Quit();
            // Only one payment of 7 arrives, even though the key was run twice.
            Assert.Equal(diamonds + 7, GameProcess.Sum(game.Save()["currency"]["sc"], "d1", "d2"));
        }
    }
}
