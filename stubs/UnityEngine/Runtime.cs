// Stand-in for the engine's runtime services: Resources (files under Resources/), PlayerPrefs (a file
// under persistentDataPath), Application, Screen, Time, Input (fed by the host), Debug (printed),
// Random and SceneManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public static class Resources {
		internal static string root = "Resources";
		static readonly Dictionary<string, List<Object>> cache = new Dictionary<string, List<Object>>();

		static List<Object> Read(string path) {
			if (!cache.TryGetValue(path, out List<Object> objects)) {
				string file = Path.Combine(root, path + ".json");
				objects = File.Exists(file) ? ViewReader.ReadResource(file, Path.GetFileName(path)) : new List<Object>();
				cache[path] = objects;
			}
			return objects;
		}

		// The engine hands back the same asset each time; a view comes back as its template.
		public static Object Load(string path) {
			return Load(path, typeof(Object));
		}
		public static Object Load(string path, Type type) {
			return Read(path).Find(o => type.IsInstanceOfType(o));
		}
		public static T Load<T>(string path) where T : Object {
			return (T)Load(path, typeof(T));
		}
		public static T[] LoadAll<T>(string path) where T : Object {
			var result = new List<T>();
			string dir = Path.Combine(root, path);
			if (Directory.Exists(dir)) {
				foreach (string file in Directory.GetFiles(dir, "*.json")) {
					result.AddRange(Array.ConvertAll(LoadAll<T>(path + "/" + Path.GetFileNameWithoutExtension(file)), x => x));
				}
			} else {
				foreach (Object o in Read(path)) {
					if (o is T t) {
						result.Add(t);
					}
				}
			}
			return result.ToArray();
		}
	}

	public class PlayerPrefsException : Exception {
		public PlayerPrefsException(string message) : base(message) { }
	}

	public static class PlayerPrefs {
		static Dictionary<string, JsonElement> values;

		static string File {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}
		static Dictionary<string, JsonElement> Values {
			get {
				if (values == null) {
					bool saved = System.IO.File.Exists(File);
					Debug.Log("[prefs] " + (saved ? "read " : "none yet at ") + File);
					values = saved
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}
		internal static void Reload() {
			values = null;
		}

		public static bool HasKey(string key) {
			return Values.ContainsKey(key);
		}
		public static void SetString(string key, string value) {
			Values[key] = JsonSerializer.SerializeToElement(value);
		}
		public static string GetString(string key, string defaultValue = "") {
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static void SetFloat(string key, float value) {
			Values[key] = JsonSerializer.SerializeToElement(value);
		}
		public static float GetFloat(string key, float defaultValue = 0.0f) {
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
		}
		public static void DeleteAll() {
			Values.Clear();
		}
		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public enum SystemLanguage { English, Japanese, Unknown }

	public static class Application {
		internal static string dataPathValue = "data";
		internal static SystemLanguage languageValue = SystemLanguage.Japanese;
		internal static RuntimePlatform platformValue = RuntimePlatform.Android;

		public static string persistentDataPath {
			get { return dataPathValue; }
		}
		public static SystemLanguage systemLanguage {
			get { return languageValue; }
		}
		public static RuntimePlatform platform {
			get { return platformValue; }
		}
		public static bool isPlaying {
			get { return true; }
		}
		/// <summary>
		/// Always this fixed text in this stub, whereas Unity reports the identifier set for the
		/// built project.
		/// </summary>
		public static string bundleIdentifier {
			get { return "com.Company.ProductName"; }
		}
		public static void Quit() {
			Debug.Log("Application.Quit");
			EngineLoop.QuitRequested = true;
		}
		// No renderer stands behind this engine, so nothing is drawn into the file; the request is logged.
		public static void CaptureScreenshot(string filename) {
			Debug.Log("CaptureScreenshot " + filename + " (no renderer)");
		}
	}

	public static class Screen {
		public static int width = 720;
		public static int height = 1280;
		public static bool fullScreen = true;
	}

	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Gives the summed game time from Advance, whereas Unity's value is real time since start
		/// and is not scaled by timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
		public static float timeScale = 1.0f;
		public static int frameCount { get; private set; }

		/// <summary>
		/// The step is taken as is and timeScale is never applied, whereas Unity scales deltaTime
		/// and time by timeScale, so setting it to zero does not pause anything here.
		/// </summary>
		internal static void Advance(float step) {
			frameCount++;
			deltaTime = step;
			time += step;
		}
	}

	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow, Menu }

	// The host (the player) holds keys and the touch for the frames it runs.
	public static class Input {
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool touching, wasTouching;

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKey(KeyCode key) {
			return keys.Contains(key);
		}
		// A key is held for one frame, so it goes down on that frame.
		public static bool GetKeyDown(KeyCode key) {
			return keys.Contains(key);
		}
		public static bool GetMouseButton(int button) {
			return button == 0 && touching;
		}
		public static bool GetMouseButtonDown(int button) {
			return button == 0 && touching && !wasTouching;
		}
		public static bool GetMouseButtonUp(int button) {
			return button == 0 && !touching && wasTouching;
		}

		public static void HoldKey(KeyCode key) {
			keys.Add(key);
		}
		public static void Touch(bool down, Vector3 screenPosition) {
			touching = down;
			mousePosition = screenPosition;
		}
		internal static void EndFrame() {
			keys.Clear();
			wasTouching = touching;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine("[log] " + message);
		}
		public static void LogError(object message) {
			Console.WriteLine("[error] " + message);
		}
		public static void LogException(Exception e) {
			Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		internal static void Seed(int seed) {
			random = seed == 0 ? new System.Random() : new System.Random(seed);
		}
		public static float value {
			get { return (float)random.NextDouble(); }
		}
		// The int version leaves out the maximum; the float version takes both ends.
		public static int Range(int min, int max) {
			return max <= min ? min : random.Next(min, max);
		}
		public static float Range(float min, float max) {
			return min + (max - min) * value;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// The scene changes at the end of the frame: everything but DontDestroyOnLoad objects goes.
		public static void LoadScene(string sceneName) {
			EngineLoop.RequestScene(sceneName);
		}
	}
}
