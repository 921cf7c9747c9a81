using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for the game's scripts. It registers the scenes, loads the
/// first one and runs frames from commands read one a line: a key name (pressed for one frame),
/// "hold KEY", "release KEY", "wait SECONDS", "screen" (every active text) and "quit". Save data
/// goes to savedata.json in the working directory, or to the path given as the first argument.
/// </summary>
public static class Program
{
    static string lastNotification;
    static readonly Dictionary<(AudioSource, AudioClip), int> lastStart = new Dictionary<(AudioSource, AudioClip), int>();
    static int frames;

    public static void Main(string[] args)
    {
        EngineHost.Reset(args.Length > 0 ? args[0] : "savedata.json");
        // A clip that a source starts again within a second (a rival's brakes, frame after frame) is printed once.
        EngineHost.Played += source =>
        {
            if (!lastStart.TryGetValue((source, source.clip), out var at) || frames - at > 1 / EngineHost.FrameTime) Console.WriteLine("[clip] " + source.clip.name);
            lastStart[(source, source.clip)] = frames;
        };
        Scenes.Register(scene => Console.WriteLine("[scene] " + scene));
        SceneManager.LoadScene(0);
        Frame();
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            var command = words[0].ToLowerInvariant();
            if (command == "quit") break;
            if (command == "wait")
            {
                int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / EngineHost.FrameTime);
                for (int i = 0; i < frames && !EngineHost.QuitRequested; i++) Frame();
            }
            else if (command == "screen")
            {
                foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
                    Console.WriteLine("[text] " + text.name + ": " + text.text);
            }
            else if (!TryKey(words.Last(), out var key) || words.Length > 2) Console.WriteLine("[?] unknown command: " + line);
            else if (command == "hold") EngineHost.Hold(key);
            else if (command == "release") EngineHost.Release(key);
            else if (words.Length == 1)
            {
                EngineHost.Press(key);
                Frame();
            }
            else Console.WriteLine("[?] unknown command: " + line);
        }
    }

    static bool TryKey(string name, out KeyCode key)
    {
        var match = Enum.GetNames(typeof(KeyCode)).FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
        key = match == null ? KeyCode.None : Enum.Parse<KeyCode>(match);
        return match != null;
    }

    // Runs one frame and prints the notification text when a new one shows.
    static void Frame()
    {
        EngineHost.Frame();
        frames++;
        string shown = null;
        if (Scenes.NotificationPanel != null && Scenes.NotificationPanel.activeInHierarchy)
            shown = Scenes.BigNotification.gameObject.activeInHierarchy ? Scenes.BigNotification.text : Scenes.SmallNotification.text;
        if (shown != null && shown != lastNotification) Console.WriteLine("[notification] " + shown);
        lastNotification = shown;
    }
}
