// Stand-in for the Unity engine's player loop, run headless by a host program (the player): the life
// cycle called by name on the most derived type (Awake, OnEnable, Start, Update, OnGUI, OnDisable,
// OnDestroy, OnApplicationPause), coroutines, deferred Destroy and scene loads, at a fixed step a frame.
// An exception thrown from a script is logged and the frame goes on, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

	public static class EngineLoop {
		public const float FrameTime = 1.0f / 30.0f;

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<KeyValuePair<Action, float>> later = new List<KeyValuePair<Action, float>>();
		static string pendingScene;

		// Set by the host: lays out the objects of the named scene.
		public static Action<string> SceneLoader;
		public static bool QuitRequested { get; internal set; }
		public static string ActiveSceneName { get; private set; }

		// Host settings: where Resources/ lies, where the device keeps its data, the device's language,
		// platform and screen, and the random seed.
		public static void Configure(string resourcesRoot, string dataPath, SystemLanguage language,
				RuntimePlatform platform, int screenWidth, int screenHeight, int seed) {
			Resources.root = resourcesRoot;
			Application.dataPathValue = dataPath;
			Application.languageValue = language;
			Application.platformValue = platform;
			Screen.width = screenWidth;
			Screen.height = screenHeight;
			Random.Seed(seed);
			PlayerPrefs.Reload();
		}

		public static IEnumerable<GameObject> Roots {
			get { return World.roots.ToArray(); }
		}

		public static void LoadScene(string sceneName) {
			ActiveSceneName = sceneName;
			SceneLoader(sceneName);
		}

		// Builds the objects a view file describes into the running scene; they wake as they appear.
		public static List<GameObject> LayOut(string file) {
			return ViewReader.LayOut(file);
		}

		// Runs an action of a service stand-in (a store, an ad network) on a later frame.
		internal static void Later(float delay, Action action) {
			later.Add(new KeyValuePair<Action, float>(action, Time.time + delay));
		}

		internal static void RequestScene(string sceneName) {
			pendingScene = sceneName;
		}

		//--------------------------------------------------------------------------
		// One frame
		//--------------------------------------------------------------------------
		public static void Frame() {
			Time.Advance(FrameTime);
			GUI.BeginFrame();
			foreach (var item in later.ToArray()) {
				if (item.Value <= Time.time) {
					later.Remove(item);
					item.Key();
				}
			}

			// Start, before the first Update of each script; scripts made by a Start start too.
			for (int pass = 0; pass < 10; pass++) {
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray()) {
					if (mb.live && !mb.started && !mb.destroyed) {
						mb.started = true;
						any = true;
						Call(mb, "Start", null);
					}
				}
				if (!any) {
					break;
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.live && mb.started && !mb.destroyed) {
					Call(mb, "Update", null);
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (!mb.destroyed) {
					StepCoroutines(mb);
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.live && mb.started && !mb.destroyed) {
					Call(mb, "LateUpdate", null);
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.live && mb.started && !mb.destroyed) {
					Call(mb, "OnGUI", null);
				}
			}
			GUI.EndFrame();
			EndOfFrame();
			Input.EndFrame();
		}

		static void EndOfFrame() {
			foreach (var item in destroyQueue.ToArray()) {
				if (item.Value <= Time.time) {
					destroyQueue.Remove(item);
					DestroyNow(item.Key);
				}
			}
			if (pendingScene != null) {
				string sceneName = pendingScene;
				pendingScene = null;
				foreach (GameObject root in World.roots.ToArray()) {
					if (!root.dontDestroyOnLoad) {
						DestroyNow(root);
					}
				}
				destroyQueue.RemoveAll(item => item.Key.destroyed);
				LoadScene(sceneName);
			}
		}

		// The device sends the application to the background (true) or back (false).
		public static void Pause(bool paused) {
			Broadcast("OnApplicationPause", paused);
		}

		// The device closes the application.
		public static void Quit() {
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void Broadcast(string method, object arg) {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.live && !mb.destroyed) {
					Call(mb, method, arg);
				}
			}
		}

		//--------------------------------------------------------------------------
		// Life cycle
		//--------------------------------------------------------------------------
		internal static void Register(Component c) {
			if (c is MonoBehaviour mb && !behaviours.Contains(mb)) {
				behaviours.Add(mb);
			}
		}

		// Brings every script under the object in step with its active and enabled state.
		internal static void Refresh(GameObject go) {
			if (!go.inWorld || go.destroyed) {
				return;
			}
			foreach (GameObject g in World.Walk(go, false)) {
				foreach (Component c in g.components.ToArray()) {
					if (!(c is MonoBehaviour mb) || mb.destroyed) {
						continue;
					}
					if (g.activeInHierarchy && !mb.awoken) {
						mb.awoken = true;
						Call(mb, "Awake", null);
					}
					bool shouldLive = g.activeInHierarchy && mb.enabled && !mb.destroyed;
					if (shouldLive && !mb.live) {
						mb.live = true;
						Call(mb, "OnEnable", null);
					} else if (!shouldLive && mb.live) {
						mb.live = false;
						Call(mb, "OnDisable", null);
					}
					if (!g.activeInHierarchy) {
						mb.StopAllCoroutines();
					}
				}
			}
		}

		// Calls a script's method by name (private or not, most derived first). False if it has none.
		internal static bool Call(MonoBehaviour mb, string name, object arg) {
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) {
				return false;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) {
				Type pt = ps[0].ParameterType;
				object a = arg;
				if (a == null && pt.IsValueType) {
					a = Activator.CreateInstance(pt);
				} else if (a != null && !pt.IsInstanceOfType(a) && a is IConvertible) {
					a = Convert.ChangeType(a, pt);
				}
				args = new object[] { a };
			} else if (ps.Length > 1) {
				return false;
			}
			try {
				object result = m.Invoke(mb, args);
				if (result is IEnumerator routine) {
					StartCoroutine(mb, routine, name);
				}
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		internal static MethodInfo FindMethod(Type type, string name) {
			string key = type.FullName + "::" + name;
			if (methods.TryGetValue(key, out MethodInfo found)) {
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod) {
						found = m;
						break;
					}
				}
				if (found != null) {
					break;
				}
			}
			methods[key] = found;
			return found;
		}

		//--------------------------------------------------------------------------
		// Coroutines
		//--------------------------------------------------------------------------
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName) {
			if (!mb.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { routine = routine, methodName = methodName, owner = mb };
			Step(c);
			if (!c.done) {
				mb.coroutines.Add(c);
			}
			return c;
		}

		static void StepCoroutines(MonoBehaviour mb) {
			foreach (Coroutine c in mb.coroutines.ToArray()) {
				if (c.done) {
					continue;
				}
				if (c.waiting is Coroutine nested && !nested.done) {
					continue;
				}
				if (c.waiting is WaitForSeconds && Time.time + 0.0001f < c.resumeTime) {
					continue;
				}
				if (c.lastFrame == Time.frameCount) {
					continue;
				}
				Step(c);
			}
			mb.coroutines.RemoveAll(c => c.done);
		}

		static void Step(Coroutine c) {
			c.lastFrame = Time.frameCount;
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more) {
				c.done = true;
				return;
			}
			c.waiting = c.routine.Current;
			if (c.waiting is WaitForSeconds w) {
				c.resumeTime = Time.time + w.seconds;
			}
		}

		//--------------------------------------------------------------------------
		// Destroy
		//--------------------------------------------------------------------------
		internal static void QueueDestroy(Object obj, float delay) {
			if ((object)obj == null || obj.destroyed) {
				return;
			}
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj) {
			if ((object)obj == null || obj.destroyed) {
				return;
			}
			if (obj is GameObject go) {
				foreach (GameObject g in World.Walk(go, false)) {
					foreach (Component c in g.components.ToArray()) {
						Retire(c);
					}
				}
				foreach (GameObject g in World.Walk(go, false)) {
					g.destroyed = true;
				}
				Transform parent = go.transform.parent;
				if (parent != null) {
					parent.children.Remove(go.transform);
				} else {
					World.roots.Remove(go);
				}
			} else if (obj is Component comp && !(comp is Transform)) {
				Retire(comp);
				comp.gameObject.components.Remove(comp);
			} else {
				obj.destroyed = true;
			}
		}

		static void Retire(Component c) {
			if (c.destroyed) {
				return;
			}
			if (c is MonoBehaviour mb) {
				if (mb.live) {
					mb.live = false;
					Call(mb, "OnDisable", null);
				}
				if (mb.awoken) {
					Call(mb, "OnDestroy", null);
				}
				mb.StopAllCoroutines();
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}
	}
}
