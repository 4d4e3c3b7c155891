// Stand-in for the Unity engine's runtime services: Time, Input (set by the host for the coming
// frame), PlayerPrefs (kept in a file under persistentDataPath), Application, Screen, Debug, the
// scene-loaded event and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Holds the engine's global state for time, input, saved preferences, application info, screen
    /// size, logging and the scene-loaded event. Time.BeginFrame advances the clocks, and
    /// Input.EndFrame clears keys and the mouse press and turns live touches stationary. Each
    /// internal Reset returns its class to its starting values.
    /// </summary>
    public static class Time
    {
        static float s_deltaTime;
        static float s_timeScale = 1f;
        static float s_fixedDeltaTime = 0.02f;
        internal static float fixedAccumulator;
        internal static bool inFixedStep;

        /// <summary>Inside FixedUpdate this is the fixed step, as in Unity.</summary>
        public static float deltaTime { get { return inFixedStep ? s_fixedDeltaTime : s_deltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = Math.Max(0f, value); }
        }

        public static float fixedDeltaTime
        {
            get { return s_fixedDeltaTime; }
            set { s_fixedDeltaTime = Math.Max(0.0001f, value); }
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // dt is not capped, whereas Unity limits deltaTime by maximumDeltaTime, so one long
            // frame here advances time by its full length.
            s_deltaTime = dt * s_timeScale;
            time += s_deltaTime;
        }

        internal static void Reset()
        {
            s_deltaTime = 0f;
            s_timeScale = 1f;
            s_fixedDeltaTime = 0.02f;
            fixedAccumulator = 0f;
            inFixedStep = false;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Right = RightArrow, Left = LeftArrow,
        Mouse0 = 323
    }

    /// <summary>
    /// The host says what the touch and keys do in the coming frame (SetTouch, PressKey); a touch
    /// that began is stationary in the following frames until it ends, like a held finger.
    /// A touch that begins also presses the mouse button at its position.
    /// </summary>
    public static class Input
    {
        static readonly List<Touch> s_touches = new List<Touch>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static bool s_mouseDown;
        static Vector3 s_mousePosition;

        public static int touchCount { get { return s_touches.Count; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
        /// <summary>
        /// Only the left button (0) can report a press; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_mouseDown; }
        public static Vector3 mousePosition { get { return s_mousePosition; } }

        /// <summary>Stand-in only: the first finger's phase and screen position for the coming frame.</summary>
        public static void SetTouch(TouchPhase phase, Vector2 position)
        {
            Touch t = new Touch();
            t.fingerId = 0;
            t.phase = phase;
            t.position = position;
            s_touches.Clear();
            s_touches.Add(t);
            s_mousePosition = new Vector3(position.x, position.y, 0f);
            if (phase == TouchPhase.Began) s_mouseDown = true;
        }

        /// <summary>Stand-in only: the key goes down in the coming frame.</summary>
        public static void PressKey(KeyCode key) { s_keysDown.Add(key); }

        internal static void EndFrame()
        {
            s_keysDown.Clear();
            s_mouseDown = false;
            for (int i = s_touches.Count - 1; i >= 0; i--)
            {
                Touch t = s_touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { s_touches.RemoveAt(i); continue; }
                t.phase = TouchPhase.Stationary;
                s_touches[i] = t;
            }
        }

        internal static void Reset()
        {
            s_touches.Clear();
            s_keysDown.Clear();
            s_mouseDown = false;
            s_mousePosition = Vector3.zero;
        }
    }

    /// <summary>A real store of ints, floats and strings, written by Save to PlayerPrefs.json under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null || s_loadedFrom != FilePath) Load();
                return s_values;
            }
        }

        static void Load()
        {
            s_loadedFrom = FilePath;
            s_values = new Dictionary<string, object>();
            if (!File.Exists(s_loadedFrom)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_loadedFrom)))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonProperty entry = default(JsonProperty);
                    foreach (JsonProperty e in p.Value.EnumerateObject()) { entry = e; break; }
                    if (entry.Name == "int") s_values[p.Name] = entry.Value.GetInt32();
                    else if (entry.Name == "float") s_values[p.Name] = entry.Value.GetSingle();
                    else if (entry.Name == "string") s_values[p.Name] = entry.Value.GetString();
                }
            }
        }

        /// <summary>Stand-in only: forget what is in memory and read the file again, as a new start does.</summary>
        public static void Reload() { s_values = null; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            Dictionary<string, object> values = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(s_loadedFrom));
            using (FileStream stream = File.Create(s_loadedFrom))
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> pair in values)
                {
                    w.WriteStartObject(pair.Key);
                    if (pair.Value is int) w.WriteNumber("int", (int)pair.Value);
                    else if (pair.Value is float) w.WriteNumber("float", (float)pair.Value);
                    else w.WriteString("string", (string)pair.Value);
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
        }
    }

    public static class Application
    {
        static string s_dataPath;

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>Set by the host (stand-in only setter).</summary>
        public static string identifier { get; set; }
        public static string productName { get; set; }
        /// <summary>
        /// These are fixed values, as in a built player; in the Unity editor isEditor is true and
        /// isPlaying is false outside play mode.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>Where saved data goes: the host (or a test) may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_dataPath == null)
                    s_dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", productName ?? "Game");
                return s_dataPath;
            }
            set { s_dataPath = value; }
        }

        /// <summary>Every URL opened, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>
        /// Nothing is opened: the URL is only recorded and logged, where Unity hands it to the
        /// operating system.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("[URL] opened " + url);
        }

        public static void Quit() { Engine.Quit(); }

        /// <summary>No advertising id on this machine: the platform does not support them, so there is no callback.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            return false;
        }

        internal static void Reset() { openedURLs.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        static Screen() { Reset(); }

        /// <summary>
        /// Fullscreen and refresh rate are ignored and the size changes at once, whereas Unity
        /// applies the switch when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>
        /// The screen starts at 1080 by 1920 whatever the display, unlike Unity, which reports the
        /// real window size.
        /// </summary>
        internal static void Reset() { width = 1080; height = 1920; }
    }

    public static class Debug
    {
        /// <summary>Errors and exceptions logged so far (tests check that a run logs none).</summary>
        public static readonly List<string> errors = new List<string>();

        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            errors.Add(Convert.ToString(message));
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// The context is ignored; Unity uses it to highlight that object in the editor.
        /// </summary>
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            errors.Add(exception.ToString());
            Console.WriteLine("Exception: " + exception);
        }

        /// <summary>
        /// Both overloads are empty; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    /// <summary>Editor drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public sealed class TextAreaAttribute : PropertyAttribute { }

    public sealed class DelayedAttribute : PropertyAttribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset() { sceneLoaded = null; }

        internal static void RaiseLoaded()
        {
            // The scene is always named Main and loaded in Single mode; Unity passes the scene
            // that was actually loaded.
            if (sceneLoaded != null) sceneLoaded(new Scene { name = "Main" }, LoadSceneMode.Single);
        }
    }
}
