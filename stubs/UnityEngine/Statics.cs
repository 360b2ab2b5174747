// Stand-in for the Unity engine (not Unity's code): time, input, application paths, screen,
// cursor, player prefs, logging and scene management. The driver (StandIn.Driver) sets the state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Unlike Unity, where this restarts from zero when a scene loads, this stub always returns
        /// the total scaled time.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// In Unity fixedTime advances in fixedDeltaTime steps; this stub just returns time.
        /// </summary>
        public static float fixedTime => time;
        public static int frameCount { get; private set; }
        static float _timeScale = 1f;
        public static float timeScale { get => _timeScale; set => _timeScale = Math.Max(0f, value); }
        /// <summary>
        /// Unlike Unity, no smoothing is applied; this is always the last frame's scaled delta.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * _timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0;
            frameCount = 0; _timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    public static partial class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
        internal static readonly bool[] MouseHeld = new bool[3], MouseDown = new bool[3], MouseUp = new bool[3];
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool anyKey => Held.Count > 0 || MouseHeld.Any(b => b);
        public static bool anyKeyDown => Down.Count > 0 || MouseDown.Any(b => b);
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
        public static bool GetMouseButton(int button) => MouseHeld[button];
        public static bool GetMouseButtonDown(int button) => MouseDown[button];
        public static bool GetMouseButtonUp(int button) => MouseUp[button];
        /// <summary>
        /// Unlike Unity, which reads the configured axis and throws for an undefined name, this
        /// stub ignores the name and always returns 0.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        /// <summary>
        /// The button name is ignored, and the result is always false.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => false;
        public static int touchCount => 0;

        internal static void EndFrame()
        {
            Down.Clear(); Up.Clear();
            for (int i = 0; i < 3; i++) { MouseDown[i] = false; MouseUp[i] = false; }
        }
        internal static void Reset()
        {
            EndFrame(); Held.Clear();
            for (int i = 0; i < 3; i++) MouseHeld[i] = false;
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { English = 10, Russian = 30, German = 15, French = 14, Korean = 23, Dutch = 6, Unknown = 42 }

    public static partial class Application
    {
        static string _dataPath;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        /// <summary>
        /// These flags are fixed in this stub: it never reports the editor, and it always reports
        /// playing and focused.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string companyName { get; set; } = "StandInCompany";
        public static string productName { get; set; } = "StandInGame";
        /// <summary>
        /// Fixed here, whereas Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool IsQuitting { get; private set; }
        public static event Action quitting;

        public static string dataPath
        {
            get
            {
                // Unlike Unity's read-only path, this searches up from the working directory for
                // an Assets folder, caches the first hit, and can be overwritten by the setter.
                if (_dataPath != null) return _dataPath;
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return _dataPath = Path.Combine(d.FullName, "Assets");
                return _dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
            set => _dataPath = value;
        }
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        static string _persistent;
        public static string persistentDataPath
        {
            // Unlike Unity on Windows, which uses LocalLow, this falls back to
            // LocalApplicationData plus company and product names.
            get => _persistent ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), companyName, productName);
            set => _persistent = value;
        }
        /// <summary>
        /// Unlike Unity's per-application cache folder, this returns the system temp folder.
        /// </summary>
        public static string temporaryCachePath => Path.GetTempPath();

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            // Unlike Unity, this does not stop the process; it only raises quitting and
            // OnApplicationQuit synchronously, once per Reset.
            if (IsQuitting) return;
            IsQuitting = true;
            quitting?.Invoke();
            foreach (var go in Engine.AllGameObjects())
                foreach (var mb in go.Components.OfType<MonoBehaviour>().ToArray())
                    if (mb._awoken) Engine.SendMessage(mb, "OnApplicationQuit");
        }
        /// <summary>
        /// Nothing is opened; the URL is only logged.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        internal static void Reset() { IsQuitting = false; quitting = null; platform = RuntimePlatform.WindowsPlayer; _persistent = null; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height;
    }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public static partial class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static partial class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get => fullScreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; set => fullScreen = value != FullScreenMode.Windowed; }
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        /// <summary>
        /// Unlike Unity's list of supported modes, this holds only the current resolution.
        /// </summary>
        public static Resolution[] resolutions => new[] { currentResolution };
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static float dpi => 96f;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) => SetResolution(w, h, mode != FullScreenMode.Windowed);
        internal static void Reset()
        {
            width = 1920; height = 1080; fullScreen = true; sleepTimeout = SleepTimeout.SystemSetting;
            currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public static partial class Cursor
    {
        public static Texture2D Texture { get; private set; }
        public static Vector2 Hotspot { get; private set; }
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { Texture = texture; Hotspot = hotspot; }
        internal static void Reset() { Texture = null; visible = true; }
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        /// <summary>
        /// Unlike Unity, which uses the registry on Windows, the values go to an escaped
        /// tab-separated text file, and every Set, DeleteKey or DeleteAll writes it at once.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) _values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return _values;
            }
        }
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) => Set(key, "i" + value);
        public static void SetFloat(string key, float value) => Set(key, "f" + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s" + value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.StartsWith("i") ? int.Parse(v.Substring(1)) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v.StartsWith("f") ? float.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.StartsWith("s") ? v.Substring(1) : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }
        internal static void Reset() => _values = null;
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        public static event Action<string, LogType> Logged;
        static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            // Unlike Unity, nothing goes to a console or log file; text reaches only the handlers
            // of Logged.
            if (Logged != null) Logged(text, type);
        }
        public static void Log(object message) => Write(message, LogType.Log);
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogWarningFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);
        public static void LogErrorFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);
        public static void LogException(Exception exception, Object context) => Write(exception, LogType.Exception);
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", LogType.Assert); }
        public static void Assert(bool condition, object message) { if (!condition) Write(message, LogType.Assert); }
        /// <summary>
        /// The Draw and Break methods do nothing in this stub.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }
        public static bool isDebugBuild => true;
        internal static void Reset() => Logged = null;
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal string SceneName;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { progress = 1f; isDone = true; completed?.Invoke(this); }
    }
    public partial class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly string _name;
        readonly int _handle;
        internal Scene(string name, int handle) { _name = name; _handle = handle; }
        public string name => _name;
        public int handle => _handle;
        /// <summary>
        /// These are fixed here: buildIndex is always -1 and isLoaded is always true, unlike Unity,
        /// which reports the real state.
        /// </summary>
        public int buildIndex => -1;
        public bool isLoaded => true;
        public bool IsValid() => _name != null;
        public GameObject[] GetRootGameObjects()
        {
            int h = _handle;
            return Engine.AllGameObjects().Where(g => g.transform.parent == null && g.scene.handle == h).ToArray();
        }
        public bool Equals(Scene other) => _handle == other._handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => _handle;
        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
    }

    public static partial class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;
        /// <summary>
        /// Unlike Unity, this is always 1.
        /// </summary>
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => Engine.ActiveScene;
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        /// <summary>
        /// The mode is ignored, so Additive loads go through the same request as Single.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.RequestSceneAsync(sceneName);
        internal static void RaiseLoaded(Scene scene)
        {
            activeSceneChanged?.Invoke(default, scene);
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
        internal static void ResetEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
    }
}
