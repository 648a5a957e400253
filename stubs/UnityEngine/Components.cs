// Stand-in for the engine's built-in components and assets: Camera (orthographic), 2D colliders and
// Physics2D queries on named layers, and placeholders that hold their values (Renderer, Material,
// Mesh, Texture, Sprite, Animator, ParticleSystem, AudioSource, AudioClip). Audio that plays is logged.
// AndroidJavaClass and AndroidJavaObject stand in for the device side of a Java plug-in: a call is logged.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {

	public class Camera : Behaviour {
		public float orthographicSize = 6.4f;

		// The camera looks along z at an orthographic view; screen pixels start at the bottom left.
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float unit = orthographicSize * 2.0f / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width * 0.5f) * unit, c.y + (p.y - Screen.height * 0.5f) * unit, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			float unit = orthographicSize * 2.0f / Screen.height;
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / unit + Screen.width * 0.5f, (p.y - c.y) / unit + Screen.height * 0.5f, p.z - c.z);
		}
	}

	public struct LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "ITEM" };
		int m_Mask;

		public int value { get { return m_Mask; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		public static int NameToLayer(string layerName) {
			return Array.IndexOf(names, layerName);
		}
		public static int GetMask(params string[] layerNames) {
			int mask = 0;
			foreach (string n in layerNames) {
				int layer = NameToLayer(n);
				if (layer >= 0) {
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}

	public class Collider2D : Behaviour {
		public Vector2 offset;

		internal Vector2 Center {
			get {
				Vector3 s = transform.lossyScale;
				return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
			}
		}
		// The point of the shape nearest to p.
		internal virtual Vector2 Closest(Vector2 p) {
			return Center;
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;

		internal override Vector2 Closest(Vector2 p) {
			Vector3 s = transform.lossyScale;
			float hx = Mathf.Abs(size.x * s.x) * 0.5f, hy = Mathf.Abs(size.y * s.y) * 0.5f;
			Vector2 c = Center;
			return new Vector2(Mathf.Clamp(p.x, c.x - hx, c.x + hx), Mathf.Clamp(p.y, c.y - hy, c.y + hy));
		}
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;

		internal override Vector2 Closest(Vector2 p) {
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			Vector2 c = Center;
			Vector2 d = p - c;
			return d.magnitude <= r ? p : c + d.normalized * r;
		}
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
		public float distance;

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D {
		static IEnumerable<Collider2D> Colliders(int layerMask) {
			foreach (GameObject go in World.AllActive()) {
				if ((layerMask & (1 << go.layer)) == 0) {
					continue;
				}
				foreach (Collider2D c in go.GetComponents<Collider2D>()) {
					if (c.enabled) {
						yield return c;
					}
				}
			}
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) {
			foreach (Collider2D c in Colliders(layerMask)) {
				if (Vector2.Distance(c.Closest(point), point) <= radius) {
					return c;
				}
			}
			return null;
		}

		// The shapes the segment from origin along direction (up to distance) passes, nearest first.
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) {
			var hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			const int steps = 64;
			foreach (Collider2D c in Colliders(layerMask)) {
				for (int i = 0; i <= steps; i++) {
					// With an infinite distance every sample is the origin, so only shapes holding
					// the origin are hit, while Unity casts without end; otherwise 65 evenly
					// spaced points are tested, so a shape between two of them is missed, and
					// point and distance are those of the first sample inside, not the exact edge.
					float d = float.IsInfinity(distance) ? 0.0f : distance * i / steps;
					Vector2 p = origin + dir * d;
					if (Vector2.Distance(c.Closest(p), p) < 1e-4f) {
						hits.Add(new RaycastHit2D { collider = c, point = p, distance = d });
						break;
					}
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}

	public class Texture : Object {
		public int width;
		public int height;
	}
	public class Texture2D : Texture { }

	public class Sprite : Object {
		public Rect rect;
		public Texture2D texture;
	}

	public class Material : Object {
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;

		// Like the engine, the first read gives this filter its own copy of the shared mesh.
		public Mesh mesh {
			get {
				if (m_mesh == null) {
					m_mesh = sharedMesh == null ? new Mesh() : (Mesh)sharedMesh.CloneShallow();
					m_mesh.vertices = (Vector3[])m_mesh.vertices.Clone();
					m_mesh.uv = (Vector2[])m_mesh.uv.Clone();
				}
				return m_mesh;
			}
			set { m_mesh = value; }
		}
		Mesh m_mesh;
	}

	public class Renderer : Component {
		public Material sharedMaterial;

		public Material material {
			// Returns the shared material itself, so a change reaches every renderer sharing it;
			// Unity's material gives the renderer its own copy on first read.
			get { return sharedMaterial ?? (sharedMaterial = new Material()); }
			set { sharedMaterial = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public class Animator : Behaviour {
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetBool(string name, bool value) { parameters[name] = value; }
	}

	public class ParticleSystem : Component {
		public float duration = 1.0f;
		public bool loop;
	}

	public class AudioClip : Object {
		public float length = 1.0f;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		[SerializeField]
		float m_volume = 1.0f;
		bool m_playing;

		public float volume {
			get { return m_volume; }
			set {
				value = Mathf.Clamp01(value);
				if (m_volume != value && m_playing && loop) {
					Debug.Log(Format("[audio] {0} volume {1:0.##}", name, value));
				}
				m_volume = value;
			}
		}
		public bool isPlaying {
			get { return m_playing; }
		}
		public void Play() {
			// Nothing plays, so isPlaying stays true after a clip's length has passed; Unity's
			// turns false when a non-looping clip ends.
			m_playing = clip != null;
			Debug.Log(Format("[audio] {0} plays {1}{2} at volume {3:0.##}", name, clip == null ? "nothing" : clip.name, loop ? " (loop)" : "", m_volume));
		}
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1.0f) {
			Debug.Log(Format("[audio] {0} plays {1} at volume {2:0.##}", name, oneShot == null ? "nothing" : oneShot.name, m_volume * volumeScale));
		}
		static string Format(string format, params object[] args) {
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}
	}

	public class AndroidJavaException : Exception {
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable {
		readonly string className;

		/// <summary>
		/// The arguments are ignored; Unity hands them to the Java constructor.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) {
			this.className = className;
		}
		public void Call(string methodName, params object[] args) {
			Debug.Log("[android] " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
