/*
 * Tests the store, the offers, daily rewards, energy and the piggy bank against save files set up
 * for each test. ReturningPlayer builds a data directory whose save has passed level 1011 with
 * exact coin, diamond and energy totals, and Island starts a logged-in run on it. Tests that
 * depend on the day or hour pass the in-process Server's NTP port, so moving the server's clock
 * offset between runs moves the game's time. Purchases are checked twice: in the scene tree while
 * running, and in the save after Quit. Only the last test runs the game inside this process, so it
 * can make the phone's billing pay.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

public class StoreTests
{
    const string Store = "UIRoot/Pop/store/Prefabs/store";
    const string Bonus = "UIRoot/Pop/daily_bonus/Prefabs/daily_bonus";
    const string Life = "UIRoot/Pop/store/Prefabs/Buy_life";

    /// <summary>A player who has passed level 1011 with the given coins, diamonds and energy; with an
    /// NTP server the game's clock is set by it.</summary>
    static string ReturningPlayer(int coins, int diamonds, int energy, string ntp = null, string url = null)
    {
        // Each currency is stored as a pair of save fields that the tests add up with Sum, so the
        // second field of each pair is zeroed to make the totals exactly the given numbers. The
        // ntp and url arguments go on to PlayedOnce, and the returned data directory is what
        // Island starts on.
        return GameProcess.PlayedOnce(save =>
        {
            GameProcess.Pass(save, "1011");
            JsonNode sc = save["currency"]["sc"];
            sc["c1"] = coins; sc["c2"] = 0; sc["d1"] = diamonds; sc["d2"] = 0; sc["e1"] = energy; sc["e2"] = 0;
            // The last energy point was spent now.
            save["currency"]["etc"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }, url, ntp);
    }

    static GameProcess Island(string dir, string ntp = null, string url = null) { return GameProcess.LoggedIn(dir, url, ntp); }

    /// <summary>A returning player (10 diamonds) on the island with an unlocked piggy bank holding the given
    /// diamonds; the server's config sets the bank's base to 50, its limit to 200 and its base factor, and its NTP the clock.</summary>
    static GameProcess PiggyBankPlayer(Server server, int storedGems, int baseFactor = 1)
    {
        // The game's clock comes from the server's NTP port, so the config's Unix times below are
        // measured against the same now.
        string ntp = "127.0.0.1:" + server.NtpPort;
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // The bank's unlock window began an hour ago and runs for seven days, and it unlocks at
        // level 1011, which ReturningPlayer has passed. The config is set on the server before any
        // run starts against it.
        server.PiggyBank = new JsonArray(new JsonObject
        {
            ["id"] = 1, ["unlockLevel"] = 1011, ["unlockStartTime"] = now - 3600, ["unlockEndTime"] = now + 7 * 86400, ["duration"] = 7 * 86400,
            ["open"] = 1, ["buyBase"] = 50, ["limit"] = 200, ["baseFactor"] = baseFactor, ["limitFactor"] = 1, ["maxBuyCount"] = -1, ["shopItemId"] = 4005,
        });
        string dir = ReturningPlayer(300, 10, 5, ntp, server.Url);
        // The save gets one bank instance, unlocked ten minutes ago, whose id matches the config's
        // and whose stored diamonds are the test's value. The patch lands between the setup run
        // and the run that is returned.
        GameProcess.PatchSave(dir, save => save["piggybank"]["piggyBankData"]["piggy-bank-1"] = new JsonObject
        {
            ["instanceId"] = "piggy-bank-1", ["storedGems"] = storedGems, ["buyTimes"] = 0, ["unlockTimstamp"] = now - 600,
        });
        return Island(dir, ntp, server.Url);
    }

    static int Props(JsonNode save, int id)
    {
        // Finds the prop entry whose i is the given id and returns its count n, or 0 when the
        // player owns none.
        JsonNode p = save["currency"]["prop"].AsArray().FirstOrDefault(x => (int)x["i"] == id);
        return p == null ? 0 : (int)p["n"];
    }

    [Fact]
    public void ABoosterForDiamondsIsGrantedOneTooDearIsRefusedAndAMoneyPurchaseIsUnpaid()
    {
        // 40 diamonds, so one 30-diamond booster can be bought and a second cannot.
        using (GameProcess game = Island(ReturningPlayer(300, 40, 5)))
        {
            // Chef hats (prop 6) owned before the purchase, since the setup save may already hold
            // some; the test then checks for exactly three more.
            int hats = Props(game.Save(), 6);
            game.Run("tap UIRoot/Level/top_ui(Clone)/diamonds/add");
            game.Run("frames 60");
            // The diamond add button opens the store with a row priced in money.
            Assert.Contains("price \"$0.99\"", game.Run("tree"));
            game.Run("tap " + Store + "/tabs/props/dark");
            game.Run("frames 30");
            // Propsshop row 1000: 3 chef hats for 30 diamonds.
            game.Run("tap " + Store + "/props_list/content/store_boost/top/normal/buy");
            game.Run("frames 60");
            string granted = game.Run("tree");
            Assert.Contains("Purchase complete: 3 added", granted);
            // 40 diamonds minus 30 leaves 10.
            Assert.Matches("diamonds\\n +count \"10\"", granted);
            game.Run("tap UIRoot/MsgBox/Get_common(Clone)/ok");
            game.Run("frames 30");
            // 10 diamonds left: the booster is refused and the store turns to the diamond tab.
            game.Run("tap " + Store + "/props_list/content/store_boost/top/normal/buy");
            game.Run("frames 30");
            // The second tap brings no reward window.
            Assert.DoesNotContain("Get_common", game.Run("tree"));
            // 60 diamonds for $0.99 go to billing, which answers unpaid.
            game.Run("tap " + Store + "/diamond_list/content/store_row/top/diamond/buy");
            game.Run("frames 60");
            string unpaid = game.Run("tree");
            Assert.Contains("The purchase was not completed", unpaid);
            Assert.Matches("diamonds\\n +count \"10\"", unpaid);
            game.Quit();
            JsonNode save = game.Save();
            Assert.Equal(10, GameProcess.Sum(save["currency"]["sc"], "d1", "d2"));
            Assert.Equal(hats + 3, Props(save, 6));
            // tc stays 0 because billing did not pay; the paid-pack test sees it at 1 after one
            // paid purchase.
            Assert.Equal(0, (int)save["currency"]["tc"]);
        }
    }

    [Fact]
    public void ABoosterNoneOwnedAtLevelBeginIsBoughtInThePropsStoreForDiamonds()
    {
        using (GameProcess game = Island(ReturningPlayer(300, 40, 5)))
        {
            const string Begin = "UIRoot/Pop/Level/Prefabs/start_group";
            // Tapping the map's restaurant opens level begin, whose boost slots sell boosters not
            // yet owned.
            game.Run("tap World1(Clone)/island/restaurants/map1/restaurant");
            game.Run("frames 60");
            // The third boost, instant cooking (props row 8: 3 for 30 diamonds), is not owned.
            game.Run("tap " + Begin + "/level_group/level_begin/boosts/boost(Clone)[2]");
            game.Run("frames 30");
            Assert.Matches("Buy_buff\\n +title \"Instant cooking\"(.*\\n)*? +num \"X3\"\\n +desc \"The first dishes of the level cook at once.\"\\n +buy\\n +diamond\\n +price \"30\"", game.Run("tree"));
            game.Run("tap " + Begin + "/store/Prefabs/Buy_buff/buy");
            game.Run("frames 30");
            game.Run("tap UIRoot/MsgBox/Get_common(Clone)/ok");
            game.Run("frames 30");
            string bought = game.Run("tree");
            Assert.DoesNotContain("Buy_buff", bought);
            // 40 - 30 = 10 diamonds are left, and the save shows prop 8 holding the 3 bought.
            Assert.Matches("diamonds\\n +count \"10\"", bought);
            game.Quit();
            JsonNode save = game.Save();
            Assert.Equal(10, GameProcess.Sum(save["currency"]["sc"], "d1", "d2"));
            Assert.Equal(3, Props(save, 8));
        }
    }

    [Fact]
    public void TheStarterPackPopsOnceLevelTwoIsPassedAndGoesToBillingUnpaid()
    {
        string dir = ReturningPlayer(300, 10, 5);
        // Marks level 1021 on map 1 as passed, which lets the starter pack pop on the next start.
        GameProcess.PatchSave(dir, save => save["mapProxy"]["maps"].AsArray().First(m => (int)m["mapId"] == 1)["levs"]["1021"] = new JsonObject { ["p"] = 1, ["t"] = 1, ["fls"] = 0 });
        using (GameProcess game = Island(dir))
        {
            // Offer row 4000 (starter pack from level 2) sells shop row 13 at 80% off.
            string pack = game.Run("tree");
            // The pack shows at login without a tap, cut by 80% from $9.95 to $1.99.
            Assert.Matches("sale/Prefabs/first_charge\\n(.*\\n)*? +off \"-80%\"\\n +origin_price \"\\$9.95\"\\n +buy\\n +price \"\\$1.99\"", pack);
            game.Run("tap UIRoot/Pop/sale/Prefabs/first_charge/buy");
            game.Run("frames 60");
            Assert.Contains("The purchase was not completed", game.Run("tree"));
            game.Quit();
            JsonNode save = game.Save();
            Assert.Equal(10, GameProcess.Sum(save["currency"]["sc"], "d1", "d2"));
            // An unpaid purchase leaves the pack unbought in the save and the diamonds at 10.
            Assert.Equal(0, (int)save["offer"]["starter"]["buy"]);
        }
    }

    [Fact]
    public void FestivalPacksFromTheLoginConfigPopAndGoToBillingUnpaid()
    {
        using (Server server = Server.Start(0, 0))
        {
            string ntp = "127.0.0.1:" + server.NtpPort;
            // The offers began an hour ago and end in two days, written in the string format the
            // config uses, so both are live when the game logs in.
            string begin = DateTime.UtcNow.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"), end = DateTime.UtcNow.AddDays(2).ToString("yyyy-MM-dd HH:mm:ss");
            // Two offers for level 1011 on, differing in offer type and product, both handed to
            // the game in the server's login config.
            server.FestivalOffers = new JsonArray(
                new JsonObject { ["offerType"] = 2, ["playerMinLevel"] = 1011, ["minVer"] = 0, ["begin"] = begin, ["end"] = end, ["purchaseType"] = 0, ["popType"] = 4, ["entranceId"] = 0, ["products"] = new JsonArray("jal.valentine.1") },
                new JsonObject { ["offerType"] = 3, ["playerMinLevel"] = 1011, ["minVer"] = 0, ["begin"] = begin, ["end"] = end, ["purchaseType"] = 0, ["popType"] = 4, ["entranceId"] = 0, ["products"] = new JsonArray("jal.energybuff.1") });
            string dir = ReturningPlayer(300, 10, 5, ntp, server.Url);
            using (GameProcess game = Island(dir, ntp, server.Url))
            {
                string tree = game.Run("tree");
                // The energy buff pack pops first (the valentine pack waits behind it), at its shop row's price.
                Assert.Matches("sale/Prefabs/energy_sale\\n(.*\\n)*? +buy\\n +price \"\\$2.99\"", tree);
                game.Run("tap UIRoot/Pop/sale/Prefabs/energy_sale/buy");
                game.Run("frames 60");
                Assert.Contains("The purchase was not completed", game.Run("tree"));
                game.Quit();
                JsonNode save = game.Save();
                Assert.Equal(10, GameProcess.Sum(save["currency"]["sc"], "d1", "d2"));
                JsonArray offers = save["offer"]["festivalOffers"].AsArray();
                // Both offers are kept in the save in config order, each with its product
                // unpurchased.
                Assert.Equal(new[] { "jal.valentine.1", "jal.energybuff.1" }, offers.Select(o => (string)o["pi"][0]["pid"]).ToArray());
                Assert.All(offers, o => Assert.Equal(0, (int)o["pi"][0]["purchased"]));
            }
        }
    }

    [Fact]
    public void TheDailyStoreSellsBoostersForCoinsBuysTheCoinsShortWithDiamondsAndSellsADealOnce()
    {
        string dir = ReturningPlayer(300, 40, 5);
        using (GameProcess game = Island(dir))
        {
            game.Run("tap UIRoot/Level/top_ui(Clone)/daily_store");
            game.Run("frames 60");
            // Two boosters for 300 coins each (dailystore row 3); 300 coins are short, worth 3 diamonds.
            Assert.Contains("price \"600\"", game.Run("tree"));
            game.Run("tap " + Store + "/daily_list/content/daily_combination(Clone)/buy");
            game.Run("frames 60");
            string exchange = game.Run("tree");
            // The player holds 300 coins, so the 300 missing are offered for 3 diamonds.
            Assert.Matches("diamond_exchange\\n(.*\\n)*? +amount \"X300\"\\n +buy\\n +cost \"3\"", exchange);
            game.Run("tap " + Store + "/Common/Prefabs/diamond_exchange/buy");
            game.Run("frames 60");
            string bought = game.Run("tree");
            // After the purchase, 300 + 300 - 600 = 0 coins and 40 - 3 = 37 diamonds.
            Assert.Matches("coins\\n +count \"0\"\\n +diamonds\\n +count \"37\"", bought);
            Assert.Matches("Get_common\\(Clone\\)\\n +rewards\\n +item\\(Clone\\)\\n +buff\\n +num \"x1\"\\n +item", bought);
            // Sold out, the deal has no buy button: a second tap buys nothing.
            game.Run("tap UIRoot/MsgBox/Get_common(Clone)/ok");
            game.Run("frames 30");
            game.Run("tap " + Store + "/daily_list/content/daily_combination(Clone)/buy");
            game.Run("frames 30");
            Assert.DoesNotContain("diamond_exchange", game.Run("tree"));
            game.Quit();
            JsonNode save = game.Save();
            Assert.Equal(37, GameProcess.Sum(save["currency"]["sc"], "d1", "d2"));
            // cp counts the deal as bought once, and each prop listed in cpBox is now owned.
            Assert.Equal(1, (int)save["dailyStore"]["cp"]);
            foreach (JsonNode id in save["dailyStore"]["cpBox"].AsArray()) Assert.True(Props(save, (int)id) >= 1);
        }
    }

    [Fact]
    public void TheDailyStoresFreeBoxOpensAndPaysOnceADay()
    {
        // Free is the daily store's free button, and Box is the window its tap opens.
        const string Free = Store + "/daily_list/content/daily_single(Clone)/buy/free", Box = "UIRoot/MsgBox/Common/Prefabs/common_open_box";
        using (Server server = Server.Start(0, 0))
        {
            string ntp = "127.0.0.1:" + server.NtpPort;
            // Only the server's NTP port is passed, not its URL; the server is here to move the
            // clock, so the second run falls on the next day.
            string dir = ReturningPlayer(300, 0, 5, ntp);
            using (GameProcess game = Island(dir, ntp))
            {
                game.Run("tap UIRoot/Level/top_ui(Clone)/daily_store");
                game.Run("frames 60");
                game.Run("tap " + Free);
                game.Run("frames 60");
                // The first tap opens the box (reward pack 6001: 100 coins), the second claims it.
                game.Run("tap " + Box + "/claim");
                game.Run("frames 30");
                Assert.Matches("count \"x100\"\\n(.*\\n)*? +claim\\n +label \"Claim\"", game.Run("tree"));
                game.Run("tap " + Box + "/claim");
                game.Run("frames 120");
                // Once claimed, the row is the ad box, and no video is ready.
                game.Run("tap " + Free + "_ad");
                game.Run("frames 30");
                string claimed = game.Run("tree");
                Assert.DoesNotContain("common_open_box", claimed);
                // 300 + 100 = 400 coins.
                Assert.Matches("coins\\n +count \"400\"", claimed);
                Assert.Contains("No video is ready", claimed);
                game.Quit();
                Assert.Equal(400, GameProcess.Sum(game.Save()["currency"]["sc"], "c1", "c2"));
            }
            // One day on, the free button is back on the free-box row.
            server.ClockOffset = TimeSpan.FromDays(1);
            using (GameProcess game = Island(dir, ntp))
            {
                game.Run("tap UIRoot/Level/top_ui(Clone)/daily_store");
                game.Run("frames 60");
                Assert.Matches("daily_single\\(Clone\\)\\n(.*\\n)*? +buy\\n +free\\n", game.Run("tree"));
                game.Quit();
            }
        }
    }

    [Fact]
    public void ADailyStoreBoxsInfoShowsItsTipUntilTheNextTap()
    {
        using (GameProcess game = Island(ReturningPlayer(300, 0, 5)))
        {
            game.Run("tap UIRoot/Level/top_ui(Clone)/daily_store");
            game.Run("frames 60");
            game.Run("tap " + Store + "/daily_list/content/daily_single(Clone)/info");
            // The free box's tip, in a bubble pointing up.
            TipUntilTheNextTap(game, "up\\n +arrow\\n +text \"A free box each day\"");
        }
    }

    [Fact]
    public void TheCoinsShowTheirTipUntilTheNextTap()
    {
        using (GameProcess game = Island(ReturningPlayer(300, 0, 5)))
        {
            // TopIconController.OnCoin, on the island's top bar and on level begin's bars (shown on its food tab).
            game.Run("tap UIRoot/Level/top_ui(Clone)/coins");
            TipUntilTheNextTap(game, "down\\n +arrow\\n +text \"Coins pay for upgrades.\"");
            game.Run("tap World1(Clone)/island/restaurants/map1/restaurant");
            game.Run("frames 60");
            game.Run("tap UIRoot/Pop/Level/Prefabs/start_group/tabs/food");
            game.Run("tap UIRoot/Pop/Level/Prefabs/start_group/bars/coins");
            TipUntilTheNextTap(game, "down\\n +arrow\\n +text \"Coins pay for upgrades.\"");
        }
    }

    /// <summary>The tip shows in its bubble (the tree's lines from the bubble's side on) over a layer that takes the next tap, which hides both.</summary>
    static void TipUntilTheNextTap(GameProcess game, string bubble)
    {
        game.Run("frames 30");
        // The pattern requires the modal layer and the tip to be the Effect layer's first
        // children, with the bubble's lines right after them.
        Assert.Matches("Effect\\n +ModalLayer\\(Clone\\)\\n +buff_tips\\(Clone\\)\\n +" + bubble, game.Run("tree"));
        // The tap goes to the modal layer, not to the tip, and must remove both.
        game.Run("tap UIRoot/Effect/ModalLayer(Clone)");
        game.Run("frames 30");
        string tree = game.Run("tree");
        Assert.DoesNotContain("buff_tips", tree);
        Assert.DoesNotContain("ModalLayer", tree);
    }

    [Fact]
    public void TheDailyBonusIsClaimedOnceADayAndTheNextDayBringsTheNextReward()
    {
        using (Server server = Server.Start(0, 0))
        {
            string ntp = "127.0.0.1:" + server.NtpPort;
            string dir = ReturningPlayer(300, 0, 5, ntp);
            using (GameProcess game = Island(dir, ntp))
            {
                // At login the window is already up, with day 1 paying 100 coins and marked as
                // today.
                Assert.Matches("day1\\n(.*\\n)*? +amount \"x100\"\\n +today", game.Run("tree"));
                game.Run("tap " + Bonus + "/claim");
                game.Run("frames 60");
                game.Run("tap UIRoot/MsgBox/Get_common(Clone)/ok");
                game.Run("frames 60");
                string claimed = game.Run("tree");
                // 300 + 100 = 400 coins, and the button now reads OK.
                Assert.Matches("coins\\n +count \"400\"", claimed);
                Assert.Matches("claim\\n +label \"OK\"", claimed);
                // A second tap on the same day only closes the window.
                game.Run("tap " + Bonus + "/claim");
                game.Run("frames 30");
                Assert.DoesNotContain("daily_bonus/Prefabs/daily_bonus", game.Run("tree"));
                game.Quit();
                Assert.Equal(400, GameProcess.Sum(game.Save()["currency"]["sc"], "c1", "c2"));
            }
            // Moving the server clock by a day makes the next run fall on the following day.
            server.ClockOffset = TimeSpan.FromDays(1);
            using (GameProcess game = Island(dir, ntp))
            {
                Assert.Matches("claim\\n +label \"Claim\"", game.Run("tree"));
                game.Run("tap " + Bonus + "/claim");
                game.Run("frames 60");
                // Day 2 pays 150: 400 + 150 = 550 coins in the save, and rewardDay reads 3 after
                // two claims.
                Assert.Contains("num \"x150\"", game.Run("tree"));
                game.Run("tap UIRoot/MsgBox/Get_common(Clone)/ok");
                game.Run("frames 60");
                game.Quit();
                JsonNode save = game.Save();
                Assert.Equal(550, GameProcess.Sum(save["currency"]["sc"], "c1", "c2"));
                Assert.Equal(3, (int)save["bonus"]["rewardDay"]);
            }
        }
    }

    [Fact]
    public void TheDailyBonusOpensInGermanWithItsDayTitles()
    {
        using (Server server = Server.Start(0, 0))
        {
            string ntp = "127.0.0.1:" + server.NtpPort;
            string dir = ReturningPlayer(300, 0, 5, ntp);
            GameProcess.PatchPrefs(dir, prefs => prefs["key_language"] = 15); // SystemLanguage.German
            using (GameProcess game = Island(dir, ntp))
            {
                string tree = game.Run("tree");
                // The day titles and the claim label come out in German.
                Assert.Contains("\"Tag 1\"", tree);
                Assert.Contains("\"Tag 7\"", tree);
                Assert.Matches("claim\\n +label \"Abholen\"", tree);
            }
        }
    }

    [Fact]
    public void EnergyRefillsWithTimeUpToItsMax()
    {
        using (Server server = Server.Start(0, 0))
        {
            string ntp = "127.0.0.1:" + server.NtpPort;
            string dir = ReturningPlayer(300, 0, 2, ntp);
            // The clock is moved 45 minutes past the save's last spent point, so one 30-minute
            // interval has passed and energy is 2 + 1 = 3 of 5.
            server.ClockOffset = TimeSpan.FromMinutes(45);
            using (GameProcess game = Island(dir, ntp))
            {
                Assert.Matches("energy\\n +icon\\n +count \"3/5\"", game.Run("tree"));
                game.Quit();
            }
            // Energy comes back one point each 30 minutes (globals energyInterval); five hours on it stops at its max of five.
            server.ClockOffset = TimeSpan.FromHours(5);
            using (GameProcess game = Island(dir, ntp))
            {
                Assert.Matches("energy\\n +icon\\n +count \"5/5\"", game.Run("tree"));
                game.Quit();
                Assert.Equal(5, GameProcess.Sum(game.Save()["currency"]["sc"], "e1", "e2"));
            }
        }
    }

    [Fact]
    public void ARewardVideoIsRefusedForNoFillAndItsDailyLimitIsKept()
    {
        using (Server server = Server.Start(0, 0))
        {
            string ntp = "127.0.0.1:" + server.NtpPort;
            string dir = ReturningPlayer(300, 0, 2, ntp);
            using (GameProcess game = Island(dir, ntp))
            {
                // The energy add button opens the Buy_life window with its watch button.
                game.Run("tap UIRoot/Level/top_ui(Clone)/energy/add");
                game.Run("frames 60");
                game.Run("tap " + Life + "/watch");
                game.Run("frames 60");
                // No video is ready, so no energy is given and the save still holds 2.
                Assert.Contains("No video is ready", game.Run("tree"));
                game.Quit();
                Assert.Equal(2, GameProcess.Sum(game.Save()["currency"]["sc"], "e1", "e2"));
            }
            // Five energy videos watched today: adconfig row 1015 allows five a day.
            GameProcess.PatchSave(dir, save => save["ad"]["rewardCount"] = new JsonArray(new JsonObject { ["id"] = 4, ["time"] = 5 }));
            using (GameProcess game = Island(dir, ntp))
            {
                game.Run("tap UIRoot/Level/top_ui(Clone)/energy/add");
                game.Run("frames 60");
                string tree = game.Run("tree");
                Assert.Contains("store/Prefabs/Buy_life", tree);
                // With the day's limit used up, the store opens without its video offer.
                Assert.DoesNotContain("Watch a video", tree);
                game.Quit();
            }
            // The next day the count starts again (energy spent just before, so the store opens).
            server.ClockOffset = TimeSpan.FromDays(1);
            GameProcess.PatchSave(dir, save =>
            {
                save["currency"]["sc"]["e1"] = 0;
                // The last spent point is set a day ahead of the machine's clock, matching the
                // shifted game time, so no refill time has passed and energy stays at 0.
                save["currency"]["etc"] = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds();
            });
            using (GameProcess game = Island(dir, ntp))
            {
                game.Run("tap UIRoot/Level/top_ui(Clone)/energy/add");
                game.Run("frames 60");
                // The next day the video offer is back, so the daily count was reset.
                Assert.Contains("Watch a video", game.Run("tree"));
                game.Quit();
            }
        }
    }

    [Fact]
    public void AFullPiggyBankShowsOnTheIslandAndBreakingItGoesToBillingUnpaid()
    {
        using (Server server = Server.Start(0, 0))
        {
            using (GameProcess game = PiggyBankPlayer(server, 60))
            {
                string bank = game.Run("tree");
                // 60 stored is above the bank's base of 50, so the full bank pops on the island
                // with its price.
                Assert.Matches("piggy_bank\\n(.*\\n)*? +stored \"60\"", bank);
                Assert.Contains("price \"$2.99\"", bank);
                game.Run("tap UIRoot/Pop/sale/Prefabs/piggy_bank/buy");
                game.Run("frames 60");
                Assert.Contains("The purchase was not completed", game.Run("tree"));
                game.Quit();
                JsonNode save = game.Save();
                Assert.Equal(10, GameProcess.Sum(save["currency"]["sc"], "d1", "d2"));
                // An unpaid break keeps both the player's 10 diamonds and the bank's 60.
                Assert.Equal(60, (int)save["piggybank"]["piggyBankData"]["piggy-bank-1"]["storedGems"]);
            }
        }
    }

    [Theory]
    [InlineData(1)]
    [InlineData(3)]
    public void WinningALevelPutsItsBonusDiamondsIntoAnUnlockedPiggyBankUpToItsBase(int baseFactor)
    {
        using (Server server = Server.Start(0, 0))
        {
            using (GameProcess game = PiggyBankPlayer(server, 45, baseFactor))
            {
                // The robot plays the next level, and the returned tree must show the win window.
                Assert.Contains("Level/Prefabs/level_successful", game.RobotPlaysTheNextLevel());
                game.Quit();
                // Level 1021 pays 10 bonus diamonds (level.json), times the base factor; below the bank's base of 50 only
                // the 5 that reach it are stored, also when the factor does not divide them.
                JsonNode save = game.Save();
                // The player gets 10 + 10 = 20 diamonds with either factor. Only the bank's share
                // grows with the factor, to 10 or 30, and both are cut to the 5 that take 45 up to
                // 50.
                Assert.Equal(20, GameProcess.Sum(save["currency"]["sc"], "d1", "d2"));
                Assert.Equal(50, (int)save["piggybank"]["piggyBankData"]["piggy-bank-1"]["storedGems"]);
            }
        }
    }

    [Fact]
    public void APaidPackIsGrantedOnceAndItsUnlimitedEnergyRunsOut()
    {
        // In this process, so that the test itself can make the phone pay.
        string dir = ReturningPlayer(300, 10, 2);
        // Reset clears the engine's state, the data path points at the prepared save, and printing
        // is turned off before the scenes launch in this process.
        UnityEngine.Engine.Reset();
        UnityEngine.Application.SetPersistentDataPath(dir);
        UnityEngine.Debug.Print = false;
        try
        {
            Scenes.Launch();
            // 200 frames for the login window, the guest tap, then 400 frames for the login to
            // finish.
            Step(200, "LoginLoader/login_copy(Clone)/login/guest", 400);
            Device.Phone.Reset();
            // Phone.Reset clears the phone's state, so the single fulfilment checked later is this
            // test's own; PayForTests(true) makes purchases complete.
            Device.Phone.PayForTests(true);
            Step(0, "UIRoot/Level/top_ui(Clone)/diamonds/add", 60);
            // The energy pack (shop row 4004, reward 4001): 300 diamonds and an hour of unlimited energy.
            Step(0, Store + "/diamond_list/content/store_package[1]/buy", 90);
            string paid = Program.Tree();
            Assert.Contains("Thank you for your purchase!", paid);
            Assert.Contains("num \"60m\"", paid);
            // Energy shows a countdown from 59 minutes with the unlimited marker.
            Assert.Matches("energy\\n +icon\\n +count \"59:[0-9]+\"\\n +unlimited", paid);
            Step(0, "UIRoot/MsgBox/Get_common(Clone)/ok", 300);
            // 10 + 300 = 310 diamonds once the reward window is closed.
            Assert.Matches("diamonds\\n +count \"310\"", Program.Tree());
            StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            Assert.Equal(310, currency.sc.d);
            // One paid purchase gives tc 1, the pack's product id recorded in dp, and one
            // fulfilment on the phone.
            Assert.Equal(1, currency.tc);
            Assert.Equal(new[] { "jal.pack.2" }, currency.dp.ToArray());
            Assert.Single(Device.Phone.Fulfilments);
            // Two hours on by the game's own time move: the unlimited energy has run out.
            NewTimeUtils.SetTimeOffest(0, 7200);
            UnityEngine.Engine.RunFrames(60);
            string after = Program.Tree();
            // Energy is back to a count out of 5.
            Assert.Matches("energy\\n +icon\\n +count \"[0-9]/5\"", after);
            Assert.DoesNotContain("unlimited", after);
        }
        finally
        {
            // Billing and the engine are restored even when an assertion fails, so later
            // in-process tests start unpaid and from a reset engine.
            Device.Phone.PayForTests(false);
            UnityEngine.Engine.Reset();
        }
    }

    /// <summary>
    /// Runs the given frames, finds the object by its path, and fails with the whole scene tree in
    /// the message when it is missing. It then taps the object and runs more frames for the tap to
    /// take effect.
    /// </summary>
    static void Step(int before, string tap, int after)
    {
        UnityEngine.Engine.RunFrames(before);
        UnityEngine.GameObject target = Program.Find(tap);
        Assert.True(target != null, "no " + tap + "\n" + Program.Tree());
        Program.Tap(target);
        UnityEngine.Engine.RunFrames(after);
    }
}
