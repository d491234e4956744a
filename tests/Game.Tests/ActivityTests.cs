// Activities from the island: each opens from its icon within its time window and pays by its rules.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

/// <summary>
/// Each test drives a separate host process against a local server, restarting on the same data
/// folder whenever a step depends on what the previous run saved or reported.
/// </summary>
public class ActivityTests
{
    /// <summary>
    /// Path prefix for the island's activity icon bar; the tests append a side and an icon, such as
    /// "right/worldchef_icon(Clone)".
    /// </summary>
    const string Icons = "UIRoot/Level/top_ui(Clone)/activity_icons/";

    /// <summary>A player online with the server who has passed levels 1011 and 1021 (the activities open after 1021); change patches the save before the second start.</summary>
    static GameProcess OnlinePlayer(Server server, Action<JsonNode> change = null)
    {
        // Passes the levels before applying change, so change can still override anything Pass
        // wrote. The first start only creates the guest and its save; the second login is the run
        // the test drives, so the server sees the patched save.
        return Restart(GameProcess.PlayedOnce(save =>
        {
            GameProcess.Pass(save, "1011", "1021");
            if (change != null) change(save);
        }, server.Url), server);
    }

    /// <summary>
    /// Logs in again on an existing data folder, so whatever the last run saved or the server
    /// recorded carries over.
    /// </summary>
    static GameProcess Restart(string dir, Server server) { return GameProcess.LoggedIn(dir, server.Url); }

    /// <summary>
    /// Builds one entry for server.Activities. When displayEnd is omitted it equals end: Window(5,
    /// past, ended) gives displayEnd = ended.
    /// </summary>
    static JsonObject Window(int activityType, string begin, string end, string displayEnd = null)
    {
        return new JsonObject { ["activityType"] = activityType, ["begin"] = begin, ["end"] = end, ["displayEnd"] = displayEnd ?? end };
    }

    /// <summary>The tournament's score in a save: 30, past its warm-up of 20.</summary>
    static void Scored(JsonNode save)
    {
        // c1 and c2 add up to the score the leaderboard later shows: 25 + 5 = 30.
        JsonNode chef = save["activity"]["worldChef"];
        chef["id"] = 1; chef["c1"] = 25; chef["c2"] = 5;
    }

    [Fact]
    public void AnIconShowsOnlyWithinItsTimeWindow()
    {
        using (Server server = Server.Start(0, -1))
        {
            string dir;
            // With the server's default activities the tournament icon shows, which is what the
            // restart below is compared against.
            using (GameProcess game = OnlinePlayer(server))
            {
                dir = game.DataDir;
                Assert.Contains("worldchef_icon(Clone)", game.Run("tree"));
                game.Quit();
            }
            // Both times are UTC, three days ago and one day ago, so the window has already closed
            // when the game logs in.
            string past = DateTime.UtcNow.AddDays(-3).ToString("yyyy-MM-dd HH:mm:ss"), ended = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
            // Replacing the list leaves only this closed type-5 window, and it is this window that
            // hides the tournament icon.
            server.Activities = new JsonArray { Window(5, past, ended) };
            using (GameProcess game = Restart(dir, server))
            {
                string tree = game.Run("tree");
                // The icon bar itself still exists, so the missing icon comes from the time window
                // and not from a missing bar.
                Assert.Contains("activity_icons", tree);
                Assert.DoesNotContain("worldchef_icon(Clone)", tree);
            }
        }
    }

    [Fact]
    public void TheWorldChefScoreGoesToTheLeaderboardAndComesBackRanked()
    {
        using (Server server = Server.Start(0, -1))
        {
            // Scores 50, 10, 40 and 35 plus the player's 30 sort as 50, 40, 35, 30, 10, so the
            // player comes back fourth, between Dan and Bob.
            server.AddLeaderboardScore("other-a", 5, 1, "Ann", 50);
            server.AddLeaderboardScore("other-b", 5, 1, "Bob", 10);
            server.AddLeaderboardScore("other-c", 5, 1, "Cat", 40);
            server.AddLeaderboardScore("other-d", 5, 1, "Dan", 35);
            using (GameProcess game = OnlinePlayer(server, Scored))
            {
                game.Run("tap " + Icons + "right/worldchef_icon(Clone)");
                // The board fills only after the score has gone to the server and come back, hence
                // the wait before reading the tree.
                game.Run("frames 100");
                string tree = game.Run("tree");
                Assert.Matches("WorldChef/Prefabs/ck7_leaderboard", tree);
                Assert.Matches("name \"Ann\"\\n +score \"50\"", tree);
                // The guest's name is generated, so it is matched as Player plus digits; the lazy
                // group skips any rows between the rank and the name.
                Assert.Matches("rank \"4\"\\n(.*\\n)*? +name \"Player\\d+\"\\n +score \"30\"", tree);
                Assert.Matches("name \"Bob\"\\n +score \"10\"", tree);
            }
        }
    }

