// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour and ScriptableObject, kept as a headless object tree. The life cycle (Awake, OnEnable,
// Start, Update, OnDisable, OnDestroy), coroutines and messages are run by EngineLoop (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;
		string m_name = string.Empty;

		public virtual string name {
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Comes from the runtime's identity hash, which two live objects can share, while Unity
		/// gives each live object its own instance ID.
		/// </summary>
		public int GetInstanceID() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		// A destroyed object compares equal to null, as in the engine.
		static bool IsNull(Object o) {
			return (object)o == null || o.destroyed;
		}
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) {
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}
		public static implicit operator bool(Object o) {
			return !IsNull(o);
		}
		public override bool Equals(object o) {
			if (o == null) {
				return destroyed;
			}
			return ReferenceEquals(this, o);
		}
		public override int GetHashCode() {
			return GetInstanceID();
		}
		public override string ToString() {
			return name + " (" + GetType().Name + ")";
		}

		public static Object Instantiate(Object original) {
			return Cloner.Instantiate(original, null, null);
		}
		/// <summary>
		/// The rotation is dropped and only the position reaches the clone, whereas Unity also sets
		/// the clone's rotation from this argument.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Instantiate(original, null, position);
		}
		public static T Instantiate<T>(T original) where T : Object {
			return (T)Cloner.Instantiate(original, null, null);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Cloner.Instantiate(original, null, position);
		}

		internal Object CloneShallow() {
			var copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		// Destroy is carried out at the end of the frame (or after the delay).
		public static void Destroy(Object obj, float t = 0.0f) {
			EngineLoop.QueueDestroy(obj, t);
		}
		public static void DestroyObject(Object obj, float t = 0.0f) {
			Destroy(obj, t);
		}
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) {
				go.transform.root.gameObject.dontDestroyOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in World.AllActive()) {
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c) && !c.destroyed) {
						return c;
					}
				}
			}
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}
	}

	public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		/// <summary>
		/// The type is thrown away, so AddComponent here adds no required component, unlike Unity,
		/// which adds the listed component first when it is missing.
		/// </summary>
		public RequireComponent(Type type) { }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool inWorld;				// false for the templates Resources.Load returns
		internal bool dontDestroyOnLoad;
		Transform m_transform;

		/// <summary>
		/// Any string can be set here, while Unity throws when a tag is not defined in its tag
		/// list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inWorld) {
			this.name = name;
			this.inWorld = inWorld;
			m_transform = new Transform();
			m_transform.Attach(this);
			components.Add(m_transform);
			if (inWorld) {
				World.roots.Add(this);
			}
		}

		public Transform transform {
			get { return m_transform; }
		}
		public GameObject gameObject {
			get { return this; }
		}
		public bool activeSelf {
			get { return activeSelfValue; }
		}
		public bool activeInHierarchy {
			get {
				if (!inWorld || destroyed || !activeSelfValue) {
					return false;
				}
				Transform p = m_transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public void SetActive(bool value) {
			if (activeSelfValue == value) {
				return;
			}
			activeSelfValue = value;
			EngineLoop.Refresh(this);
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T t && !c.destroyed) {
					return t;
				}
			}
			return default(T);
		}
		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			return null;
		}
		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in components) {
				if (c is T t && !c.destroyed) {
					list.Add(t);
				}
			}
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() {
			if (activeInHierarchy || !inWorld) {
				T mine = GetComponent<T>();
				if (mine != null) {
					return mine;
				}
			}
			foreach (Transform child in m_transform) {
				if (!child.gameObject.activeSelfValue) {
					continue;
				}
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) {
					return found;
				}
			}
			return default(T);
		}
		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}
		public Component AddComponent(Type type) {
			var c = (Component)Activator.CreateInstance(type);
			c.Attach(this);
			components.Add(c);
			if (inWorld) {
				EngineLoop.Register(c);
				EngineLoop.Refresh(this);
			}
			return c;
		}

		public void SendMessage(string methodName) {
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}
		public void SendMessage(string methodName, object value) {
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour mb && !c.destroyed && EngineLoop.Call(mb, methodName, value)) {
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
			}
		}

		/// <summary>
		/// Compares the whole name only, whereas Unity's Find also takes a path with slashes and
		/// walks down the hierarchy by it.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in World.AllActive()) {
				if (go.name == name) {
					return go;
				}
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			var list = new List<GameObject>();
			foreach (GameObject go in World.AllActive()) {
				if (go.tag == tag) {
					list.Add(go);
				}
			}
			return list.ToArray();
		}
	}

	public class Component : Object {
		GameObject m_gameObject;

		internal virtual void Attach(GameObject go) {
			m_gameObject = go;
		}
		public GameObject gameObject {
			get { return m_gameObject; }
		}
		public Transform transform {
			get { return m_gameObject.transform; }
		}
		public override string name {
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}
		public string tag {
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}
		public T GetComponent<T>() {
			return m_gameObject.GetComponent<T>();
		}
		public Component GetComponent(Type type) {
			return m_gameObject.GetComponent(type);
		}
		public T[] GetComponents<T>() {
			return m_gameObject.GetComponents<T>();
		}
		public T GetComponentInChildren<T>() {
			return m_gameObject.GetComponentInChildren<T>();
		}
		public void SendMessage(string methodName, object value = null) {
			m_gameObject.SendMessage(methodName, value);
		}
	}

	public class Behaviour : Component {
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled != value) {
					m_Enabled = value;
					if (gameObject != null) {
						EngineLoop.Refresh(gameObject);
					}
				}
			}
		}
	}

	public class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal string methodName;
		internal MonoBehaviour owner;
		internal object waiting;		// null, a WaitForSeconds or a nested Coroutine
		internal float resumeTime;
		internal int lastFrame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
		internal bool live;			// OnEnable called and OnDisable not yet
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(string methodName) {
			return StartCoroutine(methodName, null);
		}
		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			var routine = (IEnumerator)m.Invoke(this, args);
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}
		public Coroutine StartCoroutine(IEnumerator routine) {
			return EngineLoop.StartCoroutine(this, routine, null);
		}
		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in coroutines) {
				if (c.methodName == methodName) {
					c.done = true;
				}
			}
		}
		public void StopCoroutine(Coroutine routine) {
			if (routine != null) {
				routine.done = true;
			}
		}
		public void StopAllCoroutines() {
			foreach (Coroutine c in coroutines) {
				c.done = true;
			}
		}
	}

	public class ScriptableObject : Object { }

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	// The objects in the running scene(s): each root object, in the order it appeared.
	internal static class World {
		internal static readonly List<GameObject> roots = new List<GameObject>();

		internal static IEnumerable<GameObject> All(bool activeOnly) {
			foreach (GameObject root in roots.ToArray()) {
				foreach (GameObject go in Walk(root, activeOnly)) {
					yield return go;
				}
			}
		}
		internal static IEnumerable<GameObject> AllActive() {
			return All(true);
		}
		internal static IEnumerable<GameObject> Walk(GameObject go, bool activeOnly) {
			if (go.destroyed || (activeOnly && !go.activeSelf)) {
				yield break;
			}
			yield return go;
			foreach (Transform child in go.transform.children.ToArray()) {
				foreach (GameObject c in Walk(child.gameObject, activeOnly)) {
					yield return c;
				}
			}
		}
	}
}
