// Through the start: the debug console and its GM commands, the auto-play robot and
// the map editor.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class DebugToolsTests
{
    /// <summary>
    /// Path of the debugger frame; Gm and the first test build the paths of its input, run button,
    /// code list and level fields from it.
    /// </summary>
    const string Console = "UIRoot/Pop/Debugger/Prefabs/DebuggerFrame";

    /// <summary>A player who has passed level 1011 with 5 energy, back on the island.</summary>
    static GameProcess ReturningPlayer()
    {
        // PlayedOnce edits the save before the game starts: level 1011 is marked passed and the
        // energy fields e1 and e2 are set to 5 and 0, which the island shows as "5/5".
        return GameProcess.LoggedIn(GameProcess.PlayedOnce(save =>
        {
            GameProcess.Pass(save, "1011");
            JsonNode sc = save["currency"]["sc"];
            sc["e1"] = 5; sc["e2"] = 0;
        }));
    }

    /// <summary>
    /// Each step must report success: the typed reply must contain "typed" and the tap's reply
    /// "handled". The 10 frames then let the command act before the caller reads the tree or the
    /// save.
    /// </summary>
    static void Gm(GameProcess game, string code)
    {
        Assert.Contains("typed", game.Run("type " + Console + "/gm/input " + code));
        Assert.Contains("handled", game.Run("tap " + Console + "/gm/run"));
        game.Run("frames 10");
    }

    [Fact]
    public void TheIslandDebugButtonOpensTheConsoleWhoseGMCommandsChangeTheSave()
    {
        using (GameProcess game = ReturningPlayer())
        {
            game.Run("tap UIRoot/Level/top_ui(Clone)/debugger");
            game.Run("frames 30");
            // A coin input holding digits shows that the console opened and read the current
            // coins.
            Assert.Matches("coin \\[input \"\\d+\"\\]", game.Run("tree"));
            // The bonus time is read before any code runs, so the check below can measure how far
            // the daily-bonus code moved it.
            long claimed = (long)game.Save()["bonus"]["time"];

            // Unknown words, and a known word with an unknown part, match no case: nothing changes.
            Gm(game, "nosuch.command");
            Gm(game, "ener.none.5");
            // The count is still "5/5", so neither unmatched code touched the energy.
            Assert.Matches("energy\\n +icon\\n +count \"5/5\"\\n +add", game.Run("tree"));

            // Unlimited energy for 1800 seconds; the save check below expects eul to be 1800.
            Gm(game, "ener.infi.1800");
            // The code list runs a listed code at a tap: its first row is the daily bonus's next day.
            game.Run("tap " + Console + "/gm/codes");
            game.Run("tap " + Console + "/gm_panel/list/content/item(Clone)");
            game.Run("frames 10");
            Assert.Contains("content \"Execute GM Code\"", game.Run("tree"));
            game.Run("type " + Console + "/level/input 3");
            game.Run("tap " + Console + "/level/unlock");
            game.Run("frames 10");
            // Worked number: 1800 seconds shows as a countdown from 30:00, so a few seconds later
            // it reads 29:5x, and the add button gives way to the unlimited marker.
            Assert.Matches("energy\\n +icon\\n +count \"29:5\\d\"\\n +unlimited", game.Run("tree"));
            game.Quit();

            JsonNode save = game.Save();
            Assert.Equal(1800, (int)save["currency"]["eul"]);
            // One day is 86400 seconds: the listed code set the bonus time back by exactly that
            // much.
            Assert.Equal(claimed - 86400, (long)save["bonus"]["time"]);
            // Levels are kept per map, so the test picks map 1's level table before checking
            // entries.
            JsonNode levels = save["mapProxy"]["maps"].AsArray().First(m => (int)m["mapId"] == 1)["levs"];
            Assert.Equal(1, (int)levels["1023"]["p"]);
            // Unlocking stops short of 1031: 1023 is recorded with p 1, and no entry for 1031 was
            // written.
            Assert.Null(levels["1031"]);
        }
    }

    [Fact]
    public void TheRobotTurnedOnInTheConsolePlaysTheNextLevelToItsEnd()
    {
        using (GameProcess game = ReturningPlayer())
        {
            // The tree returned is the one after the robot's level ends, and the printed "Robot
            // On" label shows it was switched on.
            string tree = game.RobotPlaysTheNextLevel();
            Assert.True(game.Printed("label \"Robot On\""));
            Assert.Contains("Level/Prefabs/level_successful", tree);
            // back on the island, level 2 begins its next stage, 2-2
            game.Run("tap UIRoot/Pop/Level/Prefabs/level_successful/continue");
            game.Run("frames 300");
            game.Run("tap World1(Clone)/island/restaurants/map1/restaurant");
            game.Run("frames 60");
            // Index [1] is the second level item, which the title check confirms is 2-2.
            game.Run("tap UIRoot/Pop/Level/Prefabs/start_group/level_group/levels/content/level_item(Clone)[1]");
            Assert.Contains("title \"Level 2-2\"", game.Run("tree"));
            game.Run("tap UIRoot/Pop/Level/Prefabs/start_group/level_group/level_begin/start");
            game.Run("frames 300");
            Assert.Contains("> tree: scene Level", game.Run("tree"));
            game.Quit();
            JsonNode levels = game.Save()["mapProxy"]["maps"].AsArray().First(m => (int)m["mapId"] == 1)["levs"];
            Assert.Equal(1, (int)levels["1021"]["p"]);
        }
    }

    [Fact]
    public void InADebugBuildTheDebugPanelLoadsAtLoginAndItsInputsSetTheSave()
    {
        // IsDebug is static, so the finally block resets it even when an assert fails, and tests
        // that run later start without the debug panel.
        Config.IsDebug = true;
        try
        {
            using (var run = new GameRun())
            {
                run.Frames(200);
                const string Panel = "UIRoot/Debug/Common_Debug(Clone)";
                Assert.NotNull(Program.Find(Panel + "/show"));
                // The panel starts collapsed: only its show button exists until it is tapped.
                Assert.Null(Program.Find(Panel + "/panel"));
                Program.Tap(Program.Find(Panel + "/show"));
                Assert.Contains("INPUT", Program.Tree());
                // The INPUT tab: coins, medals, diamonds, energy, each an input with its Save button.
                UnityEngine.EventSystems.EventSystem.TypeText(Program.Find(Panel + "/panel/items/input(Clone)[3]"), "42");
                Program.Tap(Program.Find(Panel + "/panel/items/button(Clone)[3]"));
                Assert.Equal(42, SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.e);
            }
        }
        finally
        {
            Config.IsDebug = false;
        }
    }

    /// <summary>The map editor started as the program's argument MapEditor starts it, driven by the
    /// program's own commands.</summary>
    static void Editor(string dir)
    {
        Engine.Reset();
        // Pointing persistent data at the test's own directory keeps the editor's files out of the
        // shared data path.
        Application.SetPersistentDataPath(dir);
        Debug.Print = false;
        Scenes.Launch("MapEditor");
        Program.Run("frames 30");
    }

    /// <summary>Closes the editor as leaving its scene does (its OnDestroy turns the editor flags off).</summary>
    static void CloseEditor()
    {
        // The manager is destroyed and a frame is run before the reset, so its OnDestroy gets to
        // turn the editor flags off.
        if (MapEditorManager.Instance != null) Object.Destroy(MapEditorManager.Instance.gameObject);
        Engine.Frame();
        Engine.Reset();
    }

    /// <summary>
    /// Any reply containing ": no " fails the test as an unhandled command.
    /// </summary>
    static void Do(string command) { Assert.DoesNotContain(": no ", Capture(command)); }

    static string Capture(string command)
    {
        var said = new StringWriter();
        TextWriter was = System.Console.Out;
        System.Console.SetOut(said);
        // The finally block restores the old writer even if the command throws, so later output
        // still reaches the console.
        try { Program.Run(command); } finally { System.Console.SetOut(was); }
        return said.ToString();
    }

    [Fact]
    public void TheMapEditorBrushesATileMovesAnAreaSavesTheMapAndLoadsItBack()
    {
        string dir = GameProcess.NewDataDir(), file = Path.Combine(dir, "map1.json");
        Directory.CreateDirectory(dir);
        try
        {
            Editor(dir);
            Do("type MapEditor/panel/load " + Path.Combine(Application.streamingAssetsPath, "data_map1.ab", "map1.json"));
            Do("frames 60");
            // Tile labels read "(x,y)\nstate"; in the shipped map, tile (3,4) starts at state 0.
            Assert.Contains("\"(3,4)\\n0\"", Capture("tree"));
            Do("tap MapEditor/panel/p2");
            Do("frames 2");
            Do("tap MapEditor/tiles/tile_3_4");
            Assert.Contains("\"(3,4)\\n2\"", Capture("tree"));
            // Area 0 stands on tile (1,9); its marker dragged two tiles right and one down.
            Do("type MapEditor/panel/area 0");
            Do("frames 5");
            // Moving 128 and -64 shifts the area by two tiles right and one down, from (1,9) to
            // (3,8), as the save checks below expect.
            Do("drag MapEditor/CookPanel/PrototypeArea(Clone) 128 -64");
            Do("tap MapEditor/panel/idle");
            Do("frames 2");
            Do("type MapEditor/panel/save " + file);

            JsonNode saved = JsonNode.Parse(File.ReadAllText(file));
            // The states are read at x*12+y, so tile (3,4) is at index 3*12+4 = 40.
            Assert.Equal(2, (int)saved["states"][3 * 12 + 4]);
            Assert.Equal(3, (int)saved["areas"][0]["p"]["x"]);
            Assert.Equal(8, (int)saved["areas"][0]["p"]["y"]);
            Assert.Equal(-128, (int)saved["areas"][0]["o"]["x"]);

            // The editor is restarted so the next checks read the map from the file, not from
            // memory.
            CloseEditor();
            Editor(dir);
            Do("type MapEditor/panel/load " + file);
            Do("frames 60");
            MapData data = MapEditorManager.Instance.GetMap().data;
            Assert.Equal(TileState.P2, data.GetTile(3, 4).state);
            Assert.Equal(new Tile2(3, 8), data.areas[0].p);
            Assert.Contains("\"(3,4)\\n2\"", Capture("tree"));

            // A file whose name is no map of the map table is not loaded: the brushed tile stays.
            File.Copy(file, Path.Combine(dir, "other.json"));
            // Tile (5,5) is brushed to P1 before the load. If the load were accepted, it would
            // overwrite the tile with the saved state.
            Do("tap MapEditor/panel/p1");
            Do("frames 2");
            Do("tap MapEditor/tiles/tile_5_5");
            Do("type MapEditor/panel/load " + Path.Combine(dir, "other.json"));
            Do("frames 10");
            Assert.Equal(TileState.P1, MapEditorManager.Instance.GetMap().data.GetTile(5, 5).state);
        }
        finally
        {
            // CloseEditor skips the destroy when no manager is left, so calling it a second time
            // here is harmless.
            CloseEditor();
            Directory.Delete(dir, true);
        }
    }
}
