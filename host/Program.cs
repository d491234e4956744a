// The start: runs the game on the engine stand-in and reads commands that stand for what a person
// does to the phone. One line of output a command (or the tree). An argument names the first scene
// instead of the splash (MapEditor: the map editor).
//   frames N         run N frames
//   tap PATH         tap the object at PATH (a UI object gets a pointer click, a level object a finger down and up)
//   drag PATH DX DY  put a finger on the level object at PATH, move it DX, DY screen units and lift it
//   type PATH TEXT   type TEXT into the input field at PATH and submit it
//   press PATH       put a finger on the UI object at PATH and keep it there (pointer down)
//   release PATH     lift the finger over the UI object at PATH (pointer up)
//   tree             print the active objects with their texts
//   pause / resume   leave the app for the home screen and come back (OnApplicationPause)
//   quit             quit the game
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Launch(args.Length > 0 ? args[0] : "Splash");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (!Run(line)) break;
        }
        Application.Quit();
        return 0;
    }

    /// <summary>Runs one command; false after quit.</summary>
    public static bool Run(string line)
    {
        string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0])
        {
            case "frames":
                int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
                Engine.RunFrames(n);
                Console.WriteLine("> frames " + n + ": frame " + Time.frameCount + ", " + Time.time.ToString("0.00") + " s");
                return true;
            case "tap":
                string path = line.Substring(parts[0].Length).Trim();
                GameObject target = path.Length > 0 ? Find(path) : null;
                Console.WriteLine(target == null ? "> tap: no active object " + path : "> tap " + path + ": " + (Tap(target) ? "handled" : "nothing took it"));
                return true;
            case "drag":
                string[] move = Arg(parts, 2).Split(' ');
                GameObject dragged = parts.Length > 1 ? Find(parts[1]) : null;
                if (move.Length != 2) Console.WriteLine("> drag: give PATH DX DY");
                else Console.WriteLine(dragged == null ? "> drag: no active object " + Arg(parts, 1) : "> drag " + parts[1] + ": " + Drag(dragged, new Vector2(float.Parse(move[0]), float.Parse(move[1]))));
                return true;
            case "type":
                GameObject field = parts.Length > 1 ? Find(parts[1]) : null;
                Console.WriteLine(field == null ? "> type: no active object " + Arg(parts, 1) : "> type " + parts[1] + ": " + (EventSystem.TypeText(field, Arg(parts, 2)) ? "typed" : "no input field"));
                return true;
            case "press":
            case "release":
                string at = line.Substring(parts[0].Length).Trim();
                GameObject pointed = at.Length > 0 ? Find(at) : null;
                Console.WriteLine(pointed == null ? "> " + parts[0] + ": no active object " + at : "> " + parts[0] + " " + at + ": " + Pointer(parts[0] == "press", pointed));
                return true;
            case "tree":
                Console.Write(Tree());
                Console.WriteLine("> tree: scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                return true;
            case "pause":
            case "resume":
                Engine.Broadcast("OnApplicationPause", parts[0] == "pause");
                Console.WriteLine("> " + parts[0]);
                return true;
            case "quit":
                Console.WriteLine("> quit");
                return false;
            default:
                Console.WriteLine("> unknown command: " + parts[0] + " (frames N, tap PATH, drag PATH DX DY, type PATH TEXT, press PATH, release PATH, tree, pause, resume, quit)");
                return true;
        }
    }

    static string Arg(string[] parts, int i) { return parts.Length > i ? parts[i] : ""; }

    /// <summary>The active object at a path of names from a scene root, e.g. "LoginLoader/login_copy(Clone)/login/guest".
    /// A name may itself hold '/' (a window named after its prefab path); "name[2]" is the third active
    /// object of that name among its siblings.</summary>
    public static GameObject Find(string path)
    {
        return Match(Engine.Roots(), path);
    }

    static GameObject Match(System.Collections.Generic.IEnumerable<GameObject> siblings, string path)
    {
        var seen = new System.Collections.Generic.Dictionary<string, int>();
        foreach (GameObject go in siblings)
        {
            if (!go.activeInHierarchy) continue;
            string name = go.name;
            int index = seen.TryGetValue(name, out int n) ? n : 0;
            seen[name] = index + 1;
            foreach (string head in new[] { name + "[" + index + "]", index == 0 ? name : null })
            {
                if (head == null || !path.StartsWith(head)) continue;
                string rest = path.Substring(head.Length);
                if (rest.Length == 0) return go;
                if (rest[0] != '/') continue;
                GameObject found = Match(go.transform.Cast<Transform>().Select(t => t.gameObject), rest.Substring(1));
                if (found != null) return found;
            }
        }
        return null;
    }

    /// <summary>A UI object gets a pointer click; anything else a finger down and up at its screen position.</summary>
    public static bool Tap(GameObject target)
    {
        if (target.GetComponentInParent<Canvas>() != null) return EventSystem.Tap(target);
        Camera cam = Camera.main;
        Vector3 screen = cam != null ? cam.WorldToScreenPoint(target.transform.position) : target.transform.position;
        Input.SetTouch(0, screen, TouchPhase.Began);
        Engine.Frame();
        Input.SetTouch(0, screen, TouchPhase.Ended);
        Engine.Frame();
        return true;
    }

    /// <summary>The UI pointer put down (press) or lifted (release) at the object's screen position,
    /// through the event system's hit test; answers what it hit.</summary>
    static string Pointer(bool down, GameObject target)
    {
        Vector2 screen = EventSystem.ScreenPositionOf(target);
        if (!down)
        {
            EventSystem.PointerUp(0, screen);
            return "lifted";
        }
        GameObject hit = EventSystem.PointerDown(0, screen);
        return hit == null ? "not on the UI" : "down on " + hit.name;
    }

    /// <summary>A finger put down on a level object at its screen position, moved by the given screen
    /// distance over ten frames and lifted; answers where it was lifted.</summary>
    public static string Drag(GameObject target, Vector2 by)
    {
        Camera cam = Camera.main;
        Vector2 start = cam != null ? (Vector2)cam.WorldToScreenPoint(target.transform.position) : (Vector2)target.transform.position;
        Input.SetTouch(0, start, TouchPhase.Began);
        Engine.Frame();
        for (int i = 1; i <= 10; i++)
        {
            Input.SetTouch(0, start + by * (i / 10f), TouchPhase.Moved);
            Engine.Frame();
        }
        Input.SetTouch(0, start + by, TouchPhase.Ended);
        Engine.Frame();
        return "lifted at " + (start + by);
    }

    /// <summary>The active objects, indented by depth, with the text each shows.</summary>
    public static string Tree()
    {
        var sb = new StringBuilder();
        foreach (GameObject root in Engine.Roots()) Print(root.transform, 0, sb);
        return sb.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(t.gameObject.name);
        Text text = t.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        InputField input = t.GetComponent<InputField>();
        if (input != null) sb.Append(" [input \"").Append(input.text).Append("\"]");
        Toggle toggle = t.GetComponent<Toggle>();
        if (toggle != null) sb.Append(toggle.isOn ? " [on]" : " [off]");
        Slider slider = t.GetComponent<Slider>();
        if (slider != null) sb.Append(" [").Append(slider.value.ToString("0.##")).Append(']');
        sb.Append('\n');
        foreach (Transform child in t) Print(child, depth + 1, sb);
    }
}
