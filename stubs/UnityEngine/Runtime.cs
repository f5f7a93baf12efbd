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
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		// as in Unity, the longest a frame counts for (Unity's default a third of a second)
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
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
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception e) { Write(LogType.Exception, e); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}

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
		public static RuntimePlatform platform
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
				return !string.IsNullOrEmpty(p) && Enum.TryParse(p, out RuntimePlatform r) ? r : RuntimePlatform.Android;
			}
		}
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get { return Engine.LoadedSceneName; } }
		public static int loadedLevel { get { return Math.Max(0, Engine.SceneNames.FindIndex(n => string.Equals(n, Engine.LoadedSceneName, StringComparison.OrdinalIgnoreCase))); } }
		public static void LoadLevel(string name) { Engine.LoadScene(name); }
		// The URLs that the game opened in a browser, in order.
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
		public static bool QuitRequested { get; private set; }
		public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
	}

	public static partial class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
	public static partial class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
	public static partial class QualitySettings { public static int vSyncCount { get; set; } }

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Home = 278, Menu = 319, Mouse0 = 323, Mouse1 = 324 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public partial struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// Input: what the start feeds in (the mouse button lifted); no keys held, no touches.
	public static partial class Input
	{
		public static readonly HashSet<int> MouseUp = new HashSet<int>();
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetMouseButtonUp(int b) { return MouseUp.Contains(b); }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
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
		public static string GetString(string key, string def) { return Values.TryGetValue(key, out string v) ? v : def; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
		}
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
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
	}

	// Resources: no asset is here, so each path gives a blank asset of the asked type, the same one each time.
	public static partial class Resources
	{
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();
		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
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
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public partial class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; set; } = "";
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
	// Device-only: the activity indicator does nothing on this machine.
	public static partial class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public partial struct LayerMask
	{
		public static int NameToLayer(string name) { return 0; }
	}
}

// the namespace that a using line of the code names; nothing in it is called
namespace UnityEngine.SceneManagement
{
	public static partial class SceneManager { }
}
