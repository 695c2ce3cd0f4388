// Example of the host: plays the engine's part. It registers the scenes and prefabs, loads
// "login", runs frames of 1/60 s and carries out the touch commands read one a line.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the engine from a console: frames advance through Frame, and commands taken from standard
/// input act on the active scene between frames.
/// </summary>
public static class GameHost
{
    /// <summary>
    /// When true, Frame keeps frame N from ending before N frame times have passed since Start;
    /// when false, each frame only sleeps one millisecond.
    /// </summary>
    public static bool RealTime = true;
    /// <summary>
    /// Frames stepped since Start; with _Start it gives the schedule that Frame sleeps against.
    /// </summary>
    static long _Frames;
    static DateTime _Start;

    public static void Start()
    {
        // The scenes are registered before the load so that "login" can be found.
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("login");
        // The clock starts after the load, so the load's own time is not counted against the frame
        // schedule.
        _Start = DateTime.UtcNow;
        _Frames = 0;
        // Steps the new scene once before Main reads any command.
        Frame();
    }

    public static void Frame()
    {
        EngineHost.Step();
        _Frames++;
        if (RealTime) {
            // Example: with a FrameTime of 1/60 s, after 30 frames and 0.4 s elapsed, ahead = 0.5
            // − 0.4 = 0.1 s of sleep. When behind schedule, frames run back to back until they
            // catch up.
            double ahead = _Frames * EngineHost.FrameTime - (DateTime.UtcNow - _Start).TotalSeconds;
            if (ahead > 0) {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        } else {
            Thread.Sleep(1);
        }
    }

    public static void Wait(float seconds)
    {
        // Runs ceil(seconds / FrameTime) frames. For example, 0.05 s at 0.02 s per frame gives 3
        // frames. Zero or negative seconds run none, and it stops early once quit is requested.
        for (int i = 0; i < Mathf.CeilToInt(seconds / EngineHost.FrameTime) && !EngineHost.QuitRequested; ++i) {
            Frame();
        }
    }

    // Runs one command line; false when the host is to end.
    public static bool Execute(string line)
    {
        // Splits into at most three words, so the third keeps its inner spaces: "type Chat/Input
        // hello big world" gives the field path and "hello big world".
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank line runs no frame and keeps the host going.
        if (words.Length == 0) {
            return true;
        }
        switch (words[0]) {
        // A missing argument throws at words[1], and an object that is not active throws in Find;
        // Main prints either as an error line.
        case "click": Click(Find(words[1])); break;
        case "type": Type(Find(words[1]).GetComponent<InputField>(), words.Length > 2 ? words[2] : ""); break;
        case "press": Wand().ButtonDown(); break;
        case "release": Wand().ButtonUp(); break;
        case "swipe": Swipe(words[1]); break;
        // Always sends Escape, whatever follows "key". Its extra frame comes before the one after
        // the switch.
        case "key": EngineHost.PressKey(KeyCode.Escape); Frame(); break;
        case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
        case "show": Show(words.Length > 1 ? Find(words[1]).transform : null); break;
        // Ends the host without stepping the usual frame after the command.
        case "quit": return false;
        default: Console.WriteLine("unknown command: " + words[0]); break;
        }
        // Every other command, unknown ones included, is followed by one frame, so its effects are
        // processed before the next line.
        Frame();
        // A command that made the engine request quit also ends the host.
        return !EngineHost.QuitRequested;
    }

    static GameObject Find(string path)
    {
        // GameObject.Find only returns active objects, so children of hidden panels cannot be
        // targeted until the panel is shown.
        GameObject go = GameObject.Find(path);
        if (go == null) {
            throw new ArgumentException("no active object " + path);
        }
        return go;
    }

    static void Click(GameObject go)
    {
        // A Toggle takes precedence over a Button on the same object and is flipped whether or not
        // it is interactable.
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) {
            toggle.isOn = !toggle.isOn;
            return;
        }
        Button button = go.GetComponent<Button>();
        // An object with neither a Toggle nor a Button throws here. A non-interactable button
        // ignores the click without any message.
        if (button.interactable) {
            button.onClick.Invoke();
        }
    }

    static void Type(InputField input, string text)
    {
        // Assigns each growing prefix in turn, as typing would: "ab" sets "", then "a", then "ab".
        input.text = string.Empty;
        foreach (char c in text) {
            input.text = input.text + c;
        }
    }

    static WandControl Wand()
    {
        // Takes the first WandControl found; with none in the scene the index throws.
        return UnityEngine.Object.FindObjectsOfType<WandControl>()[0];
    }

    static void Swipe(string dir)
    {
        Vector3 from = new Vector3(500, 500, 0);
        // Any direction other than "up", "down" or "left" is treated as right; the drag always
        // starts at (500, 500) and moves 100 units.
        Vector3 step = dir == "up" ? new Vector3(0, 1, 0) : dir == "down" ? new Vector3(0, -1, 0)
            : new Vector3(dir == "left" ? -1 : 1, 0, 0);
        WandControl wand = Wand();
        EngineHost.SetMouse(from);
        wand.DragBegin();
        // Begin, move and end each get their own frame before the 0.3 s settle.
        Frame();
        EngineHost.SetMouse(from + step * 100);
        wand.Drag();
        Frame();
        wand.DragEnd();
        Wait(0.3f);
    }

    static void Show(Transform root)
    {
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
            // With no root given, every top-level transform's tree is printed; with a root, only
            // that one, under its full path.
            if (root == null ? t.parent == null : t == root) {
                Show(t, Path(t));
            }
        }
    }

    static void Show(Transform t, string path)
    {
        // An inactive object is skipped together with all of its children.
        if (!t.gameObject.activeInHierarchy) {
            return;
        }
        Text text = t.GetComponent<Text>();
        Image image = t.GetComponent<Image>();
        Slider slider = t.GetComponent<Slider>();
        // Text wins over Image and Slider. An Image without a sprite prints nothing, but its
        // children are still visited.
        if (text != null) {
            Console.WriteLine(path + ": " + text.text);
        } else if (image != null && image.sprite != null) {
            Console.WriteLine(path + ": [" + image.sprite.name + "]");
        } else if (slider != null) {
            Console.WriteLine(path + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
        }
        foreach (Transform child in t) {
            Show(child, path + "/" + child.name);
        }
    }

    static string Path(Transform t)
    {
        // Builds the path from the root down, for example "UITop/Exit/Text".
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    public static void Main()
    {
        // The game server is on this machine unless the settings say otherwise.
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "127.0.0.1");
        // The saved values stay from one start to the next, as on a device.
        PlayerPrefs.KeepIn(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "WandDuel", "PlayerPrefs.json"));
        // Console input is read on a background thread, so the loop keeps stepping frames while no
        // line is waiting.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() => {
            string line;
            while ((line = Console.ReadLine()) != null) {
                lines.Add(line);
            }
            // At end of input the collection is marked complete; IsCompleted turns true once the
            // lines already queued have been taken.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Start();
        while (!EngineHost.QuitRequested && !lines.IsCompleted) {
            string line;
            if (lines.TryTake(out line)) {
                // Echoes each command before it runs, so the output shows which lines produced it.
                Console.WriteLine("> " + line);
                try {
                    if (!Execute(line)) {
                        break;
                    }
                } catch (Exception e) {
                    Console.WriteLine("error: " + e.Message);
                }
            } else {
                // With no line waiting, the game keeps running one frame at a time.
                Frame();
            }
        }
        Console.Out.Flush();
        // Flushing first keeps the last lines from being lost when Exit ends the process,
        // including the reader thread still blocked on ReadLine.
        Environment.Exit(0);
    }
}
