// Stand-in for the Unity engine (UnityEngine): the player's frame loop, time, screen, application,
// debug log, player preferences kept in a file, and resources read from files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// The host's handle on the player: runs one frame of Start, Update and OnGUI.
	public static class EngineLoop
	{
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		public static bool quitRequested;

		internal static void invoke(MonoBehaviour mb, string method)
		{
			string key = mb.GetType().FullName + "." + method;
			MethodInfo info;
			if (!s_methods.TryGetValue(key, out info))
			{
				for (Type t = mb.GetType(); t != null && info == null; t = t.BaseType)
				{
					info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				s_methods[key] = info;
			}
			if (info == null) return;
			try
			{
				info.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine("Exception in " + mb.GetType().Name + "." + method + ": " + e.InnerException);
			}
		}

		public static void Step()
		{
			Input.beginFrame();
			MonoBehaviour[] behaviours = MonoBehaviour.s_behaviours.ToArray();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb != null && !mb.m_bStarted)
				{
					mb.m_bStarted = true;
					// Start runs here for every new behaviour, enabled or not, unlike Unity, which
					// calls it only once the script is enabled.
					invoke(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours) if (mb != null && mb.enabled) invoke(mb, "Update");
			// OnGUI runs once a frame here; Unity calls it for each GUI event, often several times
			// a frame.
			foreach (MonoBehaviour mb in behaviours) if (mb != null && mb.enabled) invoke(mb, "OnGUI");
			Object.flushDestroyed();
			MonoBehaviour.s_behaviours.RemoveAll(mb => mb == null);
			Time.frameCount++;
			Time.time += Time.deltaTime;
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed here, unlike Unity, which measures each frame's time.
		/// </summary>
		public static float deltaTime = 1.0f / 30.0f;
		public static float time;
		public static int frameCount;
		/// <summary>
		/// Game time here, unlike Unity, whose real time keeps running between frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width = 768;
		public static int height = 1024;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isEditor = false;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>
		/// The working directory here, unlike Unity's player data folder.
		/// </summary>
		public static string dataPath { get { return Directory.GetCurrentDirectory(); } }

		public static void OpenURL(string url)
		{
			Console.WriteLine("open URL " + url);
		}

		public static void Quit()
		{
			// Only sets a flag; the host stops after the frame in which it was set.
			EngineLoop.quitRequested = true;
		}

		public static void CaptureScreenshot(string path)
		{
			Console.WriteLine("screenshot " + path);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	/// Kept in playerprefs.txt in the working directory, one "key<TAB>type<TAB>value" a line.
	public static class PlayerPrefs
	{
		const string c_strFile = "playerprefs.txt";
		static Dictionary<string, object> s_values;
		static string s_dir;

		/// Read again when the working directory changes, so the file there is the one in use.
		static Dictionary<string, object> values
		{
			get
			{
				if (s_values != null && s_dir == Directory.GetCurrentDirectory()) return s_values;
				s_dir = Directory.GetCurrentDirectory();
				s_values = new Dictionary<string, object>();
				if (!File.Exists(c_strFile)) return s_values;
				foreach (string line in File.ReadAllLines(c_strFile))
				{
					string[] parts = line.Split('\t');
					if (parts.Length < 3) continue;
					string raw = Uri.UnescapeDataString(parts[2]);
					if (parts[1] == "i") s_values[parts[0]] = int.Parse(raw);
					else if (parts[1] == "f") s_values[parts[0]] = float.Parse(raw, System.Globalization.CultureInfo.InvariantCulture);
					else s_values[parts[0]] = raw;
				}
				return s_values;
			}
		}

		static void set(string key, object value)
		{
			values[key] = value;
			// Each set writes the whole file here; Unity keeps changes in memory until Save or
			// quit.
			Save();
		}

		static T get<T>(string key, T defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void SetInt(string key, int value) { set(key, value); }
		public static void SetFloat(string key, float value) { set(key, value); }
		public static void SetString(string key, string value) { set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return get(key, defaultValue); }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string raw = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
				lines.Add(kv.Key + "\t" + type + "\t" + Uri.EscapeDataString(raw));
			}
			File.WriteAllLines(c_strFile, lines);
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	/// Reads Resources/ beside the program: Load(path) finds path.* and makes a blank instance of
	/// the asked type named after the file; a TextAsset holds the file's text, a .prefab is a blank
	/// object with a MeshFilter and MeshRenderer.
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		static string root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string findFile(string path)
		{
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(file) == name) return file;
			}
			return null;
		}

		static Object loadFile(string file, Type type)
		{
			string key = file + "|" + type.FullName;
			Object asset;
			if (s_cache.TryGetValue(key, out asset)) return asset;
			string name = Path.GetFileNameWithoutExtension(file);
			if (type == typeof(TextAsset) || (type == typeof(Object) && file.EndsWith(".xml")))
			{
				asset = new TextAsset { text = File.ReadAllText(file) };
			}
			else if (type == typeof(GameObject) || type == typeof(Object))
			{
				GameObject go = new GameObject(name, true);
				go.AddComponent<MeshFilter>();
				go.AddComponent<MeshRenderer>();
				asset = go;
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				asset = new GameObject(name, true).AddComponent(type);
			}
			else
			{
				asset = (Object)Activator.CreateInstance(type, true);
			}
			asset.name = name;
			s_cache[key] = asset;
			return asset;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type)
		{
			string file = findFile(path);
			return file == null ? null : loadFile(file, type);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(root, path);
			if (!Directory.Exists(dir)) return new T[0];
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			List<T> assets = new List<T>();
			foreach (string file in files) assets.Add((T)loadFile(file, typeof(T)));
			return assets.ToArray();
		}
	}
}
