using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

public class LevelTests
{
    const string Bread = "tap LevelManager/CookPanel/bread_basket(Clone)";
    const string Coffee = "tap LevelManager/CookPanel/coffee_machine(Clone)";
    const string Grill = "tap LevelManager/CookPanel/grill(Clone)";
    const string Goal = "UIRoot/Level/main_left(Clone)(Clone)/goal/progress/value";
    const string Left = "UIRoot/Level/main_left(Clone)(Clone)/mode/customers/left";
    const string Pop = "UIRoot/Pop/Level/Prefabs/";
    const int FirstLevelGuide = 3001;

    /// <summary>A new player in level 1011 who has been through its guide (the save says so), so the level plays by its timeline.</summary>
    static GameProcess InFirstLevel()
    {
        string dir = GameProcess.NewDataDir();
        using (var first = new GameProcess(dir)) first.Run("frames 300");
        GameProcess.PatchSave(dir, save => save["guide"]["steps"] = new JsonArray(FirstLevelGuide));
        var game = new GameProcess(dir);
        game.Run("frames 300");
        game.Run("tap LoginLoader/login_copy(Clone)/login/guest");
        Until(game, t => t.Contains("main_left"));
        return game;
    }

    /// <summary>Runs frames until the printed tree satisfies the condition, and returns that tree.</summary>
    static string Until(GameProcess game, Func<string, bool> done, int step = 15, int maxFrames = 4000)
    {
        for (int frames = 0; ; frames += step)
        {
            string tree = game.Run("tree");
            if (done(tree)) return tree;
            Assert.True(frames < maxFrames, "not reached in " + maxFrames + " frames:\n" + tree);
            game.Run("frames " + step);
        }
    }

    /// <summary>The objects of a printed tree as (path, line): the path names a repeated sibling "name[i]", as tap takes it.</summary>
    static List<KeyValuePair<string, string>> Objects(string tree)
    {
        var list = new List<KeyValuePair<string, string>>();
        var path = new List<string>();
        var seen = new List<Dictionary<string, int>> { new Dictionary<string, int>() };
        foreach (string line in tree.Split('\n'))
        {
            string body = line.TrimStart(' ');
            if (body.Length == 0 || body.StartsWith("> ")) continue;
            int depth = (line.Length - body.Length) / 2;
            string name = Regex.Match(body, "^(.*?)(?: \"| \\[|$)").Groups[1].Value;
            path.RemoveRange(depth, path.Count - depth);
            seen.RemoveRange(depth + 1, seen.Count - depth - 1);
            int n = seen[depth].TryGetValue(name, out int k) ? k : 0;
            seen[depth][name] = n + 1;
            seen.Add(new Dictionary<string, int>());
            path.Add(n == 0 ? name : name + "[" + n + "]");
            list.Add(new KeyValuePair<string, string>(string.Join("/", path), body));
        }
        return list;
    }

    /// <summary>The order bubbles on screen: the button to tap and the foods it shows.</summary>
    static List<(string Button, int[] Foods)> Orders(string tree)
    {
        var objects = Objects(tree);
        return objects.Where(o => Regex.IsMatch(o.Key, @"/OrderFrame\(Clone\)\(Clone\)(\[\d+\])?$"))
            .Select(o => (o.Key + "/button", Foods(objects, o.Key + "/"))).ToList();
    }

    static int[] Foods(List<KeyValuePair<string, string>> objects, string under)
    {
        return objects.Where(o => o.Key.StartsWith(under) && Regex.IsMatch(o.Value, @"^food_\d+$"))
            .Select(o => int.Parse(o.Value.Substring(5))).ToArray();
    }

    static int[] Hands(string tree) { return Foods(Objects(tree), "LevelManager/CookPanel/waiter(Clone)/hands/"); }

    static int Customers(string tree) { return Objects(tree).Count(o => Regex.IsMatch(o.Key, "^LevelManager/CookPanel/customer_[^/]*$")); }

    static bool Shown(string tree, string path) { return Objects(tree).Any(o => o.Key == path); }

    /// <summary>The text an object shows, "" when it shows none or is not there.</summary>
    static string Text(string tree, string path)
    {
        return Regex.Match(Objects(tree).FirstOrDefault(o => o.Key == path).Value ?? "", "\"(.*)\"").Groups[1].Value;
    }

