// Stand-in for the game engine's services (UnityEngine): time, keys, logging, the application,
// PlayerPrefs (kept in a file named by PlayerPrefs.path, or in memory), scenes, analytics and the
// cross-platform joystick of the engine's standard assets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime => 1f / 30f;
		public static float time;
		public static int frameCount;
		public static float timeScale = 1;
	}

	public enum KeyCode { None, Escape, B, E, P, Q, W }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		/// <summary>The host presses a key: it is down for the next frame.</summary>
		public static void Press(KeyCode key) => keysDown.Add(key);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}

	public static class Debug
	{
		public static void Log(object message) => EngineLoop.output(message?.ToString());
		public static void LogError(object message) => EngineLoop.output("[error] " + message);
	}

	public static class Application
	{
		public static string version => "1.0";
		public static void OpenURL(string url) => EngineLoop.output("[url] " + url);
		public static void Quit()
		{
			EngineLoop.output("[quit]");
			EngineLoop.quitRequested = true;
		}
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }
	public static class Screen { public static int sleepTimeout; }

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		/// <summary>The file that keeps this phone's prefs; null keeps them in memory only.</summary>
		public static string path
		{
			get => file;
			set
			{
				file = value;
				values.Clear();
				if (file != null && File.Exists(file))
					foreach (var line in File.ReadAllLines(file))
						if (line.Split('\t') is var kv && kv.Length == 2) values[kv[0]] = kv[1];
			}
		}

		static void Set(string key, string value)
		{
			values[key] = value;
			if (file != null) File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + kv.Value));
		}

		static string Get(string key) => values.TryGetValue(key, out var v) ? v : null;
		public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key), out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) =>
			float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public string name; }

	public static class SceneManager
	{
		/// <summary>Takes effect at the end of the frame, as in the engine.</summary>
		public static void LoadScene(string sceneName) => EngineLoop.RequestScene(sceneName);
		public static Scene GetActiveScene() => new Scene { name = EngineLoop.activeScene };
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			EngineLoop.output("[event] " + customEventName + " " + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value)));
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>The host's virtual joystick sets the axes; they hold until set again.</summary>
		public static void SetAxis(string name, float value) => axes[name] = value;
		public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
	}
}
