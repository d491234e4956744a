/*
 * Drives the game as a separate process through boot and guest login, reading back its printed
 * log, its scene tree and its save file, and in several tests pairing it with an in-process Server
 * whose URL the game is given. Run sends text commands such as frames, tree and tap, and returns
 * their output. The Login helper is the order every test follows: let the login scene settle, tap
 * the guest button, then let the login finish. Tests that restart reuse one data directory, so the
 * second process reads what the first one wrote.
 */
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using Xunit;

public class LoginTests
{

    /// <summary>
    /// Runs 300 frames so the login window is up before the guest tap, requires the tap's reply to
    /// say it was handled, then runs 300 more frames for the login to end and the next scene to
    /// load.
    /// </summary>
    static void Login(GameProcess game)
    {
        game.Run("frames 300");
        Assert.Contains("handled", game.Run(GameProcess.Guest));
        game.Run("frames 300");
    }

    [Fact]
    public void BootShowsTheLoginWindow()
    {
        // No server URL is given here; only the boot into the Login scene, with its guest and Play
        // controls, is checked.
        using (var game = new GameProcess(GameProcess.NewDataDir()))
        {
            game.Run("frames 300");
            string tree = game.Run("tree");
            Assert.Contains("> tree: scene Login", tree);
            Assert.Contains("guest", tree);
            Assert.Contains("\"Play\"", tree);
        }
    }

    [Fact]
    public void GuestLoginCreatesTheProfileOnTheServer()
    {
        using (Server server = Server.Start(0, -1))
        using (var game = new GameProcess(GameProcess.NewDataDir(), server.Url))
        {
            Login(game);
            Assert.True(game.Printed("Login end online"));
            Assert.Contains("> tree: scene Level", game.Run("tree"));
            // The server keeps the profile under the guest id the game wrote. That copy must hold
            // a currency section, and the player id the server assigned must match the one in the
            // local save.
            JsonNode profile = JsonNode.Parse(server.GetProfile(game.GuestId()));
            Assert.Equal(server.GetPlayerId(game.GuestId()), (int)game.Save()["basic"]["playerId"]);
            Assert.NotNull(profile["currency"]);
        }
    }

    [Fact]
    public void TheSessionBeatsEvery300SecondsAndIsToldWhenAnotherPhoneLogsInAsItsPlayer()
    {
        using (Server server = Server.Start(0, -1))
        using (var game = new GameProcess(GameProcess.NewDataDir(), server.Url))
        {
            int beats = 0;
            // Counts heartbeat requests in the server's request log; Interlocked keeps the count
            // exact if the callback runs on a server thread.
            server.RequestLogged = line => { if (line.StartsWith("GET /session/heartBeat")) Interlocked.Increment(ref beats); };
            Login(game);
            // The login itself makes the first beat. 8300 more frames bring no second one, and
            // 1000 frames after that it has come, so the interval ends between those two marks.
            Assert.Equal(1, beats);
            game.Run("frames 8300");
            Assert.Equal(1, beats);
            game.Run("frames 1000");
            Assert.Equal(2, beats);
            string phone = GameProcess.NewDataDir();
            Directory.CreateDirectory(phone);
            // Writing this session's guest id into a fresh data directory makes the second process
            // log in as the same player, as a second phone would.
            File.WriteAllText(Path.Combine(phone, Device.Phone.GuestIdFile), game.GuestId());
            using (var other = new GameProcess(phone, server.Url))
            {
                Login(other);
                Assert.True(other.Printed("Login end online"));
            }
            game.Run("frames 9000");
            // the other phone's login beat once, then this session's next beat found it replaced
            Assert.Equal(4, beats);
            Assert.Contains("content \"Your account has logged in on another device. Please log in again.\"", game.Run("tree"));
            // Confirming the notice sends the game back to the Login scene.
            game.Run("tap UIRoot/MsgBox/common_notice(Clone)/ok");
            Assert.Contains("Scene loaded: Login", game.Run("frames 60"));
        }
    }

    [Fact]
    public void WithTheServerDownTheGameGoesOnOfflineFromTheLocalSave()
    {
        // No server answers at this address, so the login falls back to offline: the save keeps
        // player id 0 and marks the first play.
        using (var game = new GameProcess(GameProcess.NewDataDir(), "http://127.0.0.1:9"))
        {
            Login(game);
            Assert.True(game.Printed("Login end offline"));
            Assert.Equal(0, (int)game.Save()["basic"]["playerId"]);
            Assert.Equal(1, (int)game.Save()["global"]["firstPlay"]);
        }
    }

    [Fact]
    public void ASaveIsReadBackWhenTheProgramStartsAgain()
    {
        // Both runs share one data directory. The second run is offline, so the player id it shows
        // can only come from the save the first run wrote.
        string dir = GameProcess.NewDataDir();
        int playerId;
        using (Server server = Server.Start(0, -1))
        using (var first = new GameProcess(dir, server.Url))
        {
            Login(first);
            playerId = server.GetPlayerId(first.GuestId());
        }
        using (var second = new GameProcess(dir, "http://127.0.0.1:9"))
        {
            Login(second);
            Assert.True(second.Printed("Login end offline"));
            Assert.Equal(playerId, (int)second.Save()["basic"]["playerId"]);
        }
    }

    [Fact]
    public void ANewerServerCopyIsTakenAtLogin()
    {
        string dir = GameProcess.NewDataDir();
        using (Server server = Server.Start(0, -1))
        {
            string guest;
            using (var first = new GameProcess(dir, server.Url))
            {
                Login(first);
                guest = first.GuestId();
            }
            // The device id is read from the first run's PlayerPrefs.json so the server copy's
            // version map can be keyed by it.
            string device = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")))["deviceId"].GetValue<string>();
            JsonNode newer = JsonNode.Parse(server.GetProfile(guest));
            newer["basic"]["custName"] = "played elsewhere";
            // This device's entry is set to 1000 and another device is added, so the server copy
            // counts as newer than the local save; the second login must then take its changed
            // custName.
            newer["versionMap"]["versions"] = new JsonObject { [device] = 1000, ["other-device"] = 7 };
            server.PutProfile(guest, newer.ToJsonString());

            using (var second = new GameProcess(dir, server.Url))
            {
                Login(second);
                Assert.Equal("played elsewhere", (string)second.Save()["basic"]["custName"]);
            }
        }
    }
}
