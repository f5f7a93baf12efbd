// Stand-in for the Unity engine's services: Time (the real clock), Debug (prints), Application (settings, scene
// loading), Screen, Input (fed by the start), PlayerPrefs (a file), SystemInfo, Resources (blank assets), and
// the device-only calls (Handheld), which do nothing here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static partial class Time
	{
		static readonly Stopwatch sClock = Stopwatch.StartNew();
		static double sLastReal;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get { return realtimeSinceStartup; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		// as in Unity, the longest a frame counts for (Unity's default a third of a second)
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get { return Engine.FrameCount; } }
		public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }
		// Called by Engine at the start of each frame: the real time since the last frame, scaled.
		public static void BeginFrame()
		{
			double now = sClock.Elapsed.TotalSeconds;
			unscaledDeltaTime = (float)(now - sLastReal);
			sLastReal = now;
			deltaTime = Math.Min(unscaledDeltaTime, maximumDeltaTime) * timeScale;
			time += deltaTime;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static partial class Debug
	{
		// The start may listen to every line that the code logs.
		public static event Action<LogType, string> LogMessage;
		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine((type == LogType.Log ? "[log] " : "[" + type.ToString().ToLowerInvariant() + "] ") + text);
			LogMessage?.Invoke(type, text);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception e) { Write(LogType.Exception, e); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void Break() { }
		public static bool isDebugBuild { get { return true; } }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}
	public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static partial class Application
	{
		// Settings: where the save files and the shipped data live, and which device the game runs as.
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string streamingAssetsPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
				return string.IsNullOrEmpty(p) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : p;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }
		public static RuntimePlatform platform
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
				return !string.IsNullOrEmpty(p) && Enum.TryParse(p, out RuntimePlatform r) ? r : RuntimePlatform.Android;
			}
		}
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0"; } }
		public static string unityVersion { get { return "4.6.0"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string loadedLevelName { get { return Engine.LoadedSceneName; } }
		public static int loadedLevel { get { return Math.Max(0, Engine.SceneNames.FindIndex(n => string.Equals(n, Engine.LoadedSceneName, StringComparison.OrdinalIgnoreCase))); } }
		public static bool isLoadingLevel { get { return Engine.IsLoading; } }
		public static void LoadLevel(string name) { Engine.LoadScene(name); }
		public static void LoadLevel(int index) { Engine.LoadScene(Engine.SceneNames[index]); }
		public static AsyncOperation LoadLevelAsync(string name) { Engine.LoadScene(name); return new AsyncOperation { isDone = true }; }
		// The URLs that the game opened in a browser, in order.
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
		public static bool QuitRequested { get; private set; }
		public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
		public static void CaptureScreenshot(string file) { }
	}

	public static partial class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
	public static partial class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
	public static partial class QualitySettings { public static int vSyncCount { get; set; } public static int antiAliasing { get; set; } }

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Home = 278, Menu = 319, Mouse0 = 323, Mouse1 = 324 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public partial struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	// Input: what the start feeds in (keys held, mouse buttons and position); no touches.
	public static partial class Input
	{
		public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
		public static readonly HashSet<int> MouseDown = new HashSet<int>(), MouseHeld = new HashSet<int>(), MouseUp = new HashSet<int>();
		public static Vector3 mousePosition { get; set; }
		public static bool GetKey(KeyCode key) { return KeysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return KeysHeld.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int b) { return MouseHeld.Contains(b); }
		public static bool GetMouseButtonDown(int b) { return MouseDown.Contains(b); }
		public static bool GetMouseButtonUp(int b) { return MouseUp.Contains(b); }
		public static bool GetButtonDown(string name) { return false; }
		public static float GetAxis(string name) { return 0f; }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int i) { return touches[i]; }
		public static bool multiTouchEnabled { get; set; }
		public static bool anyKeyDown { get { return KeysHeld.Count > 0; } }
	}

	// PlayerPrefs: kept in a file under persistentDataPath, one key a line.
	public static partial class PlayerPrefs
	{
		static Dictionary<string, string> sValues;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (sValues != null) return sValues;
				sValues = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) sValues[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return sValues;
			}
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { return Values.TryGetValue(key, out string v) ? v : def; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key, int def = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : def; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static float GetFloat(string key, float def = 0f) { return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : def; }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
		}
		// Forget what was read, so a changed persistentDataPath is read afresh.
		public static void Reload() { sValues = null; }
	}

	public static partial class SystemInfo
	{
		// Stable for this machine and data folder: the save data is encrypted with it.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
				if (!string.IsNullOrEmpty(p)) return p;
				string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static int systemMemorySize { get { return 2048; } }
	}

	// Resources: no asset is here, so each path gives a blank asset of the asked type, the same one each time.
	public static partial class Resources
	{
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();
		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (sLoaded.TryGetValue(key, out Object o) && o) return o;
			o = Blank(path, type);
			sLoaded[key] = o;
			return o;
		}
		// The start may say what a prefab holds (its components, by path inside it); anything else stays blank.
		public static Action<string, GameObject> PrefabBuilder;
		internal static Object Blank(string path, Type type)
		{
			string name = Path.GetFileName(path ?? "");
			if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Engine.MakeAsset(name);
				PrefabBuilder?.Invoke(path, prefab);
				return typeof(Component).IsAssignableFrom(type) ? (Object)prefab.GetComponent(type) : prefab;
			}
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static Object[] LoadAll(string path, Type type) { return new Object[0]; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		public static void UnloadAsset(Object o) { }
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path), isDone = true }; }
	}
	public partial class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

	public partial class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; set; } = "";
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); } }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
	// Device-only: the activity indicator does nothing on this machine.
	public static partial class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
		public static void Vibrate() { }
	}

	public partial struct LayerMask
	{
		public int value;
		public static int NameToLayer(string name) { return 0; }
		public static int GetMask(params string[] names) { return 0; }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}
}

namespace UnityEngine.SceneManagement
{
	public partial struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool isLoaded { get { return true; } }
	}
	public enum LoadSceneMode { Single, Additive }
	public static partial class SceneManager
	{
		public static void LoadScene(string name) { Engine.LoadScene(name); }
		public static void LoadScene(string name, LoadSceneMode mode) { Engine.LoadScene(name); }
		public static void LoadScene(int index) { Engine.LoadScene(Engine.SceneNames[index]); }
		public static AsyncOperation LoadSceneAsync(string name) { Engine.LoadScene(name); return new AsyncOperation { isDone = true }; }
		public static Scene GetActiveScene() { return new Scene { name = Application.loadedLevelName, buildIndex = Application.loadedLevel }; }
	}
}