    [Fact]
    public void TheBoardsHelpShowsItsTasksPageAndTheLeagueHelpMarksThePlayersLeague()
    {
        const string Board = "UIRoot/Pop/WorldChef/Prefabs/ck7_leaderboard/";
        // Stage 2 puts the player in the second league, which the league help must mark.
        using (Server server = Server.Start(0, -1))
        using (GameProcess game = OnlinePlayer(server, save => { Scored(save); save["activity"]["worldChef"]["stage"] = 2; }))
        {
            game.Run("tap " + Icons + "right/worldchef_icon(Clone)");
            game.Run("frames 100");
            game.Run("tap " + Board + "help");
            game.Run("frames 30");
            // activity.json: the tournament's task is serving customers (type 1), so help_worldchefCustomer.
            Assert.Matches("common_help\n +title \"How to play\"\n +image\n +content \"Every customer you serve in a level you pass adds a point", game.Run("tree"));
            // The task help is closed first, and only then is the league help opened from the
            // board's stage button.
            game.Run("tap " + Board + "Common/Prefabs/common_help/close");
            game.Run("frames 30");
            game.Run("tap " + Board + "stage");
            game.Run("frames 60");
            // The player's league, the second, has its light and mark.
            Assert.Matches("stages\n +1\n +icon\n +name \"Wood League\"\n +2\n +light\n +light_effect\n +icon\n +name \"Bronze League\"\n +yours \"You are here\"\n +3\n +icon\n", game.Run("tree"));
            game.Run("tap " + Board + "WorldChef/Prefabs/ck7_league_help/close");
            game.Run("frames 30");
            // Closing the league help removes it from the tree altogether, not just from view.
            Assert.DoesNotContain("ck7_league_help", game.Run("tree"));
        }
    }

    [Fact]
    public void TheTournamentsEndPaysTheRankRewardThenShowsTheNewLeague()
    {
        using (Server server = Server.Start(0, -1))
        {
            // Formats a UTC time h hours from now the way the server's activity windows expect.
            Func<double, string> hours = h => DateTime.UtcNow.AddHours(h).ToString("yyyy-MM-dd HH:mm:ss");
            // The energy activity is over, so its gift window does not come between.
            server.Activities = new JsonArray { Window(5, hours(-72), hours(1), hours(24)), Window(4, hours(-72), hours(-48)) };
            string dir;
            // The score (past the warm-up of 20) goes to the leaderboard at the login within the tournament.
            using (GameProcess game = OnlinePlayer(server, Scored))
            {
                dir = game.DataDir;
                game.Quit();
            }
            // Moving the server clock 2 hours on puts it past the tournament's end (+1 h) but
            // before its display end (+24 h), so the restart settles the result while the board
            // can still be shown.
            server.ClockOffset = TimeSpan.FromHours(2);
            using (GameProcess game = Restart(dir, server))
            {
                // First in league 1 (worldchef row 1: the first goes up): reward 5001, 50 diamonds.
                Assert.Matches("content \"You got\"\n +rewards\n +item\\(Clone\\)\n +buff\n +num \"x50\"", game.Run("tree"));
                // The rank reward is acknowledged first, and only then does the league upgrade
                // window appear.
                game.Run("tap UIRoot/MsgBox/Get_common(Clone)/ok");
                game.Run("frames 60");
                Assert.Matches("ck7_league_upgrade\n +old\n +icon\n +name \"Wood League\"\n +new\n +light\n +light_effect\n +icon\n +name \"Bronze League\"", game.Run("tree"));
                game.Run("tap UIRoot/Pop/WorldChef/Prefabs/ck7_leaderboard/WorldChef/Prefabs/ck7_league_upgrade/close");
                game.Run("frames 60");
                Assert.DoesNotContain("ck7_league_upgrade", game.Run("tree"));
                // The save file is read only after Quit, once the game has written it and the
                // process has ended.
                game.Quit();
                // The league moves from the first (Wood) to the second (Bronze), as the upgrade
                // window showed.
                Assert.Equal(2, (int)game.Save()["activity"]["worldChef"]["stage"]);
            }
        }
    }

    static int Energy(GameProcess game)
    {
        // Energy, like the other currencies, is kept in two parts in "sc" that are added together.
        JsonNode sc = game.Save()["currency"]["sc"];
        return (int)sc["e1"] + (int)sc["e2"];
    }

