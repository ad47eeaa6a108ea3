// Stand-in for the game engine's runtime services (UnityEngine: Application, Time, Input,
// PlayerPrefs, Resources, Screen, QualitySettings, Debug, Gizmos), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown
	}

	public enum KeyCode
	{
		Escape
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public sealed class AsyncOperation
	{
		internal bool m_isDone;
		public bool isDone { get { return m_isDone; } }
	}

	public static class Application
	{
		internal static SystemLanguage s_systemLanguage;

		public static int targetFrameRate;
		public static SystemLanguage systemLanguage { get { return s_systemLanguage; } }

		/// <summary>The build index of the scene loaded last.</summary>
		public static int loadedLevel { get { return Engine.s_buildOrder.IndexOf(Engine.LoadedScene); } }

		internal static void Reset()
		{
			s_systemLanguage = SystemLanguage.English;
			targetFrameRate = -1;
			QualitySettings.vSyncCount = 1;
		}

		public static void LoadLevel(string name) { Engine.LoadScene(name, false); }
		public static void LoadLevel(int index) { Engine.LoadScene(Engine.s_buildOrder[index], false); }
		public static void LoadLevelAdditive(string name) { Engine.LoadScene(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.LoadScene(name, true); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}

	public static class Screen
	{
		public static int width;
		public static int height;
		public static int sleepTimeout;

		internal static void Reset()
		{
			// The size is fixed by Reset; Unity reports the actual window or display size.
			width = 1280;
			height = 720;
			sleepTimeout = 0;
		}
	}

	public static class Time
	{
		static float s_time;
		static float s_deltaTime;

		public static float timeScale = 1f;
		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }

		internal static void Advance(float frameTime)
		{
			s_deltaTime = frameTime * timeScale;
			s_time += s_deltaTime;
		}

		internal static void Reset()
		{
			s_time = 0f;
			s_deltaTime = 0f;
			timeScale = 1f;
		}
	}

	/// <summary>What the host set for the current frame.</summary>
	public static class Input
	{
		internal static readonly HashSet<string> s_down = new HashSet<string>();
		internal static readonly HashSet<string> s_up = new HashSet<string>();
		internal static bool s_mouseDown;
		internal static Vector3 s_mousePosition;

		public static Vector3 mousePosition { get { return s_mousePosition; } }

		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }
		/// <summary>
		/// An unknown key name simply reads false here; Unity throws for a key name it does not
		/// know.
		/// </summary>
		public static bool GetKeyDown(string name) { return s_down.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key.ToString().ToLowerInvariant()); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_mouseDown; }

		/// <summary>"Fire1" is the left mouse button.</summary>
		public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && s_mouseDown; }

		internal static void Clear()
		{
			s_down.Clear();
			s_up.Clear();
			s_mouseDown = false;
		}
	}

	/// <summary>Typed values by key, kept in memory; Save writes them to the host's file.</summary>
	public static class PlayerPrefs
	{
		internal static string s_file;
		internal static readonly SortedDictionary<string, object> s_values = new SortedDictionary<string, object>();

		internal static void Use(string file)
		{
			s_file = file;
			s_values.Clear();
			if (file == null || !File.Exists(file))
				return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Uri.UnescapeDataString(parts[1]);
				if (parts[0] == "int")
					s_values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
				else if (parts[0] == "float")
					s_values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
				else
					s_values[key] = Uri.UnescapeDataString(parts[2]);
			}
		}

		public static void Save()
		{
			if (s_file == null)
				return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in s_values)
			{
				string key = Uri.EscapeDataString(pair.Key);
				if (pair.Value is int)
					lines.Add("int\t" + key + "\t" + ((int)pair.Value).ToString(CultureInfo.InvariantCulture));
				else if (pair.Value is float)
					lines.Add("float\t" + key + "\t" + ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture));
				else
					lines.Add("string\t" + key + "\t" + Uri.EscapeDataString((string)pair.Value));
			}
			File.WriteAllLines(s_file, lines);
		}

		public static bool HasKey(string key) { return s_values.ContainsKey(key); }
		public static void DeleteKey(string key) { s_values.Remove(key); }
		public static void DeleteAll() { s_values.Clear(); }

		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static void SetFloat(string key, float value) { s_values[key] = value; }
		public static void SetString(string key, string value) { s_values[key] = value; }

		/// <summary>A missing key, or one stored as another type, reads as the default.</summary>
		public static int GetInt(string key) { return Get(key, 0); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static string GetString(string key) { return Get(key, ""); }

		static T Get<T>(string key, T fallback)
		{
			object value;
			return s_values.TryGetValue(key, out value) && value is T ? (T)value : fallback;
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>Reads Resources/name.txt (or .csv) from beside the program.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string extension in new[] { ".txt", ".csv" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
				if (File.Exists(file) && systemTypeInstance == typeof(TextAsset))
					return new TextAsset { name = path, text = File.ReadAllText(file) };
			}
			return null;
		}

		/// <summary>
		/// Does nothing here; Unity frees assets that nothing references.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		/// <summary>Every object of the type, inactive ones and prefabs included.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.Find(type, true); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>Editor drawing: nothing is drawn outside the editor.</summary>
	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
