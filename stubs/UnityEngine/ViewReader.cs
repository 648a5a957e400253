// Reads the plain view files that stand in for Unity's prefabs, scenes and assets (JSON).
//
// A view is an object tree: {"name", "tag", "layer", "active", "pos", "scale", "rot", "components",
// "children"}; each component is {"type": TypeName, field or property: value, ...}. An asset (a
// ScriptableObject, texture, sprite, clip) is {"type": TypeName, ...fields}; a file holding an array
// holds several assets. A scene file is {"objects": [view, ...]}.
// Values: numbers, strings, booleans, enums by name, [x, y(, z)] vectors, [r, g, b, a] or "#RRGGBB"
// colours, [x, y, w, h] rects, arrays and lists, nested objects for serialisable classes and inline
// assets, "@path/to/child:Type" for an object or component of the same view ("@" is its root; in a
// scene the path starts with a root's name) and "res:Path" for another resource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

	internal static class ViewReader {
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		class Context {
			public GameObject root;			// a view's root, or null in a scene
			public List<GameObject> roots;	// a scene's roots
			public readonly List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();
		}

		static JsonDocument Parse(string file) {
			var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			return JsonDocument.Parse(File.ReadAllText(file), options);
		}

		// A resource file: a view (kept as a template that never wakes), or one or more assets.
		internal static List<Object> ReadResource(string file, string name) {
			var result = new List<Object>();
			using (JsonDocument doc = Parse(file)) {
				JsonElement e = doc.RootElement;
				if (e.ValueKind == JsonValueKind.Array) {
					foreach (JsonElement item in e.EnumerateArray()) {
						result.Add(ReadAsset(item, typeof(Object), name));
					}
				} else if (TypeName(e) != null) {
					result.Add(ReadAsset(e, typeof(Object), name));
				} else {
					var ctx = new Context();
					ctx.root = Build(e, ctx, name);
					Fill(ctx);
					result.Add(ctx.root);
				}
			}
			return result;
		}

		// A scene: every root object is placed in the running scene and wakes.
		internal static List<GameObject> LayOut(string file) {
			var ctx = new Context { roots = new List<GameObject>() };
			using (JsonDocument doc = Parse(file)) {
				JsonElement e = doc.RootElement;
				IEnumerable<JsonElement> objects = e.TryGetProperty("objects", out JsonElement list) ? list.EnumerateArray() : new[] { e };
				foreach (JsonElement o in objects) {
					ctx.roots.Add(Build(o, ctx, null));
				}
				Fill(ctx);
			}
			foreach (GameObject go in ctx.roots) {
				Cloner.Place(go, null);
			}
			return ctx.roots;
		}

		static GameObject Build(JsonElement e, Context ctx, string defaultName) {
			var go = new GameObject(Str(e, "name") ?? defaultName ?? "GameObject", false);
			go.tag = Str(e, "tag") ?? go.tag;
			if (e.TryGetProperty("layer", out JsonElement layer)) {
				go.layer = layer.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(layer.GetString()) : layer.GetInt32();
			}
			if (e.TryGetProperty("active", out JsonElement active)) {
				go.activeSelfValue = active.GetBoolean();
			}
			if (e.TryGetProperty("pos", out JsonElement pos)) {
				go.transform.localPosition = (Vector3)Convert(pos, typeof(Vector3), ctx);
			}
			if (e.TryGetProperty("scale", out JsonElement scale)) {
				go.transform.localScale = (Vector3)Convert(scale, typeof(Vector3), ctx);
			}
			if (e.TryGetProperty("rot", out JsonElement rot)) {
				go.transform.localEulerAngles = (Vector3)Convert(rot, typeof(Vector3), ctx);
			}
			if (e.TryGetProperty("components", out JsonElement comps)) {
				foreach (JsonElement c in comps.EnumerateArray()) {
					Type t = FindType(c.GetProperty("type").GetString());
					var comp = (Component)Activator.CreateInstance(t);
					comp.Attach(go);
					go.components.Add(comp);
					ctx.pending.Add(new KeyValuePair<object, JsonElement>(comp, c.Clone()));
				}
			}
			if (e.TryGetProperty("children", out JsonElement children)) {
				foreach (JsonElement c in children.EnumerateArray()) {
					Build(c, ctx, null).transform.SetParent(go.transform, false);
				}
			}
			return go;
		}

		// Fields are filled once every object of the view exists, so references may point forward.
		static void Fill(Context ctx) {
			foreach (var item in ctx.pending) {
				Populate(item.Key, item.Value, ctx);
			}
		}

		static Object ReadAsset(JsonElement e, Type type, string name) {
			if (TypeName(e) != null) {
				type = FindType(TypeName(e));
			}
			var asset = (Object)Activator.CreateInstance(type);
			asset.name = name ?? string.Empty;
			Populate(asset, e, new Context());
			return asset;
		}

		/// <summary>
		/// Any field, public or not, and any writable property named in the data is written.
		/// Unity's serializer fills only public or [SerializeField] fields and never properties.
		/// </summary>
		static void Populate(object target, JsonElement e, Context ctx) {
			foreach (JsonProperty p in e.EnumerateObject()) {
				if (p.Name == "type" && p.Value.ValueKind == JsonValueKind.String) {
					continue;
				}
				MemberInfo member = FindMember(target.GetType(), p.Name);
				if (member is FieldInfo f) {
					f.SetValue(target, Convert(p.Value, f.FieldType, ctx));
				} else if (member is PropertyInfo prop) {
					prop.SetValue(target, Convert(p.Value, prop.PropertyType, ctx));
				} else {
					throw new InvalidDataException(target.GetType().Name + " has no field " + p.Name);
				}
			}
		}

		static MemberInfo FindMember(Type type, string name) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, flags);
				if (f != null) {
					return f;
				}
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null && p.CanWrite) {
					return p;
				}
			}
			return null;
		}

		static float F(JsonElement a, int i) {
			return i < a.GetArrayLength() ? a[i].GetSingle() : 0.0f;
		}

		static object Convert(JsonElement v, Type t, Context ctx) {
			if (v.ValueKind == JsonValueKind.Null) {
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (t == typeof(string)) {
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			}
			if (t.IsEnum) {
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			}
			if (t == typeof(bool)) {
				return v.GetBoolean();
			}
			if (t.IsPrimitive || t == typeof(decimal)) {
				return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			}
			if (t == typeof(Vector3)) {
				return new Vector3(F(v, 0), F(v, 1), F(v, 2));
			}
			if (t == typeof(Vector2)) {
				return new Vector2(F(v, 0), F(v, 1));
			}
			if (t == typeof(Rect)) {
				return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
			}
			if (t == typeof(Color)) {
				if (v.ValueKind == JsonValueKind.String) {
					string hex = v.GetString().TrimStart('#');
					Func<int, float> c = i => i + 2 <= hex.Length ? int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255.0f : 1.0f;
					return new Color(c(0), c(2), c(4), c(6));
				}
				return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1.0f);
			}
			if (t.IsArray) {
				Type et = t.GetElementType();
				Array array = Array.CreateInstance(et, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray()) {
					array.SetValue(Convert(item, et, ctx), i++);
				}
				return array;
			}
			if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType) {
				Type et = t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in v.EnumerateArray()) {
					list.Add(Convert(item, et, ctx));
				}
				return list;
			}
			if (typeof(Object).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.String) {
				string s = v.GetString();
				if (s.StartsWith("res:")) {
					return Resources.Load(s.Substring(4), t);
				}
				if (s.StartsWith("@")) {
					return Resolve(s.Substring(1), t, ctx);
				}
				throw new InvalidDataException("not a reference: " + s);
			}
			if (v.ValueKind == JsonValueKind.Object) {
				Type actual = TypeName(v) != null ? FindType(TypeName(v)) : t;
				object obj = actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
					? Activator.CreateInstance(actual, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(actual);
				Populate(obj, v, ctx);
				return obj;
			}
			throw new InvalidDataException("can't read " + v.GetRawText() + " as " + t.Name);
		}

		static Object Resolve(string reference, Type t, Context ctx) {
			string path = reference;
			string typeName = null;
			int colon = reference.LastIndexOf(':');
			if (colon >= 0) {
				path = reference.Substring(0, colon);
				typeName = reference.Substring(colon + 1);
			}
			GameObject go = ctx.root;
			foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries)) {
				if (go == null) {
					go = ctx.roots.Find(r => r.name == part);
				} else {
					Transform child = go.transform.Find(part);
					go = child == null ? null : child.gameObject;
				}
				if (go == null) {
					throw new InvalidDataException("no object at @" + reference);
				}
			}
			if (t == typeof(GameObject) || (t == typeof(Object) && typeName == null)) {
				return go;
			}
			Component c = go.GetComponent(typeName != null ? FindType(typeName) : t);
			if (c == null) {
				throw new InvalidDataException("no " + (typeName ?? t.Name) + " at @" + reference);
			}
			return c;
		}

		internal static Type FindType(string name) {
			if (types.TryGetValue(name, out Type found)) {
				return found;
			}
			var seen = new HashSet<string>();
			var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry != null) {
				queue.Enqueue(entry);
			}
			while (queue.Count > 0 && found == null) {
				Assembly a = queue.Dequeue();
				if (!seen.Add(a.FullName)) {
					continue;
				}
				found = a.GetType(name);
				if (found == null && !IsFramework(a.GetName())) {
					found = Array.Find(SafeTypes(a), x => x.Name == name && !x.IsNested);
				}
				foreach (AssemblyName r in a.GetReferencedAssemblies()) {
					if (!seen.Contains(r.FullName) && !IsFramework(r)) {
						try {
							queue.Enqueue(Assembly.Load(r));
						} catch (IOException) {
						}
					}
				}
			}
			if (found == null) {
				throw new InvalidDataException("no type " + name);
			}
			types[name] = found;
			return found;
		}

		static bool IsFramework(AssemblyName n) {
			return n.Name.StartsWith("System") || n.Name.StartsWith("Microsoft") || n.Name == "netstandard" || n.Name == "mscorlib";
		}

		static Type[] SafeTypes(Assembly a) {
			try {
				return a.GetTypes();
			} catch (ReflectionTypeLoadException e) {
				return Array.FindAll(e.Types, x => x != null);
			}
		}

		// A "type" that is a string names the type; a number is a field of that name.
		static string TypeName(JsonElement e) {
			return e.TryGetProperty("type", out JsonElement t) && t.ValueKind == JsonValueKind.String ? t.GetString() : null;
		}

		static string Str(JsonElement e, string key) {
			return e.TryGetProperty(key, out JsonElement v) ? v.GetString() : null;
		}
	}
}