    [Fact]
    public void TheEnergyActivityGivesItsGiftOnceAndOpensFromItsIcon()
    {
        using (Server server = Server.Start(0, -1))
        {
            string dir;
            using (GameProcess game = OnlinePlayer(server, save =>
            {
                JsonNode sc = save["currency"]["sc"];
                // Starting from 5 energy, the gift brings it to 10, and that total is what both
                // runs below check.
                sc["e1"] = 5; sc["e2"] = 0;
            }))
            {
                dir = game.DataDir;
                game.Run("tap " + Icons + "right/energy_activity_icon(Clone)");
                game.Run("frames 30");
                // The window's time left is shown as days and hours, for example "6d23h".
                Assert.Matches("energy_activity/Prefabs/ck7_energy_activity\\n +time \"\\d+d\\d+h\"", game.Run("tree"));
                game.Quit();
                Assert.Equal(10, Energy(game));
            }
            // A second login must not pay the gift again, so the total stays at 10.
            using (GameProcess game = Restart(dir, server))
            {
                game.Run("frames 30");
                game.Quit();
                Assert.Equal(10, Energy(game));
            }
        }
    }

    [Fact]
    public void AReferralCodeIsRecordedAndAFinishedStagePaysTheReferrerOnce()
    {
        using (Server server = Server.Start(0, -1))
        {
            int reports = 0;
            // The callback counts the friend's stage reports to the server, incrementing
            // atomically so that concurrent log lines cannot lose a count.
            server.RequestLogged = line => { if (line.Contains("/referral/finishstage")) System.Threading.Interlocked.Increment(ref reports); };
            string code, friend, inviter;
            int diamonds;
            using (GameProcess referrer = OnlinePlayer(server))
            {
                // Nobody has used this referrer's code yet, so there is nothing to claim.
                Assert.DoesNotContain("invite_claim_reward", referrer.Run("tree"));
                referrer.Quit();
                inviter = referrer.DataDir;
                code = (string)referrer.Save()["activity"]["referral"]["sCode"];
                // Baseline for the claim at the end, taken from the save after Quit.
                diamonds = Diamonds(referrer);
            }
            using (GameProcess b = OnlinePlayer(server, save =>
            {
                JsonNode r = save["activity"]["referral"];
                // The friend carries the referrer's code with sendStatus -1; after its login the
                // save shows 1.
                r["oCode"] = code; r["sendStatus"] = -1;
            }))
            {
                friend = b.DataDir;
                b.Quit();
                Assert.Equal(1, (int)b.Save()["activity"]["referral"]["sendStatus"]);
            }
            // Two more restarts of the friend: stageIds must still hold only stage 1 and the
            // server must have had one report in all.
            for (int i = 0; i < 2; i++)
            {
                using (GameProcess b = Restart(friend, server))
                {
                    b.Quit();
                    Assert.Equal(new[] { 1 }, b.Save()["activity"]["referral"]["stageIds"].AsArray().Select(n => (int)n).ToArray());
                }
            }
            Assert.Equal(1, reports);
            // activity.json: stage 1 (level 1011) pays reward 5004, 10 diamonds for each friend
            using (GameProcess referrer = Restart(inviter, server))
            {
                string claim = "UIRoot/Pop/referral/Prefabs/invite_claim_reward/";
                // Only one friend has used the code, so the referrer is paid for one friend.
                Assert.Contains("1 invited friends passed level 1", referrer.Run("tree"));
                referrer.Run("tap " + claim + "claim");
                referrer.Run("frames 60");
                referrer.Run("tap UIRoot/MsgBox/Get_common(Clone)/ok");
                referrer.Run("frames 60");
                referrer.Quit();
                // One friend at stage 1 pays 10 diamonds: baseline + 10.
                Assert.Equal(diamonds + 10, Diamonds(referrer));
            }
            // Once claimed, the claim window does not open again on the next login.
            using (GameProcess referrer = Restart(inviter, server))
                Assert.DoesNotContain("invite_claim_reward", referrer.Run("tree"));
        }
    }

