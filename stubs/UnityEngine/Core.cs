// Stands in for the engine's core services: Time (fixed step set by Engine), Debug (log to the console),
// Application, SystemInfo, Screen, Input, PlayerPrefs (in memory), and their enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float unscaledTime;
		public static float unscaledDeltaTime;
		public static float realtimeSinceStartup;
		public static float timeSinceLevelLoad;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.333333343f;
		public static int frameCount;

		/// <summary>
		/// Gives deltaTime unchanged, without the smoothing over recent frames that Unity's
		/// smoothDeltaTime applies.
		/// </summary>
		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			timeSinceLevelLoad = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		/// <summary>
		/// Listeners receive an empty stack trace, whereas Unity passes them the stack trace of the
		/// logging call.
		/// </summary>
		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Application.Report(text, "", type);
			if (Application.consoleLog)
				Console.Error.WriteLine("[" + type + "] " + text);
		}

		public static void Log(object message) { Write(LogType.Log, message); }

		public static void LogWarning(object message) { Write(LogType.Warning, message); }

		public static void LogError(object message) { Write(LogType.Error, message); }

		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
	}

	public enum RuntimePlatform
	{
		LinuxPlayer = 13,
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		Indonesian = 20,
		Japanese = 22,
		Korean = 23,
		Thai = 36,
		ChineseSimplified = 40,
		ChineseTraditional = 41
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		internal static bool consoleLog = Environment.GetEnvironmentVariable("GAME_LOG") != "0";
		static string dataFolder;
		public static int targetFrameRate = -1;
		public static SystemLanguage systemLanguage = SystemLanguage.Korean;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version = "1.0.0";
		public static string identifier = "com.game.app";
		public static string lastOpenedURL;
		public static bool isQuitting;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		/// <summary>
		/// Uses GAME_DATA_PATH, or else a game-data folder under the system temp path, created on
		/// first read, instead of Unity's per-platform application folder.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataFolder == null)
				{
					string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					if (string.IsNullOrEmpty(path))
						path = Path.Combine(Path.GetTempPath(), "game-data");
					Directory.CreateDirectory(path);
					dataFolder = path;
				}
				return dataFolder;
			}
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		internal static void Reset()
		{
			targetFrameRate = -1;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			lastOpenedURL = null;
			isQuitting = false;
		}

		internal static void Report(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null)
				logMessageReceived(condition, stackTrace, type);
		}

		/// <summary>
		/// Only records the URL in lastOpenedURL; Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
		}

		/// <summary>
		/// Only sets isQuitting; Unity closes the player.
		/// </summary>
		public static void Quit()
		{
			isQuitting = true;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The device's own id: env GAME_DEVICE_ID, else one made for this process, as each device has its own.
		/// </summary>
		public static readonly string deviceUniqueIdentifier = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DEVICE_ID"))
			? Guid.NewGuid().ToString("N") : Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static int sleepTimeout = SleepTimeout.SystemSetting;

		internal static void Reset()
		{
			width = 1080;
			height = 1920;
			sleepTimeout = SleepTimeout.SystemSetting;
		}

		/// <summary>
		/// The fullscreen argument is ignored; Unity switches full-screen mode with it.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static List<Touch> touches = new List<Touch>();
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		public static bool[] mouseButtons = new bool[3];
		public static bool[] mouseButtonsDown = new bool[3];

		public static int touchCount
		{
			get { return touches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		static Queue<Touch[]> script = new Queue<Touch[]>();
		static bool scripted;

		// A tap at a screen point as the next frames see it: a touch that begins, then ends (stand-in only).
		public static void Touch(float x, float y)
		{
			Touch t = new Touch();
			t.position = new Vector2(x, y);
			t.phase = TouchPhase.Began;
			script.Enqueue(new Touch[] { t });
			t.phase = TouchPhase.Ended;
			script.Enqueue(new Touch[] { t });
		}

		internal static void BeginFrame()
		{
			if (script.Count == 0)
			{
				if (scripted)
					touches.Clear();
				scripted = false;
				return;
			}
			scripted = true;
			touches = new List<Touch>(script.Dequeue());
			foreach (Touch t in touches)
			{
				mousePosition = new Vector3(t.position.x, t.position.y, 0f);
				mouseButtonsDown[0] = t.phase == TouchPhase.Began;
				mouseButtons[0] = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
			}
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			keysUp.Clear();
			mouseButtonsDown = new bool[3];
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetMouseButton(int button) { return mouseButtons[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseButtonsDown[button]; }

		internal static void Reset()
		{
			mousePosition = Vector3.zero;
			script.Clear();
			touches.Clear();
			keysDown.Clear();
			keysUp.Clear();
			mouseButtons = new bool[3];
			mouseButtonsDown = new bool[3];
		}
	}

	public enum KeyCode
	{
		Escape = 27,
		P = 112,
		S = 115
	}

	/// <summary>
	/// Only DeleteAll exists here, and it empties a map kept in memory; Unity's PlayerPrefs stores
	/// values that last between runs.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();

		public static void DeleteAll() { values.Clear(); }
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}
}
