// Test helper: the program started as a person starts it (the host, in its own process), with its
// own data folder and settings, driven by the host's commands; what it prints is kept.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public sealed class GameProcess : IDisposable
{
    readonly Process m_Process;
    readonly BlockingCollection<string> m_Lines = new BlockingCollection<string>();
    public readonly List<string> Output = new List<string>();
    public readonly string DataDir;

    public GameProcess(string dataDir, string serverUrl = null, string ntpServer = null)
    {
        DataDir = dataDir;
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.Environment["GAME_PERSISTENT_DATA_PATH"] = dataDir;
        info.Environment["GAME_RANDOM_SEED"] = "12345";
        info.Environment.Remove("GAME_LOGIN_SERVER_URL");
        info.Environment.Remove("GAME_NTP_SERVER");
        if (serverUrl != null) info.Environment["GAME_LOGIN_SERVER_URL"] = serverUrl;
        if (ntpServer != null) info.Environment["GAME_NTP_SERVER"] = ntpServer;
        m_Process = Process.Start(info);
        m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) m_Lines.Add(e.Data); };
        m_Process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
        m_Process.BeginOutputReadLine();
        m_Process.BeginErrorReadLine();
    }

    public const string Guest = "tap LoginLoader/login_copy(Clone)/login/guest";

    /// <summary>A data folder where a new guest has played once (the first start), with the save then changed.</summary>
    public static string PlayedOnce(Action<JsonNode> change, string serverUrl = null, string ntpServer = null, string dir = null)
    {
        dir = dir ?? NewDataDir();
        using (var first = new GameProcess(dir, serverUrl, ntpServer))
        {
            first.Run("frames 200");
            first.Run(Guest);
            first.Run("frames 200");
            first.Quit();
        }
        PatchSave(dir, change);
        return dir;
    }

    /// <summary>The program started on a data folder and logged in as its guest.</summary>
    public static GameProcess LoggedIn(string dir, string serverUrl = null, string ntpServer = null)
    {
        var game = new GameProcess(dir, serverUrl, ntpServer);
        game.Run("frames 200");
        game.Run(Guest);
        game.Run("frames 400");
        return game;
    }

    /// <summary>From the island: the robot switched on in the debug console plays the next level
    /// (level 1021 with its story skipped) to its end; returns the tree then.</summary>
    public string RobotPlaysTheNextLevel()
    {
        RobotOn();
        StartTheNextLevel();
        Run("frames 300");
        Run("tap UIRoot/Level/StoryFrame(Clone)/skip");
        Run("frames 3600");
        return Run("tree");
    }

    /// <summary>From the island: switches the robot on in the debug console for the next level (the
    /// console's tree is printed on the way).</summary>
    public void RobotOn()
    {
        Run("tap UIRoot/Level/top_ui(Clone)/debugger");
        Run("frames 30");
        Run("tap UIRoot/Pop/Debugger/Prefabs/DebuggerFrame/robot");
        Run("tree");
        Run("tap UIRoot/Pop/Debugger/Prefabs/DebuggerFrame/close");
    }

    /// <summary>From the island: opens the restaurant's level begin and taps start.</summary>
    public void StartTheNextLevel()
    {
        Run("tap World1(Clone)/island/restaurants/map1/restaurant");
        Run("frames 60");
        Run("tap UIRoot/Pop/Level/Prefabs/start_group/level_group/level_begin/start");
    }

    /// <summary>Marks levels of map 1 passed in a save.</summary>
    public static void Pass(JsonNode save, params string[] levels)
    {
        JsonNode map = save["mapProxy"]["maps"].AsArray().First(m => (int)m["mapId"] == 1);
        foreach (string level in levels) map["levs"][level] = new JsonObject { ["p"] = 1, ["t"] = 1, ["fls"] = 0 };
    }

    /// <summary>A currency's two halves in a save's "sc", added up.</summary>
    public static int Sum(JsonNode sc, string a, string b) { return (int)sc[a] + (int)sc[b]; }

    public static string NewDataDir() { return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")); }

    /// <summary>Sends one command and returns what the program printed until its answer line.</summary>
    public string Run(string command)
    {
        m_Process.StandardInput.WriteLine(command);
        var said = new List<string>();
        string line;
        while (m_Lines.TryTake(out line, TimeSpan.FromSeconds(120)))
        {
            lock (Output) Output.Add(line);
            said.Add(line);
            if (line.StartsWith("> ")) return string.Join("\n", said);
        }
        throw new TimeoutException("no answer to " + command + "\n" + string.Join("\n", said));
    }

    public bool Printed(string text) { lock (Output) return Output.Exists(l => l.Contains(text)); }

    /// <summary>The save as the game keeps it on the phone (the archive file).</summary>
    public JsonNode Save() { return JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "archive", "game_data.sav"))); }

    /// <summary>Changes the save between two runs, where the game keeps it (the archive file and PlayerPrefs).</summary>
    public static void PatchSave(string dataDir, Action<JsonNode> change)
    {
        string archive = Path.Combine(dataDir, "archive", "game_data.sav");
        JsonNode save = JsonNode.Parse(File.ReadAllText(archive));
        change(save);
        File.WriteAllText(archive, save.ToJsonString());
        PatchPrefs(dataDir, prefs => prefs["game_data"] = save.ToJsonString());
    }

    /// <summary>Changes the PlayerPrefs between two runs.</summary>
    public static void PatchPrefs(string dataDir, Action<JsonNode> change)
    {
        string prefsFile = Path.Combine(dataDir, "PlayerPrefs.json");
        JsonNode prefs = JsonNode.Parse(File.ReadAllText(prefsFile));
        change(prefs);
        File.WriteAllText(prefsFile, prefs.ToJsonString());
    }

    public JsonNode Prefs() { return JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "PlayerPrefs.json"))); }

    public string GuestId() { return File.ReadAllText(Path.Combine(DataDir, Device.Phone.GuestIdFile)).Trim(); }

    /// <summary>Quits the game as the host's quit command does, and waits for it to end.</summary>
    public void Quit()
    {
        Run("quit");
        m_Process.StandardInput.Close();
        m_Process.WaitForExit();
    }

    public void Dispose()
    {
        if (!m_Process.HasExited)
        {
            try { m_Process.StandardInput.WriteLine("quit"); m_Process.StandardInput.Close(); } catch (IOException) { }
            if (!m_Process.WaitForExit(30000)) m_Process.Kill(true);
        }
        m_Process.WaitForExit();
    }
}
