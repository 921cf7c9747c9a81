// Stand-in for the game engine's runtime services: time, input, save data, log, settings and plain components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, KeypadEnter,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
        Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
        Joystick1Button5, Joystick1Button6, Joystick1Button7,
    }

    public static class Input
    {
        internal static readonly Dictionary<string, (KeyCode[] negative, KeyCode[] positive)> axes = new Dictionary<string, (KeyCode[], KeyCode[])>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), releaseAfterFrame = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool press, bool once)> queued = new List<(KeyCode, bool, bool)>();

        internal static void Reset()
        {
            axes.Clear(); held.Clear(); down.Clear(); releaseAfterFrame.Clear(); queued.Clear();
        }

        internal static void Queue(KeyCode key, bool press, bool once) => queued.Add((key, press, once));

        internal static void BeginFrame()
        {
            foreach (var (key, press, once) in queued)
            {
                if (!press) held.Remove(key);
                else
                {
                    if (held.Add(key)) down.Add(key);
                    if (once) releaseAfterFrame.Add(key);
                }
            }
            queued.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
            held.ExceptWith(releaseAfterFrame);
            releaseAfterFrame.Clear();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool anyKeyDown => down.Count > 0;

        // Raw -1, 0 or 1 from the key pairs the host defined.
        public static float GetAxis(string axisName)
        {
            if (!axes.TryGetValue(axisName, out var axis)) throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            return (axis.positive.Any(GetKey) ? 1 : 0) - (axis.negative.Any(GetKey) ? 1 : 0);
        }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store = new Store();
        static string file;

        internal static void Open(string path)
        {
            file = path;
            store = path != null && File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
        }

        static void Put<T>(Dictionary<string, T> target, string key, T value)
        {
            store.ints.Remove(key); store.floats.Remove(key); store.strings.Remove(key);
            target[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) => Put(store.ints, key, value);
        public static void SetFloat(string key, float value) => Put(store.floats, key, value);
        public static void SetString(string key, string value) => Put(store.strings, key, value);
        public static int GetInt(string key, int defaultValue = 0) => store.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => store.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => store.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            store.ints.Remove(key); store.floats.Remove(key); store.strings.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        // Written at every change when the host names a file, so save data outlives the run.
        public static void Save()
        {
            if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(store));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Log("[log] " + message);
        public static void LogWarning(object message) => EngineHost.Log("[warning] " + message);
        public static void LogError(object message) => EngineHost.Log("[error] " + message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
    }

    public static class Application
    {
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class QualitySettings
    {
        internal static int level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
        public static int GetQualityLevel() => level;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; } = new Material();
    }

    public static class ScreenCapture
    {
        // There is no renderer: the capture is only logged.
        public static void CaptureScreenshot(string filename) => Debug.Log("Screenshot " + filename + " (no renderer, nothing captured)");
    }

    /// <summary>
    /// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view for the
    /// given duration.
    /// </summary>
    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "Ignore Raycast" ? 2 : -1;
    }

    /// <summary>
    /// Only sets a flag for the host in this stub, while a Unity player build closes the
    /// application.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : Color.black;
    }

    public sealed class Sprite : Object { }
    public sealed class Font : Object { }
    public sealed class Canvas : Behaviour { }
    public sealed class Camera : Behaviour { }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }
}
