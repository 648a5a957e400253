// Stand-in for iTween, written from the game's calls: MoveTo, MoveFrom, ScaleFrom and ValueTo run
// over time (after their delay, eased) as a component on the target, and call "onupdate" and
// "oncomplete" on the target by name.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	/// <summary>
	/// Only six of iTween's ease types exist here, so any other name makes the Enum.Parse in Begin
	/// throw.
	/// </summary>
	public enum EaseType { linear, easeOutQuad, easeOutExpo, easeInBack, easeOutBack, easeOutElastic }

	enum Kind { Move, Scale, Value }

	Kind kind;
	bool isLocal;
	Vector3 from, to;
	float time = 1.0f, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	string onUpdate, onComplete;

	public static Hashtable Hash(params object[] args) {
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		iTween t = Begin(target, Kind.Move, args);
		t.from = t.Current;
		t.to = Target(args, t.from);
	}
	public static void MoveFrom(GameObject target, Hashtable args) {
		iTween t = Begin(target, Kind.Move, args);
		t.to = t.Current;
		t.from = Target(args, t.to);
		t.Apply(t.from);
	}
	public static void ScaleFrom(GameObject target, Hashtable args) {
		iTween t = Begin(target, Kind.Scale, args);
		t.to = target.transform.localScale;
		t.from = Target(args, t.to);
		t.Apply(t.from);
	}
	public static void ValueTo(GameObject target, Hashtable args) {
		iTween t = Begin(target, Kind.Value, args);
		t.from = new Vector3(System.Convert.ToSingle(args["from"]), 0, 0);
		t.to = new Vector3(System.Convert.ToSingle(args["to"]), 0, 0);
	}

	/// <summary>
	/// Only islocal, time, delay, easetype, onupdate and oncomplete are read. iTween keys such as
	/// looptype or oncompletetarget are ignored, so messages always go to the target.
	/// </summary>
	static iTween Begin(GameObject target, Kind kind, Hashtable args) {
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.isLocal = args["islocal"] is bool local && local;
		t.time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1.0f;
		t.delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0.0f;
		if (args["easetype"] != null) {
			t.ease = (EaseType)System.Enum.Parse(typeof(EaseType), args["easetype"].ToString());
		}
		t.onUpdate = args["onupdate"] as string;
		t.onComplete = args["oncomplete"] as string;
		return t;
	}

	// The end point the arguments name: a whole "position", or single axes over the current values.
	static Vector3 Target(Hashtable args, Vector3 current) {
		Vector3 v = args["position"] is Vector3 p ? p : current;
		if (args.ContainsKey("x")) v.x = System.Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) v.y = System.Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) v.z = System.Convert.ToSingle(args["z"]);
		return v;
	}

	Vector3 Current {
		get { return kind == Kind.Scale ? transform.localScale : isLocal ? transform.localPosition : transform.position; }
	}

	void Apply(Vector3 v) {
		if (kind == Kind.Scale) {
			transform.localScale = v;
		} else if (isLocal) {
			transform.localPosition = v;
		} else {
			transform.position = v;
		}
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed < delay) {
			return;
		}
		float p = time <= 0.0f ? 1.0f : Mathf.Clamp01((elapsed - delay) / time);
		Vector3 v = Vector3.LerpUnclamped(from, to, Ease(p));
		if (kind == Kind.Value) {
			if (onUpdate != null) {
				gameObject.SendMessage(onUpdate, v.x, SendMessageOptions.DontRequireReceiver);
			}
		} else {
			Apply(v);
			if (onUpdate != null) {
				gameObject.SendMessage(onUpdate, null, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (p >= 1.0f) {
			Destroy(this);
			if (onComplete != null) {
				gameObject.SendMessage(onComplete, null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	float Ease(float t) {
		const float s = 1.70158f;
		switch (ease) {
		case EaseType.linear:
			return t;
		case EaseType.easeOutQuad:
			return -t * (t - 2.0f);
		case EaseType.easeInBack:
			return t * t * ((s + 1.0f) * t - s);
		case EaseType.easeOutBack:
			t -= 1.0f;
			return t * t * ((s + 1.0f) * t + s) + 1.0f;
		case EaseType.easeOutElastic:
			return t >= 1.0f ? 1.0f : Mathf.Pow(2.0f, -10.0f * t) * Mathf.Sin((t - 0.075f) * (2.0f * Mathf.PI) / 0.3f) + 1.0f;
		default:
			return t >= 1.0f ? 1.0f : 1.0f - Mathf.Pow(2.0f, -10.0f * t);
		}
	}
}
