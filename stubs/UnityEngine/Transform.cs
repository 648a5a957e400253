// Stand-in for UnityEngine.Transform: parent, children in order, local and world position, scale and
// euler angles. Rotation is kept as angles and does not turn positions (nothing on this game's views
// is rotated).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		Transform m_parent;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		Vector3 m_localEulerAngles;

		public Transform parent {
			get { return m_parent; }
			set { SetParent(value, true); }
		}
		public Transform root {
			get { return m_parent == null ? this : m_parent.root; }
		}
		public int childCount {
			get { return children.Count; }
		}
		public Transform GetChild(int index) {
			return children[index];
		}
		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}

		public void SetParent(Transform newParent) {
			SetParent(newParent, true);
		}
		/// <summary>
		/// Unity also keeps the world rotation here, but this stub restores only world position and
		/// scale and leaves localEulerAngles as they were.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays) {
			Vector3 world = position;
			Vector3 scale = lossyScale;
			if (m_parent != null) {
				m_parent.children.Remove(this);
			} else {
				World.roots.Remove(gameObject);
			}
			m_parent = newParent;
			if (newParent != null) {
				newParent.children.Add(this);
			} else if (gameObject.inWorld) {
				World.roots.Add(gameObject);
			}
			if (worldPositionStays) {
				position = world;
				Vector3 ps = m_parent == null ? Vector3.one : m_parent.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineLoop.Refresh(gameObject);
		}

		// Finds a direct child by name, or a path of names separated by '/'.
		public Transform Find(string n) {
			Transform current = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform c in current.children) {
					if (c.name == part) {
						next = c;
						break;
					}
				}
				if (next == null) {
					return null;
				}
				current = next;
			}
			return current;
		}
		public Transform FindChild(string n) {
			return Find(n);
		}

		public Vector3 lossyScale {
			get {
				Vector3 s = localScale;
				return m_parent == null ? s : Vector3.Scale(m_parent.lossyScale, s);
			}
		}
		public Vector3 position {
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPosition + Vector3.Scale(localScale, p);
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			local -= localPosition;
			return new Vector3(Div(local.x, localScale.x), Div(local.y, localScale.y), Div(local.z, localScale.z));
		}
		static float Div(float a, float b) {
			return b == 0.0f ? 0.0f : a / b;
		}

		public Vector3 localEulerAngles {
			get { return m_localEulerAngles; }
			set { m_localEulerAngles = Normalize(value); }
		}
		public Vector3 eulerAngles {
			// Angles are added axis by axis and wrapped to 0..360. Unity composes the rotations
			// instead, which gives the same result only when every turn is about one axis.
			get { return m_parent == null ? m_localEulerAngles : Normalize(m_parent.eulerAngles + m_localEulerAngles); }
			set { localEulerAngles = m_parent == null ? value : value - m_parent.eulerAngles; }
		}
		static Vector3 Normalize(Vector3 v) {
			return new Vector3(Mathf.Repeat(v.x, 360.0f), Mathf.Repeat(v.y, 360.0f), Mathf.Repeat(v.z, 360.0f));
		}
	}
}
