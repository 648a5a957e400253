// Stand-in for the engine's Instantiate: clones a whole object tree with its components and their
// serialised fields (public and [SerializeField] ones, lists and arrays copied), references inside the
// tree pointing at the clones. The clone wakes as soon as it is placed, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	internal static class Cloner {

		internal static Object Instantiate(Object original, Transform parent, Vector3? position) {
			if ((object)original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) {
				Object copy = original.CloneShallow();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, map);
			foreach (var pair in map) {
				if (pair.Key is Component c && !(c is Transform)) {
					CopySerialized(c, pair.Value, map);
				}
			}
			clone.name = source.name + "(Clone)";
			// The position is set as the local position, and SetParent(parent, false) keeps it, so
			// under a parent the clone lands relative to that parent; Unity's Instantiate with a
			// position places the clone at that world position.
			if (position.HasValue) {
				clone.transform.localPosition = position.Value;
			}
			Place(clone, parent);
			return map[original];
		}

		// Puts a detached tree into the running scene, under the parent or as a root, and wakes it.
		internal static void Place(GameObject go, Transform parent) {
			foreach (GameObject g in World.Walk(go, false)) {
				g.inWorld = true;
				foreach (Component c in g.components) {
					EngineLoop.Register(c);
				}
			}
			if (parent != null) {
				go.transform.SetParent(parent, false);
			} else {
				World.roots.Add(go);
				EngineLoop.Refresh(go);
			}
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name, false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfValue = src.activeSelfValue;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localEulerAngles = src.transform.localEulerAngles;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) {
					continue;
				}
				var copy = (Component)Activator.CreateInstance(c.GetType());
				copy.Attach(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children) {
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.SetParent(go.transform, false);
			}
			return go;
		}

		internal static bool IsSerialized(FieldInfo f) {
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		static void CopySerialized(object src, object dst, Dictionary<Object, Object> map) {
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (IsSerialized(f)) {
						f.SetValue(dst, CopyValue(f.GetValue(src), map));
					}
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map) {
			if (value == null) {
				return null;
			}
			if (value is Object o) {
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string) {
				return value;
			}
			if (value is Delegate) {
				return null;
			}
			if (value is Array array) {
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList list && t.IsGenericType) {
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) {
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			if (t.IsSerializable) {
				object copy = Activator.CreateInstance(t, true);
				CopySerialized(value, copy, map);
				return copy;
			}
			return null;
		}
	}
}
