// The host's part of the game: it does what the Unity player would. It builds the root objects of
// each scene the code loads, runs frames in real time (60 a second), and turns typed lines into input:
//   click <object>     a button's onClick, or pointer down and up on the object's handlers, or
//                      else the IMGUI button of that label (OnGUI) in the next frame
//   press <object>     pointer down          release <object>   pointer up
//   key <KeyCode>      a key press           wait <seconds>     let the game run that long
//   screen             the active objects with their texts and sounds   quit
//   touch x y          a finger taps the screen at pixel (x, y), (0, 0) the bottom left
//   drag x1 y1 x2 y2   a finger goes down at the first point, moves to the second and lifts
//   pinch x y d1 d2    two fingers around (x, y), d1 pixels apart, move to d2 apart and lift
//   pause              the application goes to the background (OnApplicationPause(true))
//   type <object> <text>  the object's InputField takes the text and its edit ends (onEndEdit)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    // Scene name -> its root objects: (object name, tag, component types). Components whose type is
    // not in the build are reported and left out. A root whose fields the scene sets is built from its
    // view Assets/Scenes/<scene>/<object name>.prefab.json instead.
    static readonly (string scene, (string name, string tag, string[] types)[] roots)[] Scenes =
    {
        ("PatchScene", new[] { ("AssetBundleDownloader", "Untagged", new[] { "AssetBundleDownloader" }) }),
        ("LoginScene", new[] { ("LogIn", "Untagged", new[] { "LogIn" }) }),
        ("InGame", new[] { ("Main Camera", "MainCamera", new[] { "UnityEngine.Camera" }), ("TransitionCam", "Untagged", new[] { "UnityEngine.Camera", "ProTransitions.ProTransition", "TransitionCam" }),
            ("LoadingCam", "Untagged", new[] { "UnityEngine.Camera", "LoadingCam" }), ("InGameBlur", "Untagged", new[] { "UnityEngine.Camera", "InGameBlur" }), ("InGameGlowCam", "Untagged", new[] { "UnityEngine.Camera", "InGameGlowCam" }),
            ("BgmManager", "Untagged", new[] { "UnityEngine.AudioSource", "BgmManager" }), ("InGameManager", "Untagged", new[] { "InGameManager" }), ("GameSceneChanger", "Untagged", new[] { "GameSceneChanger" }) }),
        ("NoteEditor", new[] { ("UI Root", "Untagged", new string[0]) }),
        ("SampleObserver", new[] { ("SampleObserver", "Untagged", new string[0]) }),
        ("TestCommand", new[] { ("TestCommand", "Untagged", new[] { "TestCommand" }) }),
        ("TestFSM", new[] { ("TestFSM", "Untagged", new[] { "TestFSM" }) }),
        ("TileTest", new[] { ("Main Camera", "MainCamera", new[] { "UnityEngine.Camera" }), ("TileTest", "Untagged", new[] { "TileTest" }) }),
    };

    static int Main(string[] args)
    {
        foreach (var (scene, roots) in Scenes) UnityPlayer.RegisterScene(scene, () => Build(scene, roots));

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        // The tile editor tool (editor only) takes the game scene's place when asked for: the game starts as
        // usual (the patch loads the bundles), and the scene loaded after login is the tool's, with the tile world.
        bool tileTool = args.Length > 0 && args[0] == "TileTest";
        if (tileTool) UnityPlayer.RegisterScene("InGame", () => { Build("TileTest", Scenes.First(s => s.scene == "TileTest").roots); UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/World/SimWorld")); });
        UnityPlayer.Start(args.Length > 0 && !tileTool ? args[0] : "PatchScene");
        var clock = Stopwatch.StartNew();
        long frames = 0;
        float waitUntil = 0f;
        while (!Application.QuitRequested)
        {
            if (Time.time >= waitUntil && s_TouchFrames.Count == 0)
            {
                if (lines.TryTake(out string line)) { waitUntil = Run(line.Trim()); if (Application.QuitRequested) break; }
                else if (lines.IsCompleted) break;
            }
            Input.SetTouches(s_TouchFrames.Count > 0 ? s_TouchFrames.Dequeue() : new Touch[0]);
            UnityPlayer.Step();
            frames++;
            long ahead = (long)(frames * 1000 / 60) - clock.ElapsedMilliseconds;
            if (ahead > 0) Thread.Sleep((int)ahead);
        }
        return 0;
    }

    static void Build(string scene, (string name, string tag, string[] types)[] roots)
    {
        Console.WriteLine("(host) loaded scene " + scene);
        foreach (var (name, tag, types) in roots)
        {
            string view = System.IO.Path.Combine(Assets.Root, "Scenes", scene, name + ".prefab.json");
            if (System.IO.File.Exists(view)) { UnityEngine.Object.Instantiate(Assets.LoadPrefab(name, System.IO.File.ReadAllText(view))).name = name; continue; }
            var found = types.Select(t => (t, type: Assets.FindType(t))).ToList();
            foreach (var (t, type) in found.Where(x => x.type == null)) Console.WriteLine("(host) component " + t + " is not in the build");
            var go = new GameObject(name) { tag = tag };
            foreach (var (_, type) in found.Where(x => x.type != null)) go.AddComponent(type);
        }
    }

    /// <summary>Runs one typed line; returns the game time until which no further line is read.</summary>
    static float Run(string line)
    {
        string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return 0f;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        Console.WriteLine("> " + line);
        switch (parts[0])
        {
            case "click": Pointer(arg, down: true, up: true); break;
            case "press": Pointer(arg, down: true, up: false); break;
            case "release": Pointer(arg, down: false, up: true); break;
            case "key":
                if (Enum.TryParse(arg, true, out KeyCode key)) Input.PressKey(key);
                else Console.WriteLine("(host) no key " + arg);
                break;
            case "wait":
                if (float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s)) return Time.time + s;
                Console.WriteLine("(host) wait takes seconds");
                break;
            case "touch": case "drag": case "pinch": Touches(parts[0], arg); break;
            case "pause": UnityPlayer.ApplicationPause(true); break;
            case "type": Type(arg); break;
            case "screen": Screen(); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("(host) commands: click, press, release, key, wait, touch, drag, pinch, pause, type, screen, quit"); break;
        }
        return 0f;
    }

    // One Touch[] a frame, from the typed touch, drag or pinch; lines wait until they are played.
    static readonly Queue<Touch[]> s_TouchFrames = new Queue<Touch[]>();

    static void Touches(string gesture, string arg)
    {
        var v = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => float.TryParse(x, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        if (v.Length != (gesture == "touch" ? 2 : 4) || v.Any(float.IsNaN)) { Console.WriteLine("(host) touch x y, drag x1 y1 x2 y2, pinch x y d1 d2"); return; }
        var c = new Vector2(v[0], v[1]);
        if (gesture == "touch") Stroke(new[] { c }, new[] { c }, 0);
        else if (gesture == "drag") Stroke(new[] { c }, new[] { new Vector2(v[2], v[3]) }, 10);
        else Stroke(new[] { c - new Vector2(v[2] / 2, 0), c + new Vector2(v[2] / 2, 0) }, new[] { c - new Vector2(v[3] / 2, 0), c + new Vector2(v[3] / 2, 0) }, 10);
    }

    /// <summary>Fingers go down at from, move to to in the given steps, and lift.</summary>
    static void Stroke(Vector2[] from, Vector2[] to, int steps)
    {
        for (int s = 0; s <= steps + 1; s++)
        {
            var phase = s == 0 ? TouchPhase.Began : s > steps ? TouchPhase.Ended : TouchPhase.Moved;
            float k = steps == 0 ? 1f : Math.Min(1f, (float)s / steps);
            s_TouchFrames.Enqueue(from.Select((f, i) => new Touch { fingerId = i, phase = phase, position = Vector2.Lerp(f, to[i], k) }).ToArray());
        }
    }

    static GameObject FindActive(string name)
    {
        return GameObject.Find(name) ?? UnityPlayer.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && Path(g).EndsWith("/" + name));
    }

    /// <summary>A player types into the named field and leaves it.</summary>
    static void Type(string arg)
    {
        string[] p = arg.Split(new[] { ' ' }, 2);
        var field = FindActive(p[0])?.GetComponent<InputField>();
        if (field == null) { Console.WriteLine("(host) no active input field " + p[0]); return; }
        field.text = p.Length > 1 ? p[1] : "";
        field.onEndEdit.Invoke(field.text);
    }

    static void Pointer(string name, bool down, bool up)
    {
        var go = FindActive(name);
        if (go == null && down && up && GUI.Buttons.Contains(name)) { GUI.Press(name); return; }
        if (go == null) { Console.WriteLine("(host) no active object " + name); return; }
        var data = new PointerEventData { pointerPress = go };
        var button = go.GetComponent<Button>();
        if (button != null && down && up)
        {
            if (button.interactable) button.onClick.Invoke();
            else Console.WriteLine("(host) " + name + " is not interactable");
            return;
        }
        // A finger is on the screen while the handlers of a press run.
        if (down) { Input.SetTouches(new Touch { phase = TouchPhase.Began }); foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data); Input.SetTouches(); }
        if (up)
        {
            foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        }
    }

    static string Path(GameObject g) { return g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name; }

    static void Screen()
    {
        Console.WriteLine("== screen: scene " + UnityPlayer.ActiveScene);
        foreach (var root in UnityPlayer.LiveRoots()) Print(root, 0);
        foreach (var label in GUI.Buttons) Console.WriteLine("[" + label + "] (gui button)");
        Console.WriteLine("==");
    }

    static void Print(GameObject g, int depth)
    {
        if (!g.activeSelf) return;
        string text = g.GetComponent<Text>() is Text t && t.text != "" ? "  \"" + t.text + "\"" : "";
        string input = g.GetComponent<InputField>() is InputField f ? "  [" + f.text + "]" : "";
        string btn = g.GetComponent<Button>() != null ? "  (button)" : "";
        string sound = string.Join(", ", g.GetComponents<AudioSource>().Where(a => a.isPlaying && a.clip != null).Select(a => a.clip.name));
        Console.WriteLine(new string(' ', depth * 2) + g.name + btn + text + input + (sound != "" ? "  (sound " + sound + ")" : ""));
        foreach (Transform c in g.transform) Print(c.gameObject, depth + 1);
    }
}