    [Fact]
    public void TheDeliveryHelpOpensOnItsFirstPageAndTurnsToTheNext()
    {
        using (Server server = Server.Start(0, -1))
        using (GameProcess game = OnlinePlayer(server))
        {
            game.Run("tap UIRoot/Level/top_ui(Clone)/delivery");
            game.Run("frames 30");
            game.Run("tap UIRoot/Pop/delivery/Prefabs/delivery/help");
            game.Run("frames 30");
            // help.json: two pages for help_delivery, a dot each.
            Assert.Matches("common_help\n +title \"Delivery\"\n +image\n +content \"Pick a box: it arrives after the hours shown on it.\"\n +right\n +points\n +point\\(Clone\\)\n +light\n +dark\n +point\\(Clone\\)", game.Run("tree"));
            game.Run("tap UIRoot/Pop/delivery/Prefabs/delivery/Common/Prefabs/common_help/right");
            game.Run("frames 5");
            // The second page shows a left arrow to turn back.
            Assert.Matches("title \"Delivery\"\n +image\n +content \"When it arrives, open it and claim its reward. A second reward costs diamonds.\"\n +left\n +points", game.Run("tree"));
            // Closed, the help goes and then its window, which plays the island's delivery button's animation.
            game.Run("tap UIRoot/Pop/delivery/Prefabs/delivery/Common/Prefabs/common_help/close");
            game.Run("frames 30");
            game.Run("tap UIRoot/Pop/delivery/Prefabs/delivery/close");
            game.Run("frames 30");
            // Closing the help and then the delivery window removes the whole delivery window from
            // the tree.
            Assert.DoesNotContain("delivery/Prefabs/delivery", game.Run("tree"));
        }
    }

    /// <summary>Coins held, with those still pending (shown by a reward window before they are merged).</summary>
    static int Coins(GameProcess game)
    {
        JsonNode currency = game.Save()["currency"];
        // Pending coins (pc) are added in, so a reward still waiting to be merged is counted as
        // well.
        return (int)currency["sc"]["c1"] + (int)currency["sc"]["c2"] + (int)currency["pc"];
    }

    static int Diamonds(GameProcess game)
    {
        return GameProcess.Sum(game.Save()["currency"]["sc"], "d1", "d2");
    }

    [Fact]
    public void ADeliveryBoxWaitsItsHoursThenPaysAndTheSecondRewardCostsDiamonds()
    {
        // Prefix for the get_reward buttons (open, claim, diamond); Delivery is the full tap
        // command for the island button.
        const string Delivery = "tap UIRoot/Level/top_ui(Clone)/delivery", Reward = "tap UIRoot/Pop/delivery/Prefabs/delivery/root/get_reward(Clone)/";
        using (Server server = Server.Start(0, -1))
        {
            string dir;
            using (GameProcess game = OnlinePlayer(server))
            {
                dir = game.DataDir;
                game.Run(Delivery);
                game.Run("frames 30");
                // Box 0 pays 200 coins after 1 hour.
                Assert.Matches("box0\\n +item0\\n +icon\\n +num \"x200\"(.*\\n)+? +hours \"1h\"", game.Run("tree"));
                game.Run("tap UIRoot/Pop/delivery/Prefabs/delivery/root/choose_box(Clone)/box0/get");
                game.Run("frames 30");
                // Depending on how much time has passed, the countdown reads 01:00:00 or 00:59:xx.
                Assert.Matches("deliverying_box\\(Clone\\)\\n +left \"(00:59:\\d\\d|01:00:00)\"", game.Run("tree"));
                game.Quit();
            }
            // Thirty minutes on, about half the hour remains.
            server.ClockOffset = TimeSpan.FromMinutes(30);
            int coins, diamonds;
            using (GameProcess game = Restart(dir, server))
            {
                game.Run(Delivery);
                game.Run("frames 30");
                Assert.Matches("deliverying_box\\(Clone\\)\\n +left \"00:(29:\\d\\d|30:00)\"", game.Run("tree"));
                game.Quit();
                // The baselines are taken before the box has arrived, so the changes checked later
                // come only from its rewards.
                coins = Coins(game);
                diamonds = Diamonds(game);
            }
            // At 61 minutes the one-hour wait has passed and the box can be opened.
            server.ClockOffset = TimeSpan.FromMinutes(61);
            using (GameProcess game = Restart(dir, server))
            {
                game.Run(Delivery);
                game.Run("frames 30");
                game.Run(Reward + "open");
                game.Run("frames 30");
                Assert.Matches("card\\n +item\\n +icon\\n +num \"x200\"", game.Run("tree"));
                game.Run(Reward + "claim");
                game.Run("frames 90");
                // The second reward costs 4 diamonds and must be paid before it can be claimed.
                Assert.Matches("diamond\\n +cost \"4\"", game.Run("tree"));
                game.Run(Reward + "diamond");
                game.Run("frames 30");
                game.Run(Reward + "claim");
                game.Run("frames 90");
                // With both rewards taken, box 0 is shown as sold out.
                Assert.Matches("box0\\n +sold_out\\n", game.Run("tree"));
                game.Quit();
                // Two claims of 200 coins give +400, and the single diamond payment gives -4.
                Assert.Equal(coins + 400, Coins(game));
                Assert.Equal(diamonds - 4, Diamonds(game));
            }
        }
    }
}