    static string Dialog(string tree) { return Text(tree, "UIRoot/Guide/Story/Prefabs/beginner_frame/text"); }

    static JsonNode FirstLevelSaved(GameProcess game)
    {
        return game.Save()["mapProxy"]["maps"].AsArray().First(m => (int)m["mapId"] == 1)["levs"]["1011"];
    }

    /// <summary>What a customer of type 2001 pays for a price at a patience: the price and a tip of price × patientRewards 0.4 × patience.</summary>
    static int Paid(int price, double patience) { return price + (int)Math.Round(price * 0.4 * patience, MidpointRounding.AwayFromZero); }

    /// <summary>The patience each checkout paid at, in order, as the game logs it.</summary>
    static double[] CheckoutPatience(GameProcess game)
    {
        lock (game.Output)
            return game.Output.Select(l => Regex.Match(l, @"per_ordercoin:.* patient:([0-9.E-]+)")).Where(m => m.Success)
                .Select(m => double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    [Fact]
    public void CustomersComeByTheTimelineAndOrderItsFoods()
    {
        using (GameProcess game = InFirstLevel())
        {
            // timeline 1011: bread at 1 s, coffee at 4 s, bread and coffee at 8 s
            string start = game.Run("tree");
            Assert.Empty(Orders(start));
            // with no server the header shows the offline sign, not the online one
            Assert.True(Shown(start, "UIRoot/Level/main_right(Clone)(Clone)/wifi_off") && !Shown(start, "UIRoot/Level/main_right(Clone)(Clone)/wifi_on"));
            string tree = Until(game, t => Orders(t).Count == 1);
            Assert.Equal(new[] { 1 }, Orders(tree)[0].Foods);
            tree = Until(game, t => Orders(t).Count == 2);
            Assert.Equal(new[] { 2 }, Orders(tree)[1].Foods);
            tree = Until(game, t => Orders(t).Count == 3);
            Assert.Equal(new[] { 1, 2 }, Orders(tree)[2].Foods);
        }
    }

    [Fact]
    public void ACookerCooksInItsTimeAndServedOrdersPayPriceTipAndCombo()
    {
        using (GameProcess game = InFirstLevel())
        {
            Until(game, t => Orders(t).Count == 2);
            game.Run(Coffee);
            Until(game, t => t.Contains("cooking ["), 1);
            // methods.json: the coffee machine brews for 3 s (90 frames)
            Assert.Contains("cooking [", game.Run("frames 80") + game.Run("tree"));
            Assert.DoesNotContain("cooking [", game.Run("frames 20") + game.Run("tree"));
            game.Run(Coffee);
            game.Run(Bread);
            string tree = Until(game, t => Hands(t).OrderBy(f => f).SequenceEqual(new[] { 1, 2 }));
            var orders = Orders(tree);
            game.Run("tap " + orders[0].Button);
            game.Run("tap " + orders[1].Button);
            Until(game, t => Hands(t).Length == 0);
            game.Run("frames 450");
            double[] patience = CheckoutPatience(game);
            Assert.Equal(2, patience.Length);
            // upgrade.json level 1: bread 5, coffee 6; combo.json: a second serve within 6 s is combo 2, worth 2
            int expected = Paid(5, patience[0]) + Paid(6, patience[1]) + 2;
            Assert.Equal(expected + "/40", Text(game.Run("tree"), Goal));
        }
    }

    [Fact]
    public void ServingEveryCustomerReachesTheGoalSavesThePassAndGoesOn()
    {
        using (GameProcess game = InFirstLevel())
        {
            string tree = Until(game, t => Orders(t).Count > 0);
            for (int round = 0; round < 20 && !tree.Contains("level_successful"); round++)
            {
                var order = Orders(tree).First(o => o.Foods.Length > 0);
                foreach (int food in order.Foods)
                {
                    game.Run(food == 1 ? Bread : Coffee);
                    if (food == 2)
                    {
                        Until(game, t => t.Contains("cooking ["));
                        Until(game, t => !t.Contains("cooking ["));
                        game.Run(Coffee);
                    }
                }
                Until(game, t => order.Foods.All(f => Hands(t).Contains(f)));
                game.Run("tap " + order.Button);
                Until(game, t => Hands(t).Length == 0);
                tree = Until(game, t => Orders(t).Any(o => o.Foods.Length > 0) || t.Contains("level_successful"));
            }
            Assert.True(Shown(tree, Pop + "level_successful/continue"));
            game.Run("tap " + Pop + "level_successful/continue");
            // level 1021 opens with its story (level.json startStory 2001)
            Until(game, t => Shown(t, "UIRoot/Level/StoryFrame(Clone)"));
            game.Quit();
            Assert.Equal(1, (int)FirstLevelSaved(game)["p"]);
        }
    }

    [Fact]
    public void CustomersOutOfPatienceLeaveAndAMissedGoalOffersTryAgain()
    {
        using (GameProcess game = InFirstLevel())
        {
            // all five have come and wait, served nothing (customer 2001: 100 patience less 2.5 a second)
            string tree = Until(game, t => Text(t, Left) == "0" && Orders(t).Count == Customers(t));
            int waiting = Customers(tree);
            Until(game, t => Orders(t).Count == waiting - 1);
            Until(game, t => Customers(t) == waiting - 1);
            tree = Until(game, t => t.Contains("more_quest"));
            Assert.Equal("0/40", Text(tree, Goal));
            game.Run("tap " + Pop + "more_quest/close");
            tree = Until(game, t => t.Contains("level_fail"));
            Assert.True(Shown(tree, Pop + "level_fail/retry"));
            game.Quit();
            Assert.Equal(0, (int)FirstLevelSaved(game)["p"]);
            Assert.Equal(0, (int)FirstLevelSaved(game)["fls"]);
        }
    }

    [Fact]
    public void AfterALossTheNextTryPaysTheLoseRetryCoinBuff()
    {
        using (GameProcess game = InFirstLevel())
        {
            Until(game, t => t.Contains("more_quest"));
            game.Run("tap " + Pop + "more_quest/close");
            Until(game, t => t.Contains("level_fail"));
            game.Run("tap " + Pop + "level_fail/retry");
            string tree = Until(game, t => Orders(t).Count == 1);
            game.Run(Bread);
            Until(game, t => Hands(t).Contains(1));
            game.Run("tap " + Orders(tree)[0].Button);
            tree = Until(game, t => Text(t, Goal) != "0/40");
            // globals.json: a first loss with 0 coins gives the whole loseRetryCoinBuffRatioLimit, 1.5, rounded up
            Assert.Equal((int)Math.Ceiling(1.5 * Paid(5, CheckoutPatience(game).Single())) + "/40", Text(tree, Goal));
        }
    }

    [Fact]
    public void AFoodLeftTooLongBurnsIsRefusedAndGoesToTheBin()
    {
        string dir = GameProcess.PlayedOnce(save => GameProcess.Pass(save, "1011", "1012", "1013", "1021", "1022", "1023"));
        using (GameProcess game = GameProcess.LoggedIn(dir))
        {
            game.StartTheNextLevel();
            // timeline 1031: the first customer orders a grilled sausage (food 4)
            Until(game, t => Orders(t).Count == 1);
            game.Run("tap LevelManager/CookPanel/sausage_fridge(Clone)");
            game.Run("frames 30");
            game.Run(Grill);
            // methods.json: the grill cooks 3 s, then the sausage burns in 4 s under a red bar
            Until(game, t => t.Contains("overheat ["));
            Until(game, t => !t.Contains("overheat [") && !t.Contains("scorch ["));
            game.Run(Grill);
            string tree = Until(game, t => Hands(t).Contains(4));
            game.Run("tap " + Orders(tree)[0].Button);
            Assert.Equal(new[] { 4 }, Hands(game.Run("frames 60") + game.Run("tree")));
            game.Run("tap LevelManager/CookPanel/trash_bin(Clone)");
            Until(game, t => Hands(t).Length == 0);
            // globals.json: the bin fines half the price, 8 at upgrade level 1
            Assert.True(game.Printed("drop food total price 4"));
        }
    }

    [Fact]
    public void TheFirstLevelGuideAdvancesOnTheTapsItAsksFor()
    {
        using (var game = new GameProcess(GameProcess.NewDataDir()))
        {
            game.Run("frames 300");
            game.Run("tap LoginLoader/login_copy(Clone)/login/guest");
            // guidestep.json 3001-3005: its customer comes and orders, a tap goes on, the bread basket, the order, a tap ends it
            string tree = Until(game, t => Dialog(t).StartsWith("This customer would like some bread"));
            game.Run(Coffee);
            tree = Until(game, t => Dialog(t).StartsWith("Tap the bread basket"));
            game.Run(Coffee);
            tree = game.Run("frames 60") + game.Run("tree");
            Assert.StartsWith("Tap the bread basket", Dialog(tree));
            Assert.DoesNotContain("cooking [", tree);
            Assert.Empty(Hands(tree));
            game.Run(Bread);
            tree = Until(game, t => Dialog(t).StartsWith("Now tap the order"));
            Assert.Equal(new[] { 1 }, Hands(tree));
            game.Run("tap " + Orders(tree)[0].Button);
            tree = Until(game, t => Dialog(t).StartsWith("Well done"));
            Assert.Empty(Hands(tree));
            game.Run(Coffee);
            tree = Until(game, t => Orders(t).Any(o => o.Foods.Length > 0));
            Assert.Equal("", Dialog(tree));
            game.Quit();
            Assert.Equal(FirstLevelGuide, (int)game.Save()["guide"]["steps"][0]);
        }
    }

    [Fact]
    public void RestartFromThePauseMenuBeginsTheLevelAgainAndCostsItsEnergy()
    {
        using (GameProcess game = GameProcess.LoggedIn(GameProcess.PlayedOnce(save => GameProcess.Pass(save, "1011"))))
        {
            game.RobotOn();
            game.StartTheNextLevel();
            game.Run("frames 300");
            game.Run("tap UIRoot/Level/StoryFrame(Clone)/skip");
            Until(game, t => Shown(t, Goal) && Text(t, Goal) != "0/30");
            game.Run("tap UIRoot/Level/main_right(Clone)(Clone)/pause");
            game.Run("frames 30");
            Assert.Equal("Level 2-1", Text(game.Run("tree"), Pop + "PausedFrame_stop/title"));
            game.Run("tap " + Pop + "PausedFrame_stop/restart");
            game.Run("frames 30");
            Assert.Equal("Level 2-1", Text(game.Run("tree"), Pop + "start/level_begin/title"));
            game.Run("tap " + Pop + "start/level_begin/start");
            game.Run("frames 30");
            // level 1021 begins again with its story, its goal and its 60 seconds
            game.Run("tap UIRoot/Level/StoryFrame(Clone)/skip");
            string tree = game.Run("frames 15") + game.Run("tree");
            Assert.Equal("0/30", Text(tree, Goal));
            Assert.Equal("60", Text(tree, "UIRoot/Level/main_left(Clone)(Clone)/mode/time/seconds"));
            Assert.DoesNotContain("PausedFrame_stop", tree);
            // and plays on: the robot serves again
            Until(game, t => Text(t, Goal) != "0/30");
            Assert.False(game.Printed("Exception"));
            game.Quit();
            // globals.json: a start and a restart each cost one of the new player's 5 energy
            JsonNode sc = game.Save()["currency"]["sc"];
            Assert.Equal(3, (int)sc["e1"] + (int)sc["e2"]);
        }
    }

    [Fact]
    public void BoostsChosenAtLevelBeginPlayTheirEffectsAndHoldThroughTheLevel()
    {
        const string Begin = "tap UIRoot/Pop/Level/Prefabs/start_group/level_group/level_begin/";
        using (GameProcess game = GameProcess.LoggedIn(GameProcess.PlayedOnce(save => GameProcess.Pass(save, "1011", "1012", "1013", "1021", "1022", "1023"))))
        {
            game.Run("tap World1(Clone)/island/restaurants/map1/restaurant");
            game.Run("frames 60");
            // a new player's super cooker and double coins (props.json initial 2 and 1)
            game.Run(Begin + "boosts/boost(Clone)");
            game.Run(Begin + "boosts/boost(Clone)[1]");
            game.Run(Begin + "start");
            string tree = Until(game, t => t.Contains("buff_root(Clone)"));
            Assert.Matches("buff_notburn_effect\\(Clone\\)\\n +slot2\\n +buff_tip_effect", tree);
            tree = Until(game, t => Orders(t).Count == 1);
            Assert.True(Shown(tree, Orders(tree)[0].Button.Replace("/button", "/double")));
            // timeline 1031: a grilled sausage left on the grill past its cook and burn time (3 s and
            // 4 s) does not burn under the super cooker, and is served
            game.Run("tap LevelManager/CookPanel/sausage_fridge(Clone)");
            game.Run("frames 30");
            game.Run(Grill);
            game.Run("frames 300");
            game.Run(Grill);
            tree = Until(game, t => Hands(t).Contains(4));
            game.Run("tap " + Orders(tree)[0].Button);
            tree = Until(game, t => Text(t, Goal) != "0/70");
            int total;
            lock (game.Output) total = int.Parse(Regex.Match(string.Join("\n", game.Output), @"per_ordercoin:\[total:(\d+)").Groups[1].Value);
            Assert.Equal(2 * total + "/70", Text(tree, Goal));
            game.Quit();
            Assert.Equal(new[] { 1, 0 }, game.Save()["currency"]["prop"].AsArray().Select(p => (int)p["n"]).ToArray());
        }
    }

    [Fact]
    public void ThePatienceItemWithNoneHeldIsBoughtInThePropsStoreAndUsedAtOnce()
    {
        const string Item = "UIRoot/Level/main_left(Clone)(Clone)/diamond_food";
        const string Seconds = "UIRoot/Level/main_left(Clone)(Clone)/mode/time/seconds";
        const string Store = "UIRoot/Pop/store/Prefabs/Buy_buff";
        using (GameProcess game = GameProcess.LoggedIn(GameProcess.PlayedOnce(save => GameProcess.Pass(save, "1011"))))
        {
            game.Run("tap World1(Clone)/island/restaurants/map1/restaurant");
            game.Run("frames 60");
            game.Run("tap UIRoot/Pop/Level/Prefabs/start_group/level_group/levels/content/level_item(Clone)");
            game.Run("tap UIRoot/Pop/Level/Prefabs/start_group/level_group/level_begin/start");
            string tree = Until(game, t => Orders(t).Count == 1 && !t.Contains("patience [1]"));
            Assert.Equal("+", Text(tree, Item + "/count"));
            game.Run("tap " + Item);
            tree = game.Run("frames 30") + game.Run("tree");
            // props.json row 10: one for 9 diamonds; the level waits while the store is open
            Assert.Equal("9", Text(tree, Store + "/buy/price"));
            string seconds = Text(tree, Seconds);
            Assert.Equal(seconds, Text(game.Run("frames 60") + game.Run("tree"), Seconds));
            game.Run("tap " + Store + "/buy");
            game.Run("frames 30");
            game.Run("tap UIRoot/MsgBox/Get_common(Clone)/ok");
            tree = game.Run("frames 1") + game.Run("tree");
            Assert.DoesNotContain("Buy_buff", tree);
            Assert.Contains("patience [1]", tree);
            Assert.True(Shown(tree, Item + "/gray") && !Shown(tree, Item + "/normal"));
            // its time is the row's value, 1 s (the level's clock waits for it); then the item can be tapped
            // again, and the level has gone on
            tree = game.Run("frames 80") + game.Run("tree");
            Assert.True(Shown(tree, Item + "/normal") && !Shown(tree, Item + "/gray"));
            Assert.NotEqual(seconds, Text(tree, Seconds));
            game.Run("tap " + Item);
            Assert.Contains("Buy_buff", game.Run("frames 30") + game.Run("tree"));
            Assert.False(game.Printed("Exception"));
            game.Quit();
            // a new player's 10 diamonds, less the price
            Assert.Equal(1, GameProcess.Sum(game.Save()["currency"]["sc"], "d1", "d2"));
        }
    }

    [Fact]
    public void AShortPressChoosesABoostAndAHoldShowsItsTipUntilTheRelease()
    {
        const string Boosts = "UIRoot/Pop/Level/Prefabs/start_group/level_group/level_begin/boosts/";
        using (GameProcess game = GameProcess.LoggedIn(GameProcess.PlayedOnce(save => GameProcess.Pass(save, "1011"))))
        {
            game.Run("tap World1(Clone)/island/restaurants/map1/restaurant");
            game.Run("frames 60");
            // the super cooker, pressed and lifted at once: chosen (once; a second choice would take it back)
            game.Run("press " + Boosts + "boost(Clone)");
            game.Run("release " + Boosts + "boost(Clone)");
            game.Run("frames 5");
            Assert.True(Shown(game.Run("tree"), Boosts + "boost(Clone)/common/chosen"));
            // double coins, held past ButtonLongPressed's half second: its props row's tip until the lift
            game.Run("press " + Boosts + "boost(Clone)[1]");
            game.Run("frames 20");
            Assert.Matches("buff_tips\\(Clone\\)\\n +up\\n +arrow\\n +text \"Every coin counts twice.\"", game.Run("tree"));
            game.Run("release " + Boosts + "boost(Clone)[1]");
            game.Run("frames 30");
            string tree = game.Run("tree");
            Assert.DoesNotContain("buff_tips", tree);
            Assert.Equal("1", Text(tree, Boosts + "boost(Clone)[1]/common/have/count"));
        }
    }

    [Fact]
    public void ALostLevelThatCountedForTheTournamentShowsItsProgressBeforeTheFailure()
    {
        using (Server server = Server.Start(0, -1))
        using (GameProcess game = GameProcess.LoggedIn(GameProcess.PlayedOnce(save => GameProcess.Pass(save, "1011", "1012", "1013", "1021", "1022", "1023"), server.Url), server.Url))
        {
            // activity.json opens the world-chef tournament; the robot loses level 1031 having served some customers
            game.RobotPlaysTheNextLevel();
            Until(game, t => t.Contains("more_quest"));
            game.Run("tap " + Pop + "more_quest/close");
            string tree = Until(game, t => t.Contains("level_progress_fail"));
            Assert.Matches("^x[1-9]", Text(tree, Pop + "level_progress_fail/rows/row1/num"));
            game.Run("tap " + Pop + "level_progress_fail/close");
            Assert.True(Shown(Until(game, t => t.Contains("level_fail")), Pop + "level_fail/retry"));
        }
    }

    /// <summary>A player online who has passed 1011, 1021 and 1031, in level 2's next stage, 1022,
    /// begun from the island after the debug console's "vip-customer" clean has picked the VIP level
    /// anew until it is 1022 (globals.json: past vipMinLevel the pick is a stage in 1021..1030), with
    /// the console's robot serving.</summary>
    static GameProcess InStage1022(Server server)
    {
        const string Console = "UIRoot/Pop/Debugger/Prefabs/DebuggerFrame";
        GameProcess game = GameProcess.LoggedIn(GameProcess.PlayedOnce(save => GameProcess.Pass(save, "1011", "1021", "1031"), server.Url), server.Url);
        // the login picks a VIP level when the server's switch is on
        Assert.Equal(server.VipCustomer == 1, game.Printed("VIP mapId = 1"));
        game.Run("tap UIRoot/Level/top_ui(Clone)/debugger");
        game.Run("frames 30");
        game.Run("tap " + Console + "/robot");
        game.Run("tap " + Console + "/clean/list");
        game.Run("tap " + Console + "/clean/list/Dropdown List/Item 1: 1: vip-customer");
        for (int i = 0; i < 10 && !game.Printed("VIP mapId = 1, levelId = 1022"); i++) game.Run("tap " + Console + "/clean/run");
        game.Run("tap " + Console + "/close");
        game.Run("tap World1(Clone)/island/restaurants/map1/restaurant");
        game.Run("frames 60");
        game.Run("tap UIRoot/Pop/Level/Prefabs/start_group/level_group/levels/content/level_item(Clone)[1]");
        game.Run("tap UIRoot/Pop/Level/Prefabs/start_group/level_group/level_begin/start");
        return game;
    }

    [Fact]
    public void TheServersVipSwitchBringsOneVipCustomerOnThePickedLevelAndCountsTheDay()
    {
        using (Server server = Server.Start(0, -1))
        {
            server.VipCustomer = 1;
            using (GameProcess game = InStage1022(server))
            {
                // customer.json: the VIP takes the customer row of type 1, whose look is customer_vip
                Until(game, t => t.Contains("customer_vip(Clone)"));
                game.Quit();
                Assert.Equal(1, (int)game.Save()["vipc"]["num"]);
            }
            server.VipCustomer = 0;
            using (GameProcess game = InStage1022(server))
            {
                Until(game, t => Orders(t).Count > 0);
                game.Quit();
                Assert.False(game.Printed("VIP index"));
                Assert.Equal(0, (int)game.Save()["vipc"]["num"]);
            }
        }
    }
}
